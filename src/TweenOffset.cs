/*
 * Tweens a UIAnchor's relative offset between two values as an NGUI tweener. Without a UIAnchor,
 * reads give zero and writes are ignored.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Offset")]
public class TweenOffset : UITweener
{
	public Vector2 from;
	public Vector2 to;

	Transform mTrans;
	UIAnchor mAnchor;

	public Vector2 offset { 
		get { return mAnchor != null ? mAnchor.relativeOffset : Vector2.zero; } 
		set { if (mAnchor != null) mAnchor.relativeOffset = value; }
	}

	void Awake () { mAnchor = GetComponent<UIAnchor>(); }

	/// <summary>
	/// Linear blend: factor 0.25 with from (0,0) and to (4,0) gives (1,0).
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) { offset = from * (1f - factor) + to * factor; }

	static public TweenOffset Begin(GameObject go, float duration, Vector2 offset)
	{
		TweenOffset comp = UITweener.Begin<TweenOffset>(go, duration);
		comp.from = comp.offset;
		comp.to = offset;
 
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
