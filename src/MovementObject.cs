using System.Collections;
using UnityEngine;

/// <summary>
/// Anything that takes part in a turn: it reserves a tile, then performs its move. By default it
/// keeps its tile, unless something such as a push reserved another, and walks there.
/// </summary>
public class MovementObject : MonoBehaviour {
    public Tile reservedTile;
    [HideInInspector] public bool hasReservedTile;
    [HideInInspector] public bool isPerforming;

    // Seconds a unit: a larger value walks slower.
    public float speed = 0.1f;
    public AudioClip moveSound;
    public bool facingRight = true;

    protected Grid grid;
    protected AudioManager audioManager;

    protected virtual void Awake() {
        Setup();
    }

    // Runs from Awake, as some subclasses declare their own Start.
    public virtual void Setup() {
        grid = GameObject.FindGameObjectWithTag("Grid").GetComponent<Grid>();
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    public virtual void ReserveTile() {
        reservedTile = grid.TileFromPosition(transform.position);
        hasReservedTile = true;
    }

    public virtual void PerformMove() {
        isPerforming = true;
        StartCoroutine(WalkToTile(reservedTile));
    }

    /// <summary>
    /// Walks to t after timeOffset seconds. A tile where another mover stands is not entered, unless
    /// it is a block that a push sends on, so an attack never ends with two movers on one tile.
    /// </summary>
    public virtual IEnumerator WalkToTile(Tile t, float timeOffset = 0) {
        isPerforming = true;
        if (timeOffset > 0) yield return new WaitForSeconds(timeOffset);

        Transform occupant = grid.TileContains(t);
        MovementObject other = (occupant != null) ? occupant.GetComponent<MovementObject>() : null;
        if (other != null && other != this && !(other.CompareTag("Pushable") && other.reservedTile != t)) {
            isPerforming = false;
            yield break;
        }

        Vector2 end = t.worldPos;
        if (end.x != transform.position.x && (end.x > transform.position.x) != facingRight) Flip();
        if (end != (Vector2)transform.position) audioManager.PlaySoundNow(moveSound);

        while (((Vector2)transform.position - end).sqrMagnitude > float.Epsilon) {
            transform.position = Vector3.MoveTowards(transform.position, end, 1f / speed * Time.deltaTime);
            yield return null;
        }
        isPerforming = false;
    }

    public void Flip() {
        facingRight = !facingRight;
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }
}
