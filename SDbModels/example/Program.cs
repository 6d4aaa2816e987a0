/*
 * Prints two sample readings, one battery and one inverter, as text built by reflection over their
 * SqlSugar attributes. For each reading it gives the table name from the type's SugarTable
 * attribute, then every property whose SugarColumn is a primary key, then every public property
 * with its type and current value. Main only builds the two objects and writes what Describe
 * returns.
 */
using S.DbModels;
using S.DbModels.DbModels;
using SqlSugar;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace S.DbModels.Example
{
    /// <summary>
    /// Builds one battery reading and one inverter reading and prints the table, the identity key
    /// and the columns that their SqlSugar attributes and properties give them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var bms = new tb_RealTimeDataBMS
            {
                SN = "BMS-0001", RecordTime = "2026-12-14 08:00:00", BmsMode = 1, BattVolt = 52.4m, BattCurr = -3.2m,
                AmbTemp = 25, BmsSoc = 87, BmsSoh = 98, BmsCycleCnt = 112, CellVolt01 = 3.275m, CellVolt02 = 3.281m, CellTemp01 = 24
            };
            var inverter = new tb_RealTimeDataInverter
            {
                SN = "INV-0001", DeviceType = "hybrid", RecordTime = "2026-12-14 08:00:00", PVMode = 2, BattVolt = 52.4m,
                BattWatt = 168m, ROpVolt = 230.1m, ROpFreq = 50m, RLoadWatt = 840m, SccPvVolt = 310.5m, DataType = "realtime"
            };
            Console.Write(Describe(bms));
            Console.Write(Describe(inverter));
        }

        /// <summary>The table, the identity key and each column with the reading's value.</summary>
        public static string Describe(object reading)
        {
            Type type = reading.GetType();
            var text = new StringBuilder();
            // The reading's type must carry SugarTable; without it GetCustomAttribute returns null
            // and reading TableName throws.
            text.AppendLine("table: " + type.GetCustomAttribute<SugarTable>().TableName);
            foreach (PropertyInfo property in type.GetProperties())
            {
                SugarColumn column = property.GetCustomAttribute<SugarColumn>();
                // Only properties marked IsPrimaryKey give a key line, so a type with no key
                // prints none and a composite key prints one line per property.
                if (column != null && column.IsPrimaryKey)
                    text.AppendLine("key: " + property.Name + (column.IsIdentity ? " (identity)" : ""));
            }
            foreach (PropertyInfo property in type.GetProperties())
            {
                // Unwraps Nullable so that an int? property prints as Int32 rather than
                // Nullable`1.
                Type valueType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Lists every public property, whether or not it has SugarColumn; a null value
                // prints as NULL.
                text.AppendLine("  " + property.Name + " " + valueType.Name + " = " + (property.GetValue(reading) ?? "NULL"));
            }
            return text.ToString();
        }
    }
}
