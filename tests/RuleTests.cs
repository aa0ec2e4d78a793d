/*
 * Checks single rules apart from played rounds: how Key orders cells, which sides horizontal
 * spawns land on, MoveTile.CheckOvershot, the isometric conversions, and the speed and colour
 * ramp. Most tests load the scene only for its objects. They clear MoveTile.TileCollection so that
 * the cells they add are the only ones taken. The last test uses JobTests.Start and TapInTime, so
 * it plays a real round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Key orders by x from high to low, then by y from low to high, so the SortedDictionary lists
    /// (1, 0), (1, 1), (0, -1), (0, 0).
    /// </summary>
    [Fact]
    public void TileKeysSortByXDescendingThenYAscending()
    {
        var cells = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, -1), new Vector2(1, 0) };
        var sorted = new SortedDictionary<Key, Vector2>(cells.ToDictionary(cell => new Key(cell)));
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, -1), new Vector2(0, 0) }, sorted.Values);
    }

    /// <summary>
    /// With no side taken, the spawns at x 10 land at both y -1 and y 1 over 80 tries. Occupying
    /// cell (0, 1) leaves only y -1, and occupying (0, -1) leaves only y 1.
    /// </summary>
    [Theory]
    [InlineData(0, new float[] { -1, 1 })]
    [InlineData(-1, new float[] { 1 })]
    [InlineData(1, new float[] { -1 })]
    public void HorizontalTilesComeInOnBothSidesOrOnTheFreeOne(int takenSide, float[] sides)
    {
        var scene = GameScene.Load();
        var last = GameObject.FindGameObjectWithTag("StartTile").GetComponent<MoveTile>();
        MoveTile.TileCollection.Clear();
        if (takenSide != 0)
            MoveTile.TileCollection.Add(new Key(new Vector2(0, takenSide)), last);
        var seen = Enumerable.Range(0, 80)
            .Select(_ => scene.Spawner.SpawnTile(last, 1, TileModifier.Modifiers.None, Color.white).isometricTransform)
            .Where(position => position.x == 10).Select(position => position.y).Distinct().OrderBy(y => y);
        Assert.Equal(sides, seen);
    }

    /// <summary>
    /// The target is (0, 0) with a leniency of 0.4, and another tile sits at (1, -2). Type 1 moves
    /// along +y, type 2 along -y and the others along -x. The rows put the cutoff between 0.3 and
    /// 0.5 beyond the target along the moving axis.
    /// </summary>
    [Theory]
    [InlineData(1, 1, 0.3f, false)]
    [InlineData(1, 1, 0.5f, true)]
    [InlineData(2, 1, -0.5f, true)]
    [InlineData(3, -0.3f, -1, false)]
    [InlineData(4, -0.5f, 1, true)]
    [InlineData(1, 1, -2.7f, false)] // the tile at (1, -2) is ahead, not yet reached
    [InlineData(1, 1, -2.55f, true)] // it would overlap that tile
    public void ATileOvershootsPastItsTargetOrOnReachingAnotherTile(int type, float x, float y, bool overshot)
    {
        GameScene.Load();
        MoveTile.TileCollection.Clear();
        var tile = new GameObject("Tile").AddComponent<MoveTile>();
        var other = new GameObject("Other tile").AddComponent<MoveTile>();
        other.SetPosition(new Vector2(1, -2));
        MoveTile.TileCollection.Add(new Key(other.isometricTransform), other);
        tile.SetType(type);
        tile.SetDirection(type == 1 ? new Vector2(0, 1) : type == 2 ? new Vector2(0, -1) : new Vector2(-1, 0));
        tile.SetPosition(new Vector2(x, y));
        Assert.Equal(overshot, tile.CheckOvershot(new Vector2(0, 0), 0.4f));
    }

    /// <summary>
    /// Cell (100, 0) at depth 0 maps to world (75, -63). The world point of (3.25, 1.75) converts
    /// back to (3, 1), not (3, 2), so the fractions are dropped rather than rounded.
    /// </summary>
    [Fact]
    public void IsoToWorldFollowsItsOwnExampleAndWorldToIsoFindsTheCell()
    {
        var world = IsometricTile.IsoToWorldCoordinate(new Vector2(100, 0), 0);
        Assert.Equal(75, world.x, 3);
        Assert.Equal(-63, world.y, 3);
        Assert.Equal(new Vector2(3, 1), IsometricTile.WorldToIsoCoordinate(IsometricTile.IsoToWorldCoordinate(new Vector2(3.25f, 1.75f), 0)));
    }

    [Fact]
    public void TheColourBandChangesEverySevenPointsAndTheSpeedRamps()
    {
        // The moving tile's speed must be initialTileSpeed plus 0.06 for each point, so 0.24 more
        // at score 4. The first seven tiles share one colour and nine give exactly two, so the
        // band changes at score 7.
        var scene = JobTests.Start();
        scene.Press('p');
        var bands = new List<Color>();
        for (var score = 0; score < 9; score++)
        {
            // Two more frames after the previous tap let the next tile spawn before it is read.
            Host.Step(1 / 60f);
            Host.Step(1 / 60f);
            var tile = scene.MovingTile();
            Assert.Equal(scene.Manager.initialTileSpeed + 6 * score / 100f, tile.moveSpeed, 4);
            bands.Add(tile.GetComponent<SpriteRenderer>().color);
            JobTests.TapInTime(scene);
        }
        Assert.Single(bands.Take(7).Distinct());
        Assert.Equal(2, bands.Distinct().Count());
    }
}
