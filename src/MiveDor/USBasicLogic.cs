using System;
using System.Collections;
using MiveDor.Base;
using System.Windows.Forms;
using System.Linq;
using MiveDor.Base_Classes.XML;

namespace MiveDor
{
    class USBasicLogic
    {
        //Arraylist for storing Measurements
        private ArrayList m_meas_list = new ArrayList();

        /// <summary>
        /// Adds nrOfNodes generated nodes to nodeList, then creates nrOfMeas measurements
        /// attached to random nodes whose soft id is "0x020A". If no such node exists, it throws.
        /// </summary>
        public void GenerateUSBasicNodes(ArrayList nodeList, int nrOfNodes, int nrOfMeas)
        {
            int actual = 0;
            //Generate nodes
            for (int n = 0; n < nrOfNodes; n++)
            {
                USBasicNode bNode = new USBasicNode();
                try
                {
                    bNode.Generate(nodeList);
                    actual++;
                }
                catch (Exception)
                {
                    // A node whose Generate call threw is left out; the count in actual shows it.
                    continue;
                }
                
                if (bNode != null)
                {
                    nodeList.Add(bNode);
                }
                else
                {
                    throw new Exception("Failed to generate US Basic node.");
                }
            }

            if (actual != nrOfNodes)
            {
                MessageBox.Show(string.Format("Generated {0} nodes in stead of requested {1}.", actual, nrOfNodes));
            }
            // Retrieve all US basic nodes
            var q = from Node node in nodeList where node.m_softId == "0x020A" select node;
            if(q.Count() == 0)
            {
                throw new Exception("Cannot generate US Basic measurements because there are no US basic endpoints");
            }
            Random randomizer = new Random();

            for (int n = 0; n < nrOfMeas; n++)
            {
                // Next returns a value from 0 to count-1, so every node can be picked.
                int randomNode = randomizer.Next(q.Count());
                Node node = q.ElementAt(randomNode);

                USBasicMeasurement bMeas = new USBasicMeasurement();
                bMeas.Generate(node);

                if (bMeas != null)
                {
                    m_meas_list.Add(bMeas);
                }
                else
                {
                    throw new Exception("Failed to generate US Basic measurement.");
                }
            }
        }

        public ArrayList p_meas_list
        {
            get { return m_meas_list; }
            set { m_meas_list = value; }
        }
    }
}
