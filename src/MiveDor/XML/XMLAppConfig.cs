using MiveDor.Base;
namespace MiveDor.XML
{
    internal class XMLAppConfig : XML
    {
        public void LoadApplicationParameters(ref AppConfig apc) { throw new System.NotImplementedException(); }
        public void StoreApplicationParameters(AppConfig apc) { throw new System.NotImplementedException(); }
    }
}
