/*
 * Deletes, reorders and copies the process, procedure and operation elements of a recipe held in
 * the shared XML document Data.xDoc, and keeps its BOM items, Inputs, Outputs and process-detail
 * entries aligned with the moved or removed elements. Elements are found by their PLM_STAGE_ID
 * attribute, a dotted id whose part before the last dot names the parent element. The public entry
 * points DeleteNode, Move and PasteNode take JSON-encoded strings and return "Success" or a
 * "Failure" text. After an edit they save to Data.fileName and call Data.convertXML, renameProcess
 * and Data.loadXML in fixed orders. renameProcess and renameOutput then re-derive every dependent
 * stage id from each process's current STAGE_ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using Sellerex.Models;
using Newtonsoft.Json;
using Sellerex.Controllers;

namespace Sellerex.DataLayer
{
    /// <summary>
    /// Holds no fields of its own. Apart from NodeOperationIndex, every member is static and reads
    /// or writes Data.xDoc in place, so one call's edits are visible to the next.
    /// </summary>
    public class NodeOperationLayer
    {
        public void NodeOperationIndex()
        {
            // Copies Data.ViewMode into the session and clears any stored SystemException entry,
            // so a page opened afterwards starts without a stale error.
            HttpContext.Current.Session["ViewMode"] = Data.ViewMode;
            HttpContext.Current.Session["SystemException"] = null;
        }

        /// <summary>
        /// Builds an XPath string literal for the given value, quoting it so that it is compared as plain text.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // A null value is treated like an empty one, which yields the literal '' and matches
            // only an empty attribute.
            if (value == null)
            {
                value = string.Empty;
            }
            // The common case: with no apostrophe in the text, wrapping it in single quotes gives
            // a literal XPath reads back unchanged.
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            // XPath 1.0 literals have no escape sequences. Text that holds an apostrophe but no
            // double quote is therefore wrapped in double quotes instead.
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // Text holding both quote kinds is split at each apostrophe and rejoined with concat.
            // For example, a'b"c becomes concat('a',"'",'b"c'): the apostrophe is emitted as its
            // own double-quoted piece.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        #region DELETE PROCESS
        /// <summary>
        /// Delete the process object from the system:
        /// Process can be of type: process, procedure or operation.
        /// <param name="PLM_STAGE_ID">Id of the Object to be deleted.</param>
        /// </summary>
        public static string DeleteNode(string PLM_STAGE_ID)
        {
            // The caller only ever receives "Success" or "Failure". Any exception from the lookups
            // or the saving steps below ends in the catch and becomes "Failure".
            string Result = "Failure";
            try
            {
                // The id arrives as a JSON string, so the quoted text "2.3" deserializes to 2.3
                // before it is used in XPath.
                PLM_STAGE_ID = JsonConvert.DeserializeObject<string>(PLM_STAGE_ID);
                // If no element carries this id, Node is null. The Name check below then throws
                // and the method returns "Failure".
                XmlNode Node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");
                // The grid entry for the same object is keyed by UNIQUE_ID, which is the PLM id
                // with a "U_" prefix; for example, 2.3 is looked up as U_2.3.
                XmlNode GridNode = Data.xDoc.SelectSingleNode("//*[@UNIQUE_ID=" + XPathLiteral("U_" + PLM_STAGE_ID) + "]");
                bool flag = true;
                //---(1) If Object is Operation, delete the operation and its processes recursively---
                if (Node.Name == "ManufacturingOperation")
                {
                    // Works from the last procedure backwards. Each pass empties one procedure and
                    // then removes it, so ChildNodes.Count drops by one per pass until the loop
                    // ends.
                    while (Node.ChildNodes.Count > 0)
                    {

                        XmlNode InnerNode = Node.ChildNodes[Node.ChildNodes.Count - 1];
                        // This loop ends only because deleteProcess removes the process element
                        // named by the id it is given. That shrinks InnerNode.ChildNodes on every
                        // call.
                        while (InnerNode.ChildNodes.Count > 0)
                        {
                            deleteProcess(InnerNode.ChildNodes[InnerNode.ChildNodes.Count - 1].Attributes["PLM_STAGE_ID"].Value);
                        }
                        // The procedure is detached only after its processes have gone through
                        // deleteProcess, so their BOM, input, output and detail entries are
                        // cleaned up first.
                        InnerNode.ParentNode.RemoveChild(InnerNode);
                    }
                    // Removes the operation's row from the grid data; GridNode must exist here or
                    // the call throws.
                    GridNode.ParentNode.RemoveChild(GridNode);
                }
                //---(2) If Object is Procedure, delete the procedure and its processes recursively---
                else if (Node.Name == "ManufacturingProcedure")
                {
                    if (Node != null && Node.ChildNodes.Count > 0)
                    {
                        flag = false;
                    }
                    // Each process is deleted through deleteProcess, last child first, so its BOM
                    // items, inputs, outputs and detail text are removed together with it.
                    while (Node.ChildNodes.Count > 0)
                    {
                        deleteProcess(Node.ChildNodes[Node.ChildNodes.Count - 1].Attributes["PLM_STAGE_ID"].Value);

                    }
                    GridNode.ParentNode.RemoveChild(GridNode);
                }
                // ---(3) If Object is Process( Parameter, Input, Output, Process ), delete the process---
                else if (Node.Name == "ManufacturingProcess")
                {
                    // A single process needs no loop; deleteProcess removes the element along with
                    // its dependent entries.
                    deleteProcess(PLM_STAGE_ID);
                }
                // The order matters: the edited document is saved before Data.convertXML runs.
                // renameProcess then re-aligns the stage ids of the remaining BOM items and inputs
                // before Data.loadXML.
                Data.xDoc.Save(Data.fileName);
                Data.convertXML();

                //Rename the Indexes for the processes
                renameProcess();
                Data.loadXML();
                Result = "Success";
            }
            catch (Exception)
            {
                Result = "Failure";
            }
            return Result;
        }

        /// <summary>
        /// Delete Process:
        /// Removes the Elements from: Process - BOM - Process Details - Outputs - Inputs
        /// </summary>
        /// <param name="PLM_STAGE_ID"></param>
        public static void deleteProcess(string PLM_STAGE_ID)
        {
            // Stay empty or null when the process has no STAGE_ID or no material references. The
            // later output and input clean-ups are skipped in that case.
            string NodeStageID = string.Empty;
            string inputRef = string.Empty;
            string[] inputArray = null;
            string OutputRef = null;
            string[] outputRefArray = null;

            #region PROCESS DELETE
            //1. Select the node whose PLM_STAGE_ID is selected, to delete the nodes:
            XmlNode Node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");

            // When no element has this id, nothing is removed here, but the output clean-up below
            // still runs with an empty NodeStageID.
            if (Node != null)
            {
                if (Node.Attributes["STAGE_ID"] != null)
                {
                    NodeStageID = Node.Attributes["STAGE_ID"].Value;
                    // Called with the process's own STAGE_ID before its children are scanned; the
                    // process element is still in the document at this point.
                    ProcessLayer.deleteOutputRef(NodeStageID, "Process");
                    // Reads the input ids from the OP_I_MFR_MATERIAL_LIST parameter's InputRefs.
                    // OutputRefs is taken from any child that has it, and a later child overwrites
                    // an earlier one.
                    foreach (XmlNode Childnode in Node)
                    {
                        if (Childnode.Attributes["Name"] != null && Childnode.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST" && Childnode.Attributes["InputRefs"] != null)
                        {
                            inputRef = Childnode.Attributes["InputRefs"].Value;
                        }
                        if (Childnode.Attributes["OutputRefs"] != null)
                        {
                            OutputRef = Childnode.Attributes["OutputRefs"].Value;
                        }
                    }
                    // Only the first BOM element in the document is searched. For each referenced
                    // input id, the first BOMItem with a matching INPUT_ID is removed, and the
                    // break stops the scan.
                    XmlNodeList BomXmlNd = Data.xDoc.GetElementsByTagName("BOM");
                    //3. Delete the inputs if the Process being deleted has the input:
                    if (inputRef != null && inputRef != string.Empty)
                    {
                        inputArray = inputRef.Split(',');
                        for (int i = 0; i < inputArray.Length; i++)
                        {
                            for (int j = 0; j < BomXmlNd[0].ChildNodes.Count; j++)
                            {
                                if (BomXmlNd[0].ChildNodes[j].Attributes["INPUT_ID"].Value == inputArray[i])
                                {
                                    BomXmlNd[0].RemoveChild(BomXmlNd[0].ChildNodes[j]);
                                    break;
                                }
                            }
                        }
                    }
                    //2. Delete the Process Details, wrt Process being deleted:
                    XmlNodeList ProcessDetailXmlNd = Data.xDoc.GetElementsByTagName("ProcessDetailsText");
                    // Only one detail entry is removed: the first under the first
                    // ProcessDetailsText element whose STAGE_ID and PROC_PLM_STAGE_ID both match
                    // the deleted process.
                    for (int j = 0; j < ProcessDetailXmlNd[0].ChildNodes.Count; j++)
                    {
                        if (ProcessDetailXmlNd[0].ChildNodes[j] != null && ProcessDetailXmlNd[0].ChildNodes[j].Attributes["STAGE_ID"].Value == NodeStageID
                            && ProcessDetailXmlNd[0].ChildNodes[j].Attributes["PROC_PLM_STAGE_ID"].Value == PLM_STAGE_ID)
                        {
                            ProcessDetailXmlNd[0].RemoveChild(ProcessDetailXmlNd[0].ChildNodes[j]);
                            break;
                        }
                    }
                }
                // The process element itself is detached last, after its dependent entries have
                // been located through its children.
                Node.ParentNode.RemoveChild(Node);
            }
            #endregion
            #region OUTPUT DELETE
            // Outputs belonging to the deleted stage are removed by STAGE_ID. The loop walks a
            // ToList copy of the children, so removing a node does not disturb the iteration.
            XmlNodeList xnLst1 = Data.xDoc.GetElementsByTagName("Outputs");

            //4. Delete the Outputs, wrt Process being deleted:
            foreach (XmlNode otput1 in xnLst1[0].ChildNodes.Cast<XmlNode>().ToList())
            {
                if (otput1.Attributes["STAGE_ID"] != null && otput1.Attributes["STAGE_ID"].Value == NodeStageID)
                {
                    xnLst1[0].RemoveChild(otput1);
                }
            }
            // This save keeps the output removal. The renumbering and reference removals after it
            // stay in memory until DeleteNode saves again.
            Data.xDoc.Save(Data.fileName);

            //After Deleting the output, change the STAGE_ID in all output so as to regenerate the tags with new stage Id's:
            xnLst1 = Data.xDoc.GetElementsByTagName("Outputs");
            string othPLMStageID = PLM_STAGE_ID;
            for (int i = 0; i < xnLst1[0].ChildNodes.Count; i++)
            {
                // Closes the gap left by the deleted stage. For example, after deleting stage 3,
                // outputs with STAGE_ID 4 and 5 become 3 and 4, while 1 and 2 are untouched.
                if (Convert.ToInt32(xnLst1[0].ChildNodes[i].Attributes["STAGE_ID"].Value) > Convert.ToInt32(NodeStageID))
                {
                    xnLst1[0].ChildNodes[i].Attributes["STAGE_ID"].Value = (Convert.ToInt32(xnLst1[0].ChildNodes[i].Attributes["STAGE_ID"].Value) - 1).ToString();
                }
            }
            #endregion

            if (OutputRef != null && OutputRef != string.Empty)
            {
                // Removes every output whose Id appears in the deleted process's OutputRefs list,
                // checking each listed id against all Output children.
                outputRefArray = OutputRef.Split(',');
                for (int i = 0; i < outputRefArray.Length; i++)
                {
                    for (int j = 0; j < xnLst1[0].ChildNodes.Count; j++)
                    {
                        if (xnLst1[0].ChildNodes[j] != null && xnLst1[0].ChildNodes[j].Attributes["Id"].Value == outputRefArray[i])
                        {
                            xnLst1[0].RemoveChild(xnLst1[0].ChildNodes[j]);
                        }
                    }
                }
            }

            if (inputRef != null && inputRef != string.Empty)
            {
                // inputArray is non-null here because it is filled under the same non-empty
                // inputRef condition above. For each id, only the first matching Input element is
                // removed.
                XmlNodeList InputXmNd = Data.xDoc.GetElementsByTagName("Inputs");
                for (int j = 0; j < inputArray.Length; j++)
                {

                    for (int i = 0; i < InputXmNd[0].ChildNodes.Count; i++)
                    {
                        if (InputXmNd[0].ChildNodes[i] != null && InputXmNd[0].ChildNodes[i].Attributes["Id"].Value == inputArray[j])
                        {
                            InputXmNd[0].RemoveChild(InputXmNd[0].ChildNodes[i]);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rename the Processes with the new indexes
        /// REname the processes
        /// </summary>
        public static void renameProcess()
        {

            // First pass: for each process, its current STAGE_ID and PLM_STAGE_ID are pushed onto
            // the BOM items and Input elements named in its material list InputRefs, so they
            // follow the process after any renumbering or move.
            XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("ManufacturingProcess");
            string stageID = string.Empty;
            string plmStageID = string.Empty;
            string[] inputRef = null;
            string[] OutputRef = null;
            foreach (XmlNode childnode in xnLst)
            {
                stageID = childnode.Attributes["STAGE_ID"].Value;
                plmStageID = childnode.Attributes["PLM_STAGE_ID"].Value;
                foreach (XmlNode parameter in childnode)
                {
                    if (parameter.Name == "Parameter" && parameter.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                    {

                        // A material list without InputRefs yields an empty array, so that process
                        // changes nothing.
                        inputRef = parameter.Attributes["InputRefs"] != null ? parameter.Attributes["InputRefs"].Value.Split(',') : new string[0];
                        foreach (string input in inputRef)
                        {
                            if (input != null && input != string.Empty)
                            {
                                // Every BOMItem in the document with a matching INPUT_ID is
                                // updated, not only the first one.
                                XmlNodeList bomRef = Data.xDoc.GetElementsByTagName("BOMItem");
                                foreach (XmlNode bom in bomRef)
                                {
                                    if (bom.Attributes["INPUT_ID"].Value == input)
                                    {
                                        bom.Attributes["StageID"].Value = stageID;
                                        bom.Attributes["BOM_PLM_STAGE_ID"].Value = plmStageID;
                                    }
                                }
                                XmlNodeList inputNodes = Data.xDoc.GetElementsByTagName("Inputs");
                                foreach (XmlNode inpt in inputNodes)
                                {
                                    foreach (XmlNode inputEle in inpt)
                                    {
                                        if (inputEle.Attributes["Id"].Value == input)
                                        {
                                            // The Input's IN_STAGE_ID is what the second pass
                                            // reads back, so it has to be set before that pass
                                            // runs.
                                            inputEle.Attributes["IN_STAGE_ID"].Value = stageID;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The first pass is saved and Data.loadXML runs before the second pass. The process
            // list is then fetched again instead of reusing the earlier one.
            Data.xDoc.Save(Data.fileName);
            Data.loadXML();
            xnLst = Data.xDoc.GetElementsByTagName("ManufacturingProcess");
            foreach (XmlNode childnode in xnLst)
            {
                // Second pass: per process, the lists collect the IN_STAGE_ID of each referenced
                // input and the STAGE_ID of each referenced output, in reference order.
                XmlNode secondChild = null;
                List<string> inputStageIDList = new List<string>();
                List<string> outputStageIDList = new List<string>();
                //Rearrange the input Output Stage ID on Op_parameter(Input material stage ID)
                foreach (XmlNode parameter in childnode)
                {
                    // secondChild is set only when this parameter is met before
                    // OP_I_MFR_MATERIAL_LIST among the process's children. The write at the end of
                    // the material-list branch depends on that order.
                    if (parameter.Name == "Parameter" && parameter.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                    {
                        secondChild = parameter;
                    }
                    if (parameter.Name == "Parameter" && parameter.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                    {
                        inputRef = parameter.Attributes["InputRefs"] != null ? parameter.Attributes["InputRefs"].Value.Split(',') : new string[0];
                        OutputRef = parameter.Attributes["OutputRefs"] != null ? parameter.Attributes["OutputRefs"].Value.Split(',') : new string[0];
                        foreach (string input in inputRef)
                        {
                            if (input != null && input != string.Empty)
                            {
                                XmlNodeList inputNodes = Data.xDoc.GetElementsByTagName("Inputs");
                                foreach (XmlNode inpt in inputNodes)
                                {
                                    foreach (XmlNode inputEle in inpt)
                                    {
                                        if (inputEle.Attributes["Id"].Value == input)
                                        {
                                            // Any Inputs element in the document is searched, and
                                            // every match is added, so a duplicated Id adds its
                                            // stage id more than once.
                                            inputStageIDList.Add(inputEle.Attributes["IN_STAGE_ID"].Value);
                                        }
                                    }
                                }
                            }

                        }
                        foreach (string output in OutputRef)
                        {
                            if (output != null && output != string.Empty)
                            {
                                XmlNodeList outpt1 = Data.xDoc.GetElementsByTagName("Outputs");
                                foreach (XmlNode otput1 in outpt1)
                                {
                                    foreach (XmlNode outputEle in otput1)
                                    {
                                        if (outputEle.Attributes["Id"].Value == output)
                                        {
                                            outputStageIDList.Add(outputEle.Attributes["STAGE_ID"].Value);
                                        }
                                    }
                                }
                            }
                        }
                        // Inputs come first, then outputs. For example, two inputs at stage 2 and
                        // one output at stage 1 give the value 2,2,1.
                        secondChild.Attributes["Value"].Value = string.Join(",", inputStageIDList.Concat(outputStageIDList));
                    }

                }
            }
            // This final save keeps the second pass; unlike the first, it is not followed by
            // Data.loadXML inside this method.
            Data.xDoc.Save(Data.fileName);
        }
        #endregion DELETE PROCESS

        #region MOVE NODE:Process, Procedure and Operation
        /// <summary>
        /// Move the the Object UP and DOWN
        /// Objects coulb be of type: Process, Procedure and Operation
        /// Process Object (Move UP and Down):
        /// 1. Method to move the object UP and DOWN (Process, Procedure, Operation)
        /// 2. Transitioning the XML: Drag and Drop. 
        /// </summary>
        /// <param name="PLM_STAGE_ID"></param>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static string Move(string PLM_STAGE_ID, string Direction, string type)
        {
            string Result = "Failure";
            try
            {
                // All three arguments are JSON strings; an argument that deserializes to null
                // throws on ToString and the method returns "Failure".
                PLM_STAGE_ID = JsonConvert.DeserializeObject<string>(PLM_STAGE_ID).ToString();
                Direction = JsonConvert.DeserializeObject<string>(Direction).ToString();
                type = JsonConvert.DeserializeObject<string>(type).ToString();
                if (type == "ManufacturingProcess")
                {
                    // For a process, moveNode's own result is passed back, which can be the
                    // "cannot be moved further" message.
                    Result = moveNode(PLM_STAGE_ID, Direction);
                }
                else if (type == "ManufacturingProcedure")
                {
                    MoveProcedure(PLM_STAGE_ID, Direction);
                }
                else if (type == "ManufacturingOperation")
                {
                    MoveOperation(PLM_STAGE_ID, Direction);
                }
                // Runs for every type after the move, so renameProcess re-derives BOM, input and
                // material stage ids from the reordered processes.
                Data.convertXML();
                renameProcess();
                // MoveProcedure and MoveOperation return nothing, so reaching this point without
                // an exception is reported as success.
                if (type != "ManufacturingProcess")
                {
                    Result = "Success";
                }
            }
            catch (Exception)
            {
                Result = "Failure";
            }
            return Result;
        }

        /// <summary>
        /// Move the Process object UP and DOWN:
        /// Based on the Direction.
        /// Also update the Template XML on movement of Process:Drag and Drop
        /// </summary>
        /// <param name="PLM_STAGE_ID"></param>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static string moveNode(string PLM_STAGE_ID, string Direction)
        {
            // The clones are built first and inserted only at the end. The removal loops below
            // select BOM items, inputs and outputs by the same stage ids that the clones carry.
            List<XmlNode> clonedNodes = new List<XmlNode>();
            XmlNodeList BomXmlNd = null;
            XmlNodeList OutputXmNd = null;
            XmlNodeList InputXmNd = null;
            List<XmlNode> BOMnew = new List<XmlNode>();
            List<XmlNode> outputNew = new List<XmlNode>();
            List<XmlNode> inputNew = new List<XmlNode>();

            XmlNode lowerNode = null;
            XmlNode node = null;
            XmlNode upperNode = null;
            XmlNode clonedNode = null;
            string stageID1 = string.Empty;
            string stageID2 = string.Empty;
            string returnstring = string.Empty;
            string Result = "Failure";

            string[] materialStageIDs = null;

            int childPosition = 0;
            int childPosition1 = 0;

            try
            {
                // Only the first BOM, Outputs and Inputs elements of the document, index 0, are
                // read and changed below.
                BomXmlNd = Data.xDoc.GetElementsByTagName("BOM");
                OutputXmNd = Data.xDoc.GetElementsByTagName("Outputs");
                InputXmNd = Data.xDoc.GetElementsByTagName("Inputs");
                string othPLMStageID = string.Empty;
                if (Direction == "UP")
                {
                    lowerNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");
                    // The last segment of the id is the position among siblings. For example,
                    // moving 2.3 UP makes 2.3 the lower node and 2.2 the upper node.
                    childPosition1 = Convert.ToInt16(PLM_STAGE_ID.Split('.').Last());
                    childPosition1--;
                    othPLMStageID = PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf('.')) + "." + childPosition1.ToString();
                    upperNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                }
                else
                {
                    // For DOWN the selected node is the upper one. Moving 2.3 DOWN pairs it with
                    // 2.4 as the lower node.
                    upperNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");
                    childPosition1 = Convert.ToInt16(PLM_STAGE_ID.Split('.').Last());
                    childPosition1++;
                    othPLMStageID = PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf('.')) + "." + childPosition1.ToString();
                    lowerNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                }
                // When the upper neighbour is missing, for example UP from 2.1 to 2.0, upperNode
                // is null, this line throws, and the catch returns "Failure".
                node = upperNode.ParentNode;
                // When the lower neighbour is missing, for example DOWN from the last process,
                // nothing changes and Result stays "Failure".
                if (lowerNode != null)
                {
                    // Rejects a neighbour position of zero or one beyond the parent's child count
                    // and returns the explanatory failure message instead.
                    if (childPosition1 != 0 && childPosition1 <= node.ChildNodes.Count)
                    {
                        // stageID1 is the upper slot's STAGE_ID and stageID2 the lower slot's. The
                        // two processes trade these values through their dependent entries.
                        stageID1 = upperNode.Attributes["STAGE_ID"].Value;
                        stageID2 = lowerNode.Attributes["STAGE_ID"].Value;
                        clonedNode = lowerNode.CloneNode(true);
                        foreach (XmlNode param1 in clonedNode.ChildNodes)
                        {
                            if (param1.Attributes["Name"] != null && param1.Attributes["Name"].Value != "" && param1.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                            {
                                // RemoveEmptyEntries drops blanks from values such as "5,,5". An
                                // empty or absent Value leaves the parameter unchanged.
                                materialStageIDs = param1.Attributes["Value"] != null && param1.Attributes["Value"].Value != "" ? param1.Attributes["Value"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries) : null;
                                if (materialStageIDs != null)
                                {
                                    for (int i = 0; i < materialStageIDs.Length; i++)
                                    {
                                        // The lower process moves into the upper slot, so every
                                        // entry becomes stageID1. For example, with upper 4 and
                                        // lower 5, the value 5,5,5 becomes 4,4,4.
                                        materialStageIDs[i] = stageID1;
                                    }
                                    param1.Attributes["Value"].Value = string.Join(",", materialStageIDs);
                                }

                            }
                        }
                        clonedNodes.Add(clonedNode);
                        foreach (XmlNode bomItem in BomXmlNd[0].ChildNodes)
                        {
                            XmlNode cloned = bomItem.CloneNode(true);
                            // Clones the BOM items tied to the selected process's PLM id and
                            // relabels them with the other position's PLM id and stageID2. The
                            // originals are removed further down.
                            if (PLM_STAGE_ID != string.Empty && cloned.Attributes["BOM_PLM_STAGE_ID"].Value == PLM_STAGE_ID)
                            {
                                cloned.Attributes["StageID"].Value = stageID2;
                                cloned.Attributes["BOM_PLM_STAGE_ID"].Value = othPLMStageID;
                                BOMnew.Add(cloned);
                                childPosition++;
                            }
                            
                        }
                        childPosition = 0;
                        childPosition1 = 0;
                        // The upper process moves into the lower slot, so its material stage
                        // entries are all set to stageID2.
                        clonedNode = upperNode.CloneNode(true);
                        foreach (XmlNode param1 in clonedNode.ChildNodes)
                        {
                            if (param1.Attributes["Name"] != null && param1.Attributes["Name"].Value != "" && param1.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                            {
                                materialStageIDs = param1.Attributes["Value"] != null && param1.Attributes["Value"].Value != "" ? param1.Attributes["Value"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries) : null;
                                if (materialStageIDs != null)
                                {
                                    for (int i = 0; i < materialStageIDs.Length; i++)
                                    {
                                        materialStageIDs[i] = stageID2;
                                    }
                                    param1.Attributes["Value"].Value = string.Join(",", materialStageIDs);
                                }

                            }
                        }
                        clonedNodes.Add(clonedNode);
                       foreach (XmlNode bomItem in BomXmlNd[0].ChildNodes)
                        {
                            XmlNode cloned = bomItem.CloneNode(true);
                            // BOM items tied to the neighbour's PLM id get stageID1 and the
                            // selected process's PLM id, mirroring the clones made above.
                            if (othPLMStageID!= string.Empty && cloned.Attributes["BOM_PLM_STAGE_ID"].Value == othPLMStageID)
                            {
                                cloned.Attributes["StageID"].Value = stageID1;
                                cloned.Attributes["BOM_PLM_STAGE_ID"].Value = PLM_STAGE_ID;
                                BOMnew.Add(cloned);
                                childPosition++;
                            }
                            
                        }
                        // ChildNodes is a live list, so after each removal the index steps back to
                        // re-check the node that slid into position i.
                        for (int i = 0; i < BomXmlNd[0].ChildNodes.Count; i++)
                        {
                            if (BomXmlNd[0].ChildNodes[i].Attributes["StageID"].Value == stageID1
                                || BomXmlNd[0].ChildNodes[i].Attributes["StageID"].Value == stageID2)
                            {
                                BomXmlNd[0].ChildNodes[i].ParentNode.RemoveChild(BomXmlNd[0].ChildNodes[i]);
                                i--;
                            }
                        }
                        // Each input at either stage is cloned with the stage swapped: 5 becomes 4
                        // and 4 becomes 5 when stageID1 is 4 and stageID2 is 5.
                        foreach (XmlNode inputItem in InputXmNd[0].ChildNodes)
                        {
                            XmlNode newInput = null;

                            if (inputItem.Attributes["IN_STAGE_ID"].Value == stageID2)
                            {
                                newInput = inputItem.CloneNode(true);
                                newInput.Attributes["IN_STAGE_ID"].Value = stageID1;
                                inputNew.Add(newInput);
                            }
                            else if (inputItem.Attributes["IN_STAGE_ID"].Value == stageID1)
                            {
                                newInput = inputItem.CloneNode(true);
                                newInput.Attributes["IN_STAGE_ID"].Value = stageID2;
                                inputNew.Add(newInput);
                            }
                        }
                        // Outputs are swapped the same way as inputs, by their STAGE_ID, into the
                        // outputNew list.
                        foreach (XmlNode outputItem in OutputXmNd[0].ChildNodes)
                        {
                            XmlNode newOutput = null;

                            if (outputItem.Attributes["STAGE_ID"].Value == stageID2)
                            {
                                newOutput = outputItem.CloneNode(true);
                                newOutput.Attributes["STAGE_ID"].Value = stageID1;
                                outputNew.Add(newOutput);
                            }
                            else if (outputItem.Attributes["STAGE_ID"].Value == stageID1)
                            {
                                newOutput = outputItem.CloneNode(true);
                                newOutput.Attributes["STAGE_ID"].Value = stageID2;
                                outputNew.Add(newOutput);
                            }
                        }
                        for (int i = 0; i < OutputXmNd[0].ChildNodes.Count; i++)
                        {
                            if (OutputXmNd[0].ChildNodes[i].Attributes["STAGE_ID"].Value == stageID2
                                || OutputXmNd[0].ChildNodes[i].Attributes["STAGE_ID"].Value == stageID1)
                            {
                                OutputXmNd[0].ChildNodes[i].ParentNode.RemoveChild(OutputXmNd[0].ChildNodes[i]);
                                i--;
                            }
                        }
                        for (int i = 0; i < InputXmNd[0].ChildNodes.Count; i++)
                        {
                            if (InputXmNd[0].ChildNodes[i].Attributes["IN_STAGE_ID"].Value == stageID2
                                || InputXmNd[0].ChildNodes[i].Attributes["IN_STAGE_ID"].Value == stageID1)
                            {
                                InputXmNd[0].ChildNodes[i].ParentNode.RemoveChild(InputXmNd[0].ChildNodes[i]);
                                i--;
                            }
                        }

                        // The lower clone goes before the upper node and the upper clone after it,
                        // and then both originals are removed. The clones keep their own STAGE_ID
                        // and PLM_STAGE_ID attributes; only their order and material stage lists
                        // change here.
                        node.InsertBefore(clonedNodes[0], upperNode);
                        node.InsertAfter(clonedNodes[1], upperNode);
                        node.RemoveChild(upperNode);
                        node.RemoveChild(lowerNode);
                        
                        // The new BOM items, outputs and inputs are appended only now. Appending
                        // them before the removal loops would have deleted them too, since they
                        // carry the same stage ids.
                        foreach (XmlNode newBomItem in BOMnew)
                        {
                            BomXmlNd[0].AppendChild(newBomItem);
                        }
                        foreach (XmlNode newOutputItem in outputNew)
                        {
                            OutputXmNd[0].AppendChild(newOutputItem);
                        }
                        foreach (XmlNode newInputItem in inputNew)
                        {
                            InputXmNd[0].AppendChild(newInputItem);
                        }

                        // Only a completed swap is saved here. Move follows it with
                        // Data.convertXML and renameProcess.
                        Data.xDoc.Save(Data.fileName);
                        Result = "Success";
                    }
                    else
                    {
                        Result = "Failure:Child cannot be moved further.";
                    }
                }
            }
            catch (Exception)
            {
                Result = "Failure";
            }
            return Result;
        }
        #endregion MOVE NODE

        #region COPY PASTE:
        public static string PasteNode(string CopyArray)
        {
            string Result = "Failure";
            // Deserialization sits outside the try, so malformed JSON throws to the caller instead
            // of returning "Failure".
            CopyArray CopyResult = JsonConvert.DeserializeObject<CopyArray>(CopyArray);
            try
            {

                // The copied element's name picks the copy routine. Each routine appends the copy
                // after the last child of its target and numbers its processes after the last
                // existing stage.
                if (CopyResult.Copy.Name == "ManufacturingProcess")
                {
                    copyProcessOperation(CopyResult);
                }

                //6.Check For the type of object that is being copied and perform the operation accordingly
                if (CopyResult.Copy.Name == "ManufacturingProcedure")
                {
                    copyProcedureOperation(CopyResult);
                }
                if (CopyResult.Copy.Name == "ManufacturingOperation")
                {
                    copyOpsOperation(CopyResult);
                }
                // Result is set before the saves and conversions, but an exception in any of them
                // still reaches the catch and changes it to "Failure".
                Result = "Success";

                //7.Save the Template XML
                Data.xDoc.Save(Data.fileName);

                //8.Transition XML
                Data.convertXML();

                //9.Reload XML to redraw the grid
                Data.loadXML();

                //10. Renaming Process
                renameProcess();

                // The second save and conversion come after renameProcess, so they work on the
                // stage ids it rewrote.
                Data.xDoc.Save(Data.fileName);

                //11.Transition XML
                Data.convertXML();

                //12.Reload XML to redraw the grid
                Data.loadXML();
            }
            catch (Exception)
            {
                //drop what the failed copy left in the document
                Data.loadXML();
                Result = "Failure";
            }
            return Result;
        }

        /// <summary>
        /// Copy the Process and paste it:
        /// Maintain the XML Structure:
        /// Copy the Process Node [X]
        /// Copy the Child Nodes of the copied Process [BOM, ManufacturingProcess]:
        /// Update the Stage IDs of Copied Process Node and BOM
        /// Update the MasterRecipe XML:
        /// Add the BOM Nodes of copied process to [BOM]
        /// Add the Process Nodes of Copied process to [ManufacturingProcess]
        /// Reload the Master XML
        /// Reload the UI [grid]
        /// Update process stage ids of the outputs.
        /// Save the Master XMl
        /// Reload the XML Transition with update [TransitionXML]: Hot 
        /// </summary>
        /// <param name="result"></param>
        public static void copyProcessOperation(CopyArray result)
        {
            int copyStageID = 0;
            string copiedPlmStageID = "";
            string inputRef = string.Empty;
            string inputStageID = string.Empty;
            string outputStageID = string.Empty;
            string OutputRef = string.Empty;
            string[] InputStageIDArray = null;
            string[] OutputStageIDArray = null;
            string[] inputRefArray = null;
            string[] stageIdArray = null;

            //1. Fetch the copied Node 
            XmlNode copyNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Copy.ID) + "]").CloneNode(true);
            // The copy is a deep clone that is not yet in the tree, so it can be edited freely.
            // The paste target is the element that will receive it as its last child.
            XmlNode pasteNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Paste.ID) + "]");
            XmlNode lastChild = pasteNode.LastChild;
            XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("BOM");

            //-- Start 
            copyStageID = getStageIDCopy(result.Paste.ID, true, ref copyStageID);
            // getStageIDCopy leaves copyStageID at the STAGE_ID of the target's last process, or
            // of an earlier procedure's last process when the target is empty.
            copiedPlmStageID = copyNode.Attributes["PLM_STAGE_ID"].Value;

            // The copy is numbered one past that stage. For example, if the target's last process
            // has STAGE_ID 7, the copy gets 8.
            copyStageID++;
            copyNode.Attributes["STAGE_ID"].Value = copyStageID.ToString();

            // OutputRef is filled from the material list's InputRefs attribute, and inputRefArray
            // is split from it. These are the Input ids the copy will duplicate.
            foreach (XmlNode param in copyNode.ChildNodes)
            {
                if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                {
                    inputStageID = param.Attributes["Value"].Value;
                }
                if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                {
                    outputStageID = param.Attributes["Value"].Value;
                    OutputRef = param.Attributes["InputRefs"].Value;
                }
            }
            InputStageIDArray = inputStageID.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            OutputStageIDArray = outputStageID.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            inputRefArray = OutputRef.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            // stageIdArray is index-aligned with inputRefArray: entry i receives the new id of the
            // Input copied from inputRefArray[i].
            if (inputRefArray != null && inputRefArray.Length > 0)
            {
                stageIdArray = new string[inputRefArray.Length];

            }
            for (int i = 0; i < inputRefArray.Length; i++)
            {
                if (inputRefArray[i] != null && inputRefArray[i] != "" && inputRefArray[i] != string.Empty)
                {
                    // The id is looked up on any element in the document that has an Id attribute.
                    // A missing element leaves stageIdArray[i] null and writes nothing.
                    XmlNode inpt = Data.xDoc.SelectSingleNode("//*[@Id=" + XPathLiteral(inputRefArray[i]) + "]");
                    if (inpt != null)
                    {
                        XmlNodeList inputNd = Data.xDoc.GetElementsByTagName("Inputs");
                        using (XmlWriter writer = inputNd[0].CreateNavigator().AppendChild())
                        {
                            // The new Input takes the id returned by Data.getInputMax, and that id
                            // is recorded for the BOM copies and the reference rewrite below.
                            string maxnodeId = Data.getInputMax();
                            stageIdArray[i] = maxnodeId;
                            writer.WriteStartElement("Input");
                            writer.WriteAttributeString("Id", maxnodeId);
                            writer.WriteAttributeString("ANumber", inpt.Attributes["ANumber"].Value);
                            writer.WriteAttributeString("Name", inpt.Attributes["Name"].Value);
                            writer.WriteAttributeString("Description", inpt.Attributes["Description"].Value);
                            writer.WriteAttributeString("FuncCategory", inpt.Attributes["FuncCategory"].Value);
                            writer.WriteAttributeString("Type", inpt.Attributes["Type"].Value);
                            writer.WriteAttributeString("IIGListed", inpt.Attributes["IIGListed"].Value);
                            writer.WriteAttributeString("AlternateGroup", inpt.Attributes["AlternateGroup"].Value);
                            writer.WriteAttributeString("Priority", inpt.Attributes["Priority"].Value);
                            writer.WriteAttributeString("PriorityText", inpt.Attributes["PriorityText"].Value);
                            // The copy belongs to the new stage, so IN_STAGE_ID is copyStageID
                            // rather than the source's value; Source defaults to an empty string
                            // when absent.
                            writer.WriteAttributeString("IN_STAGE_ID", copyStageID.ToString());
                            writer.WriteAttributeString("Source", inpt.Attributes["Source"] != null ? inpt.Attributes["Source"].Value : "");
                            // Only the QtyBatch and QtyUnit children are carried over, each with
                            // its Value and UOM.
                            foreach (XmlNode childNode in inpt.ChildNodes)
                            {
                                if (childNode.Name == "QtyBatch")
                                {
                                    writer.WriteStartElement("QtyBatch");
                                    writer.WriteAttributeString("Value", childNode.Attributes["Value"].Value);
                                    writer.WriteAttributeString("UOM", childNode.Attributes["UOM"].Value);
                                    writer.WriteEndElement();
                                }
                                if (childNode.Name == "QtyUnit")
                                {
                                    writer.WriteStartElement("QtyUnit");
                                    writer.WriteAttributeString("Value", childNode.Attributes["Value"].Value);
                                    writer.WriteAttributeString("UOM", childNode.Attributes["UOM"].Value);
                                    writer.WriteEndElement();
                                }
                            }
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            for (int i = 0; i < inputRefArray.Length; i++)
            {
                if (inputRefArray[i] != null && inputRefArray[i] != "" && inputRefArray[i] != string.Empty)
                {
                    foreach (XmlNode bomNodeItem in xnLst[0].ChildNodes)
                    {
                        // Each BOM item whose INPUT_ID matches the original input id gets a twin
                        // written for the new stage, without a break, so several matching items
                        // each get a copy.
                        if (bomNodeItem.Attributes["INPUT_ID"].Value == inputRefArray[i])
                        {
                            using (XmlWriter writer = xnLst[0].CreateNavigator().AppendChild())
                            {
                                writer.WriteStartElement("BOMItem");
                                writer.WriteAttributeString("IsScalable", bomNodeItem.Attributes["IsScalable"].Value);
                                writer.WriteAttributeString("MaterialCode", bomNodeItem.Attributes["MaterialCode"].Value);
                                writer.WriteAttributeString("StageID", copyStageID.ToString());
                                writer.WriteAttributeString("StandardQuantity", bomNodeItem.Attributes["StandardQuantity"].Value);
                                writer.WriteAttributeString("FunctionalCategory", bomNodeItem.Attributes["FunctionalCategory"].Value);
                                writer.WriteAttributeString("MaterialDescription", bomNodeItem.Attributes["MaterialDescription"].Value);
                                writer.WriteAttributeString("OperationID", bomNodeItem.Attributes["OperationID"].Value);
                                writer.WriteAttributeString("AlternateMaterialGroupID", bomNodeItem.Attributes["AlternateMaterialGroupID"].Value);
                                writer.WriteAttributeString("UOM", bomNodeItem.Attributes["UOM"].Value);
                                // Keeps the source's PLM prefix and replaces its last segment with
                                // the new stage. For example, 3.2 with copyStageID 8 becomes 3.8.
                                writer.WriteAttributeString("BOM_PLM_STAGE_ID", bomNodeItem.Attributes["BOM_PLM_STAGE_ID"].Value.Substring(0, bomNodeItem.Attributes["BOM_PLM_STAGE_ID"].Value.LastIndexOf(".")) + "." + copyStageID.ToString());
                                writer.WriteAttributeString("QTY_BATCH_VALUE", bomNodeItem.Attributes["QTY_BATCH_VALUE"].Value);
                                writer.WriteAttributeString("QTY_BATCH_UOM", bomNodeItem.Attributes["QTY_BATCH_UOM"].Value);
                                writer.WriteAttributeString("QTY_UNIT_VALUE", bomNodeItem.Attributes["QTY_UNIT_VALUE"].Value);
                                writer.WriteAttributeString("QTY_UNIT_UOM", bomNodeItem.Attributes["QTY_UNIT_UOM"].Value);
                                // Links the new BOM item to the new Input rather than the original
                                // one.
                                writer.WriteAttributeString("INPUT_ID", stageIdArray[i]);
                                writer.WriteAttributeString("PriorityText", bomNodeItem.Attributes["PriorityText"].Value);
                                writer.WriteAttributeString("Priority", bomNodeItem.Attributes["Priority"].Value);
                                writer.WriteAttributeString("IIGListed", bomNodeItem.Attributes["IIGListed"].Value);
                                writer.WriteAttributeString("Source", bomNodeItem.Attributes["Source"] != null ? bomNodeItem.Attributes["Source"].Value : "");
                                writer.WriteEndElement();
                            }
                        }
                    }
                }
            }

            // This block runs only when the copy has input references. A process with none keeps
            // its original material stage values.
            if (stageIdArray != null && stageIdArray.Length > 0)
            {
                foreach (XmlNode param in copyNode.ChildNodes)
                {
                    if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                    {
                        // The copy now references the new Input ids in the same order as the
                        // originals.
                        param.Attributes["InputRefs"].Value = string.Join(",", stageIdArray);
                    }
                    if (param.Name == "ProcessDetails")
                    {
                        for (int i = 0; inputRefArray != null && i < inputRefArray.Length; i++)
                        {
                            
                            // Old ids are swapped for new ones by plain text replacement, so every
                            // occurrence of the id text in the detail is changed. Empty text stays
                            // empty.
                            param.InnerText = (param.InnerText != null && param.InnerText != string.Empty && param.InnerText != "")? param.InnerText.Replace(inputRefArray[i], stageIdArray[i].ToString()) : "";
                        }


                    }
                    if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                    {
                        inputStageID = param.Attributes["Value"].Value;
                        string[] materialStageIDs = param.Attributes["Value"].Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (materialStageIDs != null && materialStageIDs.Length > 0)
                        {
                            for (int i = 0; i < materialStageIDs.Length; i++)
                            {
                                // Every entry of the material stage list is set to the copy's
                                // stage. For example, 3,3 becomes 8,8 when copyStageID is 8.
                                materialStageIDs[i] = copyStageID.ToString();
                            }
                            inputStageID = string.Join(",", materialStageIDs);
                            param.Attributes["Value"].Value = inputStageID;
                        }

                    }
                }
            }
            Data.xDoc.Save(Data.fileName);
            // XmlNode.InsertAfter with the target's former last child appends the copy at the end.
            // When the target had no children, lastChild is null and the copy becomes the first
            // and only child.
            pasteNode.InsertAfter(copyNode, lastChild);
            Data.xDoc.Save(Data.fileName);
            Data.convertXML();
            XmlNodeList xnLst1 = Data.xDoc.GetElementsByTagName("Outputs");
            // The target is looked up again by its id after Data.convertXML instead of reusing
            // pasteNode. The loop below leaves copiedPlmStageID at its last child's PLM_STAGE_ID.
            XmlNode pasteNode1 = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Paste.ID) + "]");

            foreach (XmlNode childNode in pasteNode1.ChildNodes)
            {
                copiedPlmStageID = childNode.Attributes["PLM_STAGE_ID"].Value;
            }
            foreach (XmlNode otput1 in xnLst1[0].ChildNodes)
            {
                // The comparison threshold is the STAGE_ID of the target's last child. Outputs at
                // or above it are moved up by one.
                if (
                    Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(copiedPlmStageID) + "]") != null
                    && Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(copiedPlmStageID) + "]").Attributes["STAGE_ID"] != null && Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(copiedPlmStageID) + "]") != null
                    && Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(copiedPlmStageID) + "]").Attributes["STAGE_ID"] != null
                    && copiedPlmStageID != null && copiedPlmStageID != string.Empty
                    && Convert.ToInt32(otput1.Attributes["STAGE_ID"].Value) >= Convert.ToInt32(Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(copiedPlmStageID) + "]").Attributes["STAGE_ID"].Value)
                   )
                {
                    // Makes room for the inserted stage. With a threshold of 8, outputs with
                    // STAGE_ID 8 and 9 become 9 and 10.
                    otput1.Attributes["STAGE_ID"].Value = (Convert.ToInt32(otput1.Attributes["STAGE_ID"].Value) + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Get the Correct process stage ids for the selected process:
        /// If in the template there are 3 (1,2,3) processes and all processes has respective outputs (1,2,3)
        /// and user selects concecutively Process 1 and Process 2 which have the outputs and deletes them from the template,
        /// then the output stage id for the Process is getting set as 2 where as it should be 1, if a new process is added newly 
        /// as process 1, so to maintain this, this method is being called.
        /// </summary>
        /// <param name="iD"></param>
        /// <param name="flag"></param>
        /// <param name="StageID"></param>
        /// <returns></returns>
        public static int getStageID(string iD,bool flag, ref int StageID)
        {
            // Uses the STAGE_ID of the node's last child, since the loop overwrites StageID on
            // each child. StageID is passed by ref, so the value found in a recursive call reaches
            // the caller.
            if (flag)
            {
                XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("MasterRecipe");

                XmlNode node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(iD) + "]");
                bool childFlag = true;
                if (node != null)
                {
                    node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(iD) + "]").CloneNode(true);
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        StageID = Convert.ToInt32(childNode.Attributes["STAGE_ID"].Value);
                        childFlag = false;
                    }
                    // With no children, the search steps back one sibling by decrementing the last
                    // segment. For example, 2.3 becomes 2.2.
                    if (childFlag)
                    {
                        string PLMStageID = "";
                        var position = Convert.ToInt32(node.Attributes["PLM_STAGE_ID"].Value.Split('.').Last());
                        position--;
                        PLMStageID = node.Attributes["PLM_STAGE_ID"].Value.Substring(0, node.Attributes["PLM_STAGE_ID"].Value.LastIndexOf('.') + 1) + position.ToString();
                        // Recursion stops at a node with children or at an id that matches
                        // nothing, such as 2.0. In the second case StageID keeps whatever value it
                        // held.
                        getStageID(PLMStageID, true, ref StageID);
                    }
                }
            }
            return StageID;
        }

        public static int getStageIDCopy(string iD, bool flag, ref int StageID)
        {
            if (flag)
            {
                XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("MasterRecipe");

                XmlNode node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(iD) + "]");
                bool childFlag = true;
                if (node != null)
                {
                    node = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(iD) + "]").CloneNode(true);
                    // As in getStageID, the value found is the last child's STAGE_ID.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        StageID = Convert.ToInt32(childNode.Attributes["STAGE_ID"].Value);
                        childFlag = false;
                    }
                    if (childFlag)
                    {
                        string PLMStageID = "";
                        // Unlike getStageID, the fallback steps back through the first segment.
                        // For example, an empty target 3.2 makes the search continue at 2.1.
                        var position = Convert.ToInt32(node.Attributes["PLM_STAGE_ID"].Value.Split('.').First());
                        position--;
                        // Reaching the first position ends the search without a match.
                        // DeleteNode's caller passes 0, so the copy then gets stage 1 after the
                        // increment.
                        if (position == 0)
                        {
                            return StageID;
                        }
                        PLMStageID = position.ToString() + ".1";
                        getStageIDCopy(PLMStageID, true, ref StageID);
                    }
                }
            }
            return StageID;
        }
        /// <summary>
        /// Copy the Procedure and paste it:
        /// Maintain the XML Structure:
        /// Copy the Process Node [X]
        /// Copy the Child Nodes of the copied Process [BOM, ManufacturingProcess]:
        /// Update the Stage IDs of Copied Process Node and BOM
        /// Update the MasterRecipe XML:
        /// Add the BOM Nodes of copied process to [BOM]
        /// Add the Process Nodes of Copied process to [ManufacturingProcess]
        /// Reload the Master XML
        /// Reload the UI [grid]
        /// Save the Master XMl
        /// Reload the XML Transition with update [TransitionXML]: Hot 
        /// </summary>
        /// <param name="result"></param>
        public static void copyProcedureOperation(CopyArray result)
        {
            // The try only rethrows, so any failure here, such as a target with no procedures
            // (lastChild null), surfaces in PasteNode's catch.
            try
            {
                int copyStageID = 0;
                string inputRef = string.Empty;
                string outputRef = string.Empty;
                string inputStageID = string.Empty;
                string outputStageID = string.Empty;
                string[] InputStageIDArray = null;
                string[] OutputStageIDArray = null;
                //1. Fetch the copied Node 
                XmlNode copyNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Copy.ID) + "]").CloneNode(true);
                XmlNode pasteNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Paste.ID) + "]");
                XmlNode lastChild = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Paste.ID) + "]").LastChild;
                XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("BOM");

                //-- Start 
                foreach (XmlNode ProcessNode in lastChild.ChildNodes)
                {
                    // Starts numbering after the STAGE_ID of the last process in the target's last
                    // procedure.
                    copyStageID = Convert.ToInt32(ProcessNode.Attributes["STAGE_ID"].Value);
                }
                foreach (XmlNode ProcessNode in copyNode.ChildNodes)
                {
                    // Each copied process gets the next stage in turn. For example, after stage 6,
                    // three processes become 7, 8 and 9.
                    copyStageID++;
                    foreach (XmlNode param in ProcessNode.ChildNodes)
                    {
                        if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                        {
                            inputRef = param.Attributes["Value"].Value;
                        }
                        if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                        {
                            outputRef = param.Attributes["Value"].Value;
                        }
                    }
                    // The two lists are read as pairs by index: entry i of the material stage list
                    // goes with entry i of the material list's Value. The Value list must
                    // therefore be at least as long.
                    InputStageIDArray = inputRef.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    OutputStageIDArray = outputRef.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < InputStageIDArray.Length; i++)
                    {
                        foreach (XmlNode bomNodeItem in xnLst[0].ChildNodes)
                        {
                            // Picks the BOM item at the listed stage whose MaterialCode matches
                            // the paired entry.
                            if (bomNodeItem.Attributes["StageID"].Value == InputStageIDArray[i] && bomNodeItem.Attributes["MaterialCode"].Value == OutputStageIDArray[i])
                            {
                                using (XmlWriter writer = xnLst[0].CreateNavigator().AppendChild())
                                {
                                    writer.WriteStartElement("BOMItem");
                                    writer.WriteAttributeString("MaterialCode", bomNodeItem.Attributes["MaterialCode"].Value);
                                    writer.WriteAttributeString("MaterialDescription", bomNodeItem.Attributes["MaterialDescription"].Value);
                                    writer.WriteAttributeString("StandardQuantity", bomNodeItem.Attributes["StandardQuantity"].Value);
                                    writer.WriteAttributeString("UOM", bomNodeItem.Attributes["UOM"].Value);
                                    writer.WriteAttributeString("StageID", copyStageID.ToString());
                                    writer.WriteAttributeString("AlternateMaterialGroupID", bomNodeItem.Attributes["AlternateMaterialGroupID"].Value);
                                    writer.WriteAttributeString("OperationID", bomNodeItem.Attributes["OperationID"].Value);
                                    writer.WriteAttributeString("FunctionalCategory", bomNodeItem.Attributes["FunctionalCategory"].Value);
                                    writer.WriteAttributeString("IsScalable", bomNodeItem.Attributes["IsScalable"].Value);
                                    writer.WriteAttributeString("QTY_BATCH_VALUE", bomNodeItem.Attributes["QTY_BATCH_VALUE"].Value);
                                    writer.WriteAttributeString("QTY_BATCH_UOM", bomNodeItem.Attributes["QTY_BATCH_UOM"].Value);
                                    writer.WriteAttributeString("QTY_UNIT_VALUE", bomNodeItem.Attributes["QTY_UNIT_VALUE"].Value);
                                    writer.WriteAttributeString("QTY_UNIT_UOM", bomNodeItem.Attributes["QTY_UNIT_UOM"].Value);
                                    // The new BOM item keeps the source's INPUT_ID and
                                    // BOM_PLM_STAGE_ID, so it shares the same Input element; only
                                    // StageID changes.
                                    writer.WriteAttributeString("INPUT_ID", bomNodeItem.Attributes["INPUT_ID"].Value);
                                    writer.WriteAttributeString("PriorityText", bomNodeItem.Attributes["PriorityText"].Value);
                                    writer.WriteAttributeString("Priority", bomNodeItem.Attributes["Priority"].Value);
                                    writer.WriteAttributeString("IIGListed", bomNodeItem.Attributes["IIGListed"].Value);
                                    writer.WriteAttributeString("BOM_PLM_STAGE_ID", bomNodeItem.Attributes["BOM_PLM_STAGE_ID"].Value);
                                    writer.WriteEndElement();
                                    // The writer is disposed when the using block is left, which
                                    // writes the element into the BOM element. The break also
                                    // stops the scan at the first match, so each pair yields at
                                    // most one copy.
                                    break;
                                }
                            }
                        }

                    }
                   

                    // The process's new STAGE_ID is set after its BOM copies are written, and only
                    // in the clone, not in the source.
                    ProcessNode.Attributes["STAGE_ID"].Value = copyStageID.ToString();
                   
                }
                // Appends the copied procedure after the target's last procedure, then saves and
                // converts.
                pasteNode.InsertAfter(copyNode, lastChild);
                Data.xDoc.Save(Data.fileName);
                Data.convertXML();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copy the Operation and paste it:
        /// Maintain the XML Structure:
        /// Copy the Process Node [X]
        /// Copy the Child Nodes of the copied Process [BOM, ManufacturingProcess]:
        /// Update the Stage IDs of Copied Process Node and BOM
        /// Update the MasterRecipe XML:
        /// Add the BOM Nodes of copied process to [BOM]
        /// Add the Process Nodes of Copied process to [ManufacturingProcess]
        /// Reload the Master XML
        /// Reload the UI [grid]
        /// Save the Master XMl
        /// Reload the XML Transition with update [TransitionXML]: Hot 
        /// </summary>
        /// <param name="result"></param>
        public static void copyOpsOperation(CopyArray result)
        {
            try
            {
                int copyStageID = 0;
                string inputRef = string.Empty;
                string outputRef = string.Empty;
                string inputStageID = string.Empty;
                string outputStageID = string.Empty;
                string[] InputStageIDArray = null;
                string[] OutputStageIDArray = null;
                //1. Fetch the copied Node 
                XmlNode copyNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(result.Copy.ID) + "]").CloneNode(true);
                // The copy always goes after the last child of the first ProcessSegment;
                // result.Paste.ID is not used in this routine.
                XmlNodeList processSegment = Data.xDoc.GetElementsByTagName("ProcessSegment");
                XmlNode lastChild = processSegment[0].LastChild;
                XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("BOM");

                //-- Start 
                foreach (XmlNode procedureNode in lastChild.ChildNodes)
                {
                    foreach (XmlNode operationNode in procedureNode.ChildNodes)
                    {
                        if (operationNode.Name == "ManufacturingProcess")
                        {
                            // Leaves copyStageID at the STAGE_ID of the last ManufacturingProcess
                            // found under the last operation's procedures.
                            copyStageID = Convert.ToInt32(operationNode.Attributes["STAGE_ID"].Value);
                        }

                    }
                }
                foreach (XmlNode Procedre in copyNode.ChildNodes)
                {
                    foreach (XmlNode ProcesNode in Procedre.ChildNodes)
                    {
                        // Processes are numbered in document order across all copied procedures.
                        // If the last stage is 12 and the copied procedures hold 2 and 1
                        // processes, they become 13, 14 and 15.
                        copyStageID++;
                        foreach (XmlNode param in ProcesNode.ChildNodes)
                        {
                            if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_INPUT_MATERIALS_STAGE_ID")
                            {
                                inputRef = param.Attributes["Value"].Value;
                            }
                            if (param.Name == "Parameter" && param.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                            {
                                outputRef = param.Attributes["Value"].Value;
                            }
                        }
                        InputStageIDArray = inputRef.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        OutputStageIDArray = outputRef.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (InputStageIDArray != null && InputStageIDArray.Length > 0)
                        {
                            for (int i = 0; i < InputStageIDArray.Length; i++)
                            {
                                foreach (XmlNode bomNodeItem in xnLst[0].ChildNodes)
                                {

                                    // Uses the same index pairing as copyProcedureOperation, so
                                    // the material list's Value needs at least as many entries as
                                    // the material stage list.
                                    if (bomNodeItem.Attributes["StageID"].Value == InputStageIDArray[i] && bomNodeItem.Attributes["MaterialCode"].Value == OutputStageIDArray[i])
                                    {
                                        using (XmlWriter writer = xnLst[0].CreateNavigator().AppendChild())
                                        {
                                            writer.WriteStartElement("BOMItem");
                                            writer.WriteAttributeString("MaterialCode", bomNodeItem.Attributes["MaterialCode"].Value);
                                            writer.WriteAttributeString("MaterialDescription", bomNodeItem.Attributes["MaterialDescription"].Value);
                                            writer.WriteAttributeString("StandardQuantity", bomNodeItem.Attributes["StandardQuantity"].Value);
                                            writer.WriteAttributeString("UOM", bomNodeItem.Attributes["UOM"].Value);
                                            writer.WriteAttributeString("StageID", copyStageID.ToString());
                                            writer.WriteAttributeString("AlternateMaterialGroupID", bomNodeItem.Attributes["AlternateMaterialGroupID"].Value);
                                            writer.WriteAttributeString("OperationID", bomNodeItem.Attributes["OperationID"].Value);
                                            writer.WriteAttributeString("FunctionalCategory", bomNodeItem.Attributes["FunctionalCategory"].Value);
                                            writer.WriteAttributeString("IsScalable", bomNodeItem.Attributes["IsScalable"].Value);
                                            writer.WriteAttributeString("QTY_BATCH_VALUE", bomNodeItem.Attributes["QTY_BATCH_VALUE"].Value);
                                            writer.WriteAttributeString("QTY_BATCH_UOM", bomNodeItem.Attributes["QTY_BATCH_UOM"].Value);
                                            writer.WriteAttributeString("QTY_UNIT_VALUE", bomNodeItem.Attributes["QTY_UNIT_VALUE"].Value);
                                            writer.WriteAttributeString("QTY_UNIT_UOM", bomNodeItem.Attributes["QTY_UNIT_UOM"].Value);
                                            writer.WriteAttributeString("INPUT_ID", bomNodeItem.Attributes["INPUT_ID"].Value);
                                            writer.WriteAttributeString("PriorityText", bomNodeItem.Attributes["PriorityText"].Value);
                                            writer.WriteAttributeString("Priority", bomNodeItem.Attributes["Priority"].Value);
                                            writer.WriteAttributeString("IIGListed", bomNodeItem.Attributes["IIGListed"].Value);
                                            writer.WriteAttributeString("BOM_PLM_STAGE_ID", bomNodeItem.Attributes["BOM_PLM_STAGE_ID"].Value);
                                            writer.WriteEndElement();

                                        }
                                        // Stops at the first matching BOM item after it has been
                                        // written, so each pair yields at most one copy.
                                        break;
                                    }
                                }
                            }
                        }
                        ProcesNode.Attributes["STAGE_ID"].Value = copyStageID.ToString();
                    }
                }
                // The copied operation is appended at the end of the first ProcessSegment, then
                // saved and converted.
                processSegment[0].InsertAfter(copyNode, lastChild);
                Data.xDoc.Save(Data.fileName);
                Data.convertXML();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion COPY PASTE

        #region RE ARRANGE
        /// <summary>
        /// Move the Procedure UP and Down:
        /// Rent through the XML and get the node:
        /// Move the selected Node:
        /// Save and transition the XML.
        /// </summary>
        /// <param name="PLM_STAGE_ID"></param>
        /// <param name="Direction"></param>
        public static void MoveProcedure(string PLM_STAGE_ID, string Direction)
        {
            XmlNode childNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");
            XmlNode previousNode = null;
            // The parent is found from the id's prefix, so 2.3 has parent 2. An id without a dot
            // makes Substring throw, which Move reports as "Failure".
            XmlNode parentNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf("."))) + "]");
            string othPLMStageID = "";
            // The last segment is the procedure's position. UP pairs it with position-1 and DOWN
            // with position+1.
            var position = Convert.ToInt32(PLM_STAGE_ID.Substring(PLM_STAGE_ID.LastIndexOf(".") + 1));
            if (Direction == "UP")
            {
                othPLMStageID = PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf(".")) + "." + (position - 1).ToString();
                previousNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                if (previousNode != null)
                {
                    // InsertAfter detaches a node that is already in the tree before inserting it,
                    // so moving the previous sibling after the selected one swaps the two.
                    parentNode.InsertAfter(previousNode, childNode);
                }
            }
            else
            {
                othPLMStageID = PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf(".")) + "." + (position + 1).ToString();
                previousNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                if (previousNode != null)
                {
                    // DOWN places the selected procedure after its next sibling. When no neighbour
                    // exists, nothing moves, but the save and rename steps still run.
                    parentNode.InsertAfter(childNode, previousNode);
                }
            }
            // After the move, the document is saved, converted and reloaded before renameOutput
            // re-aligns output stages.
            Data.xDoc.Save(Data.fileName);
            Data.convertXML();
            Data.loadXML();
            renameOutput();
        }

        /// <summary>
        /// Move the Operation UP and Down:
        /// Rent through the XML and get the node:
        /// Move the selected Node:
        /// Save and transition the XML.
        /// </summary>
        /// <param name="PLM_STAGE_ID"></param>
        /// <param name="Direction"></param>
        private static void MoveOperation(string PLM_STAGE_ID, string Direction)
        {
            XmlNode childNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(PLM_STAGE_ID) + "]");
            XmlNode previousNode = null;
            XmlNodeList processSegments = Data.xDoc.GetElementsByTagName("ProcessSegment");
            string othPLMStageID = "";
            // Operation ids are plain integers, so a dotted id makes Convert.ToInt32 throw and
            // Move returns "Failure".
            var position = Convert.ToInt32(PLM_STAGE_ID);
            if (Direction == "UP")
            {
                position--;
                othPLMStageID = position.ToString();
                previousNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                if (previousNode != null)
                {
                    // Uses the same swap as MoveProcedure, but within the first ProcessSegment.
                    processSegments[0].InsertAfter(previousNode, childNode);
                }
            }
            else
            {
                position++;
                othPLMStageID = position.ToString();
                previousNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]");
                if (previousNode != null)
                {
                    processSegments[0].InsertAfter(childNode, previousNode);
                }
            }
            Data.xDoc.Save(Data.fileName);
            Data.convertXML();
            Data.loadXML();
            renameOutput();
        }


        /// <summary>
        /// RE-Set the Outputs with the new Index
        /// if any block is deleted it sets the output index with the output deleted and perform the update.
        /// </summary>
        public static void renameOutput()
        {
            // Each process that has an Output_Added attribute hands its current STAGE_ID to the
            // output whose Id equals that attribute.
            XmlNodeList xnLst = Data.xDoc.GetElementsByTagName("ManufacturingProcess");
            foreach (XmlNode childnode in xnLst)
            {
                XmlNodeList outpt = Data.xDoc.GetElementsByTagName("Outputs");
                foreach (XmlNode otput in outpt)
                {
                    foreach (XmlNode otputEle in otput.ChildNodes)
                    {
                        // For example, a process with STAGE_ID 6 whose Output_Added equals an
                        // output's Id sets that output's STAGE_ID to 6. Processes without the
                        // attribute are skipped.
                        if (childnode.Attributes["Output_Added"] != null && otputEle.Attributes["Id"].Value == childnode.Attributes["Output_Added"].Value)
                        {
                            otputEle.Attributes["STAGE_ID"].Value = childnode.Attributes["STAGE_ID"].Value;
                        }
                    }
                }
            }
            Data.xDoc.Save(Data.fileName);
            // renameProcess then recomputes the BOM, input and material stage lists against the
            // outputs' new stages before the document is reloaded.
            renameProcess();

            Data.loadXML();
        }

        /// <summary>
        /// Rearrange the Outputs on Delete of the Process
        /// </summary>
        /// <param name="PLM_STAGE_ID">stage id to be deleted</param>
        public static void ReArrangeOutput(string PLM_STAGE_ID)
        {
            // Finds the stage just before the one being removed, then lowers every output above it
            // by one. Nothing is saved here, so the caller must save.
            XmlNodeList outpt = Data.xDoc.GetElementsByTagName("Outputs");
            string othPLMStageID = PLM_STAGE_ID;
            var enteredChildIndex = Convert.ToInt32( PLM_STAGE_ID.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries).Last());
            enteredChildIndex --;
            // Steps back one sibling. For example, 2.3 gives 2.2 as the candidate predecessor.
            othPLMStageID = PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf(".")) + "." + enteredChildIndex.ToString();
            decimal decOPIDNew;
            if (Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]") == null)
            {
                // With no previous sibling, the prefix is read as a decimal and lowered by 0.1.
                // For example, 2.1 gives 2, then 1.9, and the search tries 1.9, 1.8 and so on
                // until a node is found or the value reaches zero.
                decOPIDNew = Convert.ToDecimal(PLM_STAGE_ID.Substring(0, PLM_STAGE_ID.LastIndexOf("."))) - Convert.ToDecimal(0.1);
                othPLMStageID = decOPIDNew.ToString();
                do
                {
                    // An id that exists is replaced by its last child's PLM_STAGE_ID. The loop
                    // then stops if that child id matches a node.
                    if (Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]") != null)
                    {
                        foreach (XmlNode childNode in Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]").ChildNodes)
                        {
                            othPLMStageID = childNode.Attributes["PLM_STAGE_ID"].Value;
                        }
                    }
                    else
                    {
                        decOPIDNew = Convert.ToDecimal(othPLMStageID) - Convert.ToDecimal(0.1);
                        othPLMStageID = decOPIDNew.ToString();
                    }
                } while (Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]") == null && decOPIDNew > 0);
            }
            else
            {
                // The predecessor exists here, so the first pass moves to the PLM_STAGE_ID of its
                // last child. The decimal step-down applies only if that id matches nothing.
                do
                {
                    if (Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]") != null)
                    {
                        foreach (XmlNode childNode in Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]").ChildNodes)
                        {
                            othPLMStageID = childNode.Attributes["PLM_STAGE_ID"].Value;
                        }
                    }
                    else
                    {
                        decOPIDNew = Convert.ToDecimal(othPLMStageID) - Convert.ToDecimal(0.1);
                        othPLMStageID = decOPIDNew.ToString();
                    }
                } while (Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]") == null);
            }
            foreach (XmlNode otput in outpt[0].ChildNodes)
            {
                // Outputs above the predecessor's STAGE_ID drop by one. If no node was found, the
                // threshold is 0 and every output with a positive STAGE_ID is lowered; with
                // threshold 4, outputs 5 and 6 become 4 and 5.
                if (Convert.ToInt32(otput.Attributes["STAGE_ID"].Value) > Convert.ToInt32(Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(othPLMStageID) + "]")?.Attributes["STAGE_ID"].Value ?? "0"))
                {
                    otput.Attributes["STAGE_ID"].Value = (Convert.ToInt32(otput.Attributes["STAGE_ID"].Value) - 1).ToString();
                }
            }
        }
        #endregion
    }
}
