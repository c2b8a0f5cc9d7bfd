using UnityEngine;

/// <summary>
/// The level's exit, a cell of the grid. It is open exactly while no fruit is left on the grid; a
/// bird whose head enters the open goal is sucked in, and when the last one is in, the grid's
/// AllSnakesInGoal is completed. GridLogic reads m_Open so that a bird on the open goal does not
/// fall.
/// </summary>
public class WormGoal : MonoBehaviour, IGridEntryNotified
{
    public bool m_Open = false;

    public void AddedGrid()
    {
        GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
        l_GL.SubCellEntered(l_GL.GetPosition(gameObject), Entered);
    }

    public void RemovedGrid()
    {
        GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
        l_GL.UnSubCellEntered(l_GL.GetPosition(gameObject), Entered);
    }

    bool NoFoodLeft()
    {
        // Fruit taken off the grid is deactivated, so only fruit still on it is found.
        return transform.parent.GetComponentsInChildren<Food>().Length == 0;
    }

    void Update()
    {
        bool l_WasOpen = m_Open;
        m_Open = NoFoodLeft();
        if (m_Open && !l_WasOpen)
        {
            // A head already standing here goes in as soon as the goal opens.
            GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
            foreach (GameObject l_GO in l_GL.WhatOccupies(l_GL.GetPosition(gameObject)))
            {
                TrySuck(l_GO);
            }
        }
    }

    void Entered(Point2DI a_From, Point2DI a_To, GameObject a_Object)
    {
        // A null origin means the object was placed by a load rather than moved in.
        if (a_From != null)
        {
            m_Open = NoFoodLeft();
            TrySuck(a_Object);
        }
    }

    /// <summary>
    /// Sucks in a bird whose head is on this cell while the goal is open.
    /// </summary>
    void TrySuck(GameObject a_Object)
    {
        Snake l_Snake = a_Object.GetComponent<Snake>();
        GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
        if (!m_Open || l_Snake == null || !l_GL.GetPosition(a_Object).Equals(l_GL.GetPosition(gameObject)))
        {
            return;
        }
        l_Snake.m_Sucking += a_Left => Sucking(l_Snake, a_Left);
        l_Snake.GetSucked();
    }

    /// <summary>
    /// Called for each piece pulled in; at 0 the bird leaves the grid right after this call.
    /// </summary>
    void Sucking(Snake a_Snake, int a_Left)
    {
        Goal2UV l_Effect = GetComponentInChildren<Goal2UV>();
        if (l_Effect != null)
        {
            l_Effect.suckPulse = true;
        }
        if (a_Left > 0)
        {
            return;
        }
        GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
        foreach (Snake l_Other in l_GL.GetComponentsInChildren<Snake>())
        {
            if (l_Other != a_Snake)
            {
                return;
            }
        }
        AllSnakesInGoal l_Goal = l_GL.GetComponent<AllSnakesInGoal>();
        if (l_Goal != null)
        {
            l_Goal.Complete();
        }
    }
}
