/*
 * The player's tongue is a three-state machine (idle, rolling out, rolling in) whose length is its
 * local Z scale. StartMove sets the maximum length and lets the current state react; from IDLE
 * this starts a roll-out that shows the tongue, enables colliders, clears near misses and slows
 * time. Update extends the tongue in unscaled time up to maxLen, or retracts it while pulling
 * caught eatables back and eating them. Trigger contacts go to the current state's catch action.
 * Fire mode widens and lengthens the tongue and destroys bad eatables instead of ending the
 * roll-out.
 */
using System.Collections.Generic;
using UnityEngine;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.FSM;

public class Tongue: MonoBehaviour
{
    [SerializeField] private Collider collider;
    [SerializeField] private Collider fireCollider;
    [SerializeField] private Transform tongueTip;
    [SerializeField] private Transform nearMissTip;
    [SerializeField] private WeaponDef weaponDef;
    [SerializeField] private Gradient colorGradiant;
    [SerializeField] private Gradient fireColorGradiant;
    [SerializeField] private float fireColorSpeed;
    [SerializeField] private Color dieColor;
    [SerializeField] private Material refMat;
    [SerializeField] private Renderer[] renderers;
    [SerializeField] private float catchVisualWidth;
    [SerializeField] private float eatRadius;
    [SerializeField] private float fireWidth;

    [SerializeField] private float snapSpeedX;
    [SerializeField] private Transform tongueObjectCont;

    /// <summary>
    /// Optional visual built from weaponDef.objectPrefab under tongueObjectCont. CreateObject
    /// replaces it, and SetVisible toggles it.
    /// </summary>
    private TongueObject tongueObj;

    public NearMiss nearMiss;

    /// <summary>
    /// When set, this overrides the weaponDef at Awake and at Setup for every tongue.
    /// </summary>
    public static WeaponDef forceVisualDef;

    private TongueDef def;
    private float maxLen;
    private Material material;
    /// <summary>
    /// Set by SetOnFire; it changes the tongue's width, extra length, color and how bad eatables
    /// are handled.
    /// </summary>
    private bool OnFire;
    /// <summary>
    /// Hides the renderers in SetVisible, while tongueObj still follows the requested visibility.
    /// </summary>
    public static bool DebugForceHidden = false;

    /// <summary>
    /// State type that adds move and catch hooks to the toolkit's state base. A null hook means
    /// that event is ignored in that state.
    /// </summary>
    public class TongueStateType: StateBase<TongueStateType>
    {
        public System.Action startMove;
        public System.Action stopMove;
        public System.Action<Eatable> catchAction;
    }
    FiniteStateMachine<TongueStateType> stateMachine = new FiniteStateMachine<TongueStateType>();
    TongueStateType IDLE;
    TongueStateType ROLL_OUT;
    TongueStateType ROLL_IN;

    public bool Idle => stateMachine.CurrentState == IDLE;

    public UnityEngine.Events.UnityEvent onRollingOut;
    public UnityEngine.Events.UnityEvent onRollingIn;
    public UnityEngine.Events.UnityEvent onRolledIn;

    //----------------------------------------------------------------------------------------------------------------
    private void Awake()
    {
        if(forceVisualDef != null)
        {
            weaponDef = forceVisualDef;
        }

        // IDLE reacts only to startMove. ROLL_OUT handles press, release, update and catches.
        // ROLL_IN only updates and catches, so StartMove and StopMove do nothing while the tongue
        // retracts.
        IDLE = new TongueStateType()
        {
            startAction = null,
            startMove = StartRollOut
        };

        ROLL_OUT = new TongueStateType()
        {
            startAction = RollOutStart,
            startMove = RollOutDown,
            updateAction = RollOutUpdate,
            stopMove = RollOutUp,
            catchAction = CatchRollOut
        };

        ROLL_IN = new TongueStateType()
        {
            startAction = RollInStart,
            updateAction = RollInUpdate,
            catchAction = CatchRollIn
        };
    }
    

