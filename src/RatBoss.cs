/*
 * Runs a rat boss that, on alternate turns, charges along its row or column toward the player and
 * damages the player on any tile it passes. Between charges it stays where it is. ReserveTile
 * chooses the path and must run before PerformMove in a turn, because PerformMove reads the
 * shouldMove and walkTiles it leaves behind. Update watches the boss's health and, on each change,
 * hides health pegs, flashes the sprite, spawns rats at set health values and loads the next scene
 * at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class RatBoss : MovementObject {

    public GameObject ratPrefab;
    public bool shouldMove;

    Transform player;
    Health health;
    Animator anim;
    GameController gameController;

    public int maxWalkDist = 4;

    List<Transform> spawnpoints = new List<Transform>();

    List<Tile> walkTiles = new List<Tile>();

    int oldHealth = 10;

    public List<GameObject> healthPegs = new List<GameObject>();


	void Start () {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        health = GetComponent<Health>();
        anim = GetComponent<Animator>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        spawnpoints.AddRange(Extensions.FindComponentsWithTag<Transform>("SpawnPoint"));
	}

    public override void ReserveTile() {
        // The animator gets the value from before the toggle, so its ShouldMove is true on the
        // turns when the boss stays put.
        anim.SetBool("ShouldMove", shouldMove);
        shouldMove = !shouldMove;

        if (shouldMove) {
            Vector2 dir = transform.GetSnappedDirection2D(player.position, false);
            bool isHorizontal = (dir.x != 0);
            // Only the sign along the chosen axis is kept: 1 or -1.
            int direction = (isHorizontal) ? Mathf.RoundToInt(dir.x) : Mathf.RoundToInt(dir.y);

            walkTiles.Clear();

            // if horizontal, give all tiles of same y layer
            List<Tile> tiles = grid.GetRow(transform.position, isHorizontal);

            // if direction == 1, reverse list (same as tiles[1, 2, 3, 4] to tiles[4, 3, 2, 1])
            if (direction == 1) {
                // The walk loop goes from the boss's index toward higher indices, so this reversal
                // picks the charge direction.
                tiles.Reverse();
            }

            // add tiles to list until we reach a wall
            Tile thisTile = grid.TileFromPosition(transform.position);
            // If the boss's tile is not in the row, IndexOf gives -1 and the loop collects from
            // index 0.
            int index = tiles.IndexOf(thisTile);

            for (int i = 0; i < tiles.Count; i++) {
                Tile t = tiles[i];

                if (i >= index) {
                    // The boss's own tile counts at distance 0, so with maxWalkDist 4 the path
                    // holds at most five tiles. It stops before the first unwalkable tile.
                    if (!t.walkable || (i - index) > maxWalkDist) {
                        break;
                    }
                    else {
                        walkTiles.Add(t);
                    }
                }
            }

            reservedTile = walkTiles.LastItem(0);
        }

        // This is set on resting turns as well. reservedTile then keeps its value from the last
        // charge.
        hasReservedTile = true;
    }

    public override void PerformMove() {
        isPerforming = true;
        StartCoroutine(WalkToTile(reservedTile));

        // Damage is applied as soon as the walk starts, for every path tile the player occupies,
        // without waiting for the boss to arrive.
        if (shouldMove) {
            foreach (Tile t in walkTiles) {
                Transform occupant = grid.TileContains(t);
                if (occupant != null && occupant == player) {
                    player.GetComponent<Health>().AdjustHealth(-1);
                }
            }
        }

        isPerforming = false;
    }

    private void Update() {
        // Any change to health, up or down, triggers a peg update.
        if (health.curHealth != oldHealth) {
            UpdateHealthPegs();
        }

        oldHealth = health.curHealth;
    }

    private void UpdateHealthPegs() {
        // Each health point has two pegs. For example, dropping to 4 hides pegs 8 and 9.
        if (health.curHealth * 2 <= healthPegs.Count - 1) {
            healthPegs[health.curHealth * 2].SetActive(false);
            healthPegs[health.curHealth * 2 + 1].SetActive(false);
        }

        Blink();

        // Only these exact values act, so losing several points at once can skip a rat spawn.
        switch (health.curHealth) {
            case 4:
                SpawnRats(1);
                break;

            case 2:
                SpawnRats(2);
                break;

            case 0:
                gameController.LoadNewScene("Castle Basement", 2f);
                break;
        }
    }

    void SpawnRats(int amount) {
        // spawn at random spamwpoint

        spawnpoints.ShuffleList();

        for (int i = 0; i < amount; i++) {
            // Occupied spawn points are skipped with no retry, so fewer rats than asked for may
            // appear.
            if (grid.TileContains(grid.TileFromPosition(spawnpoints[i].position)) == null) {
                Instantiate(ratPrefab, spawnpoints[i].position, Quaternion.identity, transform.root);
            }
        }

        StartCoroutine(WaitForTurnFinish());
    }

    IEnumerator WaitForTurnFinish() {
        if (gameController != null) {
            while (gameController.turnState != GameController.TurnState.AwaitingTurn) {
                yield return null;
            }

            // Once the current turn is over, the controller's execution list is rebuilt after the
            // new rats exist.
            gameController.UpdateObjectExecutionList();
        }
    }

    public void Blink() {
        StartCoroutine(_Blink());
    }

    IEnumerator _Blink() {
        // The animator is turned off for 0.1 seconds while the hit sprite is shown, then turned
        // back on.
        anim.enabled = false;
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        sr.sprite = sr.sprite.CreateHitSprite(new Vector2(0.5f, 0.2f), 16);

        yield return new WaitForSeconds(0.1f);
        anim.enabled = true;
    }
}
