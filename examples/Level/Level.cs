/*
 * Builds the level's objects in code and keeps handles on them for the console host and the tests.
 * The static constructor registers Build with SceneManager. Open queues the load, and when a frame
 * ends SceneManager clears every object and calls Build. Frames, Hold and Press advance the game
 * by whole engine frames, and Hold and Press set an axis or a button first so the scripts read it
 * during those frames.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the scene "Level" (build index 0): builds it from the game's classes, as the
/// editor would lay it out. A reload builds it again, and the fields below point at the new objects.
/// </summary>
public static class Level
{
    /// <summary>
    /// Build puts colliders on these layers and gives the controller masks of 1 &lt;&lt; layer:
    /// ground 256, ladders 512 and enemies 1024. A circle query matches a collider only when its
    /// layer's bit is set in the mask.
    /// </summary>
    public const int GroundLayer = 8, LadderLayer = 9, EnemyLayer = 10;

    public static GameObject Player, Skeleton, Boss, VictoryPanel, GameOverPanel;
    public static GameObject[] StatsHearts, HealthHearts;
    public static TextMeshProUGUI CoinText, HpText, CrystalText;
    public static VictoryManager Victory;

    static Level()
    {
        SceneManager.AddScene("Level", Build);
    }

    // Loads the level, which is built at the end of one frame and starts in the next.
    public static void Open()
    {
        // The second Frame runs Start on the new scripts, so the level is ready to read when Open
        // returns.
        SceneManager.LoadScene("Level");
        Engine.Frame();
        Engine.Frame();
    }

    // The player's input, as the host feeds it: frames with no input, an axis held, a button pressed.
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Input keeps an axis until it is set again, so the reset after the loop is what ends the
    /// movement.
    /// </summary>
    public static void Hold(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        Frames(frames);
        Input.SetAxis(axis, 0);
    }

    /// <summary>
    /// Frame clears pressed buttons when it ends, so GetButtonDown sees this press in the frame run
    /// here and in no later one.
    /// </summary>
    public static void Press(string button)
    {
        Input.PressButton(button);
        Engine.Frame();
    }

    // How many of these hearts show on screen.
    public static int Shown(GameObject[] hearts) => hearts.Count(h => h.activeSelf);

    /// <summary>
    /// AddComponent runs Awake at once, so order matters here: Player must be set before Child
    /// parents objects to it, and its PlayerStats must be added before the UI is given it.
    /// </summary>
    public static void Build()
    {
        // Ground spans x −5 to 60 with its top at y 0, so a 1 × 1 box centred at y 0.5 starts on
        // it; the platform spans x 6.5 to 12, with its top at y 5.
        Box("Ground", new Vector2(27.5f, -0.5f), false, new Vector2(65, 1)).layer = GroundLayer;
        Box("Platform", new Vector2(9.25f, 4.5f), false, new Vector2(5.5f, 1)).layer = GroundLayer;

        Player = Box("Player", new Vector2(0, 0.5f), false);
        Player.tag = "Player";
        Player.AddComponent<Rigidbody2D>();
        Player.AddComponent<Animator>();
        Player.AddComponent<SpriteRenderer>();
        PlayerController controller = Player.AddComponent<PlayerController>();
        // With the player at (0, 0.5), GroundCheck is at (0, 0) on the box's bottom edge, and
        // AttackPoint is at (0.6, 0.5).
        controller.groundCheck = Child("GroundCheck", new Vector2(0, -0.5f));
        controller.attackPoint = Child("AttackPoint", new Vector2(0.6f, 0));
        controller.groundLayer = 1 << GroundLayer;
        controller.ladderLayer = 1 << LadderLayer;
        controller.enemyLayer = 1 << EnemyLayer;
        StatsHearts = Hearts(5);
        // Engine.Set finds the field by name through reflection, non-public fields included; if
        // the field is renamed, the lookup gives null and this line throws at run time.
        Engine.Set(Player.AddComponent<PlayerStats>(), "hearts", StatsHearts);
        HealthHearts = Hearts(3);
        Player.AddComponent<PlayerHealth>().hearts = HealthHearts;
        CoinText = Text("CoinText");
        CoinText.text = "0";
        Player.AddComponent<PlayerInventory>().coinsText = CoinText;
        Player.AddComponent<PlayerFallDamage>();

        Box("Coin", new Vector2(2, 0.5f), true).tag = "Coin";
        Box("Coin", new Vector2(3, 0.5f), true).tag = "Coin";
        // The ladder spans x 5.5 to 6.5 and y 0 to 5, so its top is level with the platform's top.
        Box("Ladder", new Vector2(6, 2.5f), true, new Vector2(1, 5)).layer = LadderLayer;
        Box("Trap", new Vector2(15, 0.5f), true).tag = "Trap";
        Box("Spikes", new Vector2(18, 0.5f), true).AddComponent<Spikes>();

        Skeleton = Box("Skeleton", new Vector2(25, 0.5f), false);
        Skeleton.layer = EnemyLayer;
        Skeleton.AddComponent<Rigidbody2D>();
        Skeleton.AddComponent<Animator>();
        Skeleton.AddComponent<SpriteRenderer>();
        Skeleton.AddComponent<SkeletonEnemy>();
        Box("TurnPoint", new Vector2(21, 0.5f), true).tag = "TurnPoint";
        Box("TurnPoint", new Vector2(29, 0.5f), true).tag = "TurnPoint";

        // The boss has no Rigidbody2D, so the physics step never moves it and its box stays at x
        // 39.5 to 40.5.
        Boss = Box("Boss", new Vector2(40, 0.5f), false);
        Boss.layer = EnemyLayer;
        Boss.AddComponent<BossSkeleton>();

        UIManager ui = new GameObject("UI").AddComponent<UIManager>();
        HpText = Text("HpText");
        CrystalText = Text("CrystalText");
        Engine.Set(ui, "hpText", HpText);
        Engine.Set(ui, "crystalText", CrystalText);
        Engine.Set(ui, "playerStats", Player.GetComponent<PlayerStats>());

        VictoryPanel = new GameObject("VictoryPanel");
        Victory = new GameObject("VictoryManager").AddComponent<VictoryManager>();
        Victory.victoryPanel = VictoryPanel;
        GameOverPanel = new GameObject("GameOverPanel");
        new GameObject("GameOverManager").AddComponent<GameOverManager>().gameOverPanel = GameOverPanel;

        // Blank placeholder clips, named after their sounds.
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.jumpClip = new AudioClip { name = "jump" };
        audio.attackClip = new AudioClip { name = "attack" };
        audio.coinClip = new AudioClip { name = "coin" };
        audio.deathClip = new AudioClip { name = "death" };
        audio.gameOverClip = new AudioClip { name = "game over" };
        audio.skeletonAttackClip = new AudioClip { name = "skeleton attack" };
        audio.skeletonDeathClip = new AudioClip { name = "skeleton death" };
    }

    /// <summary>
    /// Physics2D treats every collider as a BoxCollider2D, so each object here gets one; a null
    /// size keeps the collider's default.
    /// </summary>
    static GameObject Box(string name, Vector2 position, bool isTrigger, Vector2? size = null)
    {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        BoxCollider2D collider = box.AddComponent<BoxCollider2D>();
        collider.isTrigger = isTrigger;
        collider.size = size ?? collider.size;
        return box;
    }

    /// <summary>
    /// This always parents to the current Player, so Build must set Player before calling it.
    /// </summary>
    static Transform Child(string name, Vector2 localPosition)
    {
        Transform child = new GameObject(name).transform;
        child.parent = Player.transform;
        child.localPosition = localPosition;
        return child;
    }

    static GameObject[] Hearts(int count)
    {
        GameObject[] hearts = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            hearts[i] = new GameObject("Heart");
        }
        return hearts;
    }

    static TextMeshProUGUI Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();
}
