/// <summary>
/// Each Just state sits directly before its settled state, running from Locked to Completed.
/// Unknown, what the save gives for a level it does not hold, is Locked; CompletedBeforeHint ranks
/// below JustCompleted, so finishing such a level again raises it.
/// </summary>
public enum LevelState
{
    Locked,
    Unknown = Locked,
    JustUnlocked,
    Unlocked,
    CompletedBeforeHint,
    JustCompleted,
    Completed,
}
