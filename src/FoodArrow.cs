/*
 * Once the grid finishes loading, this arrow stays active only if a food item occupies the cell at
 * offset (0,-1) from it. It is hidden when that food is eaten.
 */
using UnityEngine;

public class FoodArrow : MonoBehaviour
{
	GridLogic m_GL;

	void Start()
	{
		m_GL = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		m_GL.FinnishedLoad += GetFruit;
	}

	void GetFruit()
	{
		GameObject l_Food = m_GL.WhatOccupies(m_GL.GetPosition(gameObject) + new Point2DI(0,-1)).Find(x => x.GetComponent<Food>() != null);
		if(l_Food != null)
		{
			l_Food.GetComponent<Food>().m_EatCallback += Eaten;
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}		
	}

	void Eaten(GameObject a_Snake)
	{
		gameObject.SetActive(false);
	}
}
