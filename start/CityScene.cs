// The city scene: Game (the ECS city loaded from StreamingAssets/SavedCities) with its GameplayVariables,
// meshes and materials; the world camera looking down on the city; the canvas with the HUD
// (CityProtoMenuView), the depot icons and the five menus (CitySceneMenus.cs); and the menu controllers,
// which wake after Game has built the city.
using DroneDepot;
using DroneDepot.CityProto;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;

public static partial class CityScene
{
    // The company colour: routes, owned depot icons.
    static readonly Color companyColor = new Color(0.1f, 0.7f, 0.3f, 1f);

    public static void Build()
    {
        var game = BuildGame();
        var camera = BuildCamera();
        var eventSystem = Root("EventSystem");
        eventSystem.Add<EventSystem>();

        var canvas = Canvas("Canvas");
        var hud = BuildHud(canvas);
        var depotView = DepotMenu(canvas, game.gameplayVariables);
        var neighborhoodView = NeighborhoodMenu(canvas);
        var purchaseView = PurchaseMenu(canvas);
        var researchView = ResearchMenu(canvas);
        var newRouteView = NewRouteMenu(canvas, hud);

        // The controllers: each menu's, then the city's, which reads the city in its Awake.
        var menus = Root("CityMenus");
        var city = menus.Add<CityProtoMenuController>();
        var depotMenu = menus.Add<ProtoDepotMenuController>();
        depotMenu.view = depotView;
        depotMenu.ecs = game;
        depotMenu.cityController = city;
        var neighborhoodMenu = menus.Add<ProtoNeighborhoodMenuController>();
        neighborhoodMenu.view = neighborhoodView;
        var purchaseMenu = menus.Add<ProtoPurchaseMenuController>();
        purchaseMenu.view = purchaseView;
        purchaseMenu.ecs = game;
        purchaseMenu.cityController = city;
        var researchMenu = menus.Add<ProtoResearchMenuController>();
        researchMenu.view = researchView;
        researchMenu.ecs = game;
        var newRouteMenu = menus.Add<ProtoNewRouteMenuController>();
        newRouteMenu.view = newRouteView;
        city.view = hud;
        city.ecs = game;
        city.depotMenu = depotMenu;
        city.neighborhoodMenu = neighborhoodMenu;
        city.purchaseMenu = purchaseMenu;
        city.researchMenu = researchMenu;
        city.newRouteMenu = newRouteMenu;
        city.worldCamera = camera;

        // Game wakes first (it builds the world and loads the city), the controllers last.
        game.gameObject.SetActive(true);
        camera.gameObject.SetActive(true);
        eventSystem.SetActive(true);
        canvas.gameObject.SetActive(true);
        menus.SetActive(true);
    }

    static Game BuildGame()
    {
        var go = Root("Game");
        var game = go.Add<Game>();
        game.gameplayVariables = Variables(go.Add<GameplayVariables>());
        game.droneMesh = new Mesh { name = "Drone" };
        game.droneMat = new Material(Shader.Find("Standard")) { name = "Drone" };
        game.droneMatFaded = new Material(Shader.Find("Standard")) { name = "DroneFaded" };
        game.blipMesh = new Mesh { name = "Blip" };
        game.blipMat = new Material(Shader.Find("Standard")) { name = "Blip" };
        game.blimpMesh = new Mesh { name = "Blimp" };
        game.blimpMat = new Material(Shader.Find("Standard")) { name = "Blimp" };
        game.companyColor = companyColor;
        return game;
    }

