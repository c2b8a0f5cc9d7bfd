/*
 * One-time tutorial. If the save map lacks SwitchTutorialCompleted, it spawns its child flashers
 * after one second, despawns them the first time the camera swaps bird, and records completion
 * when the level finishes. Otherwise it deactivates itself at start.
 */
using UnityEngine;

public class SwitchBirdTutorial : MonoBehaviour
{
	Animation[] anims;

	void Start()
	{
		anims = GetComponentsInChildren<Animation>();

		if(SaveStateManager.Instance().m_ValMap.ContainsKey("SwitchTutorialCompleted"))
		{
			gameObject.SetActive(false);
		}
		else
		{
			foreach(Animation flasher in anims)
			{
				flasher.transform.SendMessage("SpawnDelayed", 1.0f, SendMessageOptions.DontRequireReceiver);
			}

			GridLogic grid = GameObject.FindObjectOfType<GridLogic>();

			GameObject.FindObjectOfType<GameCameraMovement>().GetComponent<GameCameraMovement>().SwappedBird += DoDespawn;
			grid.GetComponent<GridLogic>().FinnishedLevel += SetCompleted;
		}
	}

	void DoDespawn()
	{
		BroadcastMessage("Despawn");
		// Unsubscribes so later bird swaps don't broadcast Despawn again.
		GameObject.FindObjectOfType<GameCameraMovement>().GetComponent<GameCameraMovement>().SwappedBird -= DoDespawn;
	}

	void SetCompleted()
	{
		SaveStateManager.Instance().m_ValMap.Add("SwitchTutorialCompleted", true.ToString());
	}
}
