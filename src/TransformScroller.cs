/*
 * Scrolls this object's local position horizontally by a fixed step per physics tick, wrapping it
 * to the other bound once it drifts a unit past either edge. FixedUpdate moves a stored copy of
 * the position and LateUpdate writes that copy back, so other changes to localPosition are
 * overwritten every frame.
 */
using UnityEngine;

public class TransformScroller : MonoBehaviour
{
    private void Start()
    {
        GameObject gridLogic = GameObject.Find("GridLogic");
        if (gridLogic != null)
        {
            this.verticalCenter = gridLogic.GetComponent<Collider>().bounds.center.y;
        }
        this.gridLogicCenter = new Vector3((this.rightBound + this.leftBound) * 0.5f, this.verticalCenter, 0f);
        this.startPos = base.transform.localPosition;
        // The clamp turns a negative scrollSpeed into 0; scrollSpeed 5 gives 0.05 units per
        // FixedUpdate, made negative when scrollLeft is set.
        this.newScrollSpeed = Mathf.Clamp(this.scrollSpeed, 0f, this.scrollSpeed) * 0.01f;
        if (this.scrollLeft)
        {
            this.newScrollSpeed *= -1f;
        }
    }

    private void FixedUpdate()
    {
        // A wrap tick jumps without stepping; with disableWrap the object stops once past a bound,
        // since no branch moves it again.
        if (this.startPos.x < this.leftBound - 1f)
        {
            if (!this.disableWrap)
            {
                this.startPos.x = this.rightBound;
            }
        }
        else if (this.startPos.x > this.rightBound + 1f)
        {
            if (!this.disableWrap)
            {
                this.startPos.x = this.leftBound;
            }
        }
        else
        {
            this.startPos.x = this.startPos.x + this.newScrollSpeed;
        }
    }

    private void LateUpdate()
    {
        this.newPos = this.startPos;
        base.transform.localPosition = this.newPos;
    }

    private Vector3 gridLogicSize = Vector3.zero;

    private Vector3 gridLogicCenter = Vector3.zero;

    public float rightBound = 30f;

    public float leftBound = -10f;

    private float verticalCenter = 5f;

    private Vector3 startPos;

    private Vector3 scrollOffset;

    public float scrollSpeed;

    public bool scrollLeft;

    public bool disableWrap;

    private float newScrollSpeed;

    private Vector3 newPos;
}
