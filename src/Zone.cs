/*
 * A zone of a level that tracks the eatables assigned to it, counts the good ones to catch and
 * those caught this turn, and decides whether it is empty. Awake must run before Assign, since it
 * creates the list. InitGlobal counts good eatables after assignment, InitTurn resets the turn
 * count, and PerfectTurn compares the two. Catch and destroy events remove eatables from its
 * lists, and state changes are forwarded to every IZoneListener below it, inactive ones included.
 */
using TORVEVIK.UnityToolkit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Zone : MonoBehaviour
{
    [SerializeField] public int zoneAddPreDelta = 0;
    [SerializeField] public int zoneAddPostDelta = 0;

    [SerializeField] public int postDY = 100;
    [SerializeField] public Vector2[] postDeltaPool;
    [SerializeField] public float jumpInDelay = 1;
    [SerializeField] public float jumpOutDurationMul = 1;
    [SerializeField] public Vector3 jumpOutRotation = new Vector3(360, 0, 0);
    [SerializeField] public float jumpInDurationMul = 1;
    [SerializeField] public Vector3 jumpInAddRotation = new Vector3(0, 0, 0);
    [SerializeField] public FX jumpInFx;
    [SerializeField] public FX perfectFx;

    public ThrowTarget throwTarget;
    [SerializeField] public CurrencySpawner currencySpawner;
    
    [Space]
    public Transform eaterPos;
    public SpawnPoint goodSpawner;
    public Rail obstacleRail;
    public Rail[] goodRails;

    /// <summary>
    /// Eatables carrying AlignedEatableSpecial, added in Assign and removed when caught.
    /// </summary>
    [HideInInspector] public List<AlignedEatableSpecial> aligneds = new List<AlignedEatableSpecial>();
    public bool optional;
    public bool skipJump = false;
    // Dynamic

    [HideInInspector] public bool last = false;
    /// <summary>
    /// Good eatables present when InitGlobal ran; catching does not lower it.
    /// </summary>
    private int totalToCatch;
    /// <summary>
    /// Good eatables caught since InitTurn, incremented by the catch listener added in Assign.
    /// </summary>
    private int catchedThisTurn;

    public void Awake()
    {
        eatables = new List<Eatable>();
    }

    public List<Eatable> eatables { get; private set; }

    /// <summary>
    /// The listeners capture the eatable and its align component. Catching removes the eatable from
    /// both lists and counts it if it is good, while destroying removes it from eatables only.
    /// </summary>
    public void Assign(Eatable eatable)
    {
        eatables.Add(eatable);

        var align = eatable.GetComponent<AlignedEatableSpecial>();
        if (align)
        {
            aligneds.Add(align);
        }
        
        eatable.OnCatched.AddListener(() => {
            eatables.Remove(eatable);
            if (align)
            {
                aligneds.Remove(align);
                
            }
            if (eatable.IsGood())
            {
                catchedThisTurn++;
            }
        } );
        eatable.OnDestroy.AddListener(() => {
            eatables.Remove(eatable);
        } );
    }

    /// <summary>
    /// All pieces show the aligned visual only when there is at least one piece and every piece is
    /// aligned to the eater; otherwise all show the unaligned visual. Example: three pieces with
    /// one out of line turn all three off.
    /// </summary>
    public void UpdateAligned(Eater eater)
    {
        var allAligned = aligneds.Count > 0;
        for (var i = 0; i < aligneds.Count; i++)
        {
            var align = aligneds[i];
            if (!align.IsAligned(eater))
            {
                allAligned = false;
                break;
            }
        }
        for (var i = 0; i < aligneds.Count; i++)
        {
            var align = aligneds[i];
            align.SetAlignedVisual(allAligned);
        }
    }

    /// <summary>
    /// Finds the throw target among active children, which may leave it null, and counts the good
    /// eatables; call this after assignment.
    /// </summary>
    public void InitGlobal()
    {
        throwTarget = GetComponentInChildren<ThrowTarget>();
        
        totalToCatch = 0;
        foreach(var eatable in eatables)
        {
            if (eatable.IsGood())
            {
                totalToCatch ++;
            }
        }
    }

    public void InitTurn()
    {
        catchedThisTurn = 0;
    }

    /// <summary>
    /// Needs more than one good eatable. With totalToCatch at 0 or 1 a turn is never perfect; with
    /// 3, all 3 must be caught this turn.
    /// </summary>
    public bool PerfectTurn()
    {
        return totalToCatch > 1 && catchedThisTurn == totalToCatch;
    }

    public void SpawnPerfect()
    {
        FX.TryPlayInstance(perfectFx, transform, transform.parent);
    }

    /// <summary>
    /// Checks in order of precedence: an optional zone is always empty; a zone with a throw target
    /// is empty exactly when that target is broken, ignoring eatables; otherwise the zone is empty
    /// when no good eatable remains.
    /// </summary>
    public bool CheckEmpty()
    {
        if (optional)
        {
            return true;
        }
        if (throwTarget != null)
        {
            return throwTarget.broken;
        }
        foreach(var eatable in eatables)
        {
            if (eatable.IsGood())
            {
                return false;
            }
        }
        return true;
    }

    public void Activate()
    {
        foreach(var eatable in eatables)
        {
            eatable.SetActive();
        }
    }

    public void Clear()
    {
        // Iterates over a copy, because the OnDestroy listener added in Assign removes from
        // eatables and would change the list during enumeration.
        var allEatables = new List<Eatable>(eatables);
        foreach (var eatable in allEatables)
        {
            eatable.Destroy();
        }
        eatables.Clear();
    }

    /// <summary>
    /// Each call searches children, inactive ones included, so listeners added after setup are
    /// reached too.
    /// </summary>
    public void SetLater()
    {
        foreach(var visual in GetComponentsInChildren<IZoneListener>(true))
        {
            visual.SetLater();
        }
    }

    public void SetNext()
    {
        foreach (var visual in GetComponentsInChildren<IZoneListener>(true))
        {
            visual.SetNext();
        }
    }

    public void SetCleared()
    {
        foreach (var visual in GetComponentsInChildren<IZoneListener>(true))
        {
            visual.SetCleared();
        }
    }

    public void SetCurrent()
    {
        foreach(var visual in GetComponentsInChildren<IZoneListener>(true))
        {
            visual.SetCurrent();
        }
    }

    public void SetPast()
    {
        foreach(var visual in GetComponentsInChildren<IZoneListener>(true))
        {
            visual.SetPast();
        }
    }
}
