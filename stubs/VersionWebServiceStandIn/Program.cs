// Stands in for the update web service (VersionWebService.asmx): a SOAP 1.1 server on 127.0.0.1
// answering GetHasUpdate, GetLastedVersion and GetVersionInfo from a versions file (read on every call).
// Usage: dotnet VersionWebServiceStandIn.dll <port> <versionsFile>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

var file = args[1];
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
Console.WriteLine($"VersionWebService stand-in on port {args[0]}, versions from {file}");
while (true)
{
    var ctx = listener.GetContext();
    string body; int status = 200;
    try
    {
        var versions = File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
            .Select(l => l.Split('|')).OrderByDescending(f => Version.Parse(f[0])).ToList();
        var op = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
        var arg = XDocument.Load(ctx.Request.InputStream).Descendants().FirstOrDefault(e => e.Name.LocalName is "userversion" or "version")?.Value;
        string result = null;
        switch (op)
        {
            case "http://tempuri.org/GetHasUpdate":
                result = (Version.Parse(versions[0][0]) > Version.Parse(arg)).ToString().ToLower();
                break;
            case "http://tempuri.org/GetLastedVersion":
                result = versions[0][0];
                break;
            case "http://tempuri.org/GetVersionInfo":
                var v = versions.FirstOrDefault(f => f[0] == arg);
                if (v != null)
                    result = $"<Version>{v[0]}</Version><UpdateDate>{DateTime.Parse(v[1]):s}</UpdateDate><FileMd5>{v[2]}</FileMd5>"
                        + $"<UpdateInfo>{SecurityElement.Escape(v[4].Replace("\\n", "\n"))}</UpdateInfo><DownloadUrl>{SecurityElement.Escape(v[3])}</DownloadUrl>";
                break;
            default:
                throw new InvalidOperationException("未知的 SOAPAction：" + op);
        }
        var name = op.Substring(op.LastIndexOf('/') + 1);
        body = $"<{name}Response xmlns=\"http://tempuri.org/\">" + (result == null ? "" : $"<{name}Result>{result}</{name}Result>") + $"</{name}Response>";
    }
    catch (Exception ex)
    {
        status = 500;
        body = $"<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{SecurityElement.Escape(ex.Message)}</faultstring></soap:Fault>";
    }
    var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "text/xml; charset=utf-8";
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}
