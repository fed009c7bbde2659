/*
 * Turns a form post into a redirect to Home's Index, carrying MFR_NO, UserName and flag forward,
 * with output caching switched off for the response.
 */
using Sellerex.DataLayer;
using System.Web.Mvc;

namespace Sellerex.Controllers
{
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    [NoCache]
    public class AgilePostController : Controller
    {
        [HttpPost]
        public ActionResult Index(string MFR_NO, string UserName, string flag)
        {
            return RedirectToAction("Index", "Home", new
            {
                MFR_NO = MFR_NO,
                UserName = UserName,
                flag = flag
            });
        }
    }
}
