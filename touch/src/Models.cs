/*
 * Plain data classes for back-end answers, orders and their lines, items, inspected rolls,
 * defects, roll totals and print templates. Only Result.error holds any behaviour.
 */
namespace touch
{
    /// <summary>The back-end's answer: code "0" on success, msg on failure, data the payload.</summary>
    public class Result
    {
        public string code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Declared dynamic, so members read from data are bound at run time, and a wrong member
        /// name fails then rather than at compile time.
        /// </summary>
        public dynamic data { get; set; }

        /// <summary>
        /// Builds a failure locally with code "-1" and no data, so callers can handle it like any
        /// answer whose code is not "0".
        /// </summary>
        public static Result error(string msg)
        {
            return new Result { code = "-1", msg = msg };
        }
    }

    /// <summary>An order.</summary>
    public class Bill
    {
        /// <summary>
        /// billid is text here, while BillDetail and Item carry their ids as long.
        /// </summary>
        public string billid { get; set; }
        public string billCode { get; set; }
        public string companyname { get; set; }
        public string remark { get; set; }
    }

    /// <summary>A line of an order: one item in one colour and jar.</summary>
    public class BillDetail
    {
        public long billDetailId { get; set; }
        public long itemId { get; set; }
        public string itemcode { get; set; }
        public string itemname { get; set; }
        public string productionColor { get; set; }
        public string productionSN { get; set; }
        public string productionJarno { get; set; }
        public string itemweight { get; set; }
        public string backitem1 { get; set; }
        public string itemwidth { get; set; }
        /// <summary>
        /// Price, tax and view weight are decimal, while itemweight and itemwidth stay text and
        /// must be parsed before any arithmetic.
        /// </summary>
        public decimal incTaxUnitPrice { get; set; }
        public decimal taxPercent { get; set; }
        public decimal viewWeight { get; set; }
        public string remark { get; set; }
    }

    /// <summary>A fabric item.</summary>
    public class Item
    {
        public long itemid { get; set; }
        public string itemcode { get; set; }
        public string itemname { get; set; }
        public string itemspec { get; set; }
        public string itembarcode { get; set; }
        public string pinyin { get; set; }
        public string item2 { get; set; }
        public string item3 { get; set; }
        public string item5 { get; set; }
        public string item9 { get; set; }
        public string item10 { get; set; }
        public string remark { get; set; }
    }

    /// <summary>One inspected roll.</summary>
    public class checkInfo
    {
        /// <summary>
        /// Ids in this class are int, while BillDetail.billDetailId and Item.itemid are long, so
        /// copying one across needs a cast.
        /// </summary>
        public int id { get; set; }
        public string codetype { get; set; }
        public string billCode { get; set; }
        public int billDetailid { get; set; }
        public int batchid { get; set; }
        public string checkCode { get; set; }
        /// <summary>
        /// These quantities are double, unlike the decimal amounts of BillDetail.
        /// </summary>
        public double oncount { get; set; }
        public double cutcount { get; set; }
        public double patchcount { get; set; }
        public double patchcount2 { get; set; }
        public double checkcount { get; set; }
        public double xishu { get; set; }
        public string grade { get; set; }
        public string machineid { get; set; }
        public string checkusercode { get; set; }
        public string remark { get; set; }
        public int itemid { get; set; }
        public string taskNo { get; set; }
        public string jarno { get; set; }
        public string item1 { get; set; }
        public string item2 { get; set; }
        public string item3 { get; set; }
        public string item4 { get; set; }
        public string item6 { get; set; }
        public string item7 { get; set; }
        public string item8 { get; set; }
        public string item9 { get; set; }
        public string item10 { get; set; }
        public string item11 { get; set; }
        public string item12 { get; set; }
        public string item13 { get; set; }
        /// <summary>
        /// The bag fields, weight included, are all text.
        /// </summary>
        public string bagnumber { get; set; }
        public string bagmachine { get; set; }
        public string bagremark { get; set; }
        public string bagweight { get; set; }
    }

    /// <summary>One defect of a roll.</summary>
    public class checkDetail
    {
        /// <summary>
        /// Every field, count and score included, is text, so summing defects needs parsing.
        /// </summary>
        public string bugname { get; set; }
        public string bugposition { get; set; }
        public string bugcount { get; set; }
        public string bugscore { get; set; }
        public string checkcode { get; set; }
        public string remark { get; set; }
    }

    /// <summary>Totals of an order line: the quantity checked and the number of rolls.</summary>
    public class checkSum
    {
        /// <summary>
        /// Double, matching checkInfo.checkcount, the quantity it totals.
        /// </summary>
        public double checkcount { get; set; }
        public int count { get; set; }
    }

    /// <summary>A print template that the back-end holds for an item or an order.</summary>
    public class PrintFile
    {
        /// <summary>
        /// Long, like the ids of Item and BillDetail.
        /// </summary>
        public long id { get; set; }
        public string filename { get; set; }
    }
}
