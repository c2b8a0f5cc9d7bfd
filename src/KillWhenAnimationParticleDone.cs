/*
 * Destroys its own GameObject once its whole hierarchy is finished: no ParticleSystem is playing,
 * and every Animator found at Start has reached normalizedTime 1 on layer 0.
 */
using UnityEngine;

public class KillWhenAnimationParticleDone : MonoBehaviour
{
  
  private Animator[] anims;
  private AnimatorStateInfo stateInfo;

  // Use this for initialization
  void Start()
  {
    anims = GetComponentsInChildren<Animator>();
  }

  bool IsDone( Transform a_Current )
  {
    ParticleSystem particles = a_Current.GetComponent<ParticleSystem>();

    // Begins at 1 and keeps the smallest normalizedTime, so having no animators counts as
    // finished.
    float normalizedTime = 1;
    foreach (Animator anim in anims)
    {
      stateInfo = anim.GetCurrentAnimatorStateInfo(0);
      if(stateInfo.normalizedTime < normalizedTime)
      {
        normalizedTime = stateInfo.normalizedTime;
      }
    }

    if( particles != null && particles.isPlaying || (anims != null && normalizedTime < 1))
    {
      return false;
    }
    // The same animator check is repeated at every level of the recursion.
    for( int i = 0; i < a_Current.childCount; i++ )
    {
      if( !IsDone( a_Current.GetChild( i ) ) )
      {
        return false;
      }
    }
    return true;
  }

  void Update()
  {
    if( IsDone( transform ) )
    {
      Destroy( gameObject );
    }
  }
}
