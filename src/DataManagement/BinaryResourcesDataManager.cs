/*
 * Resources-backed data manager that converts between TextAsset bytes and objects using the binary
 * Serializer.
 */
using UnityEngine;

namespace DataManagement
{
	public class BinaryResourcesDataManager : ResourcesDataManager
	{
		protected override byte[] Serialize<T>(T toSerialize)
		{
			return Serializer.Serialize (toSerialize);
		}

		protected override T Deserialize<T>(byte[] serializedData)
		{
			return Serializer.Deserialize<T>(serializedData);
		}
	}
}
