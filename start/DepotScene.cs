// The depot scene: the inside of one depot on a 10x10 grid (the last row, z = 9, is outside). Built as its Unity
// scene would hold it: the camera rig and grab spring, the company with its time and alert menus, the supplier,
// product and order pools, the canvas with every depot menu, the menu controllers, and the depot itself, woken in
// that order (the depot loads StreamingAssets/SaveData/startlayout.txt as it wakes, which needs the rest).
// Inspector values are set so each job plays in minutes: a tick is a quarter second, at most one a frame (a
// month is 192 seconds at normal speed, 24 at x10), orders come soon after products are scanned, and money moves
// through the alerts: 20,000D less the start layout's 3,200D; all seven suppliers' bonuses pass the high mark (19,500D);
// the power bill (1D a unit, 3,600D a month for the start layout) brings it under the low mark (12,000D) in two
// months and below zero in five.
using System.Collections.Generic;
using DroneDepot;
using Outlines;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vodeo;
using static SceneKit;

public static partial class DepotScene
{
    public static void Build()
    {
        var eventSystem = Root("EventSystem");
        eventSystem.Add<EventSystem>();
        var prefabs = BuildPrefabs();

        var audio = Root("AudioManager").Add<AudioManager>();
        audio.sounds = Sounds("PlaceStructure", "InvalidPlacement", "Rotate", "Delete", "CashRegister");

        // The camera rig: DepotView turns DepotCamera about y; the pivot tilts the camera 70 degrees down onto
        // the grid's centre, 14 units away.
        var rig = Root("DepotCamera");
        rig.transform.position = new Vector3(4.5f, 0, 4.5f);
        var depotCamera = rig.Add<DepotCamera>();
        var pivot = Go("Pivot", rig.transform);
        pivot.transform.localRotation = Quaternion.Euler(70, 0, 0);
        var cameraObject = Go("Camera", pivot.transform);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localPosition = new Vector3(0, 0, -14);
        depotCamera.camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<OutlineEffect>();
        var springObject = Root("GrabSpring");
        var spring = depotCamera.grabSpring = springObject.Add<GrabSpring>();
        spring.depotCamera = depotCamera;
        spring.grabDist = 0.25f;

        var companyObject = Root("Company");
        var company = companyObject.Add<CompanyController>();
        company.startingFunds = 20000;
        company.wage = 500;
        company.tickFrequency = 0.25f;
        company.lowMoneyThresh = 12000;
        company.highMoneyThresh = 19500;
        var alertMenu = company.alertMenu = companyObject.Add<CompanyAlertMenuController>();

        var pools = Root("Pools");
        var supplierPool = pools.Add<SupplierPool>();
        var productPool = pools.Add<ProductPool>();
        productPool.supplierPool = supplierPool;
        var orderPool = pools.Add<OrderPool>();
        orderPool.supplierPool = supplierPool;
        orderPool.productPool = productPool;
        orderPool.orderMin = 1;
        orderPool.orderMax = 2;
        orderPool.timeMax = 10f;
        orderPool.productNumberWeight = 0.5f;
        orderPool.chanceWeight = 0.85f;

        var ui = BuildCanvas(prefabs);
        var timeMenu = company.timeMenu = ui.timeView.Add<TimeMenuController>();
        timeMenu.view = ui.timeView;
        alertMenu.view = ui.alertView;

        // The depot: controller and view, the grid's floors, the zone pool and the grid cursor.
        var depotObject = Root("Depot");
        var depot = depotObject.Add<DepotController>();
        depot.depotWidth = 10;
        depot.depotDepth = 10;
        depot.depotFloors = 1;
        depot.costPerPower = 1f;
        var view = depot.view = depotObject.Add<DepotView>();
        var gridView = depot.gridView = Go<DepotGridView>("Grid", depotObject.transform);
        gridView.floorPrefab = prefabs.floor;
        gridView.outsideFloorPrefab = prefabs.outsideFloor;
        gridView.outsideRows = 1;
        depot.zonePool = Go<PrefabPool>("Zones", depotObject.transform);
        depot.zonePool.prefab = prefabs.zone;
        depot.company = company;
        depot.depotCamera = depotCamera;
        company.depot = depot;
        orderPool.depotController = depot;

        view.depotCamera = depotCamera;
        view.gridCursor = Go("GridCursor", depotObject.transform);
        Model(view.gridCursor.transform, "GridCursor");
        view.audioManager = audio;
        view.stampInfo = new TextStampInfo();
        view.goodStampColor = new Color(0.2f, 0.8f, 0.3f, 1f);
        view.badStampColor = new Color(0.9f, 0.2f, 0.2f, 1f);
        view.warningStampColor = new Color(0.95f, 0.75f, 0.1f, 1f);
        view.selectionMask = 1 << SelectLayer;
        view.dragTime = 0.5f;
        // A "Move" press pans about 2.5 units; a "RotateCamera" tap turns 45 degrees.
        view.camMinSpeed = 0.5f;
        view.camAccel = 1f;
        view.camMaxSpeed = 0.5f;
        view.camDecel = 3f;

        // The menus' controllers.
        var menuObject = Root("DepotMenu");
        var menu = depot.menu = menuObject.Add<DepotMenuController>();
        menu.depot = depot;
        var layers = menu.layersMenu = menuObject.Add<DepotLayersController>();
        layers.logisticsLayer = ui.logistics;
        layers.logisticsToggle = ui.logisticsToggle;
        var actions = menu.actionsMenu = menuObject.Add<DepotActionsController>();
        actions.view = ui.actionsView;
        actions.layers = layers;
        var build = actions.buildMenu = menuObject.Add<BuildStructureMenuController>();
        build.view = ui.buildView;
        build.availableStructures = prefabs.structures;
        var staff = actions.staffMenu = menuObject.Add<ManageStaffMenuController>();
        staff.view = ui.staffView;
        staff.depotMenu = menu;
        staff.workerPrefab = prefabs.worker;
        menu.jobPanel = ui.jobView.Add<JobPanelController>();
        menu.jobPanel.view = ui.jobView;

        BuildPanels(ui.canvas, pools, depot, company, orderPool);

        eventSystem.SetActive(true);
        audio.gameObject.SetActive(true);
        rig.SetActive(true);
        springObject.SetActive(true);
        companyObject.SetActive(true);
        pools.SetActive(true);
        ui.canvas.gameObject.SetActive(true);
        menuObject.SetActive(true);
        depotObject.SetActive(true);
    }

