// Plug-in replacement: small working stand-in for NGUI's EventDelegate (callbacks of toggles, buttons and popup lists).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Calls either a delegate or a parameterless method named on a target script.</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>False when the target script is disabled, as NGUI skips those.</summary>
    public bool isEnabled { get { return target == null || target.enabled; } }

    public void Execute()
    {
        if (mCallback != null) { mCallback(); return; }
        if (target == null) { return; }
        MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (m == null) { throw new MissingMethodException(target.GetType().Name, methodName); }
        m.Invoke(target, null);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) { return; }
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null && d.isEnabled) { d.Execute(); }
        }
    }
}
