/*
 * Reads and edits one record's XML document, which lives in static Data fields that the methods
 * here share. InitializeXML picks a folder and file from the flag and record number, stores the
 * caller in session and loads the document; the other methods then work on Data.xDoc. GetJSON and
 * doIterateNode flatten the element tree into parent-linked items, GetRoot copies product fields
 * into a ProductInfo, and CreateJSNode, DeleteCP and DeleteSI change the tree and save it to
 * Data.fileName. finalSaveUpload saves the document and passes the record and user from session to
 * Agile.callAgile. Most failures are caught and reported through the session keys Exception and
 * SystemException, and the caller gets a fallback value instead.
 */
using Newtonsoft.Json;
using Sellerex.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

namespace Sellerex.DataLayer
{
    /// <summary>
    /// Holds no state of its own. Every member is static and works through Data's static fields and
    /// HttpContext.Current.Session, so the record that InitializeXML loaded is the one every later
    /// call here acts on.
    /// </summary>
    public class HomeLayer
    {
        //start: code to read from the MFR.xml file
        //open file
        public static string InitializeXML(string MFR_NUM,string UserName,string flag)
        {
            // Returns UserName unchanged when no exception escapes, even in the branches that
            // clear Data.xDoc, and null when one is caught. A non-null result therefore does not
            // by itself mean a document was loaded.
            try
            {
                // A flag that contains "exception" in any letter case, for example
                // "SessionException", skips loading. It is stored as "SessionException()" in
                // Session["Exception"], and Data.xDoc is cleared. Session["SystemException"] is
                // left as it was in this branch.
                if (flag!=null && flag.ToLower().Contains("exception"))
                {
                    if(flag != null)
                    {
                        HttpContext.Current.Session["Exception"] = flag + "()";
                    }
                   
                    Data.xDoc = null;
                }else
                {
                    // In this branch flag cannot contain "exception", so this test and the
                    // matching one before the session setup are false only for a null flag. EDIT
                    // and NEW, in any letter case, use the MFRFolderEdit app setting; every other
                    // flag, and null, uses MFRFolderView.
                    if (flag != null && flag.ToLower().IndexOf("exception") != 0)
                    {
                        if (flag.ToUpper() == "EDIT" || flag.ToUpper() == "NEW")
                        {
                            Data.folderPath = ConfigurationManager.AppSettings["MFRFolderEdit"].ToString();
                        }
                        else
                        {
                            Data.folderPath = ConfigurationManager.AppSettings["MFRFolderView"].ToString();
                        }
                    }
                    else
                    {
                        Data.folderPath = ConfigurationManager.AppSettings["MFRFolderView"].ToString();
                    }

                    // ViewMode and MFRStatusFile are static, so they are reset here to keep an
                    // earlier record's values from carrying over. Only the VIEW branch below sets
                    // ViewMode back to true.
                    Data.ViewMode = false;

                    Data.MFRStatusFile = null;
                    // MFRStatusFile becomes "Complete" only when Data.RecursiveFiles returns true
                    // for the chosen folder and MFR_NUM; otherwise it stays null. This runs before
                    // the folder check below and may receive a null MFR_NUM.
                    bool _status = Data.RecursiveFiles(Data.folderPath, MFR_NUM);
                    if (_status)
                    {
                        Data.MFRStatusFile = "Complete";
                    }


                    if (flag != null && flag.ToLower().IndexOf("exception") != 0)
                    {
                        // An Exception entry left by an earlier call is cleared before the record
                        // is processed, so only this call's outcome remains there.
                        if (HttpContext.Current.Session["Exception"] != null)
                        { 
                            HttpContext.Current.Session.Remove("Exception");
                        }
                        //the record's folder must stay inside the MFR folder
                        if (MFR_NUM != null && !Path.GetFullPath(Data.folderPath + MFR_NUM + "/").StartsWith(Path.GetFullPath(Data.folderPath)))
                        {
                            // The catch below handles this exception. It stores the message in
                            // Session["SystemException"], sets Session["Exception"] to
                            // "AuthFailed()" because the message lacks "DetailsInfo", and the
                            // method returns null. For example, MFR_NUM "../other" resolves beside
                            // the folder rather than inside it and is rejected. A null MFR_NUM
                            // skips the check.
                            throw new ArgumentException("The MFR_NO must name a folder inside the MFR folder.");
                        }
                        var _UserDetails = new UserDetails();
                        _UserDetails.MFR_NO = MFR_NUM;
                        _UserDetails.UserName = UserName;
                        _UserDetails.flag = flag;
                        // UserDetails is kept in session so that finalSaveUpload can later read
                        // the record number and user name for the upload call.
                        HttpContext.Current.Session["UserDetails"] = _UserDetails;

                        // flag is non-null here because of the check above. A usable MFR_NUM is
                        // non-null, non-empty and not the text "null". For EDIT the first
                        // "/"-separated part names a subfolder: MFR_NUM "A12/3" gives
                        // Data.folderPath + "A12/MFR.xml". No separator is inserted between the
                        // folder path and that part.
                        if (MFR_NUM != null && MFR_NUM != "" && MFR_NUM!= "null" && flag.ToUpper()=="EDIT")
                        {
                            Data.MFR_NO = MFR_NUM;
                            Data.fileName = Data.folderPath +  Data.MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First()+"/MFR.xml";
                            Data.UserName = _UserDetails.UserName;
                            Data.ViewMode = false;
                        }
                        else if(MFR_NUM != null && MFR_NUM != "" && MFR_NUM != "null" && flag.ToUpper() == "NEW")
                        {
                            // NEW keeps the given record number but points Data.fileName at the
                            // shared Template.xml in the edit folder instead of a record's own
                            // MFR.xml.
                            Data.MFR_NO = MFR_NUM;
                            Data.fileName = Data.folderPath + "Template.xml";
                            Data.UserName = _UserDetails.UserName;
                            Data.ViewMode = false;
                        }
                        else if (MFR_NUM != null && MFR_NUM != "" && MFR_NUM != "null" && flag.ToUpper() == "VIEW")
                        {
                            // VIEW resolves the file exactly as EDIT does, but from the view
                            // folder. It is the only branch that sets ViewMode to true.
                            Data.MFR_NO = MFR_NUM;
                            Data.fileName = Data.folderPath + Data.MFR_NO.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).First() + "/MFR.xml";
                            Data.UserName = _UserDetails.UserName;
                            Data.ViewMode = true;
                        }
                        else
                        {
                            // Every other case falls back to record "2010", Template.xml and user
                            // "DemoUser". That covers a missing, empty or "null" record number,
                            // and a flag other than EDIT, NEW or VIEW. The caller's UserName is
                            // ignored for Data.UserName, although the session's UserDetails still
                            // holds it. ViewMode stays false from the reset above.
                            Data.MFR_NO = "2010";
                            Data.fileName = Data.folderPath + "Template.xml";
                            Data.UserName = "DemoUser";
                        }

                        // These three calls run only after Data.MFR_NO, fileName and UserName are
                        // assigned. An exception from any of them is caught below and clears
                        // Data.xDoc.
                        Data.convertXML();
                        Data.WriteHeaders();
                        Data.loadXML();
                    }
                    else
                    {
                        // This branch is reached only with a null flag. The inner test is
                        // therefore false, no Exception entry is written, and only Data.xDoc is
                        // cleared.
                        if (flag != null)
                        {
                            HttpContext.Current.Session["Exception"] = flag + "()";
                        }
                        //redirect it for exception
                        Data.xDoc = null;
                    }
                    // Cleared on both outcomes of this branch, so a SystemException message from
                    // an earlier request does not outlive a call that threw nothing.
                    HttpContext.Current.Session["SystemException"] = null;
                }
             

            }
            catch (Exception ex)
            {
                // Every caught failure in this method ends the same way. The message goes to
                // SystemException, Exception gets a call-like marker, the error is logged and the
                // document is dropped. A message containing "DetailsInfo" yields
                // "DetailsInfoNotFound('...')", with the message and stack trace inside the
                // quotes. Any other message, including the folder check's, yields "AuthFailed()".
                HttpContext.Current.Session["SystemException"] = ex.Message;

                if (ex.Message.Contains("DetailsInfo"))
                {
                    HttpContext.Current.Session["Exception"] = "DetailsInfoNotFound('"+ex.Message+ex.StackTrace+"')";
                }
                else
                {
                    HttpContext.Current.Session["Exception"] = "AuthFailed()";
                }
               
                Logger.writeException(ex.Message, ex.StackTrace, "");
                Data.xDoc = null;
                return null;
            }
            return UserName;
        }
        //end

