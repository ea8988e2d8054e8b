/// <summary>
/// Transition animation states numbered 0 to 4 in declared order; an unset value is doorOpening.
/// </summary>
public enum TransitionAnimState
{
	doorOpening,
	doorOpened,
	kartsOutsideGarage,
	gridAnimation,
	readyToRace
}
