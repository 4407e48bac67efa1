/*
 * Stores four ghost settings in the base class's elementParameters dictionary, keyed by field
 * name, and reads them back with casts on load.
 */
using System.Collections.Generic;

namespace CyroRex
{
	public class GhostLevelElement : ParkingGame.Levels.LevelElement
	{
		public string ghostAssetToLoad;
		public bool loadGhostFileFromResources;
		public bool recordGhostData;
		public float delayStart;

		protected override void ElementParametersLoaded()
		{
			base.ElementParametersLoaded();

			// Unboxing casts need each stored value to be exactly that type; a float stored as a
			// double, for example, fails to cast.
			ghostAssetToLoad = (string)elementParameters["ghostAssetToLoad"];
			recordGhostData = (bool)elementParameters["recordGhostData"];
			loadGhostFileFromResources = (bool)elementParameters["loadGhostFileFromResources"];
			delayStart = (float)elementParameters["delayStart"];
		}

		protected override void ElementParametersSaving()
		{
			base.ElementParametersSaving();

			// Creates the dictionary if the base class left it null, so the four writes below have
			// somewhere to go.
			if (elementParameters == null)
			{
				elementParameters = new Dictionary<object, object>();
			}

			elementParameters["ghostAssetToLoad"] = ghostAssetToLoad;
			elementParameters["recordGhostData"] = recordGhostData;
			elementParameters["loadGhostFileFromResources"] = loadGhostFileFromResources;
			elementParameters["delayStart"] = delayStart;
		}
	}	
}
