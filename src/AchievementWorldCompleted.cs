using UnityEngine;

/// <summary>
/// Subscribes to GridLogic's level-finished event; the handler does nothing yet.
/// </summary>
public class AchievementWorldCompleted : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Throws if no object named GridLogic exists.
		GameObject.Find("GridLogic").GetComponent<GridLogic>().FinnishedLevel += LevelCompleted;
	}
	
	void LevelCompleted()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
