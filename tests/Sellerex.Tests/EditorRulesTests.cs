/*
 * Each test opens a fresh MFR with the shared helpers imported from EditorTests, calls one editor
 * job over HTTP and then reloads MFR.xml from disk. It checks the stage ids, the output-to-stage
 * map, the input stage lists and the tree that result. Because Mfr reads the file, each assertion
 * holds only if the job has already written its change to disk. The comment above each test
 * describes the starting MFR that its expected numbers are traced from.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using static Sellerex.Tests.EditorTests;

namespace Sellerex.Tests
{
    // The rules the editor's jobs rest on: stage ids kept in step, what an open leaves behind, references in process text.
    public class EditorRulesTests
    {
        // Test MFR: processes 1.1.1..2.1.2 have STAGE_ID 1..5 and make W01..W05; 1.2.1 uses W01,W02; 2.1.1 uses W03; 2.1.2 uses I05,W04.
        [Fact]
        public async Task ANewProcessMovesOnlyTheOutputsAfterIt()
        {
            // The new process lands after 1.2.1 as 1.2.2 and takes STAGE_ID 4, so the process that
            // held 4 moves to 5 and the one that held 5 moves to 6. W04 and W05 follow them, while
            // W01..W03 keep their stages. 2.1.2's list reads "6,5": its own input I05 now sits at
            // stage 6 and W04 at stage 5.
            var (site, mfrNo) = await Opened();
            await site.Post("Home/CreateJSNode", ("id", "1.2"), ("node_name", "ManufacturingProcedure"));
            var doc = Mfr(mfrNo);
            Assert.Equal("4", (string)Node(doc, "1.2.2").Attribute("STAGE_ID"));
            Assert.Equal("W01=1 W02=2 W03=3 W04=5 W05=6", Outputs(doc));
            Assert.Equal("6,5", InputStages(doc, "2.1.2"));

            // Adding to operation 2 creates procedure 2.2, and then process 2.2.1 under it. That
            // process comes after every existing one, so it takes STAGE_ID 7 and no output moves.
            await site.Post("Home/CreateJSNode", ("id", "2"), ("node_name", "ManufacturingOperation"));
            await site.Post("Home/CreateJSNode", ("id", "2.2"), ("node_name", "ManufacturingProcedure"));
            doc = Mfr(mfrNo);
            Assert.Equal("7", (string)Node(doc, "2.2.1").Attribute("STAGE_ID"));
            Assert.Equal("W01=1 W02=2 W03=3 W04=5 W05=6", Outputs(doc));
        }

        /// <summary>
        /// tree is the id list left after the delete, and lubricationStages is the stage list of
        /// the last process in the document.
        /// </summary>
        [Theory]
        [InlineData("1.1.1", "0 1 1.1 1.1.1 1.2 1.2.1 2 2.1 2.1.1 2.1.2", "W02=1 W03=2 W04=3 W05=4", "4,3")]
        [InlineData("1.1", "0 1 1.1 1.1.1 2 2.1 2.1.1 2.1.2", "W03=1 W04=2 W05=3", "3,2")]
        [InlineData("1", "0 1 1.1 1.1.1 1.1.2", "W04=1 W05=2", "2,1")]
        public async Task DeleteNodeRenumbersWhatFollows(string id, string tree, string outputs, string lubricationStages)
        {
            var (site, mfrNo) = await Opened();
            // Json wraps the id in URL-encoded quotes, and the answer is itself a JSON string,
            // hence the escaped quotes around Success.
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/DeleteNode?PLM_STAGE_ID=" + Json(id)));
            Assert.Equal(tree, Tree(await site.Get("Home/GetJSON")));
            var doc = Mfr(mfrNo);
            Assert.Equal(outputs, Outputs(doc));
            // The lubrication process is found as the last process rather than by id, because
            // deleting operation 1 changes its id from 2.1.2 to 1.1.2.
            string lubrication = doc.Descendants("ManufacturingProcess").Last().Attribute("PLM_STAGE_ID").Value;
            Assert.Equal(lubricationStages, InputStages(doc, lubrication));
        }

        /// <summary>
        /// newId is where the moved node ends up and name is the node expected there. In the first
        /// row, 1.1.2 moves up and becomes 1.1.1 BINDER_PREPARATION; its output W02 now has stage 1
        /// and W01 has stage 2, so 1.2.1, which uses W01,W02, reads "2,1".
        /// </summary>
        [Theory]
        [InlineData("1.1.2", "UP", "ManufacturingProcess", "1.1.1", "BINDER_PREPARATION", "W01=2 W02=1 W03=3 W04=4 W05=5", "1.2.1", "2,1")]
        [InlineData("2.1.1", "DOWN", "ManufacturingProcess", "2.1.1", "LUBRICATION", "W01=1 W02=2 W03=3 W04=5 W05=4", "2.1.1", "4,5")]
        [InlineData("1.2", "UP", "ManufacturingProcedure", "1.1", "Wet Granulation", "W01=2 W02=3 W03=1 W04=4 W05=5", "1.1.1", "2,3")]
        [InlineData("1", "DOWN", "ManufacturingOperation", "1", "DRYING AND LUBRICATION", "W01=3 W02=4 W03=5 W04=1 W05=2", "1.1.2", "2,1")]
        public async Task MoveSwapsWithTheNeighbourAndKeepsStageIds(string id, string direction, string type, string newId, string name, string outputs, string user, string userStages)
        {
            var (site, mfrNo) = await Opened();
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/Move?PLM_STAGE_ID=" + Json(id) + "&Direction=" + Json(direction) + "&type=" + Json(type)));
            var doc = Mfr(mfrNo);
            // Process names are stored with an OP_ prefix, and it is stripped so one expected name
            // fits every node type.
            Assert.Equal(name, Node(doc, newId).Attribute("Name").Value.Replace("OP_", ""));
            Assert.Equal(outputs, Outputs(doc));
            Assert.Equal(userStages, InputStages(doc, user));
            // Every BOMItem's StageID must equal the IN_STAGE_ID of the one Input whose Id matches
            // its INPUT_ID. Single also fails the test if no Input matches, or if more than one
            // does.
            Assert.All(doc.Descendants("BOMItem"), b => Assert.Equal((string)doc.Descendants("Input").Single(i => (string)i.Attribute("Id") == (string)b.Attribute("INPUT_ID")).Attribute("IN_STAGE_ID"), (string)b.Attribute("StageID")));
        }

        [Fact]
        public async Task AProcessWithoutANeighbourIsNotMovedAndTheMoveFails()
        {
            // 2.1.2 is the last process in its procedure, so a move down has no neighbour to swap
            // with. The answer is Failure and every output keeps its stage.
            var (site, mfrNo) = await Opened();
            Assert.Equal("\"Failure\"", await site.Get("NodeOperation/Move?PLM_STAGE_ID=" + Json("2.1.2") + "&Direction=" + Json("DOWN") + "&type=" + Json("ManufacturingProcess")));
            Assert.Equal("W01=1 W02=2 W03=3 W04=4 W05=5", Outputs(Mfr(mfrNo)));
        }

        [Fact]
        public async Task StageIdsStayInStepWhenAMaterialListHasNoRefs()
        {
            // With the empty InputRefs and OutputRefs attributes removed, the same move up of
            // 1.1.2 must still leave 1.2.1's list at "2,1".
            var (site, mfrNo) = await Opened(xml => xml.Replace(" InputRefs=\"\"", "").Replace(" OutputRefs=\"\"", ""));
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/Move?PLM_STAGE_ID=" + Json("1.1.2") + "&Direction=" + Json("UP") + "&type=" + Json("ManufacturingProcess")));
            Assert.Equal("2,1", InputStages(Mfr(mfrNo), "1.2.1"));
        }

        [Fact]
        public async Task PasteNodeCopiesAProcessIntoAnEmptyFirstProcedure()
        {
            // An empty Dispensing procedure is inserted before Sifting, so Dispensing becomes 1.1
            // and the sifting process becomes 1.2.1.
            var (site, mfrNo) = await Opened(xml => xml.Replace("<ManufacturingProcedure Name=\"Sifting", "<ManufacturingProcedure Name=\"Dispensing\" Flag_For_SAP=\"True\" />\n<ManufacturingProcedure Name=\"Sifting"));
            // CopyArray names the node to copy and the node to paste under, each with its id, its
            // node type in Name, and its parent.
            string copy = "{\"Copy\":{\"ID\":\"1.2.1\",\"Name\":\"ManufacturingProcess\",\"Parent\":\"1.2\"},\"Paste\":{\"ID\":\"1.1\",\"Name\":\"ManufacturingProcedure\",\"Parent\":\"1\"}}";
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/PasteNode?CopyArray=" + Uri.EscapeDataString(copy)));
            // Pasted into the first procedure, the copy becomes 1.1.1 and, as the first process,
            // takes STAGE_ID 1.
            var pasted = Node(Mfr(mfrNo), "1.1.1");
            Assert.Equal("OP_SIFTING", (string)pasted.Attribute("Name"));
            Assert.Equal("1", (string)pasted.Attribute("STAGE_ID"));
        }

        [Theory]
        [InlineData("ManufacturingProcedure", "1.1", "ManufacturingOperation", "2")]
        [InlineData("ManufacturingOperation", "1", "MasterRecipe", "0")]
        public async Task AFailedCopyFailsThePasteAndChangesNothing(string type, string id, string targetType, string target)
        {
            // PriorityText is removed from every BOMItem; with it gone, copying a procedure or an
            // operation is expected to fail.
            var (site, mfrNo) = await Opened(xml => Regex.Replace(xml, "(<BOMItem [^>]*) PriorityText=\"[^\"]*\"", "$1"));
            string copy = "{\"Copy\":{\"ID\":\"" + id + "\",\"Name\":\"" + type + "\",\"Parent\":\"\"},\"Paste\":{\"ID\":\"" + target + "\",\"Name\":\"" + targetType + "\",\"Parent\":\"\"}}";
            Assert.Equal("\"Failure\"", await site.Get("NodeOperation/PasteNode?CopyArray=" + Uri.EscapeDataString(copy)));
            // The tree matches the unedited MFR, so the failed paste left no node behind.
            Assert.Equal("0 1 1.1 1.1.1 1.1.2 1.2 1.2.1 2 2.1 2.1.1 2.1.2", Tree(await site.Get("Home/GetJSON")));
            // DeleteSI writes the document the editor holds, so the count read afterwards also
            // shows that no BOMItem from the failed copy stayed in memory.
            await site.Get("Home/DeleteSI?Id=sIPoint_3");
            Assert.Equal(5, Mfr(mfrNo).Descendants("BOMItem").Count());
        }

        [Fact]
        public async Task PasteNodeCopiesAProcessWithNewInputsAndMovesLaterOutputs()
        {
            var (site, mfrNo) = await Opened();
            // Copying SIFTING into procedure 1.2 appends it after 1.2.1 as 1.2.2 with STAGE_ID 4.
            // The later outputs W04 and W05 shift up by one, and the copy's inputs get the next
            // free ids, I06 and I07.
            string copy = "{\"Copy\":{\"ID\":\"1.1.1\",\"Name\":\"ManufacturingProcess\",\"Parent\":\"1.1\"},\"Paste\":{\"ID\":\"1.2\",\"Name\":\"ManufacturingProcedure\",\"Parent\":\"1\"}}";
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/PasteNode?CopyArray=" + Uri.EscapeDataString(copy)));
            var doc = Mfr(mfrNo);
            var pasted = Node(doc, "1.2.2");
            Assert.Equal("OP_SIFTING", (string)pasted.Attribute("Name"));
            Assert.Equal("4", (string)pasted.Attribute("STAGE_ID"));
            // The process's last Parameter holds its input references, and the process text is
            // rewritten to match them.
            Assert.Equal("I06,I07", (string)pasted.Elements("Parameter").Last().Attribute("InputRefs"));
            // ProcessDetails is stored HTML-encoded, so it is decoded before the check.
            Assert.Contains("<<I06>> and <<I07>>", System.Net.WebUtility.HtmlDecode((string)pasted.Element("ProcessDetails")));
            // Both new inputs belong to the pasted process, so both carry its stage, 4, and they
            // add two BOMItems at that stage.
            Assert.Equal("4,4", InputStages(doc, "1.2.2"));
            Assert.Equal("W01=1 W02=2 W03=3 W04=5 W05=6", Outputs(doc));
            Assert.Equal(2, doc.Descendants("BOMItem").Count(b => (string)b.Attribute("StageID") == "4"));
        }

        /// <summary>
        /// Procedure 2.1 pasted under operation 1 becomes 1.3 with its two processes; operation 1
        /// pasted under the root becomes operation 3.
        /// </summary>
        [Theory]
        [InlineData("ManufacturingProcedure", "2.1", "ManufacturingOperation", "1", "0 1 1.1 1.1.1 1.1.2 1.2 1.2.1 1.3 1.3.1 1.3.2 2 2.1 2.1.1 2.1.2")]
        [InlineData("ManufacturingOperation", "1", "MasterRecipe", "0", "0 1 1.1 1.1.1 1.1.2 1.2 1.2.1 2 2.1 2.1.1 2.1.2 3 3.1 3.1.1 3.1.2 3.2 3.2.1")]
        public async Task PasteNodeCopiesAProcedureOrAnOperationUnderTheTarget(string type, string id, string targetType, string target, string tree)
        {
            var (site, mfrNo) = await Opened();
            string copy = "{\"Copy\":{\"ID\":\"" + id + "\",\"Name\":\"" + type + "\",\"Parent\":\"\"},\"Paste\":{\"ID\":\"" + target + "\",\"Name\":\"" + targetType + "\",\"Parent\":\"\"}}";
            Assert.Equal("\"Success\"", await site.Get("NodeOperation/PasteNode?CopyArray=" + Uri.EscapeDataString(copy)));
            Assert.Equal(tree, Tree(await site.Get("Home/GetJSON")));
            var stages = Mfr(mfrNo).Descendants("ManufacturingProcess").Select(p => (string)p.Attribute("STAGE_ID"));
            // Read in document order, the STAGE_IDs must run 1..n with no gap or repeat, so the
            // paste renumbers every process after it.
            Assert.Equal(Enumerable.Range(1, stages.Count()).Select(i => i.ToString()), stages);
        }

        [Fact]
        public async Task ViewModeAndAnExceptionFlagAreKeptForThePages()
        {
            // The VIEW flag opens the MFR read-only; the node page reports view mode while the
            // tree is still served.
            var view = new Site();
            string mfrNo = Site.NewMfrFolder("mfr-view");
            Assert.Contains(mfrNo + " : Paracetamol Tablets IP 500 mg", await view.Open(mfrNo, "VIEW"));
            Assert.Contains("<span id=\"viewMode\">True</span>", await view.Get("NodeOperation/Index"));
            Assert.Equal("0 1 1.1 1.1.1 1.1.2 1.2 1.2.1 2 2.1 2.1.1 2.1.2", Tree(await view.Get("Home/GetJSON")));

            var failed = new Site();
            // When the flag is an exception name, the page shows it, view mode stays off and the
            // tree is left empty.
            Assert.Contains("<p id=\"exception\">SessionTimeoutException() </p>", await failed.Open(mfrNo, "SessionTimeoutException"));
            Assert.Contains("<span id=\"viewMode\">False</span>", await failed.Get("NodeOperation/Index"));
            Assert.Equal("", Tree(await failed.Get("Home/GetJSON")));
        }

        [Fact]
        public async Task AMissingDetailsInfoLeavesTheMfrUnopened()
        {
            var site = new Site();
            // The folder lacks details_info.json, so the open fails: the page names the missing
            // path and shows no title, and no tree is loaded.
            string mfrNo = Site.NewMfrFolder(withDetails: false);
            string page = await site.Open(mfrNo);
            Assert.Contains("AuthFailed() data/mfr-edit/" + mfrNo + "/details_info.json", page);
            Assert.DoesNotContain("id=\"title\"", page);
            Assert.Equal("", Tree(await site.Get("Home/GetJSON")));
        }

        [Theory]
        [InlineData("I99")]
        [InlineData("W99")]
        [InlineData("E09")]
        [InlineData("P09")]
        public async Task AnUnknownIdStaysAsWritten(string id)
        {
            var (site, _) = await Opened();
            // GetProcess loads 2.1.2, whose inputs, equipment and parameters ExtractFromGet
            // resolves tokens against.
            await site.Get("Process/GetProcess?ID=2.1.2&Name=LUBRICATION&nodeName=ManufacturingProcess&rootNodeName=x");
            string text = JsonSerializer.Deserialize<string>(await site.Post("Process/ExtractFromGet", ("text", "Add <<I05>> and <<" + id + ">>.")));
            // I05 resolves to its quantity, unit and name, with two spaces before the name. Any id
            // the process does not have is left as written, brackets included.
            Assert.Equal("Add 0.500 kg  Magnesium Stearate and <<" + id + ">>.", text);
        }
    }
}
