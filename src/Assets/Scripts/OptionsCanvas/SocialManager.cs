using UnityEngine;
using System.Collections.Generic;

// Opens the game's social pages and store pages; coming back to the game after a visit counts as the like, the rating or the install.
public class SocialManager : MonoBehaviour {

    public static bool leftApp;
    static string visited;

    static readonly Dictionary<string, string> urls = new Dictionary<string, string> {
        { "facebook", "https://www.facebook.com/SailorCatsGame" },
        { "twitter", "https://twitter.com/SailorCatsGame" },
        { "instagram", "https://www.instagram.com/sailorcatsgame" },
        { "youtube", "https://www.youtube.com/c/SailorCats" },
        { "rate", "market://details?id=com.fendalor.sailorcats" },
        { "hop", "market://details?id=com.fendalor.happyhop" },
        { "web", "https://www.fendalor.com" }
    };

    public static void UrlClick(string _key) {
        visited = _key;
        Application.OpenURL(urls[_key]);
    }

    void OnApplicationFocus(bool _focus) {
        if (!_focus) {
            StaticAnalytics.LeftApplication();
            return;
        }
        StaticAnalytics.ReturnedApplication();
        if (!leftApp) {
            return;
        }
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
