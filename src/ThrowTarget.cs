/*
 * Target that counts thrown objects. Each Throwed entering its trigger emits one particle,
 * increments HitCount, vibrates briefly and destroys the thrown object. StartBreak fires the
 * animator's Break trigger. Broken sets the flag, raises onBreak and vibrates strongly.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;
using Vibration = TORVEVIK.UnityToolkit.Vibration;

public class ThrowTarget: MonoBehaviour
{
    [SerializeField] private ParticleSystem system;
    [SerializeField] private Animator anim;
    public int HitCount { get; private set; }
    public UnityEngine.Events.UnityEvent onBreak;
    public bool broken;

    //----------------------------------------------------------------------------------------------------------------
    private void OnTriggerEnter(Collider other)
    {
        var throwed = other.GetComponent<Throwed>();
        if(throwed != null)
        {
            system.Emit(1);
            // HitCount only grows; nothing in this class resets it.
            HitCount++;
            Vibration.VibrationManager.Vibrate(Vibration.VibrationManager.VibrationType.BreakShort);
            Destroy(throwed.gameObject);
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void StartBreak()
    {
        anim.SetTrigger("Break");
    }

    //----------------------------------------------------------------------------------------------------------------
    public void Broken()
    {
        broken = true;
        onBreak.Invoke();
        Vibration.VibrationManager.Vibrate(Vibration.VibrationManager.VibrationType.BreakBig);
    }
}
