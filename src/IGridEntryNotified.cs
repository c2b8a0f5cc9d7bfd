/// <summary>
/// Two parameterless callbacks, AddedGrid and RemovedGrid, with no return values.
/// </summary>
interface IGridEntryNotified
{
    void AddedGrid();
    void RemovedGrid();
}
