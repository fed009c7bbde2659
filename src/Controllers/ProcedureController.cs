/*
 * Handles procedures the same way: Index calls ProcedureIndex before rendering,
 * GetProcedureDetails returns a partial view from four query values, and SaveNodeName binds a
 * posted Procedure model and returns the result as JSON.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Sellerex.Models;
using Sellerex.BusinessLogic;
using Sellerex.DataLayer;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class ProcedureController : Controller
    {
        // GET: /Procedure/

        public ActionResult Index()
        {
            ProcedureLogic obj = new ProcedureLogic();
            obj.ProcedureIndex();
            return View();
        }

        [HttpGet]
        public ActionResult GetProcedureDetails(string ID, string Name, string nodeName, string rootNodeName)
        {
            ProcedureLogic obj = new ProcedureLogic();
            return PartialView(obj.GetProcedureDetails(ID, Name, nodeName, rootNodeName));
        }

        [HttpPost]
        public JsonResult SaveNodeName(Procedure obj)
        {
            ProcedureLogic _obj = new ProcedureLogic();
            // Without JsonRequestBehavior this result refuses GET, which matches the HttpPost
            // attribute.
            return Json(_obj.SaveNodeName(obj), "application/json; charset=utf-8");
        }
    }
}
