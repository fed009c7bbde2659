/*
 * Drives the process editor. GetProcess fills ViewBag with dropdown lists before rendering the
 * partial view built by ProcessLogic. The other actions pass request values to a new ProcessLogic
 * and return either JSON or a raw string. callAgile and callAgileSearch share
 * ProcessLogic.callAgile, the second using the overload that also takes a search parameter.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Sellerex.Models;
using Sellerex.BusinessLogic;
using Sellerex.DataLayer;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class ProcessController : Controller
    {
        // GET: /Process/

        public ActionResult Index()
        {
            ProcessLogic obj = new ProcessLogic();
            obj.ProcessIndex();
            return View();
        }

        [HttpGet]
        public ActionResult GetProcess(string ID, string Name, string nodeName, string rootNodeName)
        {
            ProcessLogic obj = new ProcessLogic();
            // The value-type dropdown offers exactly two choices, VALUE and RANGE, and each one's
            // display text equals its value.
            List<SelectListItem> lstValueTypes = new List<SelectListItem>
            {
                new SelectListItem { Text = "VALUE", Value = "VALUE" },
                new SelectListItem { Text = "RANGE", Value = "RANGE" }
            };
            ViewBag.valueTypes = lstValueTypes;

            FuncCategory listitem = new FuncCategory();
            List<SelectListItem> lstFuncCat = new List<SelectListItem>();
            // Both arguments go by ref, so Data.getFunctionCat fills lstFuncCat and may replace
            // listitem. Only the list reaches the view.
            Data.getFunctionCat(ref listitem, ref lstFuncCat);
            ViewBag.FuncCat = lstFuncCat;

            return PartialView(obj.GetProcess(ID, Name, nodeName, rootNodeName));
        }

        [HttpPost]
        public ActionResult xProcess(xProcess xProc)
        {
            return null;
        }

        /// <summary>
        /// A request without a valid anti-forgery token is rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult deleteOperation(string nodeID, string type)
        {
            ProcessLogic _obj = new ProcessLogic();
            return Json(_obj.deleteOperation(nodeID, type), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// ValidateInput(false) lets text carry markup that request validation would otherwise
        /// reject.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult ExtractFromGet(string text)
        {
            ProcessLogic _obj = new ProcessLogic();
            return Json(_obj.ExtractFromGet(text), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// MFR_NO comes from the posted request alongside the bound model, not from session, and
        /// fields may contain markup because validation is off.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult SaveNodeName(xProcess xprocInfo, string MFR_NO)
        {
            ProcessLogic _obj = new ProcessLogic();
            return Json(_obj.SaveNodeName(xprocInfo, MFR_NO), "application/json; charset=utf-8");
        }

        /// <summary>
        /// Returning String makes MVC write the text straight into the response body without JSON
        /// encoding. The same applies to callAgileSearch and getUOMList.
        /// </summary>
        [HttpGet]
        public String callAgile(string type)
        {
            ProcessLogic _obj = new ProcessLogic();
            return _obj.callAgile(type);
        }

        [HttpGet]
        public String callAgileSearch(string type, string searchParam)
        {
            ProcessLogic _obj = new ProcessLogic();
            return _obj.callAgile(type, searchParam);
        }

        [HttpGet]
        public JsonResult getMAXIDs(string type)
        {
            ProcessLogic _obj = new ProcessLogic();
            return Json(_obj.getMAXIDs(type), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public String getUOMList()
        {
            ProcessLogic _obj = new ProcessLogic();
            // The string from getUOMListData reaches the client unchanged.
            return _obj.getUOMListData();
        }
    }
}
