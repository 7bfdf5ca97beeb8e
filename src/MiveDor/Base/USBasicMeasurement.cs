/*
 * Builds one simulated measurement record for a tree node. Generate draws random RMS and peak
 * readings and copies the node's id and software id. It fills the remaining settings with fixed
 * values and the current time, overwriting every field on each call.
 */
using System;
using System.Security.Cryptography;

namespace MiveDor.Base
{
    /// <summary>
    /// 测点真实数据
    /// </summary>
    class USBasicMeasurement
    {
        public int nodeId;                  /// 测点父节点ID 
        public bool flag;                   /// 告警等级
        public float rms;                   /// RMS
        public float peak;                  /// 峰值
        public string softId;               /// 测点号
        public int sensitivity;             /// 灵敏度Sensitivity
        public int filter;                  /// 滤波器Filter
        public int resonant;                /// 共振探头Resonant
        public int mixer;                   /// 混频器
        public DateTime timestamp;          /// 时间戳
        public int sensorSerial;            /// 探头序列号
        public int equipmentSerial;         /// 设备序列号
        public int operatorId;              /// 操作者ID

        /// <summary>
        /// 产生测点真实值数据包
        /// </summary>
        /// <param name="node">测点父节点</param>
        public void Generate(Node node)
        {
            bool rmsIspeakBig = true;
            flag = false;
            rms = 0;
            peak = 0;
            // Redraws until the first draw is strictly larger and the smaller draw is nonzero; the
            // smaller becomes rms, so rms always ends below peak. For example, draws 50.3 and 12.7
            // give rms 12.7 and peak 50.3, while an equal or ascending pair assigns nothing and
            // loops again.
            while (rmsIspeakBig)
            {
                float fRms = random.Next(800) / 10f;     // 振动有效值RMS 
                float fPeak = random.Next(800) / 10f;    // 峰值
                if (fRms > fPeak)
                {
                    rms = fPeak;
                    peak = fRms;                    
                }                

                if (rms != 0 && peak != 0)
                {
                    rmsIspeakBig = false;
                }
            }
            nodeId = node.m_id;
            softId = node.m_softId;

            // Integer division floors to tens: Next(80) gives 0 to 79, so 57 becomes 5 and then
            // 50, and results run from 0 to 70.
            sensitivity = random.Next(80) / 10 * 10;//标准灵敏度
            filter = 1;//滤波器参数
            resonant = 40000;//共振探头
            mixer = 38400;//混频器
            timestamp = System.DateTime.Now;
            sensorSerial = 1000;
            equipmentSerial = 270090003;
            operatorId = 1;
        }

        /// <summary>
        /// One generator shared by every instance, created once for the class.
        /// </summary>
        private static Random random = new Random();
     }
}
