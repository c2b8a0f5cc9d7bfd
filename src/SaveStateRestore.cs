/*
 * Runs the splash screen. On start it applies the saved Music and SFX settings, creating each as
 * "true" when absent. Once the splash time runs out, or on the frame after a key or touch with no
 * new key down, it loads the title scene for the last tileset, falling back to T1_TitleScreen.
 */
using UnityEngine;

public class SaveStateRestore : MonoBehaviour
{
    public float splashScreenDuration = 3f;
    bool m_AnyKey = false;
    // Use this for initialization
    void Start()
    {
        BetterStreamingAssets.Initialize();
        Input.simulateMouseWithTouches = false;
        if (bool.Parse(Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "Music", "true" )))
        {
            DarkTonic.MasterAudio.MasterAudio.UnmutePlaylist("PlaylistController");
            DarkTonic.MasterAudio.MasterAudio.UnmutePlaylist("PlaylistController_Ambience");
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.MutePlaylist("PlaylistController");
            DarkTonic.MasterAudio.MasterAudio.MutePlaylist("PlaylistController_Ambience");
        }
        if (bool.Parse(Utility.GetOrCreate(SaveStateManager.Instance().m_ValMap, "SFX", "true")))
        {
            DarkTonic.MasterAudio.MasterAudio.UnmuteBus( "SFX", true );
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.MuteBus( "SFX" );
        }
    }

    // Update is called once per frame
    void Update()
    {
        // m_AnyKey holds last frame's input, so the load triggers on the next frame without a
        // fresh key down. The load is requested each frame until the scene changes.
        if (splashScreenDuration < 0f || (m_AnyKey && !Input.anyKeyDown))
        {
            string relativePath = SaveStateManager.Instance().LastTileSetLoaded;
            // e.g. a last tileset of T2 gives T2_TitleScreen, and an empty one gives
            // T1_TitleScreen.
            relativePath = (relativePath.Length > 0) ? string.Format("{0}_TitleScreen", relativePath ) : "T1_TitleScreen";
            if (Application.CanStreamedLevelBeLoaded(relativePath))
            {
                Application.LoadLevel(relativePath);
            }
            else
            {
                Application.LoadLevel("T1_TitleScreen");
            }
        }
        splashScreenDuration -= Time.deltaTime;
        m_AnyKey = Input.anyKeyDown || Input.touchCount > 0;
    }
}
