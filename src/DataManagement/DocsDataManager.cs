using System.IO;
using UnityEngine;

namespace DataManagement
{
	/// <summary>
	/// Data manager which saves its data into Prefs and can read and clear data files in /Documents directory
	/// <b>LoadData / SaveData</b> - Prefs
	/// <b>ReadDataFile / ClearOldDataFile</b> - Document
	/// </summary>
	public class DocsDataManager
	{
		protected readonly string fileExtension = ".txt";
		protected readonly string loadingError = "====DATA LOADING: File not found at ";

		/// <summary>
		/// Accessor to data of type T
		/// </summary>
		/// <param name="path">Path to data</param>
		/// <typeparam name="T">Type of returned data</typeparam>
		public T LoadData<T>(string path)
		{
			// Null means the key is missing or empty. The caller then gets default(T) and a log
			// line.
			byte[] fileData = ReadData (path);
			T f = default(T);

			// Deserialize data
			if (fileData != null) {
				f = Deserialize<T>(fileData);
			} 
			else {
				Debug.Log(loadingError + path);
			}		

			return f;
		}

		protected virtual byte[] ReadData(string path)
		{
			return ReadDataPrefs(path);
		}

		protected virtual byte[] ReadDataFile(string path){

			// For example, "save/profile" becomes IOUtils.DataPath + "save/profile.txt".
			string fullPath = IOUtils.DataPath + path + fileExtension;

			if (File.Exists (fullPath)) {
				return File.ReadAllBytes (fullPath);
			} 

			return null;
		}

		protected virtual void ClearOldDataFile(string path)
		{
			string fullPath = IOUtils.DataPath + path + fileExtension;

			if (File.Exists (fullPath)) {
				File.Delete (fullPath);
			} 
		}

		protected virtual byte[] ReadDataPrefs(string path){

			// A stored empty string counts as missing. Invalid Base64 makes FromBase64String throw
			// FormatException.
			string data = PluginAgents.RemotePrefsAgent.GetString (path, string.Empty);

			if(!string.IsNullOrEmpty(data)){			
				return System.Convert.FromBase64String (data);
			}

			return null;
		}

		/// <summary>
		/// Saves the data.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="data">Data.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public void SaveData<T>(string path, T data)
		{
			byte[] serialized = Serialize (data);

			// Null or empty output is not written, so the previously stored value stays.
			if (serialized != null && serialized.Length > 0) {
				SaveData (serialized, path);
			}
		} 

		private void SaveData(byte[] serialized, string path)
		{
			SaveDataPrefs (serialized, path);
		}

		private void SaveDataFile(byte[] serialized, string path)
		{
			path = IOUtils.DataPath + path + fileExtension;
			// The directory is everything before the last '/', so the combined path must contain
			// one.
			string directoryPath = path.Substring (0, path.LastIndexOf ('/'));
			IOUtils.CreateDirectory (directoryPath);

			File.WriteAllBytes (path, serialized);
		}

		private void SaveDataPrefs(byte[] serialized, string path){

			PluginAgents.RemotePrefsAgent.SetString (path, System.Convert.ToBase64String(serialized));
			// Prefs are flushed on every save.
			PluginAgents.RemotePrefsAgent.Save ();

		}

		protected string GetFullDirectory(string dataPathRelativeDirectory)
		{
			return IOUtils.DataPath + dataPathRelativeDirectory;
		}

		protected byte[] Serialize<T>(T toSerialize)
		{
			return Serializer.Serialize (toSerialize);
		}

		protected T Deserialize<T>(byte[] serializedData)
		{
			return Serializer.Deserialize<T> (serializedData);
		}
	}
}
