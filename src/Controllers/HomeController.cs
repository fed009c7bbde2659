/*
 * Serves the main editing page and the AJAX endpoints behind it. Each action creates a new
 * HomeLogic and returns its result as a view, a partial view or JSON. Index is the entry point:
 * when all three query values arrive, it runs InitializeXML and stores the values in session.
 * GetJSON and GetRoot return real data only after those session keys exist, while the other
 * actions call HomeLogic without checking session. CreateJSNode ends by calling GetJSON, so a
 * client gets the updated JSON in the same round trip.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Sellerex.Models;
using Sellerex.BusinessLogic;
using Sellerex.DataLayer;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Sellerex.Controllers
{
    /// <summary>
    /// Duration 0 with NoStore keeps responses out of output caches, so every AJAX call reaches the
    /// action instead of getting a stored copy.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class HomeController : Controller
    {
        // GET: /Home/

        public ActionResult Index(string MFR_NO, string UserName, string flag)
        {
            // All three values must be present. If any is missing, the view renders without
            // initialization, and session keeps whatever an earlier call stored.
            if (MFR_NO != null && UserName != null && flag != null)
            {
                HomeLogic obj = new HomeLogic();
                // Whatever InitializeXML returns becomes ViewBag.UserName for the view, rather
                // than the raw UserName argument.
                ViewBag.UserName = obj.InitializeXML(MFR_NO, UserName, flag);
                Session["MFR_NO"] = MFR_NO;
                Session["UserName"] = UserName;
                Session["flag"] = flag;
            }

            return View();
        }

        [HttpGet]
        public JsonResult GetJSON()
        {
            // If the session was never primed by Index or has expired, the client receives a JSON
            // null instead of an error.
            if (null != Session["MFR_NO"] && null != Session["UserName"] && null != Session["flag"])
            {
                HomeLogic obj = new HomeLogic();
                return Json(obj.GetJson(), JsonRequestBehavior.AllowGet);
            }
            else
                return Json(null, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult SaveFile()
        {
            HomeLogic obj = new HomeLogic();
            return Json(obj.SaveFile(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult GetRoot()
        {
            if (null != Session["MFR_NO"] && null != Session["UserName"] && null != Session["flag"])
            {
                HomeLogic obj = new HomeLogic();
                return PartialView(obj.GetRoot());
            }
            else
            {
                // Without session data, the partial view is rendered with no model.
                return PartialView();
            }
        }

        [HttpPost]
        public JsonResult SaveNodeName(ProductInfo obj)
        {
            // Preset so that an exception in SaveNodeName still sends "Failure" to the client once
            // it has been logged.
            string _result = "Failure";
            try
            {
                HomeLogic _obj = new HomeLogic();
                _result = _obj.SaveNodeName(obj);
            }
            catch (Exception Ex)
            {
                Logger.writeException(Ex.Message, Ex.StackTrace, "");
            }
            // This Json overload with a content type keeps the default behaviour of refusing GET,
            // which matches this POST-only action.
            return Json(_result, "application/json; charset=utf-8");
        }

        [HttpGet]
        public JsonResult getoutputList()
        {
            HomeLogic _obj = new HomeLogic();
            return Json(_obj.getOutpuListLookup(), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult CreateJSNode(CreateNode nodeJS)
        {
            HomeLogic _obj = new HomeLogic();
            _obj.CreateJSNode(nodeJS);

            // The response reflects the state after creation. If the session keys are missing, it
            // is null even though CreateJSNode already ran.
            return GetJSON();
        }

        [HttpGet]
        public JsonResult finalSaveUpload()
        {
            HomeLogic _obj = new HomeLogic();
            return Json(_obj.finalSaveUpload(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult DeleteCP(string Id)
        {
            HomeLogic _obj = new HomeLogic();
            return Json(_obj.DeleteCP(Id), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public JsonResult DeleteSI(string Id)
        {
            HomeLogic _obj = new HomeLogic();
            return Json(_obj.DeleteSI(Id), JsonRequestBehavior.AllowGet);
        }

    }
}
