/*
 * Drives BizTalkService/Index through the running site and parses each JSON answer. Each test
 * prepares a folder under the biztalk data folder, sends its name as Path, and checks the answer's
 * Status and either the acknowledged values or the refusal message. The success cases also look in
 * the logs folder for a log file whose name starts with the folder name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Sellerex.Tests
{
    // BizTalkService/Index maps <BizTalkFolder>/<Path>/MFR.xml and sends it to the BizTalk service (the stand-in in stubs/).
    public class BizTalkTests
    {
        /// <summary>
        /// Escapes the path for the query string; the answer must be JSON, or Parse throws before
        /// any assertion runs.
        /// </summary>
        private static async Task<JsonElement> Send(string path) =>
            JsonDocument.Parse(await new Site().Get("BizTalkService/Index?Path=" + Uri.EscapeDataString(path))).RootElement;

        [Fact]
        public async Task SendsTheMfrAndAnswersTheServicesAcknowledgement()
        {
            // B plus ten hex digits from a new GUID keeps each run's folder apart, and the log
            // search below relies on that folder name as its file prefix.
            string folder = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Site.Data("biztalk") + folder);
            File.Copy(Site.TestData("MFR.xml"), Site.Data("biztalk") + folder + "/MFR.xml");
            var mfr = XDocument.Load(Site.TestData("MFR.xml")).Root;

            var ack = await Send(folder);

            Assert.Equal("Success", ack.GetProperty("Status").GetString());
            Assert.Equal((string)mfr.Attribute("MFRName"), ack.GetProperty("MFRName").GetString());
            // The acknowledgement echoes the Version that was sent, so this holds only if
            // parentheses are dropped before sending: a Version of (2) must come back as 2.
            Assert.Equal(((string)mfr.Attribute("Version")).Replace("(", "").Replace(")", ""), ack.GetProperty("Version").GetString());
            // The acknowledgement counts BOMItem elements under BOM in the sent record, so every
            // BOMItem in the file, at any depth, must arrive there.
            Assert.Equal(mfr.Descendants("BOMItem").Count(), ack.GetProperty("BOMItems").GetInt32());
            // A log named <folder>_<anything>_Log.txt must record the MFR name after "MFR NAME :".
            Assert.Contains(Directory.GetFiles(Site.Data("logs"), folder + "_*_Log.txt"), log => File.ReadAllText(log).Contains("MFR NAME :" + (string)mfr.Attribute("MFRName")));
        }

        [Fact]
        public async Task AFourCharacterPlantCodeIsSentAsItIs()
        {
            string folder = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Site.Data("biztalk") + folder);
            // Cutting the plant text down to its code 1010 checks that a plant value already four
            // characters long is logged unchanged as Value:1010.
            File.WriteAllText(Site.Data("biztalk") + folder + "/MFR.xml", File.ReadAllText(Site.TestData("MFR.xml")).Replace("1010 - Sample Pharma Plant, Unit I", "1010"));

            Assert.Equal("Success", (await Send(folder)).GetProperty("Status").GetString());
            Assert.Contains(Directory.GetFiles(Site.Data("logs"), folder + "_*_Log.txt"), log => File.ReadAllText(log).Contains("-----Value:1010"));
        }

        [Fact]
        public async Task AMissingLogsFolderDoesNotStopTheSend()
        {
            string folder = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Site.Data("biztalk") + folder);
            File.Copy(Site.TestData("MFR.xml"), Site.Data("biztalk") + folder + "/MFR.xml");
            // The logs folder is moved aside rather than deleted and moved back in finally, so
            // other tests that search it still find it even when the assertion fails.
            string logs = Site.Data("logs").TrimEnd('/'), away = logs + "-" + folder;
            Directory.Move(logs, away);
            try
            {
                Assert.Equal("Success", (await Send(folder)).GetProperty("Status").GetString());
            }
            finally
            {
                Directory.Move(away, logs);
            }
        }

        [Fact]
        public async Task APathThatIsNoFolderNameIsRefused()
        {
            // ".." is not a single folder name, so the answer must be the Invalid path failure.
            var answer = await Send("..");
            Assert.Equal("Failure", answer.GetProperty("Status").GetString());
            Assert.Equal("Invalid path", answer.GetProperty("Message").GetString());
        }

        [Fact]
        public async Task AFolderWithoutMfrXmlFails()
        {
            string folder = "B" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Directory.CreateDirectory(Site.Data("biztalk") + folder);
            // An empty folder has no MFR.xml, so the answer is a failure whose message names that
            // file.
            var answer = await Send(folder);
            Assert.Equal("Failure", answer.GetProperty("Status").GetString());
            Assert.Contains("MFR.xml", answer.GetProperty("Message").GetString());
        }
    }
}
