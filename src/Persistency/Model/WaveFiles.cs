/*
 * Holds the metadata of one wave file as a mutable record: wave, mesId and node identifiers, a
 * name, sample rate, sample count and bits per sample. Each value is exposed through a plain
 * get/set property with no checks, and ToString renders them all on one line.
 */
using System;

namespace Persistency.Model
{
    class WaveFiles
    {
        /// <summary>
        /// The numeric fields are nullable, so a value never assigned reads as null rather than
        /// zero.
        /// </summary>
        private int? m_waveId;
        private int? m_mesId;
        private int? m_nodeId;
        private String m_waveName;
        private int? m_sampleRate;
        private int? m_nbSamples;
        private int? m_bitsPerSample;

        /// <summary>
        /// Static, so the type name can be read without an instance.
        /// </summary>
        public static String className
        {
            get { return "WaveFiles"; }
        }

        public int? p_waveId
        {
            get { return m_waveId; }
            set { m_waveId = value; }
        }

        public int? p_mesId
        {
            get { return m_mesId; }
            set { m_mesId = value; }
        }

        public int? p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public String p_waveName
        {
            get { return m_waveName; }
            set { m_waveName = value; }
        }

        public int? p_sampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }

        public int? p_nbSamples
        {
            get { return m_nbSamples; }
            set { m_nbSamples = value; }
        }
        public int? p_bitsPerSample
        {
            get { return m_bitsPerSample; }
            set { m_bitsPerSample = value; }
        }
        public override String ToString()
        {
            // Null fields show as empty text, since String.Format writes null arguments as empty
            // strings.
            return String.Format("WaveFiles: waveId {0}, mesId {1}, nodeId {2}, waveName {3}, sampleRate {4}, nbSamples {5}, bitsPerSample {6}",
                m_waveId, m_mesId, m_nodeId, m_waveName, m_sampleRate, m_nbSamples, m_bitsPerSample);
        }
    }
}
