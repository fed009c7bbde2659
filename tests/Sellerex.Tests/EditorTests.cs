/*
 * Provides the helpers both test classes share, and tests each remaining editor job through HTTP
 * calls as its pages make them. Opened builds a Site and a new MFR folder, optionally rewrites
 * MFR.xml, and opens it; from then on that Site's calls act on the opened MFR. Mfr rereads MFR.xml
 * from disk on every call, so checks see only what a job has saved. Node, Outputs, InputStages,
 * Tree and Names turn the document or a JSON tree into short strings for one-line asserts. Form
 * rebuilds a form post from a page's HTML, so a test can fetch a page, change some fields and post
 * it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Sellerex.Tests
{
    // The editor's jobs, called over HTTP as its pages call them, on an MFR opened with Home/Index.
    public class EditorTests
    {
        // edit, if given, rewrites the MFR.xml text before the open.
        internal static async Task<(Site, string)> Opened(Func<string, string> edit = null)
        {
            // Each call gets its own Site and its own new folder, so tests share no open MFR.
            var site = new Site();
            string mfrNo = Site.NewMfrFolder();
            string xml = Site.Data("mfr-edit") + mfrNo + "/MFR.xml";
            // The rewrite happens before Open, so the opened MFR already carries it.
            if (edit != null)
                File.WriteAllText(xml, edit(File.ReadAllText(xml)));
            await site.Open(mfrNo);
            return (site, mfrNo);
        }

        /// <summary>
        /// The file is loaded again on each call, so call Mfr after each job rather than reusing an
        /// old document.
        /// </summary>
        internal static XDocument Mfr(string mfrNo, string folder = "mfr-edit") =>
            XDocument.Load(Site.Data(folder) + mfrNo + "/MFR.xml");

        /// <summary>
        /// Matches any element, not only processes, and takes the first in document order. First
        /// throws if no element has the id.
        /// </summary>
        internal static XElement Node(XDocument doc, string plmStageId) =>
            doc.Descendants().First(e => (string)e.Attribute("PLM_STAGE_ID") == plmStageId);

        // "W01=1 W02=2 ...": each output with the STAGE_ID of the process it comes from.
        internal static string Outputs(XDocument doc) =>
            string.Join(" ", doc.Descendants("Output").Select(o => (string)o.Attribute("Id") + "=" + (string)o.Attribute("STAGE_ID")).OrderBy(s => s));

        /// <summary>
        /// The parameter's Value is a comma list with one stage per input of the process; First
        /// throws if the process lacks that parameter.
        /// </summary>
        internal static string InputStages(XDocument doc, string plmStageId) =>
            (string)Node(doc, plmStageId).Elements("Parameter").First(p => (string)p.Attribute("Name") == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID").Attribute("Value");

        // "0 1 1.1 1.1.1 ...": the ids of the tree GetJSON (or CreateJSNode) answers.
        internal static string Tree(string json) =>
            string.Join(" ", JsonDocument.Parse(json).RootElement.GetProperty("parentXML").EnumerateArray().Select(n => n.GetProperty("id").GetString()));

        /// <summary>
        /// Reads the same parentXML array as Tree, but joins the node names with "|".
        /// </summary>
        internal static string Names(string json) =>
            string.Join("|", JsonDocument.Parse(json).RootElement.GetProperty("parentXML").EnumerateArray().Select(n => n.GetProperty("name").GetString()));

        // The fields a browser submits for the page's form, with some values changed.
        internal static (string, string)[] Form(string html, params (string, string)[] changes)
        {
            // Fields are kept in page order, and a changed field keeps its place.
            var fields = new List<(string, string)>();
            // Only self-closing input tags are matched; each one's attributes are read as
            // name="value" pairs and HTML-decoded.
            foreach (Match m in Regex.Matches(html, "<input ([^>]*)/>"))
            {
                var a = Regex.Matches(m.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").ToDictionary(x => x.Groups[1].Value, x => WebUtility.HtmlDecode(x.Groups[2].Value));
                // As a browser does, unchecked checkboxes are not sent, and an input without a
                // value attribute sends "".
                if (a.ContainsKey("name") && (a.GetValueOrDefault("type") != "checkbox" || a.ContainsKey("checked")))
                    fields.Add((a["name"], a.GetValueOrDefault("value", "")));
            }
            // The newline just after the opening tag is dropped, and line breaks are sent as CRLF,
            // as a browser submits them.
            foreach (Match m in Regex.Matches(html, "<textarea [^>]*name=\"([^\"]*)\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline))
                fields.Add((m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value).Replace("\r\n", "\n").Replace("\n", "\r\n")));
            // Only an option written with selected="selected" before value is matched; if there is
            // none, the failed match yields "" and the field is sent empty.
            foreach (Match m in Regex.Matches(html, "<select [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
                fields.Add((m.Groups[1].Value, WebUtility.HtmlDecode(Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value)));
            // A change replaces the first field with its name, or is appended when the page has no
            // such field, for example a row index past the shown rows.
            foreach (var (name, value) in changes)
            {
                int i = fields.FindIndex(f => f.Item1 == name);
                if (i < 0) fields.Add((name, value)); else fields[i] = (name, value);
            }
            return fields.ToArray();
        }

        /// <summary>
        /// %22 is a URL-encoded double quote, so "1.2" goes into the query as the JSON string
        /// "1.2".
        /// </summary>
        internal static string Json(string s) => "%22" + s + "%22";

        [Fact]
        public async Task AgilePostLandsOnHomeIndexWithTheSameValues()
        {
            var site = new Site();
            string mfrNo = Site.NewMfrFolder();
            // The three posted values carry over: the page shows the MFR title and the posting
            // user.
            string page = await site.Post("AgilePost/Index", ("MFR_NO", mfrNo), ("UserName", "agile"), ("flag", "EDIT"));
            Assert.Contains("<h2 id=\"title\">" + mfrNo + " : Paracetamol Tablets IP 500 mg</h2>", page);
            Assert.Contains("<span id=\"user\">agile</span>", page);
        }

        [Fact]
        public async Task NewWritesTheTemplateIntoTheMfrFolder()
        {
            var site = new Site();
            // The id is "T" plus ten hex digits, and the folder gets only details_info.json before
            // a NEW open.
            string mfrNo = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Site.Data("mfr-edit") + mfrNo);
            File.Copy(Site.TestData("details_info.json"), Site.Data("mfr-edit") + mfrNo + "/details_info.json");
            string page = await site.Open(mfrNo, "NEW");
            Assert.Contains(mfrNo + " : Paracetamol Tablets IP 500 mg", page);
            var doc = Mfr(mfrNo);
            // The written template has no operations, so the tree holds only the root, 0.
            Assert.Empty(doc.Descendants("ManufacturingOperation"));
            Assert.Equal("30000500", (string)doc.Descendants("ProductCode").Single().Attribute("Value"));
            Assert.Equal("0", Tree(await site.Get("Home/GetJSON")));
        }

        [Fact]
        public async Task GetJsonGivesTheTreeOfTheOpenedMfrOnly()
        {
            var site = new Site();
            // Before any open the answer has no tree at all.
            Assert.DoesNotContain("parentXML", await site.Get("Home/GetJSON"));
            string mfrNo = Site.NewMfrFolder();
            await site.Open(mfrNo);
            var nodes = JsonDocument.Parse(await site.Get("Home/GetJSON")).RootElement.GetProperty("parentXML").EnumerateArray().ToList();
            Assert.Equal("0 1 1.1 1.1.1 1.1.2 1.2 1.2.1 2 2.1 2.1.1 2.1.2", string.Join(" ", nodes.Select(n => n.GetProperty("id").GetString())));
            // Index 3 is process 1.1.1, after the root, operation 1 and procedure 1.1.
            var sifting = nodes[3];
            Assert.Equal("1.1", sifting.GetProperty("parent").GetString());
            Assert.Equal("1.1.1 SIFTING", sifting.GetProperty("text").GetString());
            Assert.Equal("fa fa-cog cog", sifting.GetProperty("icon").GetString());
        }

        [Fact]
        public async Task GetRootShowsAndSaveNodeNameWritesProductInformation()
        {
            var (site, mfrNo) = await Opened();
            string page = await site.Get("Home/GetRoot");
            Assert.Contains("name=\"prodCode.value\" type=\"text\" value=\"30000500\"", page);
            Assert.Contains("Wet granulation</textarea>", page);
            Assert.Contains("Maintain room temperature NMT 25 deg C and RH NMT 55 %.</textarea>", page);

            // Form keeps every shown field and changes or adds the listed ones. SIlist[3] adds a
            // fourth instruction and cPlist[2] a third control point.
            string answer = await site.Post("Home/SaveNodeName", Form(page,
                ("prodCode.value", "30000999"), ("remarks.value", "Line one\r\nA & B"),
                ("spec.Name", "Specification"), ("spec.Description", "Finished product specification"), ("spec.value", "FPS/PCM500/02"),
                ("splIinst.SIlist[3].Text", "Wear gloves"),
                ("cCtrlPoints.cPlist[2].step", "Compression"), ("cCtrlPoints.cPlist[2].parameter", "Hardness"),
                ("cCtrlPoints.cPlist[2].justification", "Dissolution"), ("cCtrlPoints.cPlist[2].riskFactor", "Low")));
            Assert.Equal("\"Success\"", answer);
            var doc = Mfr(mfrNo);
            Assert.Equal("30000999", (string)doc.Descendants("ProductCode").Single().Attribute("Value"));
            // "Line one\r\nA & B" is stored as the HTML-encoded text of "Line one<br>A & B": the
            // CRLF becomes <br> and the text is then encoded.
            Assert.Equal("Line one&lt;br&gt;A &amp; B", (string)doc.Descendants("Remarks").Single().Attribute("Value"));
            // The packaging value keeps its literal <br>, unlike the remarks value posted in this
            // test.
            Assert.Equal("Alu-PVC blister of 10 tablets<br>250 micron clear PVC film", (string)doc.Descendants("PrimaryPackaging").Single().Attribute("Value"));
            Assert.Equal("Agile product code", (string)doc.Descendants("ProductCode").Single().Attribute("Description"));
            Assert.Equal("FPS/PCM500/02", (string)doc.Descendants("Specification").Single().Attribute("Value"));
            Assert.StartsWith("Paracetamol is light sensitive", (string)doc.Descendants("ProductSpecificInstructions").Single().Attribute("Value"));
            // The instruction ids run 1..4 in order, so the added one is appended after the
            // existing three.
            Assert.Equal("1 2 3 4", string.Join(" ", doc.Descendants("Instruction").Select(i => (string)i.Attribute("Id"))));
            Assert.Equal("Wet granulation|Fluid bed drying|Compression", string.Join("|", doc.Descendants("Point").Select(p => (string)p.Attribute("Step"))));
        }

        [Fact]
        public async Task SaveNodeNameWithoutControlPointsSavesTheRestAndAFailedSaveSaysSo()
        {
            var (site, mfrNo) = await Opened();
            // Every control point field is dropped; the save still succeeds, and it removes all
            // Point elements.
            var fields = Form(await site.Get("Home/GetRoot"), ("prodCode.value", "30000777")).Where(f => !f.Item1.StartsWith("cCtrlPoints")).ToArray();
            Assert.Equal("\"Success\"", await site.Post("Home/SaveNodeName", fields));
            var doc = Mfr(mfrNo);
            Assert.Equal("30000777", (string)doc.Descendants("ProductCode").Single().Attribute("Value"));
            Assert.Empty(doc.Descendants("Point"));

            string xml = Site.Data("mfr-edit") + mfrNo + "/MFR.xml";
            // The CriticalControlPoints element is cut from the file, either its self-closing form
            // or its open/close pair, and the MFR is reopened so the editor holds that version.
            // Saving then answers Failure.
            File.WriteAllText(xml, Regex.Replace(File.ReadAllText(xml), "<CriticalControlPoints.*?(/>|</CriticalControlPoints>)", "", RegexOptions.Singleline));
            await site.Open(mfrNo);
            Assert.Equal("\"Failure\"", await site.Post("Home/SaveNodeName", Form(await site.Get("Home/GetRoot"), ("cCtrlPoints.IsApplicable", "false"))));
        }

        [Fact]
        public async Task DeleteCpAndDeleteSiRemoveOneById()
        {
            var (site, mfrNo) = await Opened();
            // DeleteCP and DeleteSI take element ids prefixed sPoint_ and sIPoint_; the rest keep
            // their ids, as "1 3" shows.
            Assert.Equal("\"Success\"", await site.Get("Home/DeleteCP?Id=sPoint_1"));
            Assert.Equal("\"Success\"", await site.Get("Home/DeleteSI?Id=sIPoint_2"));
            var doc = Mfr(mfrNo);
            Assert.Equal("2", string.Join(" ", doc.Descendants("Point").Select(p => (string)p.Attribute("Id"))));
            Assert.Equal("1 3", string.Join(" ", doc.Descendants("Instruction").Select(i => (string)i.Attribute("Id"))));
        }

        [Fact]
        public async Task CreateJsNodeAddsOperationProcedureAndProcess()
        {
            var (site, mfrNo) = await Opened();
            // Each CreateJSNode answers with the whole tree; the new node is the last child of the
            // given id.
            Assert.EndsWith(" 3", Tree(await site.Post("Home/CreateJSNode", ("id", "0"), ("node_name", "MasterRecipe"))));
            Assert.EndsWith(" 3 3.1", Tree(await site.Post("Home/CreateJSNode", ("id", "3"), ("node_name", "ManufacturingOperation"))));
            string tree = await site.Post("Home/CreateJSNode", ("id", "3.1"), ("node_name", "ManufacturingProcedure"));
            Assert.EndsWith(" 3 3.1 3.1.1", Tree(tree));
            Assert.EndsWith("|NewOperation|NewProcedure|NewProcess", Names(tree));
            // The new process comes after the five existing ones, so it takes STAGE_ID 6.
            Assert.Equal("6", (string)Node(Mfr(mfrNo), "3.1.1").Attribute("STAGE_ID"));
        }

        [Fact]
        public async Task SaveFileAndGetOutputList()
        {
            var (site, mfrNo) = await Opened();
            // Both saves answer alike, and the file written is newMFR.xml.
            Assert.Equal("\"Saved status: File Saved!\"", await site.Get("Home/SaveFile"));
            Assert.Equal("\"Saved status: File Saved!\"", await site.Get("Home/SaveFile"));
            Assert.True(File.Exists(Site.Data("mfr-edit") + mfrNo + "/newMFR.xml"));
            // The second save must not write a copy of the first copy.
            Assert.False(File.Exists(Site.Data("mfr-edit") + mfrNo + "/newnewMFR.xml"));
            await site.Get("Home/DeleteCP?Id=sPoint_1");
            // After a SaveFile, later jobs still write to MFR.xml.
            Assert.Equal("2", string.Join(" ", Mfr(mfrNo).Descendants("Point").Select(p => (string)p.Attribute("Id"))));
            var outputs = JsonDocument.Parse(await site.Get("Home/getoutputList")).RootElement.EnumerateArray().ToList();
            Assert.Equal("W01 W02 W03 W04 W05", string.Join(" ", outputs.Select(o => o.GetProperty("Id").GetString())));
            // Quantities are JSON strings with three decimals.
            Assert.Equal("58.000", outputs[0].GetProperty("QtBatch").GetProperty("Value").GetString());
        }

        [Fact]
        public async Task OperationShowsAndRenames()
        {
            var (site, mfrNo) = await Opened();
            Assert.Contains("<h2>Operation</h2>", await site.Get("Operation/Index"));
            // The query names the node by id, name and type, with "+" standing for a space.
            string page = await site.Get("Operation/GetOperationDetails?ID=2&Name=DRYING+AND+LUBRICATION&nodeName=ManufacturingOperation&rootNodeName=x");
            Assert.Contains("name=\"Name\" type=\"text\" value=\"DRYING AND LUBRICATION\"", page);
            Assert.Equal("\"Success\"", await site.Post("Operation/SaveNodeName", Form(page, ("Name", "DRYING"))));
            Assert.Equal("DRYING", (string)Node(Mfr(mfrNo), "2").Attribute("Name"));
        }

        [Fact]
        public async Task ProcedureShowsItsSapFlagAndSaves()
        {
            var (site, mfrNo) = await Opened();
            Assert.Contains("<h2>Procedure</h2>", await site.Get("Procedure/Index"));
            string page = await site.Get("Procedure/GetProcedureDetails?ID=1.2&Name=Wet+Granulation&nodeName=ManufacturingProcedure&rootNodeName=x");
            // Procedure 1.2 is flagged for SAP and 2.1 is not, so 2.1's page contains no checked
            // box.
            Assert.Contains("checked=\"checked\" id=\"Flag\"", page);
            Assert.DoesNotContain("checked", await site.Get("Procedure/GetProcedureDetails?ID=2.1&Name=Drying&nodeName=ManufacturingProcedure&rootNodeName=x"));
            // Removing the checked Flag field posts what an unticked box would, so the flag is
            // saved as False.
            var fields = Form(page, ("Name", "Granulation")).Where(f => !(f.Item1 == "Flag" && f.Item2 == "true")).ToArray();
            Assert.Equal("\"Success\"", await site.Post("Procedure/SaveNodeName", fields));
            var node = Node(Mfr(mfrNo), "1.2");
            Assert.Equal("Granulation", (string)node.Attribute("Name"));
            Assert.Equal("False", (string)node.Attribute("Flag_For_SAP"));
        }

        [Fact]
        public async Task SaveNodeNameAddsAProcedureOrAnOperationNotYetInTheTree()
        {
            var (site, mfrNo) = await Opened();
            // Posting a parent id adds a new child: procedure 2.2 under operation 2, and an
            // operation appended to ProcessSegment.
            Assert.Equal("\"Success\"", await site.Post("Procedure/SaveNodeName", ("PLM_STAGE_ID", "2"), ("title", "Procedure"), ("Name", "Coating"), ("Flag", "true")));
            Assert.Equal("\"Success\"", await site.Post("Operation/SaveNodeName", ("PLM_STAGE_ID", "3"), ("title", "Operation"), ("Name", "PACKING")));
            var doc = Mfr(mfrNo);
            var coating = Node(doc, "2.2");
            Assert.Equal("Coating", (string)coating.Attribute("Name"));
            Assert.Equal("True", (string)coating.Attribute("Flag_For_SAP"));
            Assert.Equal("PACKING", (string)doc.Descendants("ProcessSegment").Single().Elements().Last().Attribute("Name"));
            // An empty name fails, and so does a parent id the MFR does not have.
            Assert.Equal("\"Failure\"", await site.Post("Operation/SaveNodeName", ("PLM_STAGE_ID", "1"), ("title", "Operation"), ("Name", "")));
            Assert.Equal("\"Failure\"", await site.Post("Procedure/SaveNodeName", ("PLM_STAGE_ID", "9.9"), ("title", "Procedure"), ("Name", "Coating")));
        }

        [Fact]
        public async Task GetProcessShowsTheProcessAndSaveNodeNameWritesIt()
        {
            var (site, mfrNo) = await Opened();
            Assert.Contains("<h2>Process</h2>", await site.Get("Process/Index"));
            // The page lists each input, output, equipment and parameter as indexed rows, and
            // shows the process text with its references resolved.
            string page = await site.Get("Process/GetProcess?ID=1.1.1&Name=SIFTING&nodeName=ManufacturingProcess&rootNodeName=x");
            Assert.Contains("name=\"Eqps[0].EQNumber\" type=\"text\" value=\"EQ-1001\"", page);
            Assert.Contains("name=\"Inps[1].Id\" type=\"text\" value=\"I02\"", page);
            Assert.Contains("<option selected=\"selected\" value=\"Diluent\">", page);
            Assert.Contains("<option selected=\"selected\" value=\"VALUE\">", page);
            Assert.Contains("name=\"Outs[0].Id\" type=\"text\" value=\"W01\"", page);
            Assert.Contains("Sift 50.000 kg  Paracetamol IP and 8.000 kg  Microcrystalline Cellulose PH101 through Vibro Sifter 30 inch", page);

            // Eqps[1] has no row on the page, so Form appends it as new equipment E02.
            string answer = await site.Post("Process/SaveNodeName", Form(page,
                ("title", "SIFTING 30"), ("Inps[0].QtBatch.Value", "51.000"), ("Params[0].Target", "40"),
                ("Eqps[1].Id", "E02"), ("Eqps[1].Name", "Magnet"), ("Eqps[1].EQNumber", "EQ-9"),
                ("Outs[0].Name", "Sifted Mix"), ("textBx1", "Sift <<I01>> and <<I02>> through <<E01>> and <<E02>>.")));
            Assert.Equal("\"Success\"", answer);
            var doc = Mfr(mfrNo);
            var process = Node(doc, "1.1.1");
            Assert.Equal("SIFTING 30", (string)process.Attribute("Name"));
            Assert.Equal("EQ-1001 EQ-9", string.Join(" ", process.Descendants("Equipment").Select(e => (string)e.Attribute("EQNumber"))));
            Assert.Equal("40", (string)process.Elements("Parameter").First().Attribute("Target"));
            // A new input quantity also updates that input's BOMItem StandardQuantity.
            Assert.Equal("51.000", (string)doc.Descendants("Input").First().Element("QtyBatch").Attribute("Value"));
            Assert.Equal("51.000", (string)doc.Descendants("BOMItem").First().Attribute("StandardQuantity"));
            Assert.Equal("Sifted Mix", (string)doc.Descendants("Output").First().Attribute("Name"));
            // The process text is stored with its reference brackets HTML-encoded.
            Assert.Contains("&lt;&lt;E02&gt;&gt;", (string)process.Element("ProcessDetails"));
            Assert.Equal("1,1", InputStages(doc, "1.1.1"));
        }

        [Fact]
        public async Task SaveNodeNameTakesEmptyProcessTextAndKeepsNoInvalidText()
        {
            var (site, mfrNo) = await Opened();
            string page = await site.Get("Process/GetProcess?ID=2.1.2&Name=LUBRICATION&nodeName=ManufacturingProcess&rootNodeName=x");
            // The page holds a blank input row with an empty Id; its index is found so that row
            // can be filled in as I06 Talc.
            string row = "Inps[" + Regex.Match(page, "name=\"Inps\\[(\\d+)\\]\\.Id\" type=\"text\" value=\"\"").Groups[1].Value + "].";
            Assert.Equal("\"Success\"", await site.Post("Process/SaveNodeName", Form(page, ("textBx1", ""), (row + "Id", "I06"), (row + "Name", "Talc"))));

            // Text with no valid reference tag is rejected with "Failure||Invalid Tag".
            Assert.Equal("\"Failure||Invalid Tag\"", await site.Post("Process/SaveNodeName", Form(page, ("textBx1", "Failure"))));
            // Saving operation 2 writes the editor's document, so the check below shows that the
            // rejected text was not kept in memory.
            await site.Post("Operation/SaveNodeName", ("PLM_STAGE_ID", "2"), ("title", "Operation"), ("Name", "DRYING"));
            Assert.NotEqual("Failure", (string)Node(Mfr(mfrNo), "2.1.2").Element("ProcessDetails"));
        }

        [Theory]
        [InlineData("I05", "Inputs", "Input")]
        [InlineData("W05", "Output", "Output")]
        [InlineData("P02", "Parameter", "Parameter")]
        [InlineData("E02", "Equipment", "Equipment")]
        public async Task DeleteOperationRemovesOneItemOfTheProcess(string id, string type, string element)
        {
            var (site, mfrNo) = await Opened();
            string page = await site.Get("Process/GetProcess?ID=2.1.2&Name=LUBRICATION&nodeName=ManufacturingProcess&rootNodeName=x");
            // A GET is answered NotFound and removes nothing; only a POST with the form's token
            // deletes.
            Assert.Equal(HttpStatusCode.NotFound, (await site.Http.GetAsync("Process/deleteOperation?nodeID=" + id + "&type=" + type)).StatusCode);
            Assert.Contains(Mfr(mfrNo).Descendants(element), e => (string)e.Attribute("Id") == id);
            var token = Form(page).Single(f => f.Item1 == "__RequestVerificationToken");
            // The answer echoes the type and id joined by "||", with a Value of SUCCESS.
            Assert.Equal("{\"Message\":\"" + type + "||" + id + "\",\"Value\":\"SUCCESS\"}", await site.Post("Process/deleteOperation", token, ("nodeID", id), ("type", type)));
            var doc = Mfr(mfrNo);
            // Inputs and outputs are checked across the whole document; parameters and equipment
            // are checked only within 2.1.2.
            XElement scope = element == "Input" || element == "Output" ? doc.Root : Node(doc, "2.1.2");
            Assert.DoesNotContain(scope.Descendants(element), e => (string)e.Attribute("Id") == id);
            // The type's 01 item is still there, so only the named item was removed.
            Assert.Contains(doc.Descendants(element), e => (string)e.Attribute("Id") == id.Substring(0, 2) + "1");
        }

        [Fact]
        public async Task ExtractFromGetShowsReferencesByName()
        {
            var (site, _) = await Opened();
            await site.Get("Process/GetProcess?ID=2.1.2&Name=LUBRICATION&nodeName=ManufacturingProcess&rootNodeName=x");
            // Inputs resolve to quantity, unit and name; equipment to its name; outputs to
            // quantity and name; parameters to "NAME : value".
            string text = JsonSerializer.Deserialize<string>(await site.Post("Process/ExtractFromGet", ("text", "Add <<I05>> via <<E02>> to <<W04>>: <<P01>>, <<P02>>")));
            Assert.Equal("Add 0.500 kg  Magnesium Stearate via Mechanical Sifter 60 mesh to 59.500 kg Dried Granules: BLENDING_TIME : 5 min, BLENDER_SPEED : 10 to 12 rpm", text);
        }

        [Theory]
        [InlineData("Equipment", "\"Number\": \"EQ-1001\"")]
        [InlineData("Input", "\"Name\": \"Paracetamol IP\"")]
        [InlineData("Output", "\"Name\": \"Magnesium Stearate\"")]
        [InlineData("Parameter", "{\"Name\":\"SIEVE_SIZE\"}")]
        public async Task CallAgileReadsTheLookupOfEachType(string type, string expected)
        {
            var (site, _) = await Opened();
            // Each type's lookup has its own shape; parameters are compact JSON with only a Name.
            Assert.Contains(expected, await site.Get("Process/callAgile?type=" + type));
        }

        [Fact]
        public async Task SearchMaxIdsAndUomLookups()
        {
            var (site, _) = await Opened();
            await site.Get("Process/GetProcess?ID=2.1.2&Name=LUBRICATION&nodeName=ManufacturingProcess&rootNodeName=x");
            // The search is case-insensitive: "stearate" finds "Magnesium Stearate".
            string found = await site.Get("Process/callAgileSearch?type=Input&searchParam=stearate");
            Assert.Equal("[{\"Number\":\"10000105\",\"Name\":\"Magnesium Stearate\",\"UOM\":\"kg\",\"Type\":\"Raw Material\",\"Qty\":\"\"}]", found);
            Assert.Equal("[]", await site.Get("Process/callAgileSearch?type=Output&searchParam=nothing"));
            // With 2.1.2 loaded, each answer is the id after the highest of its type, for example
            // I05 gives I06.
            Assert.Equal("\"I06\"", await site.Get("Process/getMAXIDs?type=Input"));
            Assert.Equal("\"W06\"", await site.Get("Process/getMAXIDs?type=Output"));
            Assert.Equal("\"E03\"", await site.Get("Process/getMAXIDs?type=Equipment"));
            Assert.Equal("\"P03\"", await site.Get("Process/getMAXIDs?type=Parameter"));
            string uom = await site.Get("Process/getUOMList");
            Assert.Contains("{ \"Name\": \"kg\" }", uom);
            // The unit list includes non-ASCII names such as °C.
            Assert.Contains("\u00b0C", uom);
        }

        [Fact]
        public async Task NodeOperationIndexShows()
        {
            var (site, _) = await Opened();
            // An MFR opened for editing reports view mode as False.
            Assert.Contains("<span id=\"viewMode\">False</span>", await site.Get("NodeOperation/Index"));
        }
    }
}
