/*
 * The start: plays Unity's part for the boot scene. It builds the scene, runs the frame loop,
 * presses Start Game when the button shows and ends when the MainMenu scene is active.
 */
using System;
using System.Linq;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Runs frames about a millisecond apart, so that the network keeps up with the engine clock.
    /// </summary>
    static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(1); return condition(); }, maxFrames);
    }

    public static int Main(string[] args)
    {
        EngineHost.RegisterScene("MainMenu", () => { });
        var startup = BootScene.Build();
        var shown = -1;
        startup.PropertyChanged += (sender, property) =>
        {
            var percent = (int)(startup.Progress * 100);
            if (property == "Progress" && percent != shown)
            {
                shown = percent;
                Console.WriteLine("Progress {0}%", percent);
            }
        };

        if (!RunUntil(() => startup && startup.ShowStartGameButton, 3000))
        {
            Console.WriteLine("The Start Game button did not show.");
            return 1;
        }
        Console.WriteLine("Start Game");
        startup.StartGame.Execute();
        if (!RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600))
        {
            Console.WriteLine("The MainMenu scene did not load.");
            return 1;
        }
        EngineHost.RunFrames(5);

        var player = PlayerCharacter.Instance.PlayerMsg;
        Console.WriteLine("Scene {0}", SceneManager.GetActiveScene().name);
        Console.WriteLine("Gold {0}, diamonds {1}", player.Gold, player.Diamond);
        var farms = GameStateManager.Instance.StateMsg.FarmStates.Values
            .Where(farm => farm.IsUnlock).Select(farm => farm.FarmType.ToString());
        Console.WriteLine("Unlocked farms: {0}", string.Join(", ", farms));
        Application.Quit();
        EngineHost.RunFrame();
        return 0;
    }
}
