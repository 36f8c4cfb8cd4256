/*
 * Connects the research view to the depot system. Starting a field chooses that field for
 * ecs.player, and stopping chooses ushort.MaxValue instead of a field id.
 */
using System.Threading.Tasks;
using UnityEngine;
using Vodeo;

namespace DroneDepot.CityProto
{
    public class ProtoResearchMenuController : MonoBehaviour, IOpenCloseController
    {
        public ProtoResearchMenuView view;
        public Game ecs;
        
        public bool isOpen => view.isOpen;

        public Task Open()
        {
            return view.Open();
        }

        public Task Close()
        {
            return view.Close();
        }

        public void ShowResearch(ResearchData data)
        {
            view.ShowResearch(data);
        }

        void OnEnable()
        {
            view.onStartResearch += OnStartResearch;
            view.onStopResearch += OnStopResearch;
        }

        void OnDisable()
        {
            view.onStartResearch -= OnStartResearch;
            view.onStopResearch -= OnStopResearch;
        }

        void OnStartResearch(uint id)
        {
            // The uint id is narrowed to ushort, so an id above 65535 wraps around.
            ecs.depotSystem.ChooseResearch((ushort)id, ecs.player);
        }
        void OnStopResearch(uint id)
        {
            // Stopping ignores which field was toggled off.
            ecs.depotSystem.ChooseResearch(ushort.MaxValue, ecs.player);
        }
    }
}
