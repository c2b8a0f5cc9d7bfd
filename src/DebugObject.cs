using UnityEngine;

/// <summary>
/// Holds a label string for inspection in the editor.
/// </summary>
public class DebugObject : MonoBehaviour
{
    public string m_Debug = "Unassigned";

    // Use this for initialization
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
