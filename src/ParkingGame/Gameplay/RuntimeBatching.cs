/*
 * Combines this object's child meshes into static batches when the component starts.
 */
namespace ParkingGame.Gameplay
{
    using UnityEngine;

    public class RuntimeBatching : MonoBehaviour
    {
        void Start()
        {
            StaticBatchingUtility.Combine(gameObject);
        }
    }
}
