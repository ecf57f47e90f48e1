/*
 * Shows the game-over screen with score, level and completion percentage, plus a timed offer to
 * continue. The continue button appears only while the game allows continuing, a rewarded video is
 * ready, and less than continueDuration seconds have passed since Show. Update checks these every
 * frame and drives a fill gauge and a countdown. Continue plays a rewarded ad and resumes the game
 * in the ad's success callback. Quit starts an end-game ad without waiting for it and then exits.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UIGameOver : UIMenu {
    [SerializeField] private UIIncrementableCounter scoreCounter;
    [SerializeField] private UIIncrementableCounter levelCounter;
    [SerializeField] private UIIncrementableCounter completion;
    [SerializeField] private GameObject best;
    [SerializeField] private GameObject continueBtn;
    [SerializeField] private Image continueGauge;
    [SerializeField] private UIIncrementableCounter continueTimer;
    [SerializeField] private string rewardReasonTxt;
    [SerializeField] private Animator continueButtonAnim;
    
    private float showTime;

    public void Start() {
    }

    public override void Show() {
        base.Show();
        
        if (scoreCounter != null) {
            scoreCounter.Init(0);
            scoreCounter.SetTargetValue(appController.coreGame.Score);
        }

        if (levelCounter != null) {
            levelCounter.Init(appController.GetPlayerLevel() + 1);
        }
        
        if (completion != null) {
            completion.Init(0);
            // The ratio becomes a percentage truncated by the cast, e.g. 0.876 gives 87.
            completion.SetTargetValue((int)(appController.coreGame.CompletionRatio * 100));
        }

        bool canContinue = appController.coreGame.CanContinue() && UniqueInstance<GloutonAdsController>.Instance.IsRewaredVideoReady();
        continueBtn.SetActive(canContinue);
        // showTime starts the continue countdown that Update measures.
        showTime = Time.time;
        continueBtn.gameObject.SetActive(canContinue);
    }

    private void Update()
    {
        var diff = Time.time - showTime;
        var continueRatio = diff / appController.metaDef.continueDuration;
        var btnDisplayed = continueRatio <= 1 && appController.coreGame.CanContinue() && UniqueInstance<GloutonAdsController>.Instance.IsRewaredVideoReady();
        if (!btnDisplayed)
        {
            continueBtn.SetActive(false);
            return;
        }
        continueBtn.SetActive(true);
        // The gauge fills from 0 to 1 over continueDuration.
        continueGauge.fillAmount = continueRatio;
        // Shows the remaining time plus one, truncated, e.g. a duration of 5 with 1.2 s elapsed
        // gives (int)4.8 = 4.
        if (continueTimer) continueTimer.Init((int)(appController.metaDef.continueDuration - diff + 1));
    }

    public void Continue() {
        UniqueInstance<GloutonAdsController>.Instance.DoActionWithRewardedAd(() =>
        {
            appController.coreGame.Continue();    
        }, () =>
        {
        });
    }

    public void Quit() {
        UniqueInstance<GloutonAdsController>.Instance.EndGameAd( () =>
        {
        });
        appController.Quit();
    }
}
