/*
 * Builds and runs one play-through. A level is laid out as zones along +z, filled with eatables on
 * rails and spawners, and the eater is placed at the first zone. A state machine with warmup,
 * started, level-ended and game-over states routes input and per-frame updates. Warmup rebuilds
 * everything and Go enters the started state, where input starts or stops eating. Eatable and
 * tongue callbacks adjust score, combo and the remaining-to-eat count. When an eat ends,
 * CheckNextZone moves the eater over emptied zones and ActivateReachableZones wakes the zones
 * within tongue reach.
 */
using System;
using System.Linq;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.FSM;
using TORVEVIK.UnityToolkit.Pooling;
using TORVEVIK.UnityToolkit.Vibration;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

public class CoreController : MonoBehaviour
{
    /// <summary>
    /// Raised once per perfect zone in CheckScore, with that zone and how many perfect zones came
    /// before it in the same pass (0-based).
    /// </summary>
    public class PerfectZoneEvent : UnityEvent<Zone, int>
    {
    }

    /// <summary>
    /// Used for onPerfectZones and onNearMissedScore with (multiplied score gained, count), and for
    /// onPerfectFinish with (gain, 1).
    /// </summary>
    public class SpecialScoreEvent : UnityEvent<int, int>
    {
    }

    /// <summary>
    /// Arguments are the amount, the transform it came from (null for bonus scores) and whether it
    /// is a special bonus.
    /// </summary>
    public class ScoreEvent : UnityEvent<int, Transform, bool>
    {
    }

    [SerializeField] public CamController camController;

    [SerializeField] public CoreDef coreDef;

    /// <summary>
    /// Extra z distance added to the tongue reach when ActivateReachableZones decides which zones
    /// to activate.
    /// </summary>
    [SerializeField] private float safeZoneActivationDist = 10f;

    /// <summary>
    /// Parent of the level, eater and background props; Cleanup empties it.
    /// </summary>
    [SerializeField] private Transform instanceCont;

    [SerializeField] private BulletTimeFx bulletTimeFx;

    public enum GameState
    {
        WARMUP,
        STARTED,
        LEVEL_ENDED,
        GAME_OVER
    }

    /// <summary>
    /// A state plus optional input handlers; InputDown, InputMove and InputUp invoke the current
    /// state's handler only when it is set.
    /// </summary>
    public class GameStateType : StateBase<GameStateType>
    {
        public Action<Vector3> inputDownAction;
        public Action<Vector3> inputMoveAction;
        public Action inputUpAction;
    }

    [HideInInspector] public PerfectZoneEvent onPerfectZone = new PerfectZoneEvent();

    [HideInInspector] public SpecialScoreEvent onPerfectZones = new SpecialScoreEvent();

    [HideInInspector] public ScoreEvent onScore = new ScoreEvent();

    [HideInInspector] public ScoreEvent onEatCurrency = new ScoreEvent();

    [HideInInspector] public SpecialScoreEvent onNearMissedScore = new SpecialScoreEvent();

    [HideInInspector] public SpecialScoreEvent onPerfectFinish = new SpecialScoreEvent();

    [HideInInspector] public UnityEvent onGameStarted;

    [HideInInspector] public UnityEvent onGameContinued;

    [HideInInspector] public UnityEvent onLevelStarted;

    [HideInInspector] public UnityEvent onGameOver;

    [HideInInspector] public UnityEvent onGameEnded;

    [HideInInspector] public UnityEvent onFireChange;

    public int Score { get; private set; }

    public int Combo { get; private set; }

    public FiniteStateMachine<GameStateType> GameStateMachine = new FiniteStateMachine<GameStateType>();

    public Level CurrentLevel { get; private set; }

    public Eater CurrentEater { get; private set;  }

    /// <summary>
    /// Reset only in EnterWarmup, so CanContinue allows one continue per run.
    /// </summary>
    public int ContinueCount { get; private set; }

    /// <summary>
    /// Snapshot of RemainingToEat right after the level is built; OnBreakChest compares a chest's
    /// hit count against it for a perfect finish.
    /// </summary>
    public int MaxToEat { get; private set; }

    /// <summary>
    /// Incremented for each non-optional good eatable made by CreateEatable, decremented in OnEat
    /// for every non-deadly eat during play; zero or less is one of the victory conditions.
    /// </summary>
    public int RemainingToEat { get; private set; }

