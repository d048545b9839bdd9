/*
 * Acts as a door that, once activated when no key is required and a partner door is set, cancels
 * the current turn and has the LevelManager on the game controller load the level through that
 * partner door. Awake finds the owning Level at the root of the hierarchy and warns when the
 * player destination was left equal to the door's own position.
 */
using UnityEngine;

[System.Serializable]
public class Door : Activatable {
	[SerializeField]
	public Door connectedDoor;
	public Level lvlLocation;
	public Vector2 playerMoveToPos;
	
	LevelManager lvlManager;

	// Use this for initialization
	public override void Awake () {
		base.Awake ();

		lvlLocation = transform.root.GetComponent<Level> ();
		lvlManager = gameController.GetComponent<LevelManager> ();

		// An unset destination equals the door's position, so it is shifted by (1000, 1000) as
		// well as logged.
		if (playerMoveToPos == (Vector2)transform.position) {
			playerMoveToPos += new Vector2(1000, 1000);
			Debug.LogWarning ("You didnt set playerMoveToPos!");
		}
	}
	
	public override void Update(){
		base.Update ();
		//Re render for sorting layer
		GetComponent<BoxCollider2D> ().enabled = false;
		GetComponent<BoxCollider2D> ().enabled = true;
	}

	public override void AttemptActivate() {
		base.AttemptActivate ();
		if (!requiresKey && connectedDoor != null) {
			print ("DOOR OPEN: " + transform.name);
			gameController.CancelTurn ();
			lvlManager.LoadLevelByDoor (connectedDoor);
		}
	}

	public void ConnectDoor(Door door){
		if (door != null)
			connectedDoor = door;
	}
	
	public void SetDefaultMovePos(){
		// The destination ends up two units from the connected door, along the direction
		// GetDirection2D gives from this door toward it. connectedDoor must already be set.
		Vector3 dir = transform.GetDirection2D (connectedDoor.GetPosition());
		playerMoveToPos = connectedDoor.GetPosition () + dir * 2;
	}
}
