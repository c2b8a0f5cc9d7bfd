/*
 * Tests platform expressions against a list of variation names. Matches succeeds when any entry in
 * m_Platforms matches. Each entry is a chain of terms joined by | or &. A term is true when some
 * variation contains it as a substring, and a leading ! negates the first term; an empty entry
 * matches everything.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlatformFoldGameObject : MonoBehaviour
{
    public List<string> m_Platforms = new List<string>();
    public bool m_FoldIntoParent = true;
    public bool m_AutoActivate = true;

    public bool Matches(string[] a_Variations)
    {
        foreach (var v in m_Platforms)
        {
            if (MatchSub(v, a_Variations))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Evaluates right-nested with no precedence, e.g. "A&amp;B|C" is A &amp;&amp; (B || C) and
    /// "!A|B" is (not A) || B. An operator at index 0 is not split, so the whole string is taken as
    /// one substring.
    /// </summary>
    bool MatchSub(string a_Sub, string[] a_Variations)
    {
        if (a_Sub.Length == 0)
        {
            return true;
        }
        bool invert = false;
        if (a_Sub[0] == '!')
        {
            invert = true;
            a_Sub = a_Sub.Substring(1);
        }
        int idxOfBinaryOp = a_Sub.IndexOfAny("|&".ToCharArray());
        if (idxOfBinaryOp > 0)
        {
            bool havePrefix = a_Variations.Any(x => x.Contains(a_Sub.Substring(0, idxOfBinaryOp)));

            if (a_Sub[idxOfBinaryOp] == '|')
            {
                return ((invert) ? !havePrefix : havePrefix) || MatchSub(a_Sub.Substring(idxOfBinaryOp + 1), a_Variations);
            }
            else
            {
                return ((invert) ? !havePrefix : havePrefix) && MatchSub(a_Sub.Substring(idxOfBinaryOp + 1), a_Variations);
            }
        }
        bool have = a_Variations.Any(x => x.Contains(a_Sub));
        return ((invert) ? !have : have);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