        //start: code that generates Json from XML
        public static ParentXML GetJSON()
        {
            // Flattens the loaded tree into one list in which each item names its parent by id.
            // The MasterRecipe element becomes id "0" with parent "#", and each
            // ManufacturingOperation found under it gets parent "0". doIterateNode adds the deeper
            // elements. Items appear in document order, with each parent before its children.
            XMLData _xml = new XMLData();
            ParentXML pXML = new ParentXML();

            try
            {
                // Only direct children of the document element named MasterRecipe are read. If
                // none exists, pXML.parentXML is never assigned here; a second one would replace
                // the list built from the first.
                XMLData _nodeX = null;
                foreach (XmlNode nodeX in Data.xDoc.DocumentElement.ChildNodes)
                {
                    //top root
                    if (nodeX.Name == "MasterRecipe")
                    {
                        pXML.parentXML = new List<XMLData>();
                        // The root item's text and name come from Data.MFR_NAME rather than from
                        // the element. Its icon comes from the element's Icon attribute, which
                        // must exist.
                        _xml.id = "0";
                        _xml.text = Data.MFR_NAME;
                        _xml.parent = "#";
                        _xml.name = Data.MFR_NAME;
                        _xml.node_name = nodeX.Name;
                        _xml.icon = nodeX.Attributes["Icon"].Value;
                        pXML.parentXML.Add(_xml);
                        //second root
                        foreach (XmlNode node in nodeX)
                        {
                            // Operations are looked for among the grandchildren of MasterRecipe,
                            // one level below each of its children. Grandchildren with other names
                            // are skipped along with everything beneath them.
                            foreach (XmlNode cX in node.ChildNodes)
                            {
                                if (cX.Name == "ManufacturingOperation")
                                {
                                    _nodeX = new XMLData();
                                    // PLM_STAGE_ID serves both as the item id and as the parent
                                    // value that the element's children point back to, so two
                                    // elements with the same id cannot be told apart as parents.
                                    // The text joins the id and the Name, for example "1.1.1
                                    // Mixing".
                                    _nodeX.id = cX.Attributes["PLM_STAGE_ID"].Value;
                                    _nodeX.text = cX.Attributes["PLM_STAGE_ID"].Value + " " + cX.Attributes["Name"].Value;
                                    _nodeX.parent = "0";
                                    _nodeX.name = cX.Attributes["Name"].Value;
                                    _nodeX.node_name = cX.Name;
                                    _nodeX.icon = cX.Attributes["Icon"].Value;
                                    pXML.parentXML.Add(_nodeX);
                                    //recursively add child XMLNodes
                                    doIterateNode(cX, _nodeX, pXML.parentXML);
                                }
                            }
                        }
                    }
                }
                //Json serealize
                String json = JsonConvert.SerializeObject(pXML, Newtonsoft.Json.Formatting.Indented);
                //end
            }
            catch (Exception ex)
            {
                // A missing Name, Icon or PLM_STAGE_ID attribute throws, and so does a null
                // Data.xDoc after a failed InitializeXML. The stack trace then goes to session and
                // the error is logged. Items added before the failure are still returned.
                var err = ex.Message;
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
                Logger.writeException(ex.Message, ex.StackTrace, "");
            }
            return pXML;
        }
        //iterate all nodes
        private static void doIterateNode(XmlNode node,XMLData secondRoot,List<XMLData> pXML)
        {

            // Walks the children depth-first, adding each one before recursing into it and setting
            // its parent to the enclosing item's id. Parameter, ProcessDetails and Equipments
            // elements are left out together with everything beneath them.
            foreach (XmlNode cX in node.ChildNodes)
            {
                if (cX.Name != "Parameter" && cX.Name!="ProcessDetails" && cX.Name != "Equipments")
                {
                    if(cX.Name == "ManufacturingProcess")
                    {
                        // This writes to the XML element itself, not just to the output item.
                        // Every "OP_" in a ManufacturingProcess Name is removed in Data.xDoc, so
                        // "OP_Mixing" becomes "Mixing", and the change stays if the document is
                        // saved later.
                        cX.Attributes["Name"].Value = cX.Attributes["Name"].Value.Contains("OP_") ? cX.Attributes["Name"].Value.Replace("OP_" , ""): cX.Attributes["Name"].Value;
                    }
                    else if (cX.Name == "Parameter")
                    {
                        cX.Attributes["Name"].Value = cX.Attributes["Name"].Value.Contains("OP_I_MFR_") ? cX.Attributes["Name"].Value.Replace("OP_I_MFR_", "") : cX.Attributes["Name"].Value;
                    }
                    
                    XMLData _node = new XMLData();
                    // Each included element must carry PLM_STAGE_ID, Name and Icon attributes. A
                    // missing one throws, and the whole walk ends in GetJSON's catch.
                    _node.id = cX.Attributes["PLM_STAGE_ID"].Value;
                    _node.text = cX.Attributes["PLM_STAGE_ID"].Value + " " + cX.Attributes["Name"].Value;
                    _node.parent = secondRoot.id;
                    _node.name = cX.Attributes["Name"].Value;
                    _node.node_name = cX.Name;
                    _node.icon = cX.Attributes["Icon"].Value;
                    pXML.Add(_node);
                    //calling Function recursively by passing node and rootNode
                    doIterateNode(cX, _node, pXML);
                }
            }
        }
        //end

