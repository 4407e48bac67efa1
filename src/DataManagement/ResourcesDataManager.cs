using UnityEngine;

namespace DataManagement
{
	/// <summary>
	/// Data manager which loads its data (as TextAsset) from Resources directory
	/// <b>LoadData </b>- Resourses (XML or Binary)
	/// </summary>
	public abstract class ResourcesDataManager
	{
		protected readonly string loadingError = "==== DATA LOADING: Error loading at ";

		/// <summary>
		/// Accessor to data of type T
		/// </summary>
		/// <param name="path">Path to data</param>
		/// <typeparam name="T">Type of returned data</typeparam>
		public T LoadData<T>(string path)
		{
			// A missing asset, or one that is not a TextAsset, yields default(T) without any log.
			byte[] fileData = ReadDataFile (path);
			T f = default (T);

			// Deserialize data
			if (fileData != null) {
				f = Deserialize<T> (fileData);
			}

			return f;
		}

		protected virtual byte[] ReadDataFile(string path){

			// The path is relative to a Resources folder and has no file extension.
			TextAsset data = Resources.Load (path) as TextAsset;

			if (data != null) {
				return data.bytes;
			}

			return null;
		}

		/// <summary>
		/// Subclasses choose the format. LoadData uses only Deserialize.
		/// </summary>
		protected abstract byte[] Serialize<T>(T toSerialize);
		protected abstract T Deserialize<T>(byte[] serializedData);
	}

}
