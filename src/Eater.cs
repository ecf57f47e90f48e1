/*
 * Drives the player character: its growth state, rank visuals, fire mode, tongue attacks,
 * end-of-level throwing and jumps between zones. Setup must run first, because it stores the
 * CoreDef, creates the tongue and fire FX and enters state 0; StartEat also needs SetRank to have
 * supplied rankDef. Score feeds growth: points accumulate until the current EaterState's
 * scoreToNext, then the next state is entered, and the scale is interpolated between the state's
 * min and max. InitThrowing and StartThrowing arm a timed sequence that Update runs, with each
 * Throw spawning a projectile and shrinking the state. JumpTo queues zones that one coroutine
 * visits in order.
 */
using System.Collections.Generic;
using UnityEngine;
using TORVEVIK.UnityToolkit;
using System;
using TORVEVIK.UnityToolkit.ABTests;
using TORVEVIK.UnityToolkit.Pooling;
using TORVEVIK.UnityToolkit.Vibration;

public class Eater : MonoBehaviour
{
    [Serializable]
    public class Rank {
        public Material material;
        public Sprite thumb;
    }

    [SerializeField] private Animator anim;

    [SerializeField] public Tongue tonguePrefab;
	[SerializeField] public Transform visualObj;

    [SerializeField] FX deathFx;
    [SerializeField] FX endJumpFx;
    [SerializeField] FX winFx;

	[SerializeField] FX enterRankFx;

	[SerializeField] float jumpDuration;
	[SerializeField] AnimationCurve moveZCurve;
	[SerializeField] AnimationCurve moveYCurve;
	[SerializeField] AnimationCurve jumpRotationCurve;

	[SerializeField] Renderer[] characRenderers;

	public FX stateUpFx;

    [SerializeField] public List<Eater.Rank> ranks;

    [SerializeField] FX fireModeFxPrefab;

    [SerializeField] private long purchaseCost;
    [SerializeField] private long purchaseCostAlt;

    [HideInInspector] public UnityEngine.Events.UnityEvent onStateUp;
    [HideInInspector] public UnityEngine.Events.UnityEvent onThrowEnd;
    [HideInInspector] public UnityEngine.Events.UnityEvent OnFireChanged;

    [HideInInspector] public Tongue tongue;
    CoreDef coreDef;

    EaterState currentState;
    public int CurrentStateIndex { get; private set; }

    Zone currentZone;

    int currentScore;

    FX fireModeFx;
    public bool OnFire { get; private set; }

    EaterRank rankDef;

    public void Setup(CoreDef def, WeaponDef weapon, Zone startZone)
    {
        coreDef = def;
        currentZone = startZone;

        // debugTongue is static, so while it is set it replaces the prefab for every Eater.
        tongue = Instantiate(debugTongue ? debugTongue : tonguePrefab, transform);
        tongue.Setup(def.tongueDef, weapon);
        // When the tongue retracts, the listener lowers the TongueOut animator flag.
        tongue.onRolledIn.AddListener(OnTongueRolledIn);

        // On a fresh instance CurrentStateIndex is already 0, so SetState(0) counts as not growing
        // and eases toward state 0's minScale through ScaleDown.
        SetState(0);

        fireModeFx = Instantiate(fireModeFxPrefab, transform);
        fireModeFx.StopParticles();
        OnFire = false;


        currentZone.SetCurrent();

    }

    int lastRankIdx = -1;
    public void SetRank(int idx, EaterRank rankDef, int visualIdx)
    {
        this.rankDef = rankDef;

        // The enter FX plays only when the rank changes after the first call: idx 2 then 2 plays
        // nothing, 2 then 3 plays it, and the first call never plays it because lastRankIdx starts
        // at -1.
        var enter = lastRankIdx >= 0 && idx != lastRankIdx;
        lastRankIdx = idx;
        SetVisualRank(visualIdx);
        if (enter)
            FX.TryPlayInstance(enterRankFx, transform, transform.parent);
    }

    public void SetVisualRank(int visualIdx)
    {
        // visualIdx indexes ranks, and every renderer in characRenderers receives that rank's
        // material.
        var rank = ranks[visualIdx];
        foreach (var renderer in characRenderers)
            renderer.sharedMaterial = rank.material;
    }

    public void SetOnFire(bool onfire)
    {
        OnFire = onfire;
        tongue.SetOnFire(onfire);
        if (onfire)
            fireModeFx.PlayParticles();
        else
            fireModeFx.StopParticles();

        // Raised on every call, even when the value is unchanged.
        OnFireChanged.Invoke();
    }
    void SetState(int index)
    {
        // Growing snaps to the new state's minScale at once and plays stateUpFx. Any other change,
        // including staying at the same index, eases down over scaleDownDuration.
        var growing = index > CurrentStateIndex;
        CurrentStateIndex = index;
        currentState = coreDef.eaterStates[index];

        if (growing)
        {
            visualObj.localScale = new Vector3(currentState.minScale, currentState.minScale, currentState.minScale);
            FX.TryPlayInstance(stateUpFx, transform, transform.parent);
        }
        else
            StartCoroutine(ScaleDown(currentState.minScale));
    }
    [SerializeField] float scaleDownDuration = 0.5f;
    System.Collections.IEnumerator ScaleDown(float targetScale)
    {
        var startScale = visualObj.localScale.x;
        float remaining = scaleDownDuration;
        while(remaining > 0) {
            // Example: with a duration of 0.5 and 0.2 s left, pcent is 0.6, so the scale sits 60%
            // of the way from start to target.
            var pcent = 1 - remaining / scaleDownDuration;
            var scale = Mathf.Lerp(startScale, targetScale, pcent);
            visualObj.localScale = new Vector3(scale, scale, scale);
            yield return new WaitForEndOfFrame();
            remaining -= Time.deltaTime;
        }
        // Frame steps can overshoot zero, so the exact target is set after the loop.
        visualObj.localScale = new Vector3(targetScale, targetScale, targetScale);
    }

