/*
 * Stateless pass-through to ProcedureLayer: each method calls the static method of the same name
 * with the same arguments and returns its result, if any.
 */
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.BusinessLogic
{
    public class ProcedureLogic
    {
        public void ProcedureIndex()
        {
            ProcedureLayer.ProcedureIndex();
        }

        public Procedure GetProcedureDetails(string ID, string Name, string nodeName, string rootNodeName)
        {
            return ProcedureLayer.GetProcedureDetails(ID, Name, nodeName, rootNodeName);
        }

        public string SaveNodeName(Procedure obj)
        {
            return ProcedureLayer.SaveNodeName(obj);
        }
    }
}