    /// <summary>
    /// Counts zones passed, over the level's zoneCount; 1 once the last zone is passed.
    /// </summary>
    public float CompletionRatio => (float)currentZoneIdx / currentLevelDef.zoneCount;

   /// <summary>
   /// Grows by the unmultiplied increment in IncScore while the eater is not on fire. It decays in
   /// GameUpdate until it reaches FireMaxScore, and StartFire spends it.
   /// </summary>
   public float FireScore { get; private set; }

   public int FireMaxScore => coreDef.fireMaxScore;

   public bool FireReady => FireScore >= FireMaxScore;

   /// <summary>
   /// When set, CreateLevel instantiates this instead of coreDef.levelPrefab.
   /// </summary>
   public Level OverrideLevelPrefab;

   public int LevelIdx { get; private set; }

   public int RankIdx { get; private set; }

   public EaterRank RankDef { get; private set; }

   public int VisualRankIdx { get; private set; }

   /// <summary>
   /// When set, replaces the pattern's obstacle definition on every obstacle rail CreateZone fills.
   /// </summary>
   public ObstacleDef ForceObstacle;

   public CurrentLevelStats CurrentLevelStats { get; private set; }

   public Zone CurrentZone { get; private set; }

   public Zone NextZone { get; private set; }

   /// <summary>
   /// While true, GameUpdate sets the eater on fire on any frame it is not already burning.
   /// </summary>
   public bool ForceFireModeReady { get; set; }

   private WeaponDef weaponDef;

   private Eater eaterPrefab;

   private float nextStateTime;
    
   /// <summary>
   /// System.Random, created once in Awake; drives level layout, rail speeds and background props.
   /// </summary>
   private Random random;

   private LevelDef currentLevelDef;

   /// <summary>
   /// Zones passed since the level was built; CheckNextZone increments it once per advance.
   /// </summary>
   private int currentZoneIdx;

   public GameStateType GS_WARMUP;

   public GameStateType GS_STARTED;

   public GameStateType GS_LEVEL_ENDED;

   public GameStateType GS_GAME_OVER;

    /// <summary>
    /// Only the started state has an update action and input handlers, so input and per-frame game
    /// logic are ignored in every other state.
    /// </summary>
    public void Awake()
    {
        // Transform changes are no longer pushed to physics automatically; they reach it at the
        // next simulation step or an explicit sync.
        Physics.autoSyncTransforms = false;
        
        GS_WARMUP = new GameStateType
        {
            startAction = EnterWarmup,
        };
        
        GS_STARTED = new GameStateType
        {
            startAction = GameStarted,
            updateAction = GameUpdate,
            inputDownAction = StartEat,
            inputUpAction = StopEat,
        };
        
        GS_LEVEL_ENDED = new GameStateType
        {
            startAction = OnLevelEnded,
        };
        
        GS_GAME_OVER = new GameStateType
        {
            startAction = OnGameOver
        };

        random = new Random();
    }

    [ContextMenu("QUIT")]
    public void Quit()
    {
        Warmup();
    }

    public void Warmup()
    {
        GameStateMachine.SetState(GS_WARMUP);
    }

    /// <summary>
    /// The order matters: Cleanup clears the previous instances first, and CreateLevel must run
    /// before CreateEater because the eater is placed at CurrentZone.
    /// </summary>
    private void EnterWarmup()
    {
        // Resets any bullet-time slowdown left over from OnEatRollingOut.
        Time.timeScale = 1;

        Cleanup();

        ContinueCount = 0;
        
        Score = 0;
        
        Combo = 1;
        
        CurrentLevelStats = new CurrentLevelStats();
        
        FireScore = 0;

        CreateLevel();

        CreateEater();
        
        onLevelStarted.Invoke();
        
        camController.Reset();
    }

    public void Continue()
    {
        CreateEater();
        
        GameStateMachine.SetState(GS_STARTED);

        onGameContinued.Invoke();
        
        ContinueCount++;
        
        CheckNextZone();
    }

    public bool CanContinue()
    {
        return ContinueCount == 0;
    }

    public void Go()
    {
        onGameStarted.Invoke();

        GameStateMachine.SetState(GS_STARTED);
    }

    private void GameStarted()
    {
    }

    [ContextMenu("RESET LEVEL")]
    public void Restart()
    {
        Warmup();

        Go();
    }

    public void SetLevelIdx(int idx)
    {
        LevelIdx = idx;
    }
    
