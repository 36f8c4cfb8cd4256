/*
 * Registers each enabled connection node in one of three static lists chosen by its node type.
 * This lets other code list every active input, output or hybrid node without searching the scene.
 * Enabling adds the node to the list for its current type and disabling removes it. The lists are
 * created on first access and shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot
{
    public class ConnectionNode : MonoBehaviour
    {
        public enum NodeType
        {
            Input,
            Output,
            Hybrid
        }

        /// <summary>
        /// Set the type before the component is enabled. OnDisable removes the node from the list
        /// for the type it has at that moment, so a change while enabled leaves the node in the old
        /// list.
        /// </summary>
        public NodeType nodeType = NodeType.Hybrid;
        public bool isInput => nodeType == NodeType.Input;
        public bool isOutput => nodeType == NodeType.Output;
        public bool isHybrid => nodeType == NodeType.Hybrid;
        public WorkerSupervisor supervisor { get; set; }

        /// <summary>
        /// Static and never cleared here, so only OnDisable takes a node out of these lists.
        /// </summary>
        private static List<ConnectionNode> _allInputs;
        public static List<ConnectionNode> allInputs
        {
            get
            {
                if (_allInputs == null)
                {
                    _allInputs = new List<ConnectionNode>();
                }

                return _allInputs;
            }
        }

        private static List<ConnectionNode> _allOutputs;
        public static List<ConnectionNode> allOutputs
        {
            get
            {
                if (_allOutputs == null)
                {
                    _allOutputs = new List<ConnectionNode>();
                }

                return _allOutputs;
            }
        }
        private static List<ConnectionNode> _allHybrids;
        public static List<ConnectionNode> allHybrids
        {
            get
            {
                if (_allHybrids == null)
                {
                    _allHybrids = new List<ConnectionNode>();
                }

                return _allHybrids;
            }
        }

        void OnEnable()
        {
            switch(nodeType)
            {
                case NodeType.Input:
                    allInputs.Add(this);
                    break;
                case NodeType.Output:
                    allOutputs.Add(this);
                    break;
                case NodeType.Hybrid:
                    allHybrids.Add(this);
                    break;
            }
        }

        void OnDisable()
        {
            switch(nodeType)
            {
                case NodeType.Input:
                    allInputs.Remove(this);
                    break;
                case NodeType.Output:
                    allOutputs.Remove(this);
                    break;
                case NodeType.Hybrid:
                    allHybrids.Remove(this);
                    break;
            }
        }
    }
}
