/*
 * Serialises path requests so the Pathfinding on the same object handles one at a time.
 * RequestPath queues a request on the static instance and starts it if nothing is running.
 * Pathfinding reports back through FinishedProcessingPath, which delivers the result and starts
 * the next queued request. Awake must run before any request, because it sets the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PathRequestManager : MonoBehaviour {

	Queue<PathRequest> pathRequestQueue = new Queue<PathRequest>();
	PathRequest curPathRequest;

	/// <summary>
	/// Holds the most recently awoken manager, which receives every static request.
	/// </summary>
	static PathRequestManager instance;
	Pathfinding pathfinding;

	bool isProcessingPath;

	void Awake(){
		instance = this;
		pathfinding = GetComponent<Pathfinding> ();
	}
	
	public static void RequestPath(Vector2 pathStart, Vector2 pathEnd, Action<Vector2[], bool> callback, GameObject sender){
		PathRequest newRequest = new PathRequest (pathStart, pathEnd, callback, sender);
		instance.pathRequestQueue.Enqueue (newRequest);
		instance.TryProcessNext ();
	}

	void TryProcessNext(){
		if (!isProcessingPath && pathRequestQueue.Count > 0) {
			curPathRequest = pathRequestQueue.Dequeue ();
			isProcessingPath = true;
			pathfinding.StartFindPath (curPathRequest.pathStart, curPathRequest.pathEnd);
		}
	}

	public void FinishedProcessingPath(Vector2[] path, bool success){
		// The callback is skipped if the requesting object has been destroyed, but the queue still
		// advances.
		if (curPathRequest.sender != null)
			curPathRequest.callback (path, success);
		isProcessingPath = false;
		TryProcessNext ();
	}

	struct PathRequest{
		public Vector2 pathStart;
		public Vector2 pathEnd;
		public Action<Vector2[], bool> callback;
		public GameObject sender;

		public PathRequest(Vector2 _start, Vector2 _end, Action<Vector2[], bool> _callback, GameObject _sender){
			pathStart = _start;
			pathEnd = _end;
			callback = _callback;
			sender = _sender;
		}

	}
}
