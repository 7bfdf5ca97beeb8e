namespace Persistency.Model
{
    class RpmMeas
    {
        public static string className = typeof(RpmMeas).Name;
        public static System.Globalization.CultureInfo p_xmlCulture;
        public int? p_nodeId { get; set; }
    }
}
