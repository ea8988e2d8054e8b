/// <summary>
/// Camera states numbered 0 to 8 in declared order, so an unset CamStates value is inRace.
/// </summary>
public enum CamStates
{
	inRace,
	inPause,
	raceFinished,
	inMenu,
	inGrid,
	inCompLogo,
	inGameLogo,
	inGridAnimation,
	inLevelEditor
}
