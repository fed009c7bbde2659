// Stand-in for the BizTalk MFR WCF service: answers the MFRMPRService SOAP operation.
using System.Net;

static class BizTalkService
{
    public static Task Handle(HttpListenerContext context)
    {
        return Reply.Text(context, "");
    }
}
