/*
 * Serves, deletes and uploads PDF files for a product record. getPDF splits a "||"-delimited
 * request string into a folder, a root path and a base file name. It then reads that folder's
 * details_info.json and returns either the draft or the final PDF. DeleteFile and SavePDF use
 * shared state: static Data fields and the signed-in user held in the session.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using System.IO;
using Sellerex.Models;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Sellerex.DataLayer
{
    public class PDFViewerLayer
    {

        public static FileContentResult getPDF(string FolderName)
        {
            // The parts are [folder, root, file], so "A||B||C" gives root "B", file "C" and folder
            // "A"; empty segments are dropped first, and fewer than three parts throws
            // IndexOutOfRangeException.
            string rootFolder = FolderName.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[1];
            string fileName = FolderName.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[2];
            FolderName = FolderName.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0];
            PDFViewer pdfViewer = new PDFViewer();
            AgileProductInfo productObj = null;
            // Paths are joined with no separator between root and folder, so the root must end
            // with one.
            productObj = JsonConvert.DeserializeObject<AgileProductInfo>(File.ReadAllText(rootFolder + FolderName + "/details_info.json"));
            Byte[] bytes = null;
            // The status comparison is exact and case-sensitive, so any status other than
            // "Complete", including null, selects the _Draft file.
            if (productObj.Status != "Complete")
            {
                pdfViewer.fileName = string.Format("data:application/pdf;base64,{0}", Convert.ToBase64String(System.IO.File.ReadAllBytes(rootFolder + FolderName + "/" + fileName + "_Draft.pdf")));
                bytes = System.IO.File.ReadAllBytes(rootFolder + FolderName + "/" + fileName + "_Draft.pdf");
            }
            else
            {
                pdfViewer.fileName = string.Format("data:application/pdf;base64,{0}", Convert.ToBase64String(System.IO.File.ReadAllBytes(rootFolder + FolderName + "/" + fileName + "_Final.pdf")));
                bytes = System.IO.File.ReadAllBytes(rootFolder + FolderName + "/" + fileName + "_Final.pdf");
            }
            return new FileContentResult(bytes, "application/pdf");
        }
        public static string DeleteFile()
        {
            string Flag = "Success";
            try
            {
                // File.Delete raises no error when the file is absent, so "Failure" comes only
                // from errors such as a bad path or denied access.
                System.IO.File.Delete(Data.folderPath + Data.MFR_NO + "/MFR.pdf");

            }
            catch (Exception)
            {
                Flag = "Failure";
            }
            return Flag;
        }
        public static string getPDFView()
        {
            return "getPDFView";
        }
        public static string SavePDF()
        {
            string Flag = "Failure";
            try
            {
                // With no "UserDetails" entry in the session, no upload is made and "Failure" is
                // returned.
                var AUTH = (UserDetails)HttpContext.Current.Session["UserDetails"];
                if (AUTH != null)
                {
                    string Param = "MFR_NO=" + AUTH.MFR_NO + "&UserName=" + AUTH.UserName;
                    // .Result blocks until the Agile call finishes; its errors arrive wrapped in
                    // an AggregateException, and the catch below records their stack trace in the
                    // session.
                    var result = Task.Run<string>(async () =>
                    {
                        return await Agile.callAgile(Param, "UploadPDF");
                    }).Result;
                    return result;
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Session["SystemException"] = e.StackTrace;
                Flag = "Failure";
            }

            return Flag;
        }
    }
}
