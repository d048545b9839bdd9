/*
 * Base class for turn-based enemies built on MovementObject. Setup caches the animator, the player
 * and the GameController, and makes the player the target. PerformMove reads shouldWalk, which the
 * subclasses set in ReserveTile. When shouldWalk is true, the enemy attacks a target that is close
 * enough or walks to reservedTile. Otherwise the enemy skips its turn and clears isPerforming at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : MovementObject
{
    public AudioClip attackSound;
    public int turnsBetweensMoves;
    public int turnsWaited;
    public int dmg;

    //positions
    public Transform target;
    public Transform player;

    [HideInInspector] public bool shouldWalk;

    [HideInInspector] public GameController gameController;
    [HideInInspector] public Animator anim;

    public override void Setup()
    {
        base.Setup();

        anim = GetComponent<Animator>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        target = player;
    }

    public override void PerformMove()
    {
        isPerforming = true;
        anim.SetBool("ShouldWalk", !shouldWalk);
        if (shouldWalk)
        {
            // Under 1.1 units counts as adjacent. A target one unit away orthogonally (1.0) is
            // attacked, while a diagonal one (about 1.41) makes the enemy walk instead.
            if (Vector2.Distance(transform.position, target.position) < 1.1f)
            {
                StartCoroutine(Attack());
            }
            else
            {
                StartCoroutine(WalkToTile(reservedTile, 0));
            }
        }
        else
        {
            isPerforming = false;
        }
    }

    /// <summary>
    /// Plays the sound, applies dmg to the target's Health within the same frame and clears
    /// isPerforming. Subclasses may override it.
    /// </summary>
    public virtual IEnumerator Attack()
    {
        audioManager.PlaySoundNow(attackSound, 0.7f);
        print(transform.name + ": attacking");
        target.GetComponent<Health>().AdjustHealth(dmg);
        isPerforming = false;
        yield break;
    }
}
