/*
 * Builds a PDFCreator model for one MFR record from an MFR.xml file and the JSON files beside it
 * (details_info, ChangeHistory, Workflow), and saves HTML split into header, footer and body
 * files. createPDF picks the record folder in one of two ways. A non-empty Path is taken relative
 * to the PDFServiceFolder app setting and is checked by EnsureInsideFolder. A null or empty Path
 * uses the shared Data.folderPath and Data.MFR_NO, which is what PDFCreatorIndex relies on. The
 * XML is read section by section into product fields, control points, a sorted BOM, and two walks
 * of the first ProcessSegment: one builds the operation tree and a global equipment list, the
 * other builds per-procedure schematics. SaveHTML writes into the Data-based folder, so it depends
 * on Data.folderPath and Data.MFR_NO being set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sellerex.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;

namespace Sellerex.DataLayer
{
    /// <summary>
    /// Has no fields of its own; the state it shares with callers is the static Data members and
    /// the PDFServiceFolder app setting.
    /// </summary>
    public class PDFCreatorLayer
    {
        /// <summary>
        /// Builds the whole model in one pass. A non-empty Path takes the product code and name
        /// from details_info.json. A null or empty Path takes them from the XML and Data.MFRTitle.
        /// The same Path test is repeated later for change history, workflow and process details,
        /// so each source must be complete on its own. A missing XML element or attribute read
        /// through node[0].Attributes[...] ends in a NullReferenceException, because XmlNodeList
        /// returns null for an absent index and a missing attribute is null.
        /// </summary>
        public static PDFCreator createPDF(string Path)
        {
            /* GETTING ALL THE VALUES FORM MFR.XML*/
            PDFCreator obj = new PDFCreator();
            // This one document is queried by every later section, including the input lookups and
            // the Data.ExtractProcessDetails and Data.ExtractInprocess calls that receive it.
            XmlDocument doc = new XmlDocument();
            // Joined to Path with no separator, so the setting must end with a directory
            // separator; e.g. D:\Pdf\ with Path R1 gives D:\Pdf\R1/MFR.xml. A missing setting is
            // null, and null concatenates as nothing.
            string PDFServices = ConfigurationManager.AppSettings["PDFServiceFolder"];

            if (Path != null && Path != string.Empty && Path != "")
            {
                // Runs before any file is opened, so a Path that resolves outside the service
                // folder, such as ..\other, throws ArgumentException before anything is read.
                EnsureInsideFolder(PDFServices, Path);
                doc.Load(@"" + PDFServices + "" + Path + "/MFR.xml");
            }
            else
            {
                // Called before Data.folderPath and Data.MFR_NO are read, so whatever it changes
                // in that shared state is in place for this load and for the JSON reads below.
                Data.removeUnwanted();
                doc.Load(@"" + Data.folderPath + "" + Data.MFR_NO + "/MFR.xml");
            }

            XmlNodeList node = null;

            // prodInfo must exist before either branch assigns its members.
            obj.prodInfo = new ProductInfo();


            if (Path != null && Path != string.Empty && Path != "")
            {
                AgileProductInfo details_info = null;
                // File.ReadAllText throws if details_info.json is absent, whereas
                // ChangeHistory.json and Workflow.json are guarded with File.Exists. In this
                // branch the product code gets a blank Name and Description and its value comes
                // from MFRNewName; the XML ProductCode element is not read.
                details_info = JsonConvert.DeserializeObject<AgileProductInfo>(File.ReadAllText(@"" + PDFServices + "" + Path + "/details_info.json"));
                obj.prodInfo.prodCode = new ProductCode();
                obj.prodInfo.prodCode.Name = "";
                obj.prodInfo.prodCode.Description = "";
                obj.prodInfo.prodCode.value = details_info.MFRNewName;
                obj.prodInfo.Customer = details_info.Customer;
                obj.prodInfo.MFRName = details_info.Product_Name;

            }
            else
            {
                AgileProductInfo details_info = null;
                details_info = JsonConvert.DeserializeObject<AgileProductInfo>(File.ReadAllText(@"" + Data.folderPath + "" + Data.MFR_NO + "/details_info.json"));
                obj.prodInfo.Customer = details_info.Customer;
                node = doc.GetElementsByTagName("ns0:MasterFormulationRecord");
                // Data.MFRTitle is split on ':'; the first piece becomes the product code value
                // and the second the MFR name, e.g. A100:Tablet X gives code A100 and name Tablet
                // X. A title without a colon makes [1] throw IndexOutOfRangeException, and with
                // more colons only the second piece is kept (A:B:C gives B).
                obj.prodInfo.MFRName = Data.MFRTitle.Split(':')[1];
                node = doc.GetElementsByTagName("ProductCode");
                obj.prodInfo.prodCode = new ProductCode();
                obj.prodInfo.prodCode.Name = node[0].Attributes["Name"].Value;
                obj.prodInfo.prodCode.Description = node[0].Attributes["Description"].Value;
                obj.prodInfo.prodCode.value = Data.MFRTitle.Split(':').First();

            }

            // From here each section uses only the first element with the given tag anywhere in
            // the document, and needs its Name, Description and Value attributes; the node
            // variable is reused for each lookup.
            node = doc.GetElementsByTagName("ProductName");
            obj.prodInfo.prodName = new ProductName();
            obj.prodInfo.prodName.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.prodName.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.prodName.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("BatchSize");
            obj.prodInfo.batchSize = new BatchSize();
            obj.prodInfo.batchSize.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.batchSize.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.batchSize.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("ProductDescription");
            obj.prodInfo.prodDesc = new ProductDescription();
            obj.prodInfo.prodDesc.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.prodDesc.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.prodDesc.value = node[0].Attributes["Value"].Value;
            // The raw value is stored first and then replaced by its Data.htmlDecode result;
            // ProductDescription, LabelClaim, Calculation and Remarks get this treatment.
            obj.prodInfo.prodDesc.value = Data.htmlDecode(obj.prodInfo.prodDesc.value);


            node = doc.GetElementsByTagName("LabelClaim");
            obj.prodInfo.labelClaim = new LabelClaim();
            obj.prodInfo.labelClaim.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.labelClaim.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.labelClaim.value = node[0].Attributes["Value"].Value;
            obj.prodInfo.labelClaim.value = Data.htmlDecode(obj.prodInfo.labelClaim.value);
            node = doc.GetElementsByTagName("Shelflife");
            obj.prodInfo.shelfLife = new Shelflife();
            obj.prodInfo.shelfLife.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.shelfLife.Description = node[0].Attributes["Description"].Value;
            // Keeps only the whole-number part: 36.0 splits to 36, converts to 36 and is stored as
            // "36"; 036.5 also gives "36". A missing attribute, NA or blank text gives NA. Any
            // other non-numeric text before the first dot makes Convert.ToInt32 throw
            // FormatException.
            obj.prodInfo.shelfLife.value = (node[0].Attributes["Value"] != null &&
                               node[0].Attributes["Value"].Value != "NA" &&
                               node[0].Attributes["Value"].Value.Trim() != "") ?
                              Convert.ToInt32(node[0].Attributes["Value"].Value.Split('.').First()).ToString() : "NA";

            node = doc.GetElementsByTagName("StorageCondition");
            obj.prodInfo.stageCond = new StorageCondition();
            obj.prodInfo.stageCond.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.stageCond.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.stageCond.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("PrimaryPackaging");
            obj.prodInfo.priPackage = new PrimaryPackaging();
            obj.prodInfo.priPackage.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.priPackage.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.priPackage.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("PharmacopoeialReference");
            obj.prodInfo.phramaCo = new PharmacopoeialReference();
            obj.prodInfo.phramaCo.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.phramaCo.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.phramaCo.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("Calculation");
            obj.prodInfo.calc = new Calculation();
            obj.prodInfo.calc.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.calc.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.calc.value = node[0].Attributes["Value"].Value;
            obj.prodInfo.calc.value = Data.htmlDecode(obj.prodInfo.calc.value);

            node = doc.GetElementsByTagName("Precautions");
            obj.prodInfo.preCaution = new Precautions();
            obj.prodInfo.preCaution.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.preCaution.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.preCaution.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("Utilities");
            obj.prodInfo.utility = new Utilities();
            obj.prodInfo.utility.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.utility.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.utility.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("Accessories");
            obj.prodInfo.accessories = new Accessories();
            obj.prodInfo.accessories.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.accessories.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.accessories.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("ProductSpecificInstructions");
            obj.prodInfo.prodSpecific = new ProductSpecificInstructions();
            obj.prodInfo.prodSpecific.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.prodSpecific.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.prodSpecific.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("Remarks");
            obj.prodInfo.remarks = new Remarks();
            obj.prodInfo.remarks.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.remarks.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.remarks.value = node[0].Attributes["Value"].Value;
            obj.prodInfo.remarks.value = Data.htmlDecode(obj.prodInfo.remarks.value);

            node = doc.GetElementsByTagName("HoldTimeRecomendation");
            obj.prodInfo.hTRecomnd = new HoldTimeRecomendation();
            obj.prodInfo.hTRecomnd.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.hTRecomnd.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.hTRecomnd.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("ProposedYield");
            obj.prodInfo.propYield = new ProposedYield();
            obj.prodInfo.propYield.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.propYield.Description = node[0].Attributes["Description"].Value;
            obj.prodInfo.propYield.value = node[0].Attributes["Value"].Value;

            node = doc.GetElementsByTagName("SpecialInstruction");
            obj.prodInfo.splIinst = new SpecialInstructions();
            obj.prodInfo.splIinst.SIlist = new List<SpecialInstruction>();
            // Every child of the first SpecialInstruction element becomes one entry, in document
            // order, and must carry Id and Text attributes. A child without attributes, such as a
            // comment node, fails here.
            foreach (XmlNode item in node[0].ChildNodes)
            {
                SpecialInstruction specialInstruction = new SpecialInstruction();
                specialInstruction.Id = item.Attributes["Id"].Value;
                specialInstruction.Text = item.Attributes["Text"].Value;
                obj.prodInfo.splIinst.SIlist.Add(specialInstruction);
            }

            node = doc.GetElementsByTagName("ManufacturingPlant");
            obj.prodInfo.plantName = new Plant();
            obj.prodInfo.plantName.Name = node[0].Attributes["Name"].Value;
            obj.prodInfo.plantName.value = node[0].Attributes["Value"].Value;
            obj.prodInfo.plantName.Description = node[0].Attributes["Description"].Value;

            //Change History and Revision Number
            if (Path != null && Path != "" && Path != string.Empty)
            {
                // Both branches start with empty CH and PC lists, so callers get empty lists
                // rather than null when ChangeHistory.json is absent.
                obj.RevHistory = new RevisonHistory();
                obj.RevHistory.CH = new List<ChangeHistory>();
                obj.RevHistory.PC = new List<PendingChanges>();
                if (System.IO.File.Exists(@"" + PDFServices + "" + Path + "/ChangeHistory.json"))
                {
                    // The file is a top-level object. Its property named ChangeHistory feeds CH,
                    // and every other property is treated as a group of pending changes. Each
                    // group is itself an object whose property values map to entries. In this
                    // branch all pending entries are kept; the Data branch drops those marked NA.
                    dynamic ChangeHistoryMFR = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(@"" + PDFServices + "" + Path + "/ChangeHistory.json"));
                    foreach (var i in ChangeHistoryMFR)
                    {
                        if (i.Name == "ChangeHistory")
                        {
                            JObject ChangeHistoryJson = (JObject)i.Value;
                            foreach (var x in ChangeHistoryJson)
                            {
                                obj.RevHistory.CH.Add(x.Value.ToObject<ChangeHistory>());
                            }
                        }
                        else
                        {
                            JObject ChangeHistoryJson = (JObject)i.Value;
                            foreach (var x in ChangeHistoryJson)
                            {
                                obj.RevHistory.PC.Add(x.Value.ToObject<PendingChanges>());
                            }
                        }
                    }
                }


                if (System.IO.File.Exists(@"" + PDFServices + "" + Path + "/Workflow.json"))
                {
                    JObject workFlowJson = (JObject)JsonConvert.DeserializeObject(System.IO.File.ReadAllText(@"" + PDFServices + "" + Path + "/Workflow.json"));
                    List<Workflow> wft = new List<Workflow>();
                    foreach (var item in workFlowJson)
                    {
                        Workflow workflow = new Workflow();
                        workflow = item.Value.ToObject<Workflow>();
                        // A workflow step is kept only when both Reviewer and Time1 are present,
                        // non-empty and not NA.
                        if (workflow.Reviewer != null && workflow.Reviewer != string.Empty && workflow.Reviewer != "" && workflow.Reviewer != "NA" && workflow.Time1 != null && workflow.Time1 != string.Empty && workflow.Time1 != "" && workflow.Time1 != "NA")
                        {
                            wft.Add(workflow);
                        }
                    }
                    // Only this branch passes the kept steps through Data.filterWorkFlow; the Data
                    // branch assigns them as they are. When Workflow.json is absent, WorkFlowList
                    // is not assigned here.
                    obj.WorkFlowList = Data.filterWorkFlow(wft);
                }
            }
            else
            {
                obj.RevHistory = new RevisonHistory();
                obj.RevHistory.CH = new List<ChangeHistory>();
                obj.RevHistory.PC = new List<PendingChanges>();
                if (System.IO.File.Exists(@"" + Data.folderPath + "" + Data.MFR_NO + "/ChangeHistory.json"))
                {
                    dynamic ChangeHistoryMFR = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(@"" + Data.folderPath + "" + Data.MFR_NO + "/ChangeHistory.json"));
                    foreach (var i in ChangeHistoryMFR)
                    {
                        if (i.Name == "ChangeHistory")
                        {
                            JObject ChangeHistoryJson = (JObject)i.Value;
                            if (i.Value != null)
                            {
                                foreach (var x in ChangeHistoryJson)
                                {
                                    obj.RevHistory.CH.Add(x.Value.ToObject<ChangeHistory>());
                                }
                            }
                        }
                        else
                        {
                            JObject ChangeHistoryJson = (JObject)i.Value;
                            if (i.Value != null)
                            {
                                foreach (var x in ChangeHistoryJson)
                                {
                                    PendingChanges pendingChange = x.Value.ToObject<PendingChanges>();
                                    // A pending change is dropped when its Description, Revision
                                    // or Number is exactly NA; other values, including empty ones,
                                    // pass.
                                    if (pendingChange.Description != "NA" && pendingChange.Revision != "NA" && pendingChange.Number != "NA")
                                    {
                                        obj.RevHistory.PC.Add(x.Value.ToObject<PendingChanges>());
                                    }
                                }
                            }

                        }
                    }

                }


                if (System.IO.File.Exists(@"" + Data.folderPath + "" + Data.MFR_NO + "/Workflow.json"))
                {
                    JObject workFlowJson = (JObject)JsonConvert.DeserializeObject(System.IO.File.ReadAllText(@"" + Data.folderPath + "" + Data.MFR_NO + "/Workflow.json"));
                    List<Workflow> wft = new List<Workflow>();
                    foreach (var item in workFlowJson)
                    {
                        Workflow workflow = new Workflow();
                        workflow = item.Value.ToObject<Workflow>();
                        if (workflow.Reviewer != null && workflow.Reviewer != string.Empty && workflow.Reviewer != "" && workflow.Reviewer != "NA" && workflow.Time1 != null && workflow.Time1 != string.Empty && workflow.Time1 != "" && workflow.Time1 != "NA")
                        {
                            wft.Add(workflow);
                        }
                    }
                    obj.WorkFlowList = wft;
                }
            }


            //CCP
            node = doc.GetElementsByTagName("CriticalControlPoints");
            // Each child of the first CriticalControlPoints element must carry Id, Justification,
            // Parameter, RiskFactor and Step attributes.
            obj.prodInfo.cCtrlPoints = new CriticalControlPoints();
            obj.prodInfo.cCtrlPoints.cPlist = new List<CriticalControlPoint>();
            foreach (XmlNode item in node[0].ChildNodes)
            {
                CriticalControlPoint ccp = new CriticalControlPoint();
                ccp.Id = item.Attributes["Id"].Value;
                ccp.justification = item.Attributes["Justification"].Value;
                ccp.parameter = item.Attributes["Parameter"].Value;
                ccp.riskFactor = item.Attributes["RiskFactor"].Value;
                ccp.step = item.Attributes["Step"].Value;
                obj.prodInfo.cCtrlPoints.cPlist.Add(ccp);
            }


            //BOM
            node = doc.GetElementsByTagName("BOM");
            obj.bomList = new BOM();
            obj.bomList.Bitem = new List<BOMItem>();
            // Every attribute read below is required except Source; a missing one fails with
            // NullReferenceException.
            foreach (XmlNode item in node[0].ChildNodes)
            {
                BOMItem bitem = new BOMItem();
                bitem.AlternateMaterialGroupID = item.Attributes["AlternateMaterialGroupID"].Value;
                bitem.FunctionalCategory = item.Attributes["FunctionalCategory"].Value;
                // Convert.ToBoolean accepts only true or false in any letter case; other text
                // throws FormatException.
                bitem.IsScalable = Convert.ToBoolean(item.Attributes["IsScalable"].Value);
                bitem.MaterialCode = item.Attributes["MaterialCode"].Value;
                bitem.MaterialDescription = item.Attributes["MaterialDescription"].Value;
                bitem.OperationID = item.Attributes["OperationID"].Value;
                bitem.StageID = item.Attributes["StageID"].Value;
                bitem.StandardQuantity = item.Attributes["StandardQuantity"].Value;
                bitem.UOM = item.Attributes["UOM"].Value;
                bitem.Priority = item.Attributes["Priority"].Value;
                bitem.PriorityText = item.Attributes["PriorityText"].Value;
                bitem.QTY_UNIT_UOM = item.Attributes["QTY_UNIT_UOM"].Value;
                bitem.QTY_UNIT_VALUE = item.Attributes["QTY_UNIT_VALUE"].Value;
                bitem.QTY_BATCH_UOM = item.Attributes["QTY_BATCH_UOM"].Value;
                bitem.QTY_BATCH_VALUE = item.Attributes["QTY_BATCH_VALUE"].Value;
                bitem.BOM_PLM_STAGE_ID = item.Attributes["BOM_PLM_STAGE_ID"].Value;
                bitem.IIGListed = item.Attributes["IIGListed"].Value;
                // A missing or empty Source is stored as null rather than as an empty string.
                bitem.Source = item.Attributes["Source"] != null && item.Attributes["Source"].Value != null &&
                                       item.Attributes["Source"].Value != "" && item.Attributes["Source"].Value != string.Empty ?
                                       item.Attributes["Source"].Value : null;
                obj.bomList.Bitem.Add(bitem);

            }

            // Sorts by BOM_PLM_STAGE_ID as text, so 10 comes before 2. It then sorts by
            // FunctionalCategory, with empty values mapped to null, which the default comparer
            // places before any text. Finally it sorts by MaterialDescription.
            obj.bomList.Bitem = obj.bomList.Bitem.OrderBy(x => x.BOM_PLM_STAGE_ID)
                    .ThenBy(f =>
                    {
                        if (f.FunctionalCategory != null && f.FunctionalCategory != "")
                            return f.FunctionalCategory;
                        else return null;
                    })

                    .ThenBy(m => m.MaterialDescription).ToList();


            //OperationProcess

            obj.ProcInfo = new PDFProcessList();
            // Collects equipment from every process across all operations; entries with the same
            // trimmed name are reduced to one at the end of the method.
            obj.Eqps = new List<Equipment>();

            // Only the first ProcessSegment is walked. node keeps this list unchanged until the
            // schematics pass below, which walks it again.
            node = doc.GetElementsByTagName("ProcessSegment");
            obj.ProcInfo.PDFOperation = new List<PDFOperation>();
            obj.Schematics = new List<PDFSchematics>();


            // Walks the tree as operation (child of the segment), then procedure, then process,
            // then process detail. It builds one PDFOperation per operation, holding its
            // procedures and their processes in document order.
            foreach (XmlNode item in node[0].ChildNodes)
            {
                PDFOperation pDFOperation = new PDFOperation();
                pDFOperation.Operation = item.Attributes["Name"].Value;
                pDFOperation.PDFProceure = new List<PDFProcedure>();


                foreach (XmlNode itemx in item.ChildNodes)
                {
                    PDFProcedure pDFProcedure = new PDFProcedure();
                    pDFProcedure.Procedure = itemx.Attributes["Name"].Value;
                    pDFProcedure.processInfo = new List<xProcess>();
                    foreach (XmlNode itemy in itemx.ChildNodes)
                    {

                        xProcess xProc = new xProcess();
                        // Removes every OP_ in the name, not only a leading one: OP_MIX becomes
                        // MIX.
                        xProc.Icon = itemy.Attributes["Name"].Value.Contains("OP_") ? itemy.Attributes["Name"].Value.Replace("OP_", "") : itemy.Attributes["Name"].Value;
                        xProc.PLM_STAGE_ID = itemy.Attributes["PLM_STAGE_ID"].Value;
                        xProc.STAGE_ID = itemy.Attributes["STAGE_ID"].Value;
                        xProc.Eqps = new List<Equipment>();
                        xProc.Params = new List<Parameter>();

                        // Each detail is an Equipments container, a Parameter or ProcessDetails
                        // text. Parameters named OP_I_MFR_INPUT_MATERIALS_STAGE_ID or
                        // OP_I_MFR_MATERIAL_LIST are kept out of Params.
                        foreach (XmlNode itemz in itemy.ChildNodes)
                        {
                            Parameter parameter = new Parameter();
                            if (itemz.Name == "Equipments")
                            {
                                foreach (XmlNode itemw in itemz.ChildNodes)
                                {
                                    Equipment equipment = new Equipment();
                                    equipment.EQNumber = itemw.Attributes["EQNumber"].Value;
                                    equipment.Id = itemw.Attributes["Id"].Value;
                                    // Each equipment item goes both to this process and to the
                                    // method-wide obj.Eqps. Its Name is passed through
                                    // Data.htmlDecode here, while the schematics pass stores the
                                    // Name as read.
                                    equipment.Name = Data.htmlDecode(itemw.Attributes["Name"].Value);
                                    xProc.Eqps.Add(equipment);

                                    obj.Eqps.Add(equipment);
                                }

                            }
                            else if (itemz.Name == "Parameter" && !itemz.Attributes["Name"].Value.Equals("OP_I_MFR_INPUT_MATERIALS_STAGE_ID") && !itemz.Attributes["Name"].Value.Equals("OP_I_MFR_MATERIAL_LIST"))
                            {
                                parameter.Description = itemz.Attributes["Description"].Value;
                                parameter.Id = itemz.Attributes["Id"].Value;
                                parameter.Max = itemz.Attributes["Max"].Value;
                                parameter.Min = itemz.Attributes["Min"].Value;
                                // The OP_I_MFR_ marker is removed from the stored name, e.g.
                                // OP_I_MFR_TEMP becomes TEMP. Description, Id, Max, Min, Target,
                                // UOM and ValueType must all be present.
                                parameter.Name = itemz.Attributes["Name"].Value.Contains("OP_I_MFR_") ? itemz.Attributes["Name"].Value.Replace("OP_I_MFR_", "") : itemz.Attributes["Name"].Value;
                                parameter.Target = Data.htmlDecode(itemz.Attributes["Target"].Value);
                                parameter.UOM = Data.htmlDecode(itemz.Attributes["UOM"].Value);
                                parameter.VType = itemz.Attributes["ValueType"].Value;
                                xProc.Params.Add(parameter);
                            }
                            else if (itemz.Name == "ProcessDetails")
                            {

                                // Only the Path branch passes the loaded document to
                                // Data.ExtractProcessDetails; the Data branch passes null.
                                // PLM_STAGE_ID is read from the enclosing process node.
                                if (Path != null && Path != "" && Path != string.Empty)
                                {
                                    xProc.textBx1 = Data.ExtractProcessDetails(itemz.InnerText, itemz.ParentNode.Attributes["PLM_STAGE_ID"].Value, doc);
                                }
                                else
                                {
                                    xProc.textBx1 = Data.ExtractProcessDetails(itemz.InnerText, itemz.ParentNode.Attributes["PLM_STAGE_ID"].Value, null);
                                }
                                // The extractor's result must not be null, since Contains is
                                // called on it; every OP_I_MFR_ marker in it is removed.
                                xProc.textBx1 = xProc.textBx1.Contains("OP_I_MFR_") ? xProc.textBx1.Replace("OP_I_MFR_", "") : xProc.textBx1;

                            }
                            else
                            {
                                if (itemz.Name == "Parameter" && itemz.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                                {
                                    string[] inpIds = itemz.Attributes["InputRefs"] != null && itemz.Attributes["InputRefs"].Value != "" ? itemz.Attributes["InputRefs"].Value.Split(',') : null;
                                    if (inpIds != null)
                                    {
                                        foreach (var id in inpIds)
                                        {
                                            XmlNodeList inputsList = doc.GetElementsByTagName("Inputs");
                                            foreach (XmlNode inputNode in inputsList[0].ChildNodes)
                                            {
                                                if (inputNode.Attributes["Id"].Value == id)
                                                {
                                                    Models.Input inp = new Models.Input();
                                                    inp.Name = inputNode.Attributes["Name"].Value;

                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        pDFProcedure.processInfo.Add(xProc);
                    }
                    pDFOperation.PDFProceure.Add(pDFProcedure);
                }
                obj.ProcInfo.PDFOperation.Add(pDFOperation);
            }





            // Second walk over the same first ProcessSegment. It builds one PDFSchematics per
            // procedure, gathering the equipment, material inputs and in-process control names of
            // all that procedure's processes.
            foreach (XmlNode item in node[0].ChildNodes)
            {
                foreach (XmlNode itemx in item.ChildNodes)
                {
                    PDFSchematics pdfschem = new PDFSchematics();
                    pdfschem.Eqps = new List<Equipment>();
                    pdfschem.Inps = new List<Models.Input>();
                    pdfschem.ProcessName = itemx.Attributes["Name"].Value;
                    // ProcessNo is read from the procedure node's PLM_STAGE_ID, so each procedure
                    // element must carry that attribute.
                    pdfschem.ProcessNo = itemx.Attributes["PLM_STAGE_ID"].Value;
                    foreach (XmlNode itemy in itemx.ChildNodes)
                    {

                        foreach (XmlNode itemz in itemy.ChildNodes)
                        {
                            Parameter parameter = new Parameter();
                            if (itemz.Name == "Equipments")
                            {
                                foreach (XmlNode itemw in itemz.ChildNodes)
                                {
                                    Equipment equipment = new Equipment();
                                    equipment.EQNumber = itemw.Attributes["EQNumber"].Value;
                                    equipment.Id = itemw.Attributes["Id"].Value;
                                    equipment.Name = itemw.Attributes["Name"].Value;
                                    pdfschem.Eqps.Add(equipment);

                                }
                            }
                            else if (itemz.Name == "ProcessDetails")
                            {
                                // InprocessControls starts as null, and string += treats null as
                                // empty, so the first append simply stores the extractor's text.
                                // This pass always hands over the document, whichever branch was
                                // taken.
                                pdfschem.InprocessControls += Data.ExtractInprocess(itemz.InnerText, itemz.ParentNode.Attributes["PLM_STAGE_ID"].Value, doc);

                            }
                            // Tested separately from the if/else above; the name checks keep it
                            // from matching Equipments or ProcessDetails nodes.
                            if (itemz.Name == "Parameter" && itemz.Attributes["Name"].Value == "OP_I_MFR_MATERIAL_LIST")
                            {
                                // InputRefs is a comma-separated list of input Ids, e.g. I1,I2.
                                // The pieces are not trimmed, so I1, I2 would look for " I2". A
                                // missing or empty attribute means no lookups.
                                string[] inpIds = itemz.Attributes["InputRefs"] != null && itemz.Attributes["InputRefs"].Value != "" ? itemz.Attributes["InputRefs"].Value.Split(',') : null;
                                if (inpIds != null)
                                {
                                    foreach (var id in inpIds)
                                    {
                                        XmlNodeList inputsList = doc.GetElementsByTagName("Inputs");
                                        // For each id, the children of the first Inputs element
                                        // are rescanned and every child whose Id matches is added.
                                        // Repeated ids add the same input more than once;
                                        // duplicates by name are removed after the walk.
                                        foreach (XmlNode inputNode in inputsList[0].ChildNodes)
                                        {
                                            if (inputNode.Attributes["Id"].Value == id)
                                            {
                                                Models.Input inp = new Models.Input();
                                                inp.Name = inputNode.Attributes["Name"].Value;
                                                pdfschem.Inps.Add(inp);
                                            }
                                        }
                                    }
                                }
                            }
                            // A parameter counts as an in-process control only when it is not one
                            // of the two material parameters and its InProcessControl attribute
                            // parses as true. A missing attribute skips it, while text other than
                            // true or false throws FormatException.
                            if (itemz.Name == "Parameter" && itemz.Attributes["Name"].Value != "OP_I_MFR_MATERIAL_LIST" && itemz.Attributes["Name"].Value != "OP_I_MFR_INPUT_MATERIALS_STAGE_ID" && itemz.Attributes["InProcessControl"] != null &&
                                      Convert.ToBoolean(itemz.Attributes["InProcessControl"].Value))
                            {
                                // Appends the name without its OP_I_MFR_ marker, followed by
                                // ",<br>"; e.g. OP_I_MFR_PH appends PH,<br>.
                                pdfschem.InprocessControls += itemz.Attributes["Name"] != null && itemz.Attributes["Name"].Value != null &&
                                       itemz.Attributes["Name"].Value != string.Empty && itemz.Attributes["Name"].Value.Contains("OP_I_MFR_") ? itemz.Attributes["Name"].Value.Replace("OP_I_MFR_", "") + ",<br>" : itemz.Attributes["Name"].Value + ",<br>";

                            }

                        }
                    }
                    obj.Schematics.Add(pdfschem);

                }
            }

            //make the equipment list distinct
            if (obj.Eqps != null && obj.Eqps.Count > 0)
            {
                // Keeps the first equipment item for each trimmed Name, in order of first
                // appearance; names that differ only in letter case stay separate.
                obj.Eqps = obj.Eqps.GroupBy(x => x.Name.Trim()).Select(s => s.FirstOrDefault()).ToList();
            }
            foreach (var i in obj.Schematics)
            {
                //make the inputs list distinct
                i.Inps = i.Inps.GroupBy(x => x.Name.Trim()).Select(s => s.FirstOrDefault()).ToList();
                // Equipment is reduced the same way, keeping the first item for each trimmed name.
                i.Eqps = i.Eqps.GroupBy(x => x.Name.Trim()).Select(s => s.FirstOrDefault()).ToList();
                if (i.InprocessControls != "" && i.InprocessControls != null && i.InprocessControls != string.Empty)
                {
                    i.InprocessControls = Data.replaceBR(i.InprocessControls);
                    // After Data.replaceBR, the text is split on commas with empty pieces dropped,
                    // duplicates removed, and the rest rejoined with a comma and newline. For
                    // example, if the text is then PH,TEMP,PH, the result is PH, newline, TEMP.
                    // Only the whole string is trimmed, so a piece with surrounding spaces counts
                    // as different from one without.
                    string[] words = i.InprocessControls.Trim().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
                    i.InprocessControls = String.Join(",\n", words);

                }

            }

            return obj;
        }

        /// <summary>
        /// Throws ArgumentException unless baseFolder + relative, fully resolved, lies under the
        /// fully resolved baseFolder. The comparison ignores case. The separator appended to the
        /// base keeps a sibling folder such as C:\pdf2 from passing as inside C:\pdf.
        /// </summary>
        private static void EnsureInsideFolder(string baseFolder, string relative)
        {
            string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += System.IO.Path.DirectorySeparatorChar;
            }
            // Built with the same unseparated concatenation createPDF uses. A base without a
            // trailing separator and relative R1 gives ...pdfR1, which fails the check. Base
            // C:\pdf\ with relative ..\x resolves to C:\x and also fails. An empty base resolves
            // both sides against the current directory.
            string targetFull = System.IO.Path.GetFullPath(@"" + baseFolder + "" + relative);
            if (!targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The path must stay inside the PDF service folder.", "Path");
            }
        }

        /// <summary>
        /// Builds the model from the shared Data folder and record number by calling createPDF with
        /// a null Path.
        /// </summary>
        public static PDFCreator PDFCreatorIndex()
        {

            /*START-TO RETREIVE VALUES FROM MFR.XML*/
            PDFCreator obj = createPDF(null);
            /*END-TO RETREIVE VALUES FROM MFR.XML*/
            return obj;
        }

        /// <summary>
        /// htmlContent is JSON text; it is deserialized and turned back into a string before
        /// searching, so a JSON string value yields its plain text. Header and footer are the first
        /// headerdiv and footerdiv blocks. The body is the text with those blocks removed, footer
        /// first. All three files in Data.folderPath + Data.MFR_NO are overwritten.
        /// </summary>
        public static void SaveHTML(String htmlContent)
        {
            string datapreview = htmlContent;
            List<string> ExtractedFooter = Data.ExtractFromString(JsonConvert.DeserializeObject(htmlContent).ToString(), "<footerdiv>", "</footerdiv>");
            List<string> ExtractedHeader = Data.ExtractFromString(JsonConvert.DeserializeObject(htmlContent).ToString(), "<headerdiv>", "</headerdiv>");
            datapreview = Data.ExtractDeleteFromString(JsonConvert.DeserializeObject(htmlContent).ToString(), "<footerdiv>", "</footerdiv>");
            datapreview = Data.ExtractDeleteFromString(datapreview, "<headerdiv>", "</headerdiv>");

            // Indexing [0] needs at least one match. An empty header list throws before any write.
            // An empty footer list throws after MFR-Header.html has been written, leaving
            // MFR-Footer.html and MFR.html as they were.
            File.WriteAllText(Data.folderPath + Data.MFR_NO + "/MFR-Header.html", ExtractedHeader[0]);
            File.WriteAllText(Data.folderPath + Data.MFR_NO + "/MFR-Footer.html", ExtractedFooter[0]);
            File.WriteAllText(Data.folderPath + Data.MFR_NO + "/MFR.html", datapreview);
        }
    }
}
