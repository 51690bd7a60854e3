/*
 * Builds the device-only settings when the component wakes and exposes them statically to other
 * code. The button handlers flip or step a setting, which SetValue writes to PlayerPrefs, then
 * redraw whatever shows it. Sign-in state comes from GCenter and the sync id from Octahedron.
 */
using UnityEngine;

// The player's settings (kept on the device) and the option buttons' actions.
public class Options : MonoBehaviour {

    public static Options instance;

    public static PrefBool connected;
    public static PrefBool musicEnabled;
    public static PrefBool sfxEnabled;
    public static PrefBool notificationsEnabled;
    public static PrefInt language;

    const string moreGamesURL = "market://search?q=pub:Fendalor";

    void Awake() {
        instance = this;
        // The Local merge type keeps these out of every cloud upload and merge, so each device has
        // its own settings.
        connected = new PrefBool("connected", Pref.MergeType.Local, true);
        musicEnabled = new PrefBool("musicEnabled", Pref.MergeType.Local, true);
        sfxEnabled = new PrefBool("sfxEnabled", Pref.MergeType.Local, true);
        notificationsEnabled = new PrefBool("notificationsEnabled", Pref.MergeType.Local, true);
        // -1 means no language has been chosen yet; CurrentLanguage then falls back to
        // Localization.GetLang.
        language = new PrefInt("language", Pref.MergeType.Local, -1);
    }

    public static void RefreshOptionsStatic() {
        // The board may not exist, in which case only the stored value changes.
        if (OptionsBoard.instance != null) {
            OptionsBoard.instance.UpdateOptionsBoard();
        }
    }

    public static string GameCenterId() {
        return GCenter.ready && GCenter.logged ? GCenter.id : "";
    }

    public static string ApplicationVersion() {
        return "v" + Application.version;
    }

    public static string ControlString() {
        return Octahedron.id.content;
    }

    public static void OpenMoreGamesURL() {
        Application.OpenURL(moreGamesURL);
    }

    public static void ShowRankings() {
        if (GCenter.ready && GCenter.logged) {
            Social.ShowLeaderboardUI();
        } else {
            // Without a sign-in this only starts authentication; the leaderboard is not opened
            // when it succeeds.
            GCenter.Initialize();
        }
    }

    public void ToggleSFXVolume() {
        sfxEnabled.SetValue(!sfxEnabled.content);
        RefreshOptionsStatic();
    }

    public void ToggleMusicVolume() {
        musicEnabled.SetValue(!musicEnabled.content);
        RefreshOptionsStatic();
    }

    public void ToggleNotifications() {
        notificationsEnabled.SetValue(!notificationsEnabled.content);
        GameControl.instance.DoNotifications();
        RefreshOptionsStatic();
    }

    public void NextLanguage() {
        language.SetValue((CurrentLanguage() + 1) % Localization.langCount);
        Localization.Initialize();
        LocalizedText.RefreshAll();
    }

    public void PreviousLanguage() {
        // langCount is added before subtracting so the result never goes negative: with 5
        // languages, 0 steps back to 4.
        language.SetValue((CurrentLanguage() + Localization.langCount - 1) % Localization.langCount);
        Localization.Initialize();
        LocalizedText.RefreshAll();
    }

    int CurrentLanguage() {
        return language.content != -1 ? language.content : Localization.GetLang();
    }

    public void ToggleGPALog() {
        if (GCenter.ready && GCenter.logged) {
            // Signing out only clears the stored preference and the local flag; no platform
            // sign-out is called.
            connected.SetValue(false);
            GCenter.logged = false;
        } else {
            connected.SetValue(true);
            GCenter.Initialize();
        }
        RefreshOptionsStatic();
    }
}
