// The scenes, built the way a Unity scene file holds them: a short text map, one 10 x 9 block a room
// (each a Level), and a legend of the game's objects with their settings and event wiring. Prefabs
// are kept under an inactive holder. The art is blank placeholder sprites, each named so that its
// first character is what the screen shows; the sounds are named clips.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene from code. The art and sound caches are static and never cleared here, so a
/// name keeps the same sprite or clip across scenes. `placed` and `prefabs` are replaced on each
/// `Game` call. The wiring helpers read them right after the map is laid out.
/// </summary>
public static class Scenes {
    static readonly Dictionary<string, Sprite> art = new Dictionary<string, Sprite>();
    /// <summary>
    /// Clips are cached by name, so the first requested length wins. "Boss Theme" asked for at 60 s
    /// stays 60 s for every later caller.
    /// </summary>
    static readonly Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    // What each legend character placed, in map order, for the scene's wiring.
    static Dictionary<char, List<GameObject>> placed;
    /// <summary>
    /// The inactive holder made by `Game`. `Prefab` looks up its children by name, so each named
    /// prefab is built once per scene.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// An unknown name logs an error and builds nothing. "Castle Basement" and "Castle" share one
    /// layout, differing only in music and in where the ladder leads.
    /// </summary>
    public static void Build(string scene) {
        switch (scene) {
            case "Start": Start(); break;
            case "Load": Load(); break;
            case "Credits": Credits(); break;
            case "Sewers": Sewers(); break;
            case "Rat Boss": RatBoss(); break;
            case "Castle Basement": Area("Castle Basement", "Skele Boss"); break;
            case "Skele Boss": SkeleBoss(); break;
            case "Castle": Area("Castle", "King Boss"); break;
            case "King Boss": KingBoss(); break;
            default: Debug.LogError("No scene named " + scene); break;
        }
    }

    static void Start() {
        Game(null, false,
            "##########",
            "#........#",
            "#.>....Q.#",
            "#........#",
            "#...@....#",
            "#........#",
            "#.u....T.#",
            "#........#",
            "##########");
        // The map holds one '>' and one 'Q', so index 0 is that object. `WayOn` adds a listener
        // that loads "Load".
        WayOn(placed['>'][0], "Load");
        Activatable quit = placed['Q'][0].GetComponent<Activatable>();
        // `quit.onActivation` is passed by ref because `Call` creates the event when the field is
        // still null.
        Call(ref quit.onActivation, quit, "Quit");
        // `Game` was given null music, so the audio manager gets no level or boss music. This
        // looping source plays instead.
        MenuMusic();
    }

    /// <summary>A portal to each area, open once LoadChecker has recorded the area as reached.</summary>
    static void Load() {
        Game(null, false,
            "##########",
            "#........#",
            "#.1..2..3#",
            "#........#",
            "#.4..5..6#",
            "#........#",
            "#....@...#",
            "#........#",
            "##########");
        // Index i pairs with the digit '1' + i. For example, i = 2 gives '3', the portal to
        // "Castle Basement".
        string[] scenes = { "Sewers", "Rat Boss", "Castle Basement", "Skele Boss", "Castle", "King Boss" };
        for (int i = 0; i < scenes.Length; i++) {
            LoadObject portal = placed[(char)('1' + i)][0].AddComponent<LoadObject>();
            portal.sceneToLoad = scenes[i];
            // Spaces are dropped from the scene name: "Castle Basement" becomes "CastleBasement".
            portal.boundVariableName = scenes[i].Replace(" ", "");
            portal.lockedSprite = Art("x locked");
            // An unlocked portal shows its digit, because (i + 1) leads the name: i = 0 gives "1
            // Sewers", drawn as '1'. A locked one shows 'x'.
            portal.unlockedSprite = Art((i + 1) + " " + scenes[i]);
        }
        MenuMusic();
    }

