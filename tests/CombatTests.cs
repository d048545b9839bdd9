/*
 * Checks Health's limits and the enemy's attack range in a small room with the player at (1, 1)
 * and a 'p' at (2, 2), diagonal to it.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CombatTests {
    static readonly string[] Room = Play.Room((1, "#@.......#"), (2, "#.p......#"));

    [Fact]
    public void HealthIsCappedAtMaxAndAtZeroTheMoverIsRemoved() {
        Play.Map(Room);
        Health health = Play.One<PathEnemy>().GetComponent<Health>();
        // Healing past the maximum must stop at maxHealth.
        health.AdjustHealth(5);
        Assert.Equal(health.maxHealth, health.curHealth);

        // A second hit in the same frame does not make it die twice.
        string log = Play.Logged(() => {
            health.AdjustHealth(-health.maxHealth);
            health.AdjustHealth(-1);
            Host.Run(0.1f);
        });
        Assert.Single(Regex.Matches(log, "Enemy Death"));
        Assert.Empty(Object.FindObjectsOfType<PathEnemy>());
        Assert.Equal('.', Play.At(2, 2));
    }

    [Fact]
    public void EnemyAttacksOnlyWhenOrthogonallyNextToItsTarget() {
        Play.Map(Room);
        PathEnemy enemy = Play.One<PathEnemy>();
        Health player = Play.Player.GetComponent<Health>();
        enemy.shouldWalk = true;
        // PerformMove is called directly, so the test sets shouldWalk itself and reserves the
        // enemy's own tile.
        enemy.reservedTile = Play.One<Grid>().TileFromPosition(enemy.transform.position);

        enemy.PerformMove();
        Host.Run(0.5f);
        // From the diagonal tile the player must keep 3 health; from (1, 2), in the player's
        // column and one row away, the attack must take one.
        Assert.Equal(3, player.curHealth);

        enemy.transform.position = Play.World(1, 2);
        enemy.PerformMove();
        Host.Run(0.5f);
        Assert.Equal(2, player.curHealth);
    }
}
