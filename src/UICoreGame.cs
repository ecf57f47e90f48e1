/*
 * Heads-up display for a running game. OnSetup subscribes its handlers to the game's events, and
 * Update polls the game state every frame to drive the level gauge, the score, the fire button and
 * the chest and ball counters. The event handlers spawn pooled popup prefabs under spawnCont, and
 * Cleanup clears them at each level start. Score popups are offset sideways and sped up according
 * to the score. OnLevelStarted also subscribes to the state-up event of the eater that the new
 * level uses.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Pooling;
using TMPro;
using UnityEngine;
using TORVEVIK.UnityToolkit.UI;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UICoreGame : UIMenu
{
    /// <summary>
    /// Parent of every popup spawned here; Cleanup destroys all of its children when a level
    /// starts.
    /// </summary>
    [SerializeField] private Transform spawnCont;

    [SerializeField] private UIIncrementableCounter level;
    [SerializeField] private UIIncrementableCounter score;
    [SerializeField] private UIIncrementableCounter chestHitCount;
    [SerializeField] private UIIncrementableCounter remainingBalls;
    [SerializeField] private Animator ballsCountAnim;
    [SerializeField] private UIIncrementableGauge completionGauge;

    [SerializeField] private UIIncrementableCounter poppingScorePrefab;
    [SerializeField] private UIIncrementableCounter poppingCurrencyPrefab;

    /// <summary>
    /// Score popup layout: poppingScoreMinDelta is the base sideways offset, poppingScoreScoreDelta
    /// is added per ping-pong step of the score, poppingScoreMax bounds that ping-pong, and
    /// poppingScoreSide fixes the side, where 0 makes it alternate with the score's parity.
    /// </summary>
    [SerializeField] private float poppingScoreDelta;
    [SerializeField] private float poppingScoreMinDelta;
    [SerializeField] private float poppingScoreScoreDelta;
    [SerializeField] private float poppingScoreMax;
    [SerializeField] private float poppingScoreSide;
    /// <summary>
    /// Animator speed range for score popups; maxScore times (LevelIdx + 1) is the score that
    /// reaches maxScoreSpeed.
    /// </summary>
    [SerializeField] private float minScoreSpeed;
    [SerializeField] private float maxScoreSpeed;
    [SerializeField] private int maxScore;

    [SerializeField] private Transform poppingSizeUpPrefab;
    /// <summary>
    /// Indexed by the eater's CurrentStateIndex in OnStateUp, so it needs an entry for every state
    /// the eater can reach.
    /// </summary>
    [SerializeField] private Color[] poppingSizeUpColors;

    [SerializeField] private RectTransform poppingNearMiss;
    [SerializeField] private RectTransform poppingPerfectZone;
    [SerializeField] private RectTransform poppingPerfectFinish;
    [SerializeField] private string[] perfectMsg;

    [Header("Fire mode")]
    [SerializeField] private Button fireModeButton;
    [SerializeField] private Animator fireButtonAnim;
    [SerializeField] private UIIncrementableGauge fireButtonGauge;

    /// <summary>
    /// The near-miss event is bound to OnNearMiss, whose (score, count) signature matches the other
    /// count-style popups.
    /// </summary>
    public override void OnSetup()
    {
        appController.coreGame.onScore.AddListener(OnScore);
        appController.coreGame.onLevelStarted.AddListener(OnLevelStarted);
        appController.coreGame.onPerfectZone.AddListener(OnPerfectZone);
        appController.coreGame.onPerfectZones.AddListener(OnPerfectZones);
        fireModeButton.onClick.AddListener(OnClickFire);

        appController.coreGame.onNearMissedScore.AddListener(OnNearMiss);
        appController.coreGame.onPerfectFinish.AddListener(OnPerfectFinish);
    }

    private void Cleanup()
    {
        // Empties the popup container so that no popup from the previous level remains on screen.
        foreach (Transform t in spawnCont) Destroy(t.gameObject);
    }

    void OnRolledIn()
    {
    }

    private void OnClickFire()
    {
        appController.coreGame.StartFire();
    }

    private void OnLevelStarted()
    {
        Cleanup();
        // Subscribes to the eater in use when the level starts, so size-up popups follow whichever
        // eater the level uses.
        appController.coreGame.CurrentEater.onStateUp.AddListener(OnStateUp);
    }

    public override void Show()
    {
        base.Show();
        // The displayed level is one-based: player level 0 shows as 1.
        level.SetTargetValue(appController.GetPlayerLevel() + 1);
        // Score and ball counters restart from 0; Update then feeds them the live values through
        // SetTargetValue.
        score.Init(0);
        remainingBalls.Init(0);
    }


    /// <summary>
    /// The HUD values are polled every frame rather than pushed by events.
    /// </summary>
    public void Update()
    {
        UpdateLevelGauge();
        UpdateScore();
        UpdateFire();
        UpdateChestHitCount();
    }

    private void UpdateScore()
    {
        score.SetTargetValue(appController.coreGame.Score);
    }


    private void UpdateLevelGauge()
    {
        completionGauge.SetTargetValue(appController.coreGame.CompletionRatio);
    }

    private void UpdateFire()
    {
        // Fills the fire gauge with the ratio of the current fire score to its maximum.
        fireButtonGauge.SetTargetValue(appController.coreGame.FireScore / appController.coreGame.FireMaxScore);
        // "Ready" tracks whether fire can be started; "On" tracks whether the eater is currently
        // firing.
        fireButtonAnim.SetBool("Ready", appController.coreGame.FireReady);
        fireButtonAnim.SetBool("On", appController.coreGame.CurrentEater.OnFire);
    }

    private void UpdateChestHitCount()
    {
        // There are three cases. With no next zone, both counters are hidden. A zone with a throw
        // target shows its hit count and the balls left to throw, with "End" set. A zone without a
        // target shows how many balls have been eaten, for example MaxToEat 20 and RemainingToEat
        // 5 show 15.
        if (appController.coreGame.NextZone != null)
        {
            if (appController.coreGame.NextZone.throwTarget != null)
            {
                // The chest counter appears only after the first hit.
                chestHitCount.gameObject.SetActive(appController.coreGame.NextZone.throwTarget.HitCount > 0
                );
                chestHitCount.SetTargetValue(appController.coreGame.NextZone.throwTarget.HitCount);
                remainingBalls.gameObject.SetActive(appController.coreGame.CurrentEater.RemainingToThrow > 0);
                remainingBalls.SetTargetValue(appController.coreGame.CurrentEater.RemainingToThrow);
                ballsCountAnim.SetBool("End", true);
            }
            else
            {
                chestHitCount.gameObject.SetActive(false);
                remainingBalls.gameObject.SetActive(true);
                remainingBalls.SetTargetValue(appController.coreGame.MaxToEat - appController.coreGame.RemainingToEat);
                ballsCountAnim.SetBool("End", false);
            }
        }
        else
        {
            chestHitCount.gameObject.SetActive(false);
            remainingBalls.gameObject.SetActive(false);
        }
    }

    private void OnEatCurrency(int score, Transform obj)
    {
        PopPrefab(poppingCurrencyPrefab, score, obj, false);
    }

    /// <summary>
    /// Special scores produce no popup at all.
    /// </summary>
    private void OnScore(int score, Transform obj, bool special)
    {
        if (special)
        {
            return;
        }

        UIIncrementableCounter popping = PopPrefab(poppingScorePrefab, score, obj, true);
        Animator anim = popping.GetComponent<Animator>();
        if (anim != null)
        {
            // The speed range scales with the level. With eatScore 10, maxScore 100 and LevelIdx
            // 2, the range is 30 to 300, so a score of 165 gives t = 0.5 and the midpoint speed.
            // InverseLerp clamps t to 0..1.
            int minScoreLvl = appController.coreGame.coreDef.eatScore * (appController.coreGame.LevelIdx + 1);
            int maxScoreLvl = maxScore * (appController.coreGame.LevelIdx + 1);

            float scoreT = Mathf.InverseLerp(minScoreLvl, maxScoreLvl, score);
            anim.speed = Mathf.Lerp(minScoreSpeed, maxScoreSpeed, scoreT);
        }
    }

    /// <summary>
    /// Spawns a pooled counter under spawnCont, sets its value, aligns it to the world object when
    /// one is given and, for xOnly, then assigns a purely horizontal local position. The popup is
    /// returned so that callers can adjust it further.
    /// </summary>
    private UIIncrementableCounter PopPrefab(UIIncrementableCounter prefab, int score, Transform obj, bool xOnly)
    {
        UIIncrementableCounter popping = PoolsManager.InstantiatePrefab(prefab, spawnCont);
        popping.Init(score);
        RectTransform rt = popping.GetComponent<RectTransform>();
        if (obj != null)
        {
            UIUtils.AlignToWorldObject(obj, rt);
        }

        if (xOnly)
        {
            float side = poppingScoreSide;
            if (side == 0)
            {
                // With no fixed side, even scores go right (+1) and odd scores go left (-1).
                side = (score % 2 == 0 ? 1 : -1);
            }

            // Worked example: MinDelta 20, Max 5, ScoreDelta 4, score 7. PingPong(7, 5) = 3, so
            // the offset is 20 + 3 * 4 = 32, and odd 7 gives side -1, so x = -32. Y and z are set
            // to 0.
            float offset = side * (
                poppingScoreMinDelta +
                Mathf.PingPong(score, poppingScoreMax) * poppingScoreScoreDelta
            );

            rt.localPosition = new Vector3(offset, 0, 0);
        }

        // Activated only after its value and position are set, so it never shows stale data.
        popping.gameObject.SetActive(true);

        return popping;
    }

    private void OnStateUp()
    {
        // Size-up popup whose label color reflects the eater's new state.
        Transform popping =
            PoolsManager.InstantiatePrefab(poppingSizeUpPrefab, spawnCont);

        var lbl = popping.GetComponentInChildren<TextMeshProUGUI>();
        if (lbl != null)
        {
            lbl.color = poppingSizeUpColors[appController.coreGame.CurrentEater.CurrentStateIndex];
        }

        popping.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns a near-miss popup aligned to obj and sets the first counter found in its children to
    /// the score.
    /// </summary>
    private void OnNeatMiss(int score, Transform obj, bool special)
    {
        RectTransform nearMiss = PoolsManager.InstantiatePrefab(poppingNearMiss, spawnCont);
        UIUtils.AlignToWorldObject(obj, nearMiss);

        var scoreText = nearMiss.GetComponentInChildren<UIIncrementableCounter>();
        if (scoreText != null)
        {
            scoreText.Init(score);
        }

        nearMiss.gameObject.SetActive(true);
    }

    void OnPerfectZone(Zone zone, int idx)
    {
    }

    /// <summary>
    /// Argument order changes here: the event gives (score, count), and SpawnPerfectZone takes
    /// (count, score).
    /// </summary>
    void OnPerfectZones(int score, int count)
    {
        SpawnPerfectZone(count, score);
    }

    void SpawnPerfectZone(int count, int score)
    {
        RectTransform obj = PoolsManager.InstantiatePrefab(poppingPerfectZone, spawnCont);

        // Children are matched by exact GameObject name: "Lbl" receives the count and "Score"
        // receives the score, and any other counter keeps its prefab value.
        var lbls = obj.GetComponentsInChildren<UIIncrementableCounter>();
        foreach (var l in lbls)
        {
            if (l.gameObject.name == "Lbl")
            {
                l.Init(count);
            }
            else if (l.gameObject.name == "Score")
            {
                l.Init(score);
            }
        }

        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// Bound to onNearMissedScore; the (score, count) order is swapped to match SpwnNearMiss.
    /// </summary>
    void OnNearMiss(int score, int count)
    {
        SpwnNearMiss(count, score);
    }

    void SpwnNearMiss(int count, int score)
    {
        // Same "Lbl"/"Score" filling as the perfect-zone popup, using the near-miss prefab.
        RectTransform obj = PoolsManager.InstantiatePrefab(poppingNearMiss, spawnCont);

        var lbls = obj.GetComponentsInChildren<UIIncrementableCounter>();
        foreach (var l in lbls)
        {
            if (l.gameObject.name == "Lbl")
            {
                l.Init(count);
            }
            else if (l.gameObject.name == "Score")
            {
                l.Init(score);
            }
        }

        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// Perfect-finish popup, filled by child name like the other count-style popups.
    /// </summary>
    void OnPerfectFinish(int score, int count)
    {
        RectTransform obj = PoolsManager.InstantiatePrefab(poppingPerfectFinish, spawnCont);

        var lbls = obj.GetComponentsInChildren<UIIncrementableCounter>();
        foreach (var l in lbls)
        {
            if (l.gameObject.name == "Lbl")
            {
                l.Init(count);
            }
            else if (l.gameObject.name == "Score")
            {
                l.Init(score);
            }
        }

        obj.gameObject.SetActive(true);
    }
}
