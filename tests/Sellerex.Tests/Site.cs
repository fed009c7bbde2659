/*
 * Gives tests an HTTP client bound to the application's loopback URL, with its own cookie
 * container so calls on one instance share a session. It also offers helpers that locate the
 * repository's data folders and create per-test MFR folders. The assembly attribute makes xUnit
 * run tests one after another, since all of them share one application and one data folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sellerex.Tests
{
    // A browser's view of the running application (./start.sh): one session cookie, HTTP on loopback.
    public class Site
    {
        /// <summary>
        /// Uses the PORT environment variable, or 8080 when it is unset.
        /// </summary>
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        public static readonly string Root = FindRoot();
        public static string Data(string folder) => Path.Combine(Root, "data", folder) + "/";
        public static string TestData(string file) => Path.Combine(AppContext.BaseDirectory, "TestData", file);

        /// <summary>
        /// Each Site has its own cookie container, so two instances act as two separate sessions.
        /// </summary>
        public readonly HttpClient Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(Url) };

        /// <summary>
        /// GetStringAsync throws on a non-success status, so use it only where success is expected.
        /// </summary>
        public Task<string> Get(string path) => Http.GetStringAsync(path);

        public async Task<string> Post(string path, params (string, string)[] form)
        {
            var content = new FormUrlEncodedContent(Array.ConvertAll(form, f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)));
            var response = await Http.PostAsync(path, content);
            // Post returns the body whatever the status code.
            return await response.Content.ReadAsStringAsync();
        }

        // Writes <folder>/<MFR_NO>/ with the test's MFR.xml and details_info.json, and returns the MFR_NO.
        public static string NewMfrFolder(string folder = "mfr-edit", bool withDetails = true)
        {
            string mfrNo = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string dir = Data(folder) + mfrNo;
            Directory.CreateDirectory(dir);
            File.Copy(TestData("MFR.xml"), Path.Combine(dir, "MFR.xml"));
            // With withDetails false, the folder holds only MFR.xml.
            if (withDetails)
                File.Copy(TestData("details_info.json"), Path.Combine(dir, "details_info.json"));
            return mfrNo;
        }

        /// <summary>
        /// The MFR_NO is escaped into the query, the user is always "tester", and the flag defaults
        /// to EDIT.
        /// </summary>
        public Task<string> Open(string mfrNo, string flag = "EDIT") =>
            Get("Home/Index?MFR_NO=" + Uri.EscapeDataString(mfrNo) + "&UserName=tester&flag=" + flag);

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // The walk goes up from the test binaries. If it reaches the filesystem root without
            // finding start.sh, dir becomes null and the throw below fires.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "start.sh")))
                dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("start.sh not found above " + AppContext.BaseDirectory);
        }
    }
}
