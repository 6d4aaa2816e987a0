// Stand-in for the back-end web API of the touch terminal, which is not here: a small server on
// 127.0.0.1 that answers every call of Commons.cs from its own SQLite database, seeded from
// seed.json, in the {code, msg, data} shape the program reads.
// Run: dotnet run --project stubs/backend -- --urls http://127.0.0.1:8088 --db PATH
using Microsoft.Data.Sqlite;
using System.Text.Json;
using System.Text.Json.Nodes;

string dbPath = args.SkipWhile(a => a != "--db").Skip(1).FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), "touch-backend.db");
bool seed = !File.Exists(dbPath);
var db = new SqliteConnection("Data Source=" + dbPath);
db.Open();
if (seed)
    Seed();

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();
app.Map("/wms2/{**path}", async (HttpContext http, string path) =>
{
    var p = http.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
    if (http.Request.HasFormContentType)
        foreach (var f in await http.Request.ReadFormAsync())
            p[f.Key] = f.Value.ToString();
    string Arg(string name) => p.TryGetValue(name, out var v) ? v : "";
    Console.WriteLine(path + " " + string.Join("&", p.Select(kv => kv.Key + "=" + kv.Value)));
    lock (db)
    {
        try
        {
            if (path == "data/file/downloadBillfile")
                return Results.Bytes(System.Text.Encoding.UTF8.GetBytes(Scalar("select content from printfile where id=@id", ("@id", Arg("id")))?.ToString() ?? ""), "application/octet-stream");
            return Results.Json(Answer(path, Arg));
        }
        catch (Exception ex)
        {
            return Results.Json(Fail(ex.Message));
        }
    }
});
app.Run();

object Answer(string path, Func<string, string> arg)
{
    string like = "%" + arg("query") + "%";
    switch (path)
    {
        case "touch/queryBill":
            return Ok(Rows("select billid, billCode, companyname, remark from bill where billCode like @q or companyname like @q order by billid", ("@q", like)));
        case "touch/itemListQuery":
            return Ok(Rows("select * from item where itemcode like @q or itemname like @q or pinyin like @q order by itemid", ("@q", like)));
        case "touch/getBillDetail":
            return Ok(Rows("select d.*, i.itemcode, i.itemname from billdetail d join item i on i.itemid = d.itemId where d.billid = @id order by d.billDetailId", ("@id", arg("billid"))));
        case "touch/getCheckFill":
            return CheckFill(arg("billdetailid"));
        case "touch/finishByDetailid":
            return Execute("update billdetail set finished = 1 where billDetailId = @id", ("@id", arg("billdetailid"))) > 0 ? Ok("") : Fail("没有这个明细");
        case "touch/nextCode":
            Execute("insert into codes (codename, value) values (@n, 1) on conflict(codename) do update set value = value + 1", ("@n", arg("codename")));
            return Ok(Scalar("select value from codes where codename = @n", ("@n", arg("codename")))!.ToString()!);
        case "touch/nextPibuCode":
            string column = arg("codetype") == "检验单颜色" ? "billDetailid" : arg("codetype") == "面料" ? "itemid" : "taskNo";
            return Ok(Scalar("select ifnull(max(cast(checkCode as integer)), 0) + 1 from checkinfo where " + column + " = @id", ("@id", arg("id")))!);
        case "touch/saveCheck":
            return Ok(SaveCheck(JsonNode.Parse(arg("data"))!.AsObject(), arg("badpoint") == "" ? new JsonArray() : JsonNode.Parse(arg("badpoint"))!.AsArray()));
        case "touch/queryCheckList":
            return Ok(QueryCheckList(arg));
        case "touch/querySumCheck":
            return Ok(Rows("select ifnull(sum(oncount), 0) as checkcount, count(*) as count from checkinfo where billDetailid = @id and (@task = '' or taskNo = @task)", ("@id", arg("billdetailid")), ("@task", arg("taskno")))[0]);
        case "touch/queryCheckInfo":
            var info = Rows("select * from checkinfo where id = @id", ("@id", arg("id")));
            return info.Count > 0 ? Ok(info[0]) : Fail("没有这个唛头");
        case "touch/queryCheckDetail":
            return Ok(Rows("select * from checkdetail where checkinfoid = @id order by id", ("@id", arg("id"))));
        case "touch/getUpCheck":
            return UpCheck(Convert.ToInt64(arg("checkinfoid") == "" ? "0" : arg("checkinfoid")), arg("machineid"), arg("billcode"), arg("isUp") == "True");
        case "touch/delete":
            Execute("delete from checkdetail where checkinfoid = @id", ("@id", arg("id")));
            return Execute("delete from checkinfo where id = @id", ("@id", arg("id"))) > 0 ? Ok("") : Fail("没有这个唛头");
        case "touch/getCheckPassword":
            return Ok(Scalar("select value from setting where name = 'password'")!);
        case "touch/getVersion":
            return Ok(new Dictionary<string, object?> { ["version"] = Scalar("select value from setting where name = 'version'"), ["url"] = Scalar("select value from setting where name = 'versionurl'") });
        case "touch/getItemPrintTemplate":
            var file = Rows("select id, filename from printfile where filetype = @t and refid = @id", ("@t", arg("filetype")), ("@id", arg("itemId")));
            return file.Count > 0 ? Ok(file[0]) : Fail("没有打印模板");
        case "touch/execSQL":
            return Ok(Rows(arg("sql")));
    }
    return Fail("没有这个接口:" + path);
}

