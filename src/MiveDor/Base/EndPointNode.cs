using System.Collections;
namespace MiveDor.Base
{
    class EndPointNode : Node
    {
        public void Generate(ArrayList nodelist) { throw new System.NotImplementedException(); }
    }
}
