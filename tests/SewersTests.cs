/*
 * Drives the first room of "Sewers" by touch and checks screen rows, health and the grid. Each
 * touch steps toward the touched point, and a wall stops both the step and the enemies' turn. The
 * tests also cover fights with two enemy kinds, a row of pushed blocks and a plate that raises a
 * pillar. Play.Scene seeds Random with the same value for each test, so random choices start from
 * the same state every run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Steps, fights, pushed blocks and plates, played by touch in the first room of "Sewers".</summary>
public class SewersTests {

    [Fact]
    public void TouchStepsTowardThePointerAndAWallStopsTheStepAndTheTurn() {
        Play.Scene("Sewers");
        // The player starts at (2,4). The first touch steps down to (2,5). The second is blocked
        // by the wall at (2,6), and the enemy 'p' stays at (1,1) because no turn passed.
        Play.Touch(2, 8);
        Assert.Equal('@', Play.At(2, 5));

        Play.Touch(2, 8);
        Assert.Equal('@', Play.At(2, 5));
        Assert.Equal('p', Play.At(1, 1));
    }

    [Fact]
    public void AttackedEnemyDiesAndLeavesTheTurnOrder() {
        Play.Scene("Sewers");
        Play.Touch(2, 0);
        // Two touches up put the player at (2,2), with the path enemy beside it at (1,2).
        Play.Touch(2, 0);
        Assert.Equal("#p@.#.._.#", Play.Row(2));

        // Touching an enemy's tile attacks it instead of stepping. Two hits kill this enemy, and a
        // third touch then moves the player onto its tile.
        Play.Touch(0, 2);
        Assert.Equal(1, Play.One<PathEnemy>().GetComponent<Health>().curHealth);
        Play.Touch(0, 2);
        Assert.Empty(Object.FindObjectsOfType<PathEnemy>());
        Play.Touch(0, 2);
        Assert.Equal('@', Play.At(1, 2));
    }

    [Fact]
    public void PathEnemyMovesEveryOtherTurnAndAttacksAlongside() {
        Play.Scene("Sewers");
        // The enemy stays put on the first turn and moves on the second.
        Play.Touch(2, 0);
        Assert.Equal('p', Play.At(1, 1));
        Play.Touch(2, 0);
        Assert.Equal('p', Play.At(1, 2));

        // Neither touch changes row 2, but health drops from 3 to 2, so the enemy beside the
        // player attacked instead of moving.
        Play.Touch(9, 2);
        Play.Touch(0, 2);
        Assert.Equal("#p@.#.._.#", Play.Row(2));
        Assert.Equal(2, Play.PlayerHealth);
    }

    [Fact]
    public void SlashEnemySlashesTheTilesAheadThenWalks() {
        Play.Scene("Sewers");
        // This fixed route of touches reaches the slash enemy's lane without losing any health.
        foreach (var (col, row) in new[] { (2, 8), (9, 5), (9, 5), (9, 5), (9, 5) }) Play.Touch(col, row);
        Assert.Equal(3, Play.PlayerHealth);
        Play.Touch(6, 8);
        Assert.Equal("#.#._.@s.#", Play.Row(6));
        Assert.Equal(2, Play.PlayerHealth);
    }

    [Fact]
    public void PushedRowOfBlocksMovesTogetherUntilAWallStopsIt() {
        Play.Scene("Sewers");
        // Row 4 starts as "#.@..BB..#". Two touches walk the player to column 4. The third pushes
        // both blocks, and the fourth pushes them again, leaving them at columns 7 and 8 against
        // the wall.
        for (int i = 0; i < 4; i++) Play.Touch(9, 4);
        Assert.Equal("#.....@BB#", Play.Row(4));
        string before = Host.View();

        Play.Touch(9, 4);
        // With the blocks against the wall nothing can move, so the whole screen must stay
        // unchanged.
        Assert.Equal(before, Host.View());
    }

    [Fact]
    public void PlayerSteppingOnAndOffThePlateRaisesAndLowersThePillar() {
        Play.Scene("Sewers");
        foreach (var (col, row) in new[] { (2, 8), (9, 5), (9, 5) }) Play.Touch(col, row);
        Assert.Equal(':', Play.At(7, 6));

        // The player on the plate at (4,6) raises the pillar 'I' at (7,6) and makes that tile
        // unwalkable. Stepping off lowers it again.
        Play.Touch(4, 8);
        Assert.Equal("#.#.@..I.#", Play.Row(6));
        Assert.False(Play.One<Grid>().TileFromPosition(Play.World(7, 6)).walkable);
        Play.Touch(4, 0);
        Assert.Equal(':', Play.At(7, 6));
        Assert.True(Play.One<Grid>().TileFromPosition(Play.World(7, 6)).walkable);
    }
}