object CheckFill(string id)
{
    var record = Rows("select * from checkinfo where id = @id", ("@id", id));
    if (record.Count > 0)
    {
        var r = record[0];
        var fill = new Dictionary<string, object?>
        {
            ["itemid"] = r["itemid"], ["billdetailid"] = r["billDetailid"], ["checkinfoid"] = r["id"],
            ["uconcount"] = r["oncount"], ["uccutcount"] = r["cutcount"], ["ucbillcode"] = r["billCode"], ["ucitem8"] = r["item8"],
            ["ucProductionSN"] = r["taskNo"], ["ucCheckCode"] = r["checkCode"], ["ucJarno"] = r["jarno"], ["ucUserCode"] = r["checkusercode"],
            ["ucRemark"] = r["remark"], ["ucBagNumber"] = r["bagnumber"], ["ucBagRemark"] = r["bagremark"], ["ucBagweight"] = r["bagweight"],
            ["ucPatchCount"] = r["patchcount"],
        };
        foreach (int n in new[] { 1, 2, 3, 4, 6, 7, 9, 10, 11, 12, 13 })
            fill["ucItem" + n] = r["item" + n];
        return Ok(fill);
    }
    var line = Rows("select d.itemwidth as ucItem6, i.itembarcode as ucItem11, i.itemspec as ucItem4 from billdetail d join item i on i.itemid = d.itemId where d.billDetailId = @id", ("@id", id));
    return line.Count > 0 ? Ok(line[0]) : Fail("没有找到");
}

long SaveCheck(JsonObject check, JsonArray defects)
{
    string[] columns = Columns("checkinfo").Where(c => c != "id" && c != "createdate").ToArray();
    long id = check["id"]?.GetValue<long>() ?? 0;
    var values = columns.Select(c => ("@" + c, (object?)ValueOf(check[c]))).ToArray();
    if (id == 0)
    {
        Execute("insert into checkinfo (" + string.Join(", ", columns) + ", createdate) values (" + string.Join(", ", columns.Select(c => "@" + c)) + ", datetime('now', 'localtime'))", values);
        id = (long)Scalar("select last_insert_rowid()")!;
    }
    else
        Execute("update checkinfo set " + string.Join(", ", columns.Select(c => c + " = @" + c)) + " where id = @id", values.Append(("@id", id)).ToArray());
    Execute("delete from checkdetail where checkinfoid = @id", ("@id", id));
    foreach (JsonNode? d in defects)
        Execute("insert into checkdetail (checkinfoid, bugname, bugposition, bugcount, bugscore, checkcode, remark) values (@id, @n, @p, @c, @s, @code, @r)",
            ("@id", id), ("@n", ValueOf(d!["bugname"])), ("@p", ValueOf(d["bugposition"])), ("@c", ValueOf(d["bugcount"])), ("@s", ValueOf(d["bugscore"])), ("@code", ValueOf(d["checkcode"])), ("@r", ValueOf(d["remark"])));
    return id;
}

List<Dictionary<string, object?>> QueryCheckList(Func<string, string> arg)
{
    var where = new List<string> { "machineid like @machineid" };
    var values = new List<(string, object?)> { ("@machineid", arg("machineid") == "" ? "%" : arg("machineid")) };
    void Add(string name, string condition, object value)
    {
        if (arg(name) == "")
            return;
        where.Add(condition);
        values.Add(("@" + name, value));
    }
    Add("billcode", "billCode = @billcode", arg("billcode"));
    Add("bag", "bagnumber = @bag", arg("bag"));
    Add("taskno", "taskNo = @taskno", arg("taskno"));
    Add("id", "id = @id", arg("id"));
    Add("itemname", "item8 like @itemname", "%" + arg("itemname") + "%");
    Add("bdate", "createdate >= @bdate", arg("bdate"));
    Add("edate", "createdate < date(@edate, '+1 day')", arg("edate"));
    return Rows("select * from checkinfo where " + string.Join(" and ", where) + " order by id", values.ToArray());
}

