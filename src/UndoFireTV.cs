using UnityEngine;

/// <summary>
/// Spawns its children shortly after start and despawns them whenever the grid finishes a load.
/// </summary>
public class UndoFireTV : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		GridLogic gridLogic = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		gridLogic.FinnishedLoad += Despawnit;

		BroadcastMessage("SpawnDelayed", 0.1f, SendMessageOptions.DontRequireReceiver);
	}

	void Despawnit()
	{
		BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
	}

	// Update is called once per frame
	void Update()
	{

	}
}
