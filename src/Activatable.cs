/*
 * Gives a grid object switchable behaviour: an on/off state, an optional key lock, sounds, an
 * onActivation event, and helpers that change whether its tile is walkable, push a tile occupant
 * onto a free tile, or damage it. AttemptActivate is the entry point, called from an Activator,
 * which Awake adds to the object itself when selfActivated is set. Grid, GameController and
 * AudioManager are found by tag in Awake, so those tagged objects must exist before any other
 * method runs. The push and chandelier kill paths are coroutines that wait on the controller's
 * turn state before touching the occupant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Activatable : MonoBehaviour {

    public bool requiresKey = false;
    public bool selfActivated = false;
    public bool singleActivation = false;
    public bool startsActivated = false;
    public AudioClip unlockSound;
    public AudioClip onSound;
    public AudioClip offSound;
    public UnityEvent onActivation;

    bool hasBeenActivated = false;
    bool isOn = false;

    Grid grid;
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public GameController gameController;
    [HideInInspector]
    public AudioManager audioManager;

    public AudioClip animationActivatedSFX;

    public virtual void Awake() {
        grid = GameObject.FindGameObjectWithTag("Grid").GetComponent<Grid>();
        anim = GetComponent<Animator>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();

        // The added Activator lists this component as its target, so this object toggles itself.
        if (selfActivated) {
            Activator activator = gameObject.AddComponent<Activator>();
            activator.toActivate.Add(this);
        }

        if (requiresKey)
            anim.SetBool("Locked", true);

        // This runs after the lookups above, because AttemptActivate uses the audio manager and,
        // for locked objects, the game controller.
        if (startsActivated) AttemptActivate();
    }

    public virtual void Update() {
        // The object's name decides which animator bool is kept in sync every frame.
        if (transform.name.Contains("Rising Pillar") || transform.name.Contains("Rising Spike")) {
            anim.SetBool("isOn", isOn);
        }
        else if (transform.name.Contains("Locked")){
            anim.SetBool("Locked", requiresKey);
        }
    }

    public virtual void AttemptActivate() {
        if (singleActivation && hasBeenActivated) {
            return;
        }

        // Because of short-circuiting, a key is only asked for when the object is locked.
        // Unlocking clears the lock but does not toggle isOn.
        if (requiresKey && gameController.AttemptUseKey()) {
            print("UNLOCKING: " + transform.name);
            audioManager.PlaySoundNow(unlockSound, 1f);
            anim.SetBool("Locked", false);
            anim.SetTrigger("Activate");
            requiresKey = false;

            if (onActivation != null) onActivation.Invoke();
        }
        // return from function if activatable needs key and no key is available
        else {
            // With no key available, this returns before hasBeenActivated is set, so a single-use
            // lock can still be opened later.
            if (requiresKey) return;

            if (!requiresKey) {
                if (anim != null) {
                    anim.SetTrigger("Activate");
                }

                // Each unlocked activation flips the state, so pairs of calls cancel out.
                isOn = !isOn;
                audioManager.QueueSound((isOn) ? onSound : offSound);
                if (onActivation != null) onActivation.Invoke();
            }
        }

        hasBeenActivated = true;
    }

    bool wasWalkable;

    /// <summary>
    /// The first value passed in is kept only while hasBeenActivated is false. That also covers a
    /// call from onActivation during the first AttemptActivate, which sets the flag only after
    /// invoking the event. Example: startsWalkable true gives MakeWalkable(false) and stores false,
    /// and the next later call gives MakeWalkable(true).
    /// </summary>
    public void WalkableOnOff(bool startsWalkable) {
        PushObjectsAway();
        if (!hasBeenActivated) wasWalkable = startsWalkable;

        MakeWalkable(!wasWalkable);
        wasWalkable = !wasWalkable;
    }

    /// <summary>
    /// Flips the objects walkable option. Also pushes away any tile occupants to a neighbour.
    /// </summary>
    public void MakeWalkable(bool isWalkable) {
        print("Making: " + transform.name + " walkable: " + isWalkable);
        Collider2D col = GetComponent<Collider2D>();
        // A walkable object has its collider turned off and its layer set to Default. An
        // unwalkable one keeps its collider and moves to the Unwalkable layer.
        if (col != null) col.enabled = !isWalkable;
        gameObject.layer = (isWalkable) ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Unwalkable");

        // The grid is rebuilt only after the collider and layer have changed, so the rebuild sees
        // the new state.
        grid.CreateGrid();
        PushObjectsAway();
    }

    /// <summary>
    /// Pushes away any tile occupant to an adjacent tile
    /// </summary>
    void PushObjectsAway() {
        // Unity cannot start a coroutine on an inactive object, so inactive objects skip the push.
        if (!gameObject.activeInHierarchy) return;
        // Chandelier and Pushable objects delay the push until the turn has finished. All others
        // wait a single frame.
        StartCoroutine(PushWait(transform.name.Contains("Chandelier") || transform.name.Contains("Pushable")));
    }

    // a custom wait time is necessary, otherwise the player might have just moved into this tile, and that situation would cause a double-live-tile bug
    IEnumerator PushWait(bool waitForTurn) {
        if (waitForTurn) {
            if (gameController != null) {
                while (gameController.turnState != GameController.TurnState.AwaitingTurn) {
                    yield return null;
                }
            }
        }
        else {
            yield return null;
        }

        Tile thisTile = grid.TileFromPosition(transform.position);
        MovementObject tileInhabitant = grid.TileContainsOfType<MovementObject>(thisTile) as MovementObject;
        if (tileInhabitant != null) {
            // The override is used only if the tile one step from this object in that direction is
            // walkable. The occupant is then moved by that offset from its own position, and its
            // reserved tile is updated to match.
            if (overridePushDir != Vector2.zero && grid.TileFromPosition((Vector2)transform.position + overridePushDir).walkable) {
                Vector2 targetPos = (Vector2)tileInhabitant.transform.position + overridePushDir;
                tileInhabitant.reservedTile = grid.TileFromPosition(targetPos);
                tileInhabitant.transform.position = targetPos;
                yield break;
            }

            List<Tile> ns = grid.GetNeighbours(thisTile);
            for (int i = 0; i < ns.Count; i++) {
                // Otherwise the occupant goes to the first neighbour, in GetNeighbours order, that
                // holds nothing.
                if (grid.TileContains(ns[i]) == null) {
                    tileInhabitant.reservedTile = ns[i];
                    tileInhabitant.transform.position = tileInhabitant.reservedTile.worldPos;
                    yield break;
                }
                // if we are free, push
                // if there is something in the way, jump to the next neighbour
            }

            Debug.LogWarning("No neighbour tile was free");
        }
    }

    /// <summary>
    /// Left at zero, pushes use the neighbour search instead.
    /// </summary>
    public Vector2 overridePushDir = Vector2.zero;

    /// <summary>
    /// The grid is rebuilt first so tile contents are current. A non-player occupant with Health
    /// loses 1 at once. A chandelier with no such occupant waits for the turn to end and then
    /// damages whoever is standing there, the player included.
    /// </summary>
    public void KillObjects() {
        grid.CreateGrid();
        Tile thisTile = grid.TileFromPosition(transform.position);
        MovementObject tileInhabitant = grid.TileContainsOfType<MovementObject>(thisTile) as MovementObject;
        Health tileInhabitantHealth = (tileInhabitant != null) ? tileInhabitant.GetComponent<Health>() : null;

        if (tileInhabitantHealth != null && tileInhabitant.tag != "Player") {
            tileInhabitantHealth.AdjustHealth(-1);
        }
        else if (transform.name.Contains("Chandelier")) {
            StartCoroutine(KillWait());
        }
    }

    IEnumerator KillWait() {
        if (gameController != null) {
            while (gameController.turnState != GameController.TurnState.AwaitingTurn) {
                yield return null;
            }
        }

        Tile thisTile = grid.TileFromPosition(transform.position);
        MovementObject tileInhabitant = grid.TileContainsOfType<MovementObject>(thisTile) as MovementObject;
        Health tileInhabitantHealth = (tileInhabitant != null) ? tileInhabitant.GetComponent<Health>() : null;

        if (tileInhabitantHealth != null) {
            tileInhabitantHealth.AdjustHealth(-1);
        }
    }


    public void AddKey() {
        gameController.Keys++;
    }

    public void PlayExtraSFX() {
        // Played at a fixed volume of 0.3.
        audioManager.PlaySoundNow(animationActivatedSFX, 0.3f);
    }

    public void LoadSceneByName(string sceneName) {
        SceneManager.LoadScene(sceneName);
    }

    public void Quit() {
        Application.Quit();
    }
}
