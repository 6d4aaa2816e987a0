/*
 * Checks that Program.Describe renders a reading as its table name, its identity key and one line
 * per column, giving each column's type and value.
 */
using S.DbModels;
using S.DbModels.DbModels;
using S.DbModels.Example;
using Xunit;

namespace touch.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void The_example_prints_the_table_identity_key_and_columns_of_each_reading()
        {
            string bms = Program.Describe(new tb_RealTimeDataBMS { SN = "B1", BattVolt = 52.4m, CellVolt01 = 3.2m });
            // The expected header is written with CRLF and switched to Environment.NewLine, so it
            // matches on any platform; a column that was never set prints NULL.
            Assert.StartsWith("table: tb_RealTimeDataBMS\r\nkey: ID (identity)\r\n  ID Int32 = 0\r\n  SN String = B1\r\n".Replace("\r\n", System.Environment.NewLine), bms);
            Assert.Contains("BattVolt Decimal = 52.4", bms);
            Assert.Contains("CellVolt01 Decimal = 3.2", bms);
            Assert.Contains("CellVolt02 Decimal = NULL", bms);
            string inverter = Program.Describe(new tb_RealTimeDataInverter { DeviceType = "hybrid" });
            Assert.StartsWith("table: tb_RealTimeDataInverter", inverter);
            Assert.Contains("key: ID (identity)", inverter);
            Assert.Contains("DeviceType String = hybrid", inverter);
        }
    }
}
