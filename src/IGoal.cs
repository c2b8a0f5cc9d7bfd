/// <summary>
/// One query, Completed, returning whether the implementer counts as done.
/// </summary>
interface IGoal
{
    bool Completed();
}
