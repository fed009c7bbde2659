using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sellerex.DataLayer
{
    // Calls a service of the Agile integration server (appSettings "AgileServer"): type names the service, param is its query string.
    public class Agile
    {
        private static readonly HttpClient client = new HttpClient();

        public static async Task<string> callAgile(string param, string type)
        {
            string url = ConfigurationManager.AppSettings["AgileServer"] + type + "?" + param;
            return await client.GetStringAsync(url);
        }
    }
}
