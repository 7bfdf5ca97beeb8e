namespace Persistency.Model
{
    class MFLMeas
    {
        public static string className = typeof(MFLMeas).Name;
        public static System.Globalization.CultureInfo p_xmlCulture;
        public int? p_nodeId { get; set; }
    }
}
