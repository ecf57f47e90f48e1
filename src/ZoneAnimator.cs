/*
 * Turns zone state changes into Animator triggers, firing one configurable trigger per state. Each
 * trigger name defaults to its state's name, so the animator controller must define triggers with
 * those names unless they are overridden.
 */
using UnityEngine;

public class ZoneAnimator : MonoBehaviour, IZoneListener
{
    [SerializeField]
    private Animator anim;

    [SerializeField]
    private string laterTrigger = "Later";
    [SerializeField]
    private string currentTrigger = "Current";
    [SerializeField]
    private string nextTrigger = "Next";
    [SerializeField]
    private string pastTrigger = "Past";
    [SerializeField]
    private string clearedTrigger = "Cleared";

    public void SetLater()
    {
        anim.SetTrigger(laterTrigger);
    }

    public void SetCurrent()
    {
        anim.SetTrigger(currentTrigger);
    }

    public void SetNext()
    {
        anim.SetTrigger(nextTrigger);
    }

    public void SetPast()
    {
        anim.SetTrigger(pastTrigger);
    }

    public void SetCleared()
    {
        anim.SetTrigger(clearedTrigger);
    }
}
