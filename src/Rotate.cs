/*
 * Spins the object about the Y axis at rotationSpeed degrees per second. The angle accumulates
 * each physics step in scaled or unscaled time, and the rotation is overwritten rather than
 * combined.
 */
using UnityEngine;

public class Rotate: MonoBehaviour
{
    [SerializeField] private float rotationSpeed;
    [SerializeField] private bool unscaledTime = false;

    private float angle;

    //----------------------------------------------------------------------------------------------------------------
    private void FixedUpdate()
    {
        angle += rotationSpeed * (unscaledTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime);
        transform.rotation = Quaternion.Euler(0f, angle, 0f);
    }
}
