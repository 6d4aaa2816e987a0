/*
 * Connects the client to its back-end web API and handles a few local tasks besides. Most methods
 * build either a URL under baseUrl or a form of name/value pairs, pass it to one of the request
 * helpers and return the Result, sometimes turning its data into a typed list. The async helpers
 * move the blocking WebClient calls onto a pool thread with Task.Run. Request failures are caught
 * and returned as an error Result instead of being thrown. The shared ini file supplies both
 * baseUrl and the workid header that goes with each API request. The rest of the class fills a
 * report grid from a JSON object, downloads files with progress reporting and appends to a daily
 * log.
 */
using gregn6Lib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace touch
{
    public class Commons
    {
        /// <summary>
        /// Must stay above baseUrl: static field initializers run in the order they are written, so
        /// baseUrl would otherwise read from a null ini.
        /// </summary>
        public static IniFile ini = new IniFile("./touch.ini");
        private static string baseUrl = ini.readIni("url", "http://127.0.0.1:8088/wms2/").EndsWith("/") ? ini.readIni("url", "http://127.0.0.1:8088/wms2/") : ini.readIni("url", "http://127.0.0.1:8088/wms2/") + "/";
        /// <summary>
        /// 查询单据
        /// </summary>
        public static async Task<System.Collections.Generic.List<Bill>> getBillCode(string data)
        {

            // The search text is escaped, so "A&B" is sent as "A%26B" and cannot break the query
            // into extra parameters.
            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/queryBill?query=" + Uri.EscapeDataString(data));
            System.Collections.Generic.List<Bill> bills = new System.Collections.Generic.List<Bill>();
            // Any code other than "0" (request failure, back-end refusal) yields an empty list,
            // never null, so callers can loop over the result without checking.
            if (result.code == "0")
            {
                // data holds the JSON array, which goes back to text through ToString and is then
                // parsed into the typed list.
                bills = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Bill>>(result.data.ToString());
            }
            return bills;
        }

        /// <summary>
        /// 获取单据项目
        /// </summary>
        public static async Task<System.Collections.Generic.List<Item>> itemListQuery(string data)
        {

            // The fixed type=-1 is sent on every call; only the query text varies, and it is
            // escaped as in getBillCode.
            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/itemListQuery?type=-1&query=" + Uri.EscapeDataString(data));
            System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();
            if (result.code == "0")
            {
                items = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Item>>(result.data.ToString());
            }
            return items;
        }
        /// <summary>
        /// 获取检货方式
        /// </summary>
        public static async Task<Result> getCheckFill(string billtype, long billdetailid)
        {

            // billtype is appended without escaping, so it is expected to hold only characters
            // that are valid in a URL.
            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/getCheckFill?codename=" + billtype + "&billdetailid=" + billdetailid);
            return result;
        }

        /// <summary>
        /// 单据detail已完成
        /// </summary>
        public static async Task<Result> finishByDetailid(long billdetailid)
        {

            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/finishByDetailid?billdetailid=" + billdetailid);
            return result;
        }
        /// <summary>
        /// 获取唯一码
        /// </summary>
        public static async Task<string> nextCode(string data)
        {
            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/nextCode?codename=" + data);
            // No code when the back-end gives none: a made-up one could be handed out twice.
            string code = "";
            if (result.code == "0")
            {
                code = result.data.ToString();
            }
            return code;
        }
        /// <summary>
        /// 获取唯一码
        /// </summary>
        public static async Task<int> nextPibuCode(string codetype, string id, string billcode)
        {
            // None of the three values is escaped before going into the query string.
            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/nextPibuCode?codetype=" + codetype + "&id=" + id + "&billcode=" + billcode);
            // 0 is no piece number: the back-end counts from 1.
            int code = 0;
            if (result.code == "0")
            {
                // If data is not an integer, Convert throws a FormatException here, outside any
                // catch, so the awaiting caller receives the exception.
                code = Convert.ToInt32(result.data.ToString());
            }
            return code;
        }

        /// <summary>
        /// 获取单据
        /// </summary>
        public static async Task<System.Collections.Generic.List<BillDetail>> getBillDetail(string billid)
        {

            Result result = await AsyncRequestWebAPI2("", baseUrl + "touch/getBillDetail?billid=" + billid);
            System.Collections.Generic.List<BillDetail> details = new System.Collections.Generic.List<BillDetail>();
            if (result.code == "0")
            {
                details = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<BillDetail>>(result.data.ToString());
            }
            return details;
        }

        /// <summary>
        /// 查询唛头;
        /// </summary>
        public static async Task<Result> queryCheckbyBag(string billcode, string bag, string taskno, string bdate, string edate, string machineid)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("billcode", billcode);
            postValues.Add("bag", bag);
            postValues.Add("taskno", taskno);
            postValues.Add("machineid", machineid);
            postValues.Add("bdate", bdate);
            postValues.Add("edate", edate);

            // Posts to the same endpoint as queryCheck; the two differ only in their field sets,
            // with bag sent here and id and itemname sent there.
            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/queryCheckList");
            return result;
        }

        /// <summary>
        /// 查询唛头;
        /// </summary>
        public static async Task<Result> queryCheck(string billcode, string taskno, string id, string itemname, string bdate, string edate, string machineid)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("taskno", taskno);
            postValues.Add("billcode", billcode);
            postValues.Add("id", id);
            postValues.Add("itemname", itemname);
            postValues.Add("bdate", bdate);
            postValues.Add("edate", edate);
            postValues.Add("machineid", machineid);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/queryCheckList");
            return result;
        }

        /// <summary>
        /// 查询数量校验
        /// </summary>
        public static async Task<Result> querySumCheck(long billdetailid, string taskno)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("billdetailid", Convert.ToString(billdetailid));
            postValues.Add("taskno", taskno);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/querySumCheck");
            return result;
        }
        /// <summary>
        /// 删除唛头
        /// </summary>
        public static async Task<Result> delCheck(int checkinfoid)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("id", Convert.ToString(checkinfoid));

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/delete");
            return result;
        }
        /// <summary>
        /// 获取上一个或下一个唛头
        /// </summary>
        public static async Task<Result> getUpCheck(bool isUp, int checkinfoid, string machineid, string billcode)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("checkinfoid", Convert.ToString(checkinfoid));
            postValues.Add("machineid", machineid);
            postValues.Add("billcode", billcode);
            // The bool is sent as "True" or "False", the format produced by Convert.ToString.
            postValues.Add("isUp", Convert.ToString(isUp));

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/getUpCheck");
            return result;
        }

        /// <summary>
        /// 获取验货密码
        /// </summary>
        public static async Task<Result> getPassword()
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("id", "pass");

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/getCheckPassword");
            return result;
        }



        /// <summary>
        /// 下载打印模板
        /// </summary>
        public static async Task<Result> downloadPrintTemplate(int itemid, string filetype)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("itemId", Convert.ToString(itemid));
            postValues.Add("filetype", filetype);

            // The lookup happens in two steps: this call returns the template's metadata, then the
            // file itself is fetched with that metadata.
            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/getItemPrintTemplate");
            if (result.code == "0")
            {
                PrintFile file = Newtonsoft.Json.JsonConvert.DeserializeObject<PrintFile>(result.data.ToString());
                // The same collection is reused, so the download request carries itemId and
                // filetype as well as id and filename.
                postValues.Add("id", Convert.ToString(file.id));
                postValues.Add("filename", file.filename);

                // downloadfile blocks while it writes to disk, so it runs on a pool thread; on
                // success, result.data becomes the saved file's name.
                Result result1 = await Task.Run(delegate { return downloadfile(postValues, baseUrl + "data/file/downloadBillfile"); });
                result.data = result1.data;
            }
            return result;
        }



        /// <summary>
        /// 保存唛头
        /// </summary>
        public static async Task<Result> saveCheck(checkInfo check, System.Collections.Generic.List<checkDetail> checkdetail)
        {
            System.Collections.Specialized.NameValueCollection postValues = new System.Collections.Specialized.NameValueCollection();
            postValues.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(check));
            // When checkdetail is null, badpoint is left out of the form; an empty list is still
            // sent, as "[]".
            if (checkdetail != null) postValues.Add("badpoint", Newtonsoft.Json.JsonConvert.SerializeObject(checkdetail));

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/saveCheck");
            return result;
        }


        /// <summary>
        /// 查询版本;
        /// </summary>
        public static async Task<Result> getVersion(string apptype)
        {
            NameValueCollection postValues = new NameValueCollection();
            postValues.Add("apptype", apptype);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/getVersion");
            return result;
        }

        /// <summary>
        /// 查询唛头;
        /// </summary>
        public static async Task<Result> getCheck(string id)
        {
            NameValueCollection postValues = new NameValueCollection();
            postValues.Add("id", id);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/queryCheckInfo");
            return result;
        }

        /// <summary>
        /// 查询唛头明细;
        /// </summary>
        public static async Task<Result> getCheckDetail(string id)
        {
            NameValueCollection postValues = new NameValueCollection();
            postValues.Add("id", id);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/queryCheckDetail");
            return result;
        }

        /// <summary>
        /// 执行查询语句
        /// </summary>
        public static async Task<Result> getResult(string sql)
        {
            NameValueCollection postValues = new NameValueCollection();
            postValues.Add("sql", sql);

            Result result = await AsyncRequestWebAPI(postValues, baseUrl + "touch/execSQL");
            return result;
        }

        /// <summary>
        /// 执行查询语句
        /// </summary>
        public static Result getResult2(string sql)
        {
            NameValueCollection postValues = new NameValueCollection();
            postValues.Add("sql", sql);

            // Synchronous counterpart of getResult: it blocks the calling thread until the
            // response arrives.
            Result result = RequestWebAPI(postValues, baseUrl + "touch/execSQL");
            return result;
        }


        /// <summary>
        /// json转为Datatable来打印
        /// </summary>
        public static void FillRecordToReport(IGridppReport Report, JObject json)
        {
            // ToDataTable returns one column per JSON property and a single row, so each call
            // appends exactly one record to the grid.
            DataTable table = ToDataTable(json);
            // Each table column matches at most one field, and each match takes one slot, so
            // min(fields, columns) slots are always enough.
            MatchFieldPairType[] pairs = new MatchFieldPairType[System.Math.Min(Report.DetailGrid.Recordset.Fields.Count, table.Columns.Count)];
            int nPair = 0;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                foreach (IGRField aField in Report.DetailGrid.Recordset.Fields)
                {
                    // Names are compared case-insensitively, and the break keeps only the first
                    // matching field. For example, JSON {"BillCode":"X","qty":3} and fields
                    // "billcode" and "Qty" give pairs[0] = (billcode, 0), pairs[1] = (Qty, 1) and
                    // nPair = 2.
                    if (string.Compare(aField.Name, table.Columns[i].ColumnName, true) == 0)
                    {
                        pairs[nPair].grField = aField;
                        pairs[nPair].MatchColumnIndex = i;
                        nPair++;
                        break;
                    }
                }
            }
           

            foreach (DataRow aRow in table.Rows)
            {
                
                // Append opens a new record, the matched fields are set, and Post commits it;
                // fields are assigned only between these two calls.
                Report.DetailGrid.Recordset.Append();

                for (int i = 0; i < nPair; i++)
                {
                    // Null cells are skipped, so the field keeps whatever value Append gave it.
                    if (!aRow.IsNull(pairs[i].MatchColumnIndex))
                        pairs[i].grField.Value = aRow[pairs[i].MatchColumnIndex];
                }

                Report.DetailGrid.Recordset.Post();
            }
        }

        /// <summary>
        /// Held in an array, where pairs[n].grField writes straight into the element; a List of
        /// this struct would only hand back copies.
        /// </summary>
        private struct MatchFieldPairType
        {
            public IGRField grField;
            public int MatchColumnIndex;
        }

        public static Result RequestWebAPI2(string sendData, string url)
        {
            try
            {
                string resultValue = "";
                WebClient wc = new WebClient();

                // The body is sent as JSON, but every caller here passes an empty string and puts
                // its parameters in the URL.
                wc.Headers.Add("Content-Type", "application/json;charset=utf-8");
                // workid is read from the ini on every request, so a changed value takes effect on
                // the next call.
                wc.Headers.Add("workid", ini.readIni("workid", ""));
                resultValue = wc.UploadString(url, "POST", sendData);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(resultValue);
            }
            catch (Exception ex)
            {
                // Network errors, HTTP error statuses and JSON that cannot be parsed all end here
                // as an error Result carrying the exception message.
                return Result.error(ex.Message);
            }
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="sendData">要发送参数</param>
        /// <param name="url">请求的连接</param>
        /// <returns>结果json字符串</returns>
        public static Result RequestWebAPI(NameValueCollection sendData, string url)
        {
            try
            {
                string resultValue = "";
                WebClient wc = new WebClient();
                wc.Headers.Add("workid", ini.readIni("workid", ""));
                var uri = new Uri(url);

                // UploadValues posts the pairs as a form; the response bytes are then decoded as
                // UTF-8 whatever the server declares.
                byte[] responseData = wc.UploadValues(uri, sendData);
                resultValue = Encoding.UTF8.GetString(responseData);
                Console.WriteLine(resultValue);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(resultValue);
            }
            catch (Exception ex)
            {
                Console.Write(ex.ToString());
                return Result.error(ex.Message);
            }
        }

        public static Result downloadfile(NameValueCollection sendData, string url)
        {
            try
            {
                // This request sends no workid header, unlike the two API helpers.
                WebClient wc = new WebClient();
                var uri = new Uri(url);

                byte[] responseData = wc.UploadValues(uri, sendData);
                // Saves to the "打印\唛头" folder under the working directory as <filename>.grf; if
                // that folder is missing, the write throws and an error Result comes back.
                string file = Environment.CurrentDirectory + "\\打印\\唛头\\" + sendData.GetValues("filename")[0] + ".grf";

                // FileMode.Create overwrites an earlier copy of the same template.
                using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Write(responseData, 0, responseData.Length);
                    fs.Close();
                }

                Result tmp = new Result();
                tmp.code = "0";
                // On success, data holds the file name without folder or extension, which is what
                // downloadPrintTemplate passes on.
                tmp.data = sendData.GetValues("filename")[0];
                return tmp;
            }
            catch (Exception ex)
            {
                Console.Write(ex.ToString());
                return Result.error(ex.Message);
            }
        }


        private static DataTable ToDataTable(JObject json)
        {
            if (json == null) return null;
            DataTable dt = new DataTable();
            try
            {
                // A single row is built, and each top-level property becomes one column of it.
                DataRow dr = dt.NewRow();
                foreach (JProperty aPair in json.Children())
                {
                    dt.Columns.Add(aPair.Name);
                    dr[aPair.Name] = aPair.Value;
                }
                dt.Rows.Add(dr);
                return dt;
            }
            catch (Exception e)
            {
                // On failure the message is shown and the table is returned as far as it was
                // built, possibly without its row.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            return dt;
        }

        public static System.Collections.Generic.Dictionary<TKey, TValue> DeserializeStringToDictionary<TKey, TValue>(string jsonStr)
        {
            // A null or empty string gives an empty dictionary instead of a parse error.
            if (string.IsNullOrEmpty(jsonStr)) { return new System.Collections.Generic.Dictionary<TKey, TValue>() { }; }
            System.Collections.Generic.Dictionary<TKey, TValue> dic =
                Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<TKey, TValue>>(jsonStr);
            return dic;
        }



        //定义回调
        public delegate void HttpDownloadCallback(long current, long total);

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">http文件地址</param>
        /// <param name="path">下载文件保存地址</param>
        public static string HttpDownloadFile(string url, string path, HttpDownloadCallback callback = null)
        {
            try
            {
                var httpWebRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
                // The response and both streams are closed also when a read or a write fails.
                using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
                using (System.IO.Stream stream = response.GetResponseStream())
                using (System.IO.Stream fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    // -1 when the server sends no Content-Length (a chunked answer).
                    long fileTotalSize = response.ContentLength;

                    // 把 Internet 流的内容写入到本地文件流中
                    byte[] bArr = new byte[1024];
                    long fileCurrentSize = 0;
                    // Reads in 1024-byte chunks until Read returns 0. For a 2500-byte file whose
                    // reads fill the buffer, the callback sees (1024, 2500), (2048, 2500) and
                    // (2500, 2500).
                    long size = stream.Read(bArr, 0, bArr.Length);
                    while (size > 0)
                    {
                        fs.Write(bArr, 0, (int)size);

                        if (callback != null)
                        {
                            // The running total is only kept when a callback is given; the
                            // callback runs on the thread that calls this method.
                            fileCurrentSize += size;
                            callback(fileCurrentSize, fileTotalSize);
                        }

                        size = stream.Read(bArr, 0, bArr.Length);
                    }

                    //按顺序关闭所有文档
                    fs.Close();
                    stream.Close();
                    return path;
                }
            }
            catch(Exception ex)
            {
                // On any failure a message box is shown and an empty string replaces the path, so
                // callers check for "" rather than catching.
                MessageBox.Show("下载更新包出错了"+ex.Message);
                return "";
            }

        }

        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="sendData">发送的参数</param>
        /// <param name="url">请求的URL</param>
        /// <returns></returns>
        public static async Task<Result> AsyncRequestWebAPI(System.Collections.Specialized.NameValueCollection sendData, string url)
        {
            try
            {
                // RequestWebAPI already turns its own failures into a Result, so the catch below
                // only sees errors from Task.Run itself; the await resumes on the caller's
                // context, which is the UI thread when called from a form.
                Result result = await Task.Run(delegate { return RequestWebAPI(sendData, url); });
                return result;
            }
            catch (Exception ex)
            {
                return Result.error(ex.Message);
            }
        }

        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="sendData">发送的参数</param>
        /// <param name="url">请求的URL</param>
        /// <returns></returns>
        public static async Task<Result> AsyncRequestWebAPI2(string sendData, string url)
        {
            try
            {
                // Same pattern as AsyncRequestWebAPI, wrapping the JSON-body sender
                // RequestWebAPI2.
                Result result = await Task.Run(delegate { return RequestWebAPI2(sendData, url); });
                return result;
            }
            catch (Exception ex)
            {
                return Result.error(ex.Message);
            }
        }

        /// <summary>
        /// 写log日志
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLog(string message)
        {
            try
            {
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                // One file per day, named log_yyyy-MM-dd.txt and placed relative to the working
                // directory, with each entry written as "HH:mm:ss - message".
                string fileName = "log_" + date + ".txt";
                string time = DateTime.Now.ToString("HH:mm:ss");
                string log = time + " - " + message + Environment.NewLine;

                System.IO.File.AppendAllText(fileName, log);
            }
            catch (Exception ex)
            {
                // A logging failure is shown to the user rather than thrown, so calling WriteLog
                // never breaks the caller's flow.
                MessageBox.Show("WriteLog 出错-"+ex.Message);
            }
        }
    }
}
