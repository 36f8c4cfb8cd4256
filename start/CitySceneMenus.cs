// The city's five menus (closed: inactive until opened) with their pools and prefabs: the depot menu
// (squares, routes, build and route buttons), the neighbourhood menu, the purchase menu, the research
// menu (one field a research) and the new-route menu.
using DroneDepot;
using DroneDepot.CityProto;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;
using static SceneKit;

public static partial class CityScene
{
    // A closed menu panel on the canvas with its view and a "Close" button.
    static T Menu<T>(string name, Transform canvas, float x, out ToggleButton close) where T : OpenCloseView
    {
        var panel = UI(name, canvas, x, 0, 600, 800, false);
        panel.Add<Image>();
        close = Toggle("Close", panel, "Close", null, 250, 370);
        return panel.Add<T>();
    }

    // A pool of prefab copies, kept under the object of that name.
    static PrefabPool Pool(string name, Component parent, GameObject prefab, float y)
    {
        var pool = UI(name, parent.transform, 0, y, 560, 200).Add<PrefabPool>();
        pool.prefab = prefab;
        return pool;
    }

    static ProtoDepotMenuView DepotMenu(Transform canvas, GameplayVariables v)
    {
        var view = Menu<ProtoDepotMenuView>("DepotMenu", canvas, -600, out var close);
        view.closeButton = close;
        view.nameText = Text("Name", view.transform, "", 0, 370);
        view.detailText1 = Text("Details1", view.transform, "", -150, 300);
        view.detailText2 = Text("Details2", view.transform, "", 150, 300);
        view.upkeepText = Text("Upkeep", view.transform, "", 0, 240);
        view.buildDpsButton = Toggle("BuildDps", view.transform, $"Build DPS (${v.dpsGeneratorPrice})", null, -200, 180);
        view.buildBlimpDpsButton = Toggle("BuildBlimpDps", view.transform, $"Build Blimp DPS (${v.blimpBpsGeneratorPrice})", null, 0, 180);
        view.buildResearchButton = Toggle("BuildResearch", view.transform, $"Build Research (${v.researchGeneratorPrice})", null, 200, 180);
        view.addRouteButton = Toggle("AddRoute", view.transform, $"Add Route (${v.blimpPrice})", null, 0, 120);
        view.squarePool = Pool("Squares", view, SquarePrefab(), -20);
        view.routePool = Pool("Routes", view, RoutePrefab(v), -250);
        return view;
    }

    // A depot square: a click upgrades it, a right click destroys it; its "Label" shows its power.
    static GameObject SquarePrefab()
    {
        var go = Prefab("Square");
        go.Add<RectTransform>().sizeDelta = new Vector2(80, 80);
        var square = go.Add<ProtoSquareView>();
        square.square = go.Add<Image>();
        square.button = go.Add<ToggleButton>();
        square.clickDetector = go.Add<ClickDetector>();
        square.text = Text("Label", go.transform);
        square.dpsColor = new Color(0.2f, 0.5f, 1f, 1f);
        square.blimpDpsColor = new Color(1f, 0.6f, 0.1f, 1f);
        square.researchColor = new Color(0.7f, 0.3f, 0.9f, 1f);
        return go;
    }

    // A route: its destination, its blimps, and buttons that add or remove a blimp.
    static GameObject RoutePrefab(GameplayVariables v)
    {
        var go = Prefab("Route");
        go.Add<RectTransform>().sizeDelta = new Vector2(560, 100);
        var route = go.Add<ProtoRouteView>();
        route.destinationName = Text("Destination", go.transform, "", -180, 30);
        route.details = Text("Details", go.transform, "", -180, -20);
        route.addButton = Toggle("AddBlimp", go.transform, $"Add Blimp (${v.blimpPrice})", null, 180, 25);
        route.removeButton = Toggle("RemoveBlimp", go.transform, "Remove Blimp", null, 180, -25);
        return go;
    }

    // Filled once with made-up figures; nothing in the game opens it.
    static ProtoNeighborhoodMenuView NeighborhoodMenu(Transform canvas)
    {
        var view = Menu<ProtoNeighborhoodMenuView>("NeighborhoodMenu", canvas, 600, out var close);
        view.closeButton = close;
        view.nameText = Text("Name", view.transform, "", 0, 370);
        view.detailText = Text("Details", view.transform, "", 0, 250);
        return view;
    }

    // The purchase preview: name, details, one plain square a depot square, and the "Buy" button whose
    // label shows the price.
    static ProtoPurchaseMenuView PurchaseMenu(Transform canvas)
    {
        var view = Menu<ProtoPurchaseMenuView>("PurchaseMenu", canvas, -600, out var close);
        view.closeButton = close;
        view.nameText = Text("Name", view.transform, "", 0, 370);
        view.detailText = Text("Details", view.transform, "", 0, 280);
        var squarePrefab = Prefab("PurchaseSquare");
        squarePrefab.Add<RectTransform>().sizeDelta = new Vector2(80, 80);
        squarePrefab.Add<Image>();
        view.squarePool = Pool("Squares", view, squarePrefab, 50);
        view.purchaseButton = Toggle("Buy", view.transform, "", null, 0, -300);
        view.buttonText = view.purchaseButton.transform.Find("Label").GetComponent<TMPro.TMP_Text>();
        return view;
    }

    static ProtoResearchMenuView ResearchMenu(Transform canvas)
    {
        var view = Menu<ProtoResearchMenuView>("ResearchMenu", canvas, 600, out var close);
        view.closeButton = close;
        Text("Title", view.transform, "Research", 0, 370);
        view.fieldPool = Pool("Fields", view, FieldPrefab(), 0);
        return view;
    }

    // A research field: a toggle (on: being researched) with its name and values, its progress as text
    // and as a bar, and an overlay shown while it is not being researched.
    static GameObject FieldPrefab()
    {
        var go = Prefab("Field");
        go.Add<RectTransform>().sizeDelta = new Vector2(560, 120);
        go.Add<Image>();
        var field = go.Add<ProtoResearchFieldView>();
        field.button = go.Add<ToggleButton>();
        field.buttonText = Text("Label", go.transform, "", 0, 30);
        field.progressText = Text("Progress", go.transform, "", 0, -20);
        var bar = UI("Bar", go.transform, 0, 0, 0, 0);
        bar.Add<Image>();
        bar.anchorMin = new Vector2(0, 0);
        bar.anchorMax = new Vector2(0, 0.2f);
        field.percentBar = bar;
        var overlay = UI("Overlay", go.transform, 0, 0, 560, 120);
        overlay.Add<Image>().raycastTarget = false;
        field.disableOverlay = overlay.gameObject;
        return go;
    }

    // Open while the player picks the new route's destination; the origin and the depots it already
    // serves are faded on the map.
    static ProtoNewRouteMenuView NewRouteMenu(Transform canvas, CityProtoMenuView cityView)
    {
        var view = Menu<ProtoNewRouteMenuView>("NewRouteMenu", canvas, 600, out var close);
        view.closeButton = close;
        view.cityView = cityView;
        Text("Title", view.transform, "Pick the destination depot", 0, 370);
        return view;
    }
}
