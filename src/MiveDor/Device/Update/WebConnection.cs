using MiveDor.Base_Classes.XML;
namespace MiveDor.Device.Update
{
    class WebConnection
    {
        public WebConnection(XMLDeviceInfo info) { }
        public void GetXMLFile() { throw new System.NotImplementedException(); }
        public void ParseXMLParameters() { throw new System.NotImplementedException(); }
        public string p_XMLResponse, p_Server, p_Username, p_Password, p_FirmwareFilename, p_FirmwarePath, p_FpgaFilename, p_FpgaPath, p_KernelFilename, p_KernelPath, p_customerMsg;
    }
}
