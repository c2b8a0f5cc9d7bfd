using System.Linq;
using UnityEngine;

/// <summary>
/// While enabled, lets the mapped actions drive the NGUI menu it sits on when the selected object
/// is this one or below it: Up and Down follow the selected item's UIKeyNavigation links, Accept
/// clicks the selected object as a mouse click would.
/// </summary>
public class InControlNGUIMapping : MonoBehaviour
{
    // One press acts once, even when the newly selected item has its own mapping.
    static int ms_HandledFrame = -1;

    // The key that ended a remap and enabled this again does not also act on the menu.
    void OnEnable()
    {
        ms_HandledFrame = Time.frameCount;
    }

    void Update()
    {
        GameObject l_Selected = UICamera.selectedObject;
        if (l_Selected == null || ms_HandledFrame == Time.frameCount || !IsOnMenu(l_Selected.transform))
        {
            return;
        }
        UIKeyNavigation l_Nav = l_Selected.GetComponent<UIKeyNavigation>();
        GameObject l_Next = null;
        if (l_Nav != null && WasPressed("Up"))
        {
            l_Next = l_Nav.onUp;
        }
        else if (l_Nav != null && WasPressed("Down"))
        {
            l_Next = l_Nav.onDown;
        }

        if (l_Next != null)
        {
            ms_HandledFrame = Time.frameCount;
            UICamera.selectedObject = l_Next;
        }
        else if (MappedInput.Instance().m_Accept.WasPressed)
        {
            ms_HandledFrame = Time.frameCount;
            UICamera.Notify(l_Selected, "OnClick", null);
        }
    }

    bool IsOnMenu(Transform a_Selected)
    {
        for (Transform l_Cur = a_Selected; l_Cur != null; l_Cur = l_Cur.parent)
        {
            if (l_Cur == transform)
            {
                return true;
            }
        }
        return false;
    }

    static bool WasPressed(string a_Action)
    {
        return MappedInput.Instance().Actions.First(x => x.Name == a_Action).WasPressed;
    }
}
