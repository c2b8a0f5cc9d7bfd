/*
 * Checks the platform expressions of PlatformFoldGameObject. Each call resets the engine, adds the
 * given expressions to a new fold and asks whether the listed variation names match.
 */
using UnityEngine;
using Xunit;

public class PlatformFoldTests
{
    static bool Matches(string[] a_Platforms, params string[] a_Variations)
    {
        Engine.Reset();
        var fold = new GameObject("Fold").AddComponent<PlatformFoldGameObject>();
        fold.m_Platforms.AddRange(a_Platforms);
        return fold.Matches(a_Variations);
    }

    [Fact]
    public void ExpressionRules()
    {
        // An empty expression matches, an empty list matches nothing, and part of a name such as
        // "Stand" is enough to match.
        Assert.True(Matches(new[] { "" }, "Standalone"));
        Assert.False(Matches(new string[0], "Standalone"));
        Assert.True(Matches(new[] { "Stand" }, "Standalone", "Linux"));
        Assert.False(Matches(new[] { "!Linux" }, "Linux"));
        Assert.True(Matches(new[] { "!Linux|Mac" }, "Linux", "Mac"));
        Assert.False(Matches(new[] { "!Linux|Mac" }, "Linux"));
        Assert.True(Matches(new[] { "Linux&Stand" }, "LinuxPlayer", "Standalone"));
        Assert.False(Matches(new[] { "Linux&Mac" }, "Linux"));
        // Any one matching expression in the list is enough.
        Assert.True(Matches(new[] { "Win", "Linux" }, "Linux"));
    }
}
