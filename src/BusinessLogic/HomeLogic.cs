/*
 * Passes home-page requests through to HomeLayer, and one lookup to Data, returning their results
 * unchanged. Only InitializeXML adds behavior: when the layer call throws, it stores error text in
 * the session, logs the exception, clears the shared Data.xDoc and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.BusinessLogic
{
    public class HomeLogic
    {
        /// <summary>
        /// Returns HomeLayer's string, or null on any exception. When it returns null, the session
        /// "Exception" entry tells which kind of failure occurred.
        /// </summary>
        public string InitializeXML(string MFR_NO, string UserName,string flag)
        {
            string groot = null;
            try
            {
                groot = HomeLayer.InitializeXML(MFR_NO, UserName,flag);
            }
            catch (Exception exc)
            {
                HttpContext.Current.Session["SystemException"] = exc.Message;
                // The entry is chosen by the message text. A message containing "DetailsInfo"
                // gives DetailsInfoNotFound('...') with the message and stack trace; any other
                // message gives AuthFailed().
                if (exc.Message.Contains("DetailsInfo"))
                {
                    HttpContext.Current.Session["Exception"] = "DetailsInfoNotFound('" + exc.Message + exc.StackTrace + "')";
                }
                else
                    HttpContext.Current.Session["Exception"] = "AuthFailed()";
                Logger.writeException(exc.Message, exc.StackTrace, "");
                Data.xDoc = null;
                return null;
            }
            return groot;
        }

        public ParentXML GetJson()
        {
            return HomeLayer.GetJSON();
        }

        public string SaveFile()
        {
            return HomeLayer.SaveFile();
        }

        public ProductInfo GetRoot()
        {
            return HomeLayer.GetRoot();
        }

        public string SaveNodeName(ProductInfo prodInfo)
        {
            return HomeLayer.SaveNodeName(prodInfo);
        }

        public List<Output> getOutpuListLookup()
        {
            // Reads from Data rather than from HomeLayer.
            return Data.getOutpuListLookup();
        }

        public void CreateJSNode(CreateNode nodeCreate)
        {
            HomeLayer.CreateJSNode(nodeCreate);
        }

        public string finalSaveUpload()
        {
            return HomeLayer.finalSaveUpload();
        }

        public string DeleteCP(string Id)
        {
            return HomeLayer.DeleteCP(Id);
        }

        public string DeleteSI(string Id)
        {
            return HomeLayer.DeleteSI(Id);
        }
    }

}
