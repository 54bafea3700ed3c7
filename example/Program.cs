// The host's part that Unity's player does: runs frames of 1/60 s and feeds the scene the commands
// typed on standard input, one a line (see the README). An optional first argument seeds
// UnityEngine.Random so that a run can be repeated.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using TMPro;

public static class Program
{
    /// <summary>
    /// Length of one frame in seconds. Each command that advances time runs frames of this length,
    /// and "wait" turns its seconds into a frame count by dividing by it.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        // With no argument the random state is left as it is, so runs need not repeat.
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Scene scene = Scene.Build();
        string line;
        // The quit flag is checked before each read, so once a command quits the game no further
        // line is read. End of input also ends the loop.
        while (!Host.QuitCalled && (line = Console.ReadLine()) != null)
        {
            try
            {
                // Only the four exception kinds below are reported and the loop goes on; any other
                // exception leaves Main. For example, "key Foo" fails in Enum.Parse with
                // ArgumentException, "axis X" has no second word and fails with
                // IndexOutOfRangeException, and "click Nope" finds no method and fails with
                // NullReferenceException.
                Console.Write(Run(scene, line));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                Console.WriteLine("cannot do \"" + line + "\": " + e.Message);
            }
        }
        if (Host.QuitCalled)
        {
            Console.WriteLine("quit");
        }
    }

    /// <summary>Carries out one command and answers what it prints.</summary>
    public static string Run(Scene scene, string command)
    {
        // Only the first space splits, so the argument keeps its inner spaces: "type hello world"
        // gives "type" and "hello world". After Trim a blank line gives an empty first word, which
        // the "" case answers with nothing.
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "key":
                // The key name is matched ignoring case, so "key space" and "key Space" both give
                // KeyCode.Space. One frame runs so that the press is seen.
                Host.Press(new[] { Enum.Parse<KeyCode>(argument, true) }, string.Empty);
                Host.Frame(FrameTime);
                return string.Empty;
            case "type":
                // No key codes, only the text, then one frame.
                Host.Press(new KeyCode[0], argument);
                Host.Frame(FrameTime);
                return string.Empty;
            case "axis":
                // The value is parsed with the invariant culture, so "0.5" reads the same on any
                // machine. No frame runs here; the value is in place for the frames later commands
                // run.
                string[] axis = argument.Split(' ');
                Host.Axis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                return string.Empty;
            case "wait":
                // Seconds over FrameTime, rounded: "wait 1" runs 60 frames and "wait 0.01" (0.6
                // frames) rounds to 1. A zero or negative time runs none. The loop stops early
                // once the game quits.
                int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime);
                for (int i = 0; i < frames && !Host.QuitCalled; i++)
                {
                    Host.Frame(FrameTime);
                }
                return string.Empty;
            case "click":
                // As a button's wiring in a scene would: the screen that is on gets OnClick_NAME.
                TM_UI_Base screen = scene.Screens.First(s => s.gameObject.activeSelf);
                // The method is looked up by exact, case-sensitive name, public and instance, and
                // called with no arguments.
                screen.GetType().GetMethod("OnClick_" + argument).Invoke(screen, null);
                Host.Frame(FrameTime);
                return string.Empty;
            case "show":
                // Show answers one line without a break, so the newline is added here; Board ends
                // each of its own lines.
                return Show(scene) + "\n";
            case "board":
                return Board(scene);
            case "":
                return string.Empty;
        }
        return "unknown command: " + command + "\n";
    }

    static string Show(Scene scene)
    {
        GameManager game = scene.Game;
        PlayerController player = scene.Player;
        UI_Main hud = scene.Main;
        // Counts the ship's direct children whose GameObject name starts with the shape's name.
        // The piece prefabs are named after the shapes, so each held piece counts once under its
        // shape.
        string Count(EShipForm shape) => Enumerable.Range(0, player.transform.childCount)
            .Count(i => player.transform.GetChild(i).gameObject.name.StartsWith(shape.ToString())).ToString();
        // A disabled text prints "-". An enabled one is quoted, and its line breaks become " / "
        // so that the whole report stays on one line.
        string Hud(TMP_Text t) => t.enabled ? "\"" + (t.text ?? string.Empty).Replace("\n", " / ") + "\"" : "-";
        // Collectables carry a TM_Projectile too, so projectiles with a CollectableComponent are
        // left out of the last count.
        return string.Join(" ",
            "screen=" + string.Join(",", scene.Screens.Where(s => s.gameObject.activeSelf).Select(s => s.gameObject.name)),
            "time=" + game.TimeRemaining().ToString("0.00", CultureInfo.InvariantCulture),
            "score=" + game.Score(),
            "danger=" + game.GetGameDangerQuotient(),
            "form=" + player.currentForm,
            "shapes=" + Count(EShipForm.square) + "/" + Count(EShipForm.triangle) + "/" + Count(EShipForm.circle),
            "pos=" + player.vGamePosition,
            "timer=" + Hud(hud.textTimer), "hudScore=" + Hud(hud.textScore), "tip=" + Hud(hud.textShape),
            "wisdom=" + Hud(hud.textWisdom), "adjust=" + Hud(hud.textTimerAdjust),
            "enemies=" + UnityEngine.Object.FindObjectsOfType<EnemyAI>().Length,
            "sites=" + UnityEngine.Object.FindObjectsOfType<TreasureLocationComponent>().Length + NearestSite(player),
            "hexes=" + UnityEngine.Object.FindObjectsOfType<BreakableTreasureHex>().Length,
            "collectables=" + UnityEngine.Object.FindObjectsOfType<CollectableComponent>().Length,
            "projectiles=" + UnityEngine.Object.FindObjectsOfType<TM_Projectile>().Count(p => p.GetComponent<CollectableComponent>() == null));
    }

    /// <summary>Where the nearest treasure site lies from the ship, so that a player can steer to it.</summary>
    static string NearestSite(PlayerController player)
    {
        // Offsets from the ship sorted by squared length, so the first is the nearest without
        // taking square roots.
        Vector3[] offsets = UnityEngine.Object.FindObjectsOfType<TreasureLocationComponent>()
            .Select(t => t.transform.position - player.vGamePosition).OrderBy(v => v.sqrMagnitude).ToArray();
        // The cast drops z and prints only x and y. With no sites nothing is appended, and the
        // field is absent from the report.
        return offsets.Length > 0 ? " nearestSite=" + (Vector2)offsets[0] : string.Empty;
    }

    /// <summary>The rows on screen, rank, name and score; the highlighted one glows red and is marked with *.</summary>
    static string Board(Scene scene)
    {
        // The header shows the board's state, plus "(loading)" while the loading text's object is
        // active.
        StringBuilder rows = new StringBuilder("board " + scene.Leaderboards.state + (scene.Leaderboards.text_Loading.gameObject.activeSelf ? " (loading)" : string.Empty) + "\n");
        Transform canvas = scene.Leaderboards.myCanvas.transform;
        for (int i = 0; i < canvas.childCount; i++)
        {
            Transform row = canvas.GetChild(i);
            // Looks up each column by child name, so a row must hold children named Text_Rank,
            // Text_Name and Text_Score.
            TMP_Text Text(string name) => row.FindChild(name).GetComponent<TMP_Text>();
            // Rows with an empty name are skipped.
            if (!string.IsNullOrEmpty(Text("Text_Name").text))
            {
                // The highlighted row is recognised by a green channel of exactly 0, which pure
                // red has.
                rows.Append(Text("Text_Rank").text + " " + Text("Text_Name").text + " " + Text("Text_Score").text +
                    (Text("Text_Name").color.g == 0f ? " *" : string.Empty) + "\n");
            }
        }
        return rows.ToString();
    }
}
