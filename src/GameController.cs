using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the turns. The player reserves its step and starts a turn: the other movers reserve their
/// tiles, the player performs its move first, then the others, and the turn is over when none is
/// performing. Also keeps the keys and coins.
/// </summary>
public class GameController : MonoBehaviour {
    public enum TurnState { AwaitingTurn, ReservingTiles, PerformingMoves }
    public TurnState turnState = TurnState.AwaitingTurn;

    public int Keys;
    public int Coins;

    List<MovementObject> executionList = new List<MovementObject>();
    List<Tile> reservedTiles = new List<Tile>();
    PlayerScript player;
    AudioManager audioManager;

    void Awake() {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerScript>();
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    public void StartTurn() {
        StartCoroutine(Turn());
    }

    IEnumerator Turn() {
        // A turn lasts at least a step of the player's, so that one short touch is one turn.
        float end = Time.time + player.speed;
        turnState = TurnState.ReservingTiles;
        audioManager.NewTurn();

        List<MovementObject> movers = new List<MovementObject>(executionList);
        foreach (MovementObject m in movers) {
            m.hasReservedTile = false;
            m.ReserveTile();
        }
        // Path requests are answered frames later.
        while (movers.Exists(m => m != null && !m.hasReservedTile)) yield return null;

        turnState = TurnState.PerformingMoves;
        player.PerformMove();
        while (player.isPerforming && turnState == TurnState.PerformingMoves) yield return null;
        if (turnState != TurnState.PerformingMoves) yield break;

        // A mover that died this turn makes no move; Kill takes it out a frame later.
        foreach (MovementObject m in movers) {
            Health health = (m != null) ? m.GetComponent<Health>() : null;
            if (m != null && (health == null || health.curHealth > 0)) m.PerformMove();
        }
        while (movers.Exists(m => m != null && m.isPerforming) || Time.time < end) yield return null;

        ReleaseTiles();
        turnState = TurnState.AwaitingTurn;
    }

    /// <summary>
    /// Ends the turn at once: nobody else moves.
    /// </summary>
    public void CancelTurn() {
        ReleaseTiles();
        turnState = TurnState.AwaitingTurn;
    }

    /// <summary>
    /// Records the tile a mover will take this turn. Until the turn ends it counts as unwalkable, so
    /// later paths, pushes and boss moves leave it to that mover.
    /// </summary>
    public void ReserveTile(Tile t) {
        reservedTiles.Add(t);
        t.walkable = false;
    }

    void ReleaseTiles() {
        foreach (Tile t in reservedTiles) t.walkable = true;
        reservedTiles.Clear();
    }

    /// <summary>
    /// Collects the active movers other than the player, in scene order.
    /// </summary>
    public void UpdateObjectExecutionList() {
        executionList.Clear();
        foreach (MovementObject m in FindObjectsOfType<MovementObject>()) {
            if (m != player) executionList.Add(m);
        }
    }

    public void Kill(GameObject obj) {
        executionList.Remove(obj.GetComponent<MovementObject>());
        Destroy(obj);
    }

    public void LoadNewScene(string sceneName, float delay) {
        StartCoroutine(LoadAfter(sceneName, delay));
    }

    IEnumerator LoadAfter(string sceneName, float delay) {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Spends a key if there is one, and says whether it did.
    /// </summary>
    public bool AttemptUseKey() {
        if (Keys <= 0) return false;
        Keys--;
        return true;
    }
}
