/*
 * Fills the sibling UIPopupList with the display's supported resolutions as "WxH" text and
 * preselects the one matching the current resolution. Update parses the chosen entry into width
 * and height strings every frame, and ApplyChanges passes them to Screen.SetResolution. Start must
 * run before Update, since Update reads popupList.
 */
using System;
using UnityEngine;

public class ScreenResolutionChange : MonoBehaviour
{
    private void Start()
    {
        this.popupList = base.GetComponent<UIPopupList>();
        this.resolutions = Screen.resolutions;
        this.resolutionMenuText = new string[this.resolutions.Length];
        this.popupList.items.Clear();
        for (int i = 0; i < this.resolutions.Length; i++)
        {
            this.resolutionMenuText[i] = this.resolutions[i].width.ToString() + "x" + this.resolutions[i].height.ToString();
            // The 512x384 entry is kept out of the menu, though it still gets text in
            // resolutionMenuText.
            if (this.resolutionMenuText[i] != "512x384")
            {
                this.popupList.items.Add(this.resolutionMenuText[i]);
            }
            // Matching is by text; if no entry matches, the selection is not set here.
            if (this.resolutionMenuText[i] == Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString())
            {
                this.popupList.selection = this.resolutionMenuText[i];
            }
        }
    }
        
    private void Update()
    {
        string[] parts = this.popupList.selection.Split(new string[]
        {
            "x"
        }, StringSplitOptions.None);
        // Only a two-part split, such as "1280x720" into "1280" and "720", updates the stored
        // size; other text keeps the previous values.
        if (parts.Length == 2)
        {
            this.selectedWidth = parts[0];
            this.selectedHeight = parts[1];
        }
    }

    public void ApplyChanges()
    {
        // Compared as text, so choosing the current resolution makes no SetResolution call.
        if (this.selectedWidth + "x" + this.selectedHeight != Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString())
        {
            int width = int.Parse(this.selectedWidth);
            int height = int.Parse(this.selectedHeight);
            Screen.SetResolution(width, height, this.isFullscreen);
        }
    }

    private UIPopupList popupList;

    private Resolution[] resolutions;

    private string[] resolutionMenuText;

    private string selectedWidth;

    private string selectedHeight;

    public bool isFullscreen = true;
}
