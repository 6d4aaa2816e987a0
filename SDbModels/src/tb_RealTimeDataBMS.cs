/*
 * Maps one row of the tb_RealTimeDataBMS table for SqlSugar: a single reading for the unit
 * identified by SN at a recorded time. Pack-wide values such as voltage, current, counters and
 * totals are non-nullable. The sixteen per-cell voltage columns and sixteen per-cell temperature
 * columns are nullable, so a row can hold fewer cells. No logic lives here; rows are only
 * populated and persisted through the ORM.
 */
using SqlSugar;
using System;

namespace S.DbModels
{
    [SugarTable("tb_RealTimeDataBMS")]
    [Serializable]
    public class tb_RealTimeDataBMS
    {
        public tb_RealTimeDataBMS()
        { }

        /// <summary>
        /// Primary key and identity, so the database generates it on insert; the initial 0 is
        /// overwritten only when a row is loaded.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; } = 0;

        public string SN { get; set; }

        /// <summary>
        /// Stored as a string, not DateTime, so database ordering and comparisons on it are
        /// textual.
        /// </summary>
        public string RecordTime { get; set; }

        public int BmsMode { get; set; }

        public decimal BattVolt { get; set; }

        public decimal BattCurr { get; set; }

        /// <summary>
        /// Temperatures here and in the cell columns are whole numbers, so any fractional reading
        /// is lost before it reaches this property.
        /// </summary>
        public int AmbTemp { get; set; }

        public int BmsSoc { get; set; }

        public int BmsSoh { get; set; }

        public int BmsCycleCnt { get; set; }

        public decimal BmsChgAh { get; set; }

        public decimal BmsChgWh { get; set; }

        public decimal BmsChgTime { get; set; }

        public decimal BmsDcgAh { get; set; }

        public decimal BmsDcgWh { get; set; }

        public decimal BmsDcgTime { get; set; }

        public decimal BmsRunTime { get; set; }

        /// <summary>
        /// Cell slots 01 through 16 are nullable, so a reading with fewer cells can leave the
        /// remaining slots NULL rather than storing zero, which would look like a real measurement.
        /// </summary>
        public decimal? CellVolt01 { get; set; }

        public decimal? CellVolt02 { get; set; }

        public decimal? CellVolt03 { get; set; }

        public decimal? CellVolt04 { get; set; }

        public decimal? CellVolt05 { get; set; }

        public decimal? CellVolt06 { get; set; }

        public decimal? CellVolt07 { get; set; }

        public decimal? CellVolt08 { get; set; }

        public decimal? CellVolt09 { get; set; }

        public decimal? CellVolt10 { get; set; }

        public decimal? CellVolt11 { get; set; }

        public decimal? CellVolt12 { get; set; }

        public decimal? CellVolt13 { get; set; }

        public decimal? CellVolt14 { get; set; }

        public decimal? CellVolt15 { get; set; }

        public decimal? CellVolt16 { get; set; }

        /// <summary>
        /// Per-cell temperatures follow the same nullable sixteen-slot layout as the voltages, but
        /// each is its own column, and nothing here requires a slot's voltage and temperature to be
        /// filled together.
        /// </summary>
        public int? CellTemp01 { get; set; }

        public int? CellTemp02 { get; set; }

        public int? CellTemp03 { get; set; }

        public int? CellTemp04 { get; set; }

        public int? CellTemp05 { get; set; }

        public int? CellTemp06 { get; set; }

        public int? CellTemp07 { get; set; }

        public int? CellTemp08 { get; set; }

        public int? CellTemp09 { get; set; }

        public int? CellTemp10 { get; set; }

        public int? CellTemp11 { get; set; }

        public int? CellTemp12 { get; set; }

        public int? CellTemp13 { get; set; }

        public int? CellTemp14 { get; set; }

        public int? CellTemp15 { get; set; }

        public int? CellTemp16 { get; set; }
    }
}
