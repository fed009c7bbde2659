/*
 * Loads, edits and deletes one manufacturing stage in the shared XML document held in Data.xDoc,
 * and persists changes to Data.fileName. GetProcess finds a stage by its PLM_STAGE_ID, copies its
 * text, parameters and equipment into an xProcess for the editor, and records that stage in Data's
 * CurrentProcessSession fields. deleteOperation and SaveNodeName act on the stage named by those
 * fields or by the PLM_STAGE_ID the xProcess carries, so GetProcess has to run first. SaveNodeName
 * writes inputs, outputs, parameters, equipment and the process text back in separate phases,
 * saving after each, then rebuilds the material-list parameters from the <<Id>> markers in the
 * text. Deletions also prune BOM items, reference lists and markers in every stage's text.
 * Failures are reported through the SystemException session entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Xml;
using Sellerex.Models;
using Newtonsoft.Json;
using System.Web;
using System.Xml.Linq;
using System.Collections;
using System.Web.Mvc;
using System.Threading.Tasks;
using System.Configuration;

namespace Sellerex.DataLayer
{
    /// <summary>
    /// All members are static and read or write Data.xDoc and Data's static CurrentProcessSession
    /// fields directly, so every caller shares one document and one notion of the current stage.
    /// </summary>
    public class ProcessLayer
    {
        /// <summary>
        /// deleteOperation appends one DeleteNode per call; the list is static, so it is shared by
        /// every request, and nothing in this class removes entries from it.
        /// </summary>
        public static List<DeleteNode> xmlDel = new List<DeleteNode>();

        /// <summary>
        /// Builds an XPath string literal for an arbitrary value so that IDs can be embedded in the
        /// queries below without breaking the expression. XPath 1.0 has no escape character, so the
        /// quote style is chosen to suit the value.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // A null value becomes the empty literal '', which matches only attributes whose value
            // is empty.
            if (value == null) return "''";
            // No apostrophe, so single quotes are enough: ABC becomes 'ABC'.
            if (!value.Contains("'")) return "'" + value + "'";
            // Apostrophe but no double quote, so double quotes are used: O'Brien becomes
            // "O'Brien".
            if (!value.Contains("\"")) return "\"" + value + "\"";
            // Both quote kinds present, so the value is split at each apostrophe and rejoined with
            // concat; a'b"c becomes concat('a', "'", 'b"c'), which evaluates back to a'b"c.
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        public static void ProcessIndex()
        {

            // Clears the error slot that the other methods fill with a stack trace when they fail,
            // so a stale error from an earlier request is not shown again.
            HttpContext.Current.Session["SystemException"] = null;
        }

        /// <summary>
        /// Returns the editor model for the stage whose PLM_STAGE_ID equals ID, with Name as its
        /// title. Besides filling the model, it sets Data.CurrentProcessSession_* to this stage,
        /// which later deleteOperation and SaveNodeName calls depend on. Any failure is caught: the
        /// stack trace goes to the session and the partly filled model is still returned.
        /// </summary>
        public static xProcess GetProcess(string ID, string Name, string nodeName, string rootNodeName)
        {
            // Matches any element anywhere in the document with this PLM_STAGE_ID and takes the
            // first. When nothing matches, node is null and the first attribute read below throws,
            // so the caller gets only the title and empty lists.
            XmlNode node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(ID) + "]");
            
            xProcess rootNode = new xProcess();
            rootNode.title = Name;
            rootNode.Params = new List<Parameter>();
            rootNode.Eqps = new List<Equipment>();
            CurrentProcess currentProc = new CurrentProcess();
            Parameter addParam = null;
            Equipment addEqp = null;
            try
            {
                // The stage element must carry STAGE_ID, PLM_STAGE_ID, Icon and Name attributes; a
                // missing one throws and ends the load at that point.
                rootNode.STAGE_ID = node.Attributes["STAGE_ID"].Value;
                rootNode.PLM_STAGE_ID = node.Attributes["PLM_STAGE_ID"].Value;
                rootNode.Icon = node.Attributes["Icon"].Value;
                // These static fields become the current stage for the whole application;
                // deleteOperation, SaveNodeName's title update and the BOM entries it writes read
                // them back.
                Data.CurrentProcessSession_PLM_STAGE_ID = node.Attributes["PLM_STAGE_ID"].Value;
                Data.CurrentProcessSession_STAGE_ID = node.Attributes["STAGE_ID"].Value;
                Data.CurrentProcessSession_Icon = node.Attributes["Icon"].Value;
                Data.CurrentProcessSession_nodeName = "ManufacturingProcess";
                Data.CurrentProcessSession_title = node.Attributes["Name"].Value;
                foreach (XmlNode xnode1 in node.ChildNodes)
                {
                    if (xnode1.Name == "ProcessDetails")
                    {
                        // textBx1 holds the stored text HTML-decoded for editing, while textBx2 is
                        // whatever Data.ExtractFromString derives from the raw text. In both,
                        // stored <br> tags are turned back into line breaks, reversing the \r\n to
                        // <br> step that SaveNodeName applies on save.
                        rootNode.textBx1 = HttpUtility.HtmlDecode(xnode1.InnerText);
                        rootNode.textBx2 = Data.ExtractFromString(xnode1.InnerText);
                        rootNode.textBx1 = rootNode.textBx1.Replace("<br>", Environment.NewLine);
                        rootNode.textBx2 = HttpUtility.HtmlDecode(rootNode.textBx2.Replace("<br>", Environment.NewLine));
                    }
                    else if (xnode1.Name == "Parameter")
                    {
                        
                        // Only Parameter elements with a Description attribute are shown. The
                        // generated OP_I_MFR_INPUT_MATERIALS_STAGE_ID and OP_I_MFR_MATERIAL_LIST
                        // parameters that SaveNodeName writes have no Description, so they stay
                        // out of the editable list.
                        if ((xnode1 as XmlElement).HasAttribute("Description") )
                        {
                            addParam = new Parameter();
                            addParam.Id = xnode1.Attributes["Id"] != null ? xnode1.Attributes["Id"].Value : "";
                            // Strips the OP_I_MFR_ prefix for display, so OP_I_MFR_TEMP shows as
                            // TEMP; SaveNodeName adds the prefix back when it is missing.
                            addParam.Name = xnode1.Attributes["Name"] != null ? xnode1.Attributes["Name"].Value.Contains("OP_I_MFR_") ? xnode1.Attributes["Name"].Value.Replace("OP_I_MFR_", "") : xnode1.Attributes["Name"].Value : "" ;
                            addParam.Value = xnode1.Attributes["Value"] != null ? xnode1.Attributes["Value"].Value : "";
                            addParam.Description = xnode1.Attributes["Description"] != null ? xnode1.Attributes["Description"].Value : "";
                            // Target and UOM are stored HTML-encoded through Data.htmlEncode in
                            // SaveNodeName and decoded here for display.
                            addParam.Target = xnode1.Attributes["Target"] != null ? Data.htmlDecode(xnode1.Attributes["Target"].Value) : ""; 
                            addParam.Min = xnode1.Attributes["Min"] != null ? xnode1.Attributes["Min"].Value : "";
                            addParam.Max = xnode1.Attributes["Max"] != null ? xnode1.Attributes["Max"].Value : "";
                            addParam.UOM = xnode1.Attributes["UOM"] != null ? Data.htmlDecode(xnode1.Attributes["UOM"].Value) : "";
                            addParam.VType = xnode1.Attributes["ValueType"] != null ? xnode1.Attributes["ValueType"].Value : "";
                            // Both fields start from the same stored ValueType; SaveNodeName
                            // writes only VType back.
                            addParam.VTypeSelected = xnode1.Attributes["ValueType"] != null ? xnode1.Attributes["ValueType"].Value : "";
                            // Convert.ToBoolean accepts only True or False in any letter case; any
                            // other text throws a FormatException, which the catch below absorbs
                            // and which stops loading the rest of the stage.
                            addParam.InProcessControl = xnode1.Attributes["InProcessControl"] != null ? Convert.ToBoolean(xnode1.Attributes["InProcessControl"].Value) : false;
                            rootNode.Params.Add(addParam);
                        }
                    }
                    else if (xnode1.Name == "Equipments")
                    {
                        // Every child of an Equipments element is taken as one equipment row,
                        // whatever its element name.
                        foreach (XmlNode xnode2 in xnode1.ChildNodes)
                        {
                            addEqp = new Equipment();
                            addEqp.Id = xnode2.Attributes["Id"] != null ? xnode2.Attributes["Id"].Value : "";
                            addEqp.Name = xnode2.Attributes["Name"] != null ? Data.htmlDecode(xnode2.Attributes["Name"].Value) : "";
                            addEqp.EQNumber = xnode2.Attributes["EQNumber"] != null ? xnode2.Attributes["EQNumber"].Value : "";
                                
                            rootNode.Eqps.Add(addEqp);
                        }

                    }
                }
                // Inputs and outputs come from Data's lists rather than from this stage element;
                // Outs1 holds Data's selected-output list, which is not padded below.
                rootNode.Inps = Data.getInputList();
                rootNode.Outs = Data.getOutpuList();
                rootNode.Outs1 = Data.getOutpuListSelected();
                // Each grid is padded to 20 rows. With 3 stored parameters, paramDiff is 17 and 17
                // blank rows are added; with 25 stored, Math.Max keeps it at 0 and nothing is
                // added or trimmed.
                var inpDiff = Math.Max(20 - rootNode.Inps.Count, 0);
                var eqpDiff = Math.Max(20 - rootNode.Eqps.Count, 0);
                var paramDiff = Math.Max(20 - rootNode.Params.Count, 0);
                var outDiff = Math.Max(20 - rootNode.Outs.Count, 0);

                // Blank rows carry no Id, and SaveNodeName skips every row whose Id is null or
                // empty, so unused padding is never written to the document.
                for (var i = 0; i < inpDiff; i++)
                {
                    var inp = new Input();
                    rootNode.Inps.Add(inp);
                }
                for (var i = 0; i < eqpDiff; i++)
                {
                    var eqp = new Equipment();
                    rootNode.Eqps.Add(eqp);
                }
                for (var i = 0; i < paramDiff; i++)
                {
                    var param = new Parameter();
                    rootNode.Params.Add(param);
                }
                for (var i = 0; i < outDiff; i++)
                {
                    var output = new Output();
                    rootNode.Outs.Add(output);
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace is kept in the session; the exception message is not
                // recorded.
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
            }
            return rootNode;
        }

        public static string xProcess(xProcess xProc)
        {

            return null;
        }

        /// <summary>
        /// Deletes the node with the given Id and the references to it, then saves the document.
        /// Returns Value SUCCESS with Message type||nodeID, or FAILURE with the exception message.
        /// Which clean-up steps run depends both on the kind of element found with that Id and on
        /// its first letter and the type argument.
        /// </summary>
        public static Results deleteOperation(string nodeID, string type)
        {
            Results res = new Results();
            try
            {
                DeleteNode delObj = new DeleteNode();
                delObj.Id = nodeID;
                delObj.type = type;
                // The request is recorded in xmlDel before any document change, so it is kept even
                // when a later step fails.
                xmlDel.Add(delObj);
                // Set early as the default; the catch overwrites it with FAILURE when any later
                // step throws.
                res.Value = "SUCCESS";

                //delete from BOM if in BOM for deleting inputs and stage
                var bomNodesList = Data.xDoc.GetElementsByTagName("BOM");
                // Any element whose Id matches, searched across the whole document; the first
                // match in document order wins.
                var checkInput = Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(nodeID) + "]");
                var stageCheck = Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(nodeID) + "]");
                var inputID = string.Empty;
                var anumber = string.Empty;
                var inputStageID = string.Empty;
                var stageID = string.Empty;

                if (stageCheck != null && stageCheck.Name != "Input" && stageCheck.Name != "Parameter" && stageCheck.Name != "Equipment")
                {
                    stageID = stageCheck.Attributes["STAGE_ID"].Value;
                }

                // Elements other than Parameter, Equipment and Output are treated as inputs here.
                // They must have Id, ANumber and IN_STAGE_ID attributes, otherwise the read throws
                // and the call ends as FAILURE.
                if (checkInput != null && checkInput.Name != "Parameter" && checkInput.Name != "Equipment" && checkInput.Name != "Output")
                {
                    inputID = checkInput.Attributes["Id"].Value;
                    // The input's ANumber is kept so the OP_I_MFR_MATERIAL_LIST Value can be
                    // pruned further down; for non-input nodes it stays empty.
                    anumber = checkInput.Attributes["ANumber"].Value;
                    inputStageID = checkInput.Attributes["IN_STAGE_ID"].Value;
                    if (inputID != string.Empty)
                    {
                        // Walks the children of the first BOM element and removes each item that
                        // belongs to the current stage and points at this input. An item for the
                        // same input under another StageID is left alone.
                        for (var i = 0; i < bomNodesList[0].ChildNodes.Count; i++)
                        {
                            if (bomNodesList[0].ChildNodes[i].Attributes["StageID"].Value == Data.CurrentProcessSession_STAGE_ID && bomNodesList[0].ChildNodes[i].Attributes["INPUT_ID"].Value == inputID)
                            {
                                bomNodesList[0].ChildNodes[i].ParentNode.RemoveChild(bomNodesList[0].ChildNodes[i]);
                                // Removing a child shifts the later siblings down by one, so the
                                // index is stepped back to recheck the same position.
                                i--;
                            }
                        }
                    }

                }
                if (nodeID != null)
                {
                    // IDs starting with W or O are taken as outputs; matching children of the
                    // first Outputs element that carry a STAGE_ID are removed. An empty nodeID
                    // makes Substring throw, which the catch turns into FAILURE.
                    if (nodeID.Substring(0, 1) == "W" || nodeID.Substring(0, 1) == "O")
                    {
                        var OP_NODE = Data.xDoc.GetElementsByTagName("Outputs");
                        if (OP_NODE != null && OP_NODE.Count > 0)
                        {
                            for (var i = 0; i < OP_NODE[0].ChildNodes.Count; i++)
                            {
                                // The Id attribute is read only after STAGE_ID is found to exist,
                                // so a child with STAGE_ID but no Id throws.
                                if (OP_NODE[0].ChildNodes[i] != null && OP_NODE[0].ChildNodes[i].Attributes["STAGE_ID"] != null && OP_NODE[0].ChildNodes[i].Attributes["Id"].Value == nodeID)
                                {
                                    OP_NODE[0].ChildNodes[i].ParentNode.RemoveChild(OP_NODE[0].ChildNodes[i]);
                                    i--;
                                }
                            }
                        }
                    }
                }


                // The switch uses the type argument, not the element name found above, so the
                // caller's type decides which clean-up runs.
                switch (delObj.type)
                {
                    case "Inputs":
                    case "Output":
                        // Looked up again because the Outputs loop above may already have removed
                        // the element; null is tolerated.
                        var outputNode = Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(delObj.Id) + "]");
                        // Strips the <<Id>> marker from the ProcessDetails of every stage, not
                        // only the current one.
                        deleteOutputRef(delObj.Id, "Output");
                        if (outputNode != null)
                        {
                            outputNode.ParentNode.RemoveChild(outputNode);
                        }
                        // The current stage is resolved from
                        // Data.CurrentProcessSession_PLM_STAGE_ID; if no element matches,
                        // iterating its children throws and the call reports FAILURE.
                        var processNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                        foreach (XmlNode nNode in processNode.ChildNodes)
                        {
                            if (nNode.Name == "ProcessDetails")
                            {
                                // Removes any marker for this Id left in the current stage's text.
                                if (nNode.InnerText.Contains("<<" + nodeID + ">>"))
                                {
                                    nNode.InnerText = nNode.InnerText.Replace("<<" + nodeID + ">>", "");
                                }
                            }
                            else if (nNode.Name != null && nNode.Name == "Parameter" && nNode.Attributes["Name"] != null && nNode.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                            {
                                // The material-list parameter keeps three parallel comma lists.
                                // The deleted Id is dropped from OutputRefs and InputRefs: with
                                // InputRefs I1,I2,I3 and nodeID I2 the result is I1,I3. Empty
                                // entries are dropped on split, so a,,b is written back as a,b.
                                List<string> vaList = null;
                                if (nNode.Attributes["OutputRefs"] != null && nNode.Attributes["OutputRefs"].Value != null && nNode.Attributes["OutputRefs"].Value != string.Empty)
                                {
                                    vaList = null;
                                    vaList = nNode.Attributes["OutputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    if (vaList != null && vaList.Count > 0)
                                    {
                                        vaList.RemoveAll(x => x == nodeID);
                                    }
                                    nNode.Attributes["OutputRefs"].Value = string.Join(",", vaList);
                                }

                                if (nNode.Attributes["InputRefs"] != null && nNode.Attributes["InputRefs"].Value != null && nNode.Attributes["InputRefs"].Value != string.Empty)
                                {
                                    vaList = null;
                                    vaList = nNode.Attributes["InputRefs"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    if (vaList != null && vaList.Count > 0)
                                    {
                                        vaList.RemoveAll(x => x == nodeID);
                                    }
                                    nNode.Attributes["InputRefs"].Value = string.Join(",", vaList);
                                }

                                if (nNode.Attributes["Value"] != null && nNode.Attributes["Value"].Value != null && nNode.Attributes["Value"].Value != string.Empty)
                                {
                                    vaList = null;
                                    vaList = nNode.Attributes["Value"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    if (vaList != null && vaList.Count > 0)
                                    {
                                        // Value lists material numbers, so the input's ANumber is
                                        // removed instead of its Id; A100,A200 with anumber A200
                                        // becomes A100. When anumber is empty nothing matches,
                                        // since empty entries were already dropped.
                                        vaList.RemoveAll(x => x == anumber);
                                    }
                                    nNode.Attributes["Value"].Value = string.Join(",", vaList);
                                }
                            }else if (nNode.Name != null && nNode.Name == "Parameter" && nNode.Attributes["Name"] != null && nNode.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                            {
                               
                                List<string> vaList = null;
                                if (nNode.Attributes["Value"] != null && nNode.Attributes["Value"].Value != null && nNode.Attributes["Value"].Value != string.Empty)
                                {
                                    vaList = null;
                                    vaList = nNode.Attributes["Value"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    if (vaList != null && vaList.Count > 0)
                                    {
                                        // List.Remove drops only the first occurrence of the
                                        // current STAGE_ID, so S1,S1,S2 with S1 removed becomes
                                        // S1,S2.
                                        vaList.Remove(Data.CurrentProcessSession_STAGE_ID);
                                    }
                                    nNode.Attributes["Value"].Value = string.Join(",", vaList);
                                }
                            }
                        }
                        break;
                    case "Parameter":
                        // Removes the Parameter child of the current stage whose Id matches; a
                        // missing stage element simply skips the step.
                        var processNode2 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                        if (processNode2 != null)
                        {
                            foreach (XmlNode xnode1 in processNode2.ChildNodes)
                            {
                                if(xnode1.Name == "Parameter")
                                {
                                    if (xnode1.Attributes["Id"] != null && xnode1.Attributes["Id"].Value == delObj.Id)
                                    {
                                        xnode1.ParentNode.RemoveChild(xnode1);
                                    }
                                }
                            }
                        }
                        break;
                    case "Equipment":
                        // Removes the matching Equipment from each Equipments container under the
                        // current stage.
                        var processNode1 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                        if (processNode1 != null)
                        {
                            foreach (XmlNode xnode1 in processNode1.ChildNodes)
                            {
                                if (xnode1.Name == "Equipments")
                                {
                                    foreach (XmlNode xnode2 in xnode1.ChildNodes)
                                    {
                                        if (xnode2.Attributes["Id"] != null && xnode2.Attributes["Id"].Value == delObj.Id)
                                        {
                                            xnode2.ParentNode.RemoveChild(xnode2);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                // The whole document is written to Data.fileName once every step has succeeded;
                // when any step throws, this save is skipped, but earlier in-memory changes stay
                // in Data.xDoc.
                Data.xDoc.Save(Data.fileName);
                // The message echoes the request as type||nodeID, for example Parameter||P5.
                res.Message = type + "||" + nodeID;

            }
            catch (Exception ex)
            {
                res.Value = "FAILURE";
                res.Message = ex.Message;
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
            }
            return res;
        }

        public static string ExtractFromGet(string text)
        {
            // Passes the text straight to Data.ExtractFromString.
            return Data.ExtractFromString(text);
        }

        /// <summary>
        /// Writes an edited stage back to the document in ordered phases: title, inputs with their
        /// BOM items, outputs, parameters with the Parameter.json name list, equipment, process
        /// text, and finally the generated material-list parameters. Each phase saves to
        /// Data.fileName, so a later failure leaves earlier phases on disk. Returns Success,
        /// Failure after logging an exception, or Failure||Invalid Tag when the process text is
        /// rejected. MFR_NO is not read here.
        /// </summary>
        public static string SaveNodeName(xProcess xprocInfo, string MFR_NO)
        {
            var res = "Failure";

            XmlNodeList bomXNlist = null;
            var bomItem = new BOMItem();
            bool found = false;
            try
            {

                /*Update Title*/
                var processNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(Data.CurrentProcessSession_PLM_STAGE_ID) + "]");
                // The title goes to the current session stage, while later phases look the stage
                // up by xprocInfo.PLM_STAGE_ID; the two must refer to the same element.
                processNode.Attributes["Name"].Value = xprocInfo.title.Trim();

                /*Update Inputs*/
                for (int x = 0; x < xprocInfo.Inps.Count; x++)
                {
                    // Rows with a null or empty Id, including GetProcess's padding, are skipped,
                    // and nothing is done when the document has no Inputs element.
                    XmlNodeList Inputs = Data.xDoc.GetElementsByTagName("Inputs");
                    if (Inputs != null && Inputs.Count > 0 && xprocInfo.Inps[x].Id != String.Empty && xprocInfo.Inps[x].Id != null)
                    {

                        // The existence check spans the whole document, so an Id already used by
                        // any element, not only by an Input, takes the update path.
                        if (Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(xprocInfo.Inps[x].Id) + "]") != null)
                        {
                            
                            foreach (XmlNode xNode in Inputs)
                            {
                                foreach (XmlNode node in xNode.ChildNodes)
                                {
                                    // Updates the matching child in every Inputs element. Each of
                                    // these attributes must already exist, otherwise the
                                    // assignment throws and the whole save ends as Failure.
                                    if (node.Attributes["Id"].Value == xprocInfo.Inps[x].Id)
                                    {
                                        node.Attributes["ANumber"].Value = xprocInfo.Inps[x].ANumber;
                                        node.Attributes["Name"].Value = xprocInfo.Inps[x].Name;
                                        node.Attributes["Description"].Value = xprocInfo.Inps[x].Description;
                                        node.Attributes["FuncCategory"].Value = xprocInfo.Inps[x].FuncCategory;
                                        node.Attributes["Type"].Value = xprocInfo.Inps[x].Type;
                                        node.Attributes["IIGListed"].Value = Convert.ToString(xprocInfo.Inps[x].IIGListed);
                                        node.Attributes["AlternateGroup"].Value = xprocInfo.Inps[x].AlternateGroup;
                                        node.Attributes["Priority"].Value = xprocInfo.Inps[x].Priority;
                                        node.Attributes["PriorityText"].Value = xprocInfo.Inps[x].PriorityText;
                                        // IN_STAGE_ID and Source are only created when missing, so
                                        // an input first saved under another stage keeps its
                                        // original IN_STAGE_ID.
                                        if (node.Attributes["IN_STAGE_ID"] == null)
                                        {
                                            XmlAttribute attrnew1;
                                            attrnew1 = Data.xDoc.CreateAttribute("IN_STAGE_ID");
                                            attrnew1.InnerText = xprocInfo.STAGE_ID;
                                            node.Attributes.Append(attrnew1);
                                        }
                                        if (node.Attributes["Source"] == null)
                                        {
                                            XmlAttribute attrnew1;
                                            attrnew1 = Data.xDoc.CreateAttribute("Source");
                                            attrnew1.InnerText = (xprocInfo.Inps[x].Source != null && xprocInfo.Inps[x].Source != "" && xprocInfo.Inps[x].Source != string.Empty) ? xprocInfo.Inps[x].Source : "";
                                            node.Attributes.Append(attrnew1);
                                        }
                                        // The QtyBatch child takes the batch quantity; every other
                                        // child, normally QtyUnit, takes the unit quantity. UOMs
                                        // are HTML-encoded on the input element.
                                        foreach (XmlNode node1 in node.ChildNodes)
                                        {
                                            if (node1.Name == "QtyBatch")
                                            {
                                                node1.Attributes["Value"].Value = xprocInfo.Inps[x].QtBatch.Value;
                                                node1.Attributes["UOM"].Value = HttpUtility.HtmlEncode(xprocInfo.Inps[x].QtBatch.UOM);
                                            }
                                            else
                                            {
                                                node1.Attributes["Value"].Value = xprocInfo.Inps[x].QTUnit.Value;
                                                node1.Attributes["UOM"].Value = HttpUtility.HtmlEncode(xprocInfo.Inps[x].QTUnit.UOM);
                                            }
                                        }
                                        // Refreshes every BOM item pointing at this input in the
                                        // first BOM element, whatever its current StageID, and
                                        // moves it to the current session stage.
                                        XmlNodeList bomNodesList = Data.xDoc.GetElementsByTagName("BOM");
                                        foreach (XmlNode bomNode in bomNodesList[0].ChildNodes)
                                        {
                                            if (bomNode.Attributes["INPUT_ID"].Value == xprocInfo.Inps[x].Id)
                                            {
                                                bomNode.Attributes["IsScalable"].Value = "True";
                                                bomNode.Attributes["MaterialCode"].Value = xprocInfo.Inps[x].ANumber;
                                                bomNode.Attributes["StageID"].Value = Data.CurrentProcessSession_STAGE_ID;
                                                bomNode.Attributes["StandardQuantity"].Value = xprocInfo.Inps[x].QtBatch.Value;
                                                bomNode.Attributes["FunctionalCategory"].Value = xprocInfo.Inps[x].FuncCategory;
                                                bomNode.Attributes["MaterialDescription"].Value = xprocInfo.Inps[x].Name;
                                                bomNode.Attributes["OperationID"].Value = "";
                                                bomNode.Attributes["AlternateMaterialGroupID"].Value = xprocInfo.Inps[x].AlternateGroup;
                                                bomNode.Attributes["UOM"].Value = xprocInfo.Inps[x].QtBatch.UOM;
                                                bomNode.Attributes["BOM_PLM_STAGE_ID"].Value = Data.CurrentProcessSession_PLM_STAGE_ID;
                                                bomNode.Attributes["QTY_BATCH_VALUE"].Value = xprocInfo.Inps[x].QtBatch.Value;
                                                bomNode.Attributes["QTY_BATCH_UOM"].Value = xprocInfo.Inps[x].QtBatch.UOM;
                                                bomNode.Attributes["QTY_UNIT_VALUE"].Value = xprocInfo.Inps[x].QTUnit.Value;
                                                bomNode.Attributes["QTY_UNIT_UOM"].Value = xprocInfo.Inps[x].QTUnit.UOM;
                                                bomNode.Attributes["INPUT_ID"].Value = xprocInfo.Inps[x].Id;
                                                bomNode.Attributes["PriorityText"].Value = xprocInfo.Inps[x].PriorityText;
                                                bomNode.Attributes["Priority"].Value = xprocInfo.Inps[x].Priority;
                                                bomNode.Attributes["IIGListed"].Value = xprocInfo.Inps[x].IIGListed ? "Yes" : "No";
                                                if (bomNode.Attributes["Source"] == null)
                                                {
                                                    XmlAttribute attr2;
                                                    attr2 = Data.xDoc.CreateAttribute("Source");
                                                    attr2.InnerText = (xprocInfo.Inps[x].Source != null && xprocInfo.Inps[x].Source != "" && xprocInfo.Inps[x].Source != string.Empty) ? xprocInfo.Inps[x].Source : "";
                                                    bomNode.Attributes.Append(attr2);
                                                }
                                                // Unlike the Input element, the BOM item's Source is
                                                // overwritten with the posted value on each save.
                                                bomNode.Attributes["Source"].Value = xprocInfo.Inps[x].Source;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            /*Check if the ID added as references*/

                            XmlNodeList Inputs1 = Data.xDoc.GetElementsByTagName("Inputs");
                            
                            // A new input is written only when its Id appears somewhere in the
                            // process text. This is a plain substring test, not a search for a
                            // <<Id>> marker.
                            if (xprocInfo.textBx1 != null && xprocInfo.textBx1.Contains(xprocInfo.Inps[x].Id))
                            {
                                // The new Input, with its QtyBatch and QtyUnit children, is
                                // appended to the first Inputs element; disposing the writer
                                // commits it to the document.
                                using (XmlWriter writer = Inputs1[0].CreateNavigator().AppendChild())
                                {
                                    writer.WriteStartElement("Input");
                                    writer.WriteAttributeString("Id", xprocInfo.Inps[x].Id);
                                    writer.WriteAttributeString("ANumber", xprocInfo.Inps[x].ANumber);
                                    writer.WriteAttributeString("Name", xprocInfo.Inps[x].Name);
                                    writer.WriteAttributeString("Description", xprocInfo.Inps[x].Description);
                                    writer.WriteAttributeString("FuncCategory", xprocInfo.Inps[x].FuncCategory);
                                    writer.WriteAttributeString("Type", xprocInfo.Inps[x].Type);
                                    writer.WriteAttributeString("IIGListed", Convert.ToString(xprocInfo.Inps[x].IIGListed));
                                    writer.WriteAttributeString("AlternateGroup", xprocInfo.Inps[x].AlternateGroup);
                                    writer.WriteAttributeString("Priority", xprocInfo.Inps[x].Priority);
                                    writer.WriteAttributeString("PriorityText", xprocInfo.Inps[x].PriorityText);
                                    writer.WriteAttributeString("Source", xprocInfo.Inps[x].Source != null && xprocInfo.Inps[x].Source !="" && xprocInfo.Inps[x].Source != string.Empty ? xprocInfo.Inps[x].Source : "");
                                    writer.WriteAttributeString("IN_STAGE_ID", xprocInfo.STAGE_ID);
                                    writer.WriteStartElement("QtyBatch");
                                    writer.WriteAttributeString("Value", xprocInfo.Inps[x].QtBatch.Value);
                                    writer.WriteAttributeString("UOM", HttpUtility.HtmlEncode(xprocInfo.Inps[x].QtBatch.UOM));
                                    writer.WriteEndElement();
                                    writer.WriteStartElement("QtyUnit");
                                    writer.WriteAttributeString("Value", xprocInfo.Inps[x].QTUnit.Value);
                                    writer.WriteAttributeString("UOM", HttpUtility.HtmlEncode(xprocInfo.Inps[x].QTUnit.UOM));
                                    writer.WriteEndElement();
                                    writer.WriteEndElement();


                                }
                                bomXNlist = Data.xDoc.GetElementsByTagName("BOM");

                                // A matching BOMItem is appended to the first BOM element so the
                                // new input appears in the bill of materials for the current
                                // stage.
                                using (XmlWriter writer = bomXNlist[0].CreateNavigator().AppendChild())
                                {
                                    writer.WriteStartElement("BOMItem");
                                    writer.WriteAttributeString("IsScalable", "True");
                                    writer.WriteAttributeString("MaterialCode", xprocInfo.Inps[x].ANumber);
                                    writer.WriteAttributeString("StageID", Data.CurrentProcessSession_STAGE_ID);
                                    writer.WriteAttributeString("StandardQuantity", xprocInfo.Inps[x].QtBatch.Value);
                                    writer.WriteAttributeString("FunctionalCategory", xprocInfo.Inps[x].FuncCategory);
                                    writer.WriteAttributeString("MaterialDescription", xprocInfo.Inps[x].Name);
                                    writer.WriteAttributeString("OperationID", "");
                                    writer.WriteAttributeString("AlternateMaterialGroupID", xprocInfo.Inps[x].AlternateGroup);
                                    writer.WriteAttributeString("UOM", HttpUtility.HtmlEncode(xprocInfo.Inps[x].QtBatch.UOM));
                                    writer.WriteAttributeString("BOM_PLM_STAGE_ID", Data.CurrentProcessSession_PLM_STAGE_ID);
                                    writer.WriteAttributeString("QTY_BATCH_VALUE", xprocInfo.Inps[x].QtBatch.Value);
                                    writer.WriteAttributeString("QTY_BATCH_UOM", xprocInfo.Inps[x].QtBatch.UOM);
                                    writer.WriteAttributeString("QTY_UNIT_VALUE", xprocInfo.Inps[x].QTUnit.Value);
                                    writer.WriteAttributeString("QTY_UNIT_UOM", xprocInfo.Inps[x].QTUnit.UOM);
                                    writer.WriteAttributeString("INPUT_ID", xprocInfo.Inps[x].Id);
                                    writer.WriteAttributeString("PriorityText", xprocInfo.Inps[x].PriorityText);
                                    writer.WriteAttributeString("Priority", xprocInfo.Inps[x].Priority);
                                    writer.WriteAttributeString("IIGListed", xprocInfo.Inps[x].IIGListed ? "Yes" : "No");
                                    writer.WriteAttributeString("Source", xprocInfo.Inps[x].Source != null && xprocInfo.Inps[x].Source != "" && xprocInfo.Inps[x].Source != string.Empty ? xprocInfo.Inps[x].Source : "");
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                }

                /*Add data*/

                Data.xDoc.Save(Data.fileName);

                /*Update Outputs*/
                for (int x = 0; x < xprocInfo.Outs.Count; x++)
                {
                    // Same pattern as the inputs: rows without an Id are skipped, and an Id found
                    // anywhere in the document is updated in place.
                    XmlNodeList Outputs = Data.xDoc.GetElementsByTagName("Outputs");
                    if (Outputs != null && Outputs.Count > 0 && xprocInfo.Outs[x].Id != String.Empty && xprocInfo.Outs[x].Id != null)
                    {

                        if (Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(xprocInfo.Outs[x].Id) + "]") != null)
                        {
                            foreach (XmlNode xnode1 in Outputs)
                            {
                                foreach (XmlNode node in xnode1.ChildNodes)
                                {
                                    if (node.Attributes["Id"].Value == xprocInfo.Outs[x].Id)
                                    {
                                        node.Attributes["ANumber"].Value = xprocInfo.Outs[x].ANumber;
                                        node.Attributes["Name"].Value = xprocInfo.Outs[x].Name;
                                        node.Attributes["Description"].Value = xprocInfo.Outs[x].Description;
                                        node.Attributes["FuncCategory"].Value = xprocInfo.Outs[x].FuncCategory;
                                        // An empty or null Type is stored as WIP, and the output
                                        // is reassigned to this stage's STAGE_ID.
                                        node.Attributes["Type"].Value = xprocInfo.Outs[x].Type == null || xprocInfo.Outs[x].Type == "" ? "WIP" : xprocInfo.Outs[x].Type;
                                        node.Attributes["STAGE_ID"].Value = xprocInfo.STAGE_ID;
                                        // The stage element's Output_Added attribute records the
                                        // Id of the most recently saved output; with several
                                        // outputs, the last row processed wins.
                                        var xml_NODES = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                                        if (xml_NODES.Attributes["Output_Added"] == null)
                                        {
                                            XmlAttribute attr2;
                                            attr2 = Data.xDoc.CreateAttribute("Output_Added");
                                            attr2.InnerText = xprocInfo.Outs[x].Id;
                                            xml_NODES.Attributes.Append(attr2);
                                        }
                                        else
                                        {
                                            xml_NODES.Attributes["Output_Added"].Value = xprocInfo.Outs[x].Id;
                                        }

                                        foreach (XmlNode node1 in node.ChildNodes)
                                        {
                                            if (node1.Name == "QtyBatch")
                                            {
                                                node1.Attributes["Value"].Value = xprocInfo.Outs[x].QtBatch.Value;
                                                node1.Attributes["UOM"].Value = HttpUtility.HtmlEncode(xprocInfo.Outs[x].QtBatch.UOM);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A new Output, with only a QtyBatch child, is appended to the first
                            // Outputs element.
                            XmlNodeList Outputs1 = Data.xDoc.GetElementsByTagName("Outputs");
                            using (XmlWriter writer = Outputs1[0].CreateNavigator().AppendChild())
                            {
                                writer.WriteStartElement("Output");
                                writer.WriteAttributeString("Id", xprocInfo.Outs[x].Id);
                                writer.WriteAttributeString("ANumber", xprocInfo.Outs[x].ANumber);
                                writer.WriteAttributeString("Name", xprocInfo.Outs[x].Name);
                                writer.WriteAttributeString("Description", xprocInfo.Outs[x].Description);
                                writer.WriteAttributeString("FuncCategory", xprocInfo.Outs[x].FuncCategory);
                                writer.WriteAttributeString("Type", xprocInfo.Outs[x].Type == null || xprocInfo.Outs[x].Type == "" ?  "WIP" : xprocInfo.Outs[x].Type);
                                writer.WriteAttributeString("STAGE_ID", xprocInfo.STAGE_ID);
                                writer.WriteStartElement("QtyBatch");
                                writer.WriteAttributeString("Value", xprocInfo.Outs[x].QtBatch.Value);
                                writer.WriteAttributeString("UOM", HttpUtility.HtmlEncode(xprocInfo.Outs[x].QtBatch.UOM));
                                writer.WriteEndElement();
                            }

                            var xml_NODES = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                            XmlAttribute attr2;
                            attr2 = Data.xDoc.CreateAttribute("Output_Added");
                            attr2.InnerText = xprocInfo.Outs[x].Id;
                            xml_NODES.Attributes.Append(attr2);

                        }
                    }
                }

                /*Add Data*/
                Data.xDoc.Save(Data.fileName);

                /*Update Parameters*/
                string jsonFile;
                List<ParameterListAdd> finalList = null, presetParams = null;
                // Parameter.json is read from the folder given by the JsonFolder app setting; the
                // setting is joined to the file name directly, so it needs a trailing separator.
                jsonFile = System.IO.File.ReadAllText((ConfigurationManager.AppSettings["JsonFolder"]).ToString() + "Parameter.json");
                presetParams = JsonConvert.DeserializeObject<List<ParameterListAdd>>(jsonFile);
                XmlNode xNode1 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                if (xNode1 != null)
                {
                    for (int x = 0; x < xprocInfo.Params.Count; x++)
                    {
                        if (xprocInfo.Params[x].Id != String.Empty && xprocInfo.Params[x].Id!= null)
                        {
                            // Data.checkExsist decides whether this stage already holds a child
                            // with this Id; if it does, that child is updated, otherwise a new
                            // Parameter is appended.
                            if (Data.checkExsist(xNode1, xprocInfo.Params[x].Id, "Id"))
                            {

                                foreach (XmlNode node in xNode1.ChildNodes)
                                {
                                    if (node.Attributes["Id"] != null && node.Attributes["Id"].Value == xprocInfo.Params[x].Id)
                                    {
                                        // Stored names always carry the OP_I_MFR_ prefix; TEMP is
                                        // saved as OP_I_MFR_TEMP, while a name already containing
                                        // the prefix is kept as is.
                                        node.Attributes["Name"].Value = xprocInfo.Params[x].Name.Contains("OP_I_MFR_") ? xprocInfo.Params[x].Name : "OP_I_MFR_"+xprocInfo.Params[x].Name;
                                        node.Attributes["Description"].Value = xprocInfo.Params[x].Description;
                                        node.Attributes["Value"].Value = xprocInfo.Params[x].Value;
                                        node.Attributes["Target"].Value = Data.htmlEncode(xprocInfo.Params[x].Target);
                                        node.Attributes["Min"].Value = xprocInfo.Params[x].Min;
                                        node.Attributes["Max"].Value = xprocInfo.Params[x].Max;
                                        node.Attributes["UOM"].Value = Data.htmlEncode(xprocInfo.Params[x].UOM);
                                        node.Attributes["ValueType"].Value = xprocInfo.Params[x].VType;
                                        // InProcessControl is added for older parameters that lack
                                        // it, then set on every save, stored as True or False from
                                        // bool.ToString.
                                        if (node.Attributes["InProcessControl"] == null)
                                        {
                                            XmlAttribute attr2;
                                            attr2 = Data.xDoc.CreateAttribute("InProcessControl");
                                            attr2.InnerText = xprocInfo.Params[x].InProcessControl.ToString();
                                            node.Attributes.Append(attr2);
                                        }
                                        node.Attributes["InProcessControl"].Value = xprocInfo.Params[x].InProcessControl.ToString();
                                    }
                                }
                            }
                            else
                            {
                                int index = 0;
                                using (XmlWriter writer = xNode1.CreateNavigator().AppendChild()) {
                                    writer.WriteStartElement("Parameter");
                                    writer.WriteAttributeString("Id", xprocInfo.Params[x].Id);
                                    writer.WriteAttributeString("Name", xprocInfo.Params[x].Name.Contains("OP_I_MFR_") ? xprocInfo.Params[x].Name : "OP_I_MFR_" + xprocInfo.Params[x].Name);
                                    writer.WriteAttributeString("Description", xprocInfo.Params[x].Description);
                                    writer.WriteAttributeString("Value", xprocInfo.Params[x].Value);
                                    writer.WriteAttributeString("Target", Data.htmlEncode(xprocInfo.Params[x].Target));
                                    writer.WriteAttributeString("Min", xprocInfo.Params[x].Min);
                                    writer.WriteAttributeString("Max", xprocInfo.Params[x].Max);
                                    writer.WriteAttributeString("UOM", Data.htmlEncode(xprocInfo.Params[x].UOM));
                                    writer.WriteAttributeString("ValueType", xprocInfo.Params[x].VType);
                                    writer.WriteAttributeString("InProcessControl", xprocInfo.Params[x].InProcessControl.ToString());
                                    writer.WriteEndElement();                                    
                                }
                            }
                            // Every saved parameter name, unprefixed as entered, is added to the
                            // preset list so it can be offered again later.
                            var check = new ParameterListAdd();
                            check.Name = xprocInfo.Params[x].Name;
                            presetParams.Add(check);
                        }
                    }
                }
                // Keeps the first entry for each Name. A file holding TEMP plus saved names TEMP
                // and PH gives TEMP, PH, with the file's original entry kept for TEMP.
                finalList = presetParams.GroupBy(x => x.Name).Select(x => x.First()).ToList();
                System.IO.File.WriteAllText((ConfigurationManager.AppSettings["JsonFolder"]).ToString() + "Parameter.json", JsonConvert.SerializeObject(finalList));

                /*Add Data*/
                Data.xDoc.Save(Data.fileName);

                /*Update Equipment*/
                XmlNode xNode2 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                // New equipment is appended inside each existing Equipments element of the stage;
                // a stage without one gains no equipment.
                if (xNode2 != null)
                {
                    bool continueInsert = true;
                    if (xprocInfo.Eqps != null)
                    {
                        for (int x = 0; x < xprocInfo.Eqps.Count; x++)
                        {
                            if (xprocInfo.Eqps[x].Id != String.Empty && xprocInfo.Eqps[x].Id != null)
                            {

                                foreach (XmlNode xnode1 in xNode2.ChildNodes)
                                {
                                    if (xnode1.Name == "Equipments")
                                    {
                                        if (Data.checkExsist(xnode1, xprocInfo.Eqps[x].Id, "Id"))
                                        {
                                            
                                            foreach (XmlNode node in xnode1.ChildNodes)
                                            {
                                                if (node.Attributes["Id"].Value == xprocInfo.Eqps[x].Id)
                                                {
                                                    // Equipment names are stored through
                                                    // Data.htmlEncode, the counterpart of the decode in
                                                    // GetProcess.
                                                    node.Attributes["Name"].Value = Data.htmlEncode(xprocInfo.Eqps[x].Name);
                                                    node.Attributes["EQNumber"].Value = xprocInfo.Eqps[x].EQNumber;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            int index = 0;
                                            using (XmlWriter writer = xnode1.CreateNavigator().AppendChild())
                                            {
                                                writer.WriteStartElement("Equipment");
                                                writer.WriteAttributeString("Id", xprocInfo.Eqps[x].Id);
                                                writer.WriteAttributeString("Name", Data.htmlEncode(xprocInfo.Eqps[x].Name));
                                                writer.WriteAttributeString("EQNumber", xprocInfo.Eqps[x].EQNumber);
                                                writer.WriteEndElement();

                                            }
 
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                /*Add Data*/
                Data.xDoc.Save(Data.fileName);

                // Updates the stage's ProcessDetails text, or adds one when none exists.
                XmlNode xNode3 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                Boolean continueInsert1 = true;

                if (xNode3 != null)
                {
                    foreach (XmlNode xnode1 in xNode3)
                    {
                        found = false;
                        if (xnode1.Name == "ProcessDetails")
                        {
                            xnode1.InnerText = xprocInfo.textBx1;
                            // The candidate text is encoded the way it will be stored, and
                            // Data.ExtractFromString is run on it; a Failure result rejects the
                            // whole text.
                            var checkProcessID = Data.ExtractFromString(xnode1.InnerText != null && xnode1.InnerText != string.Empty ? HttpUtility.HtmlEncode((xprocInfo.textBx1.Replace("\r\n", "<br>"))) : "");
                            if (checkProcessID == "Failure")
                            {
                                found = true;
                                // Leaving the loop leaves ProcessDetails holding the raw unencoded
                                // text in memory only; the reload below discards it.
                                break;
                            }
                            // Stored form is HTML-encoded with \r\n turned into <br>, which
                            // GetProcess reverses. Hello\r\nA&B is stored as Hello<br>A&amp;B.
                            xnode1.InnerText = xnode1.InnerText != null && xnode1.InnerText != string.Empty ? HttpUtility.HtmlEncode((xprocInfo.textBx1.Replace("\r\n", "<br>"))) : "";
                            continueInsert1 = false;
                        }
                    }

                    // Only reached when the stage had no ProcessDetails child; the new text gets
                    // <br> line breaks but is not HTML-encoded.
                    if (continueInsert1)
                    {
                        using (XmlWriter writer = xNode3.CreateNavigator().AppendChild())
                        {
                            writer.WriteStartElement("ProcessDetails");
                            writer.WriteString(xprocInfo.textBx1 != null && xprocInfo.textBx1 != string.Empty && xprocInfo.textBx1 != "" ? (xprocInfo.textBx1.Replace("\r\n", "<br>")) : "");
                            writer.WriteEndElement();
                        }
                    }

                }
                // Each earlier phase has already been saved, so only changes made since the last
                // Save are lost.
                if (found)
                {
                    //drop the invalid text from the document
                    Data.loadXML();
                    res = "Failure||Invalid Tag";
                    return res;
                }

                /*Add Data*/
                Data.xDoc.Save(Data.fileName);
                // After the reload, node references taken earlier belong to the discarded
                // document, so the stage is looked up again.
                Data.loadXML();

                /*UPDATE INPUTS and OUTPUTS IN THE PARAMETERS*/

                XmlNode xNode5 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(xprocInfo.PLM_STAGE_ID) + "]");
                Boolean continueMat = true;
                string inputRef = string.Empty;
                string inputStage = string.Empty;
                string outputRef = string.Empty;
                string MatListTemp = string.Empty;
                // Removes the Description-less Parameters, the generated material-list pair from
                // the previous save, so the pair can be rebuilt from the current text. The index
                // steps back after each removal.
                for (var i = 0; i < xNode5.ChildNodes.Count; i++)
                {
                    if (xNode5.ChildNodes[i].Name == "Parameter" && xNode5.ChildNodes[i].Attributes["Description"] == null)
                    {
                        xNode5.RemoveChild(xNode5.ChildNodes[i]);
                        i--;
                    }
                }
                if (xNode5 != null)
                {
                    
                    // Collects the distinct Ids written as <<Id>> markers in the process text; the
                    // material lists follow their order of first appearance.
                    IEnumerable<string> refIds = Data.ExtractFromString(xprocInfo.textBx1, "<<", ">>");
                    refIds = refIds.Distinct().ToList();
                    if (refIds != null && refIds.Count() > 0)
                    {
                        foreach (string input in refIds)
                        {
                            switch (input.Substring(0, 1))
                            {
                                case "I":
                                     // Each input adds the value Data.getStageValue gives for this
                                     // stage, the Id, and the input's material value, keeping
                                     // inputStage and MatListTemp aligned position by position.
                                     inputStage += Data.getStageValue(1, xprocInfo.STAGE_ID) + ",";
                                    inputRef += input + ",";
                                    MatListTemp += Data.getStageValue(input) + ",";
                                    break;
                                case "W":
                                case "O":
                                    inputStage += Data.getOutputValue(input) + ",";
                                    outputRef += input + ",";
                                    // Outputs take their stage value from Data.getOutputValue and
                                    // are listed as WIP in the material list.
                                    MatListTemp += "WIP,";
                                    break;
                            }
                        }
                        // Every list was built with a trailing comma, which is trimmed here; with
                        // markers I1 and W2, inputRef ends as I1 and outputRef as W2.
                        if(outputRef != string.Empty && outputRef != null && outputRef != "")
                        {
                            outputRef = outputRef.Substring(0, (outputRef.Length - 1));
                        }
                        if (inputRef != string.Empty && inputRef != null && inputRef != "")
                        {
                            inputRef = inputRef.Substring(0, (inputRef.Length - 1));
                        }
                        if (MatListTemp != string.Empty && MatListTemp != null && MatListTemp != "")
                        {
                            MatListTemp = MatListTemp.Substring(0, (MatListTemp.Length - 1));
                        }
                        if (inputStage != string.Empty && inputStage != null && inputStage != "")
                        {
                            inputStage = inputStage.Substring(0, (inputStage.Length - 1));
                        }
                        if (continueMat)
                        {
                            // Writes the two generated parameters without a Description, which is
                            // how the cleanup above and GetProcess tell them apart from user
                            // parameters. When the text has no markers, neither is written.
                            using (XmlWriter writer = xNode5.CreateNavigator().AppendChild())
                            {
                                writer.WriteStartElement("Parameter");
                                writer.WriteAttributeString("Name", "OP_I_MFR_INPUT_MATERIALS_STAGE_ID");
                                writer.WriteAttributeString("Value", inputStage);
                                writer.WriteEndElement();
                                writer.WriteStartElement("Parameter");
                                writer.WriteAttributeString("Name", "OP_I_MFR_MATERIAL_LIST");
                                writer.WriteAttributeString("Value", MatListTemp);
                                writer.WriteAttributeString("InputRefs", inputRef);
                                writer.WriteAttributeString("OutputRefs", outputRef);
                                writer.WriteEndElement();
                            }

                        }
                    }
                }

                /*Add Data*/
                Data.xDoc.Save(Data.fileName);

                Data.xDoc.Save(Data.fileName);

                // Reloads the document from the saved file so the in-memory copy matches disk.
                Data.loadXML(Data.fileName);
                res = "Success";

            }
            catch (Exception ex)
            {
                // The exception is logged and put in the session, and the method returns the
                // initial Failure.
                Logger.writeException(ex.Message, ex.StackTrace, "");
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
            }
            return res;
        }

        /// <summary>
        /// Stores textBx2 for this stage under the ProcessDetailsText container, keyed by STAGE_ID
        /// and PROC_PLM_STAGE_ID. It changes only the in-memory document; nothing here writes it to
        /// Data.fileName.
        /// </summary>
        public static void writeProcessText(xProcess xprocInfo)
        {
            bool insertNew = true;
            XmlNodeList processTextNodes = Data.xDoc.GetElementsByTagName("ProcessDetailsText");
            if (processTextNodes != null && processTextNodes.Count > 0)
            {
                foreach (XmlNode offNode in processTextNodes[0].ChildNodes)
                {
                    // Every ProcessText child needs both key attributes, otherwise the comparison
                    // throws. The first match is updated and the search stops.
                    if (offNode.Attributes["STAGE_ID"].Value == xprocInfo.STAGE_ID && offNode.Attributes["PROC_PLM_STAGE_ID"].Value == xprocInfo.PLM_STAGE_ID)
                    {
                        // The text is written into the entry's first child, the Text element that
                        // the insert branch creates.
                        offNode.FirstChild.InnerText = xprocInfo.textBx2;
                        insertNew = false;
                        break;
                    }
                }
                if (insertNew)
                {
                    using (XmlWriter writer = processTextNodes[0].CreateNavigator().AppendChild())
                    {
                        writer.WriteStartElement("ProcessText");
                        writer.WriteAttributeString("STAGE_ID", xprocInfo.STAGE_ID);
                        writer.WriteAttributeString("PROC_PLM_STAGE_ID", xprocInfo.PLM_STAGE_ID);
                        writer.WriteStartElement("Text");
                        writer.WriteString(xprocInfo.textBx2);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }

            }
            else
            {
                // With no ProcessDetailsText container yet, one is created with its first entry
                // under the first ns0:MasterFormulationRecord element, matched by its qualified
                // name; if there is none, indexing throws.
                XmlNodeList processTextNodes1 = Data.xDoc.GetElementsByTagName("ns0:MasterFormulationRecord");
                using (XmlWriter writer = processTextNodes1[0].CreateNavigator().AppendChild())
                {
                    writer.WriteStartElement("ProcessDetailsText");
                    writer.WriteStartElement("ProcessText");
                    writer.WriteAttributeString("STAGE_ID", xprocInfo.STAGE_ID);
                    writer.WriteAttributeString("PROC_PLM_STAGE_ID", xprocInfo.PLM_STAGE_ID);
                    writer.WriteStartElement("Text");
                    writer.WriteString(xprocInfo.textBx2);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Equipment, Input, Output and Parameter lists come from Data.getAgileList; any other type
        /// goes to Agile.callAgile with UploadExcel.
        /// </summary>
        public static string callAgile(string type)
        {
            var output = String.Empty;
            if (type == "Equipment")
            {
                output = Data.getAgileList(type);
            }
            else if (type == "Input" || type == "Output")
            {
                output = Data.getAgileList(type);
            }
            else if (type == "Parameter")
            {
                output = Data.getAgileList("Parameter");
            }
            else
            {
                // Task.Run keeps the awaited continuation off the request's synchronization
                // context, so blocking on Result does not wait on that context; exceptions arrive
                // wrapped in an AggregateException.
                return Task.Run(async () =>
                {
                    return await Agile.callAgile(type, "UploadExcel");
                }).Result;
            }
            return output;
        }

        /// <summary>
        /// The search overload only serves Input and Output; any other type returns an empty
        /// string.
        /// </summary>
        public static string callAgile(string type, string searchParam)
        {
            var output = String.Empty;
            if (type == "Input" || type == "Output")
            {
                output = Data.getAgileList(type, searchParam);
            }

            return output;
        }

        /// <summary>
        /// Returns Data's highest current Id for the given kind, or an empty string for an unknown
        /// type.
        /// </summary>
        public static string getMAXIDs(string type)
        {
            var output = String.Empty;
            if (type == "Input")
            {
                output = Data.getInputMax();
            }else if (type == "Output")
            {
                output = Data.getOutputMax();
            }else if (type == "Equipment")
            {
                output = Data.getEquipmentMaxID();
            }
            else if (type == "Parameter")
            {
                output = Data.getParameterMaxID();
            }

            return output;
        }
        

        public static string getUOMListData()
        {
            // Passes the call through to Data.getUOMList.
            return Data.getUOMList();
        }

        /// <summary>
        /// Strips &lt;&lt;Id&gt;&gt; markers from the ProcessDetails of every ManufacturingProcess.
        /// With type Output, outputID is the marker to remove. With type Process, it is a STAGE_ID,
        /// and the markers of every output belonging to that stage are removed.
        /// </summary>
        public static void deleteOutputRef(string outputID, string type)
        {
            if (type == "Output")
            {
                XmlNodeList menuNodes = Data.xDoc.GetElementsByTagName("ManufacturingProcess");
                foreach (XmlNode parentNode in menuNodes)
                {
                    foreach (XmlNode childNode in parentNode)
                    {
                        if (childNode.Name == "ProcessDetails")
                        {
                            childNode.InnerText = Data.ExtractDeleteFromString(childNode.InnerText, "<<", ">>",outputID);
                        }
                    }
                }
            }else if (type == "Process")
            {
                // Every child of every Outputs element needs a STAGE_ID attribute, or this lookup
                // throws.
                List<string> output_IDS = new List<string>();
                XmlNodeList Outputs = Data.xDoc.GetElementsByTagName("Outputs");
                foreach (XmlNode xNode in Outputs)
                {
                    foreach (XmlNode node in xNode.ChildNodes)
                    {
                        if (node.Attributes["STAGE_ID"].Value == outputID)
                        {
                            output_IDS.Add(node.Attributes["Id"].Value);
                        }
                    }
                }

                foreach (string ID in output_IDS)
                {
                    XmlNodeList menuNodes = Data.xDoc.GetElementsByTagName("ManufacturingProcess");
                    foreach (XmlNode parentNode in menuNodes)
                    {
                        foreach (XmlNode childNode in parentNode)
                        {
                            if (childNode.Name == "ProcessDetails")
                            {
                                childNode.InnerText = Data.ExtractDeleteFromString(childNode.InnerText, "<<", ">>", ID);
                            }
                        }
                    }

                }
                    
            }
            // The document is saved whatever the type, including one that matched neither branch.
            Data.xDoc.Save(Data.fileName);
        }
    }
    
}
