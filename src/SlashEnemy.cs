/*
 * An enemy that pathfinds like PathEnemy but attacks by slashing. On a moving turn it hits the
 * tile toward its reserved step and the two tiles beside that one, then walks to the reserved tile
 * with a 0.3 offset. Its fallback after a failed path search checks neighbours in the grid's order
 * instead of nearest first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlashEnemy : Enemy
{
    public Vector2[] path;

    public GameObject slashGraphic;

    public override void ReserveTile()
    {
        // The enemy waits turnsBetweensMoves turns between moves, counting in turnsWaited and
        // keeping its own tile while it waits.
        shouldWalk = turnsWaited >= turnsBetweensMoves;
        if (shouldWalk)
        {
            turnsWaited = 0;
            hasReservedTile = false;
            PathRequestManager.RequestPath(transform.position, target.position, OnPathFound, gameObject);
        }
        else
        {
            turnsWaited++;
            reservedTile = grid.TileFromPosition(transform.position);
            hasReservedTile = true;
        }
    }

    public void OnPathFound(Vector2[] newPath, bool pathSuccess)
    {
        
        if (pathSuccess && newPath.Length > 0)
        {
            path = newPath;
            reservedTile = grid.TileFromPosition(path[0]);
            hasReservedTile = true;
            gameController.ReserveTile(reservedTile);
        }
        else
        {
            Debug.LogWarning("Pathfind failed!");
            reservedTile = grid.TileFromPosition(transform.position);
            List<Tile> neighbours = grid.GetNeighbours(reservedTile);

            // The first walkable neighbour without an Enemy wins, in the order GetNeighbours
            // returns. If none qualifies, the enemy keeps its own tile without reserving it in the
            // GameController.
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].walkable)
                {
                    if (grid.TileContains(neighbours[i]) != null && grid.TileContains(neighbours[i]).tag == "Enemy") continue;
                    reservedTile = neighbours[i];
                    gameController.ReserveTile(reservedTile);
                    break;
                }
            }
            hasReservedTile = true;
        }
    }

    public override void PerformMove()
    {
        isPerforming = true;
        anim.SetBool("ShouldWalk", !shouldWalk);
        if (shouldWalk)
        {
            // The slash runs before the walk starts, so it is aimed from the current position
            // toward the reserved tile.
            Slash();
            StartCoroutine(WalkToTile(reservedTile, 0.3f));
        }
        else
        {
            isPerforming = false;
        }
    }

    /// <summary>
    /// Slash method that hits the tile ahead and the tiles on each side of it.
    /// </summary>
    public void Slash()
    {
        // The snapped direction toward the reserved tile is negated and then used as the one-tile
        // forward step for both the graphic and the hit tiles.
        Vector2 averageDirection = -transform.GetSnappedDirection2D(reservedTile.worldPos);
        Vector2 perpendicularVector;

        GameObject slash = Instantiate(slashGraphic, (Vector2)transform.position + averageDirection, Quaternion.identity);
        // The graphic is turned toward the enemy with a 90 degree offset and destroyed after half
        // a second.
        slash.transform.LookAt2D(transform.position, 90);
        Destroy(slash, 0.5f);

        //tile directly ahead (average direction) + the tiles on the perpendicular vector (left and right relative to forward) to attack
        if (averageDirection.x != 0)
        {
            perpendicularVector = new Vector2(0, 1);
        }
        else
        {
            perpendicularVector = new Vector2(1, 0);
        }

        // For a forward step of (1,0) the side vector is (0,1), so an enemy at (0,0) hits (1,0),
        // (1,1) and (1,-1). A vertical step uses (1,0) for the side vector instead.
        List<Vector2> positionsToCheck = new List<Vector2>();
        positionsToCheck.Add(transform.position + (Vector3)averageDirection);
        positionsToCheck.Add(transform.position + (Vector3)averageDirection + (Vector3)perpendicularVector);
        positionsToCheck.Add(transform.position + (Vector3)averageDirection - (Vector3)perpendicularVector);

        foreach (Vector2 pos in positionsToCheck)
        {
            // A tile is hit only if it holds a Health component. Any target with Health in the arc
            // takes dmg, including other enemies.
            Health healthComponent = grid.TileContainsOfType<Health>(grid.TileFromPosition(pos)) as Health;
            if (healthComponent != null)
            {
                AttackThing(healthComponent);
            }
        }
    }

    void AttackThing(Health health)
    {
        health.AdjustHealth(dmg);
    }

    /// <summary>
    /// Draws the latest path in the editor as red lines from the enemy through each waypoint.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (path != null)
        {
            for (int i = 0; i < path.Length; i++)
            {
                Gizmos.color = Color.red;
                if (i == 0)
                {
                    Gizmos.DrawLine(transform.position, path[i]);
                }
                else
                {
                    Gizmos.DrawLine(path[i - 1], path[i]);
                }
            }
        }
    }
}