        //start: code to save the XML
        public static string SaveFile()
        {
            // This message is returned unchanged when no file has been loaded, that is, when
            // Data.fileName is null or empty.
            string msg = "Please Load File First";
            if (Data.fileName != null && Data.fileName != "")
            {
                try
                {
                    // Copies the file as it is on disk, not the in-memory Data.xDoc. Edits not yet
                    // saved to Data.fileName are therefore not in the copy.
                    byte[] encoded = System.IO.File.ReadAllBytes(Data.fileName);
                    // The copy sits beside the source with "new" prefixed to the last
                    // "/"-separated part, so ".../A12/MFR.xml" becomes ".../A12/newMFR.xml".
                    // File.Create overwrites an earlier copy with the same name.
                    string _newFileName = Data.fileName.Replace(Data.fileName.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).Last() ,"new" + Data.fileName.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).Last());
                    //write it back.
                    using (System.IO.FileStream fs = System.IO.File.Create(_newFileName))
                    {
                        using (StreamWriter w = new StreamWriter(fs))
                        {
                            // The bytes are written through the underlying stream, so they reach
                            // the copy unchanged, without passing through the writer's text
                            // encoding.
                            w.BaseStream.Write(encoded, 0, encoded.Length);
                            w.Flush();
                            w.Close();
                            fs.Close();

                        }
                        
                    }

                    msg = "Saved status: File Saved!";
                }

