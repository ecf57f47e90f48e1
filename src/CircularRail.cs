/*
 * Spins a rail around its vertical axis and places its elements on a circle at fixed angular
 * spacing. The angle advances by speed each physics step, or mirrors another transform's yaw.
 * Apply places elements from the current angle.
 */
using UnityEngine;

public class CircularRail : Rail
{
    [SerializeField]
    private float radius;

    [SerializeField]
    private float initDelta;

    [SerializeField]
    private float deltaAngle;

    [SerializeField]
    private Transform followTargetRotation;

    private float currentAngleDeg;

    private void Awake()
    {
        currentAngleDeg = 0;
        // Number of slots in a full turn: deltaAngle 30 gives 12.
        elemMax = (int) (360 / deltaAngle);
    }

    protected override float GetRefSpeed()
    {
        if (refDuration == 0)
            return 1;

        // Degrees per unit of refDuration for one full turn: refDuration 4 gives 90.
        return 360 / refDuration;
    }

    void FixedUpdate()
    {
        if (followTargetRotation == null)
            currentAngleDeg += speed * Time.deltaTime;
        else
        {
            // Follows the target's yaw negated, replacing the accumulated angle.
            currentAngleDeg = -followTargetRotation.eulerAngles.y;
        }

        transform.localRotation = Quaternion.Euler(0, currentAngleDeg, 0);
    }

    public override void Apply()
    {
        ComputeElementsPositions();
    }

    [ContextMenu("Apply")]
    private void ComputeElementsPositions()
    {
        var angleD = initDelta + currentAngleDeg;

        for (var i = 0; i < content.Count; ++i)
        {
            var element = content[i];
            var trans = element.transform;

            // Each element sits at its rail index times deltaAngle past the base angle: base 0,
            // spacing 90, index 1 gives 90°, placing it at (0, 0, radius).
            var angleR = (angleD + deltaAngle * element.railElem.railIndex) * Mathf.Deg2Rad;
            var localPos = new Vector3(radius * Mathf.Cos(angleR), 0, radius * Mathf.Sin(angleR));

            // The direction of the element always points towards the center of the rotation
            trans.localPosition = localPos;
            // The element's forward axis lies along its radius vector.
            trans.localRotation = Quaternion.LookRotation(localPos, Vector3.up);
        }
    }

    private void OnDrawGizmos()
    {
    }
}
