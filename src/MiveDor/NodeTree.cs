using System.Collections;

namespace MiveDor
{
    /// <summary>
    /// Generated tree of measuring points, parents listed before their children.
    /// </summary>
    public class NodeTree
    {
        #region Private members

        private ArrayList m_list = new ArrayList();

        /// <summary>
        /// Id of the window's "Factory" root tree node, the parent of the level 1 nodes.
        /// </summary>
        private const int ROOT_NODE = 5;

        #endregion

        #region Public methods

        /// <summary>
        /// Adds nrNodes generated nodes to p_list, in the order they are made. A node that found
        /// no parent (id -1) is left out.
        /// </summary>
        /// <param name="nrNodes">number of nodes to generate</param>
        /// <param name="level">uppermost level of the tree</param>
        public void GenerateNodes(int nrNodes, int level)
        {
            for (int n = 0; n < nrNodes; n++)
            {
                Node node = new Node();
                node.Generate(m_list, ROOT_NODE, level);
                if (node.m_id != -1)
                {
                    m_list.Add(node);
                }
            }
        }

        #endregion

        #region Properties

        public ArrayList p_list
        {
            get { return m_list; }
        }

        #endregion
    }
}