object UpCheck(long current, string machineId, string billCode, bool isUp)
{
    string sql = "select id from checkinfo where machineid like @m and (@b = '' or billCode = @b)"
        + (current == 0 ? " order by id desc" : isUp ? " and id < @id order by id desc" : " and id > @id order by id");
    object? id = Scalar(sql + " limit 1", ("@m", machineId == "" ? "%" : machineId), ("@b", billCode), ("@id", current));
    if (id != null)
        return Ok(id);
    return current > 0 && !isUp ? Ok(0) : Fail("没有了");
}

void Seed()
{
    Execute(@"create table bill (billid integer primary key, billCode text, companyname text, remark text);
        create table item (itemid integer primary key, itemcode text, itemname text, itemspec text, itembarcode text, pinyin text, item2 text, item3 text, item5 text, item9 text, item10 text, remark text);
        create table billdetail (billDetailId integer primary key, billid integer, itemId integer, productionColor text, productionSN text, productionJarno text, itemweight text, backitem1 text, itemwidth text, incTaxUnitPrice real, taxPercent real, viewWeight real, remark text, finished integer default 0);
        create table checkinfo (id integer primary key autoincrement, codetype text, billCode text, billDetailid integer, batchid integer, checkCode text, oncount real, cutcount real, patchcount real, patchcount2 real, checkcount real, xishu real, grade text, machineid text, checkusercode text, remark text, itemid integer, taskNo text, jarno text,
            item1 text, item2 text, item3 text, item4 text, item6 text, item7 text, item8 text, item9 text, item10 text, item11 text, item12 text, item13 text, bagnumber text, bagmachine text, bagremark text, bagweight text, createdate text);
        create table checkdetail (id integer primary key, checkinfoid integer, bugname text, bugposition text, bugcount text, bugscore text, checkcode text, remark text);
        create table codes (codename text primary key, value integer);
        create table printfile (id integer primary key, filetype text, refid integer, filename text, content text);
        create table setting (name text primary key, value text);
        insert into sqlite_sequence (name, seq) values ('checkinfo', 100000);");
    var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
    foreach (var table in data)
        foreach (JsonNode? row in table.Value!.AsArray())
        {
            var fields = row!.AsObject().Select(f => f.Key).ToArray();
            Execute("insert into " + table.Key + " (" + string.Join(", ", fields) + ") values (" + string.Join(", ", fields.Select(f => "@" + f)) + ")",
                fields.Select(f => ("@" + f, ValueOf(row[f]))).ToArray());
        }
}

string[] Columns(string table) => Rows("select name from pragma_table_info('" + table + "')").Select(r => (string)r["name"]!).ToArray();

object? ValueOf(JsonNode? node) => node == null ? null : node.GetValueKind() switch
{
    JsonValueKind.Number => node.GetValue<double>(),
    JsonValueKind.String => node.GetValue<string>(),
    JsonValueKind.True => 1,
    JsonValueKind.False => 0,
    _ => node.ToJsonString(),
};

SqliteCommand Command(string sql, (string, object?)[] values)
{
    var command = db.CreateCommand();
    command.CommandText = sql;
    foreach (var (name, value) in values)
        if (sql.Contains(name))
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
    return command;
}

int Execute(string sql, params (string, object?)[] values) => Command(sql, values).ExecuteNonQuery();

object? Scalar(string sql, params (string, object?)[] values)
{
    object? value = Command(sql, values).ExecuteScalar();
    return value is DBNull ? null : value;
}

List<Dictionary<string, object?>> Rows(string sql, params (string, object?)[] values)
{
    var rows = new List<Dictionary<string, object?>>();
    using var reader = Command(sql, values).ExecuteReader();
    while (reader.Read())
    {
        var row = new Dictionary<string, object?>();
        for (int i = 0; i < reader.FieldCount; i++)
            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
        rows.Add(row);
    }
    return rows;
}

static Dictionary<string, object?> Ok(object data) => new() { ["code"] = "0", ["msg"] = "", ["data"] = data };

static Dictionary<string, object?> Fail(string msg) => new() { ["code"] = "-1", ["msg"] = msg, ["data"] = null };
