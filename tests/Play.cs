using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts scenes through the host, as the example does, and reads its screen.</summary>
static class Play {
    public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "dungeon-tests", "PlayerPrefs.txt");

    public static void Scene(string name) {
        PlayerPrefs.path = Prefs;
        Host.Start(name);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A scene of its own rooms, built with the example's legend; setup runs once the
    /// objects are built, before they wake.</summary>
    public static void Map(params string[] map) { Map(null, map); }

    public static void Map(System.Action setup, params string[] map) {
        PlayerPrefs.path = Prefs;
        Engine.Reset();
        Screen.width = 10;
        Screen.height = 9;
        Engine.SceneBuilder = name => {
            Scenes.Game("Theme", false, map);
            setup?.Invoke();
        };
        SceneManager.LoadScene("Test");
        Host.Run(1);
        Assert.Empty(Engine.Errors);
    }

    public static char At(int col, int row) { return Host.View().Split('\n')[row][col]; }

    public static Vector2 World(int col, int row) {
        return Camera.main.ScreenToWorldPoint(new Vector3(col + 0.5f, Screen.height - row - 0.5f));
    }

    public static T One<T>() where T : Object { return Object.FindObjectsOfType<T>().Single(); }
    public static T At<T>(int col, int row) where T : Component {
        return Object.FindObjectsOfType<T>().Single(c => (Vector2)c.transform.position == World(col, row));
    }
    public static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
    public static GameController Controller { get { return One<GameController>(); } }
}
