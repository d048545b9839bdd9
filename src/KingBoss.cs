using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingBoss : MovementObject {

    public Transform player;
    public List<Tile> attackTiles = new List<Tile>();

    public GameObject debrisPrefab;

    bool shouldGroundAttack = false;
    bool shouldLongAttack = false;

    bool shouldMove = true;
    bool moveToPlayer = true;

    public AudioClip groundAtkSFX;

    Animator anim;
    GameController gameController;

    public override void Setup() {
        base.Setup();

        anim = GetComponent<Animator>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    /// <summary>
    /// Attacks are telegraphed. A turn that detects a chance only arms the attack and sets the
    /// animator flags, and the next turn carries it out. That gives the player one turn to dodge.
    /// </summary>
    public override void PerformMove() {
        // reset animations in any case
        anim.SetBool("ShouldGroundAttack", false);

        anim.SetBool("ShouldLongAttack", false);
        anim.SetBool("LongAttack", false);
        anim.SetBool("GroundAttack", false);

        // used to block any function actions through other object functions - e.g. when being pushed
        isPerforming = true;  

        // the player from the bosses perspective
        Vector2 dirToPlayer = transform.GetDirection2D(player.position);
        Vector2 dirToPlayerSnapped = transform.GetSnappedDirection2D(player.position, true);

        // perform an attack last step so we can inflict damage at the right moment
        if (shouldGroundAttack) {
            shouldMove = false;
            GroundAttack();
        }
        else if (shouldLongAttack) {
            shouldMove = false;
            LongAttack();
        }
        else {
            shouldMove = true;
        }

        // reset approved attacks
        shouldGroundAttack = false;
        shouldLongAttack = false;

        // if we haven't approved an attack last turn
        if (shouldMove) {
            // ready a ground attack if possible
            if (ShouldGroundAttack()) {
                shouldGroundAttack = true;
            }
            // if theres no groundAttack, ready a specific attack depending on the player position
            else if (ShouldLongAttack(dirToPlayer, dirToPlayerSnapped)) {    
                // approve attack
                shouldLongAttack = true;

                // all tiles the boss should attack
                attackTiles.Clear();
                attackTiles.AddRange(AttackTilesByDir(dirToPlayerSnapped, ShouldDiagonalAttack(dirToPlayer)));
            }
            // if theres no attack in any direction, either attack or go toward the player every other turn
            else {
                // With no attack available, the boss walks only on every other idle turn.
                moveToPlayer = !moveToPlayer;
                if (moveToPlayer) GoTowardsPlayer();
            }
        }

        anim.SetBool("ShouldLongAttack", shouldLongAttack);
        anim.SetBool("ShouldGroundAttack", shouldGroundAttack);
        isPerforming = false;
    }

    List<Tile> AttackTilesByDir(Vector2 snappedDir, bool diagonal) {
        List<Tile> ts = new List<Tile>();

        // GetDirection2D returns direction between playerPos and thisPos
        // we want the player to be attacked, so we use the inverse of this

        Tile thisTile = grid.TileFromPosition(transform.position);
        // A sentinel far off the grid, so the loop always runs at least once.
        Tile lastTile = new Tile(true, new Vector2(1000, -1000), 0, 0);

        // Steps toward the player one tile at a time until TileFromPosition returns the same tile
        // twice, which happens when the ray clamps at the grid edge. Walls are not checked here;
        // LongAttack trims the list at the first wall instead.
        while(thisTile.worldPos != lastTile.worldPos) { 
            ts.Add(thisTile);
            
            lastTile = thisTile;
            thisTile = grid.TileFromPosition(thisTile.worldPos - snappedDir);
        }

        return ts;
    }

    public void GroundAttack() {
        audioManager.PlaySoundNow(groundAtkSFX, 1f);

        anim.SetBool("GroundAttack", true);

        List<Tile> groundTiles = grid.GetAllNeighbours(grid.TileFromPosition(transform.position));

        // we want the debris to fly up after the boss attacks
        SpawnDebrisWait(groundTiles, 0.35f);

        // Adjacency is checked again at strike time, so a player who stepped away during the
        // wind-up takes no damage.
        if (ShouldGroundAttack()) {
            player.GetComponent<Health>().AdjustHealth(-1);
        }

        hasReservedTile = true; // used to force external movement to swap position with boss instead of moving towards the boss
        isPerforming = false;   // used to pause other object scripts though functions - e.g. when pushed
    }

    public void LongAttack() {
        anim.SetBool("LongAttack", true);

        bool didHitWall = false;

        // The loop walks a copy so tiles can be removed from the list. The first unwalkable tile
        // and every tile beyond it are dropped, so the boss charges up to the tile just before the
        // wall.
        foreach (Tile t in attackTiles.ToArray()) {
            if (!didHitWall) {
                if (grid.TileContains(t) == player) {
                    player.GetComponent<Health>().AdjustHealth(-1);
                }

                if (!t.walkable) {
                    didHitWall = true;
                    attackTiles.Remove(t);
                }
            }
            // remove all tiles past a non walkable tile
            else {
                attackTiles.Remove(t);
            }
        }

        // offset the boss movement a bit so it syncs up with the attack animation
        StartCoroutine(WalkToTile(attackTiles.LastItem(0), 0.02f));

        SpawnDebris(attackTiles);

        hasReservedTile = true;
        isPerforming = false;
    }

    void GoTowardsPlayer() {
        anim.SetBool("Walk", true);

        Tile t = grid.TileFromPosition(transform.position);
        List<Tile> ns = grid.GetNeighbours(t);
        // Neighbours are sorted nearest-to-player first. If no neighbour is walkable, the boss
        // stays on its current tile.
        ns.Sort((a, b) => Vector3.Distance(player.GetPosition(), a.worldPos).CompareTo(Vector3.Distance(player.GetPosition(), b.worldPos)));

        foreach (Tile n in ns) {
            if (n.walkable) {
                reservedTile = n;
                break;
            }
            else {
                reservedTile = t;
            }
        }

        StartCoroutine(WalkToTile(reservedTile));
    }

    bool ShouldGroundAttack() {
        List<Tile> neighbours = grid.GetAllNeighbours(grid.TileFromPosition(transform.position));

        foreach (Tile n in neighbours) {
            if (grid.TileContains(n) == player) {
                return true;
            }
        }

        return false;
    }

    bool ShouldDiagonalAttack(Vector2 dir) {
        // An exact 45-degree direction. This only holds when the player is the same number of
        // tiles away on both axes.
        return Mathf.Abs(dir.x) == Mathf.Abs(dir.y);
    }

    bool ShouldCrossAttack(Vector2 dir, Vector2 snappedDir) {
        // True only when the player lies on a straight row or column, so the unsnapped direction
        // already matches the snapped one.
        return dir == snappedDir;
    }

    bool ShouldLongAttack(Vector2 dirToPlayer, Vector2 dirToPlayerSnapped) {
        return ShouldCrossAttack(dirToPlayer, dirToPlayerSnapped) || ShouldDiagonalAttack(dirToPlayer);
    }

    void SpawnDebrisWait(List<Tile> tiles, float wait) {
        StartCoroutine(_SpawnDebrisWait(tiles, wait));
    }

    IEnumerator _SpawnDebrisWait(List<Tile> tiles, float wait) {
        yield return new WaitForSeconds(wait);
        SpawnDebris(tiles);
    }

    void SpawnDebris(List<Tile> tiles) {
        foreach (Tile t in tiles) {
            Instantiate(debrisPrefab, t.worldPos, Quaternion.identity, transform.root);
        }
    }

    public void OnDrawGizmos() {
        if (attackTiles != null) {
            for (int i = 0; i < attackTiles.Count; i++) {
                Gizmos.color = Color.red;
                if (i == 0) {
                    Gizmos.DrawLine(transform.position, attackTiles[i].worldPos);
                }
                else {
                    Gizmos.DrawLine(attackTiles[i - 1].worldPos, attackTiles[i].worldPos);
                }
            }
        }
    }

    float overrideSpeed = 0;
    public override IEnumerator WalkToTile(Tile t, float timeOffset = 0) {
        if (timeOffset == 0) {
            overrideSpeed = speed;
        }
        else {
            overrideSpeed = timeOffset;
        }

        audioManager.PlaySoundNow(moveSound);

        // flip when moving in a different xDir
        bool goingRight = transform.position.x < t.worldPos.x;
        if (goingRight && !facingRight) {
            Flip();
        }
        else if (!goingRight && facingRight) {
            Flip();
        }

        Vector2 end = t.worldPos;
        float sqrRemainingDistance = ((Vector2)transform.position - end).sqrMagnitude;

        while (sqrRemainingDistance > float.Epsilon) {
            // overrideSpeed is seconds per unit, so a larger speed value means slower movement.
            transform.position = Vector3.MoveTowards(transform.position, end, 1f / overrideSpeed * Time.deltaTime);
            sqrRemainingDistance = ((Vector2)transform.position - end).sqrMagnitude;
            yield return null;
        }

        anim.SetBool("ShouldLongAttack", false);
        anim.SetBool("ShouldGroundAttack", false);

        anim.SetBool("LongAttack", false);
        anim.SetBool("GroundAttack", false);
        anim.SetBool("Walk", false);

        isPerforming = false;
    }


    public void Blink() {
        StartCoroutine(_Blink());
    }

    IEnumerator _Blink() {
        anim.enabled = false;
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        sr.sprite = sr.sprite.CreateHitSprite(new Vector2(0.5f, 0.2f), 16);

        yield return new WaitForSeconds(0.1f);
        anim.enabled = true;
    }

    public void OnDeath() {
        transform.position = transform.root.position;
        anim.SetTrigger("Dead");
        gameController.LoadNewScene("Credits", 7);
    }

}
