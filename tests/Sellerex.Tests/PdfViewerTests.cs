/*
 * Checks the PDF viewer and the PDF upload endpoints of the running application. NewViewerFolder
 * builds a pdf-service folder with a chosen Status and two tiny files, so a test can tell from the
 * returned text which PDF was served. The upload tests first ready an editor folder through
 * PdfTests.SaveHtml. The last test opens folders that offer nothing to upload, to see the failure
 * answer.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Sellerex.Tests
{
    // The PDF viewer and the uploads of an MFR's PDF, with the Agile stand-in running.
    public class PdfViewerTests
    {
        // Writes data/pdf-service/<name>/ with details_info.json of the given Status and a small stand-in for each PDF;
        // returns the viewer's FolderName "<name>||data/pdf-service/||MFR-000123".
        static string NewViewerFolder(string status)
        {
            string name = "V" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string dir = Site.Data("pdf-service") + name + "/";
            Directory.CreateDirectory(dir);
            // Every quoted "Draft" in the test details_info.json becomes the requested status.
            File.WriteAllText(dir + "details_info.json", File.ReadAllText(Site.TestData("details_info.json")).Replace("\"Draft\"", "\"" + status + "\""));
            // These are short text files that start with the PDF signature, enough for the viewer
            // to stream them back byte for byte.
            File.WriteAllText(dir + "MFR-000123_Draft.pdf", "%PDF-1.4 draft");
            File.WriteAllText(dir + "MFR-000123_Final.pdf", "%PDF-1.4 final");
            // FolderName packs the folder name, base path and file name with "||" separators. It
            // is escaped so the pipes and slashes travel as one query value.
            return Uri.EscapeDataString(name + "||data/pdf-service/||MFR-000123");
        }

        [Fact]
        public async Task GetPdfServesThePdfAndGetPdfViewEmbedsIt()
        {
            var site = new Site();
            string folderName = NewViewerFolder("Draft");

            // GetAsync keeps the response headers so the content type can be checked.
            var response = await site.Http.GetAsync("PDFViewer/getPDF?FolderName=" + folderName);
            string view = await site.Get("PDFViewer/getPDFView?FolderName=" + folderName);

            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("%PDF-1.4 draft", await response.Content.ReadAsStringAsync());
            Assert.Contains("<embed src=\"/PDFViewer/getPDF?FolderName=" + folderName + "\" type=\"application/pdf\"", view);
        }

        /// <summary>
        /// The two cases differ only in letter case: "Complete" serves the final PDF while
        /// "complete" falls back to the draft, so the status check is case-sensitive.
        /// </summary>
        [Theory]
        [InlineData("Complete", "%PDF-1.4 final")]
        [InlineData("complete", "%PDF-1.4 draft")]
        public async Task GetPdfServesTheFinalPdfOnlyForACompleteMfr(string status, string expected)
        {
            Assert.Equal(expected, await new Site().Get("PDFViewer/getPDF?FolderName=" + NewViewerFolder(status)));
        }

        [Fact]
        public async Task CreatorGetPdfHandsTheFolderToTheViewer()
        {
            // PDFCreator/getPDF takes the same packed value under Folder and returns what the
            // viewer would.
            Assert.Equal("%PDF-1.4 final", await new Site().Get("PDFCreator/getPDF?Folder=" + NewViewerFolder("Complete")));
        }

        [Fact]
        public async Task SavePdfUploadsTheMfrPdfAndDeleteFileRemovesIt()
        {
            var site = new Site();
            string mfrNo = Site.NewMfrFolder();
            string pdf = Site.Data("mfr-edit") + mfrNo + "/MFR.pdf";
            // SaveHtml must run first so the editor folder has what SavePDF renders and uploads
            // into data/agile/<MFR_NO>/.
            await PdfTests.SaveHtml(site, mfrNo);

            Assert.Equal("\"Success\"", await site.Get("PDFViewer/SavePDF"));
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(Site.Data("agile") + mfrNo + "/MFR.pdf"), 0, 4));

            Assert.Equal("\"Success\"", await site.Get("PDFViewer/DeleteFile"));
            Assert.False(File.Exists(pdf));
        }

        [Fact]
        public async Task AgilesFailureForAMissingMfrOrPdfReachesTheCaller()
        {
            var viewer = new Site();
            string viewOnly = Site.NewMfrFolder("mfr-view");
            // A folder under mfr-view opened with the VIEW flag gives the final save nothing to
            // upload, so it reports Failure and creates no data/agile folder.
            await viewer.Open(viewOnly, "VIEW");
            Assert.Equal("\"Failure\"", await viewer.Get("Home/finalSaveUpload"));
            Assert.False(Directory.Exists(Site.Data("agile") + viewOnly));

            var editor = new Site();
            // A fresh editor session that skipped SaveHtml has no PDF to upload, so SavePDF
            // reports Failure.
            await editor.Open(Site.NewMfrFolder());
            Assert.Equal("\"Failure\"", await editor.Get("PDFViewer/SavePDF"));
        }
    }
}