    //----------------------------------------------------------------------------------------------------------------
    public void Setup(TongueDef def, WeaponDef weaponDef)
    {
        // Checking again here applies the override even if it was set after Awake.
        if(forceVisualDef != null) { weaponDef = forceVisualDef; }
        this.def = def;
        this.weaponDef = weaponDef;

        // Each tongue gets its own material instance, so its color changes stay off the reference
        // material.
        this.material = new Material(weaponDef.refMat);
        foreach(var renderer in renderers) { renderer.sharedMaterial = material; }
        CreateObject();

        // Setup leaves the tongue hidden, idle and at zero length; SetScale with Z 0 keeps the tip
        // scale at 1.
        SetVisible(false);
        stateMachine.SetState(IDLE);
        var scale = transform.localScale;
        scale.z = 0f;
        SetScale(scale);
        SetOnFire(false);
    }

    //----------------------------------------------------------------------------------------------------------------
    public void CreateObject()
    {
        // The previous object is destroyed first, so repeated calls do not stack visuals.
        if(tongueObj != null)
        {
            Destroy(tongueObj.gameObject);
        }

        if(weaponDef.objectPrefab != null)
        {
            tongueObj = Instantiate(weaponDef.objectPrefab, tongueObjectCont);
            tongueObj.transform.localScale = Vector3.one;
            tongueObj.transform.localRotation = Quaternion.identity;
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void SetOnFire(bool onfire)
    {
        OnFire = onfire;
        var s = transform.localScale;
        // Only X changes, so the current length in Z is kept.
        s.x = onfire ? fireWidth : 1f;
        transform.localScale = s;

        if(tongueObj != null)
        {
            var scale = onfire ? weaponDef.tongueObjectFireScale : 1f;
            tongueObj.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void StartMove(Vector3 point, float len)
    {
        maxLen = len;
        if(OnFire)
        {
            // The fire bonus depends on OnFire at the moment StartMove runs.
            maxLen += def.fireModeAddLenght;
        }
        // From IDLE this starts a roll-out; in ROLL_OUT it reaches RollOutDown; ROLL_IN has no
        // startMove.
        stateMachine.CurrentState.startMove?.Invoke();
    }

    //----------------------------------------------------------------------------------------------------------------
    public void StopMove()
    {
        stateMachine.CurrentState.stopMove?.Invoke();
    }

    /// <summary>
    /// Set when the button is released during a fire-mode roll-out. The tongue then keeps extending
    /// and turns back only on reaching maxLen.
    /// </summary>
    bool rolloutOnMax;

    //----------------------------------------------------------------------------------------------------------------
    void RollOutUp()
    {
        if(OnFire)
        {
            rolloutOnMax = true;
        }
        else
        {
            // Outside fire mode, releasing the button turns the tongue back at once.
            StopRollOut();
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    void RollOutDown()
    {
    }

    //----------------------------------------------------------------------------------------------------------------
    void StartRollOut()
    {
        stateMachine.SetState(ROLL_OUT);
    }

    //----------------------------------------------------------------------------------------------------------------
    public void StopRollOut()
    {
        // Restores normal time after the slowdown from RollOutStart, and clears rolloutOnMax for
        // the next roll-out.
        stateMachine.SetState(ROLL_IN);
        Time.timeScale = 1f;
        rolloutOnMax = false;
    }


    private void FixedUpdate()
    {

    }

    private void Update()
    {
        // All per-frame tongue work runs through the current state's update action here, in
        // Update.
        stateMachine.Update();

    }

    //----------------------------------------------------------------------------------------------------------------
    void SetVisible(bool visible)
    {
        var v = DebugForceHidden ? false : visible;
        foreach(var renderer in renderers) { renderer.enabled = v; }

        if(tongueObj != null)
        {
            tongueObj.gameObject.SetActive(visible);
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void RollOutStart()
    {
        SetVisible(true);
        onRollingOut.Invoke();
        collider.enabled = true;
        // The fire collider is active only during fire-mode roll-outs.
        fireCollider.enabled = OnFire;
        // Near misses and caught items from the previous roll-out are dropped before this one
        // starts.
        nearMiss.Clear();
        catched.Clear();
        
        // Time slows for the roll-out. Both roll speeds use unscaled time, so the tongue itself
        // keeps its pace.
        Time.timeScale = def.timeScale;
    }

    //----------------------------------------------------------------------------------------------------------------
    void RollOutUpdate()
    {
        var scale = transform.localScale;
        // With rollOutSpeed 20 and 0.05 s of unscaled time, Z grows by 1 per frame, capped at
        // maxLen.
        var value = Mathf.Min(maxLen, scale.z + Time.unscaledDeltaTime * def.rollOutSpeed);
        scale.z = value;
        SetScale(scale);
        UpdateColor(value);

        SnapUpdate();
        // Outside fire mode the tongue waits at maxLen until release calls StopRollOut.
        if(rolloutOnMax && scale.z >= maxLen)
        {
            StopRollOut();
        }
    }


    //----------------------------------------------------------------------------------------------------------------
    void UpdateColor(float len)
    {
        // In normal mode the length fraction picks the gradient color, so a length of 3 out of 6
        // gives 0.5. In fire mode the fire gradient cycles at fireColorSpeed in scaled time,
        // wrapping from 1 back to 0.
        var grad = OnFire ? weaponDef.fireColorGradiant : weaponDef.colorGradiant;
        float value;

        if(OnFire)
        {
            fireColorState = Mathf.Repeat(fireColorState + weaponDef.fireColorSpeed * Time.deltaTime, 1f);
            value = fireColorState;
        }
        else
        {
            value = len / maxLen;
        }

        material.color = grad.Evaluate(value);
    }

    //----------------------------------------------------------------------------------------------------------------
    void RollInStart()
    {
        // Entering roll-in settles the near misses. onNearMissed fires for each listed one, and
        // every recorded deadly eatable is destroyed.
        nearMiss.Apply();
        onRollingIn.Invoke();
    }

    //----------------------------------------------------------------------------------------------------------------
    void SnapUpdate()
    {
        // Only caught items that are not null and not yet eaten are moved.
        for(var i = 0; i < catched.Count; ++i)
        {
            var eatable = catched[i];
            if(eatable != null && !eatable.Eaten)
            {
                var distX = eatable.transform.position.x - transform.position.x;
                // Caught items outside catchVisualWidth are nudged along X towards the centre.
                if(Mathf.Abs(distX) > catchVisualWidth)
                {
                    var dir = Mathf.Sign(distX);
                    var x = dir * snapSpeedX * Time.deltaTime;
                    // With snapSpeedX 10 and a 0.02 s frame, an item 2 units to the right moves
                    // 0.2 left. The step is fixed and not limited to the band edge.
                    eatable.transform.position -= new Vector3(x, 0f, 0f);
                }
            }
        }
    }

    private float fireColorState;

    //----------------------------------------------------------------------------------------------------------------
    void RollInUpdate()
    {
        // dist uses unscaled time. It is also how far caught items are pulled back this frame, so
        // they travel with the shrinking tongue.
        float dist = Time.unscaledDeltaTime * def.rollInSpeed;
        var scale = transform.localScale;
        scale.z = Mathf.Max(0f, scale.z - dist);
        SetScale(scale);
        if(OnFire)
        {
            UpdateColor(scale.z);
        }

        SnapUpdate();

        for(var i = 0; i < catched.Count; ++i)
        {
            var eatable = catched[i];
            if(eatable != null && !eatable.Eaten)
            {
                eatable.transform.position -= dist * transform.forward;

                // Snap to center logic
                var distX = eatable.transform.position.x - transform.position.x;
                if(Mathf.Abs(distX) > catchVisualWidth)
                {
                    // Nudged towards the centre, as in SnapUpdate.
                    var dir = Mathf.Sign(distX);
                    var x = dir * snapSpeedX * Time.deltaTime;
                    eatable.transform.position -= new Vector3(x, 0f, 0f);
                }

                var delta = eatable.transform.position - transform.position;
                // An item is eaten once it is within eatRadius of the base, or once it is level
                // with or behind the base along forward.
                if(delta.magnitude <= eatRadius || Vector3.Dot(delta, transform.forward) <= 0f)
                {
                    Eat(eatable);
                }
            }
        }

        // At zero length every caught item still uneaten is eaten, so nothing stays caught after
        // the tongue is back.
        if(scale.z <= 0f)
        {
            for(var i = 0; i < catched.Count; ++i)
            {
                var eatable = catched[i];
                if(!eatable.Eaten)
                {
                    Eat(eatable);
                }
            }

            SetVisible(false);
            onRolledIn.Invoke();
            // Back in IDLE, the next StartMove can begin a new roll-out.
            stateMachine.SetState(IDLE);
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    void Eat(Eatable eatable)
    {
        eatable.Eat();
    }

    //----------------------------------------------------------------------------------------------------------------
    void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
        // The tips get the inverse of the tongue's Z scale: at length 4 their Z is 0.25. At length
        // 0 it stays 1 rather than dividing by zero.
        var compensation = 1f;
        if(scale.z > 0f)
        {
            compensation = 1f/scale.z; 
        }
        tongueTip.localScale = new Vector3(tongueTip.localScale.x, tongueTip.localScale.y, compensation);
        nearMissTip.localScale = new Vector3(nearMissTip.localScale.x, nearMissTip.localScale.y, compensation);
    }

    //----------------------------------------------------------------------------------------------------------------
    void CatchRollOut(Eatable eatable)
    {
        // A caught eatable is no longer a near miss, so it leaves both near-miss lists first.
        nearMiss.Remove(eatable);
        Catch(eatable);
        // Outside fire mode, touching a bad eatable ends the roll-out and shows the die color.
        // Catch has already taken it, so it is pulled in too.
        if(eatable.Type == EatableType.BAD && !OnFire)
        {
            StopRollOut();
            material.color = weaponDef.dieColor;
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    void CatchRollIn(Eatable eatable)
    {
        // While retracting, bad eatables are ignored.
        if(eatable.Type == EatableType.BAD) { return; }
        Catch(eatable);
    }

    List<Eatable> catched = new List<Eatable>();

    //----------------------------------------------------------------------------------------------------------------
    void Catch(Eatable eatable)
    {
        // In fire mode a bad eatable is destroyed instead of caught.
        if(eatable.Type == EatableType.BAD && OnFire)
        {
            eatable.Destroy();
        }
        else
        {
            // Eatables reporting Catched are skipped. For catch-group eatables, the sub-group the
            // group returns is caught together.
            if(!eatable.Catched)
            {
                if(eatable.catchGroup && eatable.group != null)
                {
                    var catchedGroup = eatable.group.GetSubGroupOf(eatable);
                    foreach(var elem in catchedGroup)
                    {
                        CatchEatableElem(elem);
                    }
                }
                else
                {
                    CatchEatableElem(eatable);
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    void CatchEatableElem(Eatable eatable)
    {
        eatable.Catch();
        // As a sibling of the tongue rather than a child, the item is not stretched by the
        // tongue's Z scale.
        eatable.transform.parent = transform.parent;
        catched.Add(eatable);
    }

    //----------------------------------------------------------------------------------------------------------------
    public void OnTriggerEnter(Collider other)
    {
        var eatable = other.GetComponent<Eatable>();
        if(eatable)
        {
            // IDLE has no catch action, so contacts while idle are ignored.
            stateMachine.CurrentState.catchAction?.Invoke(eatable);
        }
    }
}
