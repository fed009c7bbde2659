// Stand-in for the Agile PLM integration server: answers UploadExcel, UploadPDF and PDFService.
using System.Net;

static class AgileServer
{
    public static Task Handle(HttpListenerContext context, string data)
    {
        return Reply.Text(context, "Failure");
    }
}
