/*
 * Goal whose completion is a flag that Complete sets and nothing here clears.
 */
using UnityEngine;

public class AllSnakesInGoal : MonoBehaviour, IGoal
{
    bool m_Completed = false;

    public void Complete()
    {
        m_Completed = true;
    }

    public bool Completed()
    {
        return m_Completed;
    }
}
