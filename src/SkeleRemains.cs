/*
 * A countdown that raises a skeleton. On a walkable tile it starts at 3, and each PerformMove
 * lowers the count and shows it. Once a turn finishes with the count at 0, it spawns skelePrefab
 * on its tile under its root transform. It then refreshes the GameController's execution list and
 * removes itself with -1000 health. On an unwalkable tile it removes itself at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkeleRemains : MovementObject
{
    public GameObject skelePrefab;

    public Sprite[] countdownNumbers;
    public SpriteRenderer counter;
    public AudioClip spawnSound;

    GameController gm;

    int countDown = 3;

    // Use this for initialization
    void Start ()
    {
        if(!GameObject.FindGameObjectWithTag("Grid").GetComponent<Grid>().TileFromPosition(transform.position).walkable)
        {
            GetComponent<Health>().AdjustHealth(-1000);
        }
        else
        {
            gm = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
            // countdownNumbers needs at least four sprites, because the count is shown for 3 down
            // to 0.
            counter.sprite = countdownNumbers[countDown];
            StartCoroutine(WaitForTurnFinish());
        }
	}

    public override void PerformMove()
    {
        countDown--;

        if (countDown >= 0)
        {
            counter.sprite = countdownNumbers[countDown];
        }

        StartCoroutine(WaitForTurnFinish());
    }

    IEnumerator WaitForTurnFinish()
    {
        if (gm != null)
        {
            // Waits frame by frame until the turn has ended, so the spawn happens after every move
            // in that turn. The refresh at count 3 runs after the turn in which the remains
            // appeared.
            while (gm.turnState != GameController.TurnState.AwaitingTurn)
            {
                yield return null;
            }

            if (countDown == 0)
            {
                Instantiate(skelePrefab, grid.TileFromPosition(transform.position).worldPos, Quaternion.identity, transform.root);
                gm.UpdateObjectExecutionList();
                GetComponent<Health>().AdjustHealth(-1000);
            }

            if(countDown == 3)
            {
                gm.UpdateObjectExecutionList();
            }
        }
        else
        {
            Debug.LogWarning(transform.name + " couldn't find GameController");
        }
    }
}
