/*
 * Keeps a particle system's start colour in step with the special colour of one id. It subscribes
 * in Start, applies once at once, and unsubscribes on destroy.
 */
using TORVEVIK.UnityToolkit;
using UnityEngine;

public class AmbiantParticleColor : MonoBehaviour
{
    [SerializeField]
    private string id;

    private ParticleSystem part;

    private void Start()
    {
        part = GetComponent<ParticleSystem>();

        UniqueInstance<AmbianceController>.Instance.OnAmbianceChange.AddListener(onAmbianceChange);
        onAmbianceChange();
    }

    private void OnDestroy()
    {
        UniqueInstance<AmbianceController>.Instance.OnAmbianceChange.RemoveListener(onAmbianceChange);
    }

    private void onAmbianceChange()
    {
        if (part != null)
        {
            var main = part.main;
            // Reads CurrentAmbiance, the base definition, so the fire variant's special colours
            // are not used here.
            main.startColor = UniqueInstance<AmbianceController>.Instance.CurrentAmbiance.GetSpecialColor(id).color;
        }
    }
}
