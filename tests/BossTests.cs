/*
 * Plays the rat, skeleton and king boss fights, from loaded scenes with Play.Scene or from small
 * rooms built with Play.Room, by stepping the player with Play.Step and advancing time with
 * Host.Run. Outcomes are read as map characters, player health, counts of spawned objects, the
 * active scene, and the "[sound] " lines that each started sound writes to the log, captured with
 * Play.Logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The three boss fights, and the rules of their attacks.</summary>
public class BossTests {
    /// <summary>
    /// Counts live transforms with exactly this name, so spawned copies are counted under their
    /// "(Clone)" names.
    /// </summary>
    static int Count(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }

    [Fact]
    public void RatBossSlidesLosesPegsCallsRatsAndLeadsOn() {
        Play.Scene("Rat Boss");
        Play.Step(1, 0);
        Assert.Equal('R', Play.At(4, 7));
        Play.Step(0, 1);
        Play.Step(-1, 0);
        Host.Run(0.05f);
        Assert.Equal("+++++++++#", Play.Row(0));

        Health boss = Play.One<RatBoss>().GetComponent<Health>();
        // From 5 health the hits take the boss to 4, 2 and 0: one rat must appear after the first,
        // two or three after the second, and 2.5 seconds after the last the scene must be Castle
        // Basement.
        boss.curHealth = 5;
        boss.AdjustHealth(-1);
        Host.Run(0.1f);
        Assert.Equal(1, Count("Rat(Clone)"));
        boss.AdjustHealth(-2);
        Host.Run(0.1f);
        Assert.InRange(Count("Rat(Clone)"), 2, 3);
        boss.AdjustHealth(-2);
        Host.Run(2.5f);
        Assert.Equal("Castle Basement", Play.ActiveScene);
    }

    [Fact]
    public void RatBossSlideHurtsThePlayerOnItsPathAndStopsAtAWall() {
        // The rat boss at column 2 must slide right past the player at column 4 and stop at column
        // 5, before the wall at column 6, leaving the player at column 3 with 2 health.
        Play.Map(Play.Room((2, "#.R.@.#..#")));
        Play.Step(-1, 0);
        Assert.Equal("#..@.R#..#", Play.Row(2));
        Assert.Equal(2, Play.PlayerHealth);
    }

    [Fact]
    public void SkeleBossTelegraphsStrikesLeavesRemainsThatRiseAndIsWonByFourHits() {
        Play.Scene("Skele Boss");
        // The first step must start the warning sound; the next must leave the player at 2 health
        // and start eight debris sounds.
        string log = Play.Logged(() => Play.Step(0, -1));
        Assert.Contains("[sound] Skele Boss About To Hit", log);
        log = Play.Logged(() => Play.Step(-1, 0));
        Assert.Equal(2, Play.PlayerHealth);
        Assert.Equal(8, log.Split('\n').Count(line => line == "[sound] Debris"));

        // After this step row 0 and the '3' at (1, 7) are checked; three more steps must bring the
        // player to 1 health with one skeleton spawned, and 5.5 seconds later the scene must be
        // Castle.
        Play.Step(0, -1);
        Assert.Equal("+++#######", Play.Row(0));
        Assert.Equal('3', Play.At(1, 7));
        Play.Step(0, -1, 3);
        Assert.Equal(1, Play.PlayerHealth);
        Assert.Equal(1, Count("Skeleton(Clone)"));
        Host.Run(5.5f);
        Assert.Equal("Castle", Play.ActiveScene);
    }

    [Fact]
    public void KingBossTelegraphsChargesAndAtDeathLeadsToTheCredits() {
        Play.Scene("King Boss");
        // After three steps a '!' must show at (5, 3), and the next step must leave the player at
        // 2 health.
        Play.Step(0, -1, 3);
        Assert.Equal('!', Play.At(5, 3));
        Play.Step(-1, 0);
        Assert.Equal(2, Play.PlayerHealth);

        // With the king at 1 health, two steps must end the fight: the player's movement is taken
        // over, and 7 seconds later Credits loads.
        Play.One<KingBoss>().GetComponent<Health>().curHealth = 1;
        Play.Step(1, 0, 2);
        Assert.True(Play.Player.GetComponent<PlayerScript>().overrideMovement);
        Host.Run(7);
        Assert.Equal("Credits", Play.ActiveScene);
    }

    [Fact]
    public void KingStrikesTheNextTurnOnlyIfThePlayerStayed() {
        // The king stands at (4, 4) and the player at (6, 5); after one step a '!' must show on
        // the king's tile, and stepping back must leave the player unhurt at 3 health.
        Play.Map(Play.Room((4, "#...K....#"), (5, "#.....@..#")));
        Play.Step(-1, 0);
        Assert.Equal('!', Play.At(4, 4));
        Play.Step(1, 0);
        Assert.Equal(3, Play.PlayerHealth);
    }

    [Fact]
    public void KingAimsALongAttackAlongAnExactDiagonal() {
        // After Step(0, 1), attackTiles must hold (5, 5) and (6, 6), the tiles on the diagonal
        // from the king at (4, 4).
        Play.Map(Play.Room((4, "#...K....#"), (6, "#......@.#")));
        Play.Step(0, 1);
        Assert.Equal('!', Play.At(4, 4));
        Assert.Contains(Play.One<Grid>().TileFromPosition(Play.World(6, 6)), Play.One<KingBoss>().attackTiles);
        Assert.Contains(Play.One<Grid>().TileFromPosition(Play.World(5, 5)), Play.One<KingBoss>().attackTiles);
    }

    [Fact]
    public void SkeleLongAttackDebrisStopsAtAWall() {
        // The wall at column 4 stands between the skeleton at column 1 and the player at column 7,
        // so only three debris sounds may start, against eight in the open fight above.
        Play.Map(Play.Room((4, "#S..#..@.#")));
        Play.Step(1, 0);
        string log = Play.Logged(() => Play.Step(-1, 0));
        Assert.Equal(3, log.Split('\n').Count(line => line == "[sound] Debris"));
    }

    [Fact]
    public void RemainsOnAnUnwalkableTileRemoveThemselves() {
        Play.Scene("Skele Boss");
        // Remains placed at (0, 4), which the test expects to be unwalkable, must be gone within
        // 0.1 seconds.
        Object.Instantiate(Play.One<SkeleBoss>().remainsPrefab, Play.World(0, 4), Quaternion.identity);
        Host.Run(0.1f);
        Assert.Equal(0, Count("Remains(Clone)"));
    }
}
