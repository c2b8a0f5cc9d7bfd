// Plug-in replacement: small working stand-ins for NGUI's widgets (UILabel, UIToggle, UIButton, UIPopupList, UIRoot, UIAnchor, scroll views).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

/// <summary>Holds the anchor's offset as a fraction of the screen; TweenOffset slides it.</summary>
public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset = Vector2.zero;
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>
/// A checkbox. A click flips it; every change of value runs onChange with
/// UIToggle.current set to this toggle.
/// </summary>
public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) { return; }
            mIsActive = value;
            UIToggle previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    public void OnClick()
    {
        if (enabled) { value = !value; }
    }
}

/// <summary>Runs onClick when clicked, unless the component is disabled.</summary>
public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnClick()
    {
        if (!enabled) { return; }
        UIButton previous = current;
        current = this;
        EventDelegate.Execute(onClick);
        current = previous;
    }
}

/// <summary>A list of choices; changing the selected value runs onChange with current set.</summary>
public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mSelectedItem = "";

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) { return; }
            mSelectedItem = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    public string selection
    {
        get { return value; }
        set { this.value = value; }
    }
}
