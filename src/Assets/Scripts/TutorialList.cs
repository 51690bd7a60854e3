// Tutorial phase bounds for the daily quests (DailySystem).
public class TutorialList
{
	public static class TutorialPhase
	{
		public const int OpenChestQuest = 19; // quests count from the opened boat on (UpgradeShip)
		public const int EndPhase = 23; // quests closed: the tutorial quests end here
	}
}