    public void SetRank(int idx, EaterRank rankDef, int visualRankIdx)
    {
        RankIdx = idx;
        RankDef = rankDef;
        VisualRankIdx = visualRankIdx;

        if (CurrentEater != null)
        {
            CurrentEater.SetRank(idx, rankDef, visualRankIdx);
        }
    }

    private void OnLevelEnded()
    {
        onGameEnded.Invoke();
        
        VibrationManager.Vibrate(VibrationManager.VibrationType.HEAVY);
    }

    public void StartNextLevel()
    {
        NextLevel();
        
        GameStateMachine.SetState(GS_WARMUP);
    }

    private void NextLevel()
    {
        SetLevelIdx(LevelIdx + 1);
    }

    private void OnGameOver()
    {
        onGameOver.Invoke();
    }
    
    private ObstacleDef DrawObstacleWithDiff(int diff)
    {
        var possibleObstacles = coreDef.obstacles.Where(o => o.difficulty == diff).ToList();

        return random.ListElem(possibleObstacles);
    }

    /// <summary>
    /// Lays out one zone from firstZonePool, then zoneCount zones cycling through zonesPoolOrder,
    /// then one zone per entry of lastZonesListPool, with only the final one marked last. For
    /// example, zoneCount 7 with two last-zone pools gives 10 zones. The position and both
    /// direction signs are threaded through every CreateZone call, so each zone continues where the
    /// previous one ended.
    /// </summary>
    private void CreateLevel()
    {
        // get level def
        currentLevelDef = coreDef.GetLevel(LevelIdx);

        // level instance
        CurrentLevel = PoolsManager.InstantiatePrefab(OverrideLevelPrefab ? OverrideLevelPrefab : coreDef.levelPrefab, instanceCont);
        
        CurrentLevel.name = currentLevelDef.name;
        
        CurrentLevel.Setup();

        CurrentLevel.gameObject.SetActive(true);

        // Reset before any zone is filled, so MaxToEat counts only this level's eatables.
        RemainingToEat = 0;

        var currentPos = Vector3.zero;

        // Random starting sign for rail directions; CreateZone flips it after every zone except
        // the first.
        float goodDir = random.Bool() ? 1 : -1;

        // Starts equal to goodDir, but flips only when an obstacle rail actually spawned
        // something.
        var obstacleDir = goodDir;
        
        // The first zone is built with first set, so it gets a position and mover direction but no
        // rails, spawned eatables or direction flip.
        CreateZone(random, ref currentPos, ref goodDir, ref obstacleDir, true, false, coreDef.firstZonePool);
        
        for (var i = 0; i < currentLevelDef.zoneCount; i++)
        {
            // zoneDef
            // With a pool order of 3 and zoneCount 7, the pools used are 0,1,2,0,1,2,0.
            var idx = i % currentLevelDef.zonesPoolOrder.Count;

            var def = currentLevelDef.zonesPoolOrder[idx];

            CreateZone(random, ref currentPos, ref goodDir, ref obstacleDir, false, false, def);
        }

        for (var i = 0; i < coreDef.lastZonesListPool.Count; i++)
        {
            var def = coreDef.lastZonesListPool[i];
            var isLast = i == coreDef.lastZonesListPool.Count - 1;
            CreateZone(random, ref currentPos, ref goodDir, ref obstacleDir, false, isLast, def);
        }

        MaxToEat = RemainingToEat;

        currentZoneIdx = 0;

        // The first zone becomes current and the eater starts there; NextZone is the one it aims
        // at.
        if (CurrentLevel.zones != null && CurrentLevel.zones.Count > 0)
        {
            CurrentZone = CurrentLevel.zones[currentZoneIdx];
        
            NextZone = CurrentLevel.GetNextZone(CurrentZone);
        }
        else
        {
            CurrentZone = null;
        }

        // Background props cover z from 0 to where the last zone ended.
        CreateBg(currentPos.z);

        ActivateReachableZones();
    }

