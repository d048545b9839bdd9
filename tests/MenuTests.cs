/*
 * Walks the player through the menu scenes and checks which scenes load, the quit event, the saved
 * progress file and the menu music. Tests that need a fresh save delete Play.Prefs first, and Load
 * runs 0.1 seconds after loading so that the new scene has started.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The menus, the areas reached, and the menu music.</summary>
public class MenuTests {

    static void Load(string scene) {
        SceneManager.LoadScene(scene);
        Host.Run(0.1f);
    }

    [Fact]
    public void StartLeadsToLoadWhoseOpenPortalLeadsToTheAreaAndEscapeBack() {
        File.Delete(Play.Prefs);
        Play.Scene("Start");
        Play.Step(0, -1, 2);
        Play.Step(-1, 0, 2);
        Assert.Equal("Load", Play.ActiveScene);
        // With no saved progress, row 2 of the Load scene must show a '1' and two 'x' marks.
        Assert.Equal("#.1..x..x#", Play.Row(2));

        Play.Step(-1, 0, 3);
        Play.Step(0, -1, 2);
        Assert.Equal("Load", Play.ActiveScene);
        Play.Step(0, -1, 2);
        Assert.Equal("Sewers", Play.ActiveScene);

        // Holding Escape for 0.6 seconds in an area must lead back to Start.
        Host.Key(KeyCode.Escape, 0.6f);
        Assert.Equal("Start", Play.ActiveScene);
    }

    [Fact]
    public void QuitSignEndsTheGame() {
        bool quit = false;
        System.Action quitting = () => quit = true;
        // Application.quitting is a static event, so the handler is removed before the assert and
        // does not outlive this test.
        Application.quitting += quitting;
        Play.Scene("Start");
        Play.Step(0, -1, 2);
        Play.Step(1, 0, 3);
        Application.quitting -= quitting;
        Assert.True(quit);
    }

    [Fact]
    public void CreditsReturnToStart() {
        Play.Scene("Credits");
        Host.Run(9);
        Assert.Equal('C', Play.At(5, 4));
        Host.Run(1);
        Assert.Equal("Start", Play.ActiveScene);
    }

    [Fact]
    public void LoadCheckerResetsOnTheFirstRunAndRecordsAreasInTheFile() {
        File.Delete(Play.Prefs);
        Play.Scene("Start");
        Assert.Equal(1, PlayerPrefs.GetInt("FirstRun"));
        Assert.Equal(0, PlayerPrefs.GetInt("Sewers"));

        Load("Castle Basement");
        // Setting the path drops the cached values, so the reads that follow come from the file on
        // disk.
        PlayerPrefs.path = Play.Prefs;
        Assert.Equal(1, PlayerPrefs.GetInt("Sewers"));
        Assert.Equal(1, PlayerPrefs.GetInt("CastleBasement"));
        Assert.Equal(0, PlayerPrefs.GetInt("Castle"));
    }

    [Fact]
    public void OneMenuMusicPlaysThroughTheMenusAndGoesInAGameScene() {
        Play.Scene("Start");
        MenuMusic music = Play.One<MenuMusic>();
        Load("Load");
        // Loading Load must keep the same MenuMusic instance still playing; entering Sewers must
        // remove it.
        Assert.Same(music, Play.One<MenuMusic>());
        Assert.True(music.GetComponent<AudioSource>().isPlaying);

        Load("Sewers");
        Assert.Empty(Object.FindObjectsOfType<MenuMusic>());
    }
}
