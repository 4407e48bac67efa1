/*
 * Edit-mode component holding a save flag, a text asset, a ghost records table, and a level,
 * vehicle and game mode.
 */
using UnityEngine;

namespace CyroRex
{
	[ExecuteInEditMode]
	public class GhostDataHelper : MonoBehaviour 
	{
		public bool save;
		public TextAsset asset;
		public GhostRecordsTable container;
		public int level;
		public VehicleType vehicle;
		public GameMode gameMode;
	}
}
