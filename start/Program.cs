// The start: registers the scenes, loads the main menu and lets the player play it from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Engine.Init();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MainMenu);
        new Player.Player(Console.Out).Run(Console.In);
    }
}