    static Sound[] Sounds(params string[] names)
    {
        var sounds = new List<Sound>();
        foreach (string name in names)
        {
            sounds.Add(new Sound { name = name, clip = AudioClip.Create(name, 4410, 1, 44100, false), volume = 1f, pitch = 1f });
        }
        return sounds.ToArray();
    }

    // A panel (inactive until its button opens it) with a ScrollRect whose content lays rows in a grid.
    static RectTransform ScrollPanel(RectTransform owner, float cellW, float cellH, out RectTransform content)
    {
        var panel = UI("Panel", owner, 0, 0, 520, 760, false);
        panel.Add<Image>();
        var scroll = UI("Scroll", panel, 0, 0, 520, 740).Add<ScrollRect>();
        content = scroll.content = Content("Content", scroll.transform, 520, 740, cellW, cellH);
        return panel;
    }

    // The supplier, order and product panels on the right, each opened by its button (SupplierMenuView, which
    // closes the other two). Their controllers sit on always-active objects, so deliveries, the order list and
    // the stock list run while the panels are closed.
    static void BuildPanels(RectTransform canvas, GameObject pools, DepotController depot, CompanyController company, OrderPool orderPool)
    {
        var suppliers = UI("Suppliers", canvas, 640, -20, 520, 760);
        var supplierMenu = suppliers.Add<SupplierMenuController>();
        var supplierPanel = ScrollPanel(suppliers, 260, 50, out _);
        var text = LegacyText("SupplierText", supplierPanel);
        text.gameObject.SetActive(false);
        text.Add<SupplierMenuText>().myText = text;
        var button = Button("SupplierButton", supplierPanel, null);
        button.gameObject.SetActive(false);
        var supplierButton = button.Add<SupplierMenuButton>();
        supplierButton.myText = LegacyText("Label", button.transform);
        supplierButton.myButton = button;
        supplierButton.myObject = button.gameObject;
        supplierMenu.pool = pools;
        supplierMenu.depotController = depot;
        supplierMenu.companyController = company;
        supplierMenu.textTemplate = text.gameObject;
        supplierMenu.buttonTemplate = button.gameObject;
        supplierMenu.supplierButton = supplierButton;
        supplierMenu.needText = supplierMenu.needButtons = true;

        var orders = UI("Orders", canvas, 640, -20, 520, 760);
        var orderMenu = orders.Add<OrderMenuController>();
        orderMenu.pool = pools;
        orderMenu.supplierMenu = supplierMenu;
        orderMenu.depotController = depot;
        var orderView = orders.Add<OrderMenuView>();
        orderView.menu = supplierMenu;
        orderView.pool = pools;
        var orderPanel = ScrollPanel(orders, 520, 80, out _);
        orderView.textTemplate = Text("OrderText", orderPanel).gameObject;
        orderView.textTemplate.SetActive(false);

        var products = UI("Products", canvas, 640, -20, 520, 760);
        var display = products.Add<ProductDisplay>();
        display.productPool = pools.GetComponent<ProductPool>();
        display.supplierPool = pools.GetComponent<SupplierPool>();
        display.menu = supplierMenu;
        var productPanel = ScrollPanel(products, 130, 30, out _);
        display.productInfoTemplate = Text("ProductText", productPanel).gameObject;
        display.productInfoTemplate.SetActive(false);
        var amount = Text("AmountText", productPanel);
        amount.Add<Vodeo.GameDesign.Resources.ResourceView>().text = amount;
        display.depotAmountTemplate = amount.gameObject;
        display.depotAmountTemplate.SetActive(false);

        orderPool.orderMenuView = orderView;
        orderPool.orderMenuController = orderMenu;
        orderPool.productDisplay = display;
        orderPool.supplierMenu = supplierMenu;

        var buttons = UI("PanelButtons", canvas, 860, 440, 160, 60);
        var panels = new[] { supplierPanel.gameObject, orderPanel.gameObject, productPanel.gameObject };
        string[] names = { "SuppliersButton", "OrdersButton", "ProductsButton" };
        string[] labels = { "Suppliers", "Orders", "Products" };
        for (int i = 0; i < panels.Length; i++)
        {
            var b = Button(names[i], buttons, labels[i], null, 0, -60 * i);
            var panelView = b.Add<SupplierMenuView>();
            panelView.panel = panels[i];
            panelView.otherPanels = new List<GameObject>(panels);
            panelView.otherPanels.RemoveAt(i);
            b.onClick.AddListener(panelView.CloseOtherPanels);
            b.onClick.AddListener(panelView.ShowPanel);
        }
    }
}
