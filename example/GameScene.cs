/*
 * Builds in code the game objects and components that the game scripts look up, fills in their
 * fields as a loaded scene would, and turns keyboard characters into taps and button clicks. Load
 * starts a fresh host scene and creates the loading label, the menu, round and end panels, then
 * the audio, manager, spawner, UI, camera, background, ads and Google Play objects. It returns a
 * GameScene that keeps the pieces Press and MovingTile use. The templates handed to the spawner
 * are taken out of the scene with Host.Prefab, so only their Instantiate copies are updated or
 * found by tag. Load must run before Press or MovingTile, which read the fields it fills.
 */
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The scene the scripts expect, built as Unity's scene load would build it (the engine's scene file
/// is not written; the art is blank), and the keys that stand for the touch screen and the buttons.
/// </summary>
public class GameScene
{
    public GameManagerV2 Manager;
    public TileSpawner Spawner;
    public UIHandler Ui;
    public GooglePlayIntegration GooglePlay;
    public AudioHandler Audio;
    public GameObject PlayButton, LeaderboardButton, AchievementsButton, ReconnectButton, MuteToggle, TryAgainButton;
    /// <summary>
    /// Press flips this and passes the new value to AudioHandler.ToggleMute, so it starts false and
    /// the first M passes true.
    /// </summary>
    public bool Muted;

    public static GameScene Load()
    {
        // Clears the objects, coroutines, input and time left by an earlier Load, so a second Load
        // in the same process starts empty.
        Host.NewScene();
        var scene = new GameScene();

        // The loading label is top-level and stays active, unlike the three panels, which are
        // switched off below until the UI handler shows them.
        var loading = Label("Loading", null, "Signing in");
        var menu = Child("Menu", null);
        var startScreenGlobal = Label("Global best", menu);
        var startScreenBestName = Label("Best player", menu);
        scene.PlayButton = Child("Play", menu);
        scene.LeaderboardButton = Child("Leaderboard", menu);
        scene.AchievementsButton = Child("Achievements", menu);
        scene.ReconnectButton = Child("Reconnect", menu);
        scene.MuteToggle = Child("Mute", menu);
        var game = Child("Game", null);
        var end = Child("End", null);
        scene.TryAgainButton = Child("Try Again", end);
        // Because activeInHierarchy follows the parent, every button under the menu or end panel
        // counts as hidden while its panel is off, and Press ignores its key.
        menu.SetActive(false);
        game.SetActive(false);
        end.SetActive(false);

        var audio = new GameObject("Audio");
        scene.Audio = audio.AddComponent<AudioHandler>();
        scene.Audio.bgm = Source("music", audio);
        scene.Audio.effect = Source("piano 1", audio);
        scene.Audio.death = Source("death", audio);
        scene.Audio.menuClick = Source("click", audio);
        scene.Audio.mixer = new AudioMixer();
        // Range(1, 8) gives the indices 1 to 8, so the clips are named piano 1 through piano 8.
        scene.Audio.piano = Enumerable.Range(1, 8).Select(i => new AudioClip { name = "piano " + i }).ToArray();

        // GameManagerV2, TileSpawner and UIHandler share this object; UIHandler reaches the
        // manager through GetComponent on it, so they must stay on the same object.
        var manager = new GameObject("Manager") { tag = "Manager" };
        scene.Manager = manager.AddComponent<GameManagerV2>();
        scene.Manager.initialTileSpeed = 2.5f;
        scene.Manager.snapLeniency = 0.45f;
        scene.Manager.modFrequency = 0.15f;
        scene.Manager.colors = new[]
        {
            new Color(0.8f, 0.3f, 0.3f), new Color(0.3f, 0.7f, 0.3f), new Color(0.3f, 0.4f, 0.8f),
            new Color(0.8f, 0.7f, 0.2f), new Color(0.6f, 0.3f, 0.8f)
        };
        scene.Manager.audioHandler = scene.Audio;
        scene.Spawner = manager.AddComponent<TileSpawner>();
        // The template is tagged MoveTile and carries a MoveTile, but Prefab removes it from the
        // scene, so neither tag searches nor MovingTile ever see it, only its copies.
        scene.Spawner.tilePrefab = Host.Prefab(Tile("Tile", "MoveTile"));
        var flower = Sprite("Flower", null);
        // Set writes the field by name through reflection, so it works even when amount is not
        // public.
        Set(flower.AddComponent<Decoration>(), "amount", new Vector3(0.05f, 0, 0));
        var petals = Sprite("Petals", flower).AddComponent<ColorTest>();
        petals.h = 0.02f;
        petals.v = -0.2f;
        var grass = Sprite("Grass", null);
        Set(grass.AddComponent<Decoration>(), "amount", new Vector3(0.03f, 0, 0));
        // Prefab also recurses into children, so the Petals child leaves the scene together with
        // the flower.
        scene.Spawner.decorations = new[] { Host.Prefab(flower), Host.Prefab(grass) };
        // Each modifier template is a bare sprite named after its modifier, taken out of the scene
        // at once.
        scene.Spawner.modifierPrefabs = new[] { "x2", "Fast", "Slow", "Hidden" }.Select(n => Host.Prefab(Sprite(n, null))).ToArray();
        scene.Spawner.decorationFrequency = 0.3f;
        scene.Ui = manager.AddComponent<UIHandler>();
        scene.Ui.menuPanel = menu;
        scene.Ui.gamePanel = game;
        scene.Ui.endPanel = end;
        scene.Ui.scoreText = Label("Score", game);
        scene.Ui.endScoreText = Label("Round score", end);
        scene.Ui.bestScoreText = Label("Your best", end);

        // The start tile stays in the scene, unlike the template: it is tagged StartTile and
        // tinted light grey.
        Tile("Start tile", "StartTile").GetComponent<SpriteRenderer>().color = new Color(0.9f, 0.9f, 0.9f);

        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        // The manager field is wired by name through Set, the same way the Decoration amounts are.
        Set(camera.AddComponent<CameraFollow>(), "manager", scene.Manager);

        var background = new GameObject("Background");
        background.AddComponent<MeshRenderer>();
        Set(background.AddComponent<Background>(), "primaryColor", new Color(0.3f, 0.5f, 0.8f));

        // The ad object and the FPS object later on need no wiring, so they are only created.
        new GameObject("Ads").AddComponent<AdManager>();
        scene.GooglePlay = new GameObject("Google Play").AddComponent<GooglePlayIntegration>();
        scene.GooglePlay.loadingText = loading;
        scene.GooglePlay.startScreenGlobal = startScreenGlobal;
        scene.GooglePlay.startScreenBestName = startScreenBestName;
        scene.GooglePlay.endScreenBlobal = Label("Global best ", end);
        scene.GooglePlay.ldbrdBtn = scene.LeaderboardButton;
        scene.GooglePlay.uiHandler = scene.Ui;
        new GameObject("FPS").AddComponent<FPSDisplay>();
        return scene;
    }

