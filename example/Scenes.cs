// Builds the scenes from the game's own classes, in place of the engine's scene files: "Home" and one
// "Level N" per map file. Also makes the assets that live outside any scene: the hero prefabs, a blank
// sprite, an audio clip and a tile.
using System;
using System.IO;
using System.Linq;
using BrinoTra;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using CharacterController = BrinoTra.CharacterController;

/// <summary>
/// Builds no scene until it is loaded: Register hands the engine one builder per scene, and each
/// load runs that builder again, making fresh objects and rereading the level's map file. The
/// static sprite, clip and tile are single instances shared by every object in every scene.
/// </summary>
public static class Scenes
{
    static readonly Sprite sprite = new Sprite();
    static readonly AudioClip clip = new AudioClip();
    static readonly TileBase tile = new TileBase();
    /// <summary>
    /// Made once in Register and given to every level's LevelManager. They are prefabs, so they sit
    /// outside the scene's object list, get no calls and are not destroyed by a scene load.
    /// </summary>
    static CharacterController[] heroes;

    public static void Register(string levelsFolder)
    {
        heroes = new[] { Hero("Hero0"), Hero("Hero1") };
        // With no matching files, maps is empty, Home gets no stages and only scene "Home" is
        // registered.
        string[] maps = Directory.GetFiles(levelsFolder, "Level *.txt");
        // Index 0 is what Program.Begin loads first. The count of maps is fixed here, when
        // Register runs.
        Engine.AddScene("Home", 0, () => Home(maps.Length));
        foreach (string map in maps)
        {
            // The text after "Level " is both the scene's number and its build index: "Level
            // 3.txt" gives n = 3, scene "Level 3", index 3. A name whose rest is not an integer
            // throws here. Because n is declared inside the loop, each lambda keeps its own value.
            int n = int.Parse(Path.GetFileNameWithoutExtension(map).Substring("Level ".Length));
            Engine.AddScene("Level " + n, n, () => Level(n, File.ReadAllLines(map)));
        }
    }

    /// <summary>
    /// The Rigidbody2D makes the hero a body in the engine's overlap check, so it gets trigger
    /// messages against every other collider it touches.
    /// </summary>
    static CharacterController Hero(string name)
    {
        GameObject go = Engine.Prefab(name);
        go.AddComponent<SpriteRenderer>().sprite = sprite;
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>();
        // A box of size 0: a point at the hero's centre.
        go.AddComponent<Collider2D>();
        return go.AddComponent<CharacterController>();
    }

    /// <summary>
    /// The parent is set before the position is copied from it, so a child starts at its parent's
    /// point. Without a parent, the object keeps its default position.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        if (parent) go.transform.position = parent.position;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    // Stages of two levels each, for the levels 1 to levelCount.
    static void Home(int levelCount)
    {
        GameObject manager = Make("GameManager");
        manager.AddComponent<GameManager>().BGM = manager.AddComponent<AudioSource>();
        Make("AdsManager").AddComponent<AdsManager>();
        Make("GDPR").AddComponent<GDPR>();

        GameObject homeObject = Make("HomeManager");
        homeObject.AddComponent<AudioSource>();
        HomeManager home = homeObject.AddComponent<HomeManager>();
        home.clipClick = clip;
        home.levelContent = Add<RectTransform>("LevelContent");
        // Stage k holds levels 2k − 1 and 2k. With levelCount 5, k runs 1 to 3 and stage 3 starts
        // at level 5. With levelCount 0 the loop does not run.
        for (int k = 1; 2 * k - 1 <= levelCount; k++)
        {
            HomeLevelControl stage = Add<HomeLevelControl>("Stage" + k, home.levelContent.transform);
            stage.stageLevel = k;
            stage.startLevel = 2 * k - 1;
            stage.objLock = Make("StageLock", stage.transform);
            // At most two buttons per stage. The last stage gets levelCount − 2k + 2 buttons: for
            // levelCount 5 and k = 3, that is Math.Min(2, 1) = 1.
            stage.level = new LevelButton[Math.Min(2, levelCount - 2 * k + 2)];
            for (int i = 0; i < stage.level.Length; i++)
            {
                stage.level[i] = Add<LevelButton>("LevelButton", stage.transform);
                stage.level[i].txtLevel = Add<TMP_Text>("Text", stage.level[i].transform);
                stage.level[i].imgLock = Make("LevelLock", stage.level[i].transform);
            }
        }
    }

