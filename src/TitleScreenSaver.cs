/*
 * Stores m_TileSet as the last tileset loaded, and attaches an empty handler to level completion
 * when a GridLogic object exists.
 */
using UnityEngine;

public class TitleScreenSaver : MonoBehaviour
{
    public string m_TileSet;
    public string m_TilesetName;
	void Start()
	{
		SaveStateManager.Instance().LastTileSetLoaded = this.m_TileSet;
		
		GameObject grid =  GameObject.Find("GridLogic");
		if(grid != null)
		{
			grid.GetComponent<GridLogic>().FinnishedLevel += LevelCompleted;
		}
	}

	void LevelCompleted()
	{
	}
}