    /// <summary>
    /// There is no `Game` call here, so this scene has no grid, player, UI or rooms. It only has a
    /// camera, a centred "Credits" sprite drawn as 'C', a cutscene that leads back to "Start", the
    /// load checker and menu music.
    /// </summary>
    static void Credits() {
        MainCamera();
        Make("Credits", Vector2.zero, null, "Credits");
        Cutscene cutscene = new GameObject("Cutscene").AddComponent<Cutscene>();
        cutscene.cutSceneLength = 10;
        cutscene.nextSceneName = "Start";
        new GameObject("Load Checker").AddComponent<LoadChecker>();
        MenuMusic();
    }

    static void MainCamera() {
        GameObject cam = Make("Main Camera", Vector2.zero);
        cam.tag = "MainCamera";
        // Half-height 5.5 gives a view 11 units tall, matching the host's 11 text rows at one row
        // per unit. The MainCamera tag is what `Camera.main` finds.
        cam.AddComponent<Camera>().orthographicSize = 5.5f;
    }

    static void MenuMusic() {
        GameObject go = new GameObject("Menu Music");
        // A 60-second clip, set to loop on the next line.
        go.AddComponent<AudioSource>().clip = Sound("Menu Theme", 60);
        go.GetComponent<AudioSource>().loop = true;
        go.AddComponent<MenuMusic>();
    }

    static void Sewers() {
        // The 20 × 9 map is two 10-column rooms side by side, joined by the pair of 'D' doors. The
        // left room's plates drive a pillar and a chandelier. The right room holds a key carrier,
        // a locked gate and the ladder to "Rat Boss".
        Game("Sewer Theme", false,
            "####################",
            "#p..#...Y##......LH#",
            "#...#..=.##......###",
            "#........DD........#",
            "#.@..BB..##..P.....#",
            "#........##........#",
            "#.#._..I.##.....p..#",
            "#.#.....s##........#",
            "####################");
        // Stepping on the '_' plate activates the 'I' pillar, and the '=' plate activates the 'Y'
        // chandelier.
        Drive(placed['_'][0], placed['I'][0]);
        Drive(placed['='][0], placed['Y'][0]);
        // Map order scans rows top to bottom, then columns left to right. D[0] is therefore the
        // left room's door at column 9 and D[1] the right room's at column 10.
        Connect(placed['D'][0], placed['D'][1]);
        WayOn(placed['H'][0], "Rat Boss");
    }

    static void Area(string name, string next) {
        // The music name is built from the area, such as "Castle Theme". The ladder 'H' leads to
        // the named boss scene.
        Game(name + " Theme", false,
            "##########",
            "#...#...H#",
            "#...#..###",
            "#........#",
            "#.@....p.#",
            "#........#",
            "#..BB....#",
            "#........#",
            "##########");
        WayOn(placed['H'][0], next);
    }

    static void RatBoss() {
        // `bossLevel` true marks every room as a boss level. The 'o' tiles become untextured spawn
        // points tagged SpawnPoint.
        Game("Sewer Theme", true,
            "##########",
            "#........#",
            "#.o....o.#",
            "#...R....#",
            "#........#",
            "#........#",
            "#.o.@..o.#",
            "#........#",
            "##########");
    }

    static void SkeleBoss() {
        Game("Castle Basement Theme", true,
            "##########",
            "#o......o#",
            "#........#",
            "#........#",
            "#...S....#",
            "#........#",
            "#....@...#",
            "#o......o#",
            "##########");
    }

    static void KingBoss() {
        Game("Castle Theme", true,
            "##########",
            "#........#",
            "#........#",
            "#...K....#",
            "#........#",
            "#........#",
            "#......@.#",
            "#........#",
            "##########");
    }

