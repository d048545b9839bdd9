/*
 * Plays its sound effect at volume 0.12 after a random delay of up to 0.04 seconds, and destroys
 * its own object half a second after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Debris : MonoBehaviour {
	public AudioClip sfx;
	// Use this for initialization
	void Start () {
		StartCoroutine (PlaySound ());
		Destroy (gameObject, 0.5f);
	}

	IEnumerator PlaySound(){
		yield return new WaitForSeconds (Random.Range (0f, 0.04f));
		GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>().PlaySoundNow (sfx, 0.12f);
	}
}
