/*
 * Runs a boss that, on each turn, either winds up an attack, lands the attack it wound up, or
 * steps to its reserved tile. PerformMove checks isAttacking first, so an attack started on one
 * turn lands on the next. The floor attack covers the eight surrounding tiles, and the long attack
 * runs along a row or column until it reaches a blocked tile. Damage is dealt only if the player
 * is still in range when the attack lands. Health pegs are hidden as health falls, and death loads
 * another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SkeleBoss : MovementObject {
	public GameObject debrisPrefab;
	public GameObject remainsPrefab;
	public AudioClip woundedSfx;
	public AudioClip aboutToHitSfx;
	public AudioClip longAttackSfx;
	public AudioClip floorAttackSfx;

	private string curAttack;
	private bool isAttacking;
	private Animator anim;

	private PlayerScript player;

	private GameController gameController;

	private List<Transform> spawnpoints = new List<Transform>();
	public List<GameObject> healthPegs = new List<GameObject>();

	void Start () {
		anim = GetComponent<Animator> ();
		player = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerScript>();
		
		gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();
		
		spawnpoints.AddRange (Extensions.FindComponentsWithTag<Transform> ("SpawnPoint"));
	}

	/// <summary>
	/// The floor attack is checked before the long attack, so it wins when both apply.
	/// </summary>
	public override void PerformMove(){
		isPerforming = true;
		if (isAttacking) {
			FinishAttack ();
		} else if (ShouldFloorAttack) {
			StartAttack ("FloorAttack");
		} else if (ShouldLongAttack) {
			StartAttack ("LongAttack");
		} else {
			StartCoroutine (WalkToTile (reservedTile, 0.0f));
		}
	}

	/// <summary>
	/// While attacking, the boss reserves its own tile. Otherwise it takes the first walkable tile
	/// from GetNeighbours sorted by distance to the player. That list includes the current tile, so
	/// staying put wins when the boss is already nearest.
	/// </summary>
	public override void ReserveTile(){
		Tile curTile = grid.TileFromPosition (transform.position);
		if (isAttacking) {
			reservedTile = curTile;
			hasReservedTile = true;
		} else {
			anim.SetTrigger ("AttackDone");

			List<Tile> neighbours = grid.GetNeighbours (curTile);
			neighbours.Sort (delegate (Tile a, Tile b) {
				return Vector3.Distance (player.GetPosition(), a.worldPos).CompareTo (Vector3.Distance (player.GetPosition(), b.worldPos));	
			});

			// Each unwalkable tile met before the first walkable one resets the choice to the
			// current tile, so if none is walkable the boss stays where it is.
			foreach (Tile t in neighbours)
				if (t.walkable) {
					reservedTile = t;
					break;
				} else {
					reservedTile = curTile;
				}

			hasReservedTile = true;
		}
	}

	#region Attack Calculation
	
	#region Trigger Attack
	private void StartAttack(string attack){
		curAttack = attack;
		isAttacking = true;
		anim.SetTrigger ("Start" + attack);
		isPerforming = true;
		audioManager.PlaySoundNow (aboutToHitSfx, 0.7f);
		// WaitForAnimation clears isPerforming after the one-second wind-up.
		StartCoroutine (WaitForAnimation (1));
	}

	private void FinishAttack(){
		isAttacking = false;
		anim.SetTrigger ("Finish" + curAttack);
		isPerforming = true;
		// isPerforming clears after 0.21 seconds, but the attack below and its damage apply
		// immediately.
		StartCoroutine (WaitForAnimation (0.21f));

		switch (curAttack) {
			case "FloorAttack":
				FloorAttack ();
				break;
			case "LongAttack":
				LongAttack ();
				break;
			default:
				Debug.LogWarning ("Just how dude?");
			break;
		}
	}
	#endregion

	#region Perform Attack
	private void FloorAttack(){
		audioManager.PlaySoundNow (floorAttackSfx, 0.7f);
		List<Tile> tiles = grid.GetAllNeighbours (grid.TileFromPosition (transform.position));
		SpawnDebris (tiles);

		if (ShouldFloorAttack)
			player.GetComponent<Health> ().AdjustHealth (-1);
	}

	private void LongAttack(){
		audioManager.PlaySoundNow (longAttackSfx, 0.7f);
		List<Tile> tiles = new List<Tile>();
		Vector2 dir = transform.GetSnappedDirection2D (player.GetPosition(), false);
		bool hor = (dir.x != 0);
		// A row is used when dir has any x component, and side is dir's rounded component along
		// that axis.
		int side = (hor) ? Mathf.RoundToInt(dir.x) : Mathf.RoundToInt(dir.y);

		List<Tile> row = grid.GetRow (transform.position, hor);
		// When side is 1 the row is reversed, so the tiles taken from the boss's own index onward
		// run toward index 0. Otherwise they run toward the highest index.
		if (side == 1)
			row.Reverse ();

		Tile curTile = grid.TileFromPosition (transform.position);
		int off = row.IndexOf(curTile);

		for (int i = 0; i < row.Count; i++) {
			Tile t = row [i];
			// Tiles are taken from the boss's own tile onward, stopping at the first unwalkable
			// tile, which is not included.
			if (i >= off) {
				if (!t.walkable)
					break;
				tiles.Add (t);
			}
		}

		SpawnDebris (tiles);

		// The range check here covers the boss's entire row and column, not just the tiles that
		// received debris.
		if (ShouldLongAttack)
			player.GetComponent<Health> ().AdjustHealth (-1);
		
	}
	#endregion
	#endregion

	#region Damage and Death
	public void GetHurt(){
		audioManager.PlaySoundFullVolume (woundedSfx);
		// The peg index is the current health value. For example, with curHealth 2 this hides peg
		// 2.
		healthPegs[GetComponent<Health> ().curHealth].SetActive(false);
		Blink ();
	}
	#endregion

	#region General methods
	IEnumerator WaitForAnimation(float time) {
		yield return new WaitForSeconds (time);
		isPerforming = false;
	}

	private void SpawnDebris(List<Tile> tiles){
		foreach (Tile t in tiles) {
			Instantiate (debrisPrefab, t.worldPos, Quaternion.identity, transform.root);
		}
	}

	/// <summary>
	/// Shuffles the spawn points and places up to amount remains on those not at the player's
	/// position. It then waits for the turn system and refreshes the game controller's execution
	/// list.
	/// </summary>
	public void SpawnRemains(int amount){
		Extensions.ShuffleList (spawnpoints);
		foreach (var sp in spawnpoints) {
			if (sp.position != player.GetPosition ()) {
				if (amount <= 0) break;
				Instantiate (remainsPrefab, sp.position, Quaternion.identity, transform.root);
				amount--;
			}
		}

		StartCoroutine (WaitForTurnFinish ());
	}

	IEnumerator WaitForTurnFinish(){
		// Checks once per frame until the turn state is AwaitingTurn.
		if (gameController != null) {
			while (gameController.turnState != GameController.TurnState.AwaitingTurn)
				yield return null;
			gameController.UpdateObjectExecutionList ();
		}
	}
	#endregion

	#region Use
	/// <summary>
	/// Returns true when TileContains reports a Player-tagged object on one of the eight
	/// surrounding tiles.
	/// </summary>
	bool ShouldFloorAttack {
		get {
			List<Tile> tiles = grid.GetAllNeighbours (grid.TileFromPosition (transform.position));
			foreach (Tile t in tiles) {
				if (grid.TileContains (t) != null && grid.TileContains (t).CompareTag ("Player"))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Scans the full row and column through the boss with no line-of-sight check. The boss's own
	/// tile appears in both lists.
	/// </summary>
	bool ShouldLongAttack{
		get {
			List<Tile> row = new List<Tile> ();
			row.AddRange(grid.GetRow (transform.position, true));
			row.AddRange(grid.GetRow (transform.position, false));

			foreach (Tile t in row) {
				if (grid.TileContains (t) != null && grid.TileContains (t).CompareTag ("Player"))
					return true;
			}
			return false;
		}
	}
	#endregion

	public void Blink(){ StartCoroutine (_Blink ()); }
	IEnumerator _Blink(){
		// The animator is disabled so it doesn't replace the hit sprite before it is re-enabled
		// 0.1 seconds later.
		anim.enabled = false;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		sr.sprite = sr.sprite.CreateHitSprite (new Vector2(0.5f, 0.2f), 16);
		yield return new WaitForSeconds (0.1f);
		anim.enabled = true;
	}

	public void OnDeath(){
		gameController.LoadNewScene ("Castle", 5);
	}
}
