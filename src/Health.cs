using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Health : MonoBehaviour {
	public int maxHealth;
	public int curHealth;
	public UnityEvent onHealthAdjust;
	public UnityEvent onDeath;
	public AudioClip deathSound;
	SpriteRenderer sr;

	GameController gameController;
	AudioManager audioManager;
	// Use this for initialization
	void Start () {
		gameController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();
		audioManager= GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager> ();
		sr = GetComponent<SpriteRenderer> ();
			
	}

	/// <summary>
	/// Adjusts health by adj: a negative amount hurts, for example -2, and a positive one heals.
	/// </summary>
	/// <param name="adj">Amount to adjust health.</param>
	public void AdjustHealth(int adj){
		curHealth += adj;
		// Healing is capped at maxHealth. Dropping to 0 or less schedules death once, and listeners
		// still fire afterwards with curHealth at or below 0.
		if(curHealth > maxHealth) curHealth = maxHealth;
		else if(curHealth <= 0 && curHealth - adj > 0) Death();

		if (onHealthAdjust != null)
			onHealthAdjust.Invoke ();
	}

	void Death(){
		print(transform.name + ": died");
		StartCoroutine (WaitForTurnFinish ());
	}
	/// <summary>
	/// Death handling waits one frame, then plays the sound, invokes onDeath and picks the outcome
	/// by tag or name.
	/// </summary>
	IEnumerator WaitForTurnFinish(){
		yield return null;

		if (deathSound != null) {
			audioManager.PlaySoundFullVolume (deathSound);
		}

		if(onDeath != null) onDeath.Invoke();

		if (transform.CompareTag ("Player")) {
			gameController.gameObject.GetComponent<LevelManager> ().ReloadCurrentLevel ();
		} else if (transform.name == "King Boss") {
			GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerScript> ().overrideMovement = true;
        } else {
			gameController.Kill (gameObject);
		}

		// Health is refilled after death handling, so a reloaded player starts full.
		curHealth = maxHealth;
	}

	public void SpawnLoot(GameObject prefab){
		print(transform.name + ": spawns " + prefab.name);

		Grid g = GameObject.FindGameObjectWithTag ("Grid").GetComponent<Grid> ();
		GameObject obj = Instantiate (prefab, g.TileFromPosition (transform.position).worldPos, Quaternion.identity, transform.root);

		// Keys are parented under the level's NonReloadingObject, which is created once and then
		// reused.
		if (obj.name.Contains("Key")) {	
			Transform nonReload = transform.root.Find("NonReloadingObject");
			if(nonReload == null) nonReload = new GameObject().transform;

			nonReload.name = "NonReloadingObject";
			nonReload.SetParent(transform.root);
			transform.root.GetComponent<Level> ().nonReloadingObj = nonReload.gameObject;
			
			obj.transform.SetParent (nonReload);
		}
	}
}
