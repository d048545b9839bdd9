/*
 * Waits cutSceneLength seconds of scaled game time after the scene starts, then loads the scene
 * named by nextSceneName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Cutscene : MonoBehaviour
{
    public float cutSceneLength;
    public string nextSceneName;

    void Start()
    {
        StartCoroutine(PlayAndLoad());
    }

    IEnumerator PlayAndLoad()
    {
        yield return new WaitForSeconds(cutSceneLength);
        SceneManager.LoadScene(nextSceneName);
    }
}
