/*
 * Shows the city header figures and one icon per depot on a canvas. It turns button and icon
 * clicks into events that a controller subscribes to. Icons come from a PrefabPool and are kept in
 * a list matched to the depot array by position. The list grows and shrinks as ShowDepots is
 * called with more or fewer depots.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Vodeo;
using DroneDepot;
using Unity.Mathematics;

namespace DroneDepot.CityProto
{
    public class CityProtoMenuView : MonoBehaviour
    {
        public Action onOpenResearch;
        public Action<uint> onClickDepot;
        public Action<uint> onClickNeighborhood;
        public Action onPause;

        public TMP_Text moneyText;
        public TMP_Text profitText;
        public TMP_Text dpsText;
        public TMP_Text rpsText;
        public TMP_Text researchText;

        public ToggleButton researchButton;
        public ToggleButton pauseButton;
        
        public RectTransform canvasRectTransform;

        public PrefabPool depotIconPool;

        private List<ProtoDepotIconView> depotIcons = new List<ProtoDepotIconView>();

        void OnEnable()
        {
            // Forwarding through ?.Invoke means a click with no subscriber does nothing instead of
            // throwing.
            researchButton.onConfirm = () => { onOpenResearch?.Invoke(); };
            pauseButton.onConfirm = () => { onPause?.Invoke(); };
        }

        void OnDisable()
        {
            // Clearing the callbacks stops a disabled view from raising events.
            researchButton.onConfirm = null;
            pauseButton.onConfirm = null;
        }

        public void ShowData(CityHeaderData data) 
        {
            moneyText.text = "$" + VoHelp.AddCommas(data.money);
            // n2 gives two decimals with group separators in the current culture, so 1234.5 shows
            // as "$1,234.50/sec".
            profitText.text = "$" + data.profitPerSec.ToString("n2") + "/sec";
            dpsText.text = data.dronesPerSec.ToString("n2");
            rpsText.text = data.researchPerSec.ToString("n2");
            // researchProgress is treated as a fraction and floored, so 0.4567 shows as 45%.
            researchText.text = string.Format("{0}%", Mathf.Floor(data.researchProgress * 100));
        }

        public void ShowDepots(DepotData[] depots, Camera worldCamera)
        {
            // spawn if we need
            for (int i = 0; i < depots.Length; ++i) {
                // Icons are spawned only when the list is shorter than the depot array; existing
                // icons are reused by position and redrawn.
                if (depotIcons.Count <= i) {
                    var depotIcon = depotIconPool.Spawn<ProtoDepotIconView>();
                    // Each icon reports its own depot ID, which is passed straight through to
                    // onClickDepot.
                    depotIcon.onSelect = (uint id) => { onClickDepot?.Invoke(id); };
                    depotIcons.Add(depotIcon);
                }
                depotIcons[i].ShowDepot(depots[i], worldCamera, canvasRectTransform);
            }

            // despawn extra icons
            for (int i = depots.Length; i < depotIcons.Count;) {
                depotIconPool.Despawn<ProtoDepotIconView>(depotIcons[i]);
                depotIcons.Remove(depotIcons[i]);
            }
        }

        public void FadeDepot(uint depotId)
        {
            // SingleOrDefault expects at most one icon with this depot ID and throws if several
            // match.
            var depot = depotIcons.SingleOrDefault(icon => icon.depotId == depotId);
            depot.canvasGroup.interactable = false;
            depot.canvasGroup.alpha = 0.1f;
        }

        public void UnfadeAllDepots()
        {
            foreach (var depot in depotIcons) {
                depot.canvasGroup.interactable = true;
                depot.canvasGroup.alpha = 1;
            }
        }
    }
}
