/*
 * Fronts PDFViewerLogic for showing, saving and deleting a PDF. Each action builds a new logic
 * object and keeps nothing between requests.
 */
using Sellerex.BusinessLogic;
using System.Web;
using System.Web.Mvc;
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class PDFViewerController : Controller
    {
        [HttpGet]
        public ActionResult getPDF(string FolderName)
        {
            PDFViewerLogic obj = new PDFViewerLogic();
            // The logic object builds the ActionResult itself, so the response type for a folder
            // is decided there.
            return obj.getPDF(FolderName);
        }

        [HttpGet]
        public JsonResult DeleteFile()
        {
            PDFViewerLogic obj = new PDFViewerLogic();
            // DeleteFile and SavePDF take no arguments, so which file they act on is determined
            // outside this request's parameters.
            return Json(obj.DeleteFile(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult getPDFView()
        {
            PDFViewerLogic obj = new PDFViewerLogic();
            return PartialView(obj.getPDFView());
        }

        [HttpGet]
        public JsonResult SavePDF()
        {
            PDFViewerLogic obj = new PDFViewerLogic();
            return Json(obj.SavePDF(), JsonRequestBehavior.AllowGet);
        }
    }
}
