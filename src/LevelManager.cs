using UnityEngine;

/// <summary>
/// Starts the scene's rooms and keeps which one is current: only that room is active, the camera
/// shows it and the grid is built from its colliders. The first room in the scene is where the
/// player starts.
/// </summary>
public class LevelManager : MonoBehaviour {
    Level currentLevel;
    Grid grid;
    Transform cam;

    void Start() {
        grid = GameObject.FindGameObjectWithTag("Grid").GetComponent<Grid>();
        cam = GameObject.FindGameObjectWithTag("MainCamera").transform;

        Level[] levels = FindObjectsOfType<Level>();
        foreach (Level level in levels) level.RunStart();
        for (int i = 1; i < levels.Length; i++) levels[i].SetLevelActive(false);
        MakeCurrent(levels[0], levels[0].playerStartPos);
    }

    void MakeCurrent(Level level, Vector2 playerPos) {
        currentLevel = level;
        level.SetLevelActive(true, playerPos);
        grid.CreateGrid();
        cam.position = new Vector3(level.transform.position.x, level.transform.position.y, cam.position.z);
    }

    public void LoadLevelByDoor(Door door) {
        currentLevel.SetLevelActive(false);
        MakeCurrent(door.lvlLocation, door.playerMoveToPos);
    }

    /// <summary>
    /// Swaps the current room for its hidden copy. The copy makes its own copy first, then gets the
    /// keys already dropped, and the doors that led into the room lead into the copy.
    /// </summary>
    public void ReloadCurrentLevel() {
        Level old = currentLevel;
        Level fresh = old.duplicate;
        fresh.RunStart();
        old.TransferNonReloadingObjectsTo(fresh);
        Transform nonReloading = fresh.transform.Find("NonReloadingObject");
        if (nonReloading != null) fresh.nonReloadingObj = nonReloading.gameObject;

        foreach (Door door in fresh.GetComponentsInChildren<Door>(true)) {
            if (door.connectedDoor != null) door.connectedDoor.ConnectDoor(door);
        }

        old.gameObject.SetActive(false);
        Destroy(old.gameObject);
        MakeCurrent(fresh, old.playerStartPos);
    }
}
