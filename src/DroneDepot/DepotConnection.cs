/*
 * Links an input and an output ConnectionNode. ReplaceNode swaps a node out at either end, and
 * GetOppositeNode walks from one end to the other.
 */
using System;
using UnityEngine;

namespace DroneDepot
{
    public class DepotConnection
    {
        public Action<DepotConnection> onWasDevoured;

        public ConnectionNode input { get; private set; }
        public ConnectionNode output { get; private set; }

        public DepotConnection(DepotState depot, ConnectionNode input, ConnectionNode output)
        {
            // Null nodes are only logged; the connection is still built with them.
            if (input == null)
            {
                Debug.LogError("DepotConnection does not support null input nodes");
            }
            if (output == null)
            {
                Debug.LogError("DepotConnection does not support null output nodes");
            }

            this.input = input;
            this.output = output;
        }

        public void Destroy()
        {
            //Currently just lets itself be garbage collected by no longer being referenced by other objects
        }

        public void ReplaceNode(ConnectionNode oldNode, ConnectionNode newNode)
        {
            // Both ends are checked, so if the input and output are the same node, both are
            // replaced.
            if (input == oldNode)
            {
                input = newNode;
            }
            if (output == oldNode)
            {
                output = newNode;
            }
        }

        public ConnectionNode GetOppositeNode(ConnectionNode startNode)
        {
            // The input is checked first, so if both ends are the same node, the output is
            // returned, which is that same node. A node at neither end logs an error and yields
            // null.
            if (startNode == input)
            {
                return output;
            }
            else if (startNode == output)
            {
                return input;
            }
            else
            {
                Debug.LogError("Trying to get other node, but this connection does not have startNode");
                return null;
            }
        }
    }
}
