/*
 * Checks the round around the fishing: pausing with Escape, the end screen with restart and quit,
 * the countdown timer's text and colour, and the rule for taking time off. AssertFrozen bundles
 * what a stopped round shows: the blur on, the cursor free and visible, and a time scale of zero,
 * or the opposite while playing. Remaining time is set with GameManager.ReduceTime plus one frame
 * of Host.FrameTime, so exact values can be reached.
 */
using UnityEngine;
using Xunit;
using State = Player.PlayerState;

public class RoundTests
{
    static void AssertFrozen(Play play, bool frozen)
    {
        Assert.Equal(frozen, play.Scene.Blur.enabled);
        Assert.Equal(frozen ? CursorLockMode.None : CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(frozen, Cursor.visible);
        Assert.Equal(frozen ? 0 : 1, Time.timeScale);
    }

    [Fact]
    public void EscapePausesTheRoundAndEscapeOrResumeGoesOn()
    {
        // This pauses while the reel is held, and the fishing UI gives way to the pause UI.
        var play = new Play(1).Cast().Run("hold", "esc");
        UIManager ui = play.Scene.UIManager;
        Assert.True(ui.UI_Paused.activeSelf);
        Assert.False(ui.UI_Fishing.activeSelf);
        AssertFrozen(play, true);
        string timer = play.Scene.Timer.text;
        // The timer text, bobber and first fish are kept so the two paused seconds can be shown to
        // move nothing.
        Vector3 bobber = play.Bobber.transform.position, fish = Object.FindObjectOfType<Fish>().transform.position;
        play.Run("wait 2");
        Assert.Equal(timer, play.Scene.Timer.text);
        Assert.Equal(bobber, play.Bobber.transform.position);
        Assert.Equal(fish, Object.FindObjectOfType<Fish>().transform.position);

        play.Run("esc");
        Assert.True(ui.UI_Fishing.activeSelf);
        Assert.False(ui.UI_Paused.activeSelf);
        AssertFrozen(play, false);
        // Half a second after Escape resumes the round, the still-held reel has moved the bobber.
        play.Run("wait 0.5");
        Assert.NotEqual(bobber, play.Bobber.transform.position);

        play.Run("esc", "button resume");
        Assert.True(ui.UI_Fishing.activeSelf);
        AssertFrozen(play, false);
    }

    /// <summary>
    /// Leaves 4 seconds, which ReduceTime accepts because more than 3 remain, then waits 4.1 so the
    /// round runs out.
    /// </summary>
    static void EndRound(Play play)
    {
        GameManager round = play.Scene.GameManager;
        Assert.True(round.ReduceTime(round.GetRemainingRoundTime() - 4));
        play.Run("wait 4.1");
    }

    [Fact]
    public void AtTheEndTheRoundsFiguresShowAndRestartOrQuitFollow()
    {
        var play = new Play(1).Cast();
        Assert.True(play.Until(() => play.Player.playerState == State.FishBiting, 15));
        play.Run("mouse 0 10 5", "hold");
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 40));
        play.Run("release");
        EndRound(play);
        UIManager ui = play.Scene.UIManager;
        Assert.True(ui.UI_Ended.activeSelf);
        Assert.False(ui.UI_Fishing.activeSelf);
        Assert.Equal("Total fish caught: 1", ui.totalFishCaught.text);
        Assert.Equal("Score: " + play.Player.totalScore, ui.totalScoreText.text);
        Assert.True(play.Player.totalScore >= 10);
        AssertFrozen(play, true);
        // Escape on the end screen does not open the pause UI.
        play.Run("esc");
        Assert.True(ui.UI_Ended.activeSelf);
        Assert.False(ui.UI_Paused.activeSelf);

        LakeScene first = play.Scene;
        // Restart builds a new scene with a full 2:00 timer, zero score, 30 fish and the opening
        // hint.
        play.Run("button restart", "wait 0.1");
        Assert.NotSame(first, play.Scene);
        Assert.Equal("2:00", play.Scene.Timer.text);
        Assert.Equal(0, play.Player.totalScore);
        Assert.Equal(30, Object.FindObjectsOfType<Fish>().Length);
        Assert.Equal("Left mouse: cast (hold to charge.)", play.Scene.UIManager.hintMessageText.text);
        AssertFrozen(play, false);

        EndRound(play);
        // Quit makes Game.Run return false and prints "quit" last.
        Assert.False(play.Game.Run("button quit"));
        Assert.EndsWith("quit", play.Screen.ToString().TrimEnd());
    }

    [Fact]
    public void TheTimerShowsMinutesAndSecondsAndIsRedFromOneMinuteDown()
    {
        var play = new Play(1).Run("wait 0.02");
        GameManager round = play.Scene.GameManager;
        // Each case sets the time left so that one frame lands on it: ReduceTime leaves left plus
        // one frame, and the frame takes that frame off. 61.6 shows 1:02 and 9.4 shows 0:09, so
        // seconds round to the nearest whole. 60.6 shows 1:01 in white, while 60.4 shows 1:00 in
        // red.
        foreach (var (left, text, red) in new[] { (61.6f, "1:02", false), (60.6f, "1:01", false), (60.4f, "1:00", true), (9.4f, "0:09", true) })
        {
            round.ReduceTime(round.GetRemainingRoundTime() - left - Host.FrameTime);
            play.Game.Frames(1);
            Assert.Equal(text, play.Scene.Timer.text);
            Assert.Equal(red ? Color.red : Color.white, play.Scene.Timer.color);
        }
    }

    [Fact]
    public void TimeIsTakenOnlyWhenMoreThanThreeSecondsWouldBeLeft()
    {
        var play = new Play(1).Run("wait 0.02");
        GameManager round = play.Scene.GameManager;
        float left = round.GetRemainingRoundTime();
        Assert.True(round.ReduceTime(50));
        play.Game.Frames(1);
        // Reducing by 50 leaves the earlier time less 50 and less one frame.
        Assert.Equal(left - 50 - Host.FrameTime, round.GetRemainingRoundTime(), 3);

        left = round.GetRemainingRoundTime();
        // A cut that would leave exactly 3 seconds is refused, while one that leaves 3.01 is
        // taken. The round stays in Fishing either way.
        Assert.False(round.ReduceTime(left - 3));
        Assert.True(round.ReduceTime(left - 3.01f));
        play.Game.Frames(1);
        Assert.Equal(3.01f - Host.FrameTime, round.GetRemainingRoundTime(), 3);
        Assert.Equal(GameManager.GameState.Fishing, round.gameState);
    }
}
