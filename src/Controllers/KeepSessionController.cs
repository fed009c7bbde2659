/*
 * Answers any GET with a fixed JSON success string, so a client can call it to confirm the server
 * responds.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Sellerex.Controllers
{
    public class KeepSessionController : Controller
    {
        // GET: KeepSession
        public JsonResult Index()
        {
            return Json("Session Active Success", JsonRequestBehavior.AllowGet);
        }
    }
}
