/*
 * Reveals its children when a snake eats a chosen fruit while in a set shape. After each load
 * reported by GridLogic, it despawns any shown children and hooks the eat callback of the Food in
 * m_FruitCell. Eaten compares the snake's cells in order against m_SnakeShapeToTrigger. On a match
 * it activates the direct children and broadcasts Spawn, once per load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TriggerFoodUndoFireTV : MonoBehaviour
{
	public Point2DI m_FruitCell;
	public List<Point2DI> m_SnakeShapeToTrigger = new List<Point2DI>();

	bool m_Visible = false;

	void RecurseActivate(Transform a_Transform)
	{
		a_Transform.gameObject.SetActive(true);
		for (int i = 0; i < a_Transform.childCount; ++i)
			RecurseActivate(a_Transform.GetChild(i));
	}

	void Start()
	{
		GridLogic gridLogic = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		gridLogic.FinnishedLoad += Despawnit;
	}

	void Despawnit()
	{
		if (m_Visible)
			BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
		m_Visible = false;

		GridLogic logic = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		// Get fruit
		GameObject fruit = logic.WhatOccupies(m_FruitCell).Find(x => x.GetComponent<Food>() != null);
		if (fruit != null)
			fruit.GetComponent<Food>().m_EatCallback += Eaten;
	}

	void Eaten(GameObject a_Snake)
	{
		Utility.Log("Eaten!");
		// Compare occupied cells
		List<Point2DI> cells = IOccupier.GetShape(a_Snake);

		// SequenceEqual depends on order, so the same cells listed in a different order do not
		// match.
		if (cells.Count == m_SnakeShapeToTrigger.Count && cells.SequenceEqual<Point2DI>(m_SnakeShapeToTrigger))
		{
			// Found the same!
			if (!m_Visible)
			{
				for (int i = 0; i < transform.childCount; ++i)
					transform.GetChild(i).gameObject.SetActive(true);

				Utility.Log("Spawnit!");
				BroadcastMessage("Spawn", SendMessageOptions.DontRequireReceiver);
			}

			m_Visible = true;
		}
	}
}
