/*
 * Disable choices with values -1, 0 and 1; zero means no disabling.
 */
namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable,
        DisableAfterForward,
    }
}
