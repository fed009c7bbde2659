/*
 * Gives callers an instance facade over the static ProcessLayer for loading a process, deleting an
 * operation node, saving node names under an MFR_NO, callAgile requests, and MAX ID and UOM list
 * lookups. Every method forwards its arguments unchanged and returns the layer's result, and no
 * exception is caught here.
 */
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.BusinessLogic
{
    public class ProcessLogic
    {
        public void ProcessIndex()
        {
            ProcessLayer.ProcessIndex();
        }

        public xProcess GetProcess(string ID, string Name, string nodeName, string rootNodeName)
        {
            return ProcessLayer.GetProcess(ID, Name, nodeName, rootNodeName);
        }

        public Results deleteOperation(string nodeID, string type)
        {
            return ProcessLayer.deleteOperation(nodeID, type);
        }

        public string ExtractFromGet(string text)
        {
            return ProcessLayer.ExtractFromGet(text);
        }

        public string SaveNodeName(xProcess xprocInfo, string MFR_NO)
        {
            return ProcessLayer.SaveNodeName(xprocInfo, MFR_NO);
        }

        public string callAgile(string type)
        {
            return ProcessLayer.callAgile(type);
        }

        /// <summary>
        /// This overload also passes a search parameter, which the one-argument form above does
        /// not.
        /// </summary>
        public string callAgile(string type, string searchParam)
        {
            return ProcessLayer.callAgile(type, searchParam);
        }

        public string getMAXIDs(string type)
        {
            return ProcessLayer.getMAXIDs(type);
        }

        public string getUOMListData()
        {
            return ProcessLayer.getUOMListData();
        }
    }
}