                catch (Exception ex)
                {
                   
                    // The failure is not logged here. The stack trace goes to session, and the
                    // exception message is appended to the returned text.
                    HttpContext.Current.Session["SystemException"] = ex.StackTrace;
                    msg = "Save status: The file could not be Saved. The following error occured: " + ex.Message;
                }
            }

            return msg;
        }
        //end

        //start: to get mfr root data
        public static ProductInfo GetRoot()
        {
            // Builds a ProductInfo from the record's header element and its ProductInformation,
            // SpecialInstruction and CriticalControlPoints children. A failure partway through is
            // logged, and the object is returned as filled so far, with later fields left unset.
            ProductInfo _prodInfo = new ProductInfo();
            try
            {
                // GetElementsByTagName matches the qualified name, so only elements written with
                // the ns0 prefix are found. MFRName is required on each. If several elements
                // match, later ones overwrite the earlier values.
                foreach (XmlNode node in Data.xDoc.GetElementsByTagName("ns0:MasterFormulationRecord"))
                {
                    _prodInfo.MFRName = node.Attributes["MFRName"].Value;
                    foreach (XmlNode cX in node.ChildNodes)
                    {
                        if (cX.Name == "ProductInformation")
                        {
                            foreach (XmlNode item in cX.ChildNodes)
                            {
                                // Each known child fills one field from its Value, Description and
                                // Name attributes, each passed through Data.checkAttribute.
                                // Children with other names are ignored. In the value, "<br>" is
                                // turned into Environment.NewLine.
                                switch (item.Name)
                                {
                                    case "ProductCode":
                                        _prodInfo.prodCode = new ProductCode();
                                        _prodInfo.prodCode.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.prodCode.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.prodCode.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.prodCode.value = _prodInfo.prodCode.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "BatchSize":

                                        AgileProductInfo _details = null;
                                        // BatchSize takes only the number from the XML and the
                                        // unit from details_info.json. That file's path uses the
                                        // whole Data.MFR_NO, not just its first segment as
                                        // InitializeXML does for MFR.xml. A Value of " 500 kg"
                                        // gives "500". A missing or undeserializable JSON file
                                        // throws and ends GetRoot's loop.
                                        _details = JsonConvert.DeserializeObject<AgileProductInfo>(File.ReadAllText(Data.folderPath + Data.MFR_NO + "/details_info.json"));
                                        var batchValue = Data.checkAttribute(item.Attributes["Value"]).Trim().Split(' ').FirstOrDefault();
                                        var Uom = _details.UOM;

                                        _prodInfo.batchSize = new BatchSize();
                                        _prodInfo.batchSize.value = batchValue;
                                        _prodInfo.batchSize.UOM = Uom;
                                        _prodInfo.batchSize.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.batchSize.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        break;
                                    case "ProductDescription":
                                        _prodInfo.prodDesc = new ProductDescription();
                                        _prodInfo.prodDesc.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.prodDesc.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.prodDesc.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        // Decoding before the "<br>" replacement turns an encoded
                                        // "&lt;br&gt;" into "<br>" and then into a line break.
                                        // ProductDescription, LabelClaim, Calculation and Remarks
                                        // use this order.
                                        _prodInfo.prodDesc.value = HttpUtility.HtmlDecode(_prodInfo.prodDesc.value);
                                        _prodInfo.prodDesc.value = _prodInfo.prodDesc.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "LabelClaim":
                                        _prodInfo.labelClaim = new LabelClaim();
                                        _prodInfo.labelClaim.value = Data.checkAttribute(item.Attributes["Value"]);
                                            _prodInfo.labelClaim.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.labelClaim.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.labelClaim.value = HttpUtility.HtmlDecode(_prodInfo.labelClaim.value);
                                        _prodInfo.labelClaim.value = _prodInfo.labelClaim.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Shelflife":
                                        _prodInfo.shelfLife = new Shelflife();
                                        _prodInfo.shelfLife.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.shelfLife.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.shelfLife.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.shelfLife.value = _prodInfo.shelfLife.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "StorageCondition":
                                        _prodInfo.stageCond = new StorageCondition();
                                        _prodInfo.stageCond.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.stageCond.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.stageCond.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        // Here the replacement runs before decoding. A literal
                                        // "<br>" becomes a line break, but an encoded "&lt;br&gt;"
                                        // ends up as the text "<br>".
                                        _prodInfo.stageCond.value = HttpUtility.HtmlDecode(_prodInfo.stageCond.value.Replace("<br>", Environment.NewLine));
                                        break;
                                    case "PrimaryPackaging":
                                        _prodInfo.priPackage = new PrimaryPackaging();
                                        _prodInfo.priPackage.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.priPackage.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.priPackage.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.priPackage.value = _prodInfo.priPackage.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "PharmacopoeialReference":
                                        _prodInfo.phramaCo = new PharmacopoeialReference();
                                        _prodInfo.phramaCo.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.phramaCo.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.phramaCo.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.phramaCo.value = _prodInfo.phramaCo.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Calculation":
                                        _prodInfo.calc = new Calculation();
                                        _prodInfo.calc.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.calc.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.calc.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.calc.value = HttpUtility.HtmlDecode(_prodInfo.calc.value);
                                        _prodInfo.calc.value = _prodInfo.calc.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Specification":
                                        _prodInfo.spec = new Specification();
                                        _prodInfo.spec.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.spec.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.spec.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.spec.value = _prodInfo.spec.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Precautions":
                                        _prodInfo.preCaution = new Precautions();
                                        _prodInfo.preCaution.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.preCaution.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.preCaution.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.preCaution.value = _prodInfo.preCaution.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Utilities":
                                        _prodInfo.utility = new Utilities();
                                        _prodInfo.utility.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.utility.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.utility.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.utility.value = _prodInfo.utility.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Accessories":
                                        _prodInfo.accessories = new Accessories();
                                        _prodInfo.accessories.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.accessories.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.accessories.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.accessories.value = _prodInfo.accessories.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "Remarks":
                                        _prodInfo.remarks = new Remarks();
                                        _prodInfo.remarks.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.remarks.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.remarks.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.remarks.value = HttpUtility.HtmlDecode(_prodInfo.remarks.value);
                                        _prodInfo.remarks.value = _prodInfo.remarks.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "HoldTimeRecomendation":
                                        _prodInfo.hTRecomnd = new HoldTimeRecomendation();
                                        _prodInfo.hTRecomnd.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.hTRecomnd.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.hTRecomnd.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.hTRecomnd.value = _prodInfo.hTRecomnd.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "ProductSpecificInstructions":
                                        _prodInfo.prodSpecific = new ProductSpecificInstructions();
                                        _prodInfo.prodSpecific.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.prodSpecific.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.prodSpecific.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.prodSpecific.value = _prodInfo.prodSpecific.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "ProposedYield":
                                        _prodInfo.propYield = new ProposedYield();
                                        _prodInfo.propYield.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.propYield.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.propYield.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.propYield.value = _prodInfo.propYield.value.Replace("<br>", Environment.NewLine);
                                        break;
                                    case "ManufacturingPlant":
                                        _prodInfo.plantName = new Plant();
                                        _prodInfo.plantName.value = Data.checkAttribute(item.Attributes["Value"]);
                                        _prodInfo.plantName.Description = Data.checkAttribute(item.Attributes["Description"]);
                                        _prodInfo.plantName.Name = Data.checkAttribute(item.Attributes["Name"]);
                                        _prodInfo.plantName.value = _prodInfo.plantName.value.Replace("<br>", Environment.NewLine);
                                        break;
                                }
                            }
                        }
                        if (cX.Name == "SpecialInstruction")
                        {
                            _prodInfo.splIinst = new SpecialInstructions();
                            _prodInfo.splIinst.SIlist = new List<SpecialInstruction>();
                            foreach (XmlNode item in cX.ChildNodes)
                            {
                                SpecialInstruction _sPoint = new SpecialInstruction();
                                // A missing Id or Text attribute falls back to an empty string
                                // instead of throwing, unlike the critical control points below.
                                _sPoint.Id = item.Attributes["Id"] != null ? item.Attributes["Id"].Value : "";
                                _sPoint.Text = item.Attributes["Text"] != null ? item.Attributes["Text"].Value : "";
                                _sPoint.Text = _sPoint.Text.Replace("<br>",Environment.NewLine);

                                _prodInfo.splIinst.SIlist.Add(_sPoint);
                            }
                            // Fifteen entries with null Id and Text are appended after the real
                            // ones, so three instructions in the XML yield a list of eighteen.
                            for (int i = 0; i < 15; i++)
                            {
                                SpecialInstruction _sPoint = new SpecialInstruction();
                                _sPoint.Id = null;
                                _sPoint.Text = null;
                                _prodInfo.splIinst.SIlist.Add(_sPoint);
                            }
                        }
                        else if (cX.Name == "CriticalControlPoints")
                        {
                            _prodInfo.cCtrlPoints = new CriticalControlPoints();
                            _prodInfo.cCtrlPoints.cPlist = new List<CriticalControlPoint>();


                            // IsApplicable is false when the attribute is missing or empty.
                            // Otherwise Convert.ToBoolean accepts "true" or "false" in any letter
                            // case and throws on anything else, which ends GetRoot.
                            _prodInfo.cCtrlPoints.IsApplicable = cX.Attributes["IsApplicable"] != null && cX.Attributes["IsApplicable"].Value !=string.Empty  ? Convert.ToBoolean(cX.Attributes["IsApplicable"].Value) : false;

                            foreach (XmlNode item in cX.ChildNodes)
                            {
                                CriticalControlPoint _sPoint = new CriticalControlPoint();
                                // Each point must have Step, Parameter, Justification, RiskFactor
                                // and Id attributes, and a missing one throws. Line breaks are
                                // restored in every text field except Id.
                                _sPoint.step = item.Attributes["Step"].Value;
                                _sPoint.parameter = item.Attributes["Parameter"].Value;
                                _sPoint.justification = item.Attributes["Justification"].Value;
                                _sPoint.riskFactor = item.Attributes["RiskFactor"].Value;
                                _sPoint.Id = item.Attributes["Id"].Value;


                                _sPoint.step = _sPoint.step.Replace("<br>",Environment.NewLine);
                                _sPoint.parameter = _sPoint.parameter.Replace("<br>", Environment.NewLine);
                                _sPoint.justification = _sPoint.justification.Replace("<br>", Environment.NewLine);
                                _sPoint.riskFactor = _sPoint.riskFactor.Replace("<br>", Environment.NewLine);
                                _prodInfo.cCtrlPoints.cPlist.Add(_sPoint);
                            }
                            // As with the special instructions, fifteen blank points follow the
                            // real ones. Their Id is not set.
                            for (int i = 0; i < 15; i++)
                            {
                                CriticalControlPoint _sPoint = new CriticalControlPoint();
                                _sPoint.step = null;
                                _sPoint.parameter = null;
                                _sPoint.justification = null;
                                _sPoint.riskFactor = null;
                                _prodInfo.cCtrlPoints.cPlist.Add(_sPoint);
                            }
                        }
                        else if(cX.Name == "BOM")
                        {
                            BOM pbom = new BOM();
                            pbom.Bitem = new List<BOMItem>();
                            foreach (XmlNode item in cX.ChildNodes)
                            {
                               
                                BOMItem bitem = new BOMItem();
                                bitem.IsScalable = Convert.ToBoolean(item.Attributes["IsScalable"].Value);
                                bitem.FunctionalCategory =item.Attributes["FunctionalCategory"].Value;
                                bitem.OperationID = item.Attributes["OperationID"].Value;
                                bitem.AlternateMaterialGroupID = item.Attributes["AlternateMaterialGroupID"].Value;
                                bitem.StageID = item.Attributes["StageID"].Value;
                                bitem.UOM = item.Attributes["UOM"].Value;
                                bitem.StandardQuantity = item.Attributes["StandardQuantity"].Value;
                                pbom.Bitem.Add(bitem);
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace goes to session; the message is written to the log.
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
                Logger.writeException(ex.Message, ex.StackTrace, "");
            }
            return _prodInfo;
        }
        //end


        //start: create nodes and save attribute default values

        public static void CreateJSNode(CreateNode nodeJS)
        {
            // Builds attributes for a new element one level below the chosen node: an operation
            // under the recipe, a procedure under an operation, or a process under a procedure. It
            // passes them to Data.writeRootAttributes. The new PLM_STAGE_ID is derived from the
            // last existing sibling's id. Any other node_name builds nothing, but the document is
            // still saved and reprocessed.
            try
            {


                List<KeyValuePair<string, string>> _attributes = new List<KeyValuePair<string, string>>();
                string _currNodeStagId = "";
                int _stagId = 0;
                XmlNodeList _nodeTemp = null;
                XmlNode _selNode = null;
                switch (nodeJS.node_name)
                {
                    case "MasterRecipe":

                        // For the recipe, every ManufacturingOperation in the document is scanned,
                        // and the last one in document order with a PLM_STAGE_ID wins. With
                        // "1.1.1" followed by "1.1.2", _stagId is 2 and _currNodeStagId is
                        // "1.1.2". The last id sets the next number, not the largest.
                        _nodeTemp = Data.xDoc.GetElementsByTagName("ManufacturingOperation");
                        foreach (XmlNode node in _nodeTemp)
                        {
                            if (node.Attributes["PLM_STAGE_ID"] != null)
                            {
                                // If the last segment is not an integer, Convert.ToInt32 throws.
                                // The catch logs it and nothing is saved.
                                _stagId = Convert.ToInt32(node.Attributes["PLM_STAGE_ID"].Value.Split('.').Last());
                                _currNodeStagId = node.Attributes["PLM_STAGE_ID"].Value;
                            }
                        }
                        break;
                    case "ManufacturingOperation":
                        _stagId = 0;
                        _currNodeStagId = "";
                        /*get the node with the choosen id and get the child count to increment it*/
                        _selNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(nodeJS.id) + "]");
                        if (_selNode != null)
                        {
                            if (_selNode.ChildNodes.Count > 0)
                            {
                                foreach (XmlNode node in _selNode.ChildNodes)
                                {
                                    if (node.Attributes["PLM_STAGE_ID"] != null)
                                    {
                                        _stagId = Convert.ToInt32(node.Attributes["PLM_STAGE_ID"].Value.Split('.').Last());
                                        _currNodeStagId = node.Attributes["PLM_STAGE_ID"].Value;
                                    }
                                }
                            }
                        }

                        break;
                    case "ManufacturingProcedure":
                        _stagId = 0;
                        _currNodeStagId = "";
                        /*get the node with the choosen id and get the child count to increment it*/
                        _selNode = Data.xDoc.SelectSingleNode("//*[@PLM_STAGE_ID=" + XPathLiteral(nodeJS.id) + "]");
                        if (_selNode != null)
                        {
                            if (_selNode.ChildNodes.Count > 0)
                            {
                                foreach (XmlNode node in _selNode.ChildNodes)
                                {
                                    if (node.Attributes["PLM_STAGE_ID"] != null)
                                    {
                                        _stagId = Convert.ToInt32(node.Attributes["PLM_STAGE_ID"].Value.Split('.').Last());
                                        _currNodeStagId = node.Attributes["PLM_STAGE_ID"].Value;
                                    }
                                }
                            }
                        }

                        break;
                }
               
                if (nodeJS.node_name == "MasterRecipe")
                {
                    // _stagId stays 0 when no operation carries an id, or when the last one ends
                    // in ".0". The new operation then gets PLM_STAGE_ID "1" and UNIQUE_ID "U_1"
                    // and is handed over with the first ProcessSegment element, which must exist.
                    if (_stagId == 0)
                    {
                        //MO inserted after PS1
                        _nodeTemp = Data.xDoc.GetElementsByTagName("ProcessSegment");
                        _attributes.Clear();
                        _attributes.Add(new KeyValuePair<string, string>("Name", "NewOperation"));
                        _attributes.Add(new KeyValuePair<string, string>("PLM_STAGE_ID", "1"));
                        _attributes.Add(new KeyValuePair<string, string>("UNIQUE_ID" , "U_1"));
                        _attributes.Add(new KeyValuePair<string, string>("Icon", "fa fa-cogs cogs"));
                        Data.writeRootAttributes(_nodeTemp[0], "ManufacturingOperation", _attributes);
                    }
                    else
                    {
                        //insert after last child MO
                        _stagId += 1;
                        _attributes.Clear();
                        _attributes.Add(new KeyValuePair<string, string>("Name", "NewOperation"));
                        // The new id keeps everything up to the last dot and puts the next number
                        // after it. A last id of "1.1.2" gives "1.1.3" and UNIQUE_ID "U_1.1.3"; an
                        // id with no dot, such as "3", gives "4".
                        _attributes.Add(new KeyValuePair<string, string>("PLM_STAGE_ID", (_currNodeStagId == "") ? "1.1.1": (_currNodeStagId.Substring(0, _currNodeStagId.LastIndexOf('.') + 1) + _stagId.ToString())));
                        _attributes.Add(new KeyValuePair<string, string>("UNIQUE_ID", (_currNodeStagId == "") ?"U_1.1.1": "U_"+ _currNodeStagId.Substring(0, _currNodeStagId.LastIndexOf('.') + 1) + _stagId.ToString()));
                        _attributes.Add(new KeyValuePair<string, string>("Icon", "fa fa-cogs cogs"));
                        // _nodeTemp still holds the ManufacturingOperation list from the switch,
                        // so the target is the parent of the first operation in the document.
                        Data.writeRootAttributes(_nodeTemp[0].ParentNode, "ManufacturingOperation", _attributes);
                    }
                }
                else if (nodeJS.node_name == "ManufacturingOperation")
                {
                    //nodeJS.id will  come here as choosen node by the user
                    //insert after 
                    _stagId += 1;
                    _attributes.Clear();
                    _attributes.Add(new KeyValuePair<string, string>("Name", "NewProcedure"));
                    _attributes.Add(new KeyValuePair<string, string>("PLM_STAGE_ID", (_currNodeStagId == "") ? nodeJS.id + "." + _stagId.ToString() : _currNodeStagId.Substring(0, _currNodeStagId.LastIndexOf('.') + 1) + _stagId.ToString()));
                    _attributes.Add(new KeyValuePair<string, string>("UNIQUE_ID", (_currNodeStagId == "") ? "U_" + nodeJS.id + "." + _stagId.ToString() : "U_" + _currNodeStagId.Substring(0, _currNodeStagId.LastIndexOf('.') + 1) + _stagId.ToString()));
                    _attributes.Add(new KeyValuePair<string, string>("Icon", "fa fa-code-fork fork"));
                    
                    Data.writeRootAttributes(_selNode, "ManufacturingProcedure", _attributes);
                }
                else if (nodeJS.node_name == "ManufacturingProcedure")
                {
                    //nodeJS.id will  come here as choosen node by the user
                    _stagId += 1;
                    // Data.Process_StageID is set to one more than Data.getMaxProcStageID() before
                    // the process is written. The attributes built here carry only the Name
                    // "OP_NewProcess" and an Icon, with no PLM_STAGE_ID. GetJSON will show that
                    // name as "NewProcess".
                    Data.Process_StageID = Data.getMaxProcStageID();
                    Data.Process_StageID += 1;
                    _attributes.Clear();
                    _attributes.Add(new KeyValuePair<string, string>("Name", "OP_NewProcess"));
                    _attributes.Add(new KeyValuePair<string, string>("Icon", "fa fa-cog cog"));
                    Data.writeRootAttributes(_selNode, "ManufacturingProcess", _attributes);
                    int _PSStagId = 0;
                    bool _zero = false;
                    string procedStag = String.Empty;
                    foreach (XmlNode node in Data.xDoc.GetElementsByTagName("ManufacturingProcedure"))
                    {
                        foreach (XmlNode item in node)
                        {
                            if (item.Name == "ManufacturingProcess")
                            {
                                procedStag = node.Attributes["PLM_STAGE_ID"].Value;
                            }
                        }

                    }
                    // The threshold STAGE_ID is found in two steps. First comes the nearest
                    // ManufacturingProcess before the procedure's last child in document order, or
                    // 0 if there is none. Then, if the procedure has more than one child, the
                    // STAGE_ID of the child just before its last one replaces it, so that child
                    // must have a STAGE_ID.
                    XmlNode _prevProcess = _selNode.LastChild.SelectSingleNode("preceding::ManufacturingProcess[1]");
                    _PSStagId = _prevProcess != null ? Convert.ToInt32(_prevProcess.Attributes["STAGE_ID"].Value) : 0;
                    if (_selNode.ChildNodes.Count > 1)
                    {
                        _PSStagId = Convert.ToInt32(_selNode.ChildNodes[_selNode.ChildNodes.Count - 2].Attributes["STAGE_ID"].Value);

                    }
                    XmlNodeList _nodeNext = Data.xDoc.GetElementsByTagName("Outputs");
                    // Every child of the first Outputs element whose STAGE_ID is above the
                    // threshold is raised by one. With a threshold of 4, STAGE_IDs 3, 5 and 6
                    // become 3, 6 and 7. Each child needs a numeric STAGE_ID.
                    foreach (XmlNode node in _nodeNext[0].ChildNodes)
                    {

                        if (Convert.ToInt32(node.Attributes["STAGE_ID"].Value) > _PSStagId)
                        {
                            node.Attributes["STAGE_ID"].Value = (Convert.ToInt32(node.Attributes["STAGE_ID"].Value) + 1).ToString();
                        }

                    }
                }
                // The document is saved twice: first with the new element, then again after
                // Data.convertXMLCopy and NodeOperationLayer.renameProcess have run. Data.loadXML
                // comes last. An exception in any step is logged and the method returns normally,
                // so the failure shows only in Session["SystemException"].
                Data.xDoc.Save(Data.fileName);
                Data.convertXMLCopy();
                NodeOperationLayer.renameProcess();
                Data.xDoc.Save(Data.fileName);
                Data.loadXML();

            }
            catch (Exception ex)
            {
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
                Logger.writeException(ex.Message, ex.StackTrace, "");
            }
        }
        //end

        //quote a value as an XPath string literal
        private static string XPathLiteral(string value)
        {
            // XPath 1.0 string literals have no escape character, so a value is wrapped in
            // whichever quote it does not contain. A null value is treated as empty.
            value = value ?? "";
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // A value containing both kinds of quote is split at each single quote and rebuilt
            // with concat: a'b"c becomes concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Cleans and saves the document, then calls Agile.callAgile with "UploadExcel" for the
        /// record and user that InitializeXML stored in session. Returns that call's result, or
        /// "Failure" when there is no UserDetails in session or the call throws.
        /// </summary>
        public static string finalSaveUpload()
        {
            // These two steps sit outside the try. An exception from them, such as a null
            // Data.xDoc at the Save, reaches the caller instead of becoming "Failure".
            Data.removeUnwanted();
            Data.xDoc.Save(Data.fileName);
            string _result = "Failure";
            try
            {

                var _UserDetails = (UserDetails)HttpContext.Current.Session["UserDetails"];
                if (_UserDetails != null)
                {
                    
                    string param = string.Format("MFR_NO={0}&UserName={1}", _UserDetails.MFR_NO, _UserDetails.UserName);
                    // The async call runs on a thread-pool thread while the request thread blocks
                    // on Result. Starting it through Task.Run keeps its continuations off the
                    // ASP.NET request context, where blocking on the awaited call directly could
                    // deadlock. An exception inside it arrives as an AggregateException and is
                    // caught below.
                    string result = System.Threading.Tasks.Task.Run(async () =>
                    {
                        string res = await Agile.callAgile( param, "UploadExcel");
                        return res;
                    }).Result;
                    _result = result;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Session["SystemException"] = ex.StackTrace;
                Logger.writeException(ex.Message, ex.StackTrace, "");
            }
            return _result;
        }


        //start: method to delete criical points
        public static string DeleteCP(String Id)
        {
            // Looks in the first CriticalControlPoints element for the child whose Id equals the
            // given id without its "sPoint_" prefix, so "sPoint_3" matches Id "3". Matching
            // children are removed, and the document is saved to Data.fileName.
            String _result = "Failure";
            try
            {
                XmlNodeList _nodeTemp = Data.xDoc.GetElementsByTagName("CriticalControlPoints");
                foreach (XmlNode node in _nodeTemp[0].ChildNodes)
                {
                    // A child without an Id attribute, a missing CriticalControlPoints element or
                    // a null Id throws. The call then returns "Failure", with nothing saved and
                    // nothing logged.
                    if (node != null && node.Attributes["Id"].Value == Id.Replace("sPoint_", ""))
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                }
                // The document is saved and "Success" is returned even when no child matched, so
                // the result does not confirm that anything was removed.
                Data.xDoc.Save(Data.fileName);
                _result = "Success";
            }
            catch (Exception ex)
            {
                _result = "Failure";
            }
            return _result;
        }
        //end

        //start: method to delete special points
        public static string DeleteSI(String Id)
        {
            // Works like DeleteCP on the first SpecialInstruction element, dropping the "sIPoint_"
            // prefix instead, so "sIPoint_2" matches Id "2".
            String _result = "Failure";
            try
            {
                XmlNodeList _nodeTemp = Data.xDoc.GetElementsByTagName("SpecialInstruction");
                foreach (XmlNode node in _nodeTemp[0].ChildNodes)
                {
                    // Unlike GetRoot, which tolerates a missing Id on these children, this
                    // comparison throws on a child without one, and the call returns "Failure".
                    if (node != null && node.Attributes["Id"].Value == Id.Replace("sIPoint_", ""))
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                }
                Data.xDoc.Save(Data.fileName);
                _result = "Success";
            }
            catch (Exception ex)
            {
                _result = "Failure";
            }
            return _result;
        }
        //end

        //code to save node name
        public static string SaveNodeName(ProductInfo prodInfo)
        {
            // Passes the whole ProductInfo to Data.SaveNodeName with "Root" as the second argument
            // and turns the outcome into "Success" or "Failure". The exception itself is neither
            // logged nor put in session.
            string _result = "Failure";
            try
            {
                Data.SaveNodeName(prodInfo, "Root");
                _result = "Success";
            }
            catch (Exception ex)
            {
                _result = "Failure";
            }
            return _result;
        }
    }
}
