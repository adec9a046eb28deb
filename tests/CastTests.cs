/*
 * Runs scripted rounds of input, waits and mouse holds, and checks the start of a round and the
 * cast that follows it. The first test covers the fish the spawner places, the timer and the hint
 * text. The second follows the bobber from its launch above the camera to the water, then checks
 * its effects and the fishing line. The third ties cast charge to hold length and shows that
 * holding during flight brings the landing in.
 */
using UnityEngine;
using Xunit;

public class CastTests
{
    [Fact]
    public void StartingARoundSpawnsTheFishCountsDownAndShowsTheCastHint()
    {
        var play = new Play(1).Run("wait 0.02");
        FishSpawner spawner = play.Scene.Spawner;
        Fish[] fish = Object.FindObjectsOfType<Fish>();
        Assert.Equal(spawner.FishCount, fish.Length);
        foreach (Fish f in fish)
        {
            Assert.InRange(Play.Flat(f.transform.position, spawner.transform.position), spawner.spawnRangeMin, spawner.spawnRange);
            Assert.Contains(f.GetName(), spawner.fishTypeNames);
            Assert.InRange(f.FishLength, spawner.minFishLength, spawner.maxFishLength - 1);
            // The model's x scale is three times FishLengthPct, so a FishLengthPct of 0.5 gives an
            // x scale of 1.5.
            Assert.Equal(3 * f.FishLengthPct, f.fishModel.transform.localScale.x, 4);
            Vector4 tint = f.SurfaceCircle.GetComponent<Renderer>().material.GetVector("_TintColor");
            Assert.Equal(Color.yellow.g * (1 - f.FishLengthPct), tint.y, 4);
        }
        Assert.Equal("2:00", play.Scene.Timer.text);
        Assert.Equal("Left mouse: cast (hold to charge.)", play.Scene.UIManager.hintMessageText.text);

        play.Run("wait 3.1");
        // By now 0.02 plus 3.1 seconds have passed, which is three whole seconds, so the timer has
        // counted down from 2:00 to 1:57.
        Assert.Equal("1:57", play.Scene.Timer.text);
        Assert.Equal("", play.Scene.UIManager.hintMessageText.text);
        Assert.Contains("round starts, timer 2:00", play.Screen.ToString());
    }

    [Fact]
    public void ACastFliesFromAboveTheCameraAndLandsOnTheWater()
    {
        var play = new Play(1).Run("wait 1", "hold", "wait 1.5", "release");
        Player player = play.Player;
        Assert.Equal(Player.PlayerState.Casting, player.playerState);
        Assert.InRange(player.CastCharge, 22, 23);
        Bobber bobber = play.Bobber;
        Assert.InRange(bobber.transform.position.y - Camera.main.transform.position.y, 0.9f, 1.1f);

        play.Run("wait 4");
        Assert.Equal(Player.PlayerState.Waiting, player.playerState);
        Assert.True(bobber.IsOnWater);
        Assert.True(bobber.splash.activeSelf);
        Assert.True(bobber.idleRipples.isPlaying);
        Assert.StartsWith("Controls:", play.Scene.UIManager.hintMessageText.text);
        Assert.InRange(play.Out, 8, 30);
        LineRenderer line = play.Scene.Line.GetComponent<LineRenderer>();
        Assert.Equal(play.Scene.Line.transform.position, line.GetPosition(0));
        Assert.Equal(bobber.Bobber_Model.position, line.GetPosition(1));
    }

    [Fact]
    public void CastStrengthFollowsTheHoldAndHoldingInFlightShortensIt()
    {
        Assert.Equal(10, new Play(1).Run("hold", "release").Player.CastCharge);
        Assert.Equal(30, new Play(1).Run("hold", "wait 3", "release").Player.CastCharge);

        float Landing(params string[] flight)
        {
            var play = new Play(2).Run("hold", "wait 1", "release", "wait 0.3").Run(flight);
            Assert.True(play.Until(() => play.Bobber.IsOnWater));
            return play.Out;
        }
        // Holding for 0.1 s during flight must bring the landing in by more than 2 units of Out,
        // compared with a flight left alone.
        Assert.True(Landing("hold", "wait 0.1", "release") < Landing() - 2);
    }
}
