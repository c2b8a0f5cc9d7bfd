// Plug-in replacement: small working stand-ins for NGUI's UITweener and SpringPanel.
using System;
using UnityEngine;

/// <summary>
/// Runs once from 0 to 1 over duration seconds, calling OnUpdate each frame, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float mFactor;

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) { comp = go.AddComponent<T>(); }
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.enabled = true;
        return comp;
    }

    protected void Update()
    {
        mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (mFactor >= 1f)
        {
            mFactor = 1f;
            Sample(1f, true);
            enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

/// <summary>Eases the object's local position toward target each frame, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) { sp = go.AddComponent<SpringPanel>(); }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    protected void Update()
    {
        // NGUI's spring: lerp by 0.001*strength once per millisecond of the frame.
        int ms = (int)Math.Round(Mathf.Min(Time.deltaTime, 1f) * 1000f);
        float t = 1f - MathF.Pow(1f - 0.001f * strength, ms);
        Vector3 after = Vector3.Lerp(transform.localPosition, target, t);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
    }
}
