/*
 * Keeps one menu music object alive across the Start, Credits and Load scenes and restarts its
 * clip whenever the clip stops. The object destroys itself once any other scene is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuMusic : MonoBehaviour
{
    static MenuMusic _instance;
    AudioSource audioSource;

    private void Awake()
    {
        // A later duplicate destroys its own object, so the first instance keeps playing without
        // restarting.
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        audioSource = GetComponent<AudioSource>();
        bool isInMenu = SceneManager.GetActiveScene().name == "Start" || SceneManager.GetActiveScene().name == "Credits" || SceneManager.GetActiveScene().name == "Load";
        print("Scene name is " + SceneManager.GetActiveScene().name + " and that is in the menu: " + isInMenu);
        if (!isInMenu)
        {
            Destroy(gameObject);
        }

        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }
}
