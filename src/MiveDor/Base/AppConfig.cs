/*
 * Holds the program's global display settings (measurement unit, UI language, date format and time
 * format) as plain string properties. None of them is validated or given a default, so each stays
 * null until something assigns it.
 */
namespace MiveDor.Base
{
    /// <summary>
    /// 程序全局基本配置
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Backing fields, read and written only through the matching p_ properties below.
        /// </summary>
        private string m_unit;
        private string m_timeFormat;
        private string m_language;
        private string m_dateFormat;

        /// 测点单位
        public string p_unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }

        /// UI语言
        public string p_language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        /// 日期格式
        public string p_dateFormat
        {
            get { return m_dateFormat; }
            set { m_dateFormat = value; }
        }

        /// 时间格式
        public string p_timeFormat
        {
            get { return m_timeFormat; }
            set { m_timeFormat = value; }
        }
    }
}