    /// <summary>The rat slides along its row or column every other turn; rats come at 4 and 2.</summary>
    static GameObject RatBossAt(Vector2 pos, Transform room) {
        // Ten health, drawn as 'R'.
        GameObject go = Boss("Rat Boss", pos, room, "Rat Boss", 10);
        RatBoss boss = go.AddComponent<RatBoss>();
        // The rat is built under the inactive holder, so the template itself never acts in the
        // scene.
        boss.ratPrefab = Prefab("Rat", () => Enemy<PathEnemy>("Rat", Vector2.zero, prefabs, "rat", 1));
        boss.moveSound = Sound("Rat Boss Slide");
        // Two pegs a health point, the bar shrinking from the right along the top and bottom walls.
        for (int i = 0; i < 10; i++) {
            boss.healthPegs.Add(Peg(room, i, 0));
            boss.healthPegs.Add(Peg(room, i, 8));
        }
        return go;
    }

    /// <summary>The skeleton telegraphs floor and long attacks; each hit leaves remains that raise a
    /// skeleton.</summary>
    static GameObject SkeleBossAt(Vector2 pos, Transform room) {
        // Four health, with one peg per point on the top wall, columns 0 to 3.
        GameObject go = Boss("Skele Boss", pos, room, "Skele Boss", 4);
        SkeleBoss boss = go.AddComponent<SkeleBoss>();
        // The debris prefab is found by the name "Debris", so one instance is shared by everything
        // in the scene that asks for it.
        boss.debrisPrefab = DebrisPrefab();
        boss.remainsPrefab = Prefab("Remains", RemainsPrefab);
        boss.woundedSfx = Sound("Skele Boss Wounded");
        boss.aboutToHitSfx = Sound("Skele Boss About To Hit");
        boss.longAttackSfx = Sound("Skele Boss Long Attack");
        boss.floorAttackSfx = Sound("Skele Boss Floor Attack");
        for (int i = 0; i < 4; i++) boss.healthPegs.Add(Peg(room, i, 0));
        Health health = go.GetComponent<Health>();
        // `GetHurt` and `SpawnRemains` (with argument 1) hang on the same health-adjust event,
        // added in this order.
        Call(ref health.onHealthAdjust, boss, "GetHurt");
        Call(ref health.onHealthAdjust, boss, "SpawnRemains", 1);
        Call(ref health.onDeath, boss, "OnDeath");
        return go;
    }

    /// <summary>The king telegraphs ground, long and diagonal attacks (shown as '!') and walks every
    /// other idle turn.</summary>
    static GameObject KingBossAt(Vector2 pos, Transform room) {
        GameObject go = Boss("King Boss", pos, room, "King", 5);
        // `Boss` already added the `Animator` through `Shows` with the idle "King" sprite. This
        // replaces its states with two that show the same sprite.
        Animator anim = go.GetComponent<Animator>();
        anim.stateBools = new[] { "ShouldGroundAttack", "ShouldLongAttack" };
        // The sprite arrays are parallel to the bool arrays: index i is shown while
        // `stateBools[i]` is on.
        anim.stateSprites = new[] { Art("!King winding up"), Art("!King winding up") };
        KingBoss boss = go.AddComponent<KingBoss>();
        boss.debrisPrefab = DebrisPrefab();
        boss.groundAtkSFX = Sound("King Ground Attack");
        boss.moveSound = Sound("King Step");
        Health health = go.GetComponent<Health>();
        Call(ref health.onHealthAdjust, boss, "Blink");
        Call(ref health.onDeath, boss, "OnDeath");
        return go;
    }

    static GameObject Boss(string name, Vector2 pos, Transform room, string sprite, int health) {
        // The boss is solid on the Default layer, drawn at order 1, and its `Animator` idles on
        // the same sprite it starts with.
        GameObject go = Shows(Solid(Make(name, pos, room, sprite, 1), "Default"), sprite);
        go.tag = "Boss";
        Health h = go.AddComponent<Health>();
        // `maxHealth` and `curHealth` both receive `health` in one chained assignment.
        h.maxHealth = h.curHealth = health;
        h.deathSound = Sound(name + " Death");
        return go;
    }

