// Named tutorial phases (GeneralStats.tutorialPhase, the numbers of Tutorial.PhaseChanged).
public enum TutorialPhase
{
	OpenSkinTab = 9,
	BoatUpgradeIris = 16,
	UpgradeBoat = 17,
	OpenBoat = 18,
	Final = 25,
	GoToLvl4 = 26
}
