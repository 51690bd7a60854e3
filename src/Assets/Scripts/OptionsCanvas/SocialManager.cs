/*
 * Opens an external page chosen by key and remembers which one. When focus returns after leftApp
 * was set, the remembered key sets the matching stat and unlocks are checked again.
 */
using UnityEngine;

// Opens the game's social pages and store pages; coming back to the game after a visit counts as the like, the rating or the install.
public class SocialManager : MonoBehaviour {

    public static bool leftApp;
    static string visited;

    public static void UrlClick(string _key) {
        visited = _key;
        Application.OpenURL(Url(_key));
    }

    /// <summary>
    /// Any unknown key opens the default page, and on return sets no stat.
    /// </summary>
    static string Url(string _key) {
        switch (_key) {
            case "facebook": return "https://www.facebook.com/SailorCatsGame";
            case "twitter": return "https://twitter.com/SailorCatsGame";
            case "instagram": return "https://www.instagram.com/sailorcatsgame";
            case "youtube": return "https://www.youtube.com/c/SailorCats";
            case "rate": return "market://details?id=com.fendalor.sailorcats";
            case "hop": return "market://details?id=com.fendalor.happyhop";
            default: return "https://www.fendalor.com";
        }
    }

    void OnApplicationFocus(bool _focus) {
        // Losing focus only reports analytics; leftApp is not set here.
        if (!_focus) {
            StaticAnalytics.LeftApplication();
            return;
        }
        StaticAnalytics.ReturnedApplication();
        if (!leftApp) {
            return;
        }
        // Cleared before use, so one return counts once; visited is then reset so a later return
        // without a new click changes nothing.
        leftApp = false;
        switch (visited) {
            case "facebook":
                GeneralStats.wasFacebookLiked.SetValue(true);
                break;
            case "twitter":
                GeneralStats.wasTwitterLiked.SetValue(true);
                break;
            case "instagram":
                GeneralStats.wasInstagramLiked.SetValue(true);
                break;
            case "youtube":
                GeneralStats.wasYoutubeLiked.SetValue(true);
                break;
            case "rate":
                GeneralStats.wasRateMade.SetValue(true);
                break;
            case "hop":
                GeneralStats.wasHopInstalled.SetValue(true);
                break;
        }
        visited = null;
        GameControl.instance.CheckUnlocks();
    }
}