    // A peg on a wall row of the boss's room: col and row count from the room's top left.
    static GameObject Peg(Transform room, int col, int row) {
        // `room.position` is the room's centre, so col − 4.5 gives tile centres −4.5 to 4.5, and 4
        // − row gives 4 for row 0 and −4 for row 8. Order 2 draws the '+' over the wall's '#' at
        // order 0.
        return Make("Health Peg", (Vector2)room.position + new Vector2(col - 4.5f, 4 - row), room, "+peg", 2);
    }

    static GameObject DebrisPrefab() {
        return Prefab("Debris", () => {
            // Order 3 puts debris above players, enemies and pegs on the text screen.
            GameObject debris = Make("Debris", Vector2.zero, prefabs, "x debris", 3);
            debris.AddComponent<Debris>().sfx = Sound("Debris");
            return debris;
        });
    }

    static GameObject RemainsPrefab() {
        // Remains are a one-health enemy, tagged Enemy and solid, so they can be struck.
        GameObject remains = Solid(Make("Remains", Vector2.zero, prefabs, "bones", 1), "Default");
        remains.tag = "Enemy";
        // C# evaluates the left `AddComponent` call before the right-hand assignment.
        // `GetComponent` therefore finds the `Health` just added, and both fields become 1.
        remains.AddComponent<Health>().maxHealth = remains.GetComponent<Health>().curHealth = 1;
        SkeleRemains script = remains.AddComponent<SkeleRemains>();
        script.skelePrefab = Enemy<PathEnemy>("Skeleton", Vector2.zero, prefabs, "zombie skeleton", 2);
        // Sprites "0" to "3", indexed by the digit they show. They are shared by name with the
        // UI's number sprites.
        script.countdownNumbers = Enumerable.Range(0, 4).Select(n => Art(n.ToString())).ToArray();
        // The counter is a child starting at "3" and drawn at order 2, above the bones at order 1.
        script.counter = Make("Counter", Vector2.zero, remains.transform, "3", 2).GetComponent<SpriteRenderer>();
        script.spawnSound = Sound("Skeleton Rises");
        return remains;
    }

    /// <summary>
    /// Maps a map character to a builder taking the tile's world centre and its room. Characters
    /// missing from the legend, such as '.', build nothing. '_' and '=' build the same plate but
    /// stay separate keys, so scene wiring can tell them apart in `placed`. The same holds for the
    /// six portal digits.
    /// </summary>
    static readonly Dictionary<char, Func<Vector2, Transform, GameObject>> legend = new Dictionary<char, Func<Vector2, Transform, GameObject>> {
        ['#'] = (pos, room) => Solid(Make("Wall", pos, room, "#wall"), "Unwalkable"),
        ['p'] = (pos, room) => Enemy<PathEnemy>("Path Enemy", pos, room, "path enemy", 2),
        ['s'] = (pos, room) => Slasher(pos, room),
        ['B'] = (pos, room) => Block(pos, room),
        ['_'] = (pos, room) => Plate(pos, room),
        ['='] = (pos, room) => Plate(pos, room),
        ['I'] = (pos, room) => Pillar(pos, room),
        ['Y'] = (pos, room) => Chandelier(pos, room),
        ['P'] = (pos, room) => KeyCarrier(pos, room),
        ['D'] = (pos, room) => Usable<Door>("Door", pos, room, "Door", false),
        ['L'] = (pos, room) => Usable<Activatable>("Locked Gate", pos, room, "/gate", true),
        ['H'] = (pos, room) => Usable<Activatable>("Ladder", pos, room, "H ladder", false),
        ['>'] = (pos, room) => Usable<Activatable>("Play", pos, room, ">play", false),
        ['Q'] = (pos, room) => Usable<Activatable>("Quit", pos, room, "Quit", false),
        ['u'] = (pos, room) => Make("Unit", pos, room, "unit", 1).AddComponent<Unit>().gameObject,
        ['T'] = (pos, room) => Make("Unit Target", pos, room, "Target"),
        ['o'] = (pos, room) => { GameObject go = Make("Spawn Point", pos, room); go.tag = "SpawnPoint"; return go; },
        ['R'] = RatBossAt,
        ['S'] = SkeleBossAt,
        ['K'] = KingBossAt,
        ['1'] = Portal, ['2'] = Portal, ['3'] = Portal, ['4'] = Portal, ['5'] = Portal, ['6'] = Portal,
    };

