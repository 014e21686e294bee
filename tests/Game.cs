// Starts the game as the start program does, for each test: a fresh world, StartScene loaded, Random seeded.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static void Start(int seed = 1)
    {
        // Reset comes first so no object or state from an earlier test survives into this one.
        Host.Reset();
        Scenes.Register();
        Host.LoadFirstScene("StartScene");
        // A fixed seed makes every random draw repeat from run to run for the same seed.
        Random.InitState(seed);
        Host.Step();
    }

    public static void Click(string name)
    {
        // Click is false when no active button has that name; the two frames let its handler and
        // any UI change run.
        Assert.True(Host.Click(name), $"no active button {name}");
        Host.Step(2);
    }

    public static void Press(KeyCode key)
    {
        Host.Press(key);
        Host.Step(2);
    }

    /// <summary>
    /// Passing true also finds inactive objects.
    /// </summary>
    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>(true);

    /// <summary>
    /// Null when nothing matches; the first match wins on duplicate names.
    /// </summary>
    public static GameObject Named(string name) => Host.Objects.FirstOrDefault(o => o.name == name);
}
