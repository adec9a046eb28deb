/*
 * Checks the line between rod and bobber: reeling an empty line home, a tug's hop, a bite left
 * unanswered, and a fish that loses the bobber. Each test starts a seeded round, casts, and steps
 * frames with Until, so every timing is in seconds of play at 60 frames each.
 */
using UnityEngine;
using Xunit;
using State = Player.PlayerState;

public class LineTests
{
    [Fact]
    public void ReelingInAnEmptyLineBringsTheBobberBackToTheRod()
    {
        var play = new Play(4).Cast();
        float landed = play.Out;
        play.Run("hold", "wait 1");
        Assert.Equal(State.Reeling, play.Player.playerState);
        // One second of holding must draw the bobber in by more than 2 units, and releasing goes
        // back to waiting.
        Assert.True(play.Out < landed - 2);
        play.Run("release");
        Assert.Equal(State.Waiting, play.Player.playerState);

        play.Run("hold");
        // Holding on brings the bobber through FinalReel to Idle, each within Until's default 10
        // seconds.
        Assert.True(play.Until(() => play.Player.playerState == State.FinalReel));
        Assert.True(play.Until(() => play.Player.playerState == State.Idle));
        play.Run("release", "wait 0.1");
        // Once the bobber is home, its object is gone, the rod's own bobber graphic shows again
        // and the line ends at it, so a new hold and release casts.
        Assert.Null(play.Bobber);
        Assert.True(play.Player.BobberGraphic.activeSelf);
        Assert.Equal(play.Player.BobberGraphic.transform, play.Scene.Line.target);
        play.Run("hold", "release");
        Assert.Equal(State.Casting, play.Player.playerState);
    }

    [Fact]
    public void ATugHopsTheBobberTowardTheRodAndWaitsForItToLand()
    {
        var play = new Play(3).Cast();
        float landed = play.Out;
        play.Run("mouse 0 10 5");
        Assert.Equal(State.TugDebounce, play.Player.playerState);
        float tugged = Time.timeSinceLevelLoad;
        // The tug lifts the bobber off the water within 0.2 seconds.
        Assert.True(play.Until(() => !play.Bobber.IsOnWater, 0.2f));
        Assert.True(play.Bobber.rigidBody.velocity.y > 0);
        // A second flick while the bobber is in the air leaves the player in TugDebounce instead
        // of starting another tug.
        play.Run("mouse 0 10 5");
        Assert.Equal(State.TugDebounce, play.Player.playerState);

        Assert.True(play.Until(() => play.Player.playerState == State.Waiting, 3));
        Assert.True(play.Bobber.IsOnWater);
        // Waiting returns only after the bobber lands, at least a second after the tug, with the
        // bobber more than 3 units nearer.
        Assert.True(Time.timeSinceLevelLoad >= tugged + 1);
        Assert.True(play.Out < landed - 3);
    }

    [Fact]
    public void ABiteWithNoHookSetLosesTheFishForTenSeconds()
    {
        var play = new Play(1).Cast();
        Assert.True(play.Until(() => play.Player.playerState == State.FishBiting, 15));
        Fish fish = play.Player.GetFish();
        Assert.Equal(Fish.FishState.Biting, fish.state);
        // Only one fish at a time is drawn to or biting the bobber.
        Assert.Single(Object.FindObjectsOfType<Fish>(), f => f.state == Fish.FishState.Attracted || f.state == Fish.FishState.Biting);
        Assert.Equal("Set the hook! (flick the mouse)", play.Scene.UIManager.hintMessageText.text);
        RectTransform ring = play.Scene.UIManager.HookingRing;
        play.Run("wait 0.5");
        Assert.True(ring.gameObject.activeSelf);
        // Half a second into the bite, the hooking ring shows at a scale between 0.4 and 0.6.
        Assert.InRange(ring.localScale.x, 0.4f, 0.6f);

        Assert.True(play.Until(() => play.Player.playerState == State.Waiting, 1));
        Assert.StartsWith("Fish lost!", play.Scene.UIManager.hintMessageText.text);
        Assert.False(ring.gameObject.activeSelf);
        Assert.Null(play.Player.GetFish());
        // The lost fish stays Lost through 9.5 seconds and has left that state by 10.5.
        play.Run("wait 9.5");
        Assert.Equal(Fish.FishState.Lost, fish.state);
        play.Run("wait 1");
        Assert.NotEqual(Fish.FishState.Lost, fish.state);
    }

    [Fact]
    public void AFishDrawnToTheBobberIsLetGoWhenTheBobberLeavesItsReach()
    {
        // The bobber slides on after landing, faster than the fish can follow.
        var play = new Play(2).Run("hold", "wait 1.5", "release");
        Assert.True(play.Until(() => play.Player.GetFish() != null, 15));
        Fish fish = play.Player.GetFish();
        Assert.Equal(Fish.FishState.Attracted, fish.state);
        // Within 5 seconds the fish gives up and wanders, and the player no longer reports it as
        // its fish.
        Assert.True(play.Until(() => fish.state != Fish.FishState.Attracted, 5));
        Assert.Equal(Fish.FishState.Wandering, fish.state);
        Assert.NotEqual(fish, play.Player.GetFish());
    }
}
