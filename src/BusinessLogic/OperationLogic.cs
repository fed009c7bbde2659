/*
 * Exposes operation lookups and node-name saving by forwarding each call, with its arguments
 * unchanged, to the static OperationLayer and returning its result.
 */
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.BusinessLogic
{
    public class OperationLogic
    {
        public Operation GetOperationDetails(string ID, string Name, string nodeName, string rootNodeName)
        {
            return OperationLayer.GetOperationDetails(ID, Name, nodeName, rootNodeName);
        }

        public string SaveNodeName(Operation obj)
        {
            return OperationLayer.SaveNodeName(obj);
        }
    }
}
