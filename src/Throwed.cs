/*
 * Projectile launched from a spawner. Setup places it at an offset in the spawner's local space
 * and gives it an instant velocity along the spawner's forward, with gravity off. On touching
 * something deadly, a fire-mode projectile destroys a deadly eatable, or its sub-group, and keeps
 * flying. In every other case it plays its destroyed effect and removes itself. Either way,
 * OnHitObstacle is raised.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;
using UnityEngine.Events;

public class Throwed: MonoBehaviour
{
    [SerializeField] public Rigidbody body;
    [SerializeField] private FX destroyedFx;
    public UnityEvent OnHitObstacle;
    public bool OnFire { get; private set; }

    //----------------------------------------------------------------------------------------------------------------
    public void Setup(CoreDef coreDef, Transform spawner, bool onFire)
    {
        OnFire = onFire;
        transform.position = spawner.position + spawner.TransformDirection(coreDef.throwDeltaPos);

        body.isKinematic = false;
        body.useGravity = false;
        // VelocityChange ignores mass, so a throwingSpeed of 20 gives exactly 20 units per second.
        body.AddForce(spawner.forward * coreDef.throwingSpeed, ForceMode.VelocityChange);
    }

    //----------------------------------------------------------------------------------------------------------------
    private void OnTriggerEnter(Collider other)
    {
        var deadly = other.GetComponent<Deadly>();
        if(deadly)
        {
            var eatable = other.GetComponent<Eatable>();
            if(eatable && OnFire)
            {
                if(eatable.catchGroup && eatable.group != null)
                {
                    var catched = eatable.group.GetSubGroupOf(eatable);
                    foreach(var elem in catched)
                    {
                        elem.Destroy();
                    }
                }
                else
                {
                    eatable.Destroy();
                }
            }
            else
            {
                FX.TryPlayInstance(destroyedFx, transform, transform.parent);
                Destroy(gameObject);
            }
            // Unity defers Destroy to the end of the frame, so listeners still run while the
            // object exists.
            OnHitObstacle.Invoke();
        }
    }
}
