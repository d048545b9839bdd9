/*
 * Exposes button actions: a mouse click on the object's collider fires the event set in the
 * inspector, and the public methods either reload the current level or load the Start scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ButtonScript : MonoBehaviour
{
    public UnityEvent onButtonPress;

    void Start ()
    {
	}

    private void OnMouseDown()
    {
        if(onButtonPress != null)
        {
            onButtonPress.Invoke();
        }
    }

    public void Restart()
    {
        GameObject.FindGameObjectWithTag("GameController").GetComponent<LevelManager>().ReloadCurrentLevel();
    }

    public void MainMenu()
    {
        print("GO TO MAIN MENU");
        SceneManager.LoadScene("Start");
    }
}
