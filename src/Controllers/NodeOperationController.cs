/*
 * Exposes node delete, move and paste as GET endpoints that return JSON, each built on a new
 * NodeOperationLogic. Index runs NodeOperationIndex before rendering its view, and these actions
 * keep no state of their own between requests.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Sellerex.BusinessLogic;
using Sellerex.DataLayer;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class NodeOperationController : Controller
    {
        // GET: /NodeOperation/

        public ActionResult Index()
        {
            NodeOperationLogic obj = new NodeOperationLogic();
            obj.NodeOperationIndex();
            return View();
        }

        [HttpGet]
        public JsonResult DeleteNode(string PLM_STAGE_ID)
        {
            NodeOperationLogic obj = new NodeOperationLogic();
            return Json(obj.DeleteNode(PLM_STAGE_ID), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult Move(string PLM_STAGE_ID, string Direction, string type)
        {
            NodeOperationLogic obj = new NodeOperationLogic();
            // Direction and type pass through unchecked, so NodeOperationLogic.Move alone decides
            // which values it accepts.
            return Json(obj.Move(PLM_STAGE_ID, Direction, type), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult PasteNode(string CopyArray)
        {
            NodeOperationLogic obj = new NodeOperationLogic();
            // CopyArray arrives as one query-string value and is handed over unchanged.
            return Json(obj.PasteNode(CopyArray), JsonRequestBehavior.AllowGet);
        }
    }
}
