/*
 * Keeps every non-kinematic eatable of the zone inside a sphere of the given radius around this
 * object. Each physics step, a body found beyond the rim is put back on it and its velocity is
 * mirrored about the rim normal.
 */
using UnityEngine;

public class InsideCircleBouncer: MonoBehaviour
{
    [SerializeField] private float radius;
    [SerializeField] private Zone zone;

    //----------------------------------------------------------------------------------------------------------------
    private void FixedUpdate()
    {
        // Squared distances are compared so that no square root is needed per eatable.
        var squareRadius = radius * radius;
        for(var i = 0; i < zone.eatables.Count; ++i)
        {
            var eatable = zone.eatables[i];
            if(eatable.Body.isKinematic) { continue; }
            var delta = eatable.transform.position - transform.position;
            var squareDistance = delta.sqrMagnitude;
            if(squareDistance > squareRadius)
            {
                var v = eatable.Body.velocity;
                // Mirror reflection about the rim's normal.
                var reversed = v - 2f * Vector3.Dot(delta.normalized, v) * delta.normalized;
                // The body is placed exactly on the rim before its velocity is replaced.
                eatable.Body.position = transform.position + delta.normalized * radius;
                eatable.Body.velocity = reversed;
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    private void OnDrawGizmos()
    {
    }
}
