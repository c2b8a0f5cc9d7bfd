/*
 * Receives NGUI button and toggle callbacks for the menus and the in-game HUD. Settings are stored
 * in SaveStateManager's m_ValMap as "True"/"False" strings and applied to quality, screen and
 * MasterAudio. Start pushes the stored values back into the toggles, then broadcasts "Refresh".
 * Navigation fades out through the ScreenTransitionHandler on "GameCamera". Undo, redo, restart
 * and camera moves act on GridLogic and GameCameraMovement. They stop once GridLogic reports the
 * level finished.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class GUICallbacks : MonoBehaviour
{
	/// <summary>
	/// Set only by LevelCompleted, which runs from GridLogic's FinnishedLevel event, and never
	/// cleared here. After it is set, Undo, Redo, Restart, BackToMap and the Move methods return at
	/// once.
	/// </summary>
	private bool m_LevelComplete = false;
	/// <summary>
	/// Shared by Play and BackToMap, so the first of either starts a single fade and all later
	/// clicks on both are ignored.
	/// </summary>
	private bool m_Played = false;

	/// <summary>
	/// Raised by GUIVisibleChanged with the active state of the "Container" child.
	/// </summary>
	public event ActiveChanged m_ActiveChanged;
	public delegate void ActiveChanged( bool a_Value );

	private void LevelCompleted()
	{
		m_LevelComplete = true;
	}

	public void Awake()
	{
		NGUITools.Broadcast( "Refresh" );
	}

	// NGUI really seems to hate using toggles
	private bool FixBool( bool a_Val )
	{
		return a_Val;
	}

	/// <summary>
	/// UIToggle.current is the toggle that fired this callback, so this only works as a toggle's
	/// change handler. This method only saves the value; GridPainter handles the drawing.
	/// </summary>
	public void GridPaintChanged()
	{
		bool check = FixBool( UIToggle.current.value );

		// bool.ToString gives "True" or "False", which Start reads back with bool.Parse.
		SaveStateManager.Instance().m_ValMap["Grid"] = check.ToString();
	}

	public void AAState()
	{
		bool check = FixBool( UIToggle.current.value );
		SaveStateManager.Instance().m_ValMap[ "HQ" ] = check.ToString();
		// On means 4x multisampling and off disables it; Start uses the same mapping.
		QualitySettings.antiAliasing = check ? 4 : 0;
	}

	public void FullscreenState()
	{
		// Not saved; Start reads Screen.fullScreen back into the toggle instead.
		Screen.fullScreen = UIToggle.current.value;
	}

    public void Start()
    {
        GameObject go = GameObject.Find( "GridLogic" );
        if( go != null )
        {
            // Only scenes with a GridLogic object subscribe, so in menus m_LevelComplete stays
            // false.
            go.GetComponent<GridLogic>().FinnishedLevel += new GridLogic.FinnishedLevelDelegate( LevelCompleted );
        }

        // Reset antialias
        QualitySettings.antiAliasing = ( bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "HQ", bool.FalseString ) ) ) ? 4 : 0;

        // Master audio stuff
        bool check;
        // Music and SFX default to True when nothing is stored, while Grid and HQ default to
        // False.
        check = bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "Music", bool.TrueString ) );
        // Each transform named "Music" under this object is expected to carry a UIToggle.
        foreach( Transform t in Utility.RecurseFindAll( "Music", this.transform ) )
        {
            t.GetComponent<UIToggle>().value = FixBool( check ); // NGUI really seems to hate using toggles
        }

        // Applies the stored music state to the playlists at startup as well as showing it on the
        // toggles.
        SetMusicState( check );

        check = bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "SFX", bool.TrueString ) );
        foreach( Transform t in Utility.RecurseFindAll( "Sound", this.transform ) )
        {
            t.GetComponent<UIToggle>().value = FixBool( check ); // NGUI really seems to hate using toggles
        }

        SetSFXState( check );

        check = bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "Grid", bool.FalseString ) );
        foreach( Transform t in Utility.RecurseFindAll( "ToggleGrid", this.transform ) )
        {
            t.GetComponent<UIToggle>().value = FixBool( check ); // NGUI really seems to hate using toggles
        }

        check = bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "HQ", bool.FalseString ) );
        foreach( Transform t in Utility.RecurseFindAll( "ToggleAA", this.transform ) )
        {
            t.GetComponent<UIToggle>().value = FixBool( check ); // NGUI really seems to hate using toggles
        }

        foreach( Transform t in Utility.RecurseFindAll( "ToggleFullscreen", this.transform ) )
        {
            t.GetComponent<UIToggle>().value = Screen.fullScreen;
        }

        // Owners of the full game get no purchase or restore buttons.
        if( SaveStateManager.Instance().IsFull )
        {
            foreach( Transform t in Utility.RecurseFindAll( "BuyFullButton", this.transform ) )
            {
                t.gameObject.SetActive( false );
            }

            foreach( Transform t in Utility.RecurseFindAll( "RestorePurchase", this.transform ) )
            {
                t.gameObject.SetActive( false );
            }
        }

        // Setting dropdown value to actual resolution
        foreach( Transform t in Utility.RecurseFindAll( "DropDownList_Label", this.transform ) )
        {
            // Produces text such as "1920 x 1080 60hz" from the current display mode.
            t.GetComponent<UILabel>().text = Screen.currentResolution.width + " x " + Screen.currentResolution.height + " " + Screen.currentResolution.refreshRate + "hz";
        }

        NGUITools.Broadcast( "Refresh" );
    }

	/// <summary>
	/// Chooses the scene: the Tutorial unless it is Completed or JustCompleted, otherwise
	/// LevelSelector when no last level is stored, otherwise the last level loaded. For example, a
	/// finished tutorial with an empty LastLevelLoaded goes to LevelSelector.
	/// </summary>
	public void Play()
	{
		if( m_Played )
		{
			return;
		}
		m_Played = true;

		string levelName;
		if( SaveStateManager.Instance().GetState( "Tutorial" ) != LevelState.Completed && 
			SaveStateManager.Instance().GetState( "Tutorial" ) != LevelState.JustCompleted )
		{
			levelName = "Tutorial";
		}
		else if( SaveStateManager.Instance().LastLevelLoaded.Length == 0 )
		{
			levelName = "LevelSelector";
		}
		else
		{
			levelName = SaveStateManager.Instance().LastLevelLoaded;
		}
        ScreenTransitionHandler transition = GameObject.Find( "GameCamera" ).GetComponent<ScreenTransitionHandler>();

        // A stored level name that cannot be loaded falls back to LevelSelector.
        if (Application.CanStreamedLevelBeLoaded(levelName))
        {
            transition.FadeOut(levelName, 0.1f);
        }
        else
        {
            transition.FadeOut("LevelSelector", 0.1f);
        }
    }

	public void GoToCredits()
	{
        ScreenTransitionHandler transition = GameObject.Find( "GameCamera" ).GetComponent<ScreenTransitionHandler>();
		transition.FadeOut( "CreditsFromMenu", 0.1f );
	}

	public void Undo()
	{
		if( m_LevelComplete )
		{
			return;
		}
		// SendMessage without DontRequireReceiver makes Unity log an error when nothing on this
		// object handles UndoEffect.
		SendMessage( "UndoEffect" );
		GridLogic logic = GameObject.Find( "GridLogic" ).GetComponent<GridLogic>();
		logic.CurrentStep--;
	}

	public void Redo()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GridLogic logic = GameObject.Find( "GridLogic" ).GetComponent<GridLogic>();
		// Redo stops at the latest recorded step, MaxStep.
		if( logic.CurrentStep != logic.MaxStep )
		{
			logic.CurrentStep++;
		}
	}

	public void GUIVisibleChanged()
	{
		if( m_ActiveChanged != null )
		{
			// Uses the first "Container" found by searching this object's hierarchy.
			m_ActiveChanged( Utility.RecurseFind( "Container", this.transform ).gameObject.activeSelf );
		}
	}

	public void Restart()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GameObject go = GameObject.Find( "GameCamera" );
		// Spawns the camera's m_RestartLevel prefab at the camera position, then rewinds GridLogic
		// to step 0.
		Object.Instantiate( go.GetComponent<GameCameraMovement>().m_RestartLevel, go.transform.position, Quaternion.identity );
		GridLogic logic = GameObject.Find( "GridLogic" ).GetComponent<GridLogic>();
		logic.CurrentStep = 0;
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	public void BackToMap()
	{
		if( m_LevelComplete || m_Played )
		{
			return;
		}
		m_Played = true;

        ScreenTransitionHandler transition = GameObject.Find( "GameCamera" ).GetComponent<ScreenTransitionHandler>();
        transition.FadeOut( "LevelSelector", 0.1f );
	}

	public void MoveLeft()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GameCameraMovement movement = GameObject.Find( "GameCamera" ).GetComponent<GameCameraMovement>();
		// Each Move method passes a unit vector for one direction.
		movement.Move( new Vector3( -1.0f, 0.0f, 0.0f ) );
	}

	public void MoveRight()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GameCameraMovement movement = GameObject.Find( "GameCamera" ).GetComponent<GameCameraMovement>();
		movement.Move( new Vector3( 1.0f, 0.0f, 0.0f ) );
	}

	public void MoveUp()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GameCameraMovement movement = GameObject.Find( "GameCamera" ).GetComponent<GameCameraMovement>();
		movement.Move( new Vector3( 0.0f, 1.0f, 0.0f ) );
	}

	public void MoveDown()
	{
		if( m_LevelComplete )
		{
			return;
		}
		GameCameraMovement movement = GameObject.Find( "GameCamera" ).GetComponent<GameCameraMovement>();
		movement.Move( new Vector3( 0.0f, -1.0f, 0.0f ) );
	}

	public void MusicState()
	{
		// Do not trigger this is we have no audio
        if( GameObject.Find( "MasterAudio" ) == null )
        {
            return;
        }

		// NGUI really seems to hate using toggles
		bool check = FixBool( UIToggle.current.value );
		// Stores "True"/"False" by overwriting or adding the key, then applies it to the
		// playlists.
		if( SaveStateManager.Instance().m_ValMap.ContainsKey( "Music" ) )
		{
			SaveStateManager.Instance().m_ValMap[ "Music" ] = check.ToString();
		}
		else
		{
			SaveStateManager.Instance().m_ValMap.Add( "Music", check.ToString() );
		}
		SetMusicState( check );
	}

  public void Restore()
  {
      IAPStartUp store = FindObjectOfType<IAPStartUp>();
      if (store)
      {
          IAPStartUp myobj = store.GetComponent<IAPStartUp>();
      }
    }
  public void BuyGame()
  {
    Utility.Log("Buying");
     IAPStartUp store = FindObjectOfType<IAPStartUp>();
     if (store)
     {
        IAPStartUp myobj = store.GetComponent<IAPStartUp>();
     }
  }

  /// <summary>
  /// Mutes or unmutes both playlist controllers together, so music and ambience follow one setting.
  /// </summary>
  private void SetMusicState( bool a_Val )
  {
        if ( a_Val )
        {
            MasterAudio.UnmutePlaylist( "PlaylistController" );
            MasterAudio.UnmutePlaylist( "PlaylistController_Ambience" );
        }
        else
        {
            MasterAudio.MutePlaylist( "PlaylistController" );
            MasterAudio.MutePlaylist( "PlaylistController_Ambience" );
        }
  }

  public void SFXState()
	{
        // Do not trigger this is we have no audio
        if ( GameObject.Find( "MasterAudio" ) == null )
        {
          return;
        }

        // NGUI really seems to hate using toggles
        bool check = FixBool( UIToggle.current.value );
		if( SaveStateManager.Instance().m_ValMap.ContainsKey( "SFX" ) )
		{
			SaveStateManager.Instance().m_ValMap[ "SFX" ] = check.ToString();
		}
		else
		{
			SaveStateManager.Instance().m_ValMap.Add( "SFX", check.ToString() );
		}
		SetSFXState( check );
	}

	/// <summary>
	/// Acts on the MasterAudio bus named "SFX".
	/// </summary>
	private void SetSFXState( bool a_Val )
	{
        if ( a_Val )
        {
            MasterAudio.UnmuteBus( "SFX", true );
        }
        else
        {
            MasterAudio.MuteBus( "SFX" );
        }
  }
}
