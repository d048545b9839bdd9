/*
 * Checks pressure plates, the activatables linked to them, and what those do to tiles and the
 * creatures on them, through the shared Play and Host helpers. Each test builds a room from rows
 * of characters with Play.Map, passing a setup action that links plates to activatables with Drive
 * or sets an activatable's flags before play. It then acts with Play.Touch, Host.Run or
 * Play.Controller and reads the outcome back as map characters through Play.At and Play.Row, and
 * as tile walkability through the Grid.
 */
using UnityEngine;
using Xunit;

/// <summary>Plates, the activatables they drive, and what those do to the tiles' occupants.</summary>
public class ActivationTests {
    /// <summary>
    /// Coordinates below are column then row, as Play.At reads them: the plate at (3, 1) has a
    /// block beside it at (2, 1), the plate at (7, 7) has a 'p' beside it at (8, 7), and pillars
    /// 'I' stand at (7, 1) and (5, 5).
    /// </summary>
    static readonly string[] Room = {
        "##########",
        "#@B_...I.#",
        "#........#",
        "#........#",
        "#........#",
        "#....I...#",
        "#.......##",
        "#######_p#",
        "##########" };
    /// <summary>
    /// Row 1 without its block, so nothing holds the plate at (3, 1) down at the start.
    /// </summary>
    static readonly string[] RoomWithoutBlock = { Room[0], "#@._...I.#", Room[2], Room[3], Room[4], Room[5], Room[6], Room[7], Room[8] };

    /// <summary>
    /// Adds the activatable at (col, row) to the list that the plate at (plateCol, plateRow)
    /// drives; it is called from Play.Map's setup action, so the link exists before play begins.
    /// </summary>
    static void Drive(int plateCol, int plateRow, int col, int row) {
        Play.At<Activator>(plateCol, plateRow).toActivate.Add(Play.At<Activatable>(col, row));
    }

    /// <summary>
    /// Reads the Grid tile under the cell's world point rather than the map character, so it checks
    /// the walkability that a raised pillar changes.
    /// </summary>
    static bool Walkable(int col, int row) { return Play.One<Grid>().TileFromPosition(Play.World(col, row)).walkable; }

    [Fact]
    public void PlateIsPressedByABlockOrAnEnemyStandingOnIt() {
        Play.Map(() => { Drive(3, 1, 7, 1); Drive(7, 7, 5, 5); }, Room);
        // Afterwards the block must stand on the plate's column 3 and the player in column 2, and
        // the pillar at (7, 1) must block its tile.
        Play.Touch(9, 1);
        Assert.Equal("#.@B...I.#", Play.Row(1));
        Assert.False(Walkable(7, 1));

        // The 'p' must end on the plate at (7, 7), and the pillar it drives at (5, 5) must still
        // show.
        Play.Touch(2, 8);
        Assert.Equal('p', Play.At(7, 7));
        Assert.Equal('I', Play.At(5, 5));
    }

    [Fact]
    public void RisingPillarPushesItsOccupantToAFreeNeighbour() {
        Play.Map(() => {
            Drive(3, 1, 5, 5);
            // Moves the enemy onto the pillar's tile before play, so the pillar rises under it.
            Play.One<PathEnemy>().transform.position = Play.World(5, 5);
        }, Room);
        Play.Touch(9, 1);
        // Half a second lets the push finish; the enemy must then be one world unit from the
        // pillar, to three decimal places.
        Host.Run(0.5f);
        Assert.Equal('I', Play.At(5, 5));
        Assert.Equal(1f, Vector2.Distance(Play.One<PathEnemy>().transform.position, Play.World(5, 5)), 3);
    }

    [Fact]
    public void ChandelierHurtsTheEnemyUnderIt() {
        // In this map '=' takes the plate's place in row 1 and is the activator driven here, and
        // 'Y' replaces the pillar in row 5; the enemy is put under the 'Y' and must be left with 1
        // health.
        Play.Map(() => {
            Drive(3, 1, 5, 5);
            Play.One<PathEnemy>().transform.position = Play.World(5, 5);
        }, Room[0], "#@B=.....#", Room[2], Room[3], Room[4], "#....Y...#", Room[6], Room[7], Room[8]);
        Play.Touch(9, 1);
        Assert.Equal(1, Play.One<PathEnemy>().GetComponent<Health>().curHealth);
    }

    [Fact]
    public void StartsActivatedPillarIsRaisedFromTheStart() {
        // No plate is linked, so startsActivated alone must raise the pillar and make its tile
        // unwalkable.
        Play.Map(() => Play.At<Activatable>(7, 1).startsActivated = true, Room);
        Assert.Equal('I', Play.At(7, 1));
        Assert.False(Walkable(7, 1));
    }

    [Fact]
    public void SingleActivationPillarStaysRaisedWhenThePlateIsReleased() {
        Play.Map(() => {
            Drive(3, 1, 7, 1);
            Play.At<Activatable>(7, 1).singleActivation = true;
        }, RoomWithoutBlock);
        Play.Touch(9, 1);
        Play.Touch(9, 1);
        Assert.Equal('I', Play.At(7, 1));
        // A further touch must leave the single-activation pillar raised and its tile blocked.
        Play.Touch(9, 1);
        Assert.Equal('I', Play.At(7, 1));
        Assert.False(Walkable(7, 1));
    }

    [Fact]
    public void LockedActivatableOpensOnlyWithAKeyAndSpendsIt() {
        Play.Map(() => {
            Drive(3, 1, 7, 1);
            Play.At<Activatable>(7, 1).requiresKey = true;
        }, RoomWithoutBlock);
        // Three touches without a key must leave the locked pillar lowered and requiresKey still
        // set.
        Play.Touch(9, 1);
        Play.Touch(9, 1);
        Play.Touch(9, 1);
        Assert.True(Walkable(7, 1));
        Assert.True(Play.At<Activatable>(7, 1).requiresKey);

        // With one key, a touch at (0, 1) must unlock it: requiresKey clears, the key count drops
        // to 0 and the pillar rises.
        Play.Controller.Keys = 1;
        Play.Touch(0, 1);
        Assert.False(Play.At<Activatable>(7, 1).requiresKey);
        Assert.Equal(0, Play.Controller.Keys);
        Assert.False(Walkable(7, 1));
    }
}
