/*
 * Grid cell hazard that blocks anything without a Snake component and kills whatever enters its
 * cell. AddedGrid and RemovedGrid register Entered for this cell with the grid. Entered marks a
 * snake as killed at once and stores the object. Update then sends it Kill if the grid still
 * contains it, and clears the store. IsResolved reports false while a kill is pending.
 */
using UnityEngine;

public class Spike : StaticOccupier, IIsResolved, IGridEntryNotified
{
	private GameObject m_ToKill = null;

	private void Entered(Point2DI a_From, Point2DI a_To, GameObject a_Object)
	{
		GridLogic l_Grid = transform.parent.GetComponent<GridLogic>();
		// Entered fires for moves into this spike's cell; the comparison with the spike's own
		// position rejects a null or different destination.
		if(a_To != null && a_To.Equals(l_Grid.GetPosition(gameObject)))
		{
			m_ToKill = a_Object;
            Snake l_Snake = m_ToKill.GetComponent<Snake>();
            if (l_Snake!=null)
            {
                l_Snake.m_Killed = true;
                l_Snake.TriggerKilled();
            }
		}
	}

	public override bool Blocks(GameObject a_GO)
	{
		if(a_GO.GetComponent<Snake>() == null)
		{
			return true;
		}
		return false;
	}

	public bool IsResolved()
	{
		return m_ToKill == null;
	}

	public void AddedGrid()
	{
		GridLogic l_Grid = transform.parent.GetComponent<GridLogic>();

		l_Grid.SubCellEntered(l_Grid.GetPosition(gameObject), Entered);
	}

	public void RemovedGrid()
	{
		GridLogic l_Grid = transform.parent.GetComponent<GridLogic>();

		l_Grid.UnSubCellEntered(l_Grid.GetPosition(gameObject), Entered);
	}

	private void Update()
	{
		if(m_ToKill != null)
		{
			if (transform.parent.GetComponent<GridLogic>().ContainsGameObject(m_ToKill))
			{
				m_ToKill.SendMessage("Kill", gameObject);
			}
			m_ToKill = null;
		}
	}
}
