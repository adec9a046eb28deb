using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: loads the lake scene, turns typed commands into input and frames of 1/60 s,
/// and prints each change of what the screen shows.
/// </summary>
public class Game
{
    readonly TextWriter output;
    readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    int frames;

    public Game(TextWriter output)
    {
        this.output = output;
        Host.onLog = line => Print("log: " + line);
        Host.Reset();
        LakeScene.Register();
        SceneManager.LoadScene(LakeScene.Name);
    }

    public static LakeScene Scene => LakeScene.Current;

    /// <summary>Carries out one command; false once the game has quit.</summary>
    public bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i, float otherwise) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : otherwise;
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "hold": Host.SetMouseButton(0, true); Frames(1); break;
            case "release": Host.SetMouseButton(0, false); Frames(1); break;
            case "right": Host.SetMouseButton(1, true); Frames(1); Host.SetMouseButton(1, false); Frames(1); break;
            case "esc": Host.SetKey(KeyCode.Escape, true); Frames(1); Host.SetKey(KeyCode.Escape, false); Frames(1); break;
            case "wait": Frames((int)Math.Round(Number(1, 0) / Host.FrameTime)); break;
            case "seed": UnityEngine.Random.InitState((int)Number(1, 0)); break;
            case "status": Status(); break;
            case "mouse":
                Host.SetMouseMotion(Number(1, 0), Number(2, 0));
                Frames((int)Number(3, 1));
                Host.SetMouseMotion(0, 0);
                break;
            case "button": Button(words.ElementAtOrDefault(1)); break;
            default: Print("unknown command: " + line); break;
        }
        if (Host.quitRequested) Print("quit");
        return !Host.quitRequested;
    }

    void Button(string name)
    {
        UIManager ui = Scene.UIManager;
        (GameObject panel, Action press) = name switch
        {
            "resume" => (ui.UI_Paused, (Action)ui.UnpauseGame),
            "restart" => (ui.UI_Ended, ui.RestartGame),
            "quit" => (ui.UI_Ended, ui.QuitGame),
            _ => (null, null)
        };
        if (panel == null || !panel.activeInHierarchy)
        {
            Print("no " + name + " button on the screen");
            return;
        }
        press();
        Frames(1);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Host.quitRequested; i++)
        {
            frames++;
            Host.Frame();
            Report();
        }
    }

    void Print(string text) => output.WriteLine($"[{frames * Host.FrameTime,7:F2}] {text}");

    static string OneLine(string text) => string.IsNullOrEmpty(text) ? "(none)" : text.Replace("\n", " / ");

    void Report()
    {
        UIManager ui = Scene.UIManager;
        Player player = Scene.Player;
        Bobber bobber = UnityEngine.Object.FindObjectOfType<Bobber>();
        Vector3 flat = bobber ? bobber.transform.position - player.transform.position : Vector3.zero;
        flat.y = 0;
        var now = new Dictionary<string, string>
        {
            ["round"] = Scene.GetHashCode() + "",
            ["panel"] = ui.UI_Ended.activeSelf ? "end" : ui.UI_Paused.activeSelf ? "paused" : ui.UI_Fishing.activeSelf ? "fishing" : "none",
            ["state"] = player.playerState.ToString(),
            ["hint"] = OneLine(ui.hintMessageText.text),
            ["message"] = Scene.MessagePanel.activeSelf ? OneLine(ui.GetComponent<GameMessageDisplay>().messageLabel.text) : "(none)",
            ["hooking ring"] = ui.HookingRing.gameObject.activeSelf ? "shown" : "hidden",
            ["bobber"] = !bobber ? "on the rod" : bobber.IsOnWater ? "on the water" : "in the air",
            ["boat"] = $"at ({Scene.Rig.transform.position.x:F1}, {Scene.Rig.transform.position.z:F1})",
            ["fish in the lake"] = UnityEngine.Object.FindObjectsOfType<Fish>().Length + "",
            ["end"] = ui.UI_Ended.activeSelf ? ui.totalFishCaught.text + ", " + ui.totalScoreText.text : "",
        };
        foreach (var (key, value) in now)
        {
            if (shown.TryGetValue(key, out string before) && before == value) continue;
            shown[key] = value;
            if (key == "round") Print("round starts, timer " + Scene.Timer.text);
            else if (key == "bobber" && bobber) Print($"bobber: {value}, {flat.magnitude:F1} units out");
            else if (value != "") Print(key + ": " + value);
        }
    }

    void Status()
    {
        Player player = Scene.Player;
        string colour = Scene.Timer.color == Color.red ? "red" : Scene.Timer.color == Color.white ? "white" : "other";
        Print($"status: timer {Scene.Timer.text} ({colour}), state {player.playerState}, score {player.totalScore}, fish caught {player.GetTotalFish()}");
    }

    static void Main()
    {
        var game = new Game(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null && game.Run(line)) { }
    }
}
