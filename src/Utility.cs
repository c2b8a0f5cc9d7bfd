using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: logging, transform searches, animator values on a whole
/// subtree, and vector rounding.
/// </summary>
public static class Utility
{
    public static void Log(string a_Message)
    {
        Debug.Log(a_Message);
    }

    public static Vector3 Abs(Vector3 a_Vector)
    {
        return new Vector3(Math.Abs(a_Vector.x), Math.Abs(a_Vector.y), Math.Abs(a_Vector.z));
    }

    /// <summary>
    /// Each component rounded to the nearest whole number.
    /// </summary>
    public static Vector3 Round(this Vector3 a_Vector)
    {
        return new Vector3((float)Math.Round(a_Vector.x), (float)Math.Round(a_Vector.y), (float)Math.Round(a_Vector.z));
    }

    /// <summary>
    /// The first T below a_Parent on an active child, depth first in child order; null if there is
    /// none. Inactive children are skipped, as a removed object waiting for its destruction is.
    /// </summary>
    public static T FindChildWithScript<T>(Transform a_Parent) where T : Component
    {
        for (int i = 0; i < a_Parent.childCount; ++i)
        {
            Transform l_Child = a_Parent.GetChild(i);
            if (!l_Child.gameObject.activeSelf)
            {
                continue;
            }
            T l_Found = l_Child.GetComponent<T>();
            if (l_Found == null)
            {
                l_Found = FindChildWithScript<T>(l_Child);
            }
            if (l_Found != null)
            {
                return l_Found;
            }
        }
        return null;
    }

    /// <summary>
    /// The nearest transform above a_Child that has a T; null if there is none.
    /// </summary>
    public static Transform FindParentWithScript<T>(Transform a_Child) where T : Component
    {
        for (Transform l_Cur = a_Child.parent; l_Cur != null; l_Cur = l_Cur.parent)
        {
            if (l_Cur.GetComponent<T>() != null)
            {
                return l_Cur;
            }
        }
        return null;
    }

    /// <summary>
    /// The value under a_Key; a missing key is first added with a_Default.
    /// </summary>
    public static V GetOrCreate<K, V>(Dictionary<K, V> a_Map, K a_Key, V a_Default)
    {
        V l_Value;
        if (!a_Map.TryGetValue(a_Key, out l_Value))
        {
            l_Value = a_Default;
            a_Map.Add(a_Key, l_Value);
        }
        return l_Value;
    }

    /// <summary>
    /// Sets the bool on every Animator in the subtree, a_Current included.
    /// </summary>
    public static void RecurseApplyBool(bool a_Value, string a_Key, Transform a_Current)
    {
        Animator l_Animator = a_Current.GetComponent<Animator>();
        if (l_Animator != null)
        {
            l_Animator.logWarnings = false;
            l_Animator.SetBool(a_Key, a_Value);
        }
        for (int i = 0; i < a_Current.childCount; ++i)
        {
            RecurseApplyBool(a_Value, a_Key, a_Current.GetChild(i));
        }
    }

    /// <summary>
    /// Sets the trigger on every Animator in the subtree, a_Current included.
    /// </summary>
    public static void RecurseTrigger(string a_Trigger, Transform a_Current)
    {
        Animator l_Animator = a_Current.GetComponent<Animator>();
        if (l_Animator != null)
        {
            l_Animator.logWarnings = false;
            l_Animator.SetTrigger(a_Trigger);
        }
        for (int i = 0; i < a_Current.childCount; ++i)
        {
            RecurseTrigger(a_Trigger, a_Current.GetChild(i));
        }
    }

    /// <summary>
    /// A transform named a_Name below a_Cur: a direct child first, then depth first; null if none.
    /// </summary>
    public static Transform RecurseFind(string a_Name, Transform a_Cur)
    {
        Transform l_Found = a_Cur.Find(a_Name);
        for (int i = 0; l_Found == null && i < a_Cur.childCount; ++i)
        {
            l_Found = RecurseFind(a_Name, a_Cur.GetChild(i));
        }
        return l_Found;
    }

    /// <summary>
    /// Every transform named a_Name below a_Cur, depth first.
    /// </summary>
    public static List<Transform> RecurseFindAll(string a_Name, Transform a_Cur)
    {
        List<Transform> l_Found = new List<Transform>();
        for (int i = 0; i < a_Cur.childCount; ++i)
        {
            Transform l_Child = a_Cur.GetChild(i);
            if (l_Child.name == a_Name)
            {
                l_Found.Add(l_Child);
            }
            l_Found.AddRange(RecurseFindAll(a_Name, l_Child));
        }
        return l_Found;
    }

    /// <summary>
    /// Moves a_Child under a_Parent keeping its local position, rotation and scale, where setting
    /// parent alone keeps the world ones.
    /// </summary>
    public static void ReparentNoFuck(Transform a_Child, Transform a_Parent)
    {
        Vector3 l_Position = a_Child.localPosition;
        Quaternion l_Rotation = a_Child.localRotation;
        Vector3 l_Scale = a_Child.localScale;
        a_Child.parent = a_Parent;
        a_Child.localPosition = l_Position;
        a_Child.localRotation = l_Rotation;
        a_Child.localScale = l_Scale;
    }
}
