/*
 * Shows a rating prompt and reports through a one-shot callback whether the player chose to rate.
 * ShowIfNeeded stores the callback and then either shows the prompt or answers false at once. Hide
 * fires the callback with the rated flag, which Show resets and Rate sets.
 */
using System;
using TORVEVIK.UnityToolkit;
using UnityEngine.UI;

public class UIRate : UIMenu {
    
    #region Unity Methods
    public override void Show() {
        base.Show();
        appController.RateAsked();
        rated = false;
    }
    #endregion

    #region Public Methods
    public void Rate() {
        appController.RateAccepted();
        
        UniqueInstance<RatingManager>.Instance.OpenRating();
        rated = true;
        Hide();
    }

    public void No() {
        Hide();
    }

    public override void Hide() {
        base.Hide();
        NotifyCallback(rated);

    }

    private bool rated;

    private System.Action<bool> callback;
    public void ShowIfNeeded(System.Action<bool> callback)
    {
        this.callback = callback;
        if (appController.ShouldAskRate())
        {
            AskRating();
        }
        else
        {
            NotifyCallback(false);
        }
    }

    public void AskRating() {
        Show();
    }

    /// <summary>
    /// Clearing the callback before calling it makes it fire at most once, even if Hide runs again.
    /// </summary>
    private void NotifyCallback(bool rated)
    {
        if (callback != null)
        {
            var cb = callback;
            callback = null;
            cb(rated);
        }
    }

    #endregion
}
