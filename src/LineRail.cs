/*
 * Moves the rail's eatables back and forth along a local X line of length lenght, with the height
 * read from yCurve at the normalized position. One shared state advances by speed each physics
 * step. Each element is offset by its railIndex times elemDeltaX, which spreads the elements along
 * the line. Each element is also turned to follow the slope by sampling a point a little further
 * along.
 */
using UnityEngine;

public class LineRail: Rail
{
    [SerializeField] private float lenght;
    [SerializeField] private AnimationCurve yCurve;
    [SerializeField] private float initDelta = 0f;
    [SerializeField] private float elemDeltaX;
    [SerializeField] private bool pingPong = true;

    private float currentState;
        
    //----------------------------------------------------------------------------------------------------------------
    protected override float GetRefSpeed()
    {
        // A zero refDuration gives a reference speed of 1 instead of dividing by zero. Otherwise a
        // length of 10 over 5 seconds gives 2, which Rail.Setup multiplies by speedMult.
        if(refDuration == 0f) { return 1f; }
        return (lenght) / refDuration;
    }

    //----------------------------------------------------------------------------------------------------------------
    private void Awake()
    {
    }

    //----------------------------------------------------------------------------------------------------------------
    private float GetXPos(float value)
    {
        if(lenght == 0f) { return 0f; }

        // PingPong folds the state into 0..lenght: with lenght 10, state 13 gives 7. When speed is
        // not positive the result is mirrored, so 7 becomes 3.
        var pingPong = Mathf.PingPong(value, lenght);
        return speed > 0f ? pingPong : lenght - pingPong;
    }

    //----------------------------------------------------------------------------------------------------------------
    private void FixedUpdate()
    {
        currentState += speed * Time.deltaTime;
        var xState = initDelta + currentState;

        for(var i = 0; i < content.Count; ++i)
        {
            // init
            var eatable = content[i];
            var tr = eatable.transform;
            var state = xState + elemDeltaX * eatable.railElem.railIndex;

            // compute
            var xPos = GetXPos(state);
            // xValue runs from 0 to 1, the range passed to yCurve.
            var xValue = xPos / lenght;
            var yValue = yCurve.Evaluate(xValue);
            var targetPos = transform.TransformPoint(new Vector3(xPos, yValue, 0f));
            eatable.transform.position = targetPos;

            // Avec échantillon
            var nextState = state + 0.05f;
            var xNextPos = GetXPos(nextState);
            var xNextValue = xNextPos / lenght;
            var yNextValue = yCurve.Evaluate(xNextValue);
            var nextPos = transform.TransformPoint(new Vector3(xNextPos, yNextValue, 0f));
            // The step towards the slightly later position approximates the path tangent. The
            // element's up axis is set perpendicular to it, in the plane facing Vector3.forward.
            var up = nextPos - targetPos;
            tr.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Cross(Vector3.forward, up));
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    private void OnDrawGizmos()
    {
    }
}
