using UnityEngine;

/// <summary>
/// The particle effects of a vehicle (smoke, dust, sparks).
/// </summary>
public class VehicleEffectsManager : MonoBehaviour
{
    public ParticleSystem[] effects = new ParticleSystem[0];

    public void StopAllEffects()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Stop();
        }
    }
}
