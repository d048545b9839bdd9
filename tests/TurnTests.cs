/*
 * Checks turn order against one path enemy: the enemy moves only after the player's step has
 * finished, and a blocked step ends no turn. The first test steps frame by frame so it can see the
 * positions between frames.
 */
using UnityEngine;
using Xunit;

public class TurnTests {
    static readonly string[] Room = Play.Room((3, "#@......p#"));

    [Fact]
    public void EnemyMovesOnlyAfterThePlayerHasMoved() {
        Play.Map(Room);
        PathEnemy pathEnemy = Play.One<PathEnemy>();
        // Setting the wait to its limit makes the enemy due to move on this turn.
        pathEnemy.turnsWaited = pathEnemy.turnsBetweensMoves;
        Transform player = Play.Player.transform, enemy = pathEnemy.transform;
        Vector2 enemyStart = enemy.position, playerEnd = Play.World(2, 3);

        // x 9.5 and a height of 4.5 from the top point at tile (8,3), the enemy's tile to the
        // right. The button is held for only 0.04 seconds.
        Input.mousePosition = new Vector3(9.5f, Screen.height - 4.5f);
        Input.SetMouseButton(true);
        Host.Run(0.04f);
        Input.SetMouseButton(false);
        for (int frame = 0; frame < 50; frame++) {
            // Once the enemy has left its start, the player must already stand at (2,3).
            if ((Vector2)enemy.position != enemyStart) Assert.Equal(playerEnd, (Vector2)player.position);
            Engine.Frame(Host.FrameTime);
        }
        Assert.Equal(Play.World(7, 3), (Vector2)enemy.position);
        Assert.Equal(GameController.TurnState.AwaitingTurn, Play.Controller.turnState);
    }

    [Fact]
    public void BlockedStepCancelsTheTurn() {
        Play.Map(Play.Room((3, "#.......p#"), (6, "#B@......#")));
        // Touching the block at (0,6) tries to push it into the wall. The row, the enemy and the
        // turn state all stay unchanged.
        Play.Touch(0, 6, 1);
        Assert.Equal("#B@......#", Play.Row(6));
        Assert.Equal('p', Play.At(8, 3));
        Assert.Equal(GameController.TurnState.AwaitingTurn, Play.Controller.turnState);
    }
}
