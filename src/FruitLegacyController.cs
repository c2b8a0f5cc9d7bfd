using UnityEngine;

/// <summary>
/// Sits on a fruit's child and plays the fruit's appearance: the default clip of its legacy
/// Animation, if it has one, and the Food's spawn effect. Until then the clip's first frame is shown.
/// </summary>
public class FruitLegacyController : MonoBehaviour
{
    void Awake()
    {
        AnimationState l_Spawn = SpawnState();
        if (l_Spawn != null)
        {
            l_Spawn.enabled = true;
            l_Spawn.time = 0.0f;
            GetComponent<Animation>().Sample();
            l_Spawn.enabled = false;
        }
    }

    AnimationState SpawnState()
    {
        Animation l_Anim = GetComponent<Animation>();
        return (l_Anim != null && l_Anim.clip != null) ? l_Anim[l_Anim.clip.name] : null;
    }

    public void StartSpawn()
    {
        AnimationState l_Spawn = SpawnState();
        if (l_Spawn != null)
        {
            GetComponent<Animation>().Play(l_Spawn.name);
        }
        Food l_Food = GetComponentInParent<Food>();
        if (l_Food != null)
        {
            l_Food.SpawnEffect();
        }
    }

    /// <summary>
    /// Plays the spawn so that only a_TimeLeft seconds of it remain; 0 shows the spawned fruit at
    /// once. No spawn effect is shown.
    /// </summary>
    public void Hurry(float a_TimeLeft)
    {
        AnimationState l_Spawn = SpawnState();
        if (l_Spawn != null)
        {
            GetComponent<Animation>().Play(l_Spawn.name);
            l_Spawn.time = Mathf.Max(0.0f, l_Spawn.length - a_TimeLeft);
            GetComponent<Animation>().Sample();
        }
    }
}
