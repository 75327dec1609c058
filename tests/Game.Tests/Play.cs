using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in's engine is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does: the host's scene builders, "startGame" first, frames and
/// input through the stand-in; saves go to a new temp folder.
/// </summary>
static class Play
{
    public static string Begin()
    {
        // The language table is static in Localization and a second LoadLanguage in one process
        // throws on the first repeated key, so it starts empty as in a new process.
        ((System.Collections.IDictionary)typeof(Localization).GetField("sTranslations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        StandIn.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        StandIn.SetDataPath(folder);
        Scenes.Register();
        StandIn.LoadScene("startGame");
        return folder;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) StandIn.Frame();
    }

    /// <summary>Frames until every queued input step has been taken.</summary>
    public static void Input()
    {
        while (StandIn.pendingInput > 0) StandIn.Frame();
    }

    public static void Click(string name)
    {
        Assert.True(StandIn.ClickNamed(name), "no control named " + name + " on the screen:\n" + StandIn.ScreenText());
        Input();
    }

    /// <summary>From the start menu of a first session into the game scene with a new character.</summary>
    public static void NewCharacter(string name)
    {
        Frames(95);
        Click("texBtAgree");
        Frames(200);
        StandIn.Click(965, 571);
        Input();
        StandIn.Type(new string('\b', 20) + name);
        Input();
        Click("texBtStartNew");
        Frames(150);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
