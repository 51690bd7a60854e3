// What a daily quest counts (DailyMeta.quest, DailySystem.QuestEvent).
public enum QuestType
{
	FishCoins,
	FishShells,
	FishWood,
	FishBottle,
	FindReliq,
	OpenBottle,
	OpenBell,
	SpeedUpBottle,
	UpgradeShip
}
