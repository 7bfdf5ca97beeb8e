using System.Collections;
namespace MiveDor
{
    public class NodeTree
    {
        public ArrayList p_list { get; set; }
        public void GenerateNodes(int nrNodes, int level) { throw new System.NotImplementedException(); }
    }
}
