using UnityEngine;
using Xunit;

public class TurnTests {
    static readonly string[] Room = {
        "##########",
        "#........#",
        "#........#",
        "#@......p#",
        "#........#",
        "#........#",
        "#........#",
        "#........#",
        "##########" };

    [Fact]
    public void EnemyMovesOnlyAfterThePlayerHasMoved() {
        Play.Map(Room);
        PathEnemy pathEnemy = Play.One<PathEnemy>();
        pathEnemy.turnsWaited = pathEnemy.turnsBetweensMoves;
        Transform player = Play.Player.transform, enemy = pathEnemy.transform;
        Vector2 enemyStart = enemy.position, playerEnd = Play.World(2, 3);

        Input.mousePosition = new Vector3(9.5f, Screen.height - 4.5f);
        Input.SetMouseButton(true);
        Host.Run(0.04f);
        Input.SetMouseButton(false);
        for (int frame = 0; frame < 50; frame++) {
            if ((Vector2)enemy.position != enemyStart) Assert.Equal(playerEnd, (Vector2)player.position);
            Engine.Frame(Host.FrameTime);
        }
        Assert.Equal(Play.World(7, 3), (Vector2)enemy.position);
        Assert.Equal(GameController.TurnState.AwaitingTurn, Play.Controller.turnState);
    }

    [Fact]
    public void BlockedStepCancelsTheTurn() {
        Play.Map(Room[0], Room[1], Room[2], "#.......p#", Room[4], Room[5], "#B@......#", Room[7], Room[8]);
        Play.Touch(0, 6, 1);
        Assert.Equal("#B@......#", Play.Row(6));
        Assert.Equal('p', Play.At(8, 3));
        Assert.Equal(GameController.TurnState.AwaitingTurn, Play.Controller.turnState);
    }
}
