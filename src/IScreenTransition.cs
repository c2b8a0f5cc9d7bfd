/*
 * Base for transitions that start in BeginFade and report completion through m_FadeCompleted.
 */
using UnityEngine;

public abstract class IScreenTransition : MonoBehaviour
{
    public delegate void DFadeCompleted();
    public DFadeCompleted m_FadeCompleted;    

    public abstract void BeginFade();    
}
