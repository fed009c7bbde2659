/*
 * Builds the PDF creator page from the model PDFCreatorLogic returns, accepts posted HTML for
 * saving, and forwards PDF requests to PDFViewerController.
 */
using Sellerex.BusinessLogic;
using System;
using System.Web;
using System.Web.Mvc;
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class PDFCreatorController : Controller
    {
        public ActionResult Index()
        {
            PDFCreatorLogic obj = new PDFCreatorLogic();
            PDFCreator _obj = obj.PDFCreatorIndex();
            return View(_obj);
        }

        /// <summary>
        /// ValidateInput(false) lets htmlContent contain markup that request validation would
        /// reject. The action sends no body back.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public void SaveHTML(string htmlContent)
        {
             PDFCreatorLogic obj = new PDFCreatorLogic();
             obj.SaveHTML(htmlContent);
        }

        [HttpGet]
        public ActionResult getPDF(string Folder)
        {
            // Folder is passed on as FolderName so it binds to the parameter of
            // PDFViewerController.getPDF.
            return RedirectToAction("getPDF", "PDFViewer", new { FolderName = Folder });
        }
    }
}
