// Plug-in replacement: small working stand-in for NGUI's UICamera and UIKeyNavigation (hover, selection, clicks, key links).
using UnityEngine;

/// <summary>
/// Each frame casts a ray from its camera at the mouse: the nearest collider below a UIRoot is the
/// hovered object. Pressing the left button selects what is hovered; releasing it over the same
/// object sends it OnClick.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    static GameObject mSelected;
    GameObject mPressed;

    /// <summary>True when the mouse is over a UI widget (a UIRoot itself does not count).</summary>
    public static bool isOverUI
    {
        get { return hoveredObject != null && hoveredObject.GetComponent<UIRoot>() == null; }
    }

    /// <summary>Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new.</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) { return; }
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) { Notify(old, "OnSelect", false); }
            if (value != null) { Notify(value, "OnSelect", true); }
        }
    }

    /// <summary>Sends the message to an active object, as a mouse event would.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void Update()
    {
        hoveredObject = Raycast(GetComponent<Camera>(), Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            mPressed = hoveredObject;
            if (mPressed != null) { selectedObject = mPressed; }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (mPressed != null && mPressed == hoveredObject) { Notify(mPressed, "OnClick", null); }
            mPressed = null;
        }
    }

    static GameObject Raycast(Camera cam, Vector3 screenPos)
    {
        GameObject best = null;
        float bestDistance = float.MaxValue;
        foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(screenPos)))
        {
            GameObject go = hit.collider.gameObject;
            if (hit.distance < bestDistance && NGUITools.FindInParents<UIRoot>(go) != null)
            {
                best = go;
                bestDistance = hit.distance;
            }
        }
        return best;
    }
}

/// <summary>Links to the objects that keyboard or pad navigation moves to from this one.</summary>
public class UIKeyNavigation : MonoBehaviour
{
    public GameObject onUp;
    public GameObject onDown;
    public GameObject onLeft;
    public GameObject onRight;
    public bool startsSelected;

    protected void OnEnable()
    {
        if (startsSelected && (UICamera.selectedObject == null || !UICamera.selectedObject.activeInHierarchy)) { SetSelected(); }
    }

    public void SetSelected() { UICamera.selectedObject = gameObject; }
}
