namespace MiveDor.Base_Classes.XML
{
    class XMLDeviceInfo : XMLRecheck
    {
        public void LoadDeviceInfo() { throw new System.NotImplementedException(); }
    }
}
