/*
 * Drives a particle system as an on/off effect. Awake stops it, and SetOn plays or stops it only
 * when the requested state differs from the stored one, so repeated calls with the same value
 * leave the system untouched.
 */
using UnityEngine;

public class PerfectVisu: MonoBehaviour
{
    [SerializeField] private ParticleSystem system;

    private bool on = false;

    //----------------------------------------------------------------------------------------------------------------
    private void Awake()
    {
        system.Stop();
    }

    //----------------------------------------------------------------------------------------------------------------
    public void SetOn(bool on)
    {
        if(this.on != on)
        {
            this.on = on;
            if(on)
            {
                system.Play();
            }
            else
            {
                system.Stop();
            }
        }
    }
}