    /// <summary>What every game scene holds: camera, grid, game controller, audio, UI, player and
    /// the rooms of its map.</summary>
    public static void Game(string music, bool bossLevel, params string[] map) {
        // Every legend key gets an empty list, so scene code may index `placed` for characters its
        // map lacks.
        placed = legend.Keys.ToDictionary(c => c, c => new List<GameObject>());
        // Width comes from the first row, so every row must be at least that long, or `map[r][c]`
        // throws.
        int height = map.Length, width = map[0].Length;

        MainCamera();

        prefabs = Make("Prefabs", Vector2.zero).transform;
        // Children made under the inactive holder stay inactive, so prefab templates never run.
        prefabs.gameObject.SetActive(false);
        GameObject audioPlayer = Make("Audio Player", Vector2.zero, prefabs);
        audioPlayer.AddComponent<AudioSource>();

        GameObject audio = Make("Audio Manager", Vector2.zero);
        audio.tag = "AudioManager";
        audio.AddComponent<AudioSource>().loop = true;
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.maxSameSfx = 2;
        audioManager.minWait = 0.05f;
        audioManager.maxWait = 0.2f;
        audioManager.audioPlayerPrefab = audioPlayer;
        // Only the menu scenes pass null music; every other scene gets both level and boss music.
        if (music != null) {
            audioManager.levelMusic = Sound(music, 60);
            audioManager.bossMusic = Sound("Boss Theme", 60);
        }

        // The grid is centred on the origin.
        GameObject grid = Make("Grid", Vector2.zero);
        grid.tag = "Grid";
        // One grid cell per map character, such as 20 × 9 for the sewers.
        grid.AddComponent<Grid>().gridSize = new Vector2(width, height);
        grid.AddComponent<Pathfinding>();
        grid.AddComponent<PathRequestManager>();

        GameObject controller = Make("Game Controller", Vector2.zero);
        controller.tag = "GameController";
        controller.AddComponent<GameController>();
        controller.AddComponent<LevelManager>();

        GameObject touch = Make("Touch Controls", Vector2.zero);
        // The player is not parented to any room.
        GameObject player = Solid(Make("Player", Vector2.zero, null, "@player", 2), "Default");
        player.tag = "Player";
        PlayerScript playerScript = player.AddComponent<PlayerScript>();
        playerScript.dmg = -1;
        playerScript.attackSound = Sound("Player Attack");
        playerScript.moveSound = Sound("Step");
        playerScript.touchControlsObj = touch.transform;
        Health health = player.AddComponent<Health>();
        // The player has three health.
        health.maxHealth = health.curHealth = 3;
        health.deathSound = Sound("Player Death");

        // The room the player starts in comes first: LevelManager starts there.
        Vector2 RoomOf(int r, int c) { return new Vector2(c / 10, (height - 1 - r) / 9); }
        // If the map has no '@', `FindIndex` gives −1 and the next line throws, so every game map
        // needs one.
        int startRow = Array.FindIndex(map, row => row.Contains('@'));
        var order = new List<Vector2> { RoomOf(startRow, map[startRow].IndexOf('@')) };
        // Checks one column per 10-wide block, adding each remaining room once in reading order.
        for (int r = 0; r < height; r++)
            for (int c = 0; c < width; c += 10)
                if (!order.Contains(RoomOf(r, c))) order.Add(RoomOf(r, c));
        var rooms = new Dictionary<Vector2, Level>();
        foreach (Vector2 index in order) {
            // This is the room's centre in world units. For the 20-wide sewers, room x 0 sits at 5
            // − 10 = −5 and room x 1 at 5.
            rooms[index] = Make("Level " + index.x + "," + index.y, new Vector2(index.x * 10 + 5 - width / 2f, index.y * 9 + 4.5f - height / 2f)).AddComponent<Level>();
            rooms[index].isBossLevel = bossLevel;
        }
        for (int r = 0; r < height; r++)
            for (int c = 0; c < width; c++) {
                Level level = rooms[RoomOf(r, c)];
                // This is the tile centre, with the whole map centred on the origin. Sewers column
                // 0 is at x −9.5 and row 8 at y −4.
                Vector2 pos = new Vector2(c + 0.5f - width / 2f, height / 2f - r - 0.5f);
                // Each '@' sets the start of the room it lies in and places nothing.
                if (map[r][c] == '@') level.playerStartPos = pos;
                else if (legend.TryGetValue(map[r][c], out var make)) placed[map[r][c]].Add(make(pos, level.transform));
            }
        // Every unit chases the first 'T', so a map with a 'u' needs a 'T'.
        foreach (GameObject unit in placed['u']) unit.GetComponent<Unit>().target = placed['T'][0].transform;

        UI();
        new GameObject("Load Checker").AddComponent<LoadChecker>();
    }

