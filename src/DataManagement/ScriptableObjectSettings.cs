/*
 * Base for settings assets stored under Resources/Configuration. It loads an asset and returns
 * null when nothing is found or the asset is not a T.
 */
using UnityEngine;

namespace DataManagement
{
    public class ScriptableObjectSettings : ScriptableObject
    {
        protected static readonly string SettingsDirectory = "Configuration/";

        protected static string DirectoryPath
		{
			get
			{
				return "Assets/Resources/" + SettingsDirectory;
			}
		}

        protected static T LoadSettingsResource<T>(string fileName, string subdirectory) where T : ScriptableObjectSettings
        {
            // The subdirectory needs its own trailing slash: "Cars/" with "Sedan" loads
            // "Configuration/Cars/Sedan".
            return Resources.Load(SettingsDirectory + subdirectory + fileName) as T;
        }
    }
}
