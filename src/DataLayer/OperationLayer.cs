/*
 * Static helpers that reset the session's stored exception, build an Operation model from given
 * values, and save its node name through Data, reporting the outcome as a string.
 */
using System;
using System.Web;

namespace Sellerex.DataLayer
{
    public class OperationLayer { 

        

        public static void OperationIndex()
        {
            System.Web.HttpContext.Current.Session["SystemException"] = null;
        }

     
        public static Models.Operation  GetOperationDetails(string ID, string Name,   string nodeName, string rootNodeName)
        {
            Models.Operation obj=  new Models.Operation();
            obj.Name = Name;
            // This fixed title is what SaveNodeName later passes to Data alongside the object.
            obj.title = "Operation";
            obj.PLM_STAGE_ID = ID;

          
            return obj;
        }


        public static string SaveNodeName(Models.Operation obj)
        {
            string result = "Failure";
            try
            {

                Data.SaveNodeName(obj,obj.title);
                result = "Success";
            }
            catch (Exception e)
            {
                // The exception is swallowed, so callers see only "Failure" with no error detail.
                result = "Failure";
            }
            return result;
        }
    }
}