    static void UI() {
        GameObject ui = Make("UI", Vector2.zero);
        ui.tag = "UI";
        UI script = ui.AddComponent<UI>();
        script.uiOffset = new Vector2(0, 1);
        // Sprites "0" to "9", indexed by digit.
        script.number = Enumerable.Range(0, 10).Select(n => Art(n.ToString())).ToArray();
        Transform graphics = Make("UI_Graphics", Vector2.zero, ui.transform).transform;
        // The icons and counts sit in a row, drawn at order 3 above the game: '$' and its count on
        // the left, 'k' and its count on the right.
        Make("Coin Icon", new Vector2(-2, 0), graphics, "$coins", 3);
        Make("UI_Coins", new Vector2(-1, 0), graphics, "0", 3);
        Make("Key Icon", new Vector2(1, 0), graphics, "keys", 3);
        Make("UI_Keys", new Vector2(2, 0), graphics, "0", 3);
        Transform buttons = Make("UI_Buttons", Vector2.zero, graphics).transform;
        // Restart and Menu sit one unit left and right, a row lower, shown as 'R' and 'M'. Each
        // button's trigger collider and event call that button's own method: "Restart" or
        // "MainMenu".
        foreach (var (name, x, method) in new[] { ("Restart", -1, "Restart"), ("Menu", 1, "MainMenu") }) {
            GameObject button = Make(name, new Vector2(x, -1), buttons, name, 3);
            button.AddComponent<BoxCollider2D>().isTrigger = true;
            ButtonScript press = button.AddComponent<ButtonScript>();
            Call(ref press.onButtonPress, press, method);
        }
    }

    static GameObject Enemy<T>(string name, Vector2 pos, Transform room, string sprite, int health) where T : Enemy {
        GameObject go = Solid(Make(name, pos, room, sprite, 1), "Default");
        go.tag = "Enemy";
        // This `Animator` gets no idle sprite or states, unlike those added through `Shows`.
        go.AddComponent<Animator>();
        T enemy = go.AddComponent<T>();
        // One turn between moves by default; the slasher raises this to 2.
        enemy.turnsBetweensMoves = 1;
        enemy.dmg = -1;
        enemy.attackSound = Sound("Enemy Attack");
        Health h = go.AddComponent<Health>();
        h.maxHealth = h.curHealth = health;
        h.deathSound = Sound("Enemy Death");
        return go;
    }

