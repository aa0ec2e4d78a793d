/*
 * Runs a round of the tile-stacking game. StartGame resets the score and the shared
 * MoveTile.TileCollection, puts the start tile back and switches to Playing. In Playing, Update
 * has TileSpawner spawn a moving tile whenever none is in flight, then checks it each frame for an
 * overshoot or a tap, and Connect either snaps it to the latest tile and scores it or ends the
 * round. In Lost, Update starts DropAllTiles once and fades the unattached tile, and Esc returns
 * to the menu. latestTile and movingTile carry the chain between frames; a null movingTile makes
 * the next Playing frame spawn one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameManagerV2 : MonoBehaviour
{
    #region SerializedFields
    [Space(10), Header("Game Difficulty")]
    public float initialTileSpeed;
    [Range(0, 1)]
    public float snapLeniency;
    [Range(0, 1)]
    public float modFrequency;
    public Color[] colors;
    public Color[] modifierColors;

    [Space(10), Header("Ausio")]
    public AudioHandler audioHandler;

    [Space(10), Header("Debug")]
    private bool autoPlay;
    #endregion

    #region PrivateFields
    public long Score { get; private set; }

    private MoveTile latestTile;
    private MoveTile movingTile;
    private TileSpawner tileSpawner;
    private UIHandler UIHandler;
    private bool tilesFell;
    private int colorOffset;
    private Color startTileColor;
    private WaitForSeconds waitSec;
    #endregion

    #region PublicFields
    [HideInInspector]
    public GameState CurrentGameState { get; private set; }

    public MoveTile LatestTile
    {
        get { return latestTile; }
    }
    #endregion

    #region UnitySignatureFunctions
    private void Awake()
    {
        tileSpawner = GetComponent<TileSpawner>();
        UIHandler = GetComponent<UIHandler>();
        // Cached because DropAllTiles waits this same 0.1 s of scaled time between tiles.
        waitSec = new WaitForSeconds(0.1F);

        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        CurrentGameState = GameState.MainMenu;
        // Read once before any glow runs; StartGame writes it back because ToggleGlow pulses the
        // start tile's color during play.
        startTileColor = GameObject.FindGameObjectWithTag("StartTile").GetComponent<SpriteRenderer>().color;
        iTween.MoveFrom(GameObject.FindGameObjectWithTag("StartTile"), new Vector3(-1.5F, -4, 15), 1);
    }

    public void StartGame()
    {
        AdManager.Instance.HideBanner();
        // A random starting index into colors, so each round begins the palette at a different
        // place.
        colorOffset = Random.Range(0, colors.Length);
        Score = 0;
        tilesFell = false;
        // A drop still running from the last round, as after Esc to the menu, would take this
        // round's tiles from the collection.
        StopAllCoroutines();

        // The start tile is re-added at the same key below, and SortedDictionary.Add throws on a
        // duplicate key, so the collection must be emptied first.
        MoveTile.TileCollection.Clear();
        foreach (var tile in GameObject.FindGameObjectsWithTag("MoveTile"))
            Destroy(tile);
        latestTile = GameObject.FindGameObjectWithTag("StartTile").GetComponent<MoveTile>();
        latestTile.GetComponent<SpriteRenderer>().color = startTileColor;
        // Clears the stop flag and any iTween left by DropAllTiles, so the start tile is
        // positioned by its iso coordinates again.
        latestTile.UndoFall();
        latestTile.SetPosition(new Vector2(-2, 0));
        Camera.main.GetComponent<CameraFollow>().SnapToTarget();
        // The start tile must be in the collection so the spawner's neighbour lookups and
        // CheckOverlap can find it.
        LatestTile.AddToDictionary();
        LatestTile.ToggleGlow(true);
        movingTile = null;

        CurrentGameState = GameState.Playing;
    }

    /// <summary>
    /// Auto plays and speeds up time by holding down mouse keys
    /// </summary>
    protected void DebugFunction()
    {
        if (Input.GetMouseButtonDown(2))
            autoPlay = !autoPlay;
        // Holding the right button runs the game at 4x speed.
        Time.timeScale = Input.GetMouseButton(1) ? 4 : 1;

        // In autoPlay, Connect runs every frame, and because a miss does not lose then, it keeps
        // trying until Attach succeeds.
        if (autoPlay && movingTile != null)
        {
            Connect();
        }
    }

    protected void Update()
    {
        switch (CurrentGameState)
        {
            case GameState.Playing:
            {
                DebugFunction();
                if (movingTile != null)
                {
                    // An overshoot ends the round even without a tap; the tap is then not checked.
                    if (movingTile.CheckOvershot(LatestTile.isometricTransform, snapLeniency))
                    {
                        UIHandler.ShowUI(1F);
                            CurrentGameState = GameState.Lost;
                    }

                    else if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
                    {
                        // A touch takes precedence over the mouse, and only the Began phase
                        // counts, so a held finger does not connect on every frame.
                        if (Input.touchCount > 0)
                        {
                            if (Input.GetTouch(0).phase == TouchPhase.Began)
                            {
                                Connect();
                            }
                        }
                        else
                            Connect();
                    }
                }
                else
                {
                    TileModifier.Modifiers modifier = TileModifier.Modifiers.None;
                    // With modFrequency 0.2, about one spawned tile in five is DoubleScore.
                    if (Random.Range(0, 1F) < modFrequency)
                        modifier = TileModifier.Modifiers.DoubleScore;
                    // Score/7 is integer division, so the color advances every 7 points; with 5
                    // colors, colorOffset 3 and Score 15 the index is (2 + 3) % 5 = 0.
                    Color color = colors[(Score/7 + colorOffset) % colors.Length];
                    // Speed rises linearly by 6 over the first 100 points and then stays there;
                    // Score 50 gives initialTileSpeed + 3, and 100 meets the cap with no jump.
                    float tileSpeed = Score > 100 
                                    ? initialTileSpeed + 6 
                                    : initialTileSpeed + 6 * (Score/100f);

                    movingTile = tileSpawner.SpawnTile(LatestTile, tileSpeed, modifier, color);
                }
            } break;
            case GameState.Lost:
            {
                // tilesFell makes the drop start once per loss; StartGame resets it.
                if (!tilesFell)
                {
                    tilesFell = true;
                    StartCoroutine("DropAllTiles");
                }

                if (movingTile != null)
                {
                    // movingTile is nulled after the fade starts, so later Lost frames do not
                    // start it again.
                    movingTile.SlowFade();
                    movingTile = null;
                }

                // Esc key, want to make it back button too
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    UIHandler.MenuSoundPlay();
                    UIHandler.PostAuthenticateStart();
                    CurrentGameState = GameState.MainMenu;
                }
            } break;
            default:
            {
                // Esc key, want to make it back button too
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // In the menu, Esc quits the application.
                    Application.Quit();
                }
            } break;
        }
    }
    #endregion

    /// <summary>
    /// Drops tiles one at a time in key order, every 0.1 s. Each step takes the first entry, starts
    /// its fall with a random delay of up to 0.5 s and removes it from the collection. A new
    /// enumerator is made each pass because the removal invalidates the old one. The tile objects
    /// stay in the scene.
    /// </summary>
    private IEnumerator DropAllTiles()
    {
        while (MoveTile.TileCollection.Count > 0)
        {
            var tileEnumerator = MoveTile.TileCollection.GetEnumerator();
            tileEnumerator.MoveNext();
            tileEnumerator.Current.Value.Fall(Random.Range(0, 0.5F));
            MoveTile.TileCollection.Remove(tileEnumerator.Current.Key);

            yield return waitSec;
        }
    }

    protected void Connect()
    {
        // On success, Attach snaps the tile to the cell beside the target and zeroes its speed.
        if (movingTile.Attach(LatestTile.isometricTransform, snapLeniency))
        {
            audioHandler.PlayEffect(Score);

            // Added only after Attach, so the key uses the snapped grid position rather than the
            // in-flight one.
            movingTile.AddToDictionary();
            // The modifier runs before the score is added, so a DoubleScore tile counts 2 on this
            // very connect.
            movingTile.ActivateMod();

            Score += movingTile.score;
            // Update Score
            UIHandler.UpdateScore();

            LatestTile.ToggleGlow(false);
            movingTile.ToggleGlow(true);

            // The attached tile becomes the target for the next spawn; nulling movingTile triggers
            // that spawn on the next frame.
            latestTile = movingTile;
            movingTile = null;
        }
        else if (!autoPlay)
        {
            UIHandler.ShowUI(1F);
            CurrentGameState = GameState.Lost;
        }
    }

    /// <summary>
    /// Called by Try Again Button, super barebones but functional.
    /// </summary>
    public void RestartGame()
    {
        // Stops a DropAllTiles still running from the lost round.
        StopAllCoroutines();
        UIHandler.StartOnClick();
    }
}
