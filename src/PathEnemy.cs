/*
 * An enemy that chases its target along a path from PathRequestManager. ReserveTile either waits,
 * reserving its own tile and counting turns, or starts a path request. The result comes back
 * through OnPathFound, which reserves the first path step with the GameController. If pathfinding
 * fails, it reserves the nearest free walkable neighbour instead. hasReservedTile stays false
 * while the request is outstanding.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathEnemy : Enemy
{
    public Vector2[] path;

    public override void ReserveTile()
    {
        // With turnsBetweensMoves at 2, turnsWaited goes 0 to 1 and then 1 to 2 on the waiting
        // turns. The third turn passes 2 >= 2, so the enemy moves and resets the count to 0.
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
            // Neighbours are sorted with the one closest to the target first. The loop then takes
            // the nearest walkable tile that holds no Enemy. If no tile qualifies, the enemy keeps
            // its own tile without reserving it in the GameController.
            neighbours.Sort(delegate (Tile a, Tile b)
            {
                return Vector3.Distance(target.position, a.worldPos).CompareTo(Vector3.Distance(target.position, b.worldPos));
            });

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