    private void CreateZone(Random random, ref Vector3 currentPos, ref float goodDir, ref float obstacleDir, bool first, bool last, ZonePoolDef zonePool)
    {
        // get a pattern def
        var patternDef = random.ListElem(zonePool.zonesPool);

        // move to zone pre position
        currentPos.z += patternDef.zonePrefab.zoneAddPreDelta;

        // create zone
        var zone = PoolsManager.InstantiatePrefab(patternDef.zonePrefab, CurrentLevel.transform);
        
        zone.transform.position = currentPos;
        
        zone.last = last;
        
        CurrentLevel.AddZone(zone);

        zone.gameObject.SetActive(true);

        // set the zone dir
        var mover = zone.GetComponent<Mover>();

        // Zones without a Mover are left as they are.
        if (mover)
        {
            mover.direction = goodDir;
        }

        // Move to zone post position
        currentPos.z += patternDef.zonePrefab.zoneAddPostDelta;

        // apply zone post delta
        var postDelta = Vector2.zero;

        // An empty pool leaves the next zone at the same x and y.
        if (zone.postDeltaPool.Length > 0)
        {
            postDelta = zone.postDeltaPool[random.ListIndex(zone.postDeltaPool.Length)];
        }

        currentPos.x += postDelta.x;
        currentPos.y += postDelta.y;
        
        // rails
        if (!first)
        {
            // obstacle rail
            if (zone.obstacleRail != null)
            {
                var obstacleDef = ForceObstacle ? ForceObstacle : patternDef.obstacleDef;
            
                // Rail multiplier times a random level multiplier; with allowMirror, the sign
                // comes from obstacleDir. For example, speedMul 2, a roll of 1.5 and obstacleDir
                // -1 give -3.
                var railSpeed = obstacleDef.railDef.speedMul * random.MinMax(currentLevelDef.minObstaclesSpeedMult,
                    currentLevelDef.maxObstaclesSpeedMult);

                if (obstacleDef.railDef.allowMirror)
                {
                    railSpeed *= obstacleDir;
                }
                
                zone.obstacleRail.Setup(railSpeed);

                var spawned = false;
            
                foreach (var spawnIdx in obstacleDef.railDef.spawnIndexes)
                {
                    // Obstacles in the last zone become final walls; elsewhere they are bad
                    // eatables. Obstacles are never optional.
                    var obstacle = CreateAttachedEatable(last ? EatableType.FINAL_WALL : EatableType.BAD, zone.obstacleRail.transform, false);
                
                    zone.obstacleRail.AddObject(obstacle, spawnIdx);
                    
                    zone.Assign(obstacle);
                
                    spawned = true;
                }

                // Rails with no spawn indexes leave the obstacle direction unchanged for the next
                // zone.
                if (spawned)
                {
                    obstacleDir *= -1;
                }
            
                // Runs once all objects are added to the rail.
                zone.obstacleRail.Apply();   
            }
            
            // good rails
            var mirror = goodDir * -1;
            
            for (var i = 0; i < zone.goodRails.Length; i++)
            {
                var rail = zone.goodRails[i];

                var railDef = rail.spawnDef;

                // Good rails ignore the level speed range and use only their own multiplier.
                var railSpeed = 1.0f;

                railSpeed *= railDef.speedMul;

                if (railDef.allowMirror)
                {
                    railSpeed *= mirror;
                }
                
                rail.Setup(railSpeed);

                foreach (var spawnIdx in railDef.spawnIndexes)
                {
                    // Eatables in optional zones are not added to RemainingToEat.
                    var eatable = CreateAttachedEatable(rail.type, rail.transform, zone.optional);

                    eatable.SetIndex(rail.ambianceIndex);

                    rail.AddObject(eatable, spawnIdx);
                    
                    zone.Assign(eatable);
                }

                mirror *= -1;

                rail.Apply();
            }

            // spawned objects in zone
            if (zone.goodSpawner != null)
            {
                // Adds coreDef.goodPerZones free eatables at random positions of the zone's
                // spawner.
                for (var i = 0; i < coreDef.goodPerZones; i++)
                {
                    var eatable = CreateEatableSpawned(EatableType.GOOD, zone.goodSpawner, zone.transform, zone.optional);
                                
                    zone.Assign(eatable);
                }
            }

            // extra stuff
            zone.SetLater();
            
            zone.InitGlobal();

            if (zone.throwTarget)
            {
                // Breaking this zone's chest runs OnBreakChest.
                zone.throwTarget.onBreak.AddListener(OnBreakChest);
            }
            
            goodDir *= -1;
        }
    }
    

