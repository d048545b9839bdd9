/*
 * Plays "Sewers" by touch through Play and checks screen rows, counters and objects. These cover
 * doors between rooms, a key dropped by an enemy and spent on a locked gate, the room state after
 * the player's death or a level reload, and the HUD buttons. Two helpers chain the moves that
 * reach the second room and kill the key carrier, so several tests start from the same point.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Rooms of "Sewers": keys, doors, death and reload, the HUD.</summary>
public class RoomsTests {
    /// <summary>
    /// One step up and seven to the right take the player through the first room's door into the
    /// second room.
    /// </summary>
    static void ToSecondRoom() {
        Play.Scene("Sewers");
        Play.Step(0, -1);
        Play.Step(1, 0, 7);
    }

    // In the second room the enemy with the key stands beside the player after one step down.
    static void KillTheKeyCarrier() {
        ToSecondRoom();
        Play.Step(0, 1);
        Play.Step(1, 0, 2);
    }

    /// <summary>
    /// The dropped key is found by the name Unity gives an instantiated prefab copy, not by a tag
    /// or a type.
    /// </summary>
    static bool KeyLies { get { return Object.FindObjectsOfType<Activatable>().Any(a => a.name == "Key(Clone)"); } }

    [Fact]
    public void DoorsTakeThePlayerToTheConnectedRoomAndBack() {
        ToSecondRoom();
        Assert.Equal("#......LH#", Play.Row(1));
        Assert.Equal('@', Play.At(2, 3));

        // Two steps left go back through the door. A negative x shows the player is again on the
        // first room's side of the world.
        Play.Step(-1, 0, 2);
        Assert.Equal("#...#...Y#", Play.Row(1));
        Assert.Equal('D', Play.At(9, 3));
        Assert.True(Play.Player.transform.position.x < 0);
    }

    [Fact]
    public void DroppedKeyIsPickedUpAndSpentOnTheLockedGate() {
        KillTheKeyCarrier();
        Assert.Equal('k', Play.At(3, 4));
        Play.Step(1, 0);
        Assert.Equal(1, Play.Controller.Keys);
        // After the pickup, either the key object is gone or its tile no longer shows 'k'.
        Assert.False(KeyLies && Play.At(3, 4) == 'k');

        // Three steps up and three to the right bring the player up beside the gate 'L' at (7,1).
        // The next step spends the key and opens the tile.
        Play.Step(0, -1, 3);
        Play.Step(1, 0, 3);
        Assert.Equal('L', Play.At(7, 1));
        Play.Step(1, 0);
        Assert.Equal(0, Play.Controller.Keys);
        Assert.True(Play.One<Grid>().TileFromPosition(Play.World(7, 1)).walkable);
    }

    [Fact]
    public void PlayersDeathRestoresTheRoomAndKeepsTheDroppedKey() {
        KillTheKeyCarrier();
        Health health = Play.Player.GetComponent<Health>();
        // Adjusting by minus the current health brings it to exactly zero. The restored room then
        // shows health 3, the player back at (1,3) and 'P' at (3,4), while the dropped key object
        // still exists.
        health.AdjustHealth(-health.curHealth);
        Host.Run(0.1f);

        Assert.Equal(3, health.curHealth);
        Assert.Equal('P', Play.At(3, 4));
        Assert.True(KeyLies);
        Assert.Equal('@', Play.At(1, 3));
    }

    [Fact]
    public void ReloadedRoomKeepsItsKeyAndItsDoorsEachTime() {
        KillTheKeyCarrier();
        // The room is reloaded twice, so the test covers repeated reloads and not just the first
        // one.
        for (int i = 0; i < 2; i++) {
            Play.One<LevelManager>().ReloadCurrentLevel();
            Host.Run(1);
            Assert.True(KeyLies);
        }
        // Going back and forth through the door again shows the doors still lead to the second
        // room after the reloads.
        Play.Step(-1, 0);
        Play.Step(1, 0, 2);
        Assert.Equal("#......LH#", Play.Row(1));
    }

    [Fact]
    public void TappingThePlayerShowsTheHudWithItsButtons() {
        Play.Scene("Sewers");
        // Touching the player's own tile opens the HUD. Row 3 shows the money and key counters,
        // and row 4 shows the R and M buttons on either side of the player.
        Play.Touch(2, 4);
        Assert.Equal("$0.k0", Play.Row(3).Substring(0, 5));
        Assert.Equal("R@M", Play.Row(4).Substring(1, 3));
        // After 4.5 seconds the HUD has closed and row 3 shows the room again.
        Host.Run(4.5f);
        Assert.Equal("#........D", Play.Row(3));

        // Holding E keeps the buttons shown, and releasing it hides them.
        Input.SetKey(KeyCode.E, true);
        Host.Run(0.1f);
        Assert.Equal("R@M", Play.Row(4).Substring(1, 3));
        Input.SetKey(KeyCode.E, false);
        Host.Run(0.1f);
        Assert.Equal("#.@..BB..#", Play.Row(4));
    }

    [Fact]
    public void RestartButtonRestoresTheRoomAndMenuButtonLoadsStart() {
        Play.Scene("Sewers");
        Play.Step(1, 0, 2);
        // The player now stands at (4,4). Touching it opens the HUD, and the R button just left of
        // it restarts the room.
        Play.Touch(4, 4);
        Play.Touch(3, 4);
        Assert.Equal("#p..#...Y#", Play.Row(1));
        Assert.Equal('@', Play.At(2, 4));

        // After the restart the player is back at (2,4), so its M button is at (3,4) and loads the
        // "Start" scene.
        Play.Touch(2, 4);
        Play.Touch(3, 4);
        Assert.Equal("Start", Play.ActiveScene);
    }
}
