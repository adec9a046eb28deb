/*
 * Checks the right-click teleport: the rig moves to the water point under the view, and the round
 * loses time for the distance, unless that cut would leave too little time.
 */
using UnityEngine;
using Xunit;
using State = Player.PlayerState;

public class TeleportTests
{
    // The round's end, which only a deduction moves.
    static float End(Play play) => play.Scene.GameManager.GetRemainingRoundTime() + Time.timeSinceLevelLoad;

    [Fact]
    public void ARightClickMovesTheRigToThePointAimedAtForTimeAndNearTheEndIsRefused()
    {
        // Looking 15 degrees down from 2 units above the water.
        var play = new Play(1).Run("wait 0.1", "mouse 0 -0.2 5");
        Transform rig = play.Scene.Rig.transform;
        float end = End(play);
        play.Run("right");
        Assert.Equal(State.Teleporting, play.Player.playerState);
        Assert.True(play.Until(() => play.Scene.TeleportFader.color == Color.black, 1));
        Assert.True(play.Until(() => play.Player.playerState == State.Idle, 2));
        // From 2 units up at 15 degrees down, the ray meets the water 2/tan 15° ≈ 7.46 units ahead
        // after a reach of 2/sin 15° ≈ 7.73 units. A tenth of the reach, about 0.77 seconds, comes
        // off the round's end.
        float reach = 2 / System.MathF.Sin(15 * Mathf.PI / 180);
        Assert.Equal(new Vector3(0, 0, 2 / System.MathF.Tan(15 * Mathf.PI / 180)), rig.position);
        Assert.Equal(end - reach / 10, End(play), 2);
        Assert.Equal(Color.clear, play.Scene.TeleportFader.color);

        // With 3.5 seconds left, the next teleport is refused: the rig stays put, the end is
        // unchanged and the refusal is logged.
        Assert.True(play.Scene.GameManager.ReduceTime(play.Scene.GameManager.GetRemainingRoundTime() - 3.5f));
        play.Game.Frames(1);
        end = End(play);
        Vector3 before = rig.position;
        play.Run("right", "wait 0.1");
        Assert.Equal(State.Idle, play.Player.playerState);
        Assert.Equal(before, rig.position);
        Assert.Equal(end, End(play), 3);
        Assert.Contains("log: Cannot reduce", play.Screen.ToString());
    }
}