    private void CreateBg(float maxZ)
    {
        var currentZ = 0.0f;

        while (currentZ <= maxZ)
        {
            var prop = PoolsManager.InstantiatePrefab(coreDef.bgProp, instanceCont);

            // pos
            var side = random.Bool() ? 1 : -1;

            prop.transform.position = new Vector3(side * random.MinMax(coreDef.bgPropMinDeltaX, coreDef.bgPropMaxDeltaX),
                coreDef.bgPropY, currentZ);
            
            // rot
            prop.transform.rotation = Quaternion.Euler(0, random.MinMax(0, 360), 0);

            // scale
            prop.transform.localScale = new Vector3(random.MinMax(coreDef.bgPropMinScale.x, coreDef.bgPropMaxScale.x),
                random.MinMax( coreDef.bgPropMinScale.y, coreDef.bgPropMaxScale.y),
                random.MinMax( coreDef.bgPropMinScale.z, coreDef.bgPropMaxScale.z));

            // show
            prop.gameObject.SetActive(true);

            currentZ += random.MinMax(coreDef.bgPropMinDeltaZ, coreDef.bgPropMaxDeltaZ);
        }
    }

    private EatableType GetRandomEatableType(SpawnDef def)
    {
        // badBallChance is a percentage; the > 0 guard keeps a chance of 0 from ever giving BAD.
        // With chance 25, a roll of 25 or less gives BAD.
        if (def.badBallChance > 0 && random.MinMax(0, 100) <= def.badBallChance)
        {
            return EatableType.BAD;   
        }

        return EatableType.GOOD;
    }

    private Eatable GetEatablePrefab(EatableType type)
    {
        switch (type)
        {
            case EatableType.GOOD:
                return coreDef.eatablePrefab;
            
            case EatableType.BAD:
                return coreDef.eatableBadPrefab;
            
            case EatableType.FINAL_WALL:
                return coreDef.eatableFinalWallPrefab;
            
            case EatableType.CURRENCY:
                return coreDef.eatableCurrencyPrefab;

            default:
                // Unknown types give null, which CreateEatable would then try to instantiate.
                return null;
        }
    }

    private Eatable CreateEatableSpawned(EatableType type, SpawnPoint spawnPos, Transform parent, bool optional)
    {
        var eatable = CreateEatable(type, parent, optional);

        eatable.SetupSpawned(coreDef, spawnPos.GetRandomSpawnPos());

        return eatable;
    }

    private Eatable CreateAttachedEatable(EatableType type, Transform parent, bool optional)
    {
        var eatable = CreateEatable(type, parent, optional);

        eatable.SetupKinematic();

        return eatable;
    }

    private Eatable CreateEatable(EatableType type, Transform parent, bool optional)
    {
        var prefab = GetEatablePrefab(type);

        var eatable = PoolsManager.InstantiatePrefab(prefab, parent);
        
        eatable.Setup(type);
        
        // The lambda captures this eatable, so OnEat knows which one was eaten.
        eatable.OnEaten.AddListener(() => OnEat(eatable));
        
        eatable.gameObject.SetActive(true);
        
        // count
        if (!optional && eatable.IsGood())
        {
            RemainingToEat++;
        }

        return eatable;
    }

    public void SetEaterPrefab(Eater prefab)
    {
        eaterPrefab = prefab;
    }

    public void SetWeapon(WeaponDef weapon)
    {
        weaponDef = weapon;
    }

    private void CreateEater()
    {
        CurrentEater = PoolsManager.InstantiatePrefab(eaterPrefab, instanceCont);
        
        CurrentEater.transform.position = CurrentZone.eaterPos.position;
        
        CurrentEater.transform.rotation = CurrentZone.eaterPos.rotation;
        
        CurrentEater.gameObject.SetActive(true);
        
        CurrentEater.Setup(coreDef, weaponDef, CurrentZone);

        // callbacks
        CurrentEater.onThrowEnd.AddListener(OnThrowEnd);
        
        CurrentEater.tongue.onRollingOut.AddListener(OnEatRollingOut);
        
        CurrentEater.tongue.onRolledIn.AddListener(OnEatEnd);
        
        CurrentEater.tongue.onRollingIn.AddListener(OnEatRollingIn);
        
        CurrentEater.tongue.nearMiss.onNearMissed.AddListener(OnNearMissed);
        
        CurrentEater.OnFireChanged.AddListener(() => onFireChange.Invoke());
        
        // rank
        SetRank(RankIdx, RankDef, VisualRankIdx);
        
        // cam
        camController.target = CurrentEater.transform;
    }
    
