/*
 * Builds a 2D array of tiles covering a rectangle centred on this object. Each tile is marked
 * walkable unless a circle at its centre touches the Unwalkable layer. Other code looks tiles up
 * by world position, asks for their 4- or 8-way neighbours or a full row or column, and probes
 * what sits on a tile with physics overlaps. CreateGrid sets gridSizeX, gridSizeY and tileRadius,
 * so lookups depend on it having run, as it does in Awake, in edit mode too. The gizmo shows
 * either per-tile walkability or an outline of 10 by 9 blocks.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable][ExecuteInEditMode]
public class Grid : MonoBehaviour {
	[SerializeField]
	public Vector2 gridSize;
	[SerializeField]
	public float tileDiameter = 1f;
	/// <summary>
	/// This value is overwritten from tileDiameter in CreateGrid, so the initializer only applies
	/// before that runs.
	/// </summary>
	private float tileRadius = 0.5f;

	[HideInInspector]
	public bool drawGrid;
	[HideInInspector]
	public bool snapping;

	[HideInInspector]
	public Tile[,] grid;

	private int gridSizeX;
	private int gridSizeY;

	public int MaxSize{ get { return gridSizeX * gridSizeY; } }

	void Awake(){
		CreateGrid ();
	}

	public void CreateGrid(){
		tileRadius = tileDiameter / 2f;
		// Tile counts are the area divided by the tile size, rounded. For example, a 20 by 9 area
		// with diameter 1 gives 20 by 9 tiles.
		gridSizeX = Mathf.RoundToInt (gridSize.x / tileDiameter);
		gridSizeY = Mathf.RoundToInt (gridSize.y / tileDiameter);

		grid = new Tile[gridSizeX, gridSizeY];

		Vector2 bottomLeft = (Vector2) transform.position - Vector2.right * gridSize.x / 2 - Vector2.up * gridSize.y / 2;

		for (int x = 0; x < gridSizeX; x++) {
			for (int y = 0; y < gridSizeY; y++) {
				// Centres sit half a tile in from the bottom-left corner. With diameter 1, tile
				// (0,0) is at bottomLeft + (0.5, 0.5).
				Vector2 tilePos = bottomLeft + Vector2.right * (x * tileDiameter + tileRadius) + Vector2.up * (y * tileDiameter + tileRadius);
				// A zero-distance cast acts as an overlap test at the tile centre.
				RaycastHit2D hit = Physics2D.CircleCast (tilePos, tileRadius, Vector2.zero, 0.0f, LayerMask.GetMask (new[]{ "Unwalkable" }));
				grid [x, y] = new Tile (hit.collider == null, tilePos, x, y);
			}
		}
	}

	/// <summary>
	/// Returns up to eight surrounding tiles, fewer at the grid edges, excluding the tile itself.
	/// </summary>
	public List<Tile> GetAllNeighbours(Tile tile){
		List<Tile> neighbours = new List<Tile> ();
		for (int x = -1; x <= 1; x++) {
			for (int y = -1; y <= 1; y++) {
				if (x == 0 && y == 0) continue;

				int cX = tile.gridPosX + x;
				int cY = tile.gridPosY + y;

				if (cX >= 0 && cX < gridSizeX && cY >= 0 && cY < gridSizeY) {
					neighbours.Add (grid [cX, cY]);
				}
			}
		}
		return neighbours;
	}

	/// <summary>
	/// Both loops include offset 0, so the result holds the tile itself twice plus up to four
	/// orthogonal neighbours.
	/// </summary>
	public List<Tile> GetNeighbours(Tile tile){
		List<Tile> neighbours = new List<Tile> ();
		for (int x = -1; x <= 1; x++) {
			int cX = tile.gridPosX + x;
			if (cX >= 0 && cX < gridSizeX)
				neighbours.Add (grid [cX, tile.gridPosY]);
		}

		for (int y = -1; y <= 1; y++) {
			int cY = tile.gridPosY + y;
			if (cY >= 0 && cY < gridSizeY)
				neighbours.Add (grid [tile.gridPosX, cY]);
		}
		return neighbours;
	}

	/// <summary>
	/// Converts the position to tile units from the bottom-left corner, subtracts half a tile,
	/// clamps into range and rounds. For a grid at the origin sized (20, 9) with diameter 1, pos
	/// (0.2, 0) becomes (10.2, 4.5), then (9.7, 4.0), giving tile (10, 4). Positions outside the
	/// grid map to the nearest edge tile.
	/// </summary>
	public Tile TileFromPosition(Vector2 pos){
		Vector2 gridOffset = new Vector2 (gridSize.x / 2, gridSize.y / 2);
		Vector2 newPos = pos - (Vector2)transform.position + gridOffset;
		//SCALE
		newPos *= 1f / tileDiameter;
		int x = Mathf.RoundToInt(Mathf.Clamp (newPos.x - tileRadius, 0, gridSizeX-1));
		int y = Mathf.RoundToInt(Mathf.Clamp (newPos.y - tileRadius, 0, gridSizeY-1));

		return grid [x, y];
	}

	/// <summary>
	/// Returns the whole row (hor true) or column through pos, in increasing index order, whether
	/// or not the tiles are walkable.
	/// </summary>
	public List<Tile> GetRow(Vector2 pos, bool hor){
		List<Tile> row = new List<Tile> ();
		Tile tile = TileFromPosition (pos);

		if (hor) {
			for (int x = 0; x < gridSizeX; x++) {
				row.Add (grid [x, tile.gridPosY]);
			}
		} else {
			for (int y = 0; y < gridSizeY; y++) {
				row.Add (grid [tile.gridPosX, y]);
			}
		}

		return row;
	}

	void OnDrawGizmos(){
		Gizmos.DrawWireCube (transform.position, new Vector3 (gridSize.x, gridSize.y));
		if (grid != null && drawGrid) {
			Color walkable = Color.yellow;
			foreach (Tile t in grid) {
				walkable = (t.walkable) ? Color.green : Color.red;
				Gizmos.color = new Color(walkable.r, walkable.g, walkable.b, 0.5f);
				Gizmos.DrawCube ((Vector3)t.worldPos, Vector2.one * (tileDiameter - 0.1f));
			}
		} else if (grid != null){
			// Integer division draws only whole 10 by 9 blocks, so tiles beyond the last full
			// multiple get no outline.
			int gridAmountX = gridSizeX / 10;
			int gridAmountY = gridSizeY / 9;

			Vector2 bottomLeft = (Vector2) transform.position - Vector2.right * gridSize.x / 2 - Vector2.up * gridSize.y / 2;

			for (int x = 0; x < gridAmountX; x++) {
				for (int y = 0; y < gridAmountY; y++) {
					// Each block's centre is its corner plus (5, 4.5), half the block size.
					Vector2 gridStart = new Vector3 (bottomLeft.x + (x * 10), bottomLeft.y + (y * 9)) + new Vector3 (5, 4.5f);
					Gizmos.DrawWireCube (gridStart, new Vector3 (10, 9));
				}
			}
		}
	}

	/// <summary>
	/// Prefers any overlapping collider whose object name contains "Pushable". Otherwise it returns
	/// what the zero-length circle cast hits, or null when nothing is there.
	/// </summary>
	public Transform TileContains(Tile t){		
		Collider2D[] cols = Physics2D.OverlapCircleAll (t.worldPos, tileRadius);
		foreach (var c in cols) {
			if (c.transform.name.Contains ("Pushable")){
				return c.transform;
			}			
		}

		RaycastHit2D hit = Physics2D.CircleCast (t.worldPos, tileRadius, Vector2.zero);
		return hit.transform;
	}

	/// <summary>
	/// Returns the first component of type T found on any collider overlapping the tile, as an
	/// object, or null after logging.
	/// </summary>
	public object TileContainsOfType<T>(Tile t){
		Collider2D[] cols = Physics2D.OverlapCircleAll (t.worldPos, tileRadius);
		for (int i = 0; i < cols.Length; i++) {
			var col = cols [i].GetComponent<T> ();
			if (col != null) {
				return col;
			}
		}
		print ("didnt find anything");
		return null;
	}
}
