/*
 * Ends the credits on the first new touch, mapped-action press or press of mouse button 0, 1 or 2.
 * isDone latches, so Done runs only once, and later Update calls return at once.
 */
using UnityEngine;

public class CreditsDone : MonoBehaviour {
    private bool isDone = false;
    public void Update()
    {
        if (isDone)
        {
            return;
        }
        foreach (Touch t in Input.touches)
        {
            isDone |= t.phase == TouchPhase.Began;
        }
        foreach( InControl.PlayerAction pa in MappedInput.Instance().m_AllActions )
        {
            isDone |= pa.WasPressed;
        }
        for (int i=0;i<3;i++)
        {
            isDone |= Input.GetMouseButtonDown(i);
        }
        if (isDone )
        {
            Done();
        }

    }

    public void Done()
    {
        ScreenTransitionHandler sth = FindObjectOfType<ScreenTransitionHandler>();

        string lastTileSet = SaveStateManager.Instance().LastTileSetLoaded;
        // Fades to the title scene of the last tile set loaded. For example, "T2" gives
        // "T2_TitleScreen", and an empty value falls back to "T1_TitleScreen". A
        // ScreenTransitionHandler must exist in the scene.
        sth.FadeOut(lastTileSet.Length > 0 ? lastTileSet + "_TitleScreen" : "T1_TitleScreen", 0.1f);
    }
}
