using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its own small scene through the engine stand-in, from nothing, and runs frames.
public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);
    }

    protected static void Run(int frames = 1) => EngineHost.RunFrames(frames);

    protected static void Press(object keyOrButton)
    {
        EngineHost.Hold(keyOrButton);
        Run();
        EngineHost.Release(keyOrButton);
    }

    protected static void RunUntil(Func<bool> done)
    {
        for (int frames = 0; !done(); frames++)
        {
            Assert.True(frames < 1000, "never happened");
            Run();
        }
    }

    // The player on a long ground whose top is y = 0, with a GameManager.
    protected static PlayerController PlayerOnGround(float x = 0)
    {
        Level.Box("Ground", new Vector2(0, -0.5f), new Vector2(40, 1), "Ground");
        Level.Manager();
        return Level.Player(new Vector2(x, 0.775f));
    }

    protected static Transform Point(float x, float y = 0) => new GameObject("Point") { transform = { position = new Vector2(x, y) } }.transform;

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
}