    private void OnEat(Eatable eatable)
    {
        if (GameStateMachine.CurrentState != GS_STARTED)
        {
            return;
        }
        
        // deadly
        var deadly = eatable.GetComponent<Deadly>();

        if (deadly)
        {
            // dead
            if (!CurrentEater.OnFire)
            {
                CurrentEater.Die();
                
                GameStateMachine.SetState(GS_GAME_OVER);
            }
            
            VibrationManager.Vibrate(VibrationManager.VibrationType.HEAVY);
        }
        else
        {
            // Good eatables add eatScore and raise the combo. Currency reports one coin. Every
            // non-deadly eat lowers RemainingToEat.
            VibrationManager.Vibrate(VibrationManager.VibrationType.LIGHT);
            
            // eat food
            if (eatable.Type == EatableType.GOOD)
            {
                var score = coreDef.eatScore;
                
                // eat bonus
                CurrentEater.Score(score);
                
                // score inc
                IncScore(score, eatable.transform, false);
                
                // inc combo
                Combo += 1;
            } 

            // currency
            else if (eatable.Type == EatableType.CURRENCY)
            {
                onEatCurrency.Invoke(1, eatable.transform, false);
            }
            
            // count
            RemainingToEat--;
        }
    }

    private void OnEatEnd()
    {
        if (GameStateMachine.CurrentState != GS_STARTED)
        {
            return;
        }
        
        // check score
        CheckScore();
        
        // reset combo bonus
        Combo = 1;

        // next zone
        CheckNextZone();
        
        // remove fire
        if (!FireReady)
        {
            CurrentEater.SetOnFire(false);   
        }
    }

    private void OnThrowEnd()
    {
        // Starts breaking the chest in the zone ahead.
        if (NextZone.throwTarget)
        {
            NextZone.throwTarget.StartBreak();
        }
    }
    
    private void OnBreakChest()
    {
        // spew currency
        if (NextZone.throwTarget && NextZone.currencySpawner)
        {
            NextZone.currencySpawner.Spawn(coreDef, NextZone.throwTarget.HitCount, (e) =>
            {
                e.DelayEat(coreDef.chestCurrencyEatDelay);
                
                e.OnEaten.AddListener(() => onEatCurrency.Invoke(1, e.transform, false));
            });

            // perfect
            if (NextZone.throwTarget.HitCount == MaxToEat)
            {
                var inc = IncScore(coreDef.perfectFinishScore,null, true);
                
                onPerfectFinish.Invoke(inc, 1);
            }
        }

        // next
        CheckNextZone();
    }

    private bool HasNonSkippableEmptyZoneAfter(Zone startZone)
    {
        Zone current = startZone;

        while (current != null && current.skipJump)
        {
            current = CurrentLevel.GetNextZone(current);
        }

        return current != null && current.CheckEmpty();
    }
    
    private void CheckNextZone()
    {
        while (NextZone != null && NextZone.CheckEmpty())
        {
            if (HasNonSkippableEmptyZoneAfter(NextZone))
            {
                currentZoneIdx++;

                NextZone.SetCleared();

                CurrentZone = NextZone;

                NextZone = CurrentLevel.GetNextZone(CurrentZone);

                if (NextZone != null)
                {
                    NextZone.SetNext();

                    // A chest ahead switches the eater to throwing, sized by MaxToEat.
                    if (NextZone.throwTarget != null)
                    {
                        CurrentEater.InitThrowing(MaxToEat);
                    }
                }

                CurrentEater.JumpTo(CurrentZone);
            }
            else
            {
                break;
            }
        }

        ActivateReachableZones();
    }

    private void ActivateReachableZones()
    {
        float currentZ = CurrentZone.transform.position.z;
        float neededLength = RankDef.maxTongueLenght + 
                             coreDef.tongueDef.fireModeAddLenght + 
                             safeZoneActivationDist;

        float activationRange = currentZ + neededLength;

        for (int i = 0; i < CurrentLevel.zones.Count; i++)
        {
            Zone zone = CurrentLevel.zones[i];
            float zoneZ = zone.transform.position.z;

            if (zoneZ <= activationRange)
            {
                zone.Activate();
            }
        }
    }

    private void OnEatRollingOut()
    {
        Time.timeScale = coreDef.bulletTimeRation;
        
        pendingNearMiss = 0;
        
        bulletTimeFx.StartBulletTime();
        
        for (int i = 0; i < CurrentLevel.zones.Count; i++)
        {
            CurrentLevel.zones[i].InitTurn();
        }
    }