    // Tuned so that each city job plays in a few minutes: a square earns its price back in minutes,
    // a research level takes 10 s with one research square, a blimp fills in a few seconds.
    static GameplayVariables Variables(GameplayVariables v)
    {
        v.startingMoney = 3000;
        v.blimpSpeed = 50f;
        v.averageLotsInRange = 20;
        v.squareCountDice = 3;
        v.squareCountDiceAmount = 2;
        v.demandPerLot = 0.5f;
        v.depotCostPerLot = 20f;
        v.depotCostExponential = 1.5f;
        v.shippingDepotModifer = 2f;

        v.dpsGeneratorPrice = 200;
        v.blimpBpsGeneratorPrice = 300;
        v.researchGeneratorPrice = 250;
        v.blimpPrice = 150;

        v.baseBlimpCapacity = 5;
        v.blimpCapacityPerLevel = 5;
        v.baseResearchSpeed = 1f;
        v.researchSpeedPerLevel = 1f;
        v.baseDPS = 2f;
        v.DPSPerLevel = 2f;
        v.baseBlimpDPS = 2f;
        v.BlimpDPSPerLevel = 2f;
        v.baseDroneRange = 150f;
        v.droneRangePerLevel = 50f;
        v.upKeepLogarithmPerLevel = 2f;

        v.baseRangeResearchTime = 10f;
        v.rangeResearchExponent = 2f;
        v.baseDPSResearchTime = 10f;
        v.dpsResearchExponent = 2f;
        v.baseBpsResearchTime = 10f;
        v.bpsResearchExponent = 2f;
        v.baseUpkeepResearchTime = 10f;
        v.upkeepResearchExponent = 2f;
        v.baseRpsResearchTime = 10f;
        v.rpsResearchExponent = 2f;
        v.baseCapacityResearchTime = 10f;
        v.capacityResearchExponent = 2f;

        v.dpsUpkeep = 0.2f;
        v.bpsUpkeep = 0.2f;
        v.rpsUpkeep = 0.2f;
        v.depotUpkeep = 0.5f;
        v.blimpUpkeep = 0.2f;
        return v;
    }

    // The city spans (0..400, 0..400) on the ground; the camera looks straight down on its middle.
    static Camera BuildCamera()
    {
        var go = Root("Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(200, 450, 200);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        return go.Add<Camera>();
    }

    // The HUD on the canvas: money, profit, DPS, RPS and research texts, the research and pause buttons,
    // and the depot icons, one a depot, over the whole canvas.
    static CityProtoMenuView BuildHud(RectTransform canvas)
    {
        var view = canvas.Add<CityProtoMenuView>();
        var hud = UI("HUD", canvas, 0, 500, 1920, 80);
        view.moneyText = Text("Money", hud, "", -700);
        view.profitText = Text("Profit", hud, "", -450);
        view.dpsText = Text("DPS", hud, "", -200);
        view.rpsText = Text("RPS", hud, "", 50);
        view.researchText = Text("Research", hud, "", 300);
        view.researchButton = Toggle("ResearchButton", hud, "Research", null, 550);
        view.pauseButton = Toggle("PauseButton", hud, "Pause", null, 800);
        view.canvasRectTransform = canvas;

        var icons = UI("DepotIcons", canvas, 0, 0, 0, 0);
        icons.anchorMin = Vector2.zero;
        icons.anchorMax = Vector2.one;
        view.depotIconPool = icons.Add<PrefabPool>();
        view.depotIconPool.prefab = DepotIconPrefab();
        return view;
    }

    // A depot icon: its background takes the company colour when owned; "Supplier" or "Depot" tells
    // whether it has suppliers; faded (CanvasGroup) it can't be clicked.
    static GameObject DepotIconPrefab()
    {
        var go = Prefab("DepotIcon");
        go.Add<RectTransform>().sizeDelta = new Vector2(60, 60);
        var icon = go.Add<ProtoDepotIconView>();
        icon.backgrounds = new[] { go.Add<UnityEngine.UI.Image>() };
        icon.canvasGroup = go.Add<CanvasGroup>();
        icon.button = go.Add<Vodeo.ToggleButton>();
        icon.ownedColor = companyColor;
        icon.supplierObject = Text("Supplier", go.transform, "Supplier").gameObject;
        icon.nonSupplierObject = Text("Depot", go.transform, "Depot").gameObject;
        return go;
    }
}
