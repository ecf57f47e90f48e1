/*
 * Swings the object about Y between rotationMin and rotationMax, following curve over a cycle of
 * duration seconds. It uses unscaled time, so a changed time scale does not affect it.
 */
using UnityEngine;

public class RotateCurve: MonoBehaviour
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private float rotationMin;
    [SerializeField] private float rotationMax;
    [SerializeField] private float duration;

    private float totalDuration;
    
    //----------------------------------------------------------------------------------------------------------------
    private void FixedUpdate()
    {
        totalDuration += Time.fixedUnscaledDeltaTime;
        // With duration 2 and 3 s elapsed, state is 0.5, which is half way through the cycle.
        var state = (totalDuration % duration) / duration;
        var angle = Mathf.Lerp(rotationMin, rotationMax, curve.Evaluate(state));
        transform.rotation = Quaternion.Euler(0f, angle, 0f);
    }
}
