// Stand-in for the BizTalk MFR WCF service (contract PLMMFRMPRWCFService, SOAP 1.1 over HTTP, action "MFRMPRService"):
// reads the MasterFormulationRecord that the client sends and answers an MFRMPRAcknowledgement computed from it.
using System.Net;
using System.Xml.Linq;

static class BizTalkService
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

    public static async Task Handle(HttpListenerContext context)
    {
        string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
        XElement record = null;
        if (context.Request.HttpMethod == "POST" && action == "MFRMPRService")
        {
            var envelope = await XDocument.LoadAsync(context.Request.InputStream, LoadOptions.None, CancellationToken.None);
            record = envelope.Root.Element(Soap + "Body")?.Elements().FirstOrDefault(e => e.Name.LocalName == "MasterFormulationRecord");
        }
        if (record == null)
        {
            context.Response.StatusCode = 500;
            await Reply.Text(context, Envelope(new XElement(Soap + "Fault",
                new XElement("faultcode", "s:Client"), new XElement("faultstring", "Expected an MFRMPRService request"))), "text/xml; charset=utf-8");
            return;
        }
        // Answered in the namespace that the record came in (Mono's client sends and reads the body unqualified).
        var acknowledgement = new XElement(record.Name.Namespace + "MFRMPRAcknowledgement",
            new XAttribute("Status", "Success"),
            new XAttribute("MFRName", (string)record.Attribute("MFRName") ?? ""),
            new XAttribute("Version", (string)record.Attribute("Version") ?? ""),
            new XAttribute("BOMItems", record.Elements("BOM").Elements("BOMItem").Count()));
        await Reply.Text(context, Envelope(acknowledgement), "text/xml; charset=utf-8");
    }

    static string Envelope(XElement body) =>
        new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting);
}
