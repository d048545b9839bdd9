/*
 * A block the player can shove one tile at a time. AttemptPush moves it directly away from the
 * pushing tile and first pushes any Pushable standing in the way. It reserves the target tile only
 * when the whole move succeeds. Update mirrors the current and reserved tile positions into public
 * fields.
 */
using UnityEngine;

public class Pushable : MovementObject
{
    public Vector2 tilePos;
    public Vector2 reservedTilePos;


    private void Update()
    {
        if(reservedTile != null)
        {
            tilePos = grid.TileFromPosition(transform.position).worldPos;
            reservedTilePos = reservedTile.worldPos;
        }
    }

    public bool AttemptPush(Tile pushFromTile)
    {
        bool shouldMove = true;
        Tile currentTile = grid.TileFromPosition(transform.position);

        // The new tile mirrors the pusher through the block. For example, a block at (1,0) pushed
        // from (0,0) goes to (1,0) - ((0,0) - (1,0)) = (2,0).
        Tile newTile = grid.TileFromPosition((currentTile.worldPos - (pushFromTile.worldPos - currentTile.worldPos)));
        if (newTile == currentTile)
        {
            return false;
        }

        Transform occupyingThing = grid.TileContains(newTile);
        if(occupyingThing != null && occupyingThing.CompareTag("Pushable"))
        {
            shouldMove = occupyingThing.GetComponent<Pushable>().AttemptPush(currentTile);
        }

        // The block moves only if any block ahead moved and the target tile is walkable.
        shouldMove = (shouldMove && newTile.walkable);

        if(shouldMove)
        {
            reservedTile = newTile;
        }
        return shouldMove;
    }
}