    // Map rows come top row first; cell (x, y) has its centre at (x + 0.5, y + 0.5).
    static void Level(int n, string[] map)
    {
        // The tilemaps are made before the map loop because it fills them. Only Ladder and Door
        // get a TilemapCollider2D, so Platform cells never cause a trigger message.
        Grid grid = Add<Grid>("Grid");
        Tilemap platform = Add<Tilemap>("Platform", grid.transform);
        Tilemap ladder = Add<Tilemap>("Ladder", grid.transform);
        ladder.gameObject.AddComponent<TilemapCollider2D>();
        Tilemap door = Add<Tilemap>("Door", grid.transform);
        door.gameObject.AddComponent<TilemapCollider2D>();
        door.gameObject.AddComponent<DoorTileChecker>();
        Add<Camera>("Main Camera").tag = "MainCamera";

        LevelManager level = Add<LevelManager>("LevelManager");
        level.grid = grid;
        level.platformMap = platform;
        level.ladderMap = ladder;
        level.doorMap = door;
        level.pointer = Add<ParticleSystem>("Pointer");
        level.intLevel = n;
        level.charCollection = heroes;
        LevelUI();

        for (int row = 0; row < map.Length; row++)
        {
            for (int x = 0; x < map[row].Length; x++)
            {
                char c = map[row][x];
                // The y value is flipped so that the last text line is y = 0. With 3 rows, row 0
                // maps to y = 2.
                Vector3Int cell = new Vector3Int(x, map.Length - 1 - row, 0);
                // Any other character, such as a space, leaves the cell empty. With several 'S'
                // cells, the last one read sets starting. Start has size 0, so it has no collider.
                if (c == '#') platform.SetTile(cell, tile);
                else if (c == 'H') ladder.SetTile(cell, tile);
                else if (c == 'S') level.starting = Cell("Start", cell, 0).transform;
                else if (c == 'F') Cell("Finish", cell).AddComponent<FinishDoor>();
                else if (c == 'E') Cell("Enemy", cell).tag = "Enemy";
                else if (c == 'c')
                {
                    GameObject coin = Cell("Coin", cell);
                    coin.AddComponent<SpriteRenderer>().sprite = sprite;
                    coin.AddComponent<CoinControl>().particleGet = Particle(coin.transform);
                    // totalCoin counts every 'c' in the map.
                    level.totalCoin++;
                }
                else if (c == 'T')
                {
                    GameObject trapObject = Cell("Trap", cell);
                    trapObject.tag = "Trap";
                    TimerTrap trap = trapObject.AddComponent<TimerTrap>();
                    trap.trapParticle = Add<ParticleSystem>("TrapParticle", trapObject.transform);
                    // The chained assignment sets all three times to 1.
                    trap.delayTime = trap.activeTime = trap.safeTime = 1;
                }
                else if (c == 'r' || c == 'b')
                {
                    KeyControl key = Cell("Key", cell).AddComponent<KeyControl>();
                    key.type = c == 'r' ? KEY_TYPE.RED : KEY_TYPE.BLUE;
                    key.render1 = key.gameObject.AddComponent<SpriteRenderer>();
                    key.render1.sprite = sprite;
                    key.render2 = Add<SpriteRenderer>("KeyTint", key.transform);
                    key.render2.sprite = sprite;
                    key.render2.color = c == 'r' ? new Color(1, 0, 0) : new Color(0, 0, 1);
                    key.particleGet = Particle(key.transform);
                }
                else if (c == 'R' || c == 'B')
                {
                    // The door tile also puts the door's own cell into the Door tilemap's
                    // collider.
                    door.SetTile(cell, tile);
                    // 1.5 cells, so the door opens as the hero comes up to it.
                    LockDoorControl lockDoor = Cell("LockedDoor", cell, 1.5f).AddComponent<LockDoorControl>();
                    lockDoor.type = c == 'R' ? KEY_TYPE.RED : KEY_TYPE.BLUE;
                    lockDoor.locked = Make("DoorLock", lockDoor.transform);
                    lockDoor.gameObject.AddComponent<AudioSource>();
                }
            }
        }
    }

    /// <summary>
    /// A size of 0 or less adds no collider. Otherwise the box is centred on the cell, and the
    /// default of 1 covers exactly one cell.
    /// </summary>
    static GameObject Cell(string name, Vector3Int cell, float size = 1)
    {
        GameObject go = Make(name);
        go.transform.position = new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);
        if (size > 0) go.AddComponent<Collider2D>().size = new Vector2(size, size);
        return go;
    }

    static ParticleSystem Particle(Transform parent)
    {
        ParticleSystem particle = Add<ParticleSystem>("GetParticle", parent);
        particle.gameObject.AddComponent<AudioSource>();
        return particle;
    }

    static void LevelUI()
    {
        GameObject uiObject = Make("UIManager");
        uiObject.AddComponent<AudioSource>();
        UIManager ui = uiObject.AddComponent<UIManager>();
        ui.txtLevel = Add<TMP_Text>("LevelText", uiObject.transform);
        // Info starts inactive, so it is not listed in Active until something activates it.
        ui.txtInfo = Make("Info", uiObject.transform, false).AddComponent<TMP_Text>();
        ui.clipWin = ui.clipLose = clip;

        // Item is made inactive under an active Items holder. So Item's behaviours get no Awake,
        // Start or Update while it stays inactive.
        ui.prefabCollection = Make("Item", Make("Items", uiObject.transform).transform, false).AddComponent<UIItem>();
        ui.prefabCollection.image1 = Add<Image>("Image1", ui.prefabCollection.transform);
        ui.prefabCollection.image2 = Add<Image>("Image2", ui.prefabCollection.transform);

        // All three popups start inactive.
        ui.pausePop = Make("PausePop", uiObject.transform, false);
        ui.losePop = Make("LosePop", uiObject.transform, false);
        ui.winPop = Make("WinPop", uiObject.transform, false);
        ui.animStar = new DOTweenAnimation[3];
        // Exactly three star tweens are made under WinPop. Each reports isPlaying only after
        // DOPlay is called.
        for (int i = 0; i < 3; i++) ui.animStar[i] = Add<DOTweenAnimation>("Star" + (i + 1), ui.winPop.transform);
    }
}
