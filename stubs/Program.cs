// Stand-ins for two outside programs that these machines lack, for running and testing Sellerex here:
// the Agile PLM integration server (AgileServer.cs) and the BizTalk MFR WCF service (BizTalkService.cs).
// Usage: Stubs <agile port> <biztalk port> <data folder>; a port of 0 leaves that stand-in off.
using System.Net;

int agilePort = int.Parse(args[0]);
int bizTalkPort = int.Parse(args[1]);
string data = Path.GetFullPath(args[2]);

var servers = new List<Task>();
if (agilePort != 0)
    servers.Add(Serve(agilePort, context => AgileServer.Handle(context, data)));
if (bizTalkPort != 0)
    servers.Add(Serve(bizTalkPort, context => BizTalkService.Handle(context)));
await Task.WhenAll(servers);

static async Task Serve(int port, Func<HttpListenerContext, Task> handle)
{
    var listener = new HttpListener();
    listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    listener.Start();
    Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
    while (true)
    {
        var context = await listener.GetContextAsync();
        try
        {
            await handle(context);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            context.Response.StatusCode = 500;
        }
        context.Response.Close();
    }
}

static class Reply
{
    public static async Task Text(HttpListenerContext context, string text, string contentType = "text/plain; charset=utf-8")
    {
        byte[] body = System.Text.Encoding.UTF8.GetBytes(text);
        context.Response.ContentType = contentType;
        await context.Response.OutputStream.WriteAsync(body);
    }
}
