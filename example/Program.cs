using Func = System.Func<bool>;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays the level: run right over the checkpoint, jump onto the spikes, die, and start again at the
// checkpoint once the level has reloaded. Each line is what the game's scripts made of that input.
public static class Program
{
    private static PlayerController _player;

    public static void Main()
    {
        SceneManager.AddToBuild("Level", Level.Build);
        SceneManager.LoadScene(0);
        EngineHost.RunFrames(1);
        _player = Object.FindObjectOfType<PlayerController>();
        RunUntil(() => Grounded(), "the level starts; the player lands");

        EngineHost.SetAxis("Horizontal", 1);
        RunUntil(() => PlayerPrefs.GetFloat("Level_x", -1) >= 0, "runs right: checkpoint saved");
        RunUntil(() => _player.transform.position.x >= 5.9f, "keeps running toward the spikes");
        EngineHost.Hold("Jump");
        RunUntil(() => !Grounded(), "presses Jump: in the air");
        EngineHost.Release("Jump");
        RunUntil(() => _player.GetComponent<PlayerHealth>().Health <= 0, "lands on the spikes: damage, death");
        EngineHost.SetAxis("Horizontal", 0);

        var dead = _player;
        RunUntil(() => (_player = Object.FindObjectOfType<PlayerController>()) != dead, "the fade ends: level reloaded");
        RunUntil(() => Grounded(), "the player starts at the checkpoint");
    }

    private static bool Grounded() => _player.GetComponent<Animator>().GetBool("Grounded");

    private static void RunUntil(Func done, string what)
    {
        for (int frames = 0; !done(); frames++)
        {
            if (frames == 1000) throw new System.InvalidOperationException("not reached: " + what);
            EngineHost.RunFrames(1);
        }
        System.Console.WriteLine($"frame {Time.frameCount,4}  {what,-40} player at {(Vector2)_player.transform.position}  grounded: {Grounded()}");
    }
}
