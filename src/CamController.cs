/*
 * Moves the camera toward a target each frame, smoothing each axis with its own SmoothDamp
 * settings. X and Y can each be locked to the camera's current value, while Z is always smoothed.
 * An Animator drives reset and victory animations.
 */
using UnityEngine;

public class CamController : MonoBehaviour
{
    public Camera cam;
    public Transform target;
    public bool fixedX;
    public bool fixedY;
    public Vector3 smoothTime;
    public Vector3 maxSpeed;
    public float smoothYTime;
    public float maxySpeed;

    public Animator anim;

    private float yVelocity = 0.0f;

    /// <summary>
    /// SmoothDamp writes each axis's speed back here, and it must persist between frames for smooth
    /// motion.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    private void Update()
    {
        if (target != null)
        {
            var pos = target.position;

            pos.z = Mathf.SmoothDamp(transform.position.z, pos.z, ref velocity.z, smoothTime.z, maxSpeed.z);

            if (fixedX)
            {
                pos.x = transform.position.x;
            }
            else
            {
                pos.x = Mathf.SmoothDamp(transform.position.x, pos.x, ref velocity.x, smoothTime.x, maxSpeed.x);
            }

            if (fixedY)
            {
                pos.y = transform.position.y;
            }
            else
            {
                pos.y = Mathf.SmoothDamp(transform.position.y, pos.y, ref velocity.y, smoothTime.y, maxSpeed.y);
            }

            transform.position = pos;
        }
    }

    public void Reset()
    {
        // Fires the reset trigger and clears the victory flag so the victory state ends.
        anim.SetTrigger("Reset");
        anim.SetBool("Victory", false);
    }

    public void Victory()
    {
        anim.SetBool("Victory", true);
    }
}
