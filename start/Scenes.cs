// The game's three scenes (Unity's build settings): each name with the builder that creates what it holds.
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string MainMenu = "MainMenu", Depot = "Depot", City = "City";

    public static void Register()
    {
        SceneManager.RegisterScene(MainMenu, MainMenuScene.Build);
        SceneManager.RegisterScene(Depot, DepotScene.Build);
        SceneManager.RegisterScene(City, CityScene.Build);
    }
}
