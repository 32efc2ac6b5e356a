// The host's part of the game: opens the level and runs frames on the commands typed, one a line.
using UnityEngine;
using static Level;
using UnityEngine.SceneManagement;

const string usage = "commands: right N, left N, up N, down N, wait N (frames of 0.02 s), jump, attack, menu, restart, gizmos";
System.Console.WriteLine(usage);
Level.Open();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
    // A count is taken only from exactly two words whose second parses as a positive integer. For
    // example, "right 5" becomes the key "right N" with 5 frames, and a single word is its own
    // key. Anything else, such as "right 0" or "jump now", gives "" and prints the usage.
    int frames = words.Length == 2 && int.TryParse(words[1], out int n) && n > 0 ? n : 0;
    switch (frames > 0 ? words[0] + " N" : words.Length == 1 ? words[0] : "")
    {
        case "right N": Hold("Horizontal", 1, frames); break;
        case "left N": Hold("Horizontal", -1, frames); break;
        case "up N": Hold("Vertical", 1, frames); break;
        case "down N": Hold("Vertical", -1, frames); break;
        case "wait N": Frames(frames); break;
        case "jump": Press("Jump"); break;
        case "attack": Press("Fire1"); break;
        case "menu": Click(() => Level.Victory.GoToMainMenu()); break;
        case "restart": Click(() => Level.Victory.RestartLevel()); break;
        case "gizmos":
            // The ?. skips a type with no live instance, such as the skeleton once it has been
            // removed.
            Object.FindFirstObjectByType<PlayerController>()?.gameObject.SendMessage("OnDrawGizmosSelected");
            Object.FindFirstObjectByType<SkeletonEnemy>()?.gameObject.SendMessage("OnDrawGizmosSelected");
            break;
        // continue skips the screen line, so a bad command prints only the usage.
        default: System.Console.WriteLine(usage); continue;
    }
    System.Console.WriteLine(Screen());
}

// A button of the victory panel takes clicks only while the panel shows. A scene it loads starts
// in the frame after.
static void Click(System.Action button)
{
    // The scene check comes first because after another scene loads, VictoryPanel still refers to
    // the old panel, whose activeSelf may still be true.
    if (SceneManager.GetActiveScene().name == "Level" && Level.VictoryPanel.activeSelf)
    {
        button();
    }
    // Both frames run even when the click is ignored, so menu and restart always advance two
    // frames.
    Engine.Frame();
    Engine.Frame();
}

static string Screen()
{
    string scene = SceneManager.GetActiveScene().name;
    if (scene != "Level")
    {
        return $"screen: scene {scene}";
    }
    PlayerStats stats = Level.Player.GetComponent<PlayerStats>();
    return $"screen: player {(Vector2)Level.Player.transform.position} | hearts {Shown(Level.StatsHearts)}/{stats.MaxHp}"
        + $" | health hearts {Shown(Level.HealthHearts)} | coins {Level.CoinText.text} | {Level.HpText.text} | {Level.CrystalText.text}"
        + $" | victory {(Level.VictoryPanel.activeSelf ? "shown" : "hidden")} | game over {(Level.GameOverPanel.activeSelf ? "shown" : "hidden")} | scene {scene}";
}
