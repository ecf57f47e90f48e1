/*
 * Represents one catchable object and carries it from setup to removal. Setup stores its type and
 * resets the eaten and caught flags, and SetupSpawned or SetupKinematic choose how it will move.
 * That motion only takes effect when SetActive lazily adds a Rigidbody and enables the collider,
 * which Awake turns off. Catch freezes the body, disables the collider and raises OnCatched. Eat
 * raises OnEaten and then goes through Destroy, which raises OnDestroy, sets destroyed and removes
 * the object after a short delay. EatableGroup listens to OnCatched and OnDestroy to keep its
 * membership current.
 */
using System.Collections;
using System.Collections.Generic;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.Events;

public class Eatable : MonoBehaviour
{
	[SerializeField] Collider collider;
	[SerializeField] Renderer renderer;
	[SerializeField] Material[] materials;

    [SerializeField] private float maxSpeed;
    [SerializeField] private float minSpeed;
    [SerializeField] private float minSpeedX;

    [SerializeField] FX catchFx;
    [SerializeField] FX destroyFx;
    [SerializeField] private Animator animator;

    [SerializeField] public bool catchGroup;

    [Header("Physic")]
	Vector3 initVelocity;
	bool kinematic;

	public bool destroyed;


	public EatableGroup group;

	public RailElem railElem;

	public EatableType Type { get; private set; }

	/// <summary>
	/// CURRENCY counts as good alongside GOOD; every other type does not.
	/// </summary>
	public bool IsGood() { return Type == EatableType.GOOD || Type == EatableType.CURRENCY; }

	public bool Eaten { get; private set; }
	public bool Catched { get; private set; }

	public Rigidbody Body { get; private set; }

	public UnityEvent OnEaten;
	public UnityEvent OnCatched;
	public UnityEvent OnDestroy;

	bool limitVelocity = false;

	void Awake()
	{
		// The collider stays off until SetActive, so an eatable that is set up but not yet
		// activated cannot collide.
		collider.enabled = false;
	}

    public void Setup(EatableType type)
	{
		Type = type;
		Eaten = false;
        Catched = false;
	}

	/// <summary>
	/// Velocity points toward the parent at eatableInitSpeed.
	/// </summary>
	public void SetupSpawned(CoreDef coreDef, Vector3 spawnPos)
    {
		transform.position = spawnPos;

		//Facing the eater
		var toParent = transform.parent.position - transform.position;
		// Requires a parent. Example: spawned 4 units from the parent with eatableInitSpeed 2, the
		// velocity has length 2 along that line. It is only applied when SetActive creates the
		// body.
		initVelocity = toParent.normalized * coreDef.eatableInitSpeed;

		kinematic = false;
	}

    public void SetupKinematic()
    {
        limitVelocity = true;
        // Must run before SetActive, which copies kinematic into the new body.
        kinematic = true;
    }

	public void SetIndex(int idx)
    {
		var idxComp = GetComponent<AmbianceSpecialAltArrayIndex>();
        if (idxComp == null)
            idxComp = gameObject.AddComponent<AmbianceSpecialAltArrayIndex>();

		idxComp.index = idx;
	}

	public void SetActive()
	{
        // The body is created only once, so calling SetupSpawned or SetupKinematic after the first
        // SetActive no longer changes its motion.
        if (Body == null)
        {
            Body = gameObject.AddComponent<Rigidbody>();
			Body.isKinematic = kinematic;
			Body.interpolation = RigidbodyInterpolation.Interpolate;
			Body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            Body.velocity = initVelocity;
			Body.detectCollisions = true;
		}
		if (collider != null)
			collider.enabled = true;
	}

	public void Catch()
    {
        // Requires SetActive to have run, since Body is only created there.
        Body.isKinematic = true;
		collider.enabled = false;
		Catched = true;

		OnCatched.Invoke();

        AlignedEatableSpecial align = GetComponent<AlignedEatableSpecial>();
		if (align)
        {
			align.SetCatched();
        }

        FX.TryPlayInstance(catchFx, transform, transform.parent);

		if (animator)
        {
			animator.SetTrigger("Catch");
		}
    }

	public void Eat()
    {
		Eaten = true;
		OnEaten.Invoke();
		// Eaten is set before OnEaten fires, and Destroy then raises OnDestroy as well.
		Destroy();
	}

	public void DelayEat(float delay)
    {
		StartCoroutine(DelayEatRoutine(delay));
	}

	IEnumerator DelayEatRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		Eat();
	}

	public void Destroy()
	{
		OnDestroy.Invoke();

		destroyed = true;
		// destroyed flags the eatable at once, while the object itself remains for another 0.1 s.
		Destroy(gameObject, 0.1f);

		FX.TryPlayInstance(destroyFx, transform, transform.parent);
	}
}
