// Stands in for the company's web service (the "i2c" DMS the app synchronises with) and for the crash-report service
// behind iMobInsightsClient. Start: dotnet run --project stubs/SyncServer -- --urls http://127.0.0.1:5080 --seed <file> [--data <folder>]
//   POST <any path>        SOAP 1.1 GetLogs / SetLogs, HTTP basic credentials of the seeded users
//   POST /ErrorReport      an error-report zip, stored under <data>/reports
//   GET|PUT /admin/rows/{table}, DELETE /admin/rows/{table}/{guid}   rows as the DMS changes them (loopback only)
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SyncServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(Path.GetTempPath(), "SyncServer"));
Store store = new Store(dataDir);
if (store.IsEmpty)
{
    string seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed", "seed.json");
    store.Seed(SeedLoader.Read(seedPath), SeedLoader.PdfForm);
    Console.WriteLine("Seeded " + dataDir + " from " + seedPath);
}

WebApplication app = builder.Build();

app.MapPost("/ErrorReport", async (HttpRequest request) =>
{
    MemoryStream zip = new MemoryStream();
    await request.Body.CopyToAsync(zip);
    try
    {
        using ZipArchive archive = new ZipArchive(new MemoryStream(zip.ToArray()), ZipArchiveMode.Read);
        Directory.CreateDirectory(Path.Combine(dataDir, "reports"));
        string path = Path.Combine(dataDir, "reports", "report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".zip");
        File.WriteAllBytes(path, zip.ToArray());
        Console.WriteLine($"ErrorReport: {archive.Entries.Count} entries stored in {path}");
        return Results.Ok();
    }
    catch (InvalidDataException)
    {
        return Results.BadRequest("not a zip archive");
    }
});

app.MapGet("/admin/rows/{table}", (string table, HttpContext context) =>
    !IsLocal(context) || Store.GuidColumn(table) == null ? Results.NotFound() : Results.Content(new JArray(store.Rows(table)).ToString(), "application/json"));

app.MapPut("/admin/rows/{table}", async (string table, HttpContext context) =>
{
    if (!IsLocal(context) || Store.GuidColumn(table) == null)
    {
        return Results.NotFound();
    }

    string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
    return Results.Text(store.PutRow(table, Store.ParseJson(SeedLoader.ResolveDates(body))));
});

app.MapDelete("/admin/rows/{table}/{guid}", (string table, string guid, HttpContext context) =>
    IsLocal(context) && Store.GuidColumn(table) != null && Guid.TryParse(guid, out _) && store.DeleteRow(table, guid) ? Results.Ok() : Results.NotFound());

app.MapPost("/{**path}", async (HttpContext context) =>
{
    if (!IsAuthorised(context.Request, store))
    {
        context.Response.Headers.WWWAuthenticate = "Basic realm=\"i2c\"";
        return Xml(Soap.Fault("Client", "Invalid user or password"), HttpStatusCode.Unauthorized);
    }

    string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
    string operation;
    XElement payload;
    try
    {
        (operation, payload) = Soap.Read(body, context.Request.Headers["SOAPAction"]);
    }
    catch (XmlException exception)
    {
        return Xml(Soap.Fault("Client", "The request is not XML: " + exception.Message), HttpStatusCode.InternalServerError);
    }

    if (operation != "GetLogs" && operation != "SetLogs")
    {
        return Xml(Soap.Fault("Client", "Unknown operation " + operation), HttpStatusCode.InternalServerError);
    }

    XElement setup = Soap.Child(payload, "Interface");
    string mfrUser = Soap.Value(setup, "MfrUser")?.Trim().ToUpperInvariant();
    if (setup == null || string.IsNullOrEmpty(mfrUser))
    {
        return Xml(Soap.Response(operation, false, setup == null ? 1 : 2, setup == null ? "No Interface in the request" : "Tablet id (MfrUser) is missing", 0, null));
    }

    if (operation == "GetLogs")
    {
        int.TryParse(Soap.Value(payload, "LastSequenceNumber"), out int lastSequence);
        int.TryParse(Soap.Value(payload, "Offset"), out int offset);
        int.TryParse(Soap.Value(payload, "LimitSize"), out int limitSize);
        bool restore = Soap.Value(setup, "ExtractType") == "Restore";
        (int total, List<JournalEntry> page, string dmsVersion) = store.GetLogs(mfrUser, Soap.Value(setup, "DeviceId"), Soap.Value(setup, "ApplicationVersion"), restore, lastSequence, offset, limitSize);
        Console.WriteLine($"GetLogs {mfrUser}{(restore ? " Restore" : "")}: after {lastSequence}, offset {offset}: {page.Count} of {total}");
        return Xml(Soap.Response(operation, true, 0, null, total, writer => Soap.WriteLogs(writer, page, dmsVersion)));
    }

    List<UploadedLog> logs = Soap.Logs(payload);
    string error = store.SetLogs(mfrUser, logs, Soap.Value(payload, "IsMultiPart") == "true", Soap.Value(payload, "MultiPartFinish") == "true");
    return Xml(Soap.Response(operation, error == null, error == null ? 0 : 5, error, logs.Count,
        writer => writer.WriteElementString("LastSequenceNumber", "", store.Sequence.ToString())));
});

app.Run();

static bool IsLocal(HttpContext context) => context.Connection.RemoteIpAddress == null || IPAddress.IsLoopback(context.Connection.RemoteIpAddress);

static bool IsAuthorised(HttpRequest request, Store store)
{
    string header = request.Headers.Authorization;
    if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        return false;
    }

    try
    {
        string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
        int colon = pair.IndexOf(':');
        return colon > 0 && store.CheckUser(pair.Substring(0, colon), pair.Substring(colon + 1));
    }
    catch (FormatException)
    {
        return false;
    }
}

static IResult Xml(string xml, HttpStatusCode status = HttpStatusCode.OK) => Results.Text(xml, "text/xml; charset=utf-8", Encoding.UTF8, (int)status);
