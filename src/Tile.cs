/*
 * Defines a grid cell holding walkability, world and grid position, and the A* costs and parent
 * link that Pathfinding writes during a search. CompareTo negates the comparison, so a lower fCost
 * ranks higher, with a lower hCost breaking ties. HeapIndex stores the cell's slot in the heap.
 */
using UnityEngine;
using System;
public class Tile : IHeapItem<Tile> {

	public bool walkable;
	public Vector2 worldPos;
	public int gridPosX;
	public int gridPosY;
 	
	//G - Distance from start
	//H - Distance from target
	public int gCost;
	public int hCost;
	public Tile parent;

	int heapIndex;

	public Tile(bool _walkable, Vector2 _worldPos, int _gridPosX, int _gridPosY){
		walkable = _walkable;
		worldPos = _worldPos;
		gridPosX = _gridPosX;
		gridPosY = _gridPosY;
	}

	public int fCost{
		get { return gCost + hCost; }
	}

	public int HeapIndex{
		get { return heapIndex; }
		set { heapIndex = value; }
	}

	public int CompareTo(Tile tileToCompare){
		int compare = fCost.CompareTo (tileToCompare.fCost);
		if (compare == 0) {
			compare = hCost.CompareTo (tileToCompare.hCost);
		}
		return -compare;
	}
}
