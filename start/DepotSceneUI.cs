// The depot scene's canvas: status bar and time menu along the top, actions and layers toggles along the
// bottom, the build, staff and job menus on the left, the supplier, order and product panels (with the
// buttons that open them) on the right, the logistics layer over the world, and the alert in the middle. The
// world shows through the middle of the screen, which holds no UI (UI under the pointer hides it from the
// world, as VodeoCanvas does).
using System.Collections.Generic;
using DroneDepot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;
using static SceneKit;

public static partial class DepotScene
{
    /// <summary>
    /// Builds the depot scene's canvas in code and returns, in DepotUI, the views the other scene
    /// builders connect to their controllers. BuildCanvas adds VodeoCanvas to the canvas first,
    /// then lays out the time menu, status bar, action and layer toggles, the build, staff,
    /// logistics and job panels, and the alert last. Each of those panels comes from its own
    /// builder method. ToggleButtonGroups tie related buttons together: the time, category and
    /// staff-tab groups have allowSwitchOff false; the action and structure-entry groups set it
    /// true. List views get a PrefabPool whose prefab is a UI prefab asset built here rather than a
    /// child of the canvas.
    /// </summary>
    sealed class DepotUI
    {
        public RectTransform canvas;
        public TimeMenuView timeView;
        public CompanyAlertMenuView alertView;
        public DepotActionsView actionsView;
        public ToggleButton logisticsToggle;
        public BuildStructureMenuView buildView;
        public ManageStaffMenuView staffView;
        public LogisticsLayerController logistics;
        public JobPanelView jobView;
    }

