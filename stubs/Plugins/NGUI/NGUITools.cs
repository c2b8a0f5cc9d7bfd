// Plug-in replacement: small working stand-in for NGUI's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates the prefab under parent with an identity local transform and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    /// <summary>Sends the message to every active object.</summary>
    public static void Broadcast(string funcName)
    {
        foreach (Object o in Object.FindObjectsOfType(typeof(Transform)))
        {
            ((Transform)o).gameObject.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) { return comp; }
        }
        return null;
    }
}
