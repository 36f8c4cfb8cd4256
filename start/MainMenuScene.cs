// The main menu scene: a title and two start buttons. ProtoMainMenuView and ProtoMainMenuController sit on
// the maker's MainMenuView/MainMenuController, whose start button loads startSceneName (the depot) while
// the second one loads startSceneName2 (the city).
using DroneDepot;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;

public static class MainMenuScene
{
    public static void Build()
    {
        var eventSystem = Root("EventSystem");
        eventSystem.Add<EventSystem>();

        var canvas = Canvas("MainMenu");
        Text("Title", canvas, "Drone Depot", 0, 300);
        var depotButton = Toggle("DepotButton", canvas, "Start Depot", null, 0, 40);
        var cityButton = Toggle("CityButton", canvas, "Start City", null, 0, -40);

        var view = canvas.Add<ProtoMainMenuView>();
        view.startButton = depotButton;
        view.startButton2 = cityButton;
        var controller = canvas.Add<ProtoMainMenuController>();
        controller.view = view;
        controller.protoView = view;
        controller.startSceneName = Scenes.Depot;
        controller.startSceneName2 = Scenes.City;

        eventSystem.SetActive(true);
        canvas.gameObject.SetActive(true);
    }
}
