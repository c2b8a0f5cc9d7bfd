/*
 * Runs the movement tutorial. Start flashes the move hints and records where the snake began.
 * Update replaces them with the camera hints once the snake has moved more than 2 units. LoadDone
 * runs on the grid's FinnishedLoad and shows an arrow for each fruit cell that holds food, then
 * hides each arrow when its food is eaten. When the snake raises m_DropControls, the reference is
 * dropped and the Update check stops.
 */
using UnityEngine;

public class TutorialStuff : MonoBehaviour
{
	GameObject snake;
	Vector3 snakeStartPos;
	bool snakeHasMoved;
	public GameObject moveTutorial;
	public GameObject camTutorial;
	public GameObject fruit1Arrow;
	public GameObject fruit2Arrow;

	public Point2DI m_FruitCell1;
	public Point2DI m_FruitCell2;

	public GameObject m_GridLogic;
	GameObject m_Camera;

	GameObject m_Fruit1;
	GameObject m_Fruit2;
	Animation[] moveAnims;
	Animation[] camAnims;

	void UnsetSnake()
	{
		snake = null;
	}

	void LoadDone()
	{
		GridLogic grid = m_GridLogic.GetComponent<GridLogic>();
		m_Fruit1 = grid.WhatOccupies(m_FruitCell1).Find(x => x.GetComponent<Food>() != null);
		m_Fruit2 = grid.WhatOccupies(m_FruitCell2).Find(x => x.GetComponent<Food>() != null);

		if(m_Fruit1 != null)
		{
			m_Fruit1.GetComponent<Food>().m_EatCallback += FirstFruitEaten;
		}
		if(m_Fruit2 != null)
		{
			m_Fruit2.GetComponent<Food>().m_EatCallback += SecondFruitEaten;
		}
		// Arrows for cells without food are hidden at once.
		fruit1Arrow.SetActive(m_Fruit1 != null);
		fruit2Arrow.SetActive(m_Fruit2 != null);

		snake = Utility.FindChildWithScript<Snake>(m_GridLogic.transform).gameObject;
		snake.GetComponent<Snake>().m_DropControls += UnsetSnake;
	}

	void FirstFruitEaten(GameObject a_Snake)
	{
		fruit1Arrow.SetActive(false);
	}

	void SecondFruitEaten(GameObject a_Snake)
	{
		fruit2Arrow.SetActive(false);
	}

	void Start()
	{
		m_GridLogic.GetComponent<GridLogic>().FinnishedLoad += LoadDone;

		// Looked up here as well so the start position is recorded before the first Update;
		// LoadDone looks the snake up again.
		snake = Utility.FindChildWithScript<Snake>(m_GridLogic.transform).gameObject;
		snakeStartPos = snake.transform.position;

		moveAnims = moveTutorial.GetComponentsInChildren<Animation>();
		// The camera hints may still be inactive here; Update activates them once the snake has moved.
		camAnims = camTutorial.GetComponentsInChildren<Animation>(true);

		foreach(Animation flasher in moveAnims)
		{
			flasher.transform.SendMessage("SpawnDelayed", 1.0f, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		// The distance is measured in world space from the Start position, and snakeHasMoved makes
		// the swap happen only once.
		if(snake != null && Vector3.Distance(snake.transform.position, snakeStartPos) > 2.0f && !snakeHasMoved)
		{
			foreach(Animation flasher in moveAnims)
			{
				flasher.transform.SendMessage("Despawn", SendMessageOptions.DontRequireReceiver);
			}

			camTutorial.SetActive(true);
			foreach(Animation flasher in camAnims)
			{
				flasher.transform.SendMessage("SpawnDelayed", 0.1f, SendMessageOptions.DontRequireReceiver);
			}
			snakeHasMoved = true;
		}
	}
}
