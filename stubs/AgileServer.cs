// Stand-in for the Agile PLM integration server: answers UploadExcel, UploadPDF and PDFService.
// UploadExcel and UploadPDF keep a copy of the MFR's MFR.xml or MFR.pdf (from <data>/mfr-edit/<MFR_NO>/) in
// <data>/agile/<MFR_NO>/, the "uploaded" item; UploadPDF first renders that folder's MFR.html, with its header and
// footer, into MFR.pdf there. PDFService renders <data>/pdf-service/<Path>/MFR.html with its header and footer into
// <FileName>_Draft.pdf there. Both render with wkhtmltopdf. Each answers "Success" or "Failure".
using System.Diagnostics;
using System.Net;

static class AgileServer
{
    public static Task Handle(HttpListenerContext context, string data)
    {
        var query = context.Request.QueryString;
        bool done = context.Request.Url.AbsolutePath.Trim('/') switch
        {
            "UploadExcel" => Upload(data, query["MFR_NO"], "MFR.xml"),
            "UploadPDF" => Upload(data, query["MFR_NO"], "MFR.pdf", render: true),
            "PDFService" => RenderPdf(Path.Combine(data, "pdf-service"), query["Path"], query["FileName"]),
            _ => false
        };
        Console.WriteLine("Agile " + context.Request.Url.PathAndQuery + ": " + (done ? "Success" : "Failure"));
        return Reply.Text(context, done ? "Success" : "Failure");
    }

    static bool Upload(string data, string mfrNo, string file, bool render = false)
    {
        if (string.IsNullOrEmpty(mfrNo) || Path.GetFileName(mfrNo) != mfrNo)
            return false;
        string folder = Path.Combine(data, "mfr-edit", mfrNo);
        string source = Path.Combine(folder, file);
        if (render ? !Render(folder, file) : !File.Exists(source))
            return false;
        string item = Path.Combine(data, "agile", mfrNo);
        Directory.CreateDirectory(item);
        File.Copy(source, Path.Combine(item, file), true);
        return true;
    }

    static bool RenderPdf(string serviceFolder, string path, string fileName)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(fileName) || Path.GetFileName(fileName) != fileName)
            return false;
        string folder = Path.GetFullPath(Path.Combine(serviceFolder, path));
        return folder.StartsWith(Path.GetFullPath(serviceFolder) + Path.DirectorySeparatorChar) && Render(folder, fileName + "_Draft.pdf");
    }

    // Renders <folder>/MFR.html with MFR-Header.html and MFR-Footer.html into <folder>/<pdfName>.
    static bool Render(string folder, string pdfName)
    {
        if (!File.Exists(Path.Combine(folder, "MFR.html")))
            return false;
        string pdf = Path.Combine(folder, pdfName);
        File.Delete(pdf);
        var start = new ProcessStartInfo("wkhtmltopdf") { RedirectStandardError = true, RedirectStandardOutput = true };
        start.Environment["QT_QPA_PLATFORM"] = "offscreen";
        foreach (string arg in new[] { "--quiet", "--header-html", Path.Combine(folder, "MFR-Header.html"),
                                       "--footer-html", Path.Combine(folder, "MFR-Footer.html"), Path.Combine(folder, "MFR.html"), pdf })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        var errors = process.StandardError.ReadToEndAsync();
        _ = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(120000))
            process.Kill(true);
        Console.WriteLine("wkhtmltopdf exit " + (process.HasExited ? process.ExitCode : -1) + ": " + errors.Result.Trim());
        return File.Exists(pdf) && new FileInfo(pdf).Length > 0;
    }
}