    /// <summary>
    /// A key of the terminal: Space taps, Esc is the back key, and a letter clicks its button while
    /// the button is shown.
    /// </summary>
    public void Press(char key)
    {
        // Lower-casing first means P and p, or any letter with Caps Lock, choose the same case.
        switch (char.ToLowerInvariant(key))
        {
            // Space becomes mouse button 0 pressed; Host clears ButtonsDown after the next Step,
            // so each press lasts exactly one frame.
            case ' ': Host.ButtonsDown.Add(0); break;
            case '\x1b': Host.KeysDown.Add(KeyCode.Escape); break;
            // Each button key does nothing unless the button and all its parents are active, just
            // as a click on a hidden button would not land.
            case 'p': if (PlayButton.activeInHierarchy) Ui.StartOnClick(); break;
            case 'r': if (TryAgainButton.activeInHierarchy) Manager.RestartGame(); break;
            case 'l': if (LeaderboardButton.activeInHierarchy) GooglePlayIntegration.ShowLeaderboards(); break;
            case 'a': if (AchievementsButton.activeInHierarchy) GooglePlayIntegration.ShowAchievements(); break;
            case 'c': if (ReconnectButton.activeInHierarchy) GooglePlay.Reconnect(); break;
            case 'm': if (MuteToggle.activeInHierarchy) Audio.ToggleMute(Muted = !Muted); break;
            // This flips the network flag that the Google Play calls read, so calls made while it
            // is set answer false from the next frame on.
            case 'n': PlayGamesPlatform.Offline = !PlayGamesPlatform.Offline; break;
            case 'd': Host.ButtonsDown.Add(2); break;
            // Remove returns false when button 1 was not held, and then it is added, so F
            // alternates between holding and releasing a button that survives across frames.
            case 'f': if (!Host.ButtonsHeld.Remove(1)) Host.ButtonsHeld.Add(1); break;
        }
    }

    /// <summary>The tile that is sliding in: the newest one not yet in the stack.</summary>
    public MoveTile MovingTile() => GameObject.FindGameObjectsWithTag("MoveTile")
        .Select(g => g.GetComponent<MoveTile>()).LastOrDefault(t => !MoveTile.TileCollection.ContainsValue(t));

    /// <summary>
    /// A parent that is null or destroyed converts to false, which leaves the new object at the top
    /// level.
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent ? parent.transform : null;
        return child;
    }

    private static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Child(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static AudioSource Source(string clip, GameObject parent)
    {
        var source = Child(clip, parent).AddComponent<AudioSource>();
        // Each source gets a new clip with no sound data, named after the source, so whatever
        // plays can be reported by name.
        source.clip = new AudioClip { name = clip };
        return source;
    }

    private static GameObject Sprite(string name, GameObject parent)
    {
        var sprite = Child(name, parent);
        sprite.AddComponent<SpriteRenderer>();
        return sprite;
    }

    /// <summary>
    /// Tiles are top-level sprites, so FindGameObjectsWithTag finds them as long as they stay
    /// active.
    /// </summary>
    private static GameObject Tile(string name, string tag)
    {
        var tile = Sprite(name, null);
        tile.tag = tag;
        tile.AddComponent<MoveTile>();
        return tile;
    }

    /// <summary>Sets a serialized field by name, private or not, as Unity's loader does.</summary>
    private static void Set(object target, string field, object value) => target.GetType()
        .GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
