/*
 * Destroys its own GameObject once no ParticleSystem or AudioSource anywhere in its hierarchy is
 * still playing.
 */
using UnityEngine;

public class KillWhenAudioParticleDone : MonoBehaviour
{

  // Use this for initialization
  void Start()
  {
  }

  /// <summary>
  /// Returns false at the first node still playing and otherwise recurses into every child.
  /// </summary>
  bool IsDone( Transform a_Current )
  {
    ParticleSystem particles = a_Current.GetComponent<ParticleSystem>();
    AudioSource audio = a_Current.GetComponent<AudioSource>();
    if( particles != null && particles.isPlaying || audio != null && audio.isPlaying )
    {
      return false;
    }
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
