/*
 * Maps one row of the tb_RealTimeDataInverter table for SqlSugar: a single reading for the device
 * identified by SN, with its record time and numeric measurements. The class only stores values
 * and has no behaviour of its own.
 */
using SqlSugar;
using System;

namespace S.DbModels.DbModels
{
    [SugarTable("tb_RealTimeDataInverter")]
    [Serializable]
    public class tb_RealTimeDataInverter
    {
        public tb_RealTimeDataInverter()
        { }

        /// <summary>
        /// Marked as primary key and identity, so SqlSugar leaves it out of inserts and the
        /// database assigns it; the default of 0 stays until a row is read back.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; } = 0;

        public string SN { get; set; }

        public string DeviceType { get; set; }

        /// <summary>
        /// Held as text rather than DateTime, so sorting or range filters on it compare strings
        /// unless the value is converted first.
        /// </summary>
        public string RecordTime { get; set; }

        public int PVMode { get; set; }

        public decimal BattVolt { get; set; }

        public decimal BattCurr { get; set; }

        public decimal BattWatt { get; set; }

        public decimal ROpVolt { get; set; }

        public decimal ROpCurr { get; set; }

        public decimal ROpFreq { get; set; }

        public decimal RLineVolt { get; set; }

        public decimal RLineCurr { get; set; }

        public decimal RLineFreq { get; set; }

        public decimal RLoadWatt { get; set; }

        public decimal RLoadVA { get; set; }

        public decimal RLoadPct { get; set; }

        public decimal SccPvVolt { get; set; }

        public decimal SccChgPower { get; set; }

        public string DataType { get; set; }
    }
}
