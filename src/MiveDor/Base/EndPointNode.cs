using System;
using System.Collections;
using System.Linq;
using Persistency.Model;

namespace MiveDor.Base
{
    /// <summary>
    /// A measuring point: a node with a soft id, hung under a node of the tree that is no end
    /// point.
    /// </summary>
    class EndPointNode : Node
    {
        private static Random random = new Random();

        /// <summary>
        /// Takes the lowest id not used in nodelist, a random parent among its nodes without soft
        /// id, one level below that parent, and the measurement node key.
        /// </summary>
        /// <param name="nodelist">nodes generated so far</param>
        public void Generate(ArrayList nodelist)
        {
            Node[] parents = (from Node node in nodelist where node.m_softId == null select node).ToArray();
            if (parents.Length == 0)
            {
                throw new Exception("No tree node to hang the end point node under.");
            }

            m_id = 0;
            while ((from Node node in nodelist where node.m_id == m_id select node).Any())
            {
                m_id++;
            }

            Node parent = parents[random.Next(parents.Length)];
            m_parentId = parent.m_id;
            m_level = parent.m_level + 1;
            m_name = string.Format("{0}{1}", m_prefix_name, m_id);
            m_nodeKey = (int)SQLiteTreeNode.TreeNodeTypes.Measurement;
        }
    }
}