    void OnTongueRolledIn()
    {
        anim.SetBool("TongueOut", false);
    }

    public void StartEat(Vector3 point)
    {
        if (!Idle()) return;

        //Manage case of bullet time
        if (tongue.Idle)
        {
            // The target height is set to 0 before the tongue starts moving.
            point.y = 0;
        }
        // Tongue reach comes from the current rank, so SetRank must have been called before.
        tongue.StartMove(point, rankDef.maxTongueLenght);
        anim.SetBool("TongueOut", true);
    }
    public void StopEat()
    {
        tongue.StopMove();
        // Releasing also cuts a throwing sequence short; RemainingToThrow keeps its count, so a
        // later StartThrowing resumes it.
        StopThrowing();
    }

    public int RemainingToThrow { get; private set; }

    int totalToThrow;
    public void InitThrowing(int count)
    {
        totalToThrow = count;
        RemainingToThrow = count;
        // Records the state at the start so that Throw can map the remaining count back onto
        // states.
        startThrowStateIdx = CurrentStateIndex;
    }

    bool isThrowing = false;
    float nextThrowTime;

    int startThrowStateIdx;

    public void StartThrowing()
    {
        if (!Idle()) return;

        anim.SetBool("TongueOut", true);

        if (RemainingToThrow > 0)
        {
            // The delay is fixed on the first start only, since autoThrowDelay begins at -1:
            // throwDuration 2 with 8 to throw gives 0.25 s, and later starts reuse that value.
            if (autoThrowDelay < 0)
                autoThrowDelay = coreDef.throwDuration / RemainingToThrow;

            isThrowing = true;
            // Setting the time to now makes the first throw fire on the next Update.
            nextThrowTime = Time.time;
        }
    }

    public void StopThrowing()
    {
        if (isThrowing)
        {
            anim.SetBool("TongueOut", false);
            isThrowing = false;
        }
    }

    float autoThrowDelay = -1;

	void Throw()
	{
		anim.SetTrigger("Eat");

        var throwed = PoolsManager.InstantiatePrefab(coreDef.throwedPrefab, transform.parent, isActive: false);
        throwed.gameObject.SetActive(true);
        throwed.Setup(coreDef, transform, OnFire);
        // A projectile hitting an obstacle ends fire mode if it is on.
        throwed.OnHitObstacle.AddListener(() => { if (OnFire) SetOnFire(false); });

        RemainingToThrow--;
        if(CurrentStateIndex > 0)
        {
            // Example: 10 to throw from state 2 gives 3 per state. After two throws 8 remain and
            // 8/3 - 1 = 1, so the state drops to 1. At 5 remaining, 5/3 - 1 = 0, after which the
            // CurrentStateIndex > 0 guard stops further changes.
            int ballForOneState = Mathf.Max(1, totalToThrow / (startThrowStateIdx + 1));
            int newIndex = Mathf.Clamp((RemainingToThrow / ballForOneState) - 1, 0, coreDef.eaterStates.Count - 1);
            if (newIndex != CurrentStateIndex)
            {
                // Because the index is assigned first, SetState sees no growth, so the shrink is
                // animated by ScaleDown.
                CurrentStateIndex = newIndex;
                SetState(CurrentStateIndex);
            }
        }
    }

    private void Update()
    {
        if(isThrowing && Time.time >= nextThrowTime)
        {
            Throw();

            // The next throw is scheduled from the current time, and at most one throw happens per
            // Update, so a late frame delays later throws instead of firing extra ones.
            nextThrowTime = Time.time + autoThrowDelay;

            //Throwing end
            if(RemainingToThrow <= 0)
            {
                isThrowing = false;
                onThrowEnd.Invoke();
                anim.SetBool("TongueOut", false); //Safety hook
            }
        }
    }