    static GameObject Slasher(Vector2 pos, Transform room) {
        GameObject go = Enemy<SlashEnemy>("Slash Enemy", pos, room, "slash enemy", 2);
        go.GetComponent<SlashEnemy>().turnsBetweensMoves = 2;
        // The slash graphic is a one-per-scene prefab drawn as '~' at order 2.
        go.GetComponent<SlashEnemy>().slashGraphic = Prefab("Slash", "~slash", 2);
        return go;
    }

    static GameObject Block(Vector2 pos, Transform room) {
        GameObject go = Solid(Make("Pushable Block", pos, room, "Block", 1), "Default");
        go.tag = "Pushable";
        go.AddComponent<Pushable>();
        return go;
    }

    static GameObject Plate(Vector2 pos, Transform room) {
        // The plate is not solid: its trigger collider lets a mover stand on it.
        GameObject go = Make("Pressure Plate", pos, room, "_plate");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<Activator>().onSound = Sound("Plate Click");
        return go;
    }

    /// <summary>A rising pillar starts lowered and walkable; each activation raises or lowers it.</summary>
    static GameObject Pillar(Vector2 pos, Transform room) {
        GameObject go = Make("Rising Pillar", pos, room, ":pillar");
        // With the collider off, the lowered pillar (':') can be crossed. While "isOn" is set, it
        // shows 'I'.
        go.AddComponent<BoxCollider2D>().enabled = false;
        Shows(go, ":pillar", "isOn", "Ipillar");
        Activatable pillar = go.AddComponent<Activatable>();
        pillar.onSound = pillar.offSound = Sound("Pillar Rumble");
        // `WalkableOnOff` is called with true on each activation.
        Call(ref pillar.onActivation, pillar, "WalkableOnOff", true);
        return go;
    }

    static GameObject Chandelier(Vector2 pos, Transform room) {
        GameObject go = Make("Chandelier", pos, room, "Ychandelier");
        Activatable chandelier = go.AddComponent<Activatable>();
        chandelier.onSound = Sound("Chandelier Crash");
        Call(ref chandelier.onActivation, chandelier, "KillObjects");
        return go;
    }

