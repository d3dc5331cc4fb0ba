using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays a scene of the example on the stand-in's player loop, as the example does.
static class Play
{
    /// <summary>
    /// Frames played since the last Load. All test times are measured from it.
    /// </summary>
    static int frame;

    static Play() => Scenes.Register();

    public static void Load(string scene)
    {
        Host.Load(scene);
        // Printed counts only lines of the current load.
        Host.Lines.Clear();
        frame = 0;
    }

    public static void Step()
    {
        Host.Step();
        frame++;
    }

    /// <summary>Plays until the given time since the load.</summary>
    public static void Until(float seconds)
    {
        while (frame < (int)System.MathF.Round(seconds / Time.deltaTime)) Step();
    }

    /// <summary>
    /// Relative to the current frame, so For(1) after frame 31 plays to frame 91.
    /// </summary>
    public static void For(float seconds) => Until(frame * Time.deltaTime + seconds);

    public static void Clicks(params float[] times)
    {
        foreach (var t in times)
        {
            Until(t);
            Host.Click();
            // The click is taken in this extra frame, so each click also advances time by one
            // frame.
            Step();
        }
    }

    public static T Find<T>() where T : Component => Object.FindObjectOfType<T>();
    public static int Count(string name) => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == name);
    public static int Printed(string start) => Host.Lines.Count(l => l.StartsWith(start));
}
