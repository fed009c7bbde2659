/*
 * Keeps one user's editing state in ASP.NET session storage and reads, numbers and rewrites the
 * XML recipe document held there. Every static property wraps HttpContext.Current.Session, so all
 * methods act on the current request's session and fail when no request context exists. The
 * loaders (convertXML, convertXMLCopy, loadXML) must run first: they set xDoc from the file named
 * by fileName, and the convert methods also stamp dotted PLM_STAGE_ID, UNIQUE_ID and running
 * STAGE_ID attributes through doIterateNode. Later calls such as SaveNodeName, the Search and
 * Extract helpers and the list and max-id getters query xDoc by those attributes or by Id, often
 * scoped by CurrentProcessSession_PLM_STAGE_ID. Most writers save xDoc back to fileName, while the
 * text helpers turn <<Id>> tokens in free text into readable values and the JSON helpers read
 * catalog files from the configured JsonFolder.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sellerex.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Xml;

namespace Sellerex.DataLayer
{
    public class Data
    {
        #region Properties
        /// <summary>
        /// Base directory for record folders. Paths are built by plain concatenation (for example
        /// folderPath + "MFR.xml"), so the value must end with a path separator for files to land
        /// inside it. EraseDirectory compares against this value so that the base folder is emptied
        /// but never removed.
        /// </summary>
        public static string folderPath { get { return (string)HttpContext.Current.Session["folderPath"]; } set { HttpContext.Current.Session["folderPath"] = value; } }
        /// <summary>
        /// Full path of the XML file the session works on. Every Save(fileName) writes here.
        /// convertXML repoints it at the per-record copy when it contains "Template", and loadXML
        /// falls back to the bundled MFR_Final.xml when it is null or empty.
        /// </summary>
        public static string fileName
        {
            get
            {
                return (string)HttpContext.Current.Session["fileName"];
            }
            set { HttpContext.Current.Session["fileName"] = value; }
        }

        #region Header Properties
        /// <summary>
        /// The string header properties return null until something stores a value; the cast only
        /// throws if a non-string object was put under the same key. WriteHeaders fills this one
        /// from the Status field of details_info.json.
        /// </summary>
        public static string MFRStatus
        {
            get
            {
                return (string)HttpContext.Current.Session["MFRStatus"];
            }
            set { HttpContext.Current.Session["MFRStatus"] = value; }
        }
        public static string MFRStatusFile
        {
            get
            {
                return (string)HttpContext.Current.Session["MFRStatusFile"];
            }
            set { HttpContext.Current.Session["MFRStatusFile"] = value; }
        }
        public static string SessionID
        {
            get
            {
                return (string)HttpContext.Current.Session["SessionID"];
            }
            set { HttpContext.Current.Session["SessionID"] = value; }
        }
        /// <summary>
        /// Record number. convertXML uses only the text before its first '/' as the sub-folder
        /// name, so "ABC/01" gives folderPath + "ABC/MFR.xml". WriteHeaders appends the whole
        /// value, so the same number gives folderPath + "ABC/01/details_info.json".
        /// </summary>
        public static string MFR_NO
        {
            get
            {
                return (string)HttpContext.Current.Session["MFR_NO"];
            }
            set { HttpContext.Current.Session["MFR_NO"] = value; }
        }
        public static string UserName
        {
            get
            {
                return (string)HttpContext.Current.Session["UserName"];
            }
            set { HttpContext.Current.Session["UserName"] = value; }
        }
        /// <summary>
        /// WriteHeaders sets this from the product name and then uses it to build TITLE.
        /// </summary>
        public static string MFR_NAME
        {
            get
            {
                return (string)HttpContext.Current.Session["MFR_NAME"];
            }
            set { HttpContext.Current.Session["MFR_NAME"] = value; }
        }

        public static string MFR_NEW_NAME
        {
            get
            {
                return (string)HttpContext.Current.Session["MFR_NEW_NAME"];
            }
            set { HttpContext.Current.Session["MFR_NEW_NAME"] = value; }
        }

        /// <summary>
        /// Set by WriteHeaders as product code + "/" + MFR_NAME; a code "X1" with name "Tab" gives
        /// "X1/Tab".
        /// </summary>
        public static string TITLE
        {
            get
            {
                return (string)HttpContext.Current.Session["TITLE"];
            }
            set { HttpContext.Current.Session["TITLE"] = value; }
        }
        /// <summary>
        /// Set by WriteHeaders as MFR_NO + " : " + product name.
        /// </summary>
        public static string MFRTitle
        {
            get
            {
                return (string)HttpContext.Current.Session["MFRTitle"];
            }
            set { HttpContext.Current.Session["MFRTitle"] = value; }
        }
        public static string MFRRevision
        {
            get
            {
                return (string)HttpContext.Current.Session["MFRRevision"];
            }
            set { HttpContext.Current.Session["MFRRevision"] = value; }
        }

        /// <summary>
        /// Holds the number and unit joined by one space, so "500" and "L" give "500 L".
        /// SaveNodeName sets it on Root saves, and WriteHeaders copies the Value of the first
        /// BatchSize element.
        /// </summary>
        public static string BatchSize
        {
            get
            {
                return (string)HttpContext.Current.Session["BatchSize"];
            }
            set { HttpContext.Current.Session["BatchSize"] = value; }
        }

        /// <summary>
        /// An absent entry reads as false, so code can test the flag before anything has stored it.
        /// </summary>
        public static bool ViewMode
        {
            get
            {
                return HttpContext.Current.Session["ViewMode"] == null ? false : (bool)HttpContext.Current.Session["ViewMode"];
            }
            set { HttpContext.Current.Session["ViewMode"] = value; }
        }
        #endregion
        /// <summary>
        /// The in-memory recipe document that most methods read and change. It lives in the session
        /// so edits survive between requests, and convertXML, convertXMLCopy and loadXML replace it
        /// wholesale. Readers that call SelectSingleNode or GetElementsByTagName on it throw
        /// NullReferenceException if nothing has been loaded yet.
        /// </summary>
        public static XmlDocument xDoc
        {
            get
            {
                return (XmlDocument)HttpContext.Current.Session["xDoc"];
            }
            set { HttpContext.Current.Session["xDoc"] = value; }
        }



        /// <summary>
        /// Unboxed without a null check, so reading it before doIterateNode has stored a value
        /// throws. doIterateNode overwrites it on every numbered node, which leaves it holding the
        /// STAGE_ID of the last node visited.
        /// </summary>
        public static int Process_StageID
        {
            get
            {
                return (int)HttpContext.Current.Session["Process_StageID"];
            }
            set { HttpContext.Current.Session["Process_StageID"] = value; }
        }

        /// <summary>
        /// Reads 0 when absent. getInputMax uses this value only to choose its scanning branch and
        /// stores the id number it hands out.
        /// </summary>
        public static int InputMAXID
        {
            get
            {
                return HttpContext.Current.Session["InputMAXID"] == null ? 0 : (int)HttpContext.Current.Session["InputMAXID"];
            }
            set { HttpContext.Current.Session["InputMAXID"] = value; }
        }

        /// <summary>
        /// getOutputMax resets this to 0 and recomputes it from xDoc on every call, so the stored
        /// value only caches the last result.
        /// </summary>
        public static int OutputMAXID
        {
            get
            {
                return HttpContext.Current.Session["OutputMAXID"] == null ? 0 : (int)HttpContext.Current.Session["OutputMAXID"];
            }
            set { HttpContext.Current.Session["OutputMAXID"] = value; }
        }
        /// <summary>
        /// getParameterMaxID resets and recomputes this on each call, so it only reflects the
        /// latest id handed out.
        /// </summary>
        public static int ParameterMAXID
        {
            get
            {
                return HttpContext.Current.Session["ParameterMAXID"] == null ? 0 : (int)HttpContext.Current.Session["ParameterMAXID"];
            }
            set { HttpContext.Current.Session["ParameterMAXID"] = value; }
        }
        /// <summary>
        /// getEquipmentMaxID resets and recomputes this on each call from the current stage's
        /// equipment.
        /// </summary>
        public static int EquipmentMAXID
        {
            get
            {
                return HttpContext.Current.Session["EquipmentMAXID"] == null ? 0 : (int)HttpContext.Current.Session["EquipmentMAXID"];
            }
            set { HttpContext.Current.Session["EquipmentMAXID"] = value; }
        }
        /// <summary>
        /// Dotted stage id of the node being edited. SearchbyId, getInputList, the getOutpuList
        /// variants, getEquipmentMaxID and getParameterMaxID locate their node through it. It must
        /// name an existing node before the list and max-id getters run, because they use the
        /// lookup result without checking for null.
        /// </summary>
        public static string CurrentProcessSession_PLM_STAGE_ID
        {
            get
            {
                return (string)HttpContext.Current.Session["CurrentProcessSession_PLM_STAGE_ID"];
            }
            set { HttpContext.Current.Session["CurrentProcessSession_PLM_STAGE_ID"] = value; }
        }
        public static string CurrentProcessSession_title
        {
            get
            {
                return (string)HttpContext.Current.Session["CurrentProcessSession_title"];
            }
            set { HttpContext.Current.Session["CurrentProcessSession_title"] = value; }
        }

        public static string CurrentProcessSession_nodeName
        {
            get
            {
                return (string)HttpContext.Current.Session["CurrentProcessSession_nodeName"];
            }
            set { HttpContext.Current.Session["CurrentProcessSession_nodeName"] = value; }
        }
        public static string CurrentProcessSession_Icon
        {
            get
            {
                return (string)HttpContext.Current.Session["CurrentProcessSession_Icon"];
            }
            set { HttpContext.Current.Session["CurrentProcessSession_Icon"] = value; }
        }
        /// <summary>
        /// getOutpuList compares each output's STAGE_ID attribute text with this value as strings,
        /// so it must hold the same text form, such as "7".
        /// </summary>
        public static string CurrentProcessSession_STAGE_ID
        {
            get
            {
                return (string)HttpContext.Current.Session["CurrentProcessSession_STAGE_ID"];
            }
            set { HttpContext.Current.Session["CurrentProcessSession_STAGE_ID"] = value; }
        }
        #endregion

        #region Methods

        #region Xml Data Loading

        /// <summary>
        /// Makes the working copy of the recipe and numbers its tree. When fileName contains
        /// "Template", the template file from the TemplateFolder setting becomes
        /// folderPath/&lt;record&gt;/MFR.xml and fileName is repointed there. The file is then
        /// read, every operation, procedure and process under MasterRecipe gets fresh ids, and the
        /// result is saved in place and left in xDoc.
        /// </summary>
        public static void convertXML()
        {
            try
            {

                // This is a substring test, so any path that contains "Template" anywhere,
                // including in a folder name, takes this branch.
                if (fileName.Contains("Template"))
                {
                    // Overwrite is allowed, so a leftover MFR.xml in the base folder does not
                    // block the copy.
                    File.Copy(ConfigurationManager.AppSettings["TemplateFolder"].ToString() + "Template.xml", folderPath + "MFR.xml", true);
                    // File.Move throws when the target already exists, so an earlier MFR.xml in
                    // the record sub-folder is deleted first.
                    if (File.Exists(folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml"))
                    {
                        File.Delete(folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml");
                    }
                    File.Move(folderPath + "MFR.xml", folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml");
                    // From here on the session works on the per-record copy, and all later loads
                    // and saves in this session use that path.
                    fileName = folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml";
                }
                // mainSTageID numbers operations from 1. procStageID numbers procedures within one
                // operation and restarts at 1 for each operation.
                int mainSTageID = 1;
                int procStageID = 1;
                // opStageID is passed by reference as doIterateNode's last-segment counter and
                // restarts for each procedure. paramID becomes STAGE_ID and is never reset, so it
                // counts across the whole document.
                int opStageID = 1;
                int paramID = 1;
                xDoc = new XmlDocument();
                // The bytes are decoded as ISO-8859-1. The using block closes the file before Save
                // writes back to the same path.
                using (StreamReader oTextReader = new StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
                {
                    xDoc.Load(oTextReader);
                }
                // Only MasterRecipe children of the root are processed. The walk goes
                // MasterRecipe, then any child, then the ManufacturingOperation grandchildren.
                foreach (XmlNode node in xDoc.DocumentElement.ChildNodes)
                {
                    if (node.Name == "MasterRecipe")
                    {
                        //Set Root //
                        XmlAttribute nodeIconAttr = xDoc.CreateAttribute("Icon");
                        // Icon values are CSS class strings. Append replaces an existing attribute
                        // of the same name, so running this again does not create duplicates.
                        nodeIconAttr.Value = "rootIcon";
                        node.Attributes.Append(nodeIconAttr);
                        foreach (XmlNode childNodes in node)
                        {
                            foreach (XmlNode childNode in childNodes.ChildNodes)
                            {
                                // Each operation gets PLM_STAGE_ID equal to its 1-based position
                                // among operations and UNIQUE_ID "U_" plus that number, so the
                                // second operation gets "2" and "U_2". Existing values are
                                // overwritten, which keeps the numbering in step with the current
                                // document order.
                                if (childNode.Name == "ManufacturingOperation")
                                {
                                    XmlAttribute nodeIconAttr1 = xDoc.CreateAttribute("Icon");
                                    XmlAttribute oPLM_STAGE_ID = xDoc.CreateAttribute("PLM_STAGE_ID");
                                    XmlAttribute oUNIQUE_ID = xDoc.CreateAttribute("UNIQUE_ID");
                                    nodeIconAttr1.Value = "fa fa-cogs cogs";
                                    childNode.Attributes.Append(nodeIconAttr1);
                                    //Stage ID for Operation
                                    if (childNode.Attributes["PLM_STAGE_ID"] != null)
                                    {
                                        childNode.Attributes["PLM_STAGE_ID"].Value = mainSTageID.ToString();
                                    }
                                    else
                                    {
                                        oPLM_STAGE_ID.Value = mainSTageID.ToString();
                                        childNode.Attributes.Append(oPLM_STAGE_ID);
                                    }
                                    //UNIQUE_ID for Operation
                                    if (childNode.Attributes["UNIQUE_ID"] != null)
                                    {
                                        childNode.Attributes["UNIQUE_ID"].Value = "U_" + mainSTageID.ToString();
                                    }
                                    else
                                    {
                                        oUNIQUE_ID.Value = "U_" + mainSTageID.ToString();
                                        childNode.Attributes.Append(oUNIQUE_ID);
                                    }
                                    foreach (XmlNode procChildNode in childNode.ChildNodes)
                                    {
                                        // Procedures are numbered operation.procedure, so the
                                        // procedures of operation 2 become "2.1", "2.2" and so on,
                                        // with matching "U_2.1" style unique ids.
                                        if (procChildNode.Name == "ManufacturingProcedure")
                                        {
                                            XmlAttribute nodeIconAttr2 = xDoc.CreateAttribute("Icon");
                                            XmlAttribute oProcPLM_STAGE_ID = xDoc.CreateAttribute("PLM_STAGE_ID");
                                            XmlAttribute oProcUNIQUE_ID = xDoc.CreateAttribute("UNIQUE_ID");
                                            nodeIconAttr2.Value = "fa fa-code-fork fork";
                                            procChildNode.Attributes.Append(nodeIconAttr2);
                                            // The counter restarts for each procedure, so the
                                            // first process under "2.1" is numbered "2.1.1".
                                            opStageID = 1;
                                            //Stage ID for Procedure
                                            if (procChildNode.Attributes["PLM_STAGE_ID"] != null)
                                            {
                                                procChildNode.Attributes["PLM_STAGE_ID"].Value = mainSTageID.ToString() + "." + procStageID.ToString();
                                            }
                                            else
                                            {
                                                oProcPLM_STAGE_ID.Value = mainSTageID.ToString() + "." + procStageID.ToString();
                                                procChildNode.Attributes.Append(oProcPLM_STAGE_ID);
                                            }
                                            //UNIQUE_ID for Procedure
                                            if (procChildNode.Attributes["UNIQUE_ID"] != null)
                                            {
                                                procChildNode.Attributes["UNIQUE_ID"].Value = "U_" + mainSTageID.ToString() + "." + procStageID.ToString();
                                            }
                                            else
                                            {
                                                oProcUNIQUE_ID.Value = "U_" + mainSTageID.ToString() + "." + procStageID.ToString();
                                                procChildNode.Attributes.Append(oProcUNIQUE_ID);
                                            }
                                            // Adding Flag_For_SAP to ManufacturingProcedure node
                                            if (procChildNode.Attributes["Flag_For_SAP"] == null)
                                            {
                                                // The procedure flag attribute is added only when
                                                // missing and defaults to "True"; an existing value
                                                // is kept.
                                                XmlAttribute oSAPFlag = xDoc.CreateAttribute("Flag_For_SAP");
                                                oSAPFlag.Value = "True";
                                                procChildNode.Attributes.Append(oSAPFlag);
                                            }
                                            // doIterateNode numbers everything below the procedure
                                            // using its dotted id as the prefix and advances
                                            // paramID once per numbered node.
                                            doIterateNode(procChildNode, mainSTageID.ToString() + "." + procStageID.ToString(), ref opStageID, ref paramID, xDoc);
                                            procStageID++;
                                        }
                                    }
                                    // Moves on to the next operation number, and procedure
                                    // numbering starts again at 1 for it.
                                    mainSTageID++;
                                    procStageID = 1;
                                }
                            }
                        }
                    }
                }
                // Saving in place keeps the new numbering, and xDoc still holds the same changed
                // document.
                xDoc.Save(fileName);
            }
            catch (Exception x)
            {
                // The error is logged and then rethrown. A message that contains "json" is turned
                // into a FileNotFoundException with message DetailsInfoNotFound wrapping the
                // original. Any other error propagates unchanged through throw, which keeps its
                // stack trace.
                Logger.writeException(x.Message, x.StackTrace, "");
                if (x.Message.Contains("json"))
                {
                    throw new FileNotFoundException(
                             "DetailsInfoNotFound",
                             x);
                }
                throw;
            }
        }

        /// <summary>
        /// Does the same walk, numbering and save as convertXML, with two differences: the template
        /// is copied from folderPath itself instead of the TemplateFolder setting, and procedures
        /// do not receive a default flag attribute.
        /// </summary>
        public static void convertXMLCopy()
        {
            try
            {
                if (fileName.Contains("Template"))
                {
                    File.Copy(folderPath + "Template.xml", folderPath + "MFR.xml", true);
                    if (File.Exists(folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml"))
                    {
                        File.Delete(folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml");
                    }
                    File.Move(folderPath + "MFR.xml", folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml");
                    fileName = folderPath + MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml";
                }
                int mainSTageID = 1;
                int procStageID = 1;
                int opStageID = 1;
                int paramID = 1;
                xDoc = new XmlDocument();
                using (StreamReader oTextReader = new StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
                {
                    xDoc.Load(oTextReader);
                }
                foreach (XmlNode node in xDoc.DocumentElement.ChildNodes)
                {
                    if (node.Name == "MasterRecipe")
                    {
                        //Set Root //
                        XmlAttribute nodeIconAttr = xDoc.CreateAttribute("Icon");
                        nodeIconAttr.Value = "rootIcon";
                        node.Attributes.Append(nodeIconAttr);
                        foreach (XmlNode childNodes in node)
                        {
                            foreach (XmlNode childNode in childNodes.ChildNodes)
                            {
                                if (childNode.Name == "ManufacturingOperation")
                                {
                                    XmlAttribute nodeIconAttr1 = xDoc.CreateAttribute("Icon");
                                    XmlAttribute oPLM_STAGE_ID = xDoc.CreateAttribute("PLM_STAGE_ID");
                                    XmlAttribute oUNIQUE_ID = xDoc.CreateAttribute("UNIQUE_ID");
                                    nodeIconAttr1.Value = "fa fa-cogs cogs";
                                    childNode.Attributes.Append(nodeIconAttr1);
                                    //Stage ID for Operation
                                    if (childNode.Attributes["PLM_STAGE_ID"] != null)
                                    {
                                        childNode.Attributes["PLM_STAGE_ID"].Value = mainSTageID.ToString();
                                    }
                                    else
                                    {
                                        oPLM_STAGE_ID.Value = mainSTageID.ToString();
                                        childNode.Attributes.Append(oPLM_STAGE_ID);
                                    }
                                    //UNIQUE_ID for Operation
                                    if (childNode.Attributes["UNIQUE_ID"] != null)
                                    {
                                        childNode.Attributes["UNIQUE_ID"].Value = "U_" + mainSTageID.ToString();
                                    }
                                    else
                                    {
                                        oUNIQUE_ID.Value = "U_" + mainSTageID.ToString();
                                        childNode.Attributes.Append(oUNIQUE_ID);
                                    }
                                    foreach (XmlNode procChildNode in childNode.ChildNodes)
                                    {
                                        if (procChildNode.Name == "ManufacturingProcedure")
                                        {
                                            XmlAttribute nodeIconAttr2 = xDoc.CreateAttribute("Icon");
                                            XmlAttribute oProcPLM_STAGE_ID = xDoc.CreateAttribute("PLM_STAGE_ID");
                                            XmlAttribute oProcUNIQUE_ID = xDoc.CreateAttribute("UNIQUE_ID");
                                            nodeIconAttr2.Value = "fa fa-code-fork fork";
                                            procChildNode.Attributes.Append(nodeIconAttr2);
                                            opStageID = 1;
                                            //Stage ID for Procedure
                                            if (procChildNode.Attributes["PLM_STAGE_ID"] != null)
                                            {
                                                procChildNode.Attributes["PLM_STAGE_ID"].Value = mainSTageID.ToString() + "." + procStageID.ToString();
                                            }
                                            else
                                            {
                                                oProcPLM_STAGE_ID.Value = mainSTageID.ToString() + "." + procStageID.ToString();
                                                procChildNode.Attributes.Append(oProcPLM_STAGE_ID);
                                            }
                                            //UNIQUE_ID for Procedure
                                            if (procChildNode.Attributes["UNIQUE_ID"] != null)
                                            {
                                                procChildNode.Attributes["UNIQUE_ID"].Value = "U_" + mainSTageID.ToString() + "." + procStageID.ToString();
                                            }
                                            else
                                            {
                                                oProcUNIQUE_ID.Value = "U_" + mainSTageID.ToString() + "." + procStageID.ToString();
                                                procChildNode.Attributes.Append(oProcUNIQUE_ID);
                                            }

                                            // Numbers the procedure's descendants with the same
                                            // shared counters as in convertXML, so STAGE_ID keeps
                                            // rising across procedures and operations.
                                            doIterateNode(procChildNode, mainSTageID.ToString() + "." + procStageID.ToString(), ref opStageID, ref paramID, xDoc);
                                            procStageID++;
                                        }
                                    }
                                    mainSTageID++;
                                    procStageID = 1;
                                }
                            }
                        }
                    }
                }
                xDoc.Save(fileName);
            }
            catch (Exception x)
            {
                Logger.writeException(x.Message, x.StackTrace, "");
                if (x.Message.Contains("json"))
                {
                    throw new FileNotFoundException(
                             "DetailsInfoNotFound",
                             x);
                }
                throw;
            }
        }

        /// <summary>
        /// Reduces a sign-off history to the entries shown: the latest Prepared By, the latest
        /// Checked By, up to two Approved By and the latest Authorised By, in that order. Each
        /// group is first sorted oldest to newest by filterWorkFlowDate, so "latest" means last
        /// after sorting. Statuses must match exactly, and entries with any other status are
        /// dropped.
        /// </summary>
        public static List<Workflow> filterWorkFlow(List<Workflow> workFlow)
        {
            List<Workflow> FinalList = new List<Workflow>();

            List<Workflow> preparedList = new List<Workflow>();
            List<Workflow> checkedList = new List<Workflow>();
            List<Workflow> approvedList = new List<Workflow>();
            List<Workflow> authorizedList = new List<Workflow>();

            preparedList = workFlow.Where(x => x.Status == "Prepared By").ToList();
            checkedList = workFlow.Where(x => x.Status == "Checked By").ToList();
            approvedList = workFlow.Where(x => x.Status == "Approved By").ToList();
            authorizedList = workFlow.Where(x => x.Status == "Authorised By").ToList();

            preparedList = filterWorkFlowDate(preparedList);
            checkedList = filterWorkFlowDate(checkedList);
            approvedList = filterWorkFlowDate(approvedList);
            authorizedList = filterWorkFlowDate(authorizedList);

            // Skip(Count - 1) keeps only the last item. For an empty list this is Skip(-1), which
            // returns nothing, so a missing status adds no entry.
            FinalList.AddRange(preparedList.Skip(preparedList.Count - 1));
            FinalList.AddRange(checkedList.Skip(checkedList.Count - 1));

            // With three or more approvals, the newest comes first and then the one before it.
            // With exactly two, both are added oldest first. With one, that single entry is added,
            // and with none, nothing. For example, approvals sorted as A, B, C give C then B,
            // while A, B give A then B.
            if (approvedList.Count >= 3)
            {
                FinalList.Add(approvedList[approvedList.Count - 1]);
                FinalList.Add(approvedList[approvedList.Count - 2]);
            }
            else if (approvedList.Count == 2)
            {
                FinalList.Add(approvedList[0]);
                FinalList.Add(approvedList[1]);
            }
            else
            {
                FinalList.AddRange(approvedList.Take(1));
            }

            // The authorising entry is always placed last, after the approvals.
            FinalList.AddRange(authorizedList.Skip(authorizedList.Count - 1));

            return FinalList;
        }

        /// <summary>
        /// Sorts entries by a parsed timestamp, oldest first, and returns new Workflow objects.
        /// Time is used when it is present and not "NA", parsed as "yyyy-MM-dd HH:mm:ss". Otherwise
        /// Time1 is used, parsed as "dd-MM-yyyy", and if neither is set the current time is used.
        /// Text in any other format makes ParseExact throw FormatException, which reaches the
        /// caller.
        /// </summary>
        public static List<Workflow> filterWorkFlowDate(List<Workflow> workFlow)
        {
            List<WorkflowFilter> DateList = new List<WorkflowFilter>();
            List<Workflow> FinalList = new List<Workflow>();
            for (int aCount = 0; aCount < workFlow.Count; aCount++)
            {
                WorkflowFilter workflow = new WorkflowFilter();
                workflow.Reviewer = workFlow[aCount].Reviewer;
                workflow.SignOff = workFlow[aCount].SignOff;
                workflow.Status = workFlow[aCount].Status;
                // Entries with no usable Time or Time1 get DateTime.Now, which is later than any
                // past timestamp, so they sort after dated entries.
                workflow.Time = !string.IsNullOrEmpty(workFlow[aCount].Time) && !string.IsNullOrEmpty(workFlow[aCount].Time) && workFlow[aCount].Time != string.Empty && workFlow[aCount].Time != "NA" ? DateTime.ParseExact(workFlow[aCount].Time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) :
                                workFlow[aCount].Time1 != "" && workFlow[aCount].Time1 != null && !string.IsNullOrEmpty(workFlow[aCount].Time1) && workFlow[aCount].Time1 != string.Empty && workFlow[aCount].Time1 != "NA" ? DateTime.ParseExact(workFlow[aCount].Time1, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) :
                                DateTime.Now;
                workflow.Time1 = workFlow[aCount].Time1;
                DateList.Add(workflow);
            }
            // This is a bubble sort with Count passes of neighbour swaps. It swaps only when
            // strictly greater, so entries with equal times keep their input order.
            for (int write = 0; write < DateList.Count; write++)
            {
                for (int sort = 0; sort < DateList.Count - 1; sort++)
                {
                    if (DateList[sort].Time > DateList[sort + 1].Time)
                    {
                        WorkflowFilter temp = DateList[sort];
                        DateList[sort] = DateList[sort + 1];
                        DateList[sort + 1] = temp;
                    }
                }
            }

            for (int aCount = 0; aCount < DateList.Count; aCount++)
            {
                Workflow workflow = new Workflow();
                workflow.Reviewer = DateList[aCount].Reviewer;
                workflow.SignOff = DateList[aCount].SignOff;
                workflow.Status = DateList[aCount].Status;
                // Time is written back with DateTime.ToString() in the current culture, so the
                // returned Time no longer uses the input format. Time1 is copied unchanged.
                workflow.Time = DateList[aCount].Time.ToString();
                workflow.Time1 = DateList[aCount].Time1;
                FinalList.Add(workflow);
            }


            return FinalList;
        }


        /// <summary>
        /// XML traversal process flow 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="index"></param>
        /// <param name="local_counter"></param>
        public static void doIterateNode(XmlNode node, string index, ref int local_counter, ref int stageID, XmlDocument xDoc)
        {
            // Recursively adds name prefixes and numbers to every descendant except Parameter,
            // ProcessDetails and Equipments. index is the parent's dotted id. local_counter
            // supplies the last segment and is shared by reference across the whole procedure
            // subtree. stageID is the document-wide running number written as STAGE_ID.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                #region Set Flag Property

                // ManufacturingProcess names get "OP_" and Parameter names get "OP_I_MFR_" only
                // once, because the Contains check stops a second prefix on later runs ("Mix"
                // becomes "OP_Mix" and stays that way). Both element kinds must carry a Name
                // attribute, since it is read without a check.
                if (childNode.Name == "ManufacturingProcess")
                {
                    childNode.Attributes["Name"].Value = childNode.Attributes["Name"].Value.Contains("OP_") ? childNode.Attributes["Name"].Value : "OP_" + childNode.Attributes["Name"].Value;
                }
                else if (childNode.Name == "Parameter")
                {
                    childNode.Attributes["Name"].Value = childNode.Attributes["Name"].Value.Contains("OP_I_MFR_") ? childNode.Attributes["Name"].Value : "OP_I_MFR_" + childNode.Attributes["Name"].Value;
                }
                #endregion
                // These three element kinds receive no ids, and their children are not visited.
                if (childNode.Name != "Parameter" && childNode.Name != "ProcessDetails" && childNode.Name != "Equipments")
                {
                    #region Set Oprations
                    XmlAttribute nodeIconAttr2 = xDoc.CreateAttribute("Icon");
                    XmlAttribute oProcPLM_STAGE_ID = xDoc.CreateAttribute("PLM_STAGE_ID");
                    XmlAttribute oProcSTAGE_ID = xDoc.CreateAttribute("STAGE_ID");
                    XmlAttribute oProcUNIQUE_ID = xDoc.CreateAttribute("UNIQUE_ID");
                    nodeIconAttr2.Value = "fa fa-cog cog";
                    childNode.Attributes.Append(nodeIconAttr2);
                    // PLM_STAGE_ID is index + "." + local_counter, so index "2.1" with counter 1
                    // gives "2.1.1". UNIQUE_ID is the same text with "U_" in front, and existing
                    // values are overwritten.
                    if (childNode.Attributes["PLM_STAGE_ID"] != null)
                    {
                        childNode.Attributes["PLM_STAGE_ID"].Value = index + "." + local_counter.ToString();
                    }
                    else
                    {
                        oProcPLM_STAGE_ID.Value = index + "." + local_counter.ToString();
                        childNode.Attributes.Append(oProcPLM_STAGE_ID);
                    }
                    if (childNode.Attributes["UNIQUE_ID"] != null)
                    {
                        childNode.Attributes["UNIQUE_ID"].Value = "U_" + (index + "." + local_counter.ToString());
                    }
                    else
                    {
                        oProcUNIQUE_ID.Value = "U_" + (index + "." + local_counter.ToString());
                        childNode.Attributes.Append(oProcUNIQUE_ID);
                    }

                    // STAGE_ID takes the running stageID, so the first numbered node in the
                    // document gets 1 and each later node in pre-order the next integer, whatever
                    // its depth.
                    if (childNode.Attributes["STAGE_ID"] != null)
                    {
                        childNode.Attributes["STAGE_ID"].Value = stageID.ToString();
                    }
                    else
                    {
                        oProcSTAGE_ID.Value = stageID.ToString();
                        childNode.Attributes.Append(oProcSTAGE_ID);
                    }

                    // When index comes from the convert methods it already has two parts, so every
                    // id here has at least three and the counter always advances after numbering a
                    // node.
                    if (childNode.Attributes["PLM_STAGE_ID"].Value.Split(new[] { '.' }).Length > 2)
                    {
                        local_counter = local_counter + 1;
                    }
                    stageID = stageID + 1;
                    // Stores the STAGE_ID just written in the session before descending, so after
                    // the walk it holds the STAGE_ID of the last numbered node.
                    Process_StageID = Convert.ToInt32(childNode.Attributes["STAGE_ID"].Value);
                    doIterateNode(childNode, index + "." + local_counter.ToString(), ref local_counter, ref stageID, xDoc);
                }
                #endregion
            }
        }

        /// <summary>
        /// Load the Master Formulation Record Data for process flow
        /// </summary>
        public static void loadXML()
        {
            #region Load MFR_Final T
            // A fresh document is assigned before loading, so if loading fails xDoc is left as an
            // empty document rather than the previous one.
            xDoc = new XmlDocument();
            try
            {
                // With no working file yet, the bundled MFR_Final.xml is loaded from the
                // application's Models/Data folder through Server.MapPath.
                if (fileName == null || fileName == "")
                {
                    xDoc.Load(HttpContext.Current.Server.MapPath("~/Models/Data/MFR_Final.xml"));
                }
                else
                {
                    using (StreamReader oTextReader = new StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        xDoc.Load(oTextReader);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeException(ex.Message, ex.StackTrace, "");
                throw;
            }
            #endregion
        }

        /// <summary>
        /// Chooses the source in this order: the bundled file when the session fileName is empty,
        /// even if forceFileName is given; otherwise forceFileName when it is non-empty; otherwise
        /// fileName. It never changes fileName, so later saves still go to the session file.
        /// </summary>
        public static void loadXML(string forceFileName)
        {
            #region Load MFR_Final T
            xDoc = new XmlDocument();
            try
            {
                if (fileName == null || fileName == "")
                {
                    xDoc.Load(HttpContext.Current.Server.MapPath("~/Models/Data/MFR_Final.xml"));
                }
                else if (forceFileName != null && forceFileName != string.Empty)
                {
                    using (StreamReader oTextReader = new StreamReader(forceFileName, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        xDoc.Load(oTextReader);
                    }
                }
                else {
                    using (StreamReader oTextReader = new StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        xDoc.Load(oTextReader);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeException(ex.Message, ex.StackTrace, "");
                throw;
            }
            #endregion
        }
        #endregion

        #region Save Generate  XmlData
        /// <summary>
        /// Save the Procedure, Operation or Root product information
        /// </summary>
        /// <param name="saveOBJ"></param>
        /// <param name="type"></param>
        public static void SaveNodeName(Object saveOBJ, string type)
        {
            // Applies one edit to xDoc and saves it to fileName. type chooses how saveOBJ is cast:
            // "Procedure", "Operation" or "Root" (a ProductInfo). Any other type saves without
            // changing anything. An object of the wrong type throws InvalidCastException, which is
            // logged and rethrown.
            try
            {
                XmlNode node = null;
                XmlNodeList attrNode = null;
                List<KeyValuePair<string, string>> attrList = new List<KeyValuePair<string, string>>();
                if (type == "Procedure")
                {
                    int counter;
                    counter = 0;
                    // The id goes through xpathLiteral, so quotes in it cannot break the XPath
                    // expression.
                    node = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(((Procedure)saveOBJ).PLM_STAGE_ID) + "]");
                    // A matching node that is not an operation is updated in place with a new flag
                    // and the trimmed name. A matching operation means a new procedure must be
                    // appended under it.
                    if (node != null && node.Name != "ManufacturingOperation")
                    {
                        if (node.Attributes["Flag_For_SAP"] == null)
                        {
                            XmlAttribute oSFlag = xDoc.CreateAttribute("Flag_For_SAP");
                            oSFlag.InnerText = ((Procedure)saveOBJ).Flag.ToString();
                            node.Attributes.Append(oSFlag);
                        }
                        else
                        {
                            node.Attributes["Flag_For_SAP"].Value = ((Procedure)saveOBJ).Flag.ToString();
                        }
                        node.Attributes["Name"].Value = ((Procedure)saveOBJ).Name.Trim();
                    }
                    else if (node != null)
                    {
                        // The counter becomes the last segment of the last child that has a
                        // PLM_STAGE_ID, plus one. For example, children "2.1" and "2.2" give 3 and
                        // the new id "2.3". Only the last such child counts, not the largest, and
                        // an operation with no numbered children gets ".1".
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Attributes["PLM_STAGE_ID"] != null)
                                counter = Convert.ToInt32(childNode.Attributes["PLM_STAGE_ID"].Value.Split(new char[] { '.' }).Last());
                        }
                        counter++;
                        attrList.Clear();
                        attrList.Add(new KeyValuePair<string, string>("Name", ((Procedure)saveOBJ).Name.Trim()));
                        attrList.Add(new KeyValuePair<string, string>("Icon", "fa fa-code-fork fork"));
                        attrList.Add(new KeyValuePair<string, string>("PLM_STAGE_ID", node.Attributes["PLM_STAGE_ID"].Value + "." + counter.ToString()));
                        attrList.Add(new KeyValuePair<string, string>("Flag_For_SAP", ((Procedure)saveOBJ).Flag.ToString()));
                        // The new procedure carries only these four attributes; UNIQUE_ID and
                        // STAGE_ID are not set here.
                        writeRootAttributes(node, "ManufacturingProcedure", attrList);
                    }
                    else
                    {
                        throw new ArgumentException("No procedure or operation has the stage id " + ((Procedure)saveOBJ).PLM_STAGE_ID);
                    }
                }
                else if (type == "Operation")
                {
                    int counter;
                    counter = 0;
                    // An existing id only renames the node. An unknown id adds a new operation
                    // under the first ProcessSegment element.
                    node = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(((Operation)saveOBJ).PLM_STAGE_ID) + "]");
                    if (node != null)
                    {
                        node.Attributes["Name"].Value = ((Operation)saveOBJ).Name.Trim();
                    }
                    else
                    {
                        XmlNodeList moNodes = xDoc.GetElementsByTagName("ProcessSegment");
                        // The counter becomes the last segment of the last ProcessSegment that has
                        // a PLM_STAGE_ID (parsed as Int16), plus one. When none has an id the
                        // counter is 1 and the fixed id "1.1.1" is used. Otherwise the id is the
                        // first ProcessSegment's id, a dot and the counter, so a single segment
                        // "1.1" gives "1.1.2".
                        foreach (XmlNode PSNode in moNodes)
                        {
                            if (PSNode.Attributes["PLM_STAGE_ID"] != null)
                                counter = Convert.ToInt16(PSNode.Attributes["PLM_STAGE_ID"].Value.Split(new char[] { '.' }).Last());
                        }
                        counter++;
                        attrList.Clear();
                        attrList.Add(new KeyValuePair<string, string>("Name", ((Operation)saveOBJ).Name.Trim()));
                        attrList.Add(new KeyValuePair<string, string>("Icon", "fa fa-cogs cogs"));
                        attrList.Add(new KeyValuePair<string, string>("PLM_STAGE_ID", counter == 1 ? "1.1.1" : moNodes[0].Attributes["PLM_STAGE_ID"].Value + "." + counter.ToString()));
                        writeRootAttributes(moNodes[0], "ManufacturingOperation", attrList);
                    }
                }
                else if (type == "Root")
                {
                    // Header edit. Each non-null section of the ProductInfo either overwrites the
                    // Name, Description and Value of the first matching element, or, when that
                    // element is missing, creates it under the first ProductInformation element
                    // with a fixed display Name.
                    attrNode = xDoc.GetElementsByTagName("ns0:MasterFormulationRecord");
                    ProductInfo basicInfo = (ProductInfo)saveOBJ;
                    if (basicInfo.MFRName != null && basicInfo.MFRName != string.Empty)
                    {
                        // MFRName changes only when a non-empty name is supplied.
                        attrNode[0].Attributes["MFRName"].Value = basicInfo.MFRName;
                    }
                    // Saves once straight after the name change; everything below is saved again
                    // at the end.
                    xDoc.Save(fileName);
                    if (basicInfo.prodCode != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("ProductCode");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = basicInfo.prodCode.value;
                            attrNode[0].Attributes["Description"].Value = basicInfo.prodCode.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.prodCode.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Product Code"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.prodCode.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", basicInfo.prodCode.value));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "ProductCode", attrList);
                        }
                    }

                    if (basicInfo.batchSize != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("BatchSize");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            // The stored Value joins number and unit, so "500" and "L" give "500
                            // L". When the element has to be created, Value holds only the number,
                            // but the BatchSize session property still gets the joined text.
                            attrNode[0].Attributes["Value"].Value = basicInfo.batchSize.value + " " + basicInfo.batchSize.UOM;
                            attrNode[0].Attributes["Description"].Value = basicInfo.batchSize.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.batchSize.Name;
                            BatchSize = basicInfo.batchSize.value + " " + basicInfo.batchSize.UOM;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Batch Size"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.batchSize.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", basicInfo.batchSize.value));
                            BatchSize = basicInfo.batchSize.value + " " + basicInfo.batchSize.UOM;
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "BatchSize", attrList);
                        }
                    }

                    if (basicInfo.prodDesc != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("ProductDescription");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            // Line breaks are first turned into "<br>" and then the whole text is
                            // HTML-encoded. Description, label claim, calculation and remarks are
                            // stored encoded this way. Most other text sections get only the
                            // "<br>" change, and product code and shelf life are stored as given.
                            attrNode[0].Attributes["Value"].Value = HttpUtility.HtmlEncode(insertBR(basicInfo.prodDesc.value));
                            attrNode[0].Attributes["Description"].Value = basicInfo.prodDesc.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.prodDesc.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Product Description"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.prodDesc.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", HttpUtility.HtmlEncode(insertBR(basicInfo.prodDesc.value))));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "ProductDescription", attrList);
                        }
                    }

                    if (basicInfo.labelClaim != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("LabelClaim");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = HttpUtility.HtmlEncode(insertBR(basicInfo.labelClaim.value));
                            attrNode[0].Attributes["Description"].Value = basicInfo.labelClaim.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.labelClaim.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Label Claim"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.labelClaim.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", HttpUtility.HtmlEncode(insertBR(basicInfo.labelClaim.value))));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "LabelClaim", attrList);
                        }
                    }

                    if (basicInfo.shelfLife != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Shelflife");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = basicInfo.shelfLife.value;
                            attrNode[0].Attributes["Description"].Value = basicInfo.shelfLife.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.shelfLife.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Shelf Life"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.shelfLife.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", basicInfo.shelfLife.value));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Shelflife", attrList);
                        }
                    }

                    if (basicInfo.stageCond != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("StorageCondition");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.stageCond.value);
                            attrNode[0].Attributes["Description"].Value = basicInfo.stageCond.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.stageCond.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Storage Condition"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.stageCond.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.stageCond.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "StorageCondition", attrList);
                        }
                    }

                    if (basicInfo.priPackage != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("PrimaryPackaging");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.priPackage.value);
                            attrNode[0].Attributes["Description"].Value = basicInfo.priPackage.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.priPackage.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Primary Packaging"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.priPackage.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.priPackage.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "PrimaryPackaging", attrList);
                        }
                    }

                    if (basicInfo.phramaCo != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("PharmacopoeialReference");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.phramaCo.value);
                            attrNode[0].Attributes["Description"].Value = basicInfo.phramaCo.Description;
                            attrNode[0].Attributes["Name"].Value = basicInfo.phramaCo.Name;
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Pharmacopoeial Reference"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.phramaCo.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.phramaCo.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "PharmacopoeialReference", attrList);
                        }
                    }

                    if (basicInfo.calc != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Calculation");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.calc.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.calc.Description;
                            attrNode[0].Attributes["Value"].Value = HttpUtility.HtmlEncode(insertBR(basicInfo.calc.value));
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Calculation"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.calc.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", HttpUtility.HtmlEncode(insertBR(basicInfo.calc.value))));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Calculation", attrList);
                        }
                    }

                    if (basicInfo.spec != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Specification");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.spec.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.spec.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.spec.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Specification"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.spec.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.spec.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Specification", attrList);
                        }
                    }

                    if (basicInfo.preCaution != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Precautions");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.preCaution.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.preCaution.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.preCaution.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Precautions"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.preCaution.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.preCaution.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Precautions", attrList);
                        }
                    }

                    if (basicInfo.utility != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Utilities");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.utility.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.utility.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.utility.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Utilities"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.utility.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.utility.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Utilities", attrList);
                        }
                    }

                    if (basicInfo.accessories != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Accessories");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.accessories.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.accessories.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.accessories.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Accessories"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.accessories.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.accessories.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Accessories", attrList);
                        }
                    }

                    if (basicInfo.prodSpecific != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("ProductSpecificInstructions");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.prodSpecific.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.prodSpecific.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.prodSpecific.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Product Specific Instructions"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.prodSpecific.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.prodSpecific.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "ProductSpecificInstructions", attrList);
                        }
                    }

                    if (basicInfo.remarks != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("Remarks");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.remarks.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.remarks.Description;
                            attrNode[0].Attributes["Value"].Value = HttpUtility.HtmlEncode(insertBR(basicInfo.remarks.value));
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Remarks"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.remarks.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", HttpUtility.HtmlEncode(insertBR(basicInfo.remarks.value))));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "Remarks", attrList);
                        }
                    }

                    if (basicInfo.hTRecomnd != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("HoldTimeRecomendation");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.hTRecomnd.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.hTRecomnd.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.hTRecomnd.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Hold Time Recomendation"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.hTRecomnd.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.hTRecomnd.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "HoldTimeRecomendation", attrList);
                        }
                    }

                    if (basicInfo.propYield != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("ProposedYield");
                        if (attrNode != null && attrNode.Count > 0)
                        {
                            attrNode[0].Attributes["Name"].Value = basicInfo.propYield.Name;
                            attrNode[0].Attributes["Description"].Value = basicInfo.propYield.Description;
                            attrNode[0].Attributes["Value"].Value = insertBR(basicInfo.propYield.value);
                        }
                        else
                        {
                            attrList.Clear();
                            attrList.Add(new KeyValuePair<string, string>("Name", "Proposed Yield"));
                            attrList.Add(new KeyValuePair<string, string>("Description", basicInfo.propYield.Description));
                            attrList.Add(new KeyValuePair<string, string>("Value", insertBR(basicInfo.propYield.value)));
                            writeRootAttributes(xDoc.GetElementsByTagName("ProductInformation")[0], "ProposedYield", attrList);
                        }
                    }

                    if (basicInfo.splIinst != null)
                    {
                        // Special instructions are replaced as a whole. All children of the first
                        // SpecialInstruction element are removed, then one Instruction element is
                        // appended for each entry with non-null Text, each with class "checklist"
                        // and Value "False". The SpecialInstruction element must already exist.
                        attrNode = xDoc.GetElementsByTagName("SpecialInstruction");
                        attrList.Clear();
                        int counter = 0;
                        // Children are removed from the front until none remain, because removing
                        // while looping over ChildNodes would skip nodes.
                        while (attrNode[0].ChildNodes.Count > 0)
                        {
                            attrNode[0].RemoveChild(attrNode[0].ChildNodes[0]);
                        }
                        foreach (SpecialInstruction itemSI in basicInfo.splIinst.SIlist)
                        {
                            if (itemSI != null && itemSI.Text != null)
                            {
                                // The counter advances only for kept entries, so Ids stay
                                // contiguous: entries A, null, B get Ids 1 and 2.
                                counter++;
                                attrList.Add(new KeyValuePair<string, string>("Id", counter.ToString()));
                                attrList.Add(new KeyValuePair<string, string>("Text", insertBR(itemSI.Text)));
                                attrList.Add(new KeyValuePair<string, string>("class", "checklist"));
                                attrList.Add(new KeyValuePair<string, string>("Value", "False"));
                                writeRootAttributes(xDoc.GetElementsByTagName("SpecialInstruction")[0], "Instruction", attrList);
                                attrList.Clear();
                            }
                        }
                    }

                    if (basicInfo.cCtrlPoints != null)
                    {
                        attrNode = xDoc.GetElementsByTagName("CriticalControlPoints");
                        // The first CriticalControlPoints element must already exist and carry an
                        // IsApplicable attribute, because both are used without a check.
                        attrNode[0].Attributes["IsApplicable"].Value = Convert.ToString(basicInfo.cCtrlPoints.IsApplicable);
                        attrList.Clear();
                        int counter = 0;
                        while (attrNode[0].ChildNodes.Count > 0)
                        {
                            attrNode[0].RemoveChild(attrNode[0].ChildNodes[0]);
                        }
                        foreach (CriticalControlPoint itemSI in basicInfo.cCtrlPoints.cPlist)
                        {
                            // A point is written only when all four fields are non-null; a point
                            // missing any of them is dropped.
                            if (itemSI != null &&
                                    itemSI.justification != null &&
                                    itemSI.parameter != null
                                    && itemSI.riskFactor != null
                                    && itemSI.step != null)
                            {
                                counter++;
                                attrList.Add(new KeyValuePair<string, string>("Id", counter.ToString()));
                                attrList.Add(new KeyValuePair<string, string>("Step", itemSI.step));
                                attrList.Add(new KeyValuePair<string, string>("Parameter", itemSI.parameter));
                                attrList.Add(new KeyValuePair<string, string>("Justification", itemSI.justification));
                                attrList.Add(new KeyValuePair<string, string>("RiskFactor", itemSI.riskFactor));
                                writeRootAttributes(xDoc.GetElementsByTagName("CriticalControlPoints")[0], "Point", attrList);
                                attrList.Clear();
                            }
                        }
                    }
                    else
                    {
                        // A Root save without control points clears any existing points, but only
                        // when the element exists.
                        attrNode = xDoc.GetElementsByTagName("CriticalControlPoints");
                        attrList.Clear();
                        int counter = 0;

                        if (attrNode != null && attrNode.Count > 0)
                        {
                            while (attrNode[0].ChildNodes.Count > 0)
                            {
                                attrNode[0].RemoveChild(attrNode[0].ChildNodes[0]);
                            }
                        }
                    }
                }
                // One save covers all three types. If an exception happens earlier nothing more is
                // saved here, although a Root edit may already have saved the name change.
                xDoc.Save(fileName);
            }
            catch (Exception ex)
            {
                Logger.writeException(ex.Message, ex.StackTrace, "");
                throw;
            }
        }
        #endregion

        #region Save Parameter, Input, Output,Equipments
        /// <summary>
        /// Get the last stage id of the manufacturing processes
        /// </summary>
        /// <returns></returns>
        public static int getMaxProcStageID()
        {
            // Walks four levels below the first MasterRecipe, which is the depth of processes
            // placed directly under procedures. It returns the STAGE_ID of the last
            // ManufacturingProcess found there, or 0 when there is none. Because the convert
            // methods number nodes in rising pre-order, that last value is also the largest at
            // that depth.
            int value = 0;
            XmlNodeList moRootNodes = xDoc.GetElementsByTagName("MasterRecipe");
            foreach (XmlNode node in moRootNodes[0].ChildNodes)
            {
                foreach (XmlNode childNodes in node.ChildNodes)
                {
                    foreach (XmlNode childnode in childNodes.ChildNodes)
                    {
                        foreach (XmlNode procNode in childnode.ChildNodes)
                        {
                            if (procNode.Name == "ManufacturingProcess" && procNode.Attributes["STAGE_ID"] != null)
                            {
                                value = Convert.ToInt32(procNode.Attributes["STAGE_ID"].Value);
                            }
                        }
                    }
                }
            }
            return value;
        }
        #endregion

        #region XmlData utility functions
        /// <summary>
        /// Save all attributes for elements which are added at second level
        /// </summary>
        /// <param name="xmlList"></param>
        /// <param name="ElementName"></param>
        /// <param name="paramList"></param>
        public static void writeRootAttributes(XmlNode xmlList, string ElementName, List<KeyValuePair<string, string>> paramList)
        {
            // Appends a new element named ElementName as the last child of xmlList, with the
            // attributes in list order; keys must be distinct or the writer throws. A
            // ManufacturingProcess also gets an empty Equipments child. WriteEndElement closes
            // that child, and disposing the writer closes the outer element and commits the
            // insert, so the using block is required.
            using (XmlWriter writer = xmlList.CreateNavigator().AppendChild())
            {
                writer.WriteStartElement(ElementName);
                foreach (KeyValuePair<string, string> item in paramList)
                {
                    writer.WriteAttributeString(item.Key, item.Value);
                }
                if (ElementName == "ManufacturingProcess")
                {
                    writer.WriteStartElement("Equipments");
                }
                writer.WriteEndElement();
            }
        }

        public static void writeRootAttributesCritical(XmlNode xmlList, string ElementName, List<KeyValuePair<string, string>> paramList)
        {
            // Works like writeRootAttributes, but never adds an Equipments child.
            using (XmlWriter writer = xmlList.CreateNavigator().AppendChild())
            {
                writer.WriteStartElement(ElementName);
                foreach (KeyValuePair<string, string> item in paramList)
                {
                    writer.WriteAttributeString(item.Key, item.Value);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Check if xmlAttribute is Null
        /// </summary>
        /// <param name="xmlAttribute"></param>
        /// <returns></returns>
        public static string checkAttribute(XmlAttribute xmlAttribute)
        {
            // Turns a missing attribute into an empty string, so callers can read optional
            // attributes without null checks.
            if (xmlAttribute == null)
                return "";
            return xmlAttribute.Value;
        }
        /// <summary>
        /// Extract Id from String and replace with proper values
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ExtractFromString(string text)
        {
            // Replaces each <<Id>> token with the text SearchbyId builds for it and strips the
            // OP_I_MFR_ prefix from the result; tokens with no match stay as they are. The input
            // is HTML-decoded first, so encoded tokens such as &lt;&lt;I01&gt;&gt; are found.
            text = htmlDecode(text);
            string invisible = htmlDecode(text);
            try
            {
                string startString = "<<";

                string endString = ">>";
                string nameSearch = "";

                List<string> strList = new List<string>();
                int completeLength = 0;
                int incompleteLenght = 0;
                bool end = false;
                while (!end)
                {
                    // Scans left to right: it finds the first "<<" and the first ">>" in the rest
                    // of the text, handles that token, then drops everything up to and including
                    // that ">>". A ">>" before "<<", or an empty token "<<>>", makes Substring
                    // throw; the catch then returns the replacements made so far.
                    completeLength = text.IndexOf(startString);
                    incompleteLenght = text.IndexOf(endString);

                    if (completeLength != -1 && incompleteLenght != -1)
                    {
                        strList.Add(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length));
                        nameSearch = SearchbyId(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length));
                        if (nameSearch != string.Empty && nameSearch != "" && nameSearch != null)
                        {
                            // Replace works on the whole result, so every copy of the same token
                            // is replaced at once.
                            invisible = invisible.Replace("<<" + text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length) + ">>", (nameSearch.Contains("OP_I_MFR_") ? nameSearch.Replace("OP_I_MFR_", "") : nameSearch));
                        }
                        text = text.Substring(incompleteLenght + endString.Length);
                    }
                    else
                    {
                        end = true;
                    }
                }
            }
            catch (Exception ex)
            {
                return invisible;
            }
            return invisible;
        }

        /// <summary>
        /// Does the same token replacement as ExtractFromString, but resolves ids with
        /// searchIDProcessDetails against the given PLM_STAGE_ID instead of the session's current
        /// stage. When the session xDoc is null, the xDocs argument is searched instead, so a
        /// caller can pass a document that is not held in the session.
        /// </summary>
        public static string ExtractProcessDetails(string text, string PLM_STAGE_ID, XmlDocument xDocs = null)
        {
            text = htmlDecode(text);
            string invisible = htmlDecode(text);
            string startString = "<<";

            string endString = ">>";
            string nameSearch = "";

            List<string> strList = new List<string>();
            int completeLength = 0;
            int incompleteLenght = 0;
            bool end = false;
            try
            {
                while (!end)
                {
                    completeLength = text.IndexOf(startString);
                    incompleteLenght = text.IndexOf(endString);

                    if (completeLength != -1 && incompleteLenght != -1)
                    {
                        strList.Add(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length));
                        if (xDoc == null)
                            nameSearch = searchIDProcessDetails(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length), PLM_STAGE_ID, xDocs);
                        else
                            nameSearch = searchIDProcessDetails(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length), PLM_STAGE_ID, null);
                        if (nameSearch != string.Empty && nameSearch != "" && nameSearch != null)
                        {
                            invisible = invisible.Replace("<<" + text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length) + ">>", (nameSearch.Contains("OP_I_MFR_") ? nameSearch.Replace("OP_I_MFR_", "") : nameSearch));
                        }
                        text = text.Substring(incompleteLenght + endString.Length);
                    }
                    else
                    {
                        end = true;
                    }
                }
            }
            catch (Exception ex)
            {
                return invisible;
            }
            return invisible;
        }
        /// <summary>
        /// Extract In Process Control Data
        /// </summary>
        /// <param name="text"></param>
        /// <param name="PLM_STAGE_ID"></param>
        /// <returns></returns>
        public static string ExtractInprocess(string text, string PLM_STAGE_ID, XmlDocument xDocs = null)
        {
            // Builds a list of in-process-control parameter names that the text refers to. Only
            // tokens whose id starts with "p" or "P" are looked up. Each hit has the OP_I_MFR_
            // prefix removed, is HTML-encoded and gets "," after it. Unlike the other extractors
            // the text is not decoded first and there is no catch, so an empty token "<<>>" makes
            // Substring throw.
            List<string> final = new List<string>();
            List<string> lista = new List<string>();
            string startString = "<<";

            string endString = ">>";
            string nameSearch = "";

            List<string> strList = new List<string>();
            int completeLength = 0;
            int incompleteLenght = 0;
            bool end = false;

            while (!end)
            {
                completeLength = text.IndexOf(startString);
                incompleteLenght = text.IndexOf(endString);

                if (completeLength != -1 && incompleteLenght != -1)
                {
                    if (text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length).Substring(0, 1).ToLower() == ("p"))
                    {
                        strList.Add(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length));
                        if (xDoc == null)
                            nameSearch = SearchbyIdInProcess(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length), PLM_STAGE_ID, xDocs);
                        else
                            nameSearch = SearchbyIdInProcess(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length), PLM_STAGE_ID, null);
                        if (nameSearch != string.Empty && nameSearch != "" && nameSearch != null)
                        {
                            final.Add((nameSearch.Contains("OP_I_MFR_") ? HttpUtility.HtmlEncode(nameSearch.Replace("OP_I_MFR_", "")) : HttpUtility.HtmlEncode(nameSearch)) + ",");
                        }
                    }
                    text = text.Substring(incompleteLenght + endString.Length);
                }
                else
                {
                    end = true;
                }
            }

            // Returns an empty string when nothing matched; otherwise the trailing comma is kept,
            // as in "A,B,".
            return final != null && final.Count > 0 ? string.Join("", final) : "";
        }
        /// <summary>
        /// Add Space and parse out to format for readability
        /// </summary>
        /// <param name="text"></param>
        /// <param name="startString"></param>
        /// <param name="endString"></param>
        /// <returns></returns>
        public static string AddSpace(string text, string startString, string endString)
        {
            // Inserts "<br>" after every 140 characters of each span between startString and
            // endString. A 300-character span becomes 140 characters, "<br>", 140 characters,
            // "<br>", then the last 20. A span of exactly 280 characters ends with "<br>". The
            // shorter tail is taken when Substring throws ArgumentOutOfRangeException.
            string invisible = text;
            string wrapped = string.Empty;
            string strFormatted = text;
            int start = 0;
            int end = 0;
            bool endNow = false;

            while (!endNow)
            {
                start = text.IndexOf(startString);
                end = text.IndexOf(endString);

                if (start != -1 && end != -1)
                {
                    invisible = text.Substring(start + startString.Length, end - start - startString.Length);
                    wrapped = string.Empty;
                    int j = 0;
                    while (j < invisible.Length)
                    {
                        try
                        {
                            wrapped = wrapped + invisible.Substring(j, 140) + "<br>";
                            j = j + 140;
                        }
                        catch (Exception ex)
                        {
                            wrapped = wrapped + invisible.Substring(j, (invisible.Length - j));
                            j = j + 140;
                        }
                    }
                    // The replacement is applied to the untouched copy, so every identical span in
                    // the text is wrapped at once.
                    strFormatted = strFormatted.Replace(startString + text.Substring(start + startString.Length, end - start - startString.Length) + endString, startString + wrapped + endString);
                    text = text.Substring(end + endString.Length);
                }
                else
                {
                    endNow = true;
                }
            }
            return strFormatted;
        }
        /// <summary>
        /// Extract string in the form of lIst between 2 sub-strings including start and end strings
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<string> ExtractFromString(string text, string startString, string endString)
        {
            // Returns the HTML-decoded content of each start/end pair in order, without the
            // markers. Null or empty text gives an empty list.
            List<string> strList = new List<string>();
            int completeLength = 0;
            int incompleteLenght = 0;
            bool end = false;
            if (text != null && text != string.Empty)
            {
                while (!end)
                {
                    completeLength = text.IndexOf(startString);
                    incompleteLenght = text.IndexOf(endString);

                    if (completeLength != -1 && incompleteLenght != -1)
                    {
                        strList.Add(HttpUtility.HtmlDecode(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length)));
                        text = text.Substring(incompleteLenght + endString.Length);
                    }
                    else
                    {
                        end = true;
                    }
                }
            }
            return strList;
        }
        /// <summary>
        /// Extract and delete string between 2 sub-strings including start and end strings
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ExtractDeleteFromString(string text, string startString, string endString)
        {
            // Removes every span from startString to endString, markers included, so
            // "a<<x>>b<<y>>c" with "<<" and ">>" gives "abc". Null text is returned as null.
            string invisible = text;
            int completeLength = 0;
            int incompleteLenght = 0;
            bool end = false;
            if (text != null && text != string.Empty)
            {
                while (!end)
                {
                    completeLength = text.IndexOf(startString);
                    incompleteLenght = text.IndexOf(endString);

                    if (completeLength != -1 && incompleteLenght != -1)
                    {
                        invisible = invisible.Replace(text.Substring(completeLength, incompleteLenght + endString.Length - completeLength), "");
                        text = text.Substring(incompleteLenght + endString.Length);
                    }
                    else
                    {
                        end = true;
                    }
                }
            }
            return invisible;
        }
        /// <summary>
        /// Extract and delete string between 2 sub-strings including start and end strings, and also identify Keys which must be deleted
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ExtractDeleteFromString(string text, string startString, string endString, string strDeleteKey)
        {
            // Decodes the text, then removes only the tokens whose content equals strDeleteKey
            // exactly, so "x <<I01>> y <<I02>>" with key "I02" gives "x <<I01>> y ". The removed
            // text is always built with "<<" and ">>", whatever startString and endString are.
            text = HttpUtility.HtmlDecode(text);
            List<string> strList = new List<string>();
            string invisible = text;
            int completeLength = 0;
            int incompleteLenght = 0;
            bool end = false;
            if (text != null && text != string.Empty)
            {
                while (!end)
                {
                    completeLength = text.IndexOf(startString);
                    incompleteLenght = text.IndexOf(endString);

                    if (completeLength != -1 && incompleteLenght != -1)
                    {
                        string listKey = HttpUtility.HtmlDecode(text.Substring(completeLength + startString.Length, incompleteLenght - completeLength - startString.Length));
                        if (listKey == strDeleteKey)
                        {
                            strList.Add("<<" + listKey + ">>");
                        }
                        text = text.Substring(incompleteLenght + endString.Length);
                    }
                    else
                    {
                        end = true;
                    }
                }
                if (strList != null && strList.Count > 0)
                {
                    foreach (string single in strList)
                    {
                        invisible = invisible.Replace(single, "");
                    }
                }
            }

            return invisible;
        }
        /// <summary>
        /// Get the combination of Id Value from Input and parameter
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string SearchbyId(string Id)
        {
            var dbItem = "";
            XmlNodeList list;
            XmlNode searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(Id) + "]");
            string value = "";
            switch (Id.Substring(0, 1))
            {
                case "I":
                    // Builds the first child's Value, a space, its UOM, two spaces, then the
                    // node's Name, so "10", "mg" and "Salt" give "10 mg  Salt". The result is
                    // empty when no node matches or the first child has no Value.
                    value = (searchNode != null && searchNode.ChildNodes[0].Attributes["Value"] != null) ?
                            searchNode.ChildNodes[0].Attributes["Value"].Value + " " + searchNode.ChildNodes[0].Attributes["UOM"].Value + "  " + searchNode.Attributes["Name"].Value
                            : string.Empty;
                    break;
                case "P":
                    XmlNode ProcessNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                    if (ProcessNode != null)
                    {
                        foreach (XmlNode ParamNode in ProcessNode.ChildNodes)
                        {
                            if (ParamNode.Name == "Parameter" && ParamNode.Attributes["Id"] != null && ParamNode.Attributes["Id"].Value == Id)
                            {
                                if (ParamNode.Attributes["ValueType"] != null)
                                {
                                    // A VALUE type gives "Name : Target UOM". Otherwise a
                                    // non-empty Target gives "Name : Target (Min to Max) UOM", so
                                    // Temp, 25, 20, 30 and C give "Temp : 25 (20 to 30) C".
                                    // Without a Target it gives "Name : Min to Max UOM". A
                                    // parameter with no ValueType yields an empty string.
                                    if (ParamNode.Attributes["ValueType"].Value == "VALUE")
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Target"].Value + " " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                    else if (ParamNode.Attributes["Target"] != null && ParamNode.Attributes["Target"].Value != null && ParamNode.Attributes["Target"].Value != string.Empty)
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Target"].Value + " (" + ParamNode.Attributes["Min"].Value + " to " + ParamNode.Attributes["Max"].Value + ") " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                    else
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Min"].Value + " to " + ParamNode.Attributes["Max"].Value + " " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "E":
                    XmlNode paramList = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                    if (paramList != null)
                    {
                        foreach (XmlNode childNode in paramList.ChildNodes)// Equipment Details
                        {
                            if (childNode.Name == "Equipments")
                            {
                                foreach (XmlNode node in childNode.ChildNodes)
                                {
                                    if (node.Attributes["Id"] != null && node.Attributes["Id"].Value == Id)
                                    {
                                        // Only direct children of Equipments under the stage node
                                        // are checked. The break ends the inner loop at the first
                                        // match.
                                        value = node.Attributes["Name"].Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "W":
                case "O":
                    // Gives the matching output's Name. If the output has a QtyBatch child, the
                    // text becomes "Value UOM Name". Every child of Outputs must carry an Id
                    // attribute, because the comparison reads it without a check.
                    value = string.Empty;
                    list = xDoc.GetElementsByTagName("Outputs");
                    foreach (XmlNode item in list[0].ChildNodes)
                    {
                        if (item.Attributes["Id"].Value == Id)
                        {
                            value = item.Attributes["Name"] != null ? item.Attributes["Name"].Value : "";
                            foreach (XmlNode chld in item.ChildNodes)
                            {
                                if (chld.Name == "QtyBatch")
                                {
                                    value = (chld.Attributes["Value"] != null ? chld.Attributes["Value"].Value : "") +
                                            " " + (chld.Attributes["UOM"] != null ? chld.Attributes["UOM"].Value : "") +
                                            " " + value;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }


            return value;
        }
        /// <summary>
        /// Get the combination of Id Value from Input and parameter for replacing in process details
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static string searchIDProcessDetails(string Id, string PLM_STAGE_ID, XmlDocument xDocs = null)
        {
            // Follows the same letter rules and text formats as SearchbyId, but P and E ids are
            // searched under the given PLM_STAGE_ID. The session xDoc is used whenever it is
            // loaded, and xDocs only when it is null.
            var dbItem = "";
            XmlNodeList list;
            XmlNode searchNode = null;
            if (xDoc == null)
                searchNode = xDocs.SelectSingleNode("//*[@Id=" + xpathLiteral(Id) + "]");
            else
                searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(Id) + "]");
            string value = "";
            switch (Id.Substring(0, 1))
            {
                case "I":
                    value = (searchNode != null && searchNode.ChildNodes[0].Attributes["Value"] != null) ?
                            searchNode.ChildNodes[0].Attributes["Value"].Value + " " + searchNode.ChildNodes[0].Attributes["UOM"].Value + "  " + searchNode.Attributes["Name"].Value
                            : string.Empty;
                    break;
                case "P":
                    XmlNode ProcessNode = null;
                    if (xDoc != null)
                        ProcessNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]");
                    else
                        ProcessNode = xDocs.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]");

                    if (ProcessNode != null)
                    {
                        foreach (XmlNode ParamNode in ProcessNode.ChildNodes)
                        {
                            if (ParamNode.Name == "Parameter" && ParamNode.Attributes["Id"] != null && ParamNode.Attributes["Id"].Value == Id)
                            {
                                if (ParamNode.Attributes["ValueType"] != null)
                                {
                                    if (ParamNode.Attributes["ValueType"].Value == "VALUE")
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Target"].Value + " " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                    else if (ParamNode.Attributes["Target"] != null && ParamNode.Attributes["Target"].Value != null && ParamNode.Attributes["Target"].Value != string.Empty)
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Target"].Value + " (" + ParamNode.Attributes["Min"].Value + " to " + ParamNode.Attributes["Max"].Value + ") " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                    else
                                    {
                                        value = ParamNode.Attributes["Name"].Value + " : " + ParamNode.Attributes["Min"].Value + " to " + ParamNode.Attributes["Max"].Value + " " + ParamNode.Attributes["UOM"].Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "E":
                    XmlNode paramList = null;
                    if (xDoc == null)
                        paramList = xDocs.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]");
                    else
                        paramList = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]");
                    if (paramList != null)
                    {
                        foreach (XmlNode childNode in paramList.ChildNodes)// Equipment Details
                        {
                            if (childNode.Name == "Equipments")
                            {
                                foreach (XmlNode node in childNode.ChildNodes)
                                {
                                    if (node.Attributes["Id"] != null && node.Attributes["Id"].Value == Id)
                                    {
                                        value = node.Attributes["Name"].Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "W":
                case "O":
                    value = string.Empty;
                    if (xDoc == null)
                        list = xDocs.GetElementsByTagName("Outputs");
                    else
                        list = xDoc.GetElementsByTagName("Outputs");
                    foreach (XmlNode item in list[0].ChildNodes)
                    {
                        if (item.Attributes["Id"].Value == Id)
                        {
                            value = item.Attributes["Name"] != null ? item.Attributes["Name"].Value : "";
                            foreach (XmlNode chld in item.ChildNodes)
                            {
                                if (chld.Name == "QtyBatch")
                                {
                                    value = (chld.Attributes["Value"] != null ? chld.Attributes["Value"].Value : "") +
                                            " " + (chld.Attributes["UOM"] != null ? chld.Attributes["UOM"].Value : "") +
                                            " " + value;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }


            return value;
        }
     public static string SearchbyIdInProcess(string Id, string PLM_STAGE_ID, XmlDocument xDocs = null)
        {
            // Returns the Name of the Parameter with this Id directly under the stage node, but
            // only when its InProcessControl attribute converts to true; anything else gives an
            // empty string. Convert.ToBoolean accepts only "true" or "false" in any letter case
            // and throws on other text.
            string value = "";
         
            XmlNode ProcessNode = xDoc==null? xDocs.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]"): xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(PLM_STAGE_ID) + "]");
            if (ProcessNode != null)
            {
                foreach (XmlNode ParamNode in ProcessNode.ChildNodes)
                {
                    if (ParamNode.Name == "Parameter" && ParamNode.Attributes["Id"] != null && ParamNode.Attributes["Id"].Value == Id
                        && ParamNode.Attributes["InProcessControl"] != null && ParamNode.Attributes["InProcessControl"].Value != null
                        && Convert.ToBoolean(ParamNode.Attributes["InProcessControl"].Value))
                    {
                        value = ParamNode.Attributes["Name"].Value;
                        break;
                    }
                    
                    }

                }
            return value;
        }

        /// <summary>
        /// Get stage values in plain list
        /// </summary>
        /// <returns></returns>
        public static string getStageValue(int count,string stageNo)
        {
            // Repeats stageNo count times, joined by commas, so (3, "2") gives "2,2,2". A count of
            // 0 or less gives an empty string.
            string value = string.Empty;
            for (int i = 0; i < count; i++)
            {
                value = value  + stageNo + ",";
            }

            return value != null && value != string.Empty ? value.Substring(0, value.Length - 1 ) : "";
        }
        /// <summary>
        /// Get stage values in plain list
        /// </summary>
        /// <param name="inpList">input id</param>
        /// <returns></returns>
        public static string getStageValue(string inpList)
        {
            string value = string.Empty;
            XmlNode searchNode=null;
            // Returns the ANumber of the element with this Id when the id starts with "I" and the
            // element is neither a Parameter nor an Equipment; otherwise it returns an empty
            // string. Such an element must carry ANumber.
            searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(inpList) + "]");
            if (searchNode != null && searchNode.Name != "Parameter" && searchNode.Name != "Equipment" && inpList.Substring(0, 1) == "I")
            {
                value = value + searchNode.Attributes["ANumber"].Value + ",";
            }
           

            return value != null && value != string.Empty ? value.Substring(0, value.Length - 1) : "";
        }
        /// <summary>
        /// Get Stage Values of Output in plain list
        /// </summary>
        /// <param name="outList">Output reference list</param>
        /// <returns></returns>
        public static string getOutputValue(List<string> outList)
        {
            // Joins, in list order, the STAGE_ID of each listed id that starts with W or O and
            // exists in xDoc. For example, W01, X9 and O02 give "3,5" when those two outputs have
            // STAGE_ID 3 and 5. Each element found must carry STAGE_ID.
            string value = "";
            XmlNode searchNode = null;
            for (int i = 0; i < outList.Count; i++)
            {
                searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(outList[i]) + "]");
                if ((searchNode != null && outList[i].Substring(0, 1) == "W") || (searchNode != null && outList[i].Substring(0, 1) == "O"))
                {
                    value = value + searchNode.Attributes["STAGE_ID"].Value + ",";
                }
            };


            return value != null && value != string.Empty ? value.Substring(0, value.Length - 1) : "";
        }
        /// <summary>
        /// Get Stage Values of Output in plain list
        /// </summary>
        /// <param name="outList">output list</param>
        /// <returns></returns>
        public static string getOutputValue(string outList)
        {
            // Single-id form of getOutputValue. It returns that output's STAGE_ID, or an empty
            // string when the id does not start with W or O or is not found.
            string value = "";
            XmlNode searchNode = null;
             searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(outList) + "]");
            if ((searchNode != null && outList.Substring(0, 1) == "W") || (searchNode != null && outList.Substring(0, 1) == "O"))
            {
                value = value + searchNode.Attributes["STAGE_ID"].Value + ",";
            }

            return value != null && value != string.Empty ? value.Substring(0, value.Length - 1) : "";
        }
        /// <summary>
        /// Check if xmlNode exsists with id
        /// </summary>
        /// <returns></returns>
        public static bool checkExsist(XmlNode xmlParamNode, string id,string attrValue)
        {
            // Returns true when any direct child has an Id attribute and its attrValue attribute
            // equals id. A child that has Id must also have attrValue, because that attribute is
            // read without a check.
            foreach (XmlNode itemNode in xmlParamNode.ChildNodes)
            {
                if (itemNode.Attributes["Id"] != null && itemNode.Attributes[attrValue].Value == id)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Get the Functional category values and convert to comma delimited format 
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string getOutputFuncValue(List<string> list)
        {
            // Joins, in list order, the FuncCategory of each listed id found anywhere in xDoc; ids
            // that are not found are skipped. Each element found must carry FuncCategory.
            string value = string.Empty;
            XmlNode searchNode = null;
            for (int i = 0; i < list.Count; i++)
            {
                searchNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(list[i]) + "]");
                if (searchNode != null)
                {
                    value = value + searchNode.Attributes["FuncCategory"].Value + ",";
                }
            };
            return value == string.Empty ? value : value.Substring(0, value.Length - 1);
        }
        /// <summary>
        /// Get List from input parameters in xml File
        /// </summary>
        /// <returns></returns>
        public static List<Input> getInputList()
        {
            // Collects the inputs used by the current stage. It takes the InputRefs of the last
            // Parameter under the stage node that has them; earlier ones are replaced, not merged.
            // The refs are split on commas and de-duplicated, so "I01,I02,I01" gives I01 and I02.
            // Each id is then looked up anywhere in xDoc and copied into an Input with its
            // quantity children.
            List<Input> finalList = new List<Input>();
            XmlNode moOpNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
            string[] complete = null;
            Input newInput = null;
            // Search and split relevant nodes //
            foreach (XmlNode childnode in moOpNode.ChildNodes)
            {
                if (childnode.Name == "Parameter" && childnode.Attributes["InputRefs"] != null)
                {
                    // RemoveEmptyEntries drops the blanks left by doubled or trailing commas, so
                    // "I01,,I02," still gives two ids.
                    complete = childnode.Attributes["InputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            #region Get from main node
            if (complete != null && complete.Length > 0)
            {
                complete = complete.Distinct().ToArray();
                //Iterate and retrieve the list//
                foreach (string item in complete)
                {
                    moOpNode = xDoc.SelectSingleNode("//*[@Id=" + xpathLiteral(item) + "]");
                    if (moOpNode != null)
                    {
                        newInput = new Input();
                        newInput.Id = moOpNode.Attributes["Id"] != null ? moOpNode.Attributes["Id"].Value : "";
                        newInput.ANumber = moOpNode.Attributes["ANumber"] != null ? moOpNode.Attributes["ANumber"].Value : "";
                        newInput.Description = moOpNode.Attributes["Description"] != null ? moOpNode.Attributes["Description"].Value : "";
                        newInput.FuncCategory = moOpNode.Attributes["FuncCategory"] != null ? moOpNode.Attributes["FuncCategory"].Value : "";
                        newInput.Type = moOpNode.Attributes["Type"] != null ? moOpNode.Attributes["Type"].Value : "";
                        newInput.IIGListed = moOpNode.Attributes["IIGListed"] != null ? Convert.ToBoolean(moOpNode.Attributes["IIGListed"].Value) : false;
                        newInput.AlternateGroup = moOpNode.Attributes["AlternateGroup"] != null ? moOpNode.Attributes["AlternateGroup"].Value : "";
                        newInput.Priority = moOpNode.Attributes["Priority"] != null ? moOpNode.Attributes["Priority"].Value : "";
                        newInput.PriorityText = moOpNode.Attributes["PriorityText"] != null ? moOpNode.Attributes["PriorityText"].Value : "";
                        newInput.OutputRefId = moOpNode.Attributes["OutputRefId"] != null ? moOpNode.Attributes["OutputRefId"].Value : "";
                        newInput.Name = moOpNode.Attributes["Name"] != null ? moOpNode.Attributes["Name"].Value : "";
                        newInput.Source = moOpNode.Attributes["Source"] != null ? moOpNode.Attributes["Source"].Value : "";
                        newInput.QtBatch = null;
                        newInput.QTUnit = null;
                        foreach (XmlNode chldnode in moOpNode.ChildNodes)
                        {
                            if (chldnode.Name == "QtyBatch")
                            {
                                newInput.QtBatch = new QtyBatch();
                                newInput.QtBatch.Value = chldnode.Attributes["Value"] != null ? chldnode.Attributes["Value"].Value : "";
                                // The unit text is HTML-decoded here, which the output readers do
                                // not do.
                                newInput.QtBatch.UOM = chldnode.Attributes["UOM"] != null ? HttpUtility.HtmlDecode(chldnode.Attributes["UOM"].Value) : "";
                            }
                            else if (chldnode.Name == "QtyUnit")
                            {
                                newInput.QTUnit = new QtyUnit();
                                newInput.QTUnit.Value = chldnode.Attributes["Value"] != null ? chldnode.Attributes["Value"].Value : "";
                                newInput.QTUnit.UOM = chldnode.Attributes["UOM"] != null ? HttpUtility.HtmlDecode(chldnode.Attributes["UOM"].Value) : "";
                            }
                        }
                        finalList.Add(newInput);
                    }
                }
            }
            #endregion
            // Elements without an Id attribute produce an empty Id and are removed before
            // returning.
            finalList.RemoveAll(item => item.Id == "");
            return finalList.Distinct().ToList();
        }
        /// <summary>
        /// Get List of outputs of the current stage in xml File
        /// </summary>
        /// <returns></returns>
        public static List<Output> getOutpuList()
        {
            // Returns each output in the first Outputs element whose STAGE_ID text equals
            // CurrentProcessSession_STAGE_ID. Every child of Outputs must carry STAGE_ID, because
            // the comparison reads it without a check.
            List<Output> finalList = new List<Output>();
            XmlNode moOpNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
            string[] complete = null;
            Output newOutput = null;
            // Search and split relevant nodes //
            foreach (XmlNode childnode in moOpNode.ChildNodes)
            {
                if (childnode.Name == "Parameter" && childnode.Attributes["OutputRefs"] != null)
                {

                    complete = childnode.Attributes["OutputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            #region Get from main node
            XmlNodeList outputList = xDoc.GetElementsByTagName("Outputs");

            foreach (XmlNode chldnode in outputList[0].ChildNodes)
            {
                if (chldnode.Attributes["STAGE_ID"].Value == Data.CurrentProcessSession_STAGE_ID)
                {//Iterate and retrieve the list//
                    newOutput = new Output();
                    newOutput.Id = chldnode.Attributes["Id"] != null ? chldnode.Attributes["Id"].Value : "";
                    newOutput.ANumber = chldnode.Attributes["ANumber"] != null ? chldnode.Attributes["ANumber"].Value : "";
                    newOutput.Description = chldnode.Attributes["Description"] != null ? chldnode.Attributes["Description"].Value : "";
                    newOutput.FuncCategory = chldnode.Attributes["FuncCategory"] != null ? chldnode.Attributes["FuncCategory"].Value : "";
                    newOutput.Type = chldnode.Attributes["Type"] != null ? chldnode.Attributes["Type"].Value : "";
                    newOutput.Name = chldnode.Attributes["Name"] != null ? chldnode.Attributes["Name"].Value : "";
                    newOutput.STAGE_ID = chldnode.Attributes["STAGE_ID"] != null ? chldnode.Attributes["STAGE_ID"].Value : "";
                    newOutput.QtBatch = null;
                    foreach (XmlNode childNode in chldnode.ChildNodes)
                    {
                        if (childNode.Name == "QtyBatch")
                        {
                            newOutput.QtBatch = new QtyBatch();
                            newOutput.QtBatch.Value = childNode.Attributes["Value"] != null ? childNode.Attributes["Value"].Value : "";
                            newOutput.QtBatch.UOM = childNode.Attributes["UOM"] != null ? childNode.Attributes["UOM"].Value : "";
                        }
                    }
                    finalList.Add(newOutput);
                }
            }
            #endregion
            finalList.RemoveAll(item => item.Id == "");
            return finalList.Distinct().ToList();
        }

        public static List<Output> getOutpuListSelected() //filter Outputlist
        {
            // Returns the outputs named in the OutputRefs of the last Parameter under the current
            // stage node, in OutputRefs order. A missing or empty OutputRefs gives an empty list.
            // Every child of the first Outputs element must carry an Id attribute.
            List<Output> finalList = new List<Output>();
            XmlNode moOpNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
            string[] complete = null;
            Output newOutput = null;
            // Search and split relevant nodes //
            foreach (XmlNode childnode in moOpNode.ChildNodes)
            {
                if (childnode.Name == "Parameter" && childnode.Attributes["OutputRefs"] != null)
                {

                    complete = childnode.Attributes["OutputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            #region Get from main node
            XmlNodeList outputList = xDoc.GetElementsByTagName("Outputs");
            if (complete != null && complete.Length > 0)
            {
                foreach (string item in complete)
                {
                    foreach (XmlNode chldnode in outputList[0].ChildNodes)
                    {
                        if (chldnode.Attributes["Id"].Value == item)
                        {
                            //Iterate and retrieve the list//
                            newOutput = new Output();
                            newOutput.Id = chldnode.Attributes["Id"] != null ? chldnode.Attributes["Id"].Value : "";
                            newOutput.ANumber = chldnode.Attributes["ANumber"] != null ? chldnode.Attributes["ANumber"].Value : "";
                            newOutput.Description = chldnode.Attributes["Description"] != null ? chldnode.Attributes["Description"].Value : "";
                            newOutput.FuncCategory = chldnode.Attributes["FuncCategory"] != null ? chldnode.Attributes["FuncCategory"].Value : "";
                            newOutput.Type = chldnode.Attributes["Type"] != null ? chldnode.Attributes["Type"].Value : "";
                            newOutput.Name = chldnode.Attributes["Name"] != null ? chldnode.Attributes["Name"].Value : "";
                            newOutput.STAGE_ID = chldnode.Attributes["STAGE_ID"] != null ? chldnode.Attributes["STAGE_ID"].Value : "";
                            newOutput.QtBatch = null;
                            foreach (XmlNode childNode in chldnode.ChildNodes)
                            {
                                if (childNode.Name == "QtyBatch")
                                {
                                    newOutput.QtBatch = new QtyBatch();
                                    newOutput.QtBatch.Value = childNode.Attributes["Value"] != null ? childNode.Attributes["Value"].Value : "";
                                    newOutput.QtBatch.UOM = childNode.Attributes["UOM"] != null ? childNode.Attributes["UOM"].Value : "";
                                }

                            }
                            finalList.Add(newOutput);
                        }
                    }
                }
                finalList.RemoveAll(item => item.Id == "");
            }
            #endregion

            return finalList.Distinct().ToList();
        }

        public static List<Output> getOutpuListLookup()
        {
            // Returns every child of the first Outputs element as an Output, without STAGE_ID. It
            // returns an empty list when the document has no Outputs element.
            List<Output> finalList = new List<Output>();
            XmlNodeList outputList = xDoc.GetElementsByTagName("Outputs");
            Output newOutput = null;
            #region Get from main node
            if (outputList != null && outputList.Count > 0)
            {
                foreach (XmlNode chldnode in outputList[0].ChildNodes)
                {
                    //Iterate and retrieve the list//
                    newOutput = new Output();
                    newOutput.Id = chldnode.Attributes["Id"] != null ? chldnode.Attributes["Id"].Value : "";
                    newOutput.ANumber = chldnode.Attributes["ANumber"] != null ? chldnode.Attributes["ANumber"].Value : "";
                    newOutput.Description = chldnode.Attributes["Description"] != null ? chldnode.Attributes["Description"].Value : "";
                    newOutput.FuncCategory = chldnode.Attributes["FuncCategory"] != null ? chldnode.Attributes["FuncCategory"].Value : "";
                    newOutput.Type = chldnode.Attributes["Type"] != null ? chldnode.Attributes["Type"].Value : "";
                    newOutput.Name = chldnode.Attributes["Name"] != null ? chldnode.Attributes["Name"].Value : "";
                    newOutput.QtBatch = null;
                    foreach (XmlNode childNode in chldnode.ChildNodes)
                    {
                        if (childNode.Name == "QtyBatch")
                        {
                            newOutput.QtBatch = new QtyBatch();
                            newOutput.QtBatch.Value = childNode.Attributes["Value"] != null ? childNode.Attributes["Value"].Value : "";
                            newOutput.QtBatch.UOM = childNode.Attributes["UOM"] != null ? childNode.Attributes["UOM"].Value : "";
                        }

                    }
                    finalList.Add(newOutput);
                }
            }
            #endregion

            return finalList.Distinct().ToList();
        }


        /// <summary>
        /// Get maximum id
        /// </summary>
        public static string getInputMax()
        {
            // Returns the next input id. It scans the children of every Inputs element, takes the
            // number after the "I0" prefix and returns "I0" plus the largest number plus one, so
            // I01, I07 and I012 give "I013". If a value is already stored and there is no Inputs
            // element, that stored value is incremented instead, so repeated calls keep counting
            // up.
            XmlNodeList inputListNodes = xDoc.GetElementsByTagName("Inputs");
            if (InputMAXID == 0)
            {
                foreach (XmlNode inpNode in inputListNodes)
                {
                    foreach (XmlNode chld in inpNode)
                    {
                        if (chld.Attributes["Id"] != null)
                        {
                            InputMAXID = Math.Max(InputMAXID, Convert.ToInt32(chld.Attributes["Id"].Value.Split(new[] { "I0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()));
                        }
                    }
                }
            }
            else
            {
                if (inputListNodes != null && inputListNodes.Count > 0)
                {
                    InputMAXID = 0;
                    foreach (XmlNode inpNode in inputListNodes)
                    {
                        foreach (XmlNode chld in inpNode)
                        {
                            if (chld.Attributes["Id"] != null)
                            {
                                InputMAXID = Math.Max(InputMAXID, Convert.ToInt32(chld.Attributes["Id"].Value.Split(new[] { "I0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()));
                            }
                        }
                    }
                }
            }
            InputMAXID = InputMAXID + 1;

            return "I0" + InputMAXID.ToString();
        }
        public static string getOutputMax()
        {
            // Each output id is parsed first as "W0" plus a number. When that fails with
            // FormatException it is parsed as "O0" plus a number. The method returns "W0" plus the
            // largest number plus one, so W01, O03 and W02 give "W04", and no outputs gives "W01".
            // An id that fits neither form throws from inside the catch.
            OutputMAXID = 0;
            List<int> values = new List<int>();
            XmlNodeList outputListNodes = xDoc.GetElementsByTagName("Outputs");
            foreach (XmlNode inpNode in outputListNodes)
            {
                foreach (XmlNode chld in inpNode)
                {
                    if (chld.Attributes["Id"] != null)
                    {
                        try
                        {
                            OutputMAXID = Convert.ToInt32(chld.Attributes["Id"].Value.Split(new[] { "W0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                            values.Add(OutputMAXID);
                        }
                        catch (Exception)
                        {
                            OutputMAXID = Convert.ToInt32(chld.Attributes["Id"].Value.Split(new[] { "O0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                            values.Add(OutputMAXID);
                        }

                    }
                }
            }
            if (values != null && values.Count > 0)
            {
                OutputMAXID = values.OrderByDescending(x => x).FirstOrDefault();
            }
            OutputMAXID = OutputMAXID + 1;
            return "W0" + OutputMAXID.ToString();
        }
        public static string getEquipmentMaxID()
        {
            // Takes the number of the last equipment under the current stage's Equipments, in
            // document order rather than by size, and returns "E0" plus that number plus one. E01,
            // E03 and E02 give "E03". Numbering is per stage, because only the current stage node
            // is searched.
            XmlNode moOpNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
            EquipmentMAXID = 0;
            foreach (XmlNode item in moOpNode.ChildNodes)
            {
                if (item.Name == "Equipments")  // Equipment Details
                {
                    foreach (XmlNode n1 in item.ChildNodes)
                    {
                        if (n1.Attributes["Id"] != null)
                        {
                            EquipmentMAXID = Convert.ToInt32(n1.Attributes["Id"].Value.Split(new[] { "E0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                        }
                    }
                }

            }
            EquipmentMAXID = EquipmentMAXID + 1;
            return "E0" + EquipmentMAXID.ToString();
        }
        public static string getParameterMaxID()
        {
            // Uses the same last-one rule for direct Parameter children of the current stage,
            // skipping the two fixed-name parameters OP_I_MFR_INPUT_MATERIALS_STAGE_ID and
            // OP_I_MFR_MATERIAL_LIST. Ids must have the form "P0" plus a number, and any Parameter
            // with an Id must also carry a Name.
            ParameterMAXID = 0;
            XmlNode moOpNode = xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + xpathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
            foreach (XmlNode item in moOpNode.ChildNodes)
            {
                if (item.Name == "Parameter" && item.Attributes["Id"] != null && item.Attributes["Name"].Value != "OP_I_MFR_INPUT_MATERIALS_STAGE_ID" && item.Attributes["Name"].Value != "OP_I_MFR_MATERIAL_LIST")
                {
                    ParameterMAXID = Convert.ToInt32(item.Attributes["Id"].Value.Split(new[] { "P0" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                }
            }
            ParameterMAXID = ParameterMAXID + 1;
            return "P0" + ParameterMAXID.ToString();
        }

        public static string getUOMList()
        {
            // Returns the whole text of FD_UOM.json, HTML-decoded. The JsonFolder setting is
            // joined by plain concatenation, so it must end with a separator.
            string strMessage = string.Empty;
            using (StreamReader sr = System.IO.File.OpenText(ConfigurationManager.AppSettings["JsonFolder"].ToString() + "FD_UOM.json"))
            {
                strMessage = sr.ReadToEnd();
            }

            return HttpUtility.HtmlDecode(strMessage);
        }

        public static void getFunctionCat(ref FuncCategory fCat, ref List<SelectListItem> FuncCat)
        {
            // Fills FuncCat with one unselected item per entry of FD_FunctionCategory.json, using
            // Name as both text and value. fCat is left as it was.
            var lstData = JsonConvert.DeserializeObject<List<FuncCategory>>(System.IO.File.ReadAllText(ConfigurationManager.AppSettings["JsonFolder"].ToString() + "FD_FunctionCategory.json"));
            FuncCat = lstData.ConvertAll(x => new SelectListItem() { Text = x.Name, Value = x.Name, Selected = false });
        }

        public static string getAgileList(string Type, string searchParam)
        {
            // Keeps the Material.json entries whose lower-cased Number or Name contains
            // searchParam, and returns them serialized again. searchParam itself is not
            // lower-cased, so it must be given in lower case to match. Type must be "Input" or
            // "Output" for a file name to be added to the folder path.
            List<OutputListAdd> lstData = null;
            List<OutputListAdd> lstData1 = null;
            string strMessage = string.Empty;
            string path = ConfigurationManager.AppSettings["JsonFolder"].ToString();
            if (Type == "Input" || Type == "Output")
            {
                path = path + "Material.json";
            }

            using (StreamReader sr = System.IO.File.OpenText(path))
            {
                strMessage = sr.ReadToEnd();
            }

            List<OutputListAdd> lstData2 = JsonConvert.DeserializeObject<List<OutputListAdd>>(strMessage);
            lstData2 = lstData2.Where(data => (data.Number.ToLower().IndexOf(searchParam) > -1) || (data.Name.ToLower().IndexOf(searchParam) > -1)).ToList();
            strMessage = JsonConvert.SerializeObject(lstData2);
            return strMessage;
        }

        public static string getAgileList(string Type)
        {
            // Returns catalog JSON for "Equipment", "Input"/"Output" or "Parameter". Parameter
            // text is read into ParameterListAdd objects and serialized again, so only that type's
            // members are kept and the formatting is normalized. Other types keep the raw file
            // text.
            List<OutputListAdd> lstData = null;
            List<OutputListAdd> lstData2 = null;
            string strMessage = string.Empty;
            string path = ConfigurationManager.AppSettings["JsonFolder"].ToString();
            if (Type == "Equipment")
            {
                path = path + "Equipment.json";
            }
            else if (Type == "Input" || Type == "Output")
            {
                path = path + "Material.json";
            }
            else if (Type == "Parameter")
            {
                path = path + "Parameter.json";
            }
            using (StreamReader sr = System.IO.File.OpenText(path))
            {
                strMessage = sr.ReadToEnd();
            }
            if (Type == "Parameter")
            {
                List<ParameterListAdd> lstData1 = JsonConvert.DeserializeObject<List<ParameterListAdd>>(strMessage);
                strMessage = JsonConvert.SerializeObject(lstData1);
            }

            return strMessage;
        }
        public static void WriteHeaders()
        {
            // Copies product header data from details_info.json in the record folder into the
            // working file. It updates the Values of matching ProductInformation children, adds a
            // ManufacturingPlant element when none exists, sets the root MFRName and Version and
            // the MasterRecipe Name, and fills the session header properties. It uses its own
            // XmlDocument rather than xDoc, so xDoc must be reloaded to see these changes.
            bool newPlant = true;
            try
            {
                AgileProductInfo apInfo = null;
                apInfo = JsonConvert.DeserializeObject<AgileProductInfo>(System.IO.File.ReadAllText(folderPath + MFR_NO + "/details_info.json"));
                // A file whose JSON is just null deserializes to null, and the method then changes
                // nothing and raises no error.
                if (apInfo != null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    using (StreamReader oTextReader = new StreamReader(fileName, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        xmlDoc.Load(oTextReader);
                    }

                    XmlNodeList nodeList = xmlDoc.GetElementsByTagName("ProductInformation");
                    if (nodeList != null && nodeList.Count > 0)
                    {
                        foreach (XmlNode item in nodeList[0].ChildNodes)
                        {
                            switch (item.Name)
                            {
                                case "ProductCode":
                                    item.Attributes["Value"].Value = apInfo.Product_Code;
                                    break;
                                case "ProductName":
                                    item.Attributes["Value"].Value = apInfo.Product_Name;
                                    item.Attributes["Name"].Value = "Product Name";
                                    break;
                                case "BatchSize":
                                    item.Attributes["Name"].Value = "Batch Size";
                                    break;
                                case "ProductDescription":
                                    item.Attributes["Value"].Value = apInfo.Product_Description;
                                    break;
                                case "LabelClaim":
                                    item.Attributes["Value"].Value = apInfo.Label_Claim;
                                    break;
                                case "Shelflife":
                                    item.Attributes["Value"].Value = apInfo.Total_Shelf_Life;
                                    break;
                                case "StorageCondition":
                                    item.Attributes["Value"].Value = apInfo.Storage_Condition;
                                    break;
                                case "PharmacopoeialReference":
                                    item.Attributes["Value"].Value = apInfo.Pharmacopoeial_Reference;
                                    break;
                                case "ManufacturingPlant":
                                    newPlant = false;
                                    item.Attributes["Value"].Value = apInfo.Manufacturing_Plant;
                                    break;
                            }

                        }
                        // newPlant is still true only if the loop found no ManufacturingPlant
                        // child, so the element is added at most once.
                        if (newPlant)
                        {
                            using (XmlWriter writer = nodeList[0].CreateNavigator().AppendChild())
                            {
                                writer.WriteStartElement("ManufacturingPlant");
                                writer.WriteAttributeString("Name", "Manufacturing Plant");
                                writer.WriteAttributeString("Value", apInfo.Manufacturing_Plant);
                                writer.WriteAttributeString("Description", "");
                                writer.WriteEndElement();
                            }
                        }
                    }
                    nodeList = xmlDoc.GetElementsByTagName("ns0:MasterFormulationRecord");
                    nodeList[0].Attributes["MFRName"].Value = apInfo.Product_Name;
                    nodeList[0].Attributes["Version"].Value = apInfo.Revision;
                    MFR_NAME = apInfo.Product_Name;
                    TITLE = apInfo.Product_Code + "/" + MFR_NAME;
                    MFRTitle = MFR_NO + " : " + apInfo.Product_Name;
                    MFRRevision = apInfo.Revision;
                    MFRStatus = apInfo.Status;
                    MFR_NEW_NAME = apInfo.MFRNewName;
                    // BatchSize is read from the first BatchSize element, so the file must contain
                    // one.
                    BatchSize = xmlDoc.GetElementsByTagName("BatchSize")[0].Attributes["Value"].Value;
                    // The file is saved twice; the second save adds the MasterRecipe Name.
                    xmlDoc.Save(fileName);
                    nodeList = xmlDoc.GetElementsByTagName("MasterRecipe");
                    nodeList[0].Attributes["Name"].Value = apInfo.Product_Name;
                    xmlDoc.Save(fileName);
                }

            }
            catch (Exception ex)
            {
                Logger.writeException(ex.Message, ex.StackTrace, "");
                // Any failure, including XML or save errors, is reported as a
                // FileNotFoundException whose message is the JSON path, with the original error as
                // its inner exception.
                throw new FileNotFoundException(
                            folderPath + MFR_NO + "/details_info.json",
                            ex);
            }
        }

        public static bool RecursiveFiles(string FolderPath, string MFRNO)
        {
            // Looks only at files directly inside FolderPath + MFRNO and returns true when any
            // file name contains "Final". A null MFRNO returns false, and a missing folder makes
            // GetFiles throw DirectoryNotFoundException.
            bool bRetVal = false;
            if(MFRNO != null)
            {
                DirectoryInfo contents = new DirectoryInfo(FolderPath + MFRNO);
                FileInfo[] files = contents.GetFiles();
                foreach (FileInfo file in files)
                {
                    if (file.Name.Contains("Final"))
                    {
                        bRetVal = true;
                        break;
                    }
                }
            }
            return bRetVal;
        }

        public static string replaceBR(string str)
        {
            // Removes every literal "<br>" and passes null through. It is not the reverse of
            // insertBR, because it does not put the line breaks back.
            if (str == null)
                return str;
            else
                return str.Replace("<br>", "");
        }
        public static string insertBR(string str)
        {
            // Turns each "\r\n" pair into "<br>" and passes null through. A lone "\n" is left
            // unchanged.
            if (str == null)
                return str;
            else
                return str.Replace("\r\n", "<br>");
        }
        public static string htmlDecode(string htmlStr)
        {
            return HttpUtility.HtmlDecode(htmlStr);
        }
        public static string htmlEncode(string htmlStr)
        {
            return HttpUtility.HtmlEncode(htmlStr);
        }
        private static string xpathLiteral(string value)
        {
            // Builds an XPath string literal for value. Text without an apostrophe is
            // single-quoted, and text without a double quote is double-quoted. Text with both
            // becomes concat() of single-quoted pieces, with each apostrophe as a double-quoted
            // piece, so a'b"c becomes concat('a',"'",'b"c'). null becomes the empty literal.
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        #endregion

        public static void removeUnwanted()
        {


            // Deletes BOM entries whose INPUT_ID is no longer named in the InputRefs of any child
            // of any ManufacturingProcess, then saves to fileName. Only the first BOM element is
            // checked. Each of its children must carry BOM_PLM_STAGE_ID, INPUT_ID and StageID, and
            // each process with InputRefs children must carry STAGE_ID and PLM_STAGE_ID.
            XmlNodeList OP_BOM = xDoc.GetElementsByTagName("BOM");
            XmlNodeList mfp = xDoc.GetElementsByTagName("ManufacturingProcess");
            List<deleteBOM> del_BOM = new List<deleteBOM>();
            List<xProcess> xP = new List<xProcess>();
            List<deleteBOM> delbom_list = new List<deleteBOM>();
            if (OP_BOM.Count > 0)
            {
                foreach (XmlNode bom in OP_BOM[0].ChildNodes)
                {
                    deleteBOM del = new deleteBOM();
                    del.BOM_PLM_STAGE_ID = bom.Attributes["BOM_PLM_STAGE_ID"].Value;
                    del.INPUT_ID = bom.Attributes["INPUT_ID"].Value;
                    del.StageID = bom.Attributes["StageID"].Value;
                    del_BOM.Add(del);
                }
            }
            foreach (XmlNode mpNode in mfp)
            {
                foreach (XmlNode pNode in mpNode.ChildNodes)
                {
                    if (pNode.Attributes["InputRefs"] != null && pNode.Attributes["InputRefs"].Value != ""
                        && pNode.Attributes["InputRefs"].Value != null && pNode.Attributes["InputRefs"].Value != string.Empty)
                    {
                        for (int j = 0; j < pNode.Attributes["InputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Length; j++)
                        {
                            xProcess xpr = new xProcess();
                            xpr.STAGE_ID = mpNode.Attributes["STAGE_ID"].Value;
                            xpr.PLM_STAGE_ID = mpNode.Attributes["PLM_STAGE_ID"].Value;
                            xpr.nodeName = pNode.Attributes["InputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)[j];
                            xP.Add(xpr);
                        }
                    }

                }
            }
            bool flag = true;
            for (int i = 0; i < del_BOM.Count; i++)
            {
                deleteBOM del = del_BOM[i];
                flag = true;
                for (int j = 0; j < xP.Count; j++)
                {
                    // Only the input id is compared, so an input still referenced from any stage
                    // keeps all of its BOM entries.
                    if (del.INPUT_ID == xP[j].nodeName)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    delbom_list.Add(del_BOM[i]);
                }
            }
            if (OP_BOM.Count > 0)
            {
                // Removing a child shifts the later ones left, so i is decreased to look at the
                // same position again. The break stops comparing against the node that was just
                // removed.
                for (int i = 0; i < OP_BOM[0].ChildNodes.Count; i++)
                {
                    for (int j = 0; j < delbom_list.Count; j++)
                    {
                        if (OP_BOM[0].ChildNodes[i].Attributes["INPUT_ID"] != null && OP_BOM[0].ChildNodes[i].Attributes["INPUT_ID"].Value != ""
                            && OP_BOM[0].ChildNodes[i].Attributes["StageID"] != null && OP_BOM[0].ChildNodes[i].Attributes["StageID"].Value != ""
                            && OP_BOM[0].ChildNodes[i].Attributes["BOM_PLM_STAGE_ID"] != null && OP_BOM[0].ChildNodes[i].Attributes["BOM_PLM_STAGE_ID"].Value != ""
                            && delbom_list[j].INPUT_ID == OP_BOM[0].ChildNodes[i].Attributes["INPUT_ID"].Value
                            && delbom_list[j].StageID == OP_BOM[0].ChildNodes[i].Attributes["StageID"].Value
                            && delbom_list[j].BOM_PLM_STAGE_ID == OP_BOM[0].ChildNodes[i].Attributes["BOM_PLM_STAGE_ID"].Value)
                        {
                            OP_BOM[0].RemoveChild(OP_BOM[0].ChildNodes[i]);
                            i--;
                            break;
                        }
                    }
                }
            }
            xDoc.Save(fileName);

        }

        public static bool EraseDirectory(string folderPath, bool recursive)
        {
            // Deletes the files in folderPath and, when recursive is true, erases subdirectories
            // depth first. Each directory is then removed, except the session's base folder, which
            // is emptied but kept. Returns false only when the folder does not exist. With
            // recursive false, Directory.Delete throws if subdirectories remain.
            if (!Directory.Exists(folderPath))
                return false;

            foreach (string fileName in Directory.GetFiles(folderPath))
                File.Delete(fileName);

            if (recursive)
            {
                foreach (string subDirectory in Directory.GetDirectories(folderPath))
                    EraseDirectory(subDirectory, recursive);
            }
            // The parameter hides the session property of the same name, so Data.folderPath is
            // needed to reach the base folder. The check is an exact string comparison, so the
            // same folder written another way does not count as the base folder.
            if (folderPath != Data.folderPath)
            {
                Directory.Delete(folderPath);
            }
            return true;
        }
        #endregion
    }
}
