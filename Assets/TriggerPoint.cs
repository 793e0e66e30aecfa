/// <summary>
/// Moments of play at which BGManager spawns its effect prefabs.
/// </summary>
public enum TriggerPoint
{
	StartFreeSpinEntrance,
	MidFreeSpinEntrance,
	EndFreeSpinEntrance,
	StartBonusEntrance,
	MidBonusEntrance,
	EndBonusEntrance,
	StartProgressiveEntrance,
	MidProgressiveEntrance,
	EndProgressiveEntrance,
	StartFreeSpinExit,
	MidFreeSpinExit,
	EndFreeSpinExit,
	StartBonusExit,
	MidBonusExit,
	EndBonusExit,
	StartProgressiveExit,
	MidProgressiveExit,
	EndProgressiveExit,
	StandardWin,
	BigWin,
	EpicWin,
	MegaWin,
	FiveOfAKindWin,
	AnticipationStart,
	AnticipationFail,
	AnticipationSuccess,
	LevelUp,
	AchievementComplete,
	BonusWin
}
