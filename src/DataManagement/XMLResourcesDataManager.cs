/*
 * Resources-backed data manager that converts between TextAsset bytes and objects using
 * Serializer's XML methods.
 */
using UnityEngine;

namespace DataManagement
{
	public class XMLResourcesDataManager : ResourcesDataManager
	{
		protected override byte[] Serialize<T>(T toSerialize)
		{
			return Serializer.SerializeXML<T> (toSerialize);
		}

		protected override T Deserialize<T>(byte[] serializedData)
		{
			return Serializer.DeserializeXML<T>(serializedData);
		}
	}
}
