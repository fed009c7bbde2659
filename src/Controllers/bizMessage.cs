/*
 * Holds a status, a message and error details as three string properties.
 */
using System.Web;

namespace Sellerex.Controllers
{
    public class bizMessage
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string DetailsError { get; set; }
    }
}
