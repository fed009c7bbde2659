/*
 * Tests the application's PDF paths over HTTP against the running application: the final save
 * upload, the editor's PDFCreator preview with SaveHTML, and the PDFService endpoint. Each test
 * builds its own uniquely named folder under data/mfr-edit or data/pdf-service from the TestData
 * files. It then drives the endpoints through a Site session and checks the files the application
 * wrote to disk, not only the responses. SaveHtml is shared with PdfViewerTests, whose PDF upload
 * needs the HTML files it leaves behind.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Sellerex.Tests
{
    // Agile uploads and the PDF jobs, with the Agile stand-in (stubs/AgileServer.cs) running beside the application.
    public class PdfTests
    {
        /// <summary>
        /// SaveHtml adds these two to the editor folder, because Site.NewMfrFolder copies only
        /// MFR.xml and details_info.json.
        /// </summary>
        static readonly string[] Extras = { "ChangeHistory.json", "Workflow.json" };

        // Writes data/pdf-service/<name>/ with the test's MFR.xml, details_info.json, ChangeHistory.json and Workflow.json.
        static string NewPdfServiceFolder()
        {
            // "P" plus the first 10 hex digits of a new GUID keeps each folder distinct across
            // runs, which matters because File.Copy without overwrite throws when the target file
            // already exists.
            string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Site.Data ends with "/", so names can be appended by plain concatenation.
            string dir = Site.Data("pdf-service") + name + "/";
            Directory.CreateDirectory(dir);
            foreach (string file in new[] { "MFR.xml", "details_info.json", "ChangeHistory.json", "Workflow.json" })
                File.Copy(Site.TestData(file), dir + file);
            // Only the folder name is returned, because PDFService/Index takes Path relative to
            // the pdf-service folder.
            return name;
        }

        // Opens the MFR in the editor with the preview's ChangeHistory.json and Workflow.json, shows PDFCreator/Index and
        // posts it to SaveHTML, as its "Save for PDF" form does; returns the page.
        internal static async Task<string> SaveHtml(Site site, string mfrNo)
        {
            // The copies throw if the files are already there, so SaveHtml can run only once per
            // MFR folder.
            foreach (string file in Extras)
                File.Copy(Site.TestData(file), Site.Data("mfr-edit") + mfrNo + "/" + file);
            await site.Open(mfrNo);
            string page = await site.Get("PDFCreator/Index");
            // The page is JSON-serialized into a quoted string for the htmlContent field. The
            // response is ignored, and callers check the files SaveHTML writes instead.
            await site.Post("PDFCreator/SaveHTML", ("htmlContent", JsonSerializer.Serialize(page)));
            return page;
        }

        [Fact]
        public async Task FinalSaveUploadDropsUnusedBomItemsAndUploadsTheMfr()
        {
            // The replacement inserts one extra BOMItem as the first child of BOM, marked by the
            // description "Unused Lactose", which the final save must remove.
            var (site, mfrNo) = await EditorTests.Opened(text => text.Replace("<BOM>", "<BOM>\n    <BOMItem IsScalable=\"True\" MaterialCode=\"10000199\" StageID=\"1\" StandardQuantity=\"1.000\" FunctionalCategory=\"Diluent\" MaterialDescription=\"Unused Lactose\" OperationID=\"\" AlternateMaterialGroupID=\"\" UOM=\"kg\" BOM_PLM_STAGE_ID=\"1.1.1\" QTY_BATCH_VALUE=\"1.000\" QTY_BATCH_UOM=\"kg\" QTY_UNIT_VALUE=\"10.000\" QTY_UNIT_UOM=\"mg\" INPUT_ID=\"I09\" PriorityText=\"\" Priority=\"\" IIGListed=\"No\" Source=\"\" />"));
            string xml = Site.Data("mfr-edit") + mfrNo + "/MFR.xml";

            // The endpoint answers with a JSON string, hence the quotes inside the expected value.
            Assert.Equal("\"Success\"", await site.Get("Home/finalSaveUpload"));

            // Reading the uploaded copy throws if the upload never wrote
            // data/agile/<MFR_NO>/MFR.xml, which fails the test there.
            string uploaded = File.ReadAllText(Site.Data("agile") + mfrNo + "/MFR.xml");
            Assert.DoesNotContain("Unused Lactose", File.ReadAllText(xml));
            Assert.DoesNotContain("Unused Lactose", uploaded);
            // The ingredient from the test MFR.xml survives, so only the injected item was
            // dropped, not the whole BOM.
            Assert.Contains("Paracetamol IP", uploaded);
        }

        [Fact]
        public async Task PreviewShowsTheRecordAndSaveHtmlWritesItsThreeFiles()
        {
            var site = new Site();
            string mfrNo = Site.NewMfrFolder();
            string dir = Site.Data("mfr-edit") + mfrNo + "/";

            string page = await SaveHtml(site, mfrNo);
            // These texts span the header, body and footer of the record, so the preview must
            // render all three parts.
            foreach (string text in new[] { "Domestic (India)", "Alu-PVC blister of 10 tablets<br>250 micron clear PVC film",
                                            "Ensure line clearance is obtained from IPQA", "Wet granulation", "Magnesium Stearate",
                                            "GRANULATION", "Sifting and Binder Preparation", "Sift 50.000 kg  Paracetamol IP",
                                            "EQ-1003 Rapid Mixer Granulator 150 L", "MCO-000245", "E. Authoriser" })
                Assert.Contains(text, page);

            // SaveHTML splits the page into three files. The asserts below check that each part
            // went only to its own file and that the body carries neither footer nor header
            // content nor the headerdiv and footerdiv elements.
            string header = File.ReadAllText(dir + "MFR-Header.html"), footer = File.ReadAllText(dir + "MFR-Footer.html"), body = File.ReadAllText(dir + "MFR.html");
            Assert.Contains("Paracetamol Tablets IP 500 mg", header);
            Assert.Contains("E. Authoriser", footer);
            Assert.Contains("Magnesium Stearate", body);
            Assert.DoesNotContain("E. Authoriser", body);
            Assert.DoesNotContain("Domestic (India)", body);
            Assert.DoesNotContain("footerdiv>", body);
            Assert.DoesNotContain("headerdiv>", body);
        }

        [Fact]
        public async Task PdfServiceWritesTheRecordAndAgileRendersThePdf()
        {
            string path = NewPdfServiceFolder();
            string dir = Site.Data("pdf-service") + path + "/";

            // FileName names the output, and the PDF appears in the same folder as
            // <FileName>_Draft.pdf.
            string answer = await new Site().Get("PDFService/Index?Path=" + path + "&FileName=MFR-000123");

            Assert.Equal("{\"Status\":\"Success\"}", answer);
            Assert.Contains("MFR No. : MFR-000123-02", File.ReadAllText(dir + "MFR-Header.html"));
            Assert.Contains("Magnesium Stearate", File.ReadAllText(dir + "MFR.html"));
            Assert.Contains("E. Authoriser", File.ReadAllText(dir + "MFR-Footer.html"));
            // The first four bytes "%PDF" are the PDF file signature, so this proves a PDF was
            // rendered without checking its contents.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(dir + "MFR-000123_Draft.pdf"), 0, 4));
        }

        [Fact]
        public async Task PdfServiceRefusesAPathOutsideItsFolder()
        {
            string mfrNo = Site.NewMfrFolder();

            // Http.GetAsync is used instead of Get because GetStringAsync throws on the expected
            // 500. The Path climbs from pdf-service into an mfr-edit folder.
            var response = await new Site().Http.GetAsync("PDFService/Index?Path=../mfr-edit/" + mfrNo + "&FileName=x");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("The path must stay inside the PDF service folder.", await response.Content.ReadAsStringAsync());
            // No MFR.html appears in the targeted folder, so the refusal comes before anything is
            // written.
            Assert.False(File.Exists(Site.Data("mfr-edit") + mfrNo + "/MFR.html"));
        }

        [Fact]
        public async Task PdfServiceRecordShowsTheLatestSignOffsOfEachStatus()
        {
            string path = NewPdfServiceFolder();
            string dir = Site.Data("pdf-service") + path + "/";
            // Several entries share a status. The asserts expect one preparer (the later-listed
            // entry, whose Time is empty), the checker, the two approvers with the latest Time,
            // and the authoriser with the latest Time. The NA entry must add nothing.
            File.WriteAllText(dir + "Workflow.json", @"{
  ""1"": { ""Status"": ""Prepared By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-01 10:00:00"", ""Time1"": ""01-05-2024"", ""Reviewer"": ""Old Preparer"" },
  ""2"": { ""Status"": ""Prepared By"", ""SignOff"": ""Approved"", ""Time"": """", ""Time1"": ""02-05-2024"", ""Reviewer"": ""New Preparer"" },
  ""3"": { ""Status"": ""Checked By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-03 09:00:00"", ""Time1"": ""03-05-2024"", ""Reviewer"": ""The Checker"" },
  ""4"": { ""Status"": ""Approved By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-06 09:00:00"", ""Time1"": ""06-05-2024"", ""Reviewer"": ""Third Approver"" },
  ""5"": { ""Status"": ""Approved By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-04 09:00:00"", ""Time1"": ""04-05-2024"", ""Reviewer"": ""First Approver"" },
  ""6"": { ""Status"": ""Approved By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-05 09:00:00"", ""Time1"": ""05-05-2024"", ""Reviewer"": ""Second Approver"" },
  ""7"": { ""Status"": ""Authorised By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-08 09:00:00"", ""Time1"": ""08-05-2024"", ""Reviewer"": ""Late Authoriser"" },
  ""8"": { ""Status"": ""Authorised By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-07 09:00:00"", ""Time1"": ""07-05-2024"", ""Reviewer"": ""Early Authoriser"" },
  ""9"": { ""Status"": ""Authorised By"", ""SignOff"": ""NA"", ""Time"": ""NA"", ""Time1"": ""NA"", ""Reviewer"": ""NA"" }
}");

            Assert.Equal("{\"Status\":\"Success\"}", await new Site().Get("PDFService/Index?Path=" + path + "&FileName=MFR-000123"));

            string footer = File.ReadAllText(dir + "MFR-Footer.html");
            // Kept entries show the reviewer and Time1 joined by "<br>".
            foreach (string kept in new[] { "New Preparer<br>02-05-2024", "The Checker", "Third Approver", "Second Approver", "Late Authoriser<br>08-05-2024" })
                Assert.Contains(kept, footer);
            // "NA<br>" checks that the NA entry produced no reviewer cell at all.
            foreach (string dropped in new[] { "Old Preparer", "First Approver", "Early Authoriser", "NA<br>" })
                Assert.DoesNotContain(dropped, footer);
            // the authorised date stands as each pending change's date
            Assert.Contains("<td> 08-05-2024 </td>", File.ReadAllText(dir + "MFR.html"));

            // a record not yet approved nor authorised
            File.WriteAllText(dir + "Workflow.json", @"{
  ""1"": { ""Status"": ""Prepared By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-01 10:00:00"", ""Time1"": ""01-05-2024"", ""Reviewer"": ""The Preparer"" },
  ""2"": { ""Status"": ""Checked By"", ""SignOff"": ""Approved"", ""Time"": ""2024-05-03 09:00:00"", ""Time1"": ""03-05-2024"", ""Reviewer"": ""The Checker"" }
}");
            // A second run over the same folder must rewrite MFR-Footer.html from the new
            // Workflow.json.
            Assert.Equal("{\"Status\":\"Success\"}", await new Site().Get("PDFService/Index?Path=" + path + "&FileName=MFR-000123"));
            footer = File.ReadAllText(dir + "MFR-Footer.html");
            Assert.Contains("The Preparer<br>01-05-2024", footer);
            Assert.Contains("The Checker<br>03-05-2024", footer);
            // The authoriser from the first run is gone, so the footer was regenerated rather than
            // left over.
            Assert.DoesNotContain("Late Authoriser", footer);
        }
    }
}
