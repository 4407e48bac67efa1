using ParkingGame.Performance;
using UnityEngine;

/// <summary>
/// On Start, each listed effect component is destroyed once if this device's class is the same as
/// or slower than that entry's class.
/// </summary>
public class PostEffectsPerformanceHandler : MonoBehaviour {

	/// <summary>
	/// Define a structure for post effect behaviours as components
	/// we will destroy imageEffect when device perfoamance class
	/// equals or is slower than given performanceClass
	/// </summary>
	[System.Serializable]
	public struct PerformanceEffectBehaviour
	{
		public DevicePerformanceClass performanceClass;
		public MonoBehaviour component;
	}

	public PerformanceEffectBehaviour[] effectsToRemove;

	void Start ()
	{
		for (int i = 0; i < effectsToRemove.Length; i++) {
			// Entries with no component are skipped.
			if (effectsToRemove [i].component != null && DevicePerformance.Instance.ClassSlowerEqual (effectsToRemove [i].performanceClass)) {
				Object.Destroy (effectsToRemove [i].component);
			}
		}
	}
}
