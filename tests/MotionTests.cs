/*
 * Checks motion that runs by itself each frame: the water mesh's moving surface, the boat's bob,
 * and the message panel's slide and stay across a pause. Both tests start a seeded round and let
 * 0.02 seconds pass so the scene has run before any values are read.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MotionTests
{
    [Fact]
    public void TheWaterSurfaceKeepsMovingAndTheBoatBobsAroundItsPlace()
    {
        var play = new Play(1).Run("wait 0.02");
        WaveMaker water = play.Scene.Water.GetComponent<WaveMaker>();
        Mesh mesh = play.Scene.Water.GetComponent<MeshFilter>().mesh;
        Transform boat = play.Scene.Boat.transform;
        Waves waves = boat.GetComponent<Waves>();
        // The boat's height minus its sine offset, amplitude × sin(2π × frequency × time), stays
        // at one rest height as long as the boat only bobs around it.
        float Rest() => boat.position.y - waves.amplitude * Mathf.Sin(2 * Mathf.PI * waves.frequency * Time.time);
        float rest = Rest(), y = boat.position.y;

        Vector3[] before = mesh.vertices;
        play.Run("wait 1");
        Vector3[] after = mesh.vertices;
        // More than half the vertices must have moved in z over that second.
        Assert.True(Enumerable.Range(0, before.Length).Count(i => after[i].z != before[i].z) > before.Length / 2);
        for (int i = 0; i < before.Length; i++)
        {
            // Only z changes. It stays within ±waveIntensity, and over one second each vertex
            // moves by at most waveSpeed, with 1e-4 of slack for float error.
            Assert.Equal((before[i].x, before[i].y), (after[i].x, after[i].y));
            Assert.InRange(after[i].z, -water.waveIntensity, water.waveIntensity);
            Assert.True(System.Math.Abs(after[i].z - before[i].z) <= water.waveSpeed + 1e-4f);
        }
        play.Run("wait 2");
        Assert.True(mesh.vertices.Where((v, i) => v.z != after[i].z).Count() > before.Length / 2);

        Assert.NotEqual(y, boat.position.y);
        Assert.Equal(rest, Rest(), 4);
    }

    [Fact]
    public void QueuedMessagesSlideInOneAtATimeAndTheStayWaitsOutAPause()
    {
        var play = new Play(1).Run("wait 0.02");
        GameObject panel = play.Scene.MessagePanel;
        var rect = panel.GetComponent<RectTransform>();
        Text label = play.Scene.UIManager.GetComponent<GameMessageDisplay>().messageLabel;
        // The shown place is 550 units left of where the panel sits before any message.
        Vector2 shown = rect.anchoredPosition + new Vector2(-550, 0);
        GameMessageDisplay.AddMessage("First");
        GameMessageDisplay.AddMessage("Second");
        // Escape pauses the round. The first message is already sliding in and is still more than
        // 400 units from its shown place.
        play.Run("esc");
        Assert.True(panel.activeSelf);
        Assert.Equal("First", label.text);
        Assert.True(rect.anchoredPosition.x > shown.x + 400);

        // The slide completes within 1.1 seconds even while paused, but the stay does not count
        // down: five paused seconds plus 3.9 after resuming still find the first message shown.
        play.Run("wait 1.1");
        Assert.Equal((shown.x, shown.y), (rect.anchoredPosition.x, rect.anchoredPosition.y));
        play.Run("wait 5");
        Assert.Equal("First", label.text);
        Assert.Equal(shown.x, rect.anchoredPosition.x);

        play.Run("esc", "wait 3.9");
        Assert.Equal(shown.x, rect.anchoredPosition.x);
        // The panel then goes within 1.5 seconds, and the second message follows within 0.1.
        Assert.True(play.Until(() => !panel.activeSelf, 1.5f));
        Assert.True(play.Until(() => label.text == "Second", 0.1f));
        Assert.True(panel.activeSelf);
    }
}
