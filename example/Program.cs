/*
 * Drives the game from a terminal. A background thread queues every character it reads, and each
 * pass of the main loop hands that queue to GameScene.Press, advances the host by one fixed
 * 1/60-second step, then reports new sounds, any change in the text on screen and, during a round,
 * positions.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

// Unity's part: loads the scene, runs 60 frames a second until Application.Quit, turns keys into taps
// and clicks, and prints what the screen shows and the speakers play.
PlayGamesPlatform.Offline = args.Contains("--offline");
var scene = GameScene.Load();
Console.WriteLine("Keys: Space tap, Esc back, P play, R try again, L leaderboard, A achievements, C reconnect, " +
                  "M mute, N network on/off, D autoplay, F fast time on/off");

var keys = new ConcurrentQueue<char>();
new Thread(() =>
{
    // Redirected input returns -1 at its end, which stops the thread; a ReadKey character is never
    // negative, so interactive reading lasts until the process exits.
    for (int key; (key = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar) >= 0;)
        keys.Enqueue((char)key);
}) { IsBackground = true }.Start();

var shown = "";
var sinceLine = 0f;
var clock = Stopwatch.StartNew();
for (long frame = 1; !Host.HasQuit; frame++)
{
    while (keys.TryDequeue(out var key)) scene.Press(key);
    Host.Step(1 / 60f);

    Host.Sounds.ForEach(sound => Console.WriteLine("sound: " + sound));
    Host.Sounds.Clear();
    scene.Audio.mixer.GetFloat("MasterVolume", out var volume);
    var screen = string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled)
                     .Select(t => $"  {t.gameObject.name}: {t.text}"))
                 + $"\n  banner {(BannerView.Showing ? "shown" : "hidden")}, sound {(volume < 0 ? "muted" : "on")}";
    if (screen != shown) Console.WriteLine("screen:\n" + (shown = screen));

    // Host scales deltaTime by Time.timeScale, so a larger time scale prints this line more often
    // per real second.
    if (scene.Manager.CurrentGameState == GameState.Playing && (sinceLine += Time.deltaTime) >= 0.1f)
    {
        sinceLine = 0;
        var camera = Camera.main;
        Console.WriteLine($"last tile {scene.Manager.LatestTile.isometricTransform}  moving {scene.MovingTile()?.isometricTransform}" +
                          $"  camera {camera.transform.position} size {camera.orthographicSize:0.00}  {Host.Labels.FirstOrDefault()}");
    }
    // Frame n is due n×1000/60 ms after the start, so after a slow frame the loop sleeps less or
    // not at all and catches up instead of drifting.
    Thread.Sleep((int)Math.Max(0, frame * 1000 / 60 - clock.ElapsedMilliseconds));
}
