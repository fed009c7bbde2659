/*
 * Reads and saves procedure settings kept in the shared XML document Data.xDoc.
 * GetProcedureDetails finds the element whose PLM_STAGE_ID matches, and reads its SAP flag into a
 * new Procedure. XPathLiteral quotes the ID for that lookup.
 */
using Newtonsoft.Json;
using Sellerex.Models;
using System;
using System.Linq;
using System.Web;
using System.Xml;
using System.Web.Mvc;

namespace Sellerex.DataLayer
{
    public class ProcedureLayer
    {
        public static void ProcedureIndex()
        {

            HttpContext.Current.Session["SystemException"] = null;

        }
        public static Procedure GetProcedureDetails(string ID, string Name, string nodeName, string rootNodeName)
        {
            Procedure ProcedureObj = new Procedure();
            ProcedureObj.Name = Name;
            ProcedureObj.title = "Procedure";
            ProcedureObj.PLM_STAGE_ID = ID;
            XmlNode SelectNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(ID) + "]");
            // A missing Flag_For_SAP attribute counts as true; Convert.ToBoolean accepts "true" or
            // "false" in any case and throws FormatException otherwise.
            ProcedureObj.Flag = Convert.ToBoolean(SelectNode.Attributes["Flag_For_SAP"] != null ? SelectNode.Attributes["Flag_For_SAP"].Value : "true");
            return ProcedureObj;
        }
        /// <summary>
        /// Any exception from Data.SaveNodeName is caught and reported as "Failure".
        /// </summary>
        public static string SaveNodeName(Procedure obj)
        {
            string Flag = "Failure";
            try
            {
                Data.SaveNodeName(obj, obj.title);
                Flag = "Success";
            }
            catch (Exception)
            {
                Flag = "Failure";
            }
            return Flag;
        }
        /// <summary>
        /// Builds an XPath string literal for any input: abc becomes 'abc', O'Brien becomes
        /// "O'Brien", and a'b"c becomes concat('a',"'",'b"c'), since no single quote style can hold
        /// both.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
