using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process, as in Unity: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A round of the example's game, driven by its typed commands.</summary>
public class Play
{
    public readonly StringWriter Screen = new StringWriter();
    public readonly Game Game;

    public Play(int seed)
    {
        Game = new Game(Screen);
        Game.Run("seed " + seed);
    }

    public LakeScene Scene => Game.Scene;
    public Player Player => Scene.Player;
    public Bobber Bobber => Object.FindObjectOfType<Bobber>();

    public static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

    /// <summary>How far out the bobber is, across the water.</summary>
    public float Out => Flat(Bobber.transform.position, Player.transform.position);

    public Play Run(params string[] commands)
    {
        foreach (string command in commands) Game.Run(command);
        return this;
    }

    /// <summary>Runs frames until the condition holds, for at most the given seconds of play.</summary>
    public bool Until(System.Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Game.Frames(1);
        return condition();
    }

    public Play Cast() => Run("hold", "wait 1.5", "release", "wait 4");
}
