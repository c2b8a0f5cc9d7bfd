/*
 * On click, sends ApplyChanges to the receiver's GameObject, requiring some component there to
 * handle it.
 */
using UnityEngine;

public class ApplyChangesResolution : MonoBehaviour {

    public ScreenResolutionChange messageReceiver;

    void OnClick()
    {
        messageReceiver.gameObject.SendMessage("ApplyChanges", SendMessageOptions.RequireReceiver);
    }
}