    static GameObject Portal(Vector2 pos, Transform room) {
        // Every portal starts as 'x'; the Load scene then gives each its `LoadObject` and sprites.
        GameObject go = Make("Portal", pos, room, "x locked");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    /// <summary>A path enemy whose death drops a key.</summary>
    static GameObject KeyCarrier(Vector2 pos, Transform room) {
        // Drawn as 'P', so it can be told apart from a plain 'p' path enemy.
        GameObject go = Enemy<PathEnemy>("Path Enemy", pos, room, "Path enemy with a key", 2);
        Health health = go.GetComponent<Health>();
        // One key template per scene, shared by every key carrier. Picking it up adds a key, then
        // the key's `GameObject` hides itself, in that listener order.
        GameObject key = Prefab("Key", () => {
            GameObject k = Make("Key", Vector2.zero, prefabs, "key");
            k.AddComponent<BoxCollider2D>().isTrigger = true;
            Activatable pickUp = k.AddComponent<Activatable>();
            pickUp.selfActivated = true;
            pickUp.onSound = Sound("Key Pickup");
            Call(ref pickUp.onActivation, pickUp, "AddKey");
            Call(ref pickUp.onActivation, k, "SetActive", false);
            return k;
        });
        // On death, the health's `SpawnLoot` receives the key template as its argument.
        Call(ref health.onDeath, health, "SpawnLoot", key);
        return go;
    }

    /// <summary>A solid object the player uses by stepping into it; a locked one opens with a key
    /// and then lets the player through.</summary>
    static GameObject Usable<T>(string name, Vector2 pos, Transform room, string sprite, bool locked) where T : Activatable {
        // Solid on the Unwalkable layer. The use sound is named after the object, such as "Door
        // Sound".
        GameObject go = Solid(Make(name, pos, room, sprite), "Unwalkable");
        T script = go.AddComponent<T>();
        script.selfActivated = true;
        script.onSound = Sound(name + " Sound");
        if (locked) {
            // The state sprite is named "Locked " + name, so the gate shows 'L' while "Locked" is
            // on and '/' otherwise.
            Shows(go, sprite, "Locked", "Locked " + name);
            script.requiresKey = true;
            script.unlockSound = Sound("Unlock");
            Call(ref script.onActivation, script, "MakeWalkable", true);
        }
        return go;
    }

    static void Connect(GameObject a, GameObject b) {
        Door doorA = a.GetComponent<Door>(), doorB = b.GetComponent<Door>();
        // Both links are set before either door's `SetDefaultMovePos` runs.
        doorA.connectedDoor = doorB;
        doorB.connectedDoor = doorA;
        doorA.SetDefaultMovePos();
        doorB.SetDefaultMovePos();
    }

    static void WayOn(GameObject go, string scene) {
        Activatable exit = go.GetComponent<Activatable>();
        Call(ref exit.onActivation, exit, "LoadSceneByName", scene);
    }

    static void Drive(GameObject plate, params GameObject[] targets) {
        // Each target's `Activatable` joins the plate's list, in the order given.
        plate.GetComponent<Activator>().toActivate.AddRange(targets.Select(t => t.GetComponent<Activatable>()));
    }

    // What an animator controller would show: idle, or the sprite of a bool state that is on.
    static GameObject Shows(GameObject go, string idle, string state = null, string stateSprite = null) {
        // The state sprites run parallel to the state bools; with no state given, only the idle
        // sprite is set.
        Animator anim = go.AddComponent<Animator>();
        anim.idleSprite = Art(idle);
        if (state != null) {
            anim.stateBools = new[] { state };
            anim.stateSprites = new[] { Art(stateSprite) };
        }
        return go;
    }

    static GameObject Prefab(string name, string sprite, int order = 0) {
        return Prefab(name, () => Make(name, Vector2.zero, prefabs, sprite, order));
    }

    // One of each prefab in a scene, under the inactive holder.
    static GameObject Prefab(string name, Func<GameObject> make) {
        // `Transform.Find` with a plain name checks the holder's direct children. Builders that
        // share a name, such as "Debris", therefore share one object.
        Transform existing = prefabs.Find(name);
        return existing != null ? existing.gameObject : make();
    }

    static GameObject Make(string name, Vector2 position, Transform parent = null, string sprite = null, int order = 0) {
        GameObject go = new GameObject(name);
        // Position is set before parenting, and `SetParent` keeps the world position. The given
        // position is therefore a world position, not one relative to the parent.
        go.transform.position = position;
        if (parent != null) go.transform.SetParent(parent);
        if (sprite != null) {
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = Art(sprite);
            sr.sortingOrder = order;
        }
        return go;
    }

    static GameObject Solid(GameObject go, string layer) {
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// The event field is taken by ref so a null field on the component receives the newly created
    /// event. A null argument adds a listener with no argument.
    /// </summary>
    static void Call(ref UnityEvent e, Object target, string method, object argument = null) {
        if (e == null) e = new UnityEvent();
        e.AddPersistentListener(target, method, argument);
    }

    static Sprite Art(string name) {
        if (!art.TryGetValue(name, out Sprite sprite)) {
            // A blank 16 × 16 texture at 16 pixels per unit, with a centred pivot, fills exactly
            // one world unit, which is one screen character.
            sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16);
            sprite.name = name;
            art[name] = sprite;
        }
        return sprite;
    }

    static AudioClip Sound(string name, float seconds = 0.4f) {
        // 44,100 mono samples per second: the default 0.4 s gives 17,640 samples, and 60 s gives
        // 2,646,000.
        if (!sounds.TryGetValue(name, out AudioClip clip)) sounds[name] = clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        return clip;
    }
}
