// Stand-in for the entitlement (licence) server that the program talks to, which can't be had here.
// It listens on http://localhost:8080/api/ (CommonConstants.DEV_BASE_URI) and answers from a data file of
// licence sessions read at start (its path the first argument, else sessions.json beside it):
//   GET entitlements/eId={EID}                      always refuses (errorCode 215): it passes no EID
//   GET customers/identifier={id}/licenseSessions   that customer's sessions in use now (JSON)
//   GET reports/name=UsageBill?productKey=&billType=3&StartDate=&EndDate=   usage bill (XML)
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

const string Prefix = "http://localhost:8080/api/";
var dataPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sessions.json");
var sessions = JsonSerializer.Deserialize<List<Session>>(File.ReadAllText(dataPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!
    .Select(x => x with { Start = x.Start.ToUniversalTime(), End = x.End?.ToUniversalTime() }).ToList();

using var listener = new HttpListener();
listener.Prefixes.Add(Prefix);
listener.Start();
Console.WriteLine($"Listening on {Prefix} with {sessions.Count} sessions from {dataPath}");

while (true)
{
    var context = listener.GetContext();
    var (status, contentType, body) = Answer(context.Request.Url!, sessions);
    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url} -> {(int)status}");
    var bytes = Encoding.UTF8.GetBytes(body);
    context.Response.StatusCode = (int)status;
    context.Response.ContentType = contentType + "; charset=utf-8";
    context.Response.ContentLength64 = bytes.Length;
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

static (HttpStatusCode, string, string) Answer(Uri url, List<Session> sessions)
{
    var segments = url.AbsolutePath.Substring(new Uri(Prefix).AbsolutePath.Length).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
    if (segments.Length == 2 && segments[0] == "entitlements" && segments[1].StartsWith("eId="))
    {
        return (HttpStatusCode.BadRequest, "application/json", JsonError(215, "The entitlement ID is not valid.", "This stand-in refuses every entitlement ID."));
    }
    if (segments.Length == 3 && segments[0] == "customers" && segments[1].StartsWith("identifier=") && segments[2] == "licenseSessions")
    {
        var customerId = segments[1].Substring("identifier=".Length);
        var inUse = sessions.Where(x => x.CustomerId == customerId && x.End == null)
            .Select(x => new { user = x.User, startTime = x.Start.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) });
        return (HttpStatusCode.OK, "application/json", JsonSerializer.Serialize(new { licenseSessions = new { licenseSession = inUse } }));
    }
    if (segments.Length == 2 && segments[0] == "reports" && segments[1] == "name=UsageBill")
    {
        return UsageBill(System.Web.HttpUtility.ParseQueryString(url.Query), sessions);
    }
    return (HttpStatusCode.NotFound, "application/json", JsonError(404, "Not found.", url.AbsolutePath));
}

static (HttpStatusCode, string, string) UsageBill(System.Collections.Specialized.NameValueCollection query, List<Session> sessions)
{
    const string DateFormat = "yyyy-MM-dd";
    if (!DateTime.TryParseExact(query["StartDate"], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDate)
        || !DateTime.TryParseExact(query["EndDate"], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var endDate)
        || startDate > endDate)
    {
        return XmlError(1023, "The date range is not valid.");
    }
    if ((endDate - startDate).TotalDays > 1440)
    {
        return XmlError(3238, "The date range is over 1440 days.");
    }
    var ended = sessions.Where(x => x.ProductKey == query["productKey"] && x.End != null
            && x.Start.Date >= startDate && x.Start.Date <= endDate)
        .OrderBy(x => x.Start).ToList();
    if (ended.Count > 2000)
    {
        return XmlError(999, "More than 2000 sessions.");
    }

    var usageBill = new XElement("usageBill",
        new XElement("ProductKey", query["productKey"]),
        new XElement("StartDate", query["StartDate"]),
        new XElement("EndDate", query["EndDate"]));
    if (ended.Count > 0)
    {
        var english = new CultureInfo("en-US");
        string Format(DateTime x) => x.ToString("ddd, d MMM yyyy HH:mm:ss fff", english);
        var identities = ended.GroupBy(x => x.User).Select(user => new XElement("IdentityConsumption",
            new XElement("UserName", user.Key),
            new XElement("ConsumptionPattern", user.Select(x => new XElement("Consumption",
                new XElement("Duration", new XElement("From", Format(x.Start)), new XElement("Till", Format(x.End!.Value))))))));
        usageBill.Add(new XElement("ItemizedBillingInformation", new XElement("BreakUpInformation",
            new XElement("FeatureConsumption", new XElement("CustomerConsumption", identities)))));
    }
    var report = new XElement("reportExecuted", new XElement("reportContent", new XCData(usageBill.ToString())));
    return (HttpStatusCode.OK, "application/xml", report.ToString());
}

static string JsonError(int errorCode, string description, string developerMessage)
    => JsonSerializer.Serialize(new { errorResponse = new { errorCode, description, developerMessage } });

static (HttpStatusCode, string, string) XmlError(int errorCode, string description)
    => (HttpStatusCode.BadRequest, "application/xml",
        new XElement("errorResponse", new XElement("errorCode", errorCode), new XElement("description", description)).ToString());

record Session(string CustomerId, string ProductKey, string User, DateTime Start, DateTime? End);