    /// <summary>
    /// Index 0 is January; the array is handed to the status bar.
    /// </summary>
    static readonly string[] monthNames =
        { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

    // A UI prefab asset of that size.
    static RectTransform UIPrefab(string name, float w, float h)
    {
        var rt = Prefab(name).AddComponent<RectTransform>();
        // The w and h arguments go into sizeDelta.
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static Vodeo.OpenCloseView Panel(string name, Transform parent, float x, float y, float w, float h, bool active = false)
    {
        // Panels start inactive unless the caller passes active as true.
        var rt = UI(name, parent, x, y, w, h, active);
        return rt.gameObject.AddComponent<Vodeo.OpenCloseView>();
    }

    // A container whose active children are laid out in a grid (pool copies, generated rows).
    static RectTransform Content(string name, Transform parent, float w, float h, float cellW, float cellH)
    {
        var rt = UI(name, parent, 0, 0, w, h);
        // Cells are cellW × cellH; the build list's 220 × 600 content with 220 × 70 cells is one
        // column with room for eight full rows.
        var grid = rt.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(cellW, cellH);
        return rt;
    }

    static ToggleButtonGroup Group(Component c, bool allowSwitchOff)
    {
        var g = c.Add<ToggleButtonGroup>();
        g.allowSwitchOff = allowSwitchOff;
        return g;
    }

    static DepotUI BuildCanvas(DepotPrefabs prefabs)
    {
        var ui = new DepotUI();
        var canvas = ui.canvas = Canvas("Canvas");
        // Added before anything else, because BuildLogistics looks it up on the canvas with
        // GetComponent.
        canvas.Add<VodeoCanvas>();

        // Time: Pause, Normal, x5, x10 in TimeMode's order; the view wakes before its controller.
        var time = UI("TimeMenu", canvas, 480, 440, 480, 50);
        // Speed toggles belong to a group with allowSwitchOff false.
        var timeGroup = Group(time, false);
        ui.timeView = time.Add<TimeMenuView>();
        // The four toggles are 120 apart on x, from -180 to 180, centred on the menu.
        ui.timeView.timeToggles = new[]
        {
            Toggle("Pause", time, "||", timeGroup, -180, 0), Toggle("Normal", time, ">", timeGroup, -60, 0),
            Toggle("x5", time, ">>", timeGroup, 60, 0), Toggle("x10", time, ">>>", timeGroup, 180, 0),
        };

        BuildStatusBar(canvas);

        // Actions (one menu open at a time) and the logistics layer toggle.
        var actions = UI("ActionsMenu", canvas, -200, -480, 600, 60);
        // This group sets allowSwitchOff to true.
        var actionGroup = Group(actions, true);
        ui.actionsView = actions.Add<DepotActionsView>();
        ui.actionsView.buildToggle = Toggle("BuildToggle", actions, "Build", actionGroup, -200, 0);
        ui.actionsView.workerToggle = Toggle("StaffToggle", actions, "Staff", actionGroup, 0, 0);
        ui.actionsView.robotToggle = Toggle("RobotToggle", actions, "Robots", actionGroup, 200, 0);
        var layers = UI("LayersMenu", canvas, 300, -480, 200, 60);
        // The logistics toggle has no group, so it switches independently of the action toggles.
        ui.logisticsToggle = Toggle("LogisticsToggle", layers, "Logistics");

        ui.buildView = BuildBuildMenu(canvas, prefabs);
        ui.staffView = BuildStaffMenu(canvas);
        ui.logistics = BuildLogistics(canvas);
        ui.jobView = BuildJobPanel(canvas);

        // Centred and inactive at first, with an Image behind the texts; header and body start
        // empty.
        var alert = UI("Alert", canvas, 0, 0, 700, 400, false);
        alert.Add<Image>();
        ui.alertView = alert.Add<CompanyAlertMenuView>();
        ui.alertView.headerText = Text("Header", alert, "", 0, 140);
        ui.alertView.bodyText = Text("Body", alert, "", 0, 20);
        // The confirm button is a toggle with a null group.
        ui.alertView.confirmButton = Toggle("ConfirmButton", alert, "OK", null, 0, -140);
        return ui;
    }

    static void BuildStatusBar(RectTransform canvas)
    {
        // A 1900-wide bar at y 510, with fields spread along x from -760 (money) to 400 (info).
        var bar = UI("StatusBar", canvas, 0, 510, 1900, 50);
        var status = bar.Add<StatusBarView>();
        var money = Text("Money", bar, "", -760, 0);
        status.moneyView = money.Add<Vodeo.GameDesign.Resources.ResourceView>();
        status.moneyView.text = money;
        // A composite format string: formatted with 1200 it reads "1200D".
        status.moneyView.format = "{0}D";
        status.timeField = Text("Time", bar, "", -420, 0);
        status.marketField = Text("Market", bar, "", -120, 0);
        // An array holding a single pie image.
        status.marketPies = new[] { Image("MarketPie", bar, -40, 0, 30, 30) };
        status.tempField = Text("Info", bar, "", 400, 0);
        status.monthNames = monthNames;
    }

    // Categories on the far left, the chosen category's structures (pool of StructureView) beside them.
    static BuildStructureMenuView BuildBuildMenu(RectTransform canvas, DepotPrefabs prefabs)
    {
        var menu = UI("BuildMenu", canvas, -700, 0, 500, 700, false);
        var view = menu.Add<BuildStructureMenuView>();
        // Conveyor is also the first entry in the category list below.
        view.defaultCategory = StructureCategory.Conveyor;
        view.categoryView = Panel("Categories", menu, -150, 0, 180, 600);
        var categoryGroup = Group(view.categoryView, false);
        view.toggles = new List<BuildStructureMenuView.CategoryToggle>();
        var categories = new[] { StructureCategory.Conveyor, StructureCategory.Stations, StructureCategory.Storage,
            StructureCategory.HumanSupport, StructureCategory.Technology, StructureCategory.Other };
        for (int i = 0; i < categories.Length; i++)
        {
            // Each toggle is named and labelled with the enum name; y is 250 - 60 × i, so Conveyor
            // is at 250 and Other (i = 5) at -50.
            var toggle = Toggle(categories[i].ToString(), view.categoryView.transform, categories[i].ToString(), categoryGroup, 0, 250 - 60 * i);
            view.toggles.Add(new BuildStructureMenuView.CategoryToggle { category = categories[i], toggle = toggle });
        }
        view.structureListView = Panel("StructureList", menu, 110, 0, 220, 600);
        var content = Content("Content", view.structureListView.transform, 220, 600, 220, 70);
        // The group lives on the content object; each pooled StructureView's toggle points to it,
        // so all copies share one group.
        var structureGroup = Group(content, true);
        view.stuctureViewPool = content.Add<PrefabPool>();

        // A prefab asset outside the canvas; the pool only holds a reference to it.
        var item = UIPrefab("StructureView", 220, 70);
        var def = item.Add<StructureDefinitionView>();
        // The thumbnail Image and the ToggleButton sit on the item's root, not on children.
        def.thumbnail = item.Add<Image>();
        def.toggleButton = item.Add<ToggleButton>();
        def.toggleButton.group = structureGroup;
        def.backupLabel = Text("Name", item, "", 0, 12);
        def.costLabel = Text("Cost", item, "", 0, -16);
        view.stuctureViewPool.prefab = item.gameObject;
        return view;
    }

    // Hire and Staff tabs; the hire list is a pool of HireView.
    static ManageStaffMenuView BuildStaffMenu(RectTransform canvas)
    {
        var menu = UI("StaffMenu", canvas, -700, 0, 400, 600, false);
        var view = menu.Add<ManageStaffMenuView>();
        var tabs = Group(menu, false);
        view.hireToggle = Toggle("HireTab", menu, "Hire", tabs, -90, 260);
        view.staffToggle = Toggle("StaffTab", menu, "Staff", tabs, 90, 260);
        view.hireView = Panel("Hires", menu, 0, -40, 400, 500);
        // Both panels have the same rectangle, so they overlap in the same place.
        view.staffView = Panel("Staff", menu, 0, -40, 400, 500);
        view.hireViewPool = Content("Content", view.hireView.transform, 400, 500, 400, 120).Add<PrefabPool>();
        view.staffViewPool = Content("Content", view.staffView.transform, 400, 500, 400, 120).Add<PrefabPool>();

        var item = UIPrefab("HireView", 400, 120);
        var hire = item.Add<PotentialHireView>();
        hire.thumbnail = Image("Thumbnail", item, -160, 0, 60, 60);
        hire.nameField = Text("Name", item, "", -20, 35);
        hire.hireBonusField = Text("HireBonus", item, "", -20, 0);
        hire.wageField = Text("Wage", item, "", -20, -35);
        hire.hireButton = Toggle("HireButton", item, "Hire", null, 130, 0);
        view.hireViewPool.prefab = item.gameObject;
        // Both pools use the same PotentialHireView prefab, so staff rows have the same fields and
        // Hire button as hire rows.
        view.staffViewPool.prefab = item.gameObject;
        return view;
    }

    // Over the whole canvas: connection lines, the drag preview and one node view per connection node.
    static LogisticsLayerController BuildLogistics(RectTransform canvas)
    {
        // Sized from the canvas's sizeDelta, so it needs Canvas to have set that first; the layer
        // starts inactive.
        var layer = UI("Logistics", canvas, 0, 0, canvas.sizeDelta.x, canvas.sizeDelta.y, false);
        var controller = layer.Add<LogisticsLayerController>();
        var view = controller.view = layer.Add<LogisticsLayerView>();
        view.canvas = canvas.GetComponent<VodeoCanvas>();
        // Connections, Preview and Nodes all cover the whole layer; as later siblings, the nodes
        // draw over both line renderers.
        var lines = UI("Connections", layer, 0, 0, canvas.sizeDelta.x, canvas.sizeDelta.y);
        view.connectionsView = lines.Add<LogisticsConnectionsView>();
        view.connectionsView.lines = lines.Add<UILinesRenderer>();
        // Neither line renderer takes raycasts, so lines do not catch clicks meant for nodes or
        // the world.
        view.connectionsView.lines.raycastTarget = false;
        view.connectionsView.lines.paths = new List<UILinesRenderer.PathWrapper>();
        view.previewLineRenderer = UI("Preview", layer, 0, 0, canvas.sizeDelta.x, canvas.sizeDelta.y).Add<UILinesRenderer>();
        view.previewLineRenderer.raycastTarget = false;
        view.previewLineRenderer.paths = new List<UILinesRenderer.PathWrapper>();
        var nodes = UI("Nodes", layer, 0, 0, canvas.sizeDelta.x, canvas.sizeDelta.y);
        view.inputPool = NodePool(nodes, "InputNode");
        view.outputPool = NodePool(nodes, "OutputNode");
        view.hybridPool = NodePool(nodes, "HybridNode");
        return controller;
    }

    static PrefabPool NodePool(RectTransform nodes, string name)
    {
        // All three pools are components on the same Nodes object, each with its own 40 × 40
        // prefab carrying an Image, a ConnectionNodeView and a Button.
        var pool = nodes.Add<PrefabPool>();
        var item = UIPrefab(name, 40, 40);
        item.Add<Image>();
        var node = item.Add<ConnectionNodeView>();
        node.button = item.Add<Button>();
        pool.prefab = item.gameObject;
        return pool;
    }

    // A foldout (Toggle "Jobs") showing the job panel with its New Job button.
    static JobPanelView BuildJobPanel(RectTransform canvas)
    {
        // Anchored near the top left, with the foldout strip at y 70 above the 140-high body at y
        // -30.
        var panel = UI("JobPanel", canvas, -780, 400, 300, 200);
        var view = panel.Add<JobPanelView>();
        var foldout = UI("Foldout", panel, 0, 70, 300, 40);
        foldout.Add<Image>();
        var fold = foldout.Add<FoldoutView>();
        // The foldout uses Unity's Toggle, not the ToggleButton used elsewhere, together with an
        // Animator on the same object.
        fold.toggle = foldout.Add<Toggle>();
        fold.animator = foldout.Add<Animator>();
        Text("Label", foldout, "Jobs");
        view.panelToggle = fold;
        view.panelObject = UI("Panel", panel, 0, -30, 300, 140).gameObject;
        // The New Job button lives inside panelObject.
        view.newJobButton = Button("NewJobButton", view.panelObject.transform, "New Job");
        return view;
    }
}
