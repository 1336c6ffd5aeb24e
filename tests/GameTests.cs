/*
 * Tests drive the game's scenes through the engine's static scene list and frame loop: each test
 * loads Home, puts its own level lines in GlobalVariables, taps Play, then steps frames with Tap
 * and Wait. Bubbles are found by their cell names "row,col". Private fields of GamplayController
 * are read by reflection, and console output is captured to check printed sound, analytics and
 * store lines. Screen size, platform, PlayerPrefs and GlobalVariables are static and carry over
 * from test to test, so Home resets the screen and platform, and each test sets the level state it
 * needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's jobs through the example player's scenes and the engine stand-in. Engine state is
// static, so all tests sit in this one class and run one at a time.
public class GameTests
{
    /// <summary>
    /// A static constructor runs once for the class, before the first test, so what Register sets
    /// up is shared by every test.
    /// </summary>
    static GameTests()
    {
        Player.Register();
    }

    // Home on a screen of that width, after its first frame.
    private static void Home(int width = 320)
    {
        // Earlier tests may leave a 640-pixel width or Android behind, so both are set back here.
        Screen.width = width;
        Screen.height = 568;
        Application.platform = RuntimePlatform.LinuxPlayer;
        // Load destroys every object of the previous scene first, so a former test's scripts get
        // no more calls.
        Engine.Load("Home");
        // This first frame runs Home's Start, which reads the level file and the saved "level" and
        // overwrites both GlobalVariables values.
        Engine.Frame();
    }

    // Presses Play with these level lines, at that level, and runs until the bubbles have started.
    private static GamplayController Play(string[] lines, int level = 1, int width = 320)
    {
        Home(width);
        // These are set after Home's Start has run; set before it, they would be overwritten.
        GlobalVariables.arrayLevel = new List<string>(lines);
        GlobalVariables.currentLevel = level;
        // The tap lands inside the Play button. At width 320 the button spans GUI y 284 to 337.3,
        // and a tap 260 pixels from the bottom is GUI y 568 - 260 = 308. MainGame loads at the end
        // of this frame.
        Engine.Tap(width / 2, 260);
        Engine.Wait(2 / 60f);
        // When the level is past the last one, a different scene loads and has no "game" object,
        // so this returns null.
        return GameObject.Find("game")?.GetComponent<GamplayController>();
    }

    // One level: these rows, then '-' lines up to 11.
    private static string[] Level(params string[] rows)
    {
        List<string> lines = new List<string>(rows);
        while (lines.Count < 11)
            lines.Add("--------");
        return lines.ToArray();
    }

    // Fires at row 0's height at screen x and waits until the shot has parked.
    private static void Shoot(float x)
    {
        // A point 513 pixels up maps to world y (513 / 568 * 2 - 1) * 5.68, about 4.58, the height
        // of row 0.
        Engine.Tap(x, 513);
        Engine.Wait(0.5f);
    }

    private static bool Live(string cell)
    {
        // Find returns the newest object with that name, so a bubble newly placed in a cell is
        // found before an older one.
        GameObject bubble = GameObject.Find(cell);
        return bubble != null && bubble.GetComponent<BubbleController>().isLive;
    }

    private static T Get<T>(GamplayController game, string field)
    {
        // GetField returns null for a renamed field, so this then throws a NullReferenceException
        // rather than failing an assert.
        return (T)typeof(GamplayController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
    }

    private static int Shown(string name)
    {
        // Instantiate names copies with "(Clone)", and hidden ones keep their objects with the
        // renderer off, so only enabled renderers count.
        return Engine.scene.FindAll(go => go.name == name && go.renderer.enabled).Count;
    }

    private static string Printed(Action action)
    {
        // The writer is restored in finally, so a throwing action doesn't leave later tests
        // printing into this buffer.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void HomeLoadsTheLevelFileAndSavedLevelAndPlayLaysItOut()
    {
        // Saved before Home, so Home's Start reads 2 instead of the first-run default of 1.
        PlayerPrefs.SetInt("level", 2);
        Home();
        // That is 4 levels of 11 lines. TrimEnd drops the final newline, so Split yields no empty
        // last entry.
        Assert.Equal(44, GlobalVariables.arrayLevel.Count);
        Assert.Equal(2, GlobalVariables.currentLevel);
        Engine.Tap(160, 260);
        // The tap's frame only loads MainGame; this frame runs its Start, which lays out the
        // field.
        Engine.Frame();
        Assert.Equal("MainGame", Engine.sceneName);
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "levels.txt"));
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                char c = j < lines[11 + i].Length ? lines[11 + i][j] : '-';
                Assert.Equal(c == '-' ? null : (c - '0' + 1).ToString(), GameObject.Find(i + "," + j)?.tag);
            }
        }
    }

    [Fact]
    public void ShotFliesTowardTheTapBouncesOffTheWallAndParksInRowZero()
    {
        GamplayController game = Play(Level("-------0"));
        // Pixel x 15 is world x (15 / 320 * 2 - 1) * 3.2 = -2.9, and y 284 is world 0, so the shot
        // heads left and up toward the wall.
        Engine.Tap(15, 284);
        Engine.Frame();
        Vector3 shot = Get<GameObject>(game, "bubleFire").transform.position;
        Assert.True(shot.x < 0 && shot.y > -4.3f);
        Engine.Wait(0.5f);
        Assert.True(game.reBoundAudio.isPlaying);
        Vector3 parked = GameObject.Find("0,4").transform.position;
        // Column j sits at -2.63 + j * 0.76, so column 4 is at 0.41.
        Assert.Equal(-2.63f + 4 * 0.76f, parked.x, 3);
        Assert.Equal(game.container.transform.position.y, parked.y, 3);
    }

    [Fact]
    public void ThreeOfAColourPopAndWhatHungOnlyFromThemDrops()
    {
        // Mirrored halves: colour 0 in row 0 on the left holds a 1, colour 1 on the right holds a 0.
        GamplayController game = Play(Level("00---11-", "1----0-"));
        // The shot is one of the two colours, and the test aims at whichever group it completes.
        // Tag "1" is colour 0.
        bool left = Get<GameObject>(game, "bubleFire").tag == "1";
        // Pixel 104.5 maps to world -1.11 (column 2) and 180.5 maps to 0.41 (column 4), the free
        // cell beside each pair.
        Shoot(left ? 104.5f : 180.5f);
        string[] gone = left ? new[] { "0,0", "0,1", "0,2", "1,0" } : new[] { "0,4", "0,5", "0,6", "1,5" };
        string[] stay = left ? new[] { "0,5", "0,6", "1,5" } : new[] { "0,0", "0,1", "1,0" };
        int[,] field = Get<int[,]>(game, "fieldArray");
        foreach (string cell in gone)
        {
            Assert.False(Live(cell), cell);
            Assert.Equal(0, field[cell[0] - '0', cell[2] - '0']);
        }
        foreach (string cell in stay)
            Assert.True(Live(cell), cell);
        Assert.True(game.dropBubleAudio.isPlaying);
    }

    [Fact]
    public void TheNextBubbleTakesOnlyAColourStillOnTheField()
    {
        GamplayController game = Play(Level("00---11-"));
        bool left = Get<GameObject>(game, "bubleFire").tag == "1";
        Shoot(left ? 104.5f : 180.5f);
        // Once one group has popped, the only colour left is the other one, so the next bubble
        // must be it.
        Assert.Equal(left ? "2" : "1", Get<GameObject>(game, "bubbleNext").tag);
    }

    [Fact]
    public void SwapExchangesShotAndNextButNotWhileAShotFlies()
    {
        GamplayController game = Play(Level("0-------"));
        GameObject shot = Get<GameObject>(game, "bubleFire"), next = Get<GameObject>(game, "bubbleNext");
        Vector3 shotAt = shot.transform.position;
        Engine.Tap(216, 37);
        Assert.Same(next, Get<GameObject>(game, "bubleFire"));
        Assert.Same(shot, Get<GameObject>(game, "bubbleNext"));
        Assert.Equal(shotAt.y, next.transform.position.y, 3);
        // This fires, and the swap tap during the flight must leave shot and next where they are.
        Engine.Tap(160, 400);
        Engine.Tap(216, 37);
        Assert.Same(next, Get<GameObject>(game, "bubleFire"));
        // On a wide screen the button reaches above 100 pixels; a press there swaps and doesn't fire.
        game = Play(Level("0-------"), 1, 640);
        shot = Get<GameObject>(game, "bubleFire");
        Engine.Tap(430, 104);
        Assert.Same(shot, Get<GameObject>(game, "bubbleNext"));
        Assert.False(Get<bool>(game, "isFire"));
    }

    [Fact]
    public void MutePausesTheMusicAndSilencesShotsAndUnmuteResumesTheSameTrack()
    {
        GamplayController game = Play(Level("0-------"));
        AudioSource music = game.backgroundAudio1.isPlaying ? game.backgroundAudio1 : game.backgroundAudio2;
        AudioSource other = music == game.backgroundAudio1 ? game.backgroundAudio2 : game.backgroundAudio1;
        Engine.Tap(65, 25);
        Assert.False(music.isPlaying);
        // Stopped by hand, so a playing state after the next shot could come only from that shot.
        game.fireAudio.Stop();
        Engine.Tap(160, 400);
        Assert.False(game.fireAudio.isPlaying);
        Engine.Tap(65, 25);
        Assert.True(music.isPlaying);
        Assert.False(other.isPlaying);
    }

    [Fact]
    public void IdleShowsTheHurryWarningAfterFiveTicksAndTheTenthFires()
    {
        GamplayController game = Play(Level("0-------"));
        Engine.Wait(5.5f);
        Assert.False(game.hurry.renderer.enabled);
        Engine.Wait(1);
        Assert.True(game.hurry.renderer.enabled);
        Assert.True(game.hurryAudio.isPlaying);
        // By 10.5 idle seconds the tenth tick has fired the shot, which parks at 0,3.
        Engine.Wait(4);
        Assert.False(game.hurry.renderer.enabled);
        Assert.True(Live("0,3"));
    }

    [Fact]
    public void TheSixthShotStartsTheBlinkAndTheEighthDropsTheCeiling()
    {
        GamplayController game = Play(Level("0-------"));
        for (int shot = 1; shot <= 5; shot++)
            Shoot(160);
        Assert.Equal(0, Shown("bubble_blink(Clone)"));
        Shoot(160);
        Assert.True(Shown("bubble_blink(Clone)") > 0);
        Shoot(160);
        float ceiling = game.compressser.transform.position.y, bubble = GameObject.Find("0,0").transform.position.y;
        Shoot(160);
        // The drop is 0.38, half the 0.76 column step, and it moves the ceiling and the bubbles
        // alike.
        Assert.Equal(ceiling - 0.38f, game.compressser.transform.position.y, 3);
        Assert.Equal(bubble - 0.38f, GameObject.Find("0,0").transform.position.y, 3);
    }

    [Fact]
    public void AClearedFieldWinsSavesTheNextLevelAndLaysItOut()
    {
        List<string> lines = new List<string>(Level("00------"));
        lines.AddRange(Level("-----000"));
        GamplayController game = Play(lines.ToArray());
        // Column 2 joins the pair to make three of colour 0, which empties level 1.
        Shoot(104.5f);
        Assert.True(game.winner.renderer.enabled);
        Assert.Equal(2, GlobalVariables.currentLevel);
        Assert.Equal(2, PlayerPrefs.GetInt("level", 0));
        Engine.Wait(3.5f);
        Assert.False(game.winner.renderer.enabled);
        // After the win screen, level 2's cells 0,5 to 0,7 are laid out and level 1's cell 0,0 is
        // gone.
        Assert.True(Live("0,5") && Live("0,6") && Live("0,7"));
        Assert.False(Live("0,0"));
    }

    [Fact]
    public void AFieldPastTheRopeLosesFreezesAndRestartsTheLevel()
    {
        GamplayController game = Play(Level("0-------", "-------", "0-------", "-------", "0-------", "-------", "0-------", "-------", "0-------", "0------"));
        // Row 9 lies 9 * R * sqrt(3) below the container: at 2.5 it is still above the rope.
        game.container.transform.position = new Vector3(0, 2.5f, 0);
        Engine.Frame();
        Assert.False(game.loser.renderer.enabled);
        // The field pressed down until its lowest row is past the rope.
        game.container.transform.position = new Vector3(0, 1.8f, 0);
        Engine.Frame();
        Assert.True(game.loser.renderer.enabled);
        Assert.True(game.loseAudio.isPlaying);
        Assert.Equal(6, Shown("frozen(Clone)"));
        Engine.Wait(3.5f);
        Assert.False(game.loser.renderer.enabled);
        Assert.Equal(1, GlobalVariables.currentLevel);
        Assert.True(Live("9,0"));
        // On restart the container is back at 4.59, near row 0's tap height, with the level
        // unchanged.
        Assert.Equal(4.59f, game.container.transform.position.y, 2);
    }

    // A column down to row 9, then four shots straight up in colours of their own: rows 10 to 12
    // still lie above the rope, and the shot that meets row 12 from below parks beside it.
    [Fact]
    public void ShotsDownToTheLastRowStayInTheFieldAndAboveTheRopeDoNotLose()
    {
        GamplayController game = Play(Level("---0----", "---1---", "---0----", "---1---", "---0----", "---1---", "---0----", "---1---", "---0----", "---1---"));
        for (int shot = 3; shot <= 6; shot++)
        {
            // Colours 3 to 6 appear nowhere on the field, so no shot finds a match and pops.
            Get<GameObject>(game, "bubleFire").tag = shot.ToString();
            Engine.Tap(160, 400);
            Engine.Wait(0.5f);
        }
        Assert.True(Live("10,3") && Live("11,3") && Live("12,3") && Live("12,4"));
        Assert.False(game.loser.renderer.enabled);
    }

    [Fact]
    public void PastTheLastLevelComesTheEndScreenWithReplayAndTheStoreOnAndroid()
    {
        // With only one level of lines, level 2 is past the end, so Play finds no game.
        Assert.Null(Play(Level("0-------"), 2));
        Assert.Equal("EndGame", Engine.sceneName);
        Assert.DoesNotContain("open:", Printed(() => Engine.Tap(160, 180)));
        Application.platform = RuntimePlatform.Android;
        // The scene is reloaded and given a frame after the platform changes.
        Engine.Load("EndGame");
        Engine.Frame();
        Assert.Contains("open: https://play.google.com/store/apps/details?id=com.evvitix.bubbleplus", Printed(() => Engine.Tap(160, 180)));
        // Replay sits where Home's Play button does. It sets the level back to 1 and saves it.
        Engine.Tap(160, 260);
        Assert.Equal("Home", Engine.sceneName);
        Assert.Equal(1, GlobalVariables.currentLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("level", 0));
    }

    [Fact]
    public void AnotherScreenSizeScalesTheBubblesAndTheirSpacing()
    {
        Play(Level("00------"), 1, 640);
        Assert.Equal(2, GameObject.Find("0,0").transform.localScale.x, 3);
        // At width 640 both the scale and the spacing double: 2 * 0.76 = 1.52.
        Assert.Equal(1.52f, GameObject.Find("0,1").transform.position.x - GameObject.Find("0,0").transform.position.x, 3);
    }

    [Fact]
    public void MainGameLogsItsScreenToAnalytics()
    {
        Assert.Contains("analytics: screen MainGame", Printed(() => Play(Level("0-------"))));
    }

    // Chains of one colour: a pair stays; even rows reach column-1 in the next row, odd rows
    // column+1; a bubble kept by a path to row 0 stays while a group elsewhere pops; and a shot
    // along the left wall that meets a full column 0 parks in the field and pops with it.
    [Theory]
    [InlineData(new[] { "---0----" }, 180.5f, "0,3 0,4", "")]
    [InlineData(new[] { "---0----", "--0----" }, 180.5f, "", "0,3 0,4 1,2")]
    [InlineData(new[] { "----00--" }, 165f, "", "0,4 0,5 1,3")]
    [InlineData(new[] { "00-----0", "------0", "------0-" }, 104.5f, "0,7 1,6 2,6", "0,0 0,1 0,2")]
    [InlineData(new[] { "0-------", "0------" }, 6f, "", "0,0 1,0")]
    public void ChainsAndConnections(string[] rows, float tapX, string live, string gone)
    {
        Play(Level(rows));
        Shoot(tapX);
        // RemoveEmptyEntries turns "" into no cells, so a case may check only one list.
        foreach (string cell in live.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            Assert.True(Live(cell), cell);
        foreach (string cell in gone.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            Assert.False(Live(cell), cell);
    }
}
