/*
 * Serves the operation editor. GetOperationDetails returns a partial view built by OperationLogic
 * from four query values. SaveNodeName binds a posted Operation model and returns the logic's
 * result as JSON.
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
    public class OperationController : Controller
    {
        // GET: /Operation/

        public ActionResult Index()
        {
            OperationLogic obj = new OperationLogic();
            return View();
        }

        [HttpGet]
        public ActionResult GetOperationDetails(string ID, string Name, string nodeName, string rootNodeName)
        {
            OperationLogic obj = new OperationLogic();
            return PartialView(obj.GetOperationDetails(ID, Name, nodeName, rootNodeName));
        }

        [HttpPost]
        public JsonResult SaveNodeName(Operation obj)
        {
            OperationLogic _obj = new OperationLogic();
            // With a content type and no JsonRequestBehavior, GET stays refused, which fits this
            // POST action.
            return Json(_obj.SaveNodeName(obj), "application/json; charset=utf-8");
        }
    }
}
