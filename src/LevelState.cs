/// <summary>
/// Each Just state sits directly before its settled state, running from Locked to Completed.
/// </summary>
public enum LevelState
{
    Locked,
    JustUnlocked,
    Unlocked,
    JustCompleted,
    Completed,
}
