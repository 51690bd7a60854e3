/*
 * Signs the local user into the platform's social service and keeps the outcome in ready, logged
 * and id for the options and the cloud sync. CalcPercents turns stat counters into achievement
 * progress.
 */
using UnityEngine;

// Sign-in to the platform's game service (Game Center / Google Play Games) and its achievements.
public static class GCenter {

    public static bool ready;
    public static bool logged;
    public static string id = "";

    public static void Initialize() {
        Social.localUser.Authenticate((success) => {
            ready = true;
            logged = success;
            id = Social.localUser.id;
            // A successful sign-in syncs the cloud copy only when Director is already initialized,
            // and passes GameControl's unlock check to run once the sync returns.
            if (success && Director.initialized) {
                Octahedron.CheckUnlocks(GameControl.instance.CheckUnlocks);
            }
        });
    }

    // Reports the progress of the achievements of a group: bottles opened, cats saved, skins, zones, fishing, level.
    public static void CalcPercents(int _group) {
        if (!logged) {
            return;
        }
        int count = 0;
        int[] goals = null;
        switch (_group) {
            case 0:
                count = GeneralStats.openedBottles.content;
                goals = new int[] { 1, 50, 250 };
                break;
            case 1:
                count = GeneralStats.catsSaved.content;
                goals = new int[] { 1, 10, 20 };
                break;
            case 2:
                foreach (SkinMeta skin in GeneralStats.idSkins.Values) {
                    if (skin.state.content != Content.Locked) count++;
                }
                goals = new int[] { 1, 25, 100 };
                break;
            case 3:
                count = GeneralStats.GetZonesUnlocked();
                goals = new int[] { 2, 4, 8 };
                break;
            case 6:
                count = GeneralStats.timesFished.content;
                goals = new int[] { 10, 100, 1000 };
                break;
            case 7:
                // Levels count from index 0, so the first level reports 1.
                count = GeneralStats.GetCurrentLevel().index + 1;
                goals = new int[] { 5, 10, 20, 40 };
                break;
        }
        for (int i = 0; i < goals.Length; i++) {
            // Each goal is its own achievement, named by group and goal index. Its progress is
            // count as a percent of the goal, capped at 100: 30 opened bottles report 100, 60 and
            // 12 for the goals 1, 50 and 250.
            Social.ReportProgress("achievement_" + _group + "_" + i, Mathf.Min(100f, count * 100f / goals[i]), null);
        }
    }
}
