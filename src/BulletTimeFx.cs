/*
 * Slows a set of particle systems for a bullet-time effect and brings them back. Each call stops
 * any running transition and starts a new one from the current speed, so an interrupted ramp
 * continues without a jump. Ramps use unscaled time and so are unaffected by the game's time
 * scale.
 */
using System.Collections;
using UnityEngine;

public class BulletTimeFx : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] systems;

    [SerializeField]
    private float transitionIn;

    [SerializeField]
    private float transitionOut;

    [SerializeField]
    private float slowSpeed;

    private float currentSpeed;
    private Coroutine currentRoutine;

    private void Awake()
    {
        currentSpeed = 1;

        foreach (var sys in systems)
            sys.Stop();
    }

    public void StartBulletTime()
    {
        foreach (var sys in systems)
            sys.Play();

        // Also stops a running stop ramp before its systems are stopped.
        StopAllCoroutines();
        currentRoutine = StartCoroutine(SpeedChange(transitionIn, slowSpeed));
    }

    public void StopBulletTime()
    {
        foreach (var sys in systems)
            sys.Play();

        StopAllCoroutines();
        currentRoutine = StartCoroutine(StopRoutine());
    }

    private IEnumerator StopRoutine()
    {
        // Systems stop only after the speed has returned to 1.
        yield return SpeedChange(transitionOut, 1);
        foreach (var sys in systems)
            sys.Stop();
    }

    private IEnumerator SpeedChange(float maxDuration, float targetSpeed)
    {
        var startSpeed = currentSpeed;
        var duration = 0f;

        while (duration <= maxDuration)
        {
            var t = duration / maxDuration;
            // Linear ramp: from 1 toward 0.2 over 0.5 s, after 0.25 s t is 0.5 and the speed 0.6.
            currentSpeed = Mathf.Lerp(startSpeed, targetSpeed, t);

            UpdateSystemsSpeed();

            yield return new WaitForEndOfFrame();
            duration += Time.unscaledDeltaTime;
        }

        // The loop ends before t reaches 1 unless the duration is a whole number of frames.
        currentSpeed = targetSpeed;
        UpdateSystemsSpeed();
    }

    private void UpdateSystemsSpeed()
    {
        foreach (var sys in systems)
        {
            var main = sys.main;
            main.simulationSpeed = currentSpeed;
        }
    }
}
