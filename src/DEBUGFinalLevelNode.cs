/*
 * Component whose Start body is empty, so it adds no behaviour at runtime.
 */
using UnityEngine;

public class DEBUGFinalLevelNode : MonoBehaviour
{
    void Start()
    {
    }
}
