// Example player: plays the Unity engine's part for the game's scripts. It registers the prefabs
// (blank placeholders for the art) and the scenes Home, MainGame and EndGame, built in code as
// their scene files would hold them, then runs frames and taps from commands on standard input,
// and prints a plain text view of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the engine's part for the game's scripts, driven by standard input. Main reads the
/// platform and screen size from its arguments, then Register stores the prefabs and the three
/// scene builders with Engine, and Home is loaded. Each later input line becomes a tap, a wait or a
/// printout. A scene builder runs only inside Engine.Load, after the old scene has been emptied, so
/// everything it creates belongs to the new scene. Register must run before any load, because the
/// scene builders and Resources.Load read Engine.prefabs. Show prints Engine.scene and
/// Engine.labels as the last Frame left them.
/// </summary>
public static class Player
{
    public static void Main(string[] args)
    {
        // Invariant culture makes float.Parse and the 0.00 formats use '.' on any machine locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Arguments are read in pairs, and an unpaired trailing one is ignored. With "--screen
        // 640x1136" the width is 640 and the height 1136; a value with no 'x' throws at size[1].
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--platform")
                Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);
            if (args[i] == "--screen")
            {
                string[] size = args[i + 1].Split('x');
                Screen.width = int.Parse(size[0]);
                Screen.height = int.Parse(size[1]);
            }
        }
        Register();
        Engine.Load("Home");
        string line;
        // ReadLine gives null at end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The word count must match exactly. At the default 320x568, "tap 160 284" hits the
            // screen centre. A number that does not parse throws here and is not caught.
            if (words.Length == 3 && words[0] == "tap")
                Engine.Tap(float.Parse(words[1]), float.Parse(words[2]));
            else if (words.Length == 2 && words[0] == "wait")
                Engine.Wait(float.Parse(words[1]));
            else if (words.Length == 1 && words[0] == "show")
                Show();
            else
                Console.WriteLine("commands: tap X Y (screen pixels, origin bottom left) | wait SECONDS | show");
        }
    }

    public static void Register()
    {
        // Tags "1" to "8" are what Show prints in the cells. Instantiate copies components, so
        // every clone carries its own BubbleController.
        for (int i = 1; i <= 8; i++)
        {
            GameObject bubble = Sprite("bubble_" + i, 0, 0, 0.76f, 0.76f);
            bubble.tag = i.ToString();
            bubble.AddComponent<BubbleController>();
            Engine.Prefab(bubble);
        }
        foreach (string name in new[] { "bubble_blink", "frozen" })
            Engine.Prefab(Sprite(name, 0, 0, 0.76f, 0.76f));
        foreach (string name in new[] { "bg-morning", "bg-afternoon", "bg-evening", "bg-night" })
            Engine.Prefab(Sprite(name, 0, 0, 6.4f, 11.36f));
        // Clouds get no renderer, unlike the other prefabs.
        foreach (string name in new[] { "cloud1", "cloud2", "cloud1_1", "cloud2_1", "cloud1_2", "cloud2_2" })
            Engine.Prefab(new GameObject(name));
        Engine.scenes["Home"] = Home;
        Engine.scenes["MainGame"] = MainGame;
        Engine.scenes["EndGame"] = EndGame;
    }

    private static void Home()
    {
        Sprite("background", 0, 0, 6.4f, 11.36f).AddComponent<AdjustBackgroundSize>();
        // The style is set now, before Start, which runs only on the first frame.
        new GameObject("home").AddComponent<HomeController>().playButton = new GUIStyle();
    }

    private static void MainGame()
    {
        new GameObject("analytics").AddComponent<GoogleAnalytics>();
        GamplayController game = new GameObject("game").AddComponent<GamplayController>();
        game.container = Sprite("container", 0, 4.59f, 0, 0);
        game.compressser = Sprite("compressser", 0, 5.731687f, 0, 0);
        game.rope = Sprite("rope", 0, -3.48f, 0, 0);
        game.cannonContainer = Sprite("cannonContainer", 0, -4.3f, 0, 0);
        game.cannon = Sprite("cannon", 0, -4.3f, 0, 0);
        // The parent is set after the position. Because the setter keeps world position, the
        // cannon stays at (0, -4.3) with a local position of zero.
        game.cannon.transform.parent = game.cannonContainer.transform;
        game.bubleContainer = Sprite("bubleContainer", 0, -4.3f, 0, 0);
        Sprite("next-holder", -1.2f, -4.92f, 0, 0);
        game.hurry = Sprite("hurry", 0, 0, 0, 0);
        game.winner = Sprite("winner", 0, 0, 0, 0);
        game.loser = Sprite("loser", 0, 0, 0, 0);
        game.fireAudio = Sound("fireAudio");
        game.reBoundAudio = Sound("reBoundAudio");
        game.dropBubleAudio = Sound("dropBubleAudio");
        game.parkBubleAudio = Sound("parkBubleAudio");
        game.hurryAudio = Sound("hurryAudio");
        game.loseAudio = Sound("loseAudio");
        game.dropCompresserAudio = Sound("dropCompresserAudio");
        game.backgroundAudio1 = Sound("backgroundAudio1");
        game.backgroundAudio2 = Sound("backgroundAudio2");
        game.btnChangeBuble = new GUIStyle();
        game.btnSoundOn = new GUIStyle();
        game.btnSoundOff = new GUIStyle();
        // The list holds the registered prefab objects themselves, not clones.
        for (int i = 1; i <= 8; i++)
            game.listBuble.Add(Engine.prefabs["bubble_" + i]);
    }

    private static void EndGame()
    {
        EndScenceController end = new GameObject("end").AddComponent<EndScenceController>();
        end.replayButton = new GUIStyle();
        end.downloadButton = new GUIStyle();
    }

    // A GameObject at (x, y) with a blank renderer of w x h world units.
    private static GameObject Sprite(string name, float x, float y, float w, float h)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        // Size is taken before scale; Renderer.bounds multiplies it by localScale.
        go.AddComponent<Renderer>().size = new Vector3(w, h, 0);
        return go;
    }

    private static AudioSource Sound(string name)
    {
        return new GameObject(name).AddComponent<AudioSource>();
    }

    // The scene's name, the labels, the field row by row (a bubble's tag a column, odd rows set off
    // by half a bubble), the other live bubbles, and the warnings and overlays shown.
    public static void Show()
    {
        Console.WriteLine("== " + Engine.sceneName + " ==");
        foreach (string label in Engine.labels)
            Console.WriteLine("label: " + label);
        // Row numbers parsed from names must be below GlobalVariables.ROWS, and columns below 8,
        // the length of each row array.
        string[][] rows = new string[GlobalVariables.ROWS][];
        float[] ys = new float[GlobalVariables.ROWS];
        List<string> others = new List<string>();
        int blink = 0, frozen = 0;
        foreach (GameObject go in Engine.scene)
        {
            // Instantiate adds "(Clone)" to names. An overlay counts only while its renderer is
            // enabled.
            if (go.name == "bubble_blink(Clone)" && go.renderer.enabled)
                blink++;
            if (go.name == "frozen(Clone)" && go.renderer.enabled)
                frozen++;
            BubbleController bubble = go.GetComponent<BubbleController>();
            if (bubble == null || !bubble.isLive)
                continue;
            Vector3 p = go.transform.position;
            string[] cell = go.name.Split(',');
            int row, col;
            // A name such as "3,5" puts the bubble's tag in rows[3][5]; any other name goes to the
            // list with its position.
            if (cell.Length == 2 && int.TryParse(cell[0], out row) && int.TryParse(cell[1], out col))
            {
                if (rows[row] == null)
                    rows[row] = new[] { "-", "-", "-", "-", "-", "-", "-", "-" };
                rows[row][col] = go.tag;
                // If several bubbles share a row, the last one seen sets its y.
                ys[row] = p.y;
            }
            else
                others.Add(string.Format("bubble {0} at ({1:0.00}, {2:0.00})", go.tag, p.x, p.y));
        }
        for (int r = 0; r < rows.Length; r++)
        {
            if (rows[r] != null)
                Console.WriteLine("row {0,2} y {1,5:0.00}  {2}{3}", r, ys[r], r % 2 == 1 ? " " : "", string.Join(" ", rows[r]));
        }
        foreach (string other in others)
            Console.WriteLine(other);
        foreach (string name in new[] { "hurry", "winner", "loser" })
        {
            // Find gives the newest object of that name, and destroyed objects have already left
            // the scene.
            GameObject sign = GameObject.Find(name);
            if (sign != null && sign.renderer.enabled)
                Console.WriteLine("shown: " + name);
        }
        if (blink + frozen > 0)
            Console.WriteLine("overlays shown: blink {0}, frozen {1}", blink, frozen);
    }
}
