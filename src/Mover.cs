/*
 * Oscillates an object between two points on either side of where it stood at reset, along a
 * curve, and reacts to zone state changes. OnReset, also run at Start, records the center and both
 * endpoints and restarts the clock. FixedUpdate then ping-pongs along the curve while moving is
 * true. SetCurrent stops the motion at once, snapping to the center and disabling the component.
 * SetCleared instead eases the object back to the center in a coroutine.
 */
using System.Collections;
using UnityEngine;
using TORVEVIK.UnityToolkit;
using Sirenix.OdinInspector;

public class Mover: MonoBehaviour, PooledObjectListener, IZoneListener
{
    public Vector3 delta;
    public AnimationCurve curve;
    public float pingPongDuration;
    public float moveToCenterDuration;
    public float direction;

    private Vector3 center;
    private Vector3 p1;
    private Vector3 p2;

    private bool moving = true;
    private float startTime;

    //----------------------------------------------------------------------------------------------------------------
    public void Setup(Vector3 p1, Vector3 p2, float speed)
    {
    }

    //----------------------------------------------------------------------------------------------------------------
    public void Start()
    {
        OnReset();
    }

    //----------------------------------------------------------------------------------------------------------------
    public void FixedUpdate()
    {
        if(!moving){ return; }

        // This is the time since OnReset. With pingPongDuration 2, after 1 s the curve time is
        // PingPong(0.75, 1) = 0.75, and after 2 s it is PingPong(1.25, 1) = 0.75 again, now
        // heading back.
        var currentTime = Time.time - startTime;
        // The quarter offset in curve units starts the oscillation midway, so on a symmetric curve
        // the object begins at the center, whatever pingPongDuration is.
        var curveTime = Mathf.PingPong((currentTime / pingPongDuration) + 0.25f, 1f);
        var pos = Vector3.Lerp(p1, p2, curve.Evaluate(curveTime));
        // p1 and p2 are world positions taken in OnReset.
        transform.position = pos;
    }

    //----------------------------------------------------------------------------------------------------------------
    public void OnRelease()
    {
    }

    //----------------------------------------------------------------------------------------------------------------
    public void OnReset()
    {
        moving = true;
        // Stop may have disabled the component on the object's last use.
        enabled = true;
        startTime = Time.time;
        // center is the position at reset, which both Stop and MoveToCenter return the object to.
        center = transform.position;
        // direction scales delta and can flip it: with delta (1,0,0) and direction -1, p1 lies at
        // +1 and p2 at -1 on X.
        p1 = transform.position - delta * direction;
        p2 = transform.position + delta * direction;
    }

    //----------------------------------------------------------------------------------------------------------------
    public void SetLater() {}

    //----------------------------------------------------------------------------------------------------------------
    public void SetNext() {}

    //----------------------------------------------------------------------------------------------------------------
    public void SetCurrent()
    {
        Stop();
    }

    //----------------------------------------------------------------------------------------------------------------
    public void SetPast() {}

    //----------------------------------------------------------------------------------------------------------------
    public void SetCleared()
    {
        StartCoroutine(MoveToCenter());
    }

    //----------------------------------------------------------------------------------------------------------------
    IEnumerator MoveToCenter()
    {
        // Clearing moving first keeps FixedUpdate from overwriting the eased position.
        moving = false;

        var startPos = transform.position;
        var duration = 0f;
        // Time advances by Time.deltaTime after each end-of-frame wait. A zero or negative
        // duration skips the loop, and the final assignment then snaps the object to the center.
        while(duration < moveToCenterDuration)
        {
            var t = duration / moveToCenterDuration;
            var pos = Vector3.Lerp(startPos, center, t);
            transform.position = pos;
            yield return new WaitForEndOfFrame();
            duration += Time.deltaTime;
        }
        // Inside the loop t stays below 1, so this assignment is what lands the object exactly on
        // the center.
        transform.position = center;
    }

    //----------------------------------------------------------------------------------------------------------------
    private void Stop()
    {
        moving = false;
        transform.position = center;
        // Disabling the component stops FixedUpdate until OnReset enables it again.
        enabled = false;
    }
}
