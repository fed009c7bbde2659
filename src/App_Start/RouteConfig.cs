/*
 * Maps URLs shaped controller/action/id to MVC actions, defaulting to Home/Index with id optional,
 * after excluding .axd resource requests from routing.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Sellerex
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
