// Plays the game as a user does: from the main menu, one player command a line, and returns all that the
// player and the game printed. The engine is one per process, so the tests run one after another.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DroneDepot.Tests
{
    public class Play
    {
        static bool registered;
        readonly StringWriter output = new StringWriter();
        readonly Player.Player player;

        // The main menu, then the scene behind the button named (MainMenu/DepotButton or MainMenu/CityButton).
        public Play(string startButton)
        {
            Console.SetOut(output);
            Engine.Init();
            if (!registered)
            {
                Scenes.Register();
                registered = true;
            }
            Time.timeScale = 1f;
            SceneManager.LoadScene(Scenes.MainMenu);
            player = new Player.Player(output);
            Run("click " + startButton);
        }

        public static Play Depot() => new Play("MainMenu/DepotButton");

        public static Play City() => new Play("MainMenu/CityButton");

        // Runs the commands and returns what they printed.
        public string Run(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (string command in commands)
            {
                player.Execute(command);
            }
            return output.ToString();
        }

        // The text at PATH as `screen` shows it, or null when it is not shown.
        public string Text(string path)
        {
            foreach (string line in Run("screen").Split('\n'))
            {
                if (line.StartsWith(path + ": "))
                {
                    return line.Substring(path.Length + 2).TrimEnd('\r');
                }
            }
            return null;
        }

        public static T Find<T>(string path) where T : Component => Player.Player.Find(path).GetComponent<T>();
    }
}
