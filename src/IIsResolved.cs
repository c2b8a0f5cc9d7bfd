/// <summary>
/// Single boolean query; VertexAnimator answers it from its play queue.
/// </summary>
interface IIsResolved
{
    bool IsResolved();
}
