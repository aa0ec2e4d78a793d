/*
 * Plays the game through a loaded scene by stepping a fixed 1/60 s frame clock with Host.Step and
 * pressing keys with scene.Press, then checks the UI text, recorded sounds and labels, leaderboard
 * entries and tile state. Start resets the static Play Games and integration state before each
 * load, so every test begins from the same menu; that shared static state is why tests run one at
 * a time. TapInTime lands a tile by waiting for the snap window, and Lose ends a round by tapping
 * before the new tile has moved, so tests can reach any screen in a few calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One short test a job, through the example's scene, with keys pressed as the example does.</summary>
public class JobTests
{
    /// <summary>
    /// Start seeds the rival's score under this id, and the miss test reads the local player's
    /// reported score back from it.
    /// </summary>
    private const string Board = "YOUR_LEADERBOARD_ID";

    /// <summary>
    /// Clears every static value the scene reads before loading it: the offline flag, all boards,
    /// the connection flag and the best scores and name. With rivalScore above zero, one entry
    /// named Rival is seeded; with zero, the board is left empty.
    /// </summary>
    internal static GameScene Start(bool offline = false, long rivalScore = 0)
    {
        PlayGamesPlatform.Offline = offline;
        PlayGamesPlatform.Boards.Clear();
        if (rivalScore > 0)
        {
            PlayGamesPlatform.Names["rival"] = "Rival";
            PlayGamesPlatform.Boards[Board] = new Dictionary<string, long> { ["rival"] = rivalScore };
        }
        // These are static fields, so without this reset the previous test's round would still be
        // in them.
        GooglePlayIntegration.connected = false;
        GooglePlayIntegration.bestScore = GooglePlayIntegration.globalBestScore = 0;
        GooglePlayIntegration.bestName = null;
        var scene = GameScene.Load();
        // Set after Load so it overrides whatever the scene's setup gave it; a test that wants
        // modifiers, as the glow check does, sets it again itself.
        scene.Manager.modFrequency = 0;
        // The offline start gets 1.2 s instead of 0.2 s before the menu is returned, so its texts
        // are set before any test reads them.
        Run(offline ? 1.2f : 0.2f);
        return scene;
    }

    /// <summary>
    /// Steps whole 1/60 s frames until their sum reaches seconds, so Run(1) is about 60 frames; the
    /// float sum can make it one frame more or less.
    /// </summary>
    internal static void Run(float seconds)
    {
        for (var t = 0f; t < seconds; t += 1 / 60f)
            Host.Step(1 / 60f);
    }

    /// <summary>Waits until the moving tile is well inside the snap window beside the last tile, then taps.</summary>
    internal static void TapInTime(GameScene scene)
    {
        // Gives up after 600 frames (ten seconds of game time) and taps anyway, so a tile that
        // never reaches the window ends the round instead of hanging the test.
        for (var i = 0; i < 600 && !InWindow(scene); i++)
            Host.Step(1 / 60f);
        // One frame is stepped after the press, so the tap has been through an update before the
        // caller asserts on it.
        scene.Press(' ');
        Host.Step(1 / 60f);
    }

    /// <summary>
    /// True when a tile is moving and its Manhattan distance to one of the cells at +x, +y or -y of
    /// the last tile is under half the snap leniency. With a leniency of 0.4 the limit is 0.2, so
    /// last + (1, 0.15) passes and last + (1, 0.25) does not.
    /// </summary>
    private static bool InWindow(GameScene scene)
    {
        var tile = scene.MovingTile();
        var last = scene.Manager.LatestTile.isometricTransform;
        return tile != null && new[] { new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) }.Any(side =>
        {
            var gap = tile.isometricTransform - (last + side);
            return Math.Abs(gap.x) + Math.Abs(gap.y) < scene.Manager.snapLeniency / 2;
        });
    }

    /// <summary>Taps at once on a tile that has just spawned, far from its place, and waits for the end screen.</summary>
    private static void Lose(GameScene scene)
    {
        // One frame lets the next tile spawn, so the tap lands it far from any free cell and ends
        // the round. The 1.2 s that follow cover the one-second wait before the end screen that
        // the miss test measures.
        Host.Step(1 / 60f);
        scene.Press(' ');
        Run(1.2f);
    }

    /// <summary>
    /// Covers online with a rival, online with an empty board, and offline. Online, the menu shows
    /// the top score and its name, or 0 and a null name when the board is empty. Offline, it shows
    /// the fixed Offline Mode text and an empty name, and hides the leaderboard button.
    /// </summary>
    [Theory]
    [InlineData(false, 42L)]
    [InlineData(false, 0L)]
    [InlineData(true, 42L)]
    public void StartUpShowsTheMenuWithTheGlobalBestOrOfflineMode(bool offline, long rivalScore)
    {
        var scene = Start(offline, rivalScore);
        var googlePlay = scene.GooglePlay;

        Assert.True(scene.Ui.menuPanel.activeSelf);
        Assert.False(googlePlay.loadingText.enabled);
        Assert.NotEqual("Failed to load scores.", googlePlay.loadingText.text);
        Assert.True(BannerView.Showing);
        Assert.Equal(!offline, scene.LeaderboardButton.activeSelf);
        Assert.Equal(offline ? "Offline Mode " : rivalScore.ToString(), googlePlay.startScreenGlobal.text);
        Assert.Equal(offline ? "" : rivalScore > 0 ? "Rival" : null, googlePlay.startScreenBestName.text);
    }

    [Fact]
    public void ATapInTimeAttachesTheTileAndScoresOneOrTwoForADoubleScoreTile()
    {
        var scene = Start();
        scene.Spawner.decorationFrequency = 1;
        scene.Press('p');
        var startTile = scene.Manager.LatestTile;
        var startColor = startTile.GetComponent<SpriteRenderer>().color;
        TapInTime(scene);

        var tile = scene.Manager.LatestTile;
        Assert.NotSame(startTile, tile);
        // One landed tile gives score 1 and a piano sound, and the collection then holds the start
        // tile and the landed tile.
        Assert.Equal(1, scene.Manager.Score);
        Assert.Equal("1", scene.Ui.scoreText.text);
        Assert.Contains("piano 1", Host.Sounds);
        Assert.Equal(2, MoveTile.TileCollection.Count);
        // The glow moves to the new tile.
        var color = tile.GetComponent<SpriteRenderer>().color;
        // With modifiers switched on, the new tile's colour changes within 0.2 s, while the start
        // tile shows the colour it had before the tap.
        scene.Manager.modFrequency = 1;
        Run(0.2f);
        Assert.NotEqual(color, tile.GetComponent<SpriteRenderer>().color);
        Assert.Equal(startColor, startTile.GetComponent<SpriteRenderer>().color);

        // The next moving tile carries a single child named x2, and landing it takes the score
        // from 1 to 3, so it counts twice.
        var hat = scene.MovingTile().transform;
        Assert.Equal(1, hat.childCount);
        Assert.Equal("x2", hat.GetChild(0).gameObject.name);
        TapInTime(scene);
        Assert.Equal(3, scene.Manager.Score);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AMissEndsTheRoundOnceAndTheEndScreenShowsASecondLater(bool overshoot)
    {
        var scene = Start(rivalScore: 42);
        scene.Press('p');
        var startTile = scene.Manager.LatestTile.transform;
        TapInTime(scene);
        Host.Step(1 / 60f);
        // Either a late tap, or a tap in the very frame in which the overshoot is seen.
        while (overshoot && !scene.MovingTile().CheckOvershot(scene.Manager.LatestTile.isometricTransform, scene.Manager.snapLeniency))
            Host.Step(1 / 60f);
        // Sounds are cleared just before the losing tap, so the single death sound in the list
        // afterwards shows the loss was handled once.
        Host.Sounds.Clear();
        scene.Press(' ');
        Host.Step(1 / 60f);

        // The state is Lost in the next frame, but the end panel and the banner stay hidden at 0.9
        // s and appear by 1.1 s.
        Assert.Equal(GameState.Lost, scene.Manager.CurrentGameState);
        Run(0.9f);
        Assert.False(scene.Ui.endPanel.activeSelf);
        Assert.False(BannerView.Showing);
        Run(0.2f);
        Assert.True(scene.Ui.endPanel.activeSelf);
        Assert.True(BannerView.Showing);
        Assert.Equal(new[] { "death" }, Host.Sounds);
        // The score is 1 from the one landed tile. The personal best becomes 1, the global best
        // stays at the rival's 42, and 1 is reported under the local player's id.
        Assert.Equal("1", scene.Ui.endScoreText.text);
        Assert.Equal("1", scene.Ui.bestScoreText.text);
        Assert.Equal("42", scene.GooglePlay.endScreenBlobal.text);
        Assert.Equal(1, PlayGamesPlatform.Boards[Board][PlayGamesPlatform.LocalPlayerId]);
        // The missed tile has faded away; the stack falls.
        Assert.Single(GameObject.FindGameObjectsWithTag("MoveTile"));
        Assert.Empty(MoveTile.TileCollection);
        Run(1);
        Assert.Equal(IsometricTile.IsoToWorldCoordinate(new Vector2(-2, 0), 0).y - 25, startTile.position.y, 3);
    }

    /// <summary>
    /// After a lost round, r must bring back score 0, a hidden end panel and a single start tile at
    /// (-2, 0), and a tap must then score 1. This shows that no tile or point of the old round
    /// carries over.
    /// </summary>
    [Fact]
    public void TryAgainStartsAFreshRound()
    {
        var scene = Start();
        scene.Press('p');
        TapInTime(scene);
        Lose(scene);
        scene.Press('r');
        Host.Step(1 / 60f);

        Assert.Equal(GameState.Playing, scene.Manager.CurrentGameState);
        Assert.Equal("0", scene.Ui.scoreText.text);
        Assert.False(scene.Ui.endPanel.activeSelf);
        Assert.Equal(new Vector2(-2, 0), scene.Manager.LatestTile.isometricTransform);
        Assert.Single(MoveTile.TileCollection);
        Assert.Single(GameObject.FindGameObjectsWithTag("MoveTile"));
        TapInTime(scene);
        Assert.Equal(1, scene.Manager.Score);
    }

    [Fact]
    public void EscGoesFromTheEndScreenToTheMenuAndQuitsFromTheMenu()
    {
        var scene = Start();
        scene.Press('p');
        // Esc and Play before the stack has fallen and the end screen shown: neither reaches the new round.
        Host.Step(1 / 60f);
        scene.Press(' ');
        Host.Step(1 / 60f);
        scene.Press('\x1b');
        Host.Step(1 / 60f);
        scene.Press('p');
        Run(0.3f);
        // After the 0.3 s, there is one tile at (-2, 0), and a tap scores 1.
        Assert.Single(MoveTile.TileCollection);
        Assert.Equal(new Vector2(-2, 0), scene.Manager.LatestTile.isometricTransform);
        TapInTime(scene);
        Assert.Equal(1, scene.Manager.Score);
        // A second later, the lost round's end screen has still not appeared over this round.
        Run(1);
        Assert.False(scene.Ui.endPanel.activeSelf);

        // From the end screen, the first Esc returns to the menu without quitting, and a second
        // Esc on the menu sets Host.HasQuit.
        Lose(scene);
        scene.Press('\x1b');
        Host.Step(1 / 60f);
        Assert.True(scene.Ui.menuPanel.activeSelf);
        Assert.False(Host.HasQuit);
        scene.Press('\x1b');
        Host.Step(1 / 60f);
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void LeaderboardAndAchievementsButtonsOpenTheirScreens()
    {
        var scene = Start(rivalScore: 42);
        // The leaderboard and achievements screens are expected to print to the console. The
        // original writer is restored in finally, so a failing press cannot leave later tests
        // writing into the StringWriter.
        var console = Console.Out;
        var shown = new StringWriter();
        Console.SetOut(shown);
        try
        {
            scene.Press('l');
            scene.Press('a');
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Rival 42", shown.ToString());
        Assert.Contains("achievements", shown.ToString());
    }

    /// <summary>
    /// Starts offline with a rival on the board and presses n, then c. After 0.2 s it expects what
    /// an online start shows: the rival's 42 and name, and the leaderboard button.
    /// </summary>
    [Fact]
    public void ReconnectSignsInAndLoadsTheLeaderboard()
    {
        var scene = Start(offline: true, rivalScore: 42);
        scene.Press('n');
        scene.Press('c');
        Run(0.2f);
        Assert.Equal("42", scene.GooglePlay.startScreenGlobal.text);
        Assert.Equal("Rival", scene.GooglePlay.startScreenBestName.text);
        Assert.True(scene.LeaderboardButton.activeSelf);
    }

    /// <summary>
    /// Two presses of m must set MasterVolume to -80 and then back to 0, read from the mixer's
    /// stored values.
    /// </summary>
    [Fact]
    public void MuteSetsTheMasterVolumeToMinus80AndBack()
    {
        var scene = Start();
        scene.Press('m');
        scene.Audio.mixer.GetFloat("MasterVolume", out var muted);
        scene.Press('m');
        scene.Audio.mixer.GetFloat("MasterVolume", out var unmuted);
        Assert.Equal((-80f, 0f), (muted, unmuted));
    }

    /// <summary>
    /// On play, the camera jumps to the world position of cell (-2, 0) at depth -10. Two seconds
    /// after one tap, it sits 0.5 right of and above the latest tile, with an orthographic size of
    /// 3.208.
    /// </summary>
    [Fact]
    public void TheCameraSnapsToTheStartTileThenFollowsAndZoomsOut()
    {
        var scene = Start();
        var camera = Camera.main;
        scene.Press('p');
        Assert.Equal(IsometricTile.IsoToWorldCoordinate(new Vector2(-2, 0), -10), camera.transform.position);
        TapInTime(scene);
        Run(2);
        var tile = scene.Manager.LatestTile.transform.position;
        Assert.Equal(tile.x + 0.5f, camera.transform.position.x, 2);
        Assert.Equal(tile.y + 0.5f, camera.transform.position.y, 2);
        Assert.Equal(-10, camera.transform.position.z);
        Assert.Equal(3.208f, camera.orthographicSize, 3);
    }

    [Fact]
    public void TheBackgroundDriftsRoundTheHuesInTwoBandsAndEachRoundPicksANewHue()
    {
        var scene = Start();
        // The texture's first pixel column is read: row 0 and row 1 are the two bands, and they
        // start at the same hue.
        var texture = Background.instance.GetComponent<MeshRenderer>().material.GetTexture("_MainTex");
        float Hue(int band)
        {
            Color.RGBToHSV(texture.GetPixel(0, band), out var hue, out _, out _);
            return hue;
        }
        var start = Hue(0);
        Assert.Equal(start, Hue(1), 3);
        Run(10);
        // Ten seconds must raise the hue by 0.1, wrapped at 1, so a start of 0.95 expects 0.05.
        Assert.Equal((start + 0.1f) % 1, Hue(0), 2);

        // Each of three rounds (p, then r twice) is checked one frame after it starts. The drift
        // within one frame is far below 0.02, so only a new hue counts as a jump, and one jump
        // among the three is enough.
        var jumps = 0;
        for (var round = 0; round < 3; round++)
        {
            var before = Hue(0);
            scene.Press(round == 0 ? 'p' : 'r');
            Host.Step(1 / 60f);
            if (Math.Abs(Hue(0) - before) > 0.02f) jumps++;
            Lose(scene);
        }
        Assert.NotEqual(0, jumps);
    }

    /// <summary>
    /// With fixed 1/60 s frames the label reads 16.7 ms (60 fps), and after some 120 frames Labels
    /// holds exactly that one string.
    /// </summary>
    [Fact]
    public void TheFpsLabelShowsTheFrameTime()
    {
        Start();
        Run(2);
        Assert.Equal(new[] { "16.7 ms (60 fps)" }, Host.Labels);
    }

    /// <summary>
    /// After p, d and f and five seconds of play, timeScale is 4, the round is still going and at
    /// least four tiles have landed; a second f brings timeScale back to 1.
    /// </summary>
    [Fact]
    public void MiddleButtonAutoplaysAndHeldRightButtonRunsTimeAtFourTimes()
    {
        var scene = Start();
        scene.Press('p');
        scene.Press('d');
        scene.Press('f');
        Run(5);
        Assert.Equal(4, Time.timeScale);
        Assert.Equal(GameState.Playing, scene.Manager.CurrentGameState);
        Assert.True(scene.Manager.Score >= 4);
        scene.Press('f');
        Host.Step(1 / 60f);
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>
    /// With only the Flower decoration kept and a frequency of 1, the first moving tile carries a
    /// flower as child 0, with petals as the flower's child 0. The flower's HSV value is 0.2 above
    /// the tile's and the petals' 0.2 below the flower's, so back at the tile's value. The flower
    /// draws one sorting order above the tile.
    /// </summary>
    [Fact]
    public void DecorationsTakeTheirTilesColourAndDrawAboveIt()
    {
        var scene = Start();
        scene.Spawner.decorationFrequency = 1;
        scene.Spawner.decorations = scene.Spawner.decorations.Where(d => d.name == "Flower").ToArray();
        scene.Press('p');
        Run(0.1f);
        var tile = scene.MovingTile().transform;
        var flower = tile.GetChild(0);
        Color.RGBToHSV(tile.GetComponent<SpriteRenderer>().color, out _, out _, out var tileValue);
        Color.RGBToHSV(flower.GetComponent<SpriteRenderer>().color, out _, out _, out var flowerValue);
        Color.RGBToHSV(flower.GetChild(0).GetComponent<SpriteRenderer>().color, out _, out _, out var petalsValue);
        Assert.Equal(tileValue + 0.2f, flowerValue, 3);
        Assert.Equal(flowerValue - 0.2f, petalsValue, 3);
        Assert.Equal(tile.GetComponent<SpriteRenderer>().sortingOrder + 1, flower.GetComponent<SpriteRenderer>().sortingOrder);
    }
}
