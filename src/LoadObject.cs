/*
 * Acts as a level-select marker. Its sprite shows whether the PlayerPrefs int named by
 * boundVariableName equals 1. When the player stays inside its trigger and the marker is unlocked,
 * it loads sceneToLoad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadObject : MonoBehaviour
{
    public Sprite lockedSprite;
    public Sprite unlockedSprite;
    public bool isUnlocked;

    public string sceneToLoad;
    public string boundVariableName;

    SpriteRenderer sr;

    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        isUnlocked = PlayerPrefs.GetInt(boundVariableName) == 1;
        sr.sprite = isUnlocked ? unlockedSprite : lockedSprite;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if(other.CompareTag("Player") && isUnlocked)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
