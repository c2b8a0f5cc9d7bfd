using UnityEngine;

/// <summary>
/// A grid cell that a bird's body must fill for FillAllWormHolesGoal.
/// </summary>
public class WormPartGoalSlot : MonoBehaviour
{
    /// <summary>
    /// True while any cell of a bird covers this slot's cell.
    /// </summary>
    public bool IsComplete()
    {
        GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
        return l_GL.WhatOccupies(l_GL.GetPosition(gameObject)).Find(x => x.GetComponent<Snake>() != null) != null;
    }
}
