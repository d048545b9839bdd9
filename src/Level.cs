/*
 * Manages one resettable level instance. RunStart places the player and finds the
 * NonReloadingObject child. It then makes an inactive clone of the whole level to serve as a spare
 * copy. SetLevelActive switches a level on or off and moves the player to its start position when
 * it turns on. TransferNonReloadingObjectsTo copies the persistent child into another level. Every
 * RunStart and activation change asks the GameController to refresh its object execution list.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    public GameObject nonReloadingObj;
    public Vector2 playerStartPos;
    Transform player;
    [HideInInspector] public Level duplicate;
    public bool isBossLevel;
    GameController gameController;

    public void RunStart()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        player.position = playerStartPos;

        // A child named NonReloadingObject takes precedence over the inspector value. When there
        // is no such child, the inspector value is kept.
        Transform nonReloadingObjTransform = transform.Find("NonReloadingObject");
        if (nonReloadingObjTransform != null)
            nonReloadingObj = nonReloadingObjTransform.gameObject;

        if (nonReloadingObj == null)
            print(transform.name + " has no non reloading obj");

        // The clone copies the level as it stands at this moment and is kept hidden.
        // playerStartPos is assigned to it again explicitly, and RunStart is not called on it
        // here.
        duplicate = Instantiate(gameObject, transform.position, Quaternion.identity).GetComponent<Level>();
        duplicate.playerStartPos = playerStartPos;
        duplicate.gameObject.SetActive(false);

        gameController.UpdateObjectExecutionList();
    }

    public void SetLevelActive(bool isActive, Vector2 pStartPos = default(Vector2))
    {
        // A zero vector means that no new start position was given. As a result, a start position
        // at the origin cannot be passed in through this parameter.
        if(pStartPos != default(Vector2))
        {
            playerStartPos = pStartPos;
        }

        if(isActive)
        {
            player.position = playerStartPos;
        }

        gameObject.SetActive(isActive);
        gameController.UpdateObjectExecutionList();

        // Boss levels call PlayMusic(false) on the AudioManager on every activation change,
        // whether the level is turning on or off.
        if(isBossLevel)
        {
            GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>().PlayMusic(false);
        }
    }

    public void TransferNonReloadingObjectsTo(Level newLevel)
    {
        if(nonReloadingObj != null)
        {
            // Any existing persistent child in the target level is destroyed first. Destroy takes
            // effect at the end of the frame, so the old child and the new copy exist together
            // briefly.
            Transform newLevelNonReloading = newLevel.transform.Find("NonReloadingObject");
            if(newLevelNonReloading != null)
            {
                Destroy(newLevelNonReloading.gameObject);
            }

            GameObject nonReloadingObjClone = Instantiate(nonReloadingObj, newLevel.transform);
            // The clone is renamed so that a later RunStart or transfer finds it with
            // transform.Find.
            nonReloadingObjClone.transform.name = "NonReloadingObject";
        }
    }
}
