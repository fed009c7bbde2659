/*
 * A single GET endpoint that passes Path and FileName from the query string to
 * PDFServiceLogic.PDFServiceIndex and returns its result as JSON.
 */
using Sellerex.BusinessLogic;
using System;
using System.Web;
using System.Web.Mvc;
using Sellerex.DataLayer;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class PDFServiceController : Controller
    {
        public JsonResult Index(string Path, string FileName)
        {
            PDFServiceLogic obj = new PDFServiceLogic();
            return Json(obj.PDFServiceIndex(Path, FileName), JsonRequestBehavior.AllowGet);
        }
    }
}
