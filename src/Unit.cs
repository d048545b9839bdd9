/*
 * Moves an object to target by requesting one path when it starts. If the path is found, it moves
 * through the waypoints in order at speed 1 per second. Gizmos draw the remaining waypoints,
 * connected from the current position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour {
	public Transform target;
	Vector2[] path;
	int targetIndex;
	float speed = 1;

	void Start() {
		PathRequestManager.RequestPath (transform.position, target.position, OnPathFound, gameObject);
	}

	public void OnPathFound(Vector2[] newPath, bool pathSuccess) {
		if (pathSuccess) {
			path = newPath;
			// The coroutine is stopped and restarted by name, so a newer path replaces one already
			// being followed.
			StopCoroutine ("FollowPath");
			StartCoroutine ("FollowPath");
		}
	}

	IEnumerator FollowPath() {
		Vector2 curWaypoint = path [0];

		while (true) {
			// Exact equality works because MoveTowards lands exactly on the waypoint once it is
			// within one step of it.
			if ((Vector2)transform.position == curWaypoint) {
				targetIndex += 1;
				if (targetIndex >= path.Length) {
					yield break;
				}
				curWaypoint = path [targetIndex];
			}

			transform.position = Vector2.MoveTowards(transform.position, curWaypoint, speed * Time.deltaTime);
			yield return null;
		}

	}

	public void OnDrawGizmos() {
		if (path != null) {
			for (int i = targetIndex; i < path.Length; i ++) {
				Gizmos.color = Color.red;
				Gizmos.DrawCube((Vector3)path[i], Vector2.one);

				if (i == targetIndex) {
					Gizmos.DrawLine(transform.position, path[i]);
				}
				else {
					Gizmos.DrawLine(path[i-1], path[i]);
				}
			}
		}
	}
}
