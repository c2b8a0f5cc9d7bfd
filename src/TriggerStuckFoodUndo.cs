/*
 * Once the grid loads, hooks the food in m_FruitCell. When a snake eats it with a shape equal to
 * m_SnakeShapeToTrigger, entry by entry and in order, it spawns m_Effect under the "Undo"
 * transform of the active GUICallbacks object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TriggerStuckFoodUndo : MonoBehaviour
{
	public Point2DI m_FruitCell;
	public List<Point2DI> m_SnakeShapeToTrigger = new List<Point2DI>();

	GameObject m_Camera;

	public GameObject m_Effect;

	void Start()
	{
		GridLogic grid = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		// Takes the first GUICallbacks whose own object is active; Array.Find yields null if there
		// is none, and reading .gameObject then throws.
		m_Camera = System.Array.Find<GUICallbacks>(GameObject.FindObjectsOfType<GUICallbacks>(), x => x.gameObject.activeSelf).gameObject;
		grid.FinnishedLoad += LoadDone;
	}

	void LoadDone()
	{
		GridLogic grid = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		GameObject fruit = grid.WhatOccupies(m_FruitCell).Find(x => x.GetComponent<Food>() != null);
		if(fruit != null)
		{
			fruit.GetComponent<Food>().m_EatCallback += Eaten;
		}
	}

	void Eaten(GameObject a_Snake)
	{
		List<Point2DI> l_Shape = IOccupier.GetShape(a_Snake);
		// The count test is a quick mismatch check before the element-by-element SequenceEqual.
		if(l_Shape.Count == m_SnakeShapeToTrigger.Count && l_Shape.SequenceEqual(m_SnakeShapeToTrigger))
		{
			Transform l_Target = Utility.RecurseFind("Undo", m_Camera.transform);

			GameObject l_Effect = (GameObject)GameObject.Instantiate(m_Effect);
			Utility.ReparentNoFuck(l_Effect.transform, l_Target.transform);
		}
	}
}
