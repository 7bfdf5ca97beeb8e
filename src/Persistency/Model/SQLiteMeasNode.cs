using System.Collections.Generic;
namespace Persistency.Model
{
    class SQLiteMeasNode : SQLiteTreeNode
    {
        public string p_softId { get; set; }
        public List<USBasicMeas> p_usBasicList { get; set; }
        public List<USExtendedMeas> p_usExtendedList { get; set; }
        public List<RpmMeas> p_RpmList { get; set; }
        public List<TemperatureMeas> p_TempList { get; set; }
        public List<MFLMeas> p_MFLList { get; set; }
    }
}
