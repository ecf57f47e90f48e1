/*
 * Stores the vibration and audio toggles in saved data and applies them to VibrationManager and
 * the audio manager. AwakeInstance pushes the saved values at startup; each setter applies the new
 * value at once, then writes and saves it. One audio flag controls both sound effects and music.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Vibration;
using UnityEngine;

public class AppSettings : UniqueInstance<AppSettings>
{
    [SerializeField]
    public SavedDataController savedDataController;
    [SerializeField]
    private TORVEVIK.UnityToolkit.AudioManager audioManager;

    protected override void AwakeInstance()
    {
        VibrationManager.Enabled = this.VibrationsEnabled;
        VibrationManager.MinDelay = 0.05f;
        // The audio manager is optional; without it only the saved flag changes.
        if (audioManager)
        {
            this.audioManager.SetSFXEnabled(this.AudioEnabled);
            this.audioManager.SetMusicEnabled(this.AudioEnabled);
        }
    }

    public bool VibrationsEnabled
    {
        set
        {
            VibrationManager.Enabled = value;
            savedDataController.SavedData.vibrationEnabled = value;
            savedDataController.SaveData();
        }
        get
        {
            return savedDataController.SavedData.vibrationEnabled;
        }
    }

    public bool AudioEnabled
    {
        set
        {
            if (this.audioManager)
            {
                this.audioManager.SetSFXEnabled(value);
                this.audioManager.SetMusicEnabled(value);
            }
            savedDataController.SavedData.audioEnabled = value;
            savedDataController.SaveData();
        }
        get
        {
            return savedDataController.SavedData.audioEnabled;
        }
    }
}
