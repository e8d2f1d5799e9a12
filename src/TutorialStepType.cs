/*
 * The steps of the tutorial, one for each ability it teaches; None means that no step is shown.
 */
public enum TutorialStepType
{
    None,
    Move,
    Jump,
    Crouch,
    Climb,
    Dash,
    SlowTime
}
