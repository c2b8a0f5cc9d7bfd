using UnityEngine;

public class AnyKeyToScene : MonoBehaviour {
	
	public string m_Camera;
	
	// Update is called once per frame
	private bool m_AnyKey = false;
	void Update ()
	{
		// m_AnyKey holds last frame's key-down state, so the switch happens on the frame after a
		// press.
		if( m_AnyKey && !Input.anyKeyDown )
		{
			ScreenTransitionHandler handlerScreenTransitionHandler = GameObject.Find( m_Camera ).GetComponent<ScreenTransitionHandler>();
			
			string tilesetToLoad = SaveStateManager.Instance().LastTileSetLoaded;
			
			// We haven't played yet, so by default.
			if( tilesetToLoad.Length <= 0 )
		 		 handlerScreenTransitionHandler.FadeOut( "T1_TitleScreen", 0.1f );
			else
		    	handlerScreenTransitionHandler.FadeOut( tilesetToLoad + "_TitleScreen", 0.1f );
		}
		
		m_AnyKey = Input.anyKeyDown;
	}
}
