/*
 * Keeps one persistent object across scenes and records in PlayerPrefs which areas have been
 * reached. Each Awake marks Sewers as reached and sets the flag for the active scene when that
 * scene is a known level. On the first run outside the editor, Awake then deletes all preferences,
 * sets FirstRun and resets every area flag, so all of them end at 0, Sewers included.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadChecker : MonoBehaviour
{
    static LoadChecker _instance;

    private void Awake()
    {
        PlayerPrefs.SetInt("Sewers", 1);
        // A second copy, created when a scene containing one loads again, destroys its own object.
        // The flag writes below still run for that copy during this Awake.
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        print("CALLING AWAKE IN: " + SceneManager.GetActiveScene().name);

        switch (SceneManager.GetActiveScene().name)
        {
            case "Castle Basement":
                PlayerPrefs.SetInt("CastleBasement", 1);
                break;
            case "Castle":
                PlayerPrefs.SetInt("Castle", 1);
                break;
            case "Rat Boss":
                PlayerPrefs.SetInt("RatBoss", 1);
                break;
            case "Skele Boss":
                PlayerPrefs.SetInt("SkeleBoss", 1);
                break;
            case "King Boss":
                PlayerPrefs.SetInt("KingBoss", 1);
                break;
            default:
                break;
        }

        if (PlayerPrefs.GetInt("FirstRun") == 0 && !Application.isEditor)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("FirstRun", 1);
            ResetLoads();
        }
    }


    /// <summary>
    /// Writes 0 for all six area flags that LoadObject markers read.
    /// </summary>
    private void ResetLoads()
    {
        PlayerPrefs.SetInt("Sewers", 0);
        PlayerPrefs.SetInt("CastleBasement", 0);
        PlayerPrefs.SetInt("Castle", 0);
        PlayerPrefs.SetInt("RatBoss", 0);
        PlayerPrefs.SetInt("SkeleBoss", 0);
        PlayerPrefs.SetInt("KingBoss", 0);
    }
}