    private void OnEatRollingIn()
    {
        Time.timeScale = 1;
        
        bulletTimeFx.StopBulletTime();
    }

    private void CheckScore()
    {
        var inc = 0;
        
        var perfectCount = 0;

        var point = coreDef.perfectZoneScore;
        
        for (var i = 0; i < CurrentLevel.zones.Count; i++)
        {
            var zone = CurrentLevel.zones[i];

            if (zone.PerfectTurn())
            {
                zone.SpawnPerfect();
                
                onPerfectZone.Invoke(zone, perfectCount);
            
                inc += point;
            
                perfectCount++;
            
                point += coreDef.perfectComboInc;
                
                this.CurrentLevelStats.perfectsZoneCount++;
            }
        }

        if (perfectCount > 0)
        {
            var realScoreInc = IncScore(inc, null, true);
            
            onPerfectZones.Invoke(realScoreInc, perfectCount);
        }

        if (pendingNearMiss > 0)
        {
            var realScoreInc = IncScore(coreDef.nearMissScore * pendingNearMiss, null, true);
            
            onNearMissedScore.Invoke(realScoreInc, pendingNearMiss);
        }
    }

    /// <summary>
    /// Near misses in the current throw; reset when the tongue rolls out and paid in CheckScore.
    /// </summary>
    private int pendingNearMiss;

    private void OnNearMissed(Eatable eatable)
    {
        this.CurrentLevelStats.nearMissCount++;
        
        pendingNearMiss++;
    }

    private Vector3 lastDeathPos;

    private int IncScore(int inc, Transform obj, bool special)
    {
        var mult = LevelIdx + 1;

        var realInc = inc * mult;
        
        Score += realInc;
        
        if (!CurrentEater.OnFire)
        {
            FireScore += inc;   
        }
        
        onScore.Invoke(realInc, obj, special);

        return realInc;
    }

    public void Cleanup()
    {
        PoolsManager.ReleaseAllPooledChildren(instanceCont);
        
        foreach (Transform child in instanceCont)
        {
            Destroy(child.gameObject);
        }
        
        StopAllCoroutines();
    }

    public void InputDown(Vector3 point)
    {
        GameStateMachine.CurrentState.inputDownAction?.Invoke(point);
    }
    
    public void InputMove(Vector3 dir)
    {
        GameStateMachine.CurrentState.inputMoveAction?.Invoke(dir);
    }
    
    public void InputUp()
    {
        GameStateMachine.CurrentState.inputUpAction?.Invoke();
    }

    public void StartEat(Vector3 point)
    {
        if (NextZone == null) // end zone reached
        {
            return;
        }
        
        if (NextZone.throwTarget != null)
        {
            CurrentEater.StartThrowing();
        }
        else
        {
            CurrentEater.StartEat(point);   
        }
    }

    public void StopEat()
    {
        CurrentEater.StopEat();
    }

    private void GameUpdate()
    {
        if (CurrentEater.Idle() && RemainingToEat <= 0 && NextZone == null) // victory
        {
            GameStateMachine.SetState(GS_LEVEL_ENDED);
            
            camController.Victory();
        }

        for (var i = 0; i < CurrentLevel.zones.Count; i++)
        {
            CurrentLevel.zones[i].UpdateAligned(CurrentEater);
        }

        // fire score
        if (!FireReady)
        {
            FireScore = Mathf.Max(FireScore - coreDef.fireDecSpeed * Time.deltaTime, 0); 
        }

        // force fireMode
        if (ForceFireModeReady && !CurrentEater.OnFire)
        {
            CurrentEater.SetOnFire(true);
        }
    }

    public void Update()
    {     
        GameStateMachine.Update();
    }

    public void StartFire()
    {
        if (GameStateMachine.CurrentState == GS_STARTED && FireReady)
        {
            CurrentEater.SetOnFire(true);

            FireScore = 0;
            
            VibrationManager.Vibrate(VibrationManager.VibrationType.HEAVY);
        }
    }
    
    public void SetLevelPrefabOverride(Level level)
    {
        OverrideLevelPrefab = level;
        Restart();
    }
    
    public void SetFireModeReady()
    {
        FireScore = FireMaxScore;
    }
}

/// <summary>
/// Per-level counters, replaced at each warmup and incremented in CheckScore and OnNearMissed.
/// </summary>
public class CurrentLevelStats
{
    public int perfectsZoneCount;
    public int nearMissCount;
}
