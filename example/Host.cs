// The host plays the part that Unity plays for the game: it loads scenes (built by Scenes.Build),
// runs the frames, holds the pointer and keys, and draws the camera's view as text, one character
// per world unit: each active sprite as the first character of its sprite's name.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host {
    public const float FrameTime = 0.02f;

    /// <summary>Starts afresh in a scene, built by Scenes.Build unless another builder is given.</summary>
    public static void Start(string scene, Action<string> builder = null) {
        Engine.Reset();
        // A room and a tile of margin round it, so that a door in a wall can be touched beyond.
        Screen.width = 12;
        Screen.height = 11;
        Engine.SceneBuilder = builder ?? Scenes.Build;
        SceneManager.LoadScene(scene);
        Run(1);
    }

    public static void Run(float seconds) {
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) Engine.Frame(FrameTime);
    }

    /// <summary>The pointer goes down on a character of the screen, stays down, and comes up.</summary>
    public static void Touch(int col, int row, float seconds = 0.1f) {
        Input.mousePosition = new Vector3(col + 0.5f, Screen.height - row - 0.5f);
        Input.SetMouseButton(true);
        Run(seconds);
        Input.SetMouseButton(false);
        Run(1);
    }

    public static void Key(KeyCode key, float seconds) {
        Input.SetKey(key, true);
        Run(seconds);
        Input.SetKey(key, false);
        Run(1);
    }

    public static string View() {
        char[,] screen = new char[Screen.height, Screen.width];
        for (int r = 0; r < Screen.height; r++)
            for (int c = 0; c < Screen.width; c++) screen[r, c] = '.';
        Camera cam = Camera.main;
        if (cam == null) return "";
        Vector3 corner = cam.ScreenToWorldPoint(Vector3.zero);
        var sprites = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
            .Where(s => s.enabled && s.sprite != null && s.sprite.name != "").OrderBy(s => s.sortingOrder);
        foreach (SpriteRenderer s in sprites) {
            int c = (int)Math.Floor(s.transform.position.x - corner.x);
            int r = Screen.height - 1 - (int)Math.Floor(s.transform.position.y - corner.y);
            if (r >= 0 && r < Screen.height && c >= 0 && c < Screen.width) screen[r, c] = s.sprite.name[0];
        }
        StringBuilder text = new StringBuilder();
        for (int r = 0; r < Screen.height; r++) {
            for (int c = 0; c < Screen.width; c++) text.Append(screen[r, c]);
            text.Append('\n');
        }
        return text.ToString();
    }
}