    public void Score(int score)
    {
        anim.SetTrigger("Eat");
        currentScore += score;

        // Overflow carries over: with scoreToNext 10, having 8 points and adding 5 enters the next
        // state with 3. At most one state is gained per call. At the last state nothing advances
        // and points keep piling up.
        if(currentScore >= currentState.scoreToNext)
        {
            int index = CurrentStateIndex + 1;
            if (index < coreDef.eaterStates.Count)
			{
                currentScore -= currentState.scoreToNext;
                SetState(index);
			    onStateUp.Invoke();
            }
		}
		// The scale tracks progress within the state: with 3 of 12 points it sits a quarter of the
		// way from minScale to maxScale, and it is clamped at maxScale. This also replaces the
		// minScale just set by a state-up.
		float pcent = Mathf.Clamp01((float)currentScore / currentState.scoreToNext);
		float scale = Mathf.Lerp(currentState.minScale, currentState.maxScale, pcent);
		visualObj.localScale = new Vector3(scale, scale, scale);
    }

    public void Die()
	{
        //Layout / model / animation
        visualObj.gameObject.SetActive(false);
        FX.TryPlayInstance(deathFx, visualObj, transform.parent);
    }

    public bool Idle()
    {
        // Idle means no jump is running and the tongue reports idle; StartEat and StartThrowing do
        // nothing otherwise.
        return jumpRoutine == null && tongue.Idle;
	}

    Coroutine jumpRoutine;
    List<Zone> pendingTargets = new List<Zone>();
    public void JumpTo(Zone zone)
    {
        // Zones queue up. A jump starts at once only when none is running; otherwise the running
        // routine takes the next zone when it finishes.
        pendingTargets.Add(zone);
        if (jumpRoutine == null)
            JumpToNext();
    }

    void JumpToNext()
    {
        //Find skippable last zones
        Zone target = null;
        // Zones marked skipJump are dropped here, so several can be passed in one go. An empty
        // queue clears jumpRoutine, which makes the eater idle again.
        while(target == null && pendingTargets.Count > 0)
        {
            var firstTarget = pendingTargets[0];
            pendingTargets.RemoveAt(0);
            if(!firstTarget.skipJump)
                target = firstTarget;
        }
        
        if (target != null)
            jumpRoutine = StartCoroutine(JumpToRoutine(target));
        else
            jumpRoutine = null;
    }

    [SerializeField] float jumpYMax = 1;
	int moveDir = 1;
    System.Collections.IEnumerator JumpToRoutine(Zone zone)
    {
        if (currentZone != null)
            currentZone.SetPast();

        if (zone.jumpInDelay > 0)
            yield return new WaitForSeconds(zone.jumpInDelay);

        anim.SetTrigger("Jump");
        anim.ResetTrigger("Eat");

        var initPos = transform.position;
        // The rotation is absolute: it is lerped from zero toward the old zone's out rotation plus
        // the new zone's in offset.
        var targetRotation = currentZone.jumpOutRotation + zone.jumpInAddRotation;

        // Both zones scale the duration: jumpDuration 1 with multipliers 0.5 and 2 stays at 1 s.
        var realJumpDuration = jumpDuration * currentZone.jumpOutDurationMul * zone.jumpInDurationMul;

		var remainingDuration = realJumpDuration;
		while(remainingDuration > 0)
        {
            var pcent = 1 - (remainingDuration / realJumpDuration);

            var pos = Vector3.Lerp(initPos, zone.eaterPos.position, moveZCurve.Evaluate(pcent));
            // Height from moveYCurve is added on top of the straight-line path; the final snap
            // after the loop discards any offset left at the end.
            pos.y += moveYCurve.Evaluate(pcent);

			transform.position = pos;

            var angles = Vector3.Lerp(Vector3.zero, targetRotation, jumpRotationCurve.Evaluate(pcent));
			transform.localRotation = Quaternion.Euler(angles);

			// Advances once per physics step.
			yield return new WaitForFixedUpdate();

            remainingDuration -= Time.deltaTime;
        }

        transform.position = zone.eaterPos.position;
		transform.localRotation = Quaternion.Euler(targetRotation);

        zone.Clear();

        currentZone = zone;
        
        currentZone.SetCurrent();

        if (zone.jumpInFx)
        {
            FX.TryPlayInstance(zone.jumpInFx, transform, transform.parent);
        }
        else
        {
            FX.TryPlayInstance(endJumpFx, transform, transform.parent);
        }

        // Landing on the last zone plays winFx with a success vibration; any other landing
        // vibrates with the error pattern.
        if (currentZone.last)
        {
            FX.TryPlayInstance(winFx, transform, transform.parent);
            VibrationManager.Vibrate(VibrationManager.VibrationType.Success);
        } else
            VibrationManager.Vibrate(VibrationManager.VibrationType.Error);

        // Chains straight into the next queued zone, and jumpRoutine stays set until the queue
        // runs dry.
        JumpToNext();
    }

	static public Tongue debugTongue = null;

	public long GetPurchaseCost()
	{
        // When the alternate-skin-costs feature is active, the alternate price applies.
        if (UniqueInstance<ABFeaturesController>.Instance.IsFeatureActive(Features.FEAT_ALT_SKINS_COSTS, true))
            return purchaseCostAlt;

        return purchaseCost;
    }

    [ContextMenu("TEST")]
	public void Test()
	{
		var app = FindObjectOfType<AppController>();
        if (app)
        {
            // Editor helper: forces this skin on the AppController found in the scene, then calls
            // its Quit.
            app.ForcedSkin = this;
            app.Quit();
        }
	}
}
