/*
 * Runs an A* search over the Grid on the same object as a coroutine and returns the waypoints to
 * PathRequestManager.FinishedProcessingPath. Start and target positions are snapped to tiles, and
 * a blocked target is swapped for a walkable neighbour. During the search, tiles holding an object
 * tagged Pushable or Enemy count as blocked. Steps cost 10 straight and 14 diagonal. The costs and
 * parent links are stored on the shared Tile objects, so each search writes over values left by
 * the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class Pathfinding : MonoBehaviour {

	PathRequestManager requestManager;
	Grid grid;

	[Tooltip("Allow path to go diagonal")]
	public bool allowDiagonal;
	[Tooltip("Simplifies the path by reducing nodes in path")]
	public bool simplifyPath;

	void Awake(){
		requestManager = GetComponent<PathRequestManager> ();
		grid = GetComponent<Grid> ();
	}

	public void StartFindPath(Vector2 startPos, Vector2 targetPos){
		StartCoroutine (FindPath (startPos, targetPos));
	}

	IEnumerator FindPath(Vector2 startPos, Vector2 targetPos){
		Stopwatch sw = new Stopwatch ();
		sw.Start ();
		Vector2[] waypoints = new Vector2[0];
		bool pathSuccess = false;

		Tile startTile = grid.TileFromPosition (startPos);
		Tile targetTile = grid.TileFromPosition (targetPos);

		//If target tile isnt walkable, change it to a walkable neighbour
		if (!targetTile.walkable) {
			// This sort uses fCost values left on the tiles by earlier searches, since this search
			// has set no costs yet.
			List<Tile> neighbours = grid.GetAllNeighbours (targetTile);
			neighbours.Sort (delegate (Tile n1, Tile n2) {
				return n1.fCost.CompareTo(n2.fCost);	
			});

			foreach (Tile t in neighbours) {
				// A blocked target moves to its walkable neighbour of lowest fCost, not the start tile.
				if (t.walkable && t.worldPos != startPos) {
					targetTile = t;
					break;
				}
			}
		}

		// If either end is still unwalkable, the search is skipped and the result is an empty
		// array with success false.
		if (startTile.walkable && targetTile.walkable) {
			// The heap is sized to the whole grid, the most tiles the open set could ever hold.
			Heap<Tile> openSet = new Heap<Tile>(grid.MaxSize);
			HashSet<Tile> closedSet = new HashSet<Tile>();
			openSet.Add (startTile);
			while (openSet.Count > 0) {
				Tile curTile = openSet.RemoveFirst ();
				closedSet.Add (curTile);

				if (curTile == targetTile) {
					sw.Stop ();
					pathSuccess = true;
					break;
				}

				List<Tile> neighbours = (allowDiagonal) ? grid.GetAllNeighbours (curTile) : grid.GetNeighbours (curTile);
				foreach (Tile neighbour in neighbours) {
					var tileContains = grid.TileContains (neighbour);
					if (tileContains != null && tileContains.CompareTag ("Pushable"))
						continue;					
					if (tileContains != null && tileContains.CompareTag ("Enemy"))
						continue;					
					if (!neighbour.walkable || closedSet.Contains (neighbour))
						continue;				

					int moveCost = curTile.gCost + GetDistance (curTile, neighbour);
					// A neighbour is scored when it is new to the open set or this route to it is
					// cheaper. An already queued tile then has its heap position updated.
					if (moveCost < neighbour.gCost || !openSet.Contains (neighbour)) {
						neighbour.gCost = moveCost;
						neighbour.hCost = GetDistance (neighbour, targetTile);
						neighbour.parent = curTile;

						if (!openSet.Contains (neighbour))
							openSet.Add (neighbour);
						else
							openSet.UpdateItem (neighbour);
					}
				}
			}

		}
		// Waiting one frame means the result is never delivered inside the RequestPath call that
		// started the search.
		yield return null;
		if (pathSuccess){
			waypoints = RetracePath (startTile, targetTile);
		}
		requestManager.FinishedProcessingPath (waypoints, pathSuccess);
	}

	/// <summary>
	/// Follows parent links back from the end and stops before the start, so the start tile is left
	/// out and the end tile kept. The list is then reversed to run from start to end.
	/// </summary>
	Vector2[] RetracePath(Tile startTile, Tile endTile){
		List<Tile> path = new List<Tile> ();

		Tile curTile = endTile;

		while (curTile != startTile) {
			path.Add (curTile);
			curTile = curTile.parent;
		}

		if (simplifyPath) {
			Vector2[] wayPoints = SimplifyPath (path);
			Array.Reverse (wayPoints);
			return wayPoints;
		} else {
			List<Vector2> wayPoints = new List<Vector2> ();
			for (int i = 0; i < path.Count; i++) {
				wayPoints.Add (path [i].worldPos);
			}
			wayPoints.Reverse ();
			return wayPoints.ToArray ();
		}
	}

	/// <summary>
	/// The path arrives end-first. A tile is kept when the step into it changes direction. For
	/// example, [(3,0),(2,0),(1,0),(1,1)] keeps (2,0) and (1,1). path[0], the end tile, is never
	/// added.
	/// </summary>
	Vector2[] SimplifyPath(List<Tile> path){
		List<Vector2> wayPoints = new List<Vector2> ();
		Vector2 prevDirection = Vector2.zero;

		for (int i = 1; i < path.Count; i++) {
			Vector2 newDirection = new Vector2 (path[i-1].gridPosX - path[i].gridPosX, path[i-1].gridPosY - path[i].gridPosY);

			if (newDirection != prevDirection) {
				wayPoints.Add (path [i].worldPos);
			}
				
			prevDirection = newDirection;
		}

		return wayPoints.ToArray ();
	}

	/// <summary>
	/// Returns an octile distance in tenths. From (0,0) to (3,1) it is 14·1 + 10·2 = 34.
	/// </summary>
	int GetDistance(Tile tileA, Tile tileB, bool diagonalAllowed = false){
		int dstX = Mathf.Abs (tileA.gridPosX - tileB.gridPosX);
		int dstY = Mathf.Abs (tileA.gridPosY - tileB.gridPosY);

		if (dstX > dstY)			
			return 14 * dstY + 10 * (dstX - dstY);
		return 14 * dstX + 10 * (dstY - dstX);
		
	}
}
