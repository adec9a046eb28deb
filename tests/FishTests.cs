/*
 * Drives the fishing game with typed commands and follows a hooked fish through fight, reel and
 * catch, using the Play helper to step frames until a player state is reached. Hook is the shared
 * start: it waits for a bite, keeps the biting fish and sends the mouse command that sets the
 * hook. Each seed fixes which fish bites, so one seed gives a small fish that never jumps, and
 * others give a jump that is landed at the boat or one that falls back. The last test feeds chosen
 * lengths into one fish to pin the scoring rule.
 */
using UnityEngine;
using Xunit;
using State = Player.PlayerState;

public class FishTests
{
    /// <summary>
    /// Fails the test if no bite comes within 15 seconds, since Until steps at most 15 × 60 frames
    /// before giving up.
    /// </summary>
    static Fish Hook(Play play)
    {
        Assert.True(play.Until(() => play.Player.playerState == State.FishBiting, 15));
        Fish fish = play.Player.GetFish();
        play.Run("mouse 0 10 5");
        return fish;
    }

    [Fact]
    public void AHookedFishIsFoughtAndReeledInToBeCaughtAndItRepeats()
    {
        var play = new Play(1).Cast();
        Fish fish = Hook(play);
        Assert.Equal(Fish.FishState.ReelingIn, fish.state);
        Assert.True(fish.transform.IsChildOf(play.Bobber.transform));
        Assert.Equal("Hold left mouse to reel!", play.Scene.UIManager.hintMessageText.text);
        Assert.Equal(play.Player.fishOnLineMusic, play.Player.musicAudioSource.clip);
        Assert.True(play.Player.musicAudioSource.isPlaying);
        Assert.Equal(State.FishOn, play.Player.playerState);
        // With the hook set but the mouse not held, the fish pulls the bobber farther out, so the
        // distance one second later must be larger.
        float hooked = play.Out;
        play.Run("wait 1");
        Assert.True(play.Out > hooked);

        play.Run("hold");
        Assert.Equal(State.Fighting, play.Player.playerState);
        // Holding reels the fighting fish in, and up to 40 seconds of frames are allowed before
        // the player must be back to Idle.
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 40));
        Assert.Equal($"Caught {fish.FishLength}\" {fish.GetName()}! \n+{fish.fishScore}pts", play.Scene.UIManager.hintMessageText.text);
        Assert.Equal(fish.fishScore, play.Player.totalScore);
        Assert.Equal(1, play.Player.GetTotalFish());
        Assert.Equal(31, Object.FindObjectsOfType<Fish>().Length);
        // A fish of a third of the largest length or less never jumps.
        Assert.True(fish.FishLengthPct <= 0.33f);
        Assert.DoesNotContain("FishJump", play.Screen.ToString());

        // Releasing ends the hold so the next hold starts a fresh cast, which Cast charges for 1.5
        // seconds and then waits 4 for.
        play.Run("release", "mouse 8 0").Cast();
        Fish second = Hook(play);
        play.Run("hold");
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 60));
        Assert.Equal(2, play.Player.GetTotalFish());
        // Scores add up across catches rather than being replaced.
        Assert.Equal(fish.fishScore + second.fishScore, play.Player.totalScore);
    }

    [Fact]
    public void AJumpingFishFlungAtTheBoatIsLanded()
    {
        var play = new Play(21).Cast();
        Fish fish = Hook(play);
        Assert.True(fish.FishLengthPct > 0.33f);
        play.Run("hold");
        // Each jump that starts while the bobber is more than 9 units out must end within 5
        // seconds. The loop stops at the first jump that starts within 9 units, which is the one
        // that flings the fish at the boat.
        while (play.Until(() => play.Player.playerState == State.FishJump, 60) && play.Out > 9)
            Assert.True(play.Until(() => play.Player.playerState != State.FishJump, 5));
        Assert.True(play.Bobber.rigidBody.velocity.y > 0);
        // A flick 0.2 seconds into the fling lands the fish, and the round must be back to Idle
        // within 3 seconds.
        play.Run("wait 0.2", "mouse 0 10 5");
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 3));
        Assert.Contains("log: Yeeehaw!", play.Screen.ToString());
        Assert.Equal(1, play.Player.GetTotalFish());
    }

    [Fact]
    public void AJumpThatFallsBackIsFoughtOnToACatch()
    {
        var play = new Play(23).Cast();
        Hook(play);
        play.Run("hold");
        Assert.True(play.Until(() => play.Player.playerState == State.FishJump, 30));
        Assert.True(play.Until(() => play.Player.playerState != State.FishJump, 5));
        // Once the jump falls back, the bobber's rigidbody is left with only its rotation frozen.
        Assert.Equal(RigidbodyConstraints.FreezeRotation, play.Bobber.rigidBody.constraints);
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 30));
        Assert.Equal(1, play.Player.GetTotalFish());
        Assert.DoesNotContain("Yeeehaw!", play.Screen.ToString());
    }

    [Fact]
    public void AFightWithNoFishLeftOnTheLineStillReelsIn()
    {
        // A fish bites while a tug is in the air and is lost; the tug's end then finds another
        // fish drawn to the bobber, which swims off while the line is reeled.
        var play = new Play(21).Run("hold", "wait 1.5", "release", "wait 6", "mouse 0 10 5", "hold", "wait 10");
        // The line must have reached Fighting at some point and ended Idle after the 10 seconds of
        // holding, with no exception printed.
        Assert.Contains("state: Fighting", play.Screen.ToString());
        Assert.Equal(State.Idle, play.Player.playerState);
        Assert.DoesNotContain("Exception", play.Screen.ToString());
    }

    [Fact]
    public void TheScoreIsTheLengthRoundedToTenthsThenToWholesAtLeastTen()
    {
        var play = new Play(1).Run("wait 0.02");
        Fish fish = Object.FindObjectOfType<Fish>();
        // Each case is (given length, kept length, score). 23.46 keeps 23.5 and scores 24, and
        // 24.5 also scores 24, so a half goes to the even whole. 9.96 keeps 10.0, and 6.2 is
        // raised to the floor of 10.
        foreach (var (length, kept, score) in new[] { (6.2f, 6.2f, 10), (23.46f, 23.5f, 24), (24.5f, 24.5f, 24), (9.96f, 10f, 10), (30.04f, 30f, 30) })
        {
            fish.Init("Bass", length);
            Assert.Equal(kept, fish.FishLength, 4);
            Assert.Equal(score, fish.fishScore);
        }
    }
}
