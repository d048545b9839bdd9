/*
 * Builds a walled test room from text with Play.Map and sends path requests to PathRequestManager,
 * whose callbacks add each result to a shared list. The host is then run and the tests check the
 * paths, the order of answers, a unit's walk and Grid's tile lookup. The list is static, so each
 * test clears it after building its map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathfindingTests {
    /// <summary>
    /// Rows count from the top wall as row 0. Column 4 is wall from row 2 to row 5, so a path from
    /// (2,4) to (7,4) must go round it through row 1 or row 6. The 'T' at (7,3) marks where the
    /// unit test expects 'u' to finish.
    /// </summary>
    static readonly string[] Room = {
        "##########",
        "#........#",
        "#...#....#",
        "#...#..T.#",
        "#.u.#....#",
        "#...#....#",
        "#........#",
        "#@.......#",
        "##########" };

    /// <summary>
    /// Each callback adds the path on success or null on failure, so the count and order of the
    /// entries show which requests were answered and in what order.
    /// </summary>
    static List<Vector2[]> answers = new List<Vector2[]>();

    static void Request(Vector2 from, Vector2 to) {
        PathRequestManager.RequestPath(from, to, (path, success) => answers.Add(success ? path : null), Play.Player);
    }

    [Fact]
    public void PathGoesRoundTheWallToTheTarget() {
        Play.Map(Room);
        answers.Clear();
        Request(Play.World(2, 4), Play.World(7, 4));
        Host.Run(0.1f);

        Vector2[] path = Assert.Single(answers);
        Grid grid = Play.One<Grid>();
        // Going under the wall takes 2 steps down, 5 right and 2 up, which is 9 steps; going over
        // it would take 3 + 5 + 3 = 11. So 9 shows that the shorter route was chosen.
        Assert.Equal(9, path.Length);
        Assert.Equal(Play.World(7, 4), path.Last());
        Assert.All(path, p => Assert.True(grid.TileFromPosition(p).walkable));
        // The walk starts from the start tile, so a gap of exactly 1 before every point means the
        // path holds no diagonal moves and starts at a neighbour of the start, not the start
        // itself.
        Vector2 previous = Play.World(2, 4);
        foreach (Vector2 p in path) {
            Assert.Equal(1f, Vector2.Distance(previous, p), 3);
            previous = p;
        }
    }

    [Fact]
    public void BlockedTargetMovesToAWalkableNeighbour() {
        Play.Map(Room);
        answers.Clear();
        // (4,4) is a wall tile, so this target can't be reached as given.
        Request(Play.World(2, 4), Play.World(4, 4));
        Host.Run(0.1f);

        Vector2 end = Assert.Single(answers).Last();
        Assert.True(Play.One<Grid>().TileFromPosition(end).walkable);
        // The range takes either an orthogonal neighbour (distance 1) or a diagonal one (about
        // 1.414).
        Assert.InRange(Vector2.Distance(end, Play.World(4, 4)), 1, 1.5f);
    }

    [Fact]
    public void QueuedRequestsAnswerInOrderOneAtATime() {
        Play.Map(Room);
        answers.Clear();
        Request(Play.World(2, 4), Play.World(2, 6));
        Request(Play.World(2, 4), Play.World(2, 1));
        // Nothing answers while requests are only queued; answers come only as frames run.
        Assert.Empty(answers);

        // One frame answers just the first request, and the second waits for a later frame.
        Engine.Frame(Host.FrameTime);
        Assert.Single(answers);
        Host.Run(0.1f);
        // The last point of each path is compared with its request's target, so the list shows the
        // answers came back in the order they were asked.
        Assert.Equal(new[] { Play.World(2, 6), Play.World(2, 1) }, answers.Select(a => a.Last()));
    }

    [Fact]
    public void UnitWalksItsPathToTheTarget() {
        Play.Map(Room);
        Assert.NotEqual('u', Play.At(7, 3));
        Host.Run(15);
        Assert.Equal('u', Play.At(7, 3));
        // The unit must end within 0.001 of the tile's centre, not merely on that tile.
        Assert.InRange(Vector2.Distance(Play.World(7, 3), Play.One<Unit>().transform.position), 0, 0.001f);
    }

    [Fact]
    public void TileFromPositionClampsToTheEdge() {
        Play.Map(Room);
        Grid grid = Play.One<Grid>();
        // The room is 10 tiles wide and 9 high, so any point far outside it clamps to a corner
        // index, [0,0] or [9,8].
        Assert.Same(grid.grid[0, 0], grid.TileFromPosition(new Vector2(-100, -100)));
        Assert.Same(grid.grid[9, 8], grid.TileFromPosition(new Vector2(100, 100)));
        Assert.Same(grid.grid[2, 4], grid.TileFromPosition(Play.World(2, 4)));

        // A grid placed away from the origin finds its own tiles.
        grid.transform.position = new Vector2(20, 0);
        // After the grid's transform is moved, CreateGrid rebuilds the tiles, and the lookup is
        // checked against the new origin rather than against world zero.
        grid.CreateGrid();
        Assert.Same(grid.grid[2, 4], grid.TileFromPosition(grid.grid[2, 4].worldPos));
    }
}
