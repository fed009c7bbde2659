/*
 * Runs once at application start-up, registering the global MVC filters and then the URL routes
 * before any request is handled.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Sellerex
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
