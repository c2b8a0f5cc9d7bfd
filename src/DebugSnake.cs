/*
 * At start, each child gets a Setup message. From one second in, and every m_Cycle seconds after
 * that, child i is sent the animation name m_Anims[i].
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugSnake : MonoBehaviour
{
    public List<string> m_Anims = new List<string>();

    public float m_Cycle = 5;
    float m_CurCycle = 1;

	// Use this for initialization
	void Start ()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).BroadcastMessage("Setup", SendMessageOptions.DontRequireReceiver);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        m_CurCycle -= Time.deltaTime;
        if (m_CurCycle <= 0)
        {
            m_CurCycle = m_Cycle;
            for (int i = 0; i < transform.childCount; ++i)
            {
                // m_Anims needs an entry for each child index.
                transform.GetChild(i).BroadcastMessage("PlayAnim", m_Anims[i]);
            }
        }
    }
}
