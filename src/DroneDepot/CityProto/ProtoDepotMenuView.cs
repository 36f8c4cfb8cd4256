/*
 * Depot detail panel. ShowDepot writes the stat text and keeps one pooled square row and one
 * pooled route row for each entry in the data, reusing rows that already exist. Buttons and rows
 * raise uint events carrying depotId, a square id or a route id. The panel changes no game state
 * itself and leaves that to its subscribers.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoDepotMenuView : OpenCloseView
    {
        public Action<uint> onBuildDps;
        public Action<uint> onBuildBlimpDps;
        public Action<uint> onBuildResearch;
        public Action<uint> onAddRoute;
        public Action<uint> onSquareUpgrade;
        public Action<uint> onSquareDestroy;
        public Action<uint> onRouteAddBlimp;
        public Action<uint> onRouteRemoveBlimp;

        public TMP_Text nameText;
        public TMP_Text detailText1;
        public TMP_Text detailText2;
        public TMP_Text upkeepText;
        public ToggleButton closeButton;

        public ToggleButton buildDpsButton;
        public ToggleButton buildBlimpDpsButton;
        public ToggleButton buildResearchButton;
        public ToggleButton addRouteButton;

        public PrefabPool squarePool;
        public PrefabPool routePool;

        /// <summary>
        /// These are the rows currently spawned, in data order: row i shows data entry i.
        /// </summary>
        List<ProtoSquareView> squares = new List<ProtoSquareView>();
        List<ProtoRouteView> routes = new List<ProtoRouteView>();

        /// <summary>
        /// Set by ShowDepot. The button lambdas read it only when pressed, so they report the last
        /// depot shown.
        /// </summary>
        public uint depotId { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The close task is started but not awaited.
            closeButton.onConfirm = () => Close();
            buildDpsButton.onConfirm = () => onBuildDps?.Invoke(depotId);
            buildBlimpDpsButton.onConfirm = () => onBuildBlimpDps?.Invoke(depotId);
            buildResearchButton.onConfirm = () => onBuildResearch?.Invoke(depotId);
            addRouteButton.onConfirm = () => onAddRoute?.Invoke(depotId);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            closeButton.onConfirm = null;
            buildDpsButton.onConfirm = null;
            buildBlimpDpsButton.onConfirm = null;
            buildResearchButton.onConfirm = null;
            addRouteButton.onConfirm = null;
        }

        public void ShowDepot(DepotData data)
        {
            // When the depot has suppliers, available supply is shown as Infinite rather than as a
            // number.
            string availableDps = data.hasSuppliers ? "Infinite" : data.availableDps.ToString("n2");
            string localDpsLine = $"Local DPS:\t\t\t<b>{data.localDps.ToString("n2")}</b>";
            string blimpDpsLine = $"Blimp DPS:\t\t<b>{data.blimpDps.ToString("n2")}</b>";
            string researchLine = $"Research:\t\t\t<b>{data.rps.ToString("n2")}</b>";
            string availableDpsLine = $"Available DPS:\t\t<b>{availableDps}</b>";
            string generatedDpsLine = $"Generated DPS:\t\t<b>{data.generatedDps.ToString("n2")}</b>";
            string demandDpsLine = $"Demand DPS:\t\t<b>{data.demandDps.ToString("n2")}</b>";
            string upkeepLine = $"Upkeep Cost:\t\t<b>${data.upkeep.ToString("n2")}/sec</b>";

            depotId = data.id;
            nameText.text = data.name;
            detailText1.text = $"{localDpsLine}\n{blimpDpsLine}\n{researchLine}";
            detailText2.text = $"{availableDpsLine}\n{generatedDpsLine}\n{demandDpsLine}";
            upkeepText.text = upkeepLine;

            for (int i = 0; i < data.squares.Length; i++)
            {
                // A row is spawned only when there are fewer rows than entries. Callbacks are
                // wired once here and stay in place on reuse, because ShowSquare only updates the
                // data.
                if (squares.Count <= i)
                {
                    var squareView = squarePool.Spawn<ProtoSquareView>();
                    squareView.onUpgrade = (id) => onSquareUpgrade?.Invoke(id);
                    squareView.onDestroy = (id) => onSquareDestroy?.Invoke(id);
                    squares.Add(squareView);
                }
                squares[i].ShowSquare(data.squares[i]);
            }
            // There is no increment: each pass despawns and removes index i, which shifts the rest
            // down, until Count equals Length. With 5 rows and 3 squares, the rows at indices 3
            // and 4 are removed.
            for (int i = data.squares.Length; i < squares.Count;)
            {
                squarePool.Despawn<ProtoSquareView>(squares[i]);
                squares.Remove(squares[i]);
            }

            for (int i = 0; i < data.routes.Length; i++)
            {
                if (routes.Count <= i)
                {
                    var routeView = routePool.Spawn<ProtoRouteView>();
                    routeView.onAddBlimp = (id) => onRouteAddBlimp?.Invoke(id);
                    routeView.onRemoveBlimp = (id) => onRouteRemoveBlimp?.Invoke(id);
                    routes.Add(routeView);
                }
                routes[i].ShowRoute(data.routes[i]);
            }
            // Surplus route rows are trimmed the same way as the square rows.
            for (int i = data.routes.Length; i < routes.Count;)
            {
                routePool.Despawn<ProtoRouteView>(routes[i]);
                routes.Remove(routes[i]);
            }
        }
    }
}
