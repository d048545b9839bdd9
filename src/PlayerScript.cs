/*
 * Reads player input while the GameController is awaiting a turn and turns it into one-tile moves.
 * Touch or mouse drags, or the WASD and arrow keys, choose a neighbouring tile. Move then checks
 * that tile and starts a turn. PerformMove decides what happens with whatever occupies the
 * reserved tile: attacking, activating, pushing or simply walking. It cancels the turn when the
 * tile cannot be entered. Holding Escape for half a second loads the Start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerScript : MovementObject
{
    public int dmg;
    public bool overrideMovement;
    public AudioClip attackSound;

    UI ui;

    Camera cam;

    GameController gameController;
    public Transform touchControlsObj;
    bool phoneControls = true;
    /// <summary>
    /// Seconds that Escape must be held. The count goes down only while Escape is held, and it
    /// returns to 0.5 only after a scene load.
    /// </summary>
    float escTimer = 0.5f;

    Vector2 startMousePos;
    Vector2 endMousePos;
    /// <summary>
    /// Delay before the next movement input. It counts down each frame while input is held, and a
    /// move is allowed once it reaches zero.
    /// </summary>
    float keyTimer;

    protected override void Awake()
    {
        base.Awake();
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        ui = GameObject.FindGameObjectWithTag("UI").GetComponent<UI>();
    }

	void Update ()
    {
        // Input is read only between turns, so moves cannot be queued while a turn plays out.
        // overrideMovement blocks all input.
        if (gameController.turnState == GameController.TurnState.AwaitingTurn && !overrideMovement)
        {
            if (phoneControls)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    startMousePos = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
                    touchControlsObj.position = startMousePos;
                }
                else if (Input.GetMouseButton(0))
                {
                    endMousePos = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
                    keyTimer -= Time.deltaTime;
                    // While the button is held, a move fires at most once every 0.02 seconds, and
                    // only when the pointer is more than one unit from the player. Holding the
                    // pointer on the player therefore does nothing.
                    if (keyTimer <= 0 && Vector2.Distance(transform.position, endMousePos) > 1)
                    {
                        keyTimer = 0.02f;
                        touchControlsObj.position = transform.position;
                        // The control turns toward the pointer, and its rounded z angle modulo 360
                        // picks the step. An angle of 0 steps along the player's right axis, 90
                        // up, 180 left and 270 down. Any other angle does not move the player.
                        touchControlsObj.LookAt2DSnapped(endMousePos);
                        switch (Mathf.RoundToInt(touchControlsObj.eulerAngles.z) % 360)
                        {
                            case 0:
                                Move(grid.TileFromPosition(transform.position + transform.right));
                                break;
                            case 90:
                                Move(grid.TileFromPosition(transform.position + transform.up));
                                break;
                            case 180:
                                Move(grid.TileFromPosition(transform.position - transform.right));
                                break;
                            case 270:
                                Move(grid.TileFromPosition(transform.position - transform.up));
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    keyTimer = 0.02F;
                    endMousePos = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
                    touchControlsObj.LookAt2DSnapped(endMousePos);

                    // A tap on the player itself, with both press and release within 0.5 units,
                    // shows the UI and its buttons for five seconds instead of moving.
                    if (Vector2.Distance(endMousePos, transform.position) < 0.5f && Vector2.Distance(startMousePos, endMousePos) < 0.5f)
                    {
                        ui.ShowUITemporarily(5, true);
                    }
                }
            }
            else
            {
                // When a key is held and the delay has run out, the held direction moves the
                // player and the delay resets to 0.02 seconds. Up takes priority, then left, down
                // and right.
                if (Input.anyKey && keyTimer < 0)
                {
                    keyTimer = 0.02f;
                    if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
                    {
                        Move(grid.TileFromPosition(transform.position + transform.up));
                    }
                    else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                    {
                        Move(grid.TileFromPosition(transform.position - transform.right));
                    }
                    else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
                    {
                        Move(grid.TileFromPosition(transform.position - transform.up));
                    }
                    else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                    {
                        Move(grid.TileFromPosition(transform.position + transform.right));
                    }
                }
                else if (Input.anyKey)
                {
                    // Before the delay runs out, only fresh key presses move the player. A tap
                    // moves at once, and a held key repeats only after the 0.35 second delay has
                    // counted down.
                    keyTimer -= Time.deltaTime;

                    if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        Move(grid.TileFromPosition(transform.position + transform.up));
                    }
                    else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        Move(grid.TileFromPosition(transform.position - transform.right));
                    }
                    else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        Move(grid.TileFromPosition(transform.position - transform.up));
                    }
                    else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        Move(grid.TileFromPosition(transform.position + transform.right));
                    }
                }
                else if (!Input.anyKey)
                {
                    // With no key held, the delay returns to 0.35 seconds, which is the wait
                    // before a held key starts repeating.
                    keyTimer = .35f;
                }
            }
            if(Input.GetKey(KeyCode.Escape))
            {
                escTimer -= Time.deltaTime;
                if(escTimer <= 0)
                {
                    SceneManager.LoadScene("Start");
                    escTimer = 0.5f;
                }
            }
        }
    }

    public void Move(Tile t)
    {
        // A tile is accepted if it is walkable or if it holds an Activator. Otherwise the input is
        // ignored and no turn starts.
        if (t.walkable || (grid.TileContains(t) != null && grid.TileContains(t).tag == "Activator"))
        {
            // Any UI display is closed before the turn begins.
            ui.showingUI = false;
            reservedTile = t;
            gameController.StartTurn();
        }
    }

    public override void PerformMove()
    {
        isPerforming = true;
        Transform obstacleInTile = grid.TileContains(reservedTile);

        if (obstacleInTile != null)
        {
            // Entering the tile is allowed unless the occupant is on the Unwalkable layer. The
            // Pushable case below can overrule this.
            bool shouldMove = (obstacleInTile.gameObject.layer != LayerMask.NameToLayer("Unwalkable"));
            switch (obstacleInTile.tag)
            {
                // Enemy hits fall through to the walk-or-cancel step, so whether the player also
                // walks into the tile depends on the enemy's layer.
                case "Enemy":
                    StartCoroutine(Attack(obstacleInTile.GetComponent<Health>()));
                    break;
                // Boss hits never move the player. They clear isPerforming at once and return
                // before the walk-or-cancel step, so the turn is not cancelled.
                case "Boss":
                    StartCoroutine(Attack(obstacleInTile.GetComponent<Health>()));
                    isPerforming = false;
                    return;
                case "Activator":
                    obstacleInTile.GetComponent<Activator>().Activate();
                    break;
                case "Pushable":
                    // The player follows only if the push chain reports that the block moved. The
                    // push is made from the tile the player stands on.
                    shouldMove = obstacleInTile.GetComponent<Pushable>().AttemptPush(grid.TileFromPosition(transform.position));
                    break;
                default:
                    break;
            }
            if (shouldMove)
            {
                StartCoroutine(WalkToTile(reservedTile, 0f));
            }
            else
            {
                // The turn is cancelled when the tile cannot be entered. Any activation above has
                // already happened by this point.
                gameController.CancelTurn();
                isPerforming = false;
            }
        }
        else
        {
            StartCoroutine(WalkToTile(reservedTile, 0f));
        }
    }

    /// <summary>
    /// Queues the attack sound rather than playing it at once, then applies dmg to the given
    /// Health.
    /// </summary>
    private IEnumerator Attack(Health thingToAttack)
    {
        audioManager.QueueSound(attackSound);
        print("Player: attacking");
        thingToAttack.AdjustHealth(dmg);
        yield break;
    }

    public override IEnumerator WalkToTile(Tile t, float timeOffset = 0)
    {
        return base.WalkToTile(t, timeOffset);
    }
}
