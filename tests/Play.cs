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

    public static void Scene(string name, System.Action<string> builder = null) {
        PlayerPrefs.path = Prefs;
        Random.InitState(1);
        Host.Start(name, builder);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A scene of its own rooms, built with the example's legend; setup runs once the
    /// objects are built, before they wake.</summary>
    public static void Map(params string[] map) { Map(null, map); }

    public static void Map(System.Action setup, params string[] map) {
        Scene("Test", name => {
            Scenes.Game("Theme", false, map);
            setup?.Invoke();
        });
    }

    // Columns and rows count from the room's top left corner; the screen has a tile of margin.
    public static void Touch(int col, int row, float seconds = 0.1f) { Host.Touch(col + 1, row + 1, seconds); }
    public static string Row(int row) { return Host.View().Split('\n')[row + 1].Substring(1, 10); }
    /// <summary>An empty walled room with the given rows replaced.</summary>
    public static string[] Room(params (int row, string text)[] rows) {
        string[] map = { "##########", "#........#", "#........#", "#........#", "#........#", "#........#", "#........#", "#........#", "##########" };
        foreach (var (row, text) in rows) map[row] = text;
        return map;
    }

    public static char At(int col, int row) { return Row(row)[col]; }

    /// <summary>Touches two tiles from the player in a direction: a step that way.</summary>
    public static void Step(int dx, int dy, int times = 1) {
        for (int i = 0; i < times; i++) {
            Vector2 corner = Camera.main.ScreenToWorldPoint(Vector3.zero), p = Player.transform.position;
            Host.Touch((int)(p.x - corner.x) + 2 * dx, Screen.height - 1 - (int)(p.y - corner.y) + 2 * dy);
        }
    }

    public static Vector2 World(int col, int row) {
        return Camera.main.ScreenToWorldPoint(new Vector3(col + 1.5f, Screen.height - row - 1.5f));
    }

    /// <summary>What the log (standard error) shows while play runs.</summary>
    public static string Logged(System.Action play) {
        TextWriter error = System.Console.Error;
        StringWriter log = new StringWriter();
        System.Console.SetError(log);
        try { play(); }
        finally { System.Console.SetError(error); }
        return log.ToString();
    }

    public static T One<T>() where T : Object { return Object.FindObjectsOfType<T>().Single(); }
    public static T At<T>(int col, int row) where T : Component {
        return Object.FindObjectsOfType<T>().Single(c => (Vector2)c.transform.position == World(col, row));
    }
    public static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
    public static int PlayerHealth { get { return Player.GetComponent<Health>().curHealth; } }
    public static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }
    public static GameController Controller { get { return One<GameController>(); } }
}
