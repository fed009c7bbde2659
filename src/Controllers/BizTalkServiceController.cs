/*
 * Reads an MFR.xml file from a subfolder of the folder named by the BizTalkFolder app setting,
 * copies its elements and attributes into a MasterFormulationRecord object graph, and sends that
 * record to a service client, returning the service's acknowledgement as JSON. Index first checks
 * the requested folder name with IsFolderName, loads the XML, then fills the record section by
 * section: BOM items, critical control points, special instructions, product information, master
 * recipe inputs and outputs, and the nested process segment tree. Every section also appends
 * readable lines to one StringBuilder, which Logger.writeLog writes to a file named from the
 * folder and the current date. Errors while reading or mapping the XML reach the outer catch, and
 * errors from the service call reach the inner one. Both return a bizMessage whose Status is
 * "Failure", with a suffix that tells the two cases apart.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Sellerex.DataLayer;
using System.Configuration;
using System.IO;
using Sellerex.MFR;
using System.Web.Mvc;

namespace Sellerex.Controllers
{
    /// <summary>
    /// Duration 0 with NoStore true keeps MVC output caching from replaying a stored response, so
    /// each GET reads the file and calls the service again, whatever the query string holds.
    /// </summary>
    [OutputCache(VaryByParam = "*", Duration = 0, NoStore = true), NoCache]
    public class BizTalkServiceController : Controller
    {
        // GET: BizTalkService
        public JsonResult Index(string Path)
        {
            // Status is returned only on the failure paths: the invalid-path check and the two
            // catch blocks. On success the service acknowledgement is returned instead, so the
            // initial "Success" values here are what those paths overwrite, not what a caller
            // sees.
            string result = "Success"; StringBuilder StrLog = new StringBuilder(); bizMessage Status = new bizMessage(); Status.Status = "Success"; Status.DetailsError = ""; Status.Message = "";
            // Stays null until the service call at the end returns; only that successful call
            // assigns and returns it.
            MFRMPRAcknowledgement mfrack = null;
            // One index is shared by the BOM, control point, special instruction, product
            // information, input and output loops. It is reset to 0 before each of them, so a new
            // section must reset it too, or its writes start past the end of its own array.
            int i = 0; 
            // The single record that every section below fills in place. It is sent to the service
            // only after the whole tree has been built, so any parse error means nothing is sent.
            MasterFormulationRecord MFR = new MasterFormulationRecord();
            XmlDocument doc = new XmlDocument(); 
            // With no resolver, Load does not fetch external DTDs or external entities named in
            // the file, so loading depends only on the bytes of MFR.xml.
            doc.XmlResolver = null;
            // The check runs before any file access because Path is pasted straight into the file
            // path below. A value with a slash, a backslash or other invalid file name characters,
            // or equal to "." or "..", is rejected with a Failure status and the message "Invalid
            // path".
            if (!IsFolderName(Path))
            {
                Status.Status = "Failure"; Status.Message = "Invalid path";
                return Json(Status, JsonRequestBehavior.AllowGet);
            }
            // Everything from reading the file to building the record runs here. A missing file,
            // malformed XML, a missing element or attribute (which surfaces as a
            // NullReferenceException), or a failed number conversion all fall through to the outer
            // catch, which reports "Failure 2".
            try
            {
                // The path is plain concatenation with no separator inserted after the setting, so
                // the BizTalkFolder value must itself end in a separator. For example, a setting
                // of "D:\In\" and Path "A12" gives "D:\In\A12/MFR.xml". With an empty Path,
                // IsFolderName still passes and the file read is the setting followed by
                // "/MFR.xml".
                StrLog.AppendLine("Path: " + ConfigurationManager.AppSettings["BizTalkFolder"] + Path + "/MFR.xml");
                // Loading through a StreamReader fixes the decoding to ISO-8859-1 rather than to
                // the encoding named in the XML declaration, though a byte order mark at the start
                // of the file still takes precedence. The using block closes the file once Load
                // returns, and doc keeps the parsed content.
                using (StreamReader sr = new StreamReader(ConfigurationManager.AppSettings["BizTalkFolder"] + Path + "/MFR.xml", Encoding.GetEncoding("ISO-8859-1")))
                {
                    doc.Load(sr);
                }
                // GetElementsByTagName matches the qualified name, so the root must be written
                // with exactly the "ns0" prefix. A different prefix returns an empty list, and
                // then [0] and .Attributes yield null, which throws and goes to the outer catch.
                // MFRName and Version are both required.
                MFR.MFRName = doc.GetElementsByTagName("ns0:MasterFormulationRecord")[0].Attributes["MFRName"].Value;
                MFR.Version = doc.GetElementsByTagName("ns0:MasterFormulationRecord")[0].Attributes["Version"].Value;
                // Removes every round bracket from the version, so "(2)" becomes "2" and "A(1)"
                // becomes "A1". The three comparisons together only rule out null and empty
                // strings.
                if(MFR.Version != null && MFR.Version != "" && MFR.Version != string.Empty)
                {
                    MFR.Version = MFR.Version.Replace("(", "").Replace(")", "");
                }
                // The log is built up in memory and written only after the whole record is mapped,
                // or from a catch block; nothing reaches the log file while parsing is under way.
                StrLog.AppendLine("---------------~~~~~~MFR Details---------------~~~~");
                StrLog.AppendLine("MFR NAME :" + MFR.MFRName);
                StrLog.AppendLine("MFR Version :" + MFR.Version);

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~BOM LIST---------------~~~~");
                // The remaining section lookups use unprefixed names and take the first matching
                // element in document order. Every child node of that first BOM element is treated
                // as one BOM item. A comment or any other child without the attributes read below
                // therefore fails on .Attributes and aborts the whole request.
                XmlNodeList parentNode = doc.GetElementsByTagName("BOM");
                // Sizing the array to the child count keeps i within bounds, because the loop
                // below writes exactly one slot for each child.
                MFR.BOM = new MasterFormulationRecordBOMItem[parentNode[0].ChildNodes.Count];
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    // All attributes here are required except StandardQuantity. MaterialCode must
                    // parse as an unsigned 32-bit integer, so "-5" or "12A" throws. StageID must
                    // fit in a byte (0–255), so "300" throws an OverflowException.
                    // StandardQuantity falls back to 0 when it is absent or empty. Otherwise
                    // Convert.ToDecimal parses it with the current culture, so "12.5" reads as
                    // 12.5 only where "." is the decimal separator.
                    MFR.BOM[i] = new MasterFormulationRecordBOMItem
                    {
                        AlternateMaterialGroupID = node.Attributes["AlternateMaterialGroupID"].Value,
                        BOM_PLM_STAGE_ID = node.Attributes["BOM_PLM_STAGE_ID"].Value,
                        FunctionalCategory = node.Attributes["FunctionalCategory"].Value,
                        IIGListed = node.Attributes["IIGListed"].Value,
                        INPUT_ID = node.Attributes["INPUT_ID"].Value,
                        IsScalable = node.Attributes["IsScalable"].Value,
                        MaterialCode = Convert.ToUInt32(node.Attributes["MaterialCode"].Value),
                        MaterialDescription = node.Attributes["MaterialDescription"].Value,
                        OperationID = node.Attributes["OperationID"].Value,
                        Priority = node.Attributes["Priority"].Value,
                        PriorityText = node.Attributes["PriorityText"].Value,
                        QTY_BATCH_UOM = node.Attributes["QTY_BATCH_UOM"].Value,
                        QTY_BATCH_VALUE = node.Attributes["QTY_BATCH_VALUE"].Value,
                        QTY_UNIT_UOM = node.Attributes["QTY_UNIT_UOM"].Value,
                        QTY_UNIT_VALUE = node.Attributes["QTY_UNIT_VALUE"].Value,
                        StageID = Convert.ToByte(node.Attributes["StageID"].Value),
                        StandardQuantity = (node.Attributes["StandardQuantity"] != null && node.Attributes["StandardQuantity"].Value != null && node.Attributes["StandardQuantity"].Value != string.Empty && node.Attributes["StandardQuantity"].Value != "") ? Convert.ToDecimal(node.Attributes["StandardQuantity"].Value) : 0,
                        UOM = node.Attributes["UOM"].Value
                    };
                    // The StandardQuantity shown in the log is recomputed from the attribute with
                    // the same fallback of 0, so it matches the stored value. The log does not
                    // affect the record.
                    StrLog.AppendLine("BOM :" + i + "-----AlternateMaterialGroupID:" + MFR.BOM[i].AlternateMaterialGroupID + "-----BOM_PLM_STAGE_ID:" + MFR.BOM[i].BOM_PLM_STAGE_ID + "-----FunctionalCategory:" + MFR.BOM[i].FunctionalCategory + "-----IIGListed:" + MFR.BOM[i].IIGListed + "-----INPUT_ID:" + MFR.BOM[i].INPUT_ID + "-----IsScalable:" + MFR.BOM[i].IsScalable + "-----MaterialCode:" + MFR.BOM[i].MaterialCode + "-----MaterialDescription:" + MFR.BOM[i].MaterialDescription + "-----OperationID:" + MFR.BOM[i].OperationID + "-----Priority:" + MFR.BOM[i].Priority + "-----PriorityText:" + MFR.BOM[i].PriorityText + "-----QTY_BATCH_UOM:" + MFR.BOM[i].QTY_BATCH_UOM + "-----QTY_BATCH_VALUE:" + MFR.BOM[i].QTY_BATCH_VALUE + "-----QTY_UNIT_UOM:" + MFR.BOM[i].QTY_UNIT_UOM + "-----QTY_UNIT_VALUE:" + MFR.BOM[i].QTY_UNIT_VALUE + "-----StageID:" + MFR.BOM[i].StageID + "-----StandardQuantity:" + ((node.Attributes["StandardQuantity"] != null && node.Attributes["StandardQuantity"].Value != null && node.Attributes["StandardQuantity"].Value != string.Empty) ? Convert.ToDecimal(node.Attributes["StandardQuantity"].Value) : 0) + "-----UOM:" + MFR.BOM[i].UOM);

                    i++;
                }

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~CriticalControlPoints---------------~~~~");
                // Critical control points go into a one-element wrapper array, and every child of
                // the first CriticalControlPoints element becomes one Point inside that wrapper.
                parentNode = doc.GetElementsByTagName("CriticalControlPoints");
                MFR.CriticalControlPoints = new MasterFormulationRecordCriticalControlPoints[1];
                MFR.CriticalControlPoints[0] = new MasterFormulationRecordCriticalControlPoints();
                // Point is sized to the child count. As with the BOM, each child must be an
                // element carrying the attributes read below.
                MFR.CriticalControlPoints[0].Point = new MasterFormulationRecordCriticalControlPointsPoint[parentNode[0].ChildNodes.Count];
                i = 0;
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    MFR.CriticalControlPoints[0].Point[i] = new MasterFormulationRecordCriticalControlPointsPoint();
                    // Id, Step, Parameter, Justification and RiskFactor are all required. A
                    // missing one throws on .Value and sends the request to the outer catch.
                    // Values are copied unchanged.
                    MFR.CriticalControlPoints[0].Point[i].Id = node.Attributes["Id"].Value;
                    MFR.CriticalControlPoints[0].Point[i].Step = node.Attributes["Step"].Value;
                    MFR.CriticalControlPoints[0].Point[i].Parameter = node.Attributes["Parameter"].Value;
                    MFR.CriticalControlPoints[0].Point[i].Justification = node.Attributes["Justification"].Value;
                    MFR.CriticalControlPoints[0].Point[i].RiskFactor = node.Attributes["RiskFactor"].Value;
                    StrLog.AppendLine("CPOINT:" + i + "-----Id:" + MFR.CriticalControlPoints[0].Point[i].Id + "-----Step:" + MFR.CriticalControlPoints[0].Point[i].Step + "-----Parameter:" + MFR.CriticalControlPoints[0].Point[i].Parameter + "-----Justification:" + MFR.CriticalControlPoints[0].Point[i].Justification + "-----RiskFactor:" + MFR.CriticalControlPoints[0].Point[i].RiskFactor);
                    i++;
                }

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~SpecialInstruction---------------~~~~");
                // Every attribute of a special instruction is optional. A missing or empty one is
                // stored as "", so a bare child element still produces an instruction with four
                // empty strings.
                parentNode = doc.GetElementsByTagName("SpecialInstruction");
                MFR.SpecialInstruction = new MasterFormulationRecordInstruction[parentNode[0].ChildNodes.Count];
                i = 0;
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    MFR.SpecialInstruction[i] = new MasterFormulationRecordInstruction();
                    // The four comparisons amount to a null-or-empty check. An attribute written
                    // as Id="" and a missing Id attribute both end up as "".
                    MFR.SpecialInstruction[i].Id = (node.Attributes["Id"] != null && node.Attributes["Id"].Value != null && node.Attributes["Id"].Value != string.Empty && node.Attributes["Id"].Value != "") ? node.Attributes["Id"].Value : "";
                    // "class" is a C# keyword, so the generated property is written with the @
                    // prefix. It is read from the plain "class" attribute.
                    MFR.SpecialInstruction[i].@class = (node.Attributes["class"] != null && node.Attributes["class"].Value != null && node.Attributes["class"].Value != string.Empty && node.Attributes["class"].Value != "") ? node.Attributes["class"].Value : "";
                    // Removes each exact, lower-case "<br>" sequence from the text, as it appears
                    // after the XML parser has decoded &lt;br&gt;. For example, "Mix<br>well"
                    // becomes "Mixwell". "<BR>" or "<br/>" would be kept.
                    MFR.SpecialInstruction[i].Text = (node.Attributes["Text"] != null && node.Attributes["Text"].Value != null && node.Attributes["Text"].Value != string.Empty && node.Attributes["Text"].Value != "") ? node.Attributes["Text"].Value.Replace("<br>", "") : "";
                    MFR.SpecialInstruction[i].Value = (node.Attributes["Value"] != null && node.Attributes["Value"].Value != null && node.Attributes["Value"].Value != string.Empty && node.Attributes["Value"].Value != "") ? node.Attributes["Value"].Value : "";
                    StrLog.AppendLine("SPLINST:" + i + "-----Id:" + MFR.SpecialInstruction[i].Id + "-----@class:" + MFR.SpecialInstruction[i].@class + "-----Text:" + MFR.SpecialInstruction[i].Text + "-----Value:" + MFR.SpecialInstruction[i].Value);
                    i++;
                }

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~ProductInformation---------------~~~~");
                parentNode = doc.GetElementsByTagName("ProductInformation");
                i = 0;
                // The array gets one slot per child, but the loop never advances i. Every product
                // information child therefore writes a different property of the single record at
                // index 0, and the other slots stay null.
                MFR.ProductInformation = new MasterFormulationRecordProductInformation[parentNode[0].ChildNodes.Count];
                MFR.ProductInformation[i] = new MasterFormulationRecordProductInformation();
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    // Dispatches on the child's element name. Names not listed are skipped without
                    // a log line, and a name that appears twice overwrites the values from its
                    // first occurrence.
                    switch (node.Name)
                    {
                        case "ProductCode":
                            MFR.ProductInformation[i].ProductCode = new MasterFormulationRecordProductInformationProductCode();
                            // In every product information case, Name, Description and Value are
                            // required attributes. The one exception is ManufacturingPlant's
                            // Value, which has its own fallback.
                            MFR.ProductInformation[i].ProductCode.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ProductCode.Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].ProductCode.Value = node.Attributes["Value"].Value;
                            StrLog.AppendLine("ProductCode:" + MFR.ProductInformation[i].ProductCode.Name + "-----Description:" + MFR.ProductInformation[i].ProductCode.Description + "-----Value:" + MFR.ProductInformation[i].ProductCode.Value);
                            break;
                        case "BatchSize":
                            MFR.ProductInformation[i].BatchSize = new MasterFormulationRecordProductInformationBatchSize();
                            MFR.ProductInformation[i].BatchSize.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].BatchSize.Description = node.Attributes["Description"].Value;
                            // Keeps only the first space-separated token of the batch size, so
                            // "100000 Tablets" is stored as "100000". An empty or all-space Value
                            // leaves no token, First throws an InvalidOperationException, and the
                            // request ends in the outer catch.
                            MFR.ProductInformation[i].BatchSize.Value = node.Attributes["Value"].Value.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).First();
                            StrLog.AppendLine("BatchSize:" + MFR.ProductInformation[i].BatchSize.Name + "-----Description:" + MFR.ProductInformation[i].BatchSize.Description + "-----Value:" + MFR.ProductInformation[i].BatchSize.Value);
                            break;
                        case "ProductName":
                            MFR.ProductInformation[i].ProductName = new MasterFormulationRecordProductInformationProductName();
                            MFR.ProductInformation[i].ProductName.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ProductName.Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].ProductName.Value = node.Attributes["Value"].Value;
                            StrLog.AppendLine("ProductName:" + MFR.ProductInformation[i].ProductName.Name + "-----Description:" + MFR.ProductInformation[i].ProductName.Description + "-----Value:" + MFR.ProductInformation[i].ProductName.Value);
                            break;
                        case "ProductDescription":
                            MFR.ProductInformation[i].ProductDescription = new MasterFormulationRecordProductInformationProductDescription();
                            MFR.ProductInformation[i].ProductDescription.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ProductDescription.Description = node.Attributes["Description"].Value;
                            // The description first goes through the data layer's htmlDecode and
                            // then through replaceBR, and the second step works on the output of
                            // the first.
                            MFR.ProductInformation[i].ProductDescription.Value = Sellerex.DataLayer.Data.htmlDecode(node.Attributes["Value"].Value);
                            MFR.ProductInformation[i].ProductDescription.Value = Sellerex.DataLayer.Data.replaceBR(MFR.ProductInformation[i].ProductDescription.Value);
                            // The log line applies htmlDecode once more to the value already
                            // stored, so the logged text can differ from what is sent whenever the
                            // decoded value still contains encoded sequences.
                            StrLog.AppendLine("ProductDescription:" + MFR.ProductInformation[i].ProductDescription.Name + "-----Description:" + MFR.ProductInformation[i].ProductDescription.Description + "-----Value:" + Sellerex.DataLayer.Data.htmlDecode(MFR.ProductInformation[i].ProductDescription.Value));
                            break;
                        case "LabelClaim":
                            MFR.ProductInformation[i].LabelClaim = new MasterFormulationRecordProductInformationLabelClaim();
                            MFR.ProductInformation[i].LabelClaim.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].LabelClaim.Description = node.Attributes["Description"].Value;
                            // LabelClaim follows the same decode-then-replaceBR order as
                            // ProductDescription, and its log line likewise decodes the stored
                            // value again.
                            MFR.ProductInformation[i].LabelClaim.Value = Sellerex.DataLayer.Data.htmlDecode(node.Attributes["Value"].Value);
                            MFR.ProductInformation[i].LabelClaim.Value = Sellerex.DataLayer.Data.replaceBR(MFR.ProductInformation[i].LabelClaim.Value);
                            StrLog.AppendLine("LabelClaim:" + MFR.ProductInformation[i].LabelClaim.Name + "-----Description:" + MFR.ProductInformation[i].LabelClaim.Description + "-----Value:" + Sellerex.DataLayer.Data.htmlDecode(MFR.ProductInformation[i].LabelClaim.Value));
                            break;
                        case "Shelflife":
                            MFR.ProductInformation[i].Shelflife = new MasterFormulationRecordProductInformationShelflife();
                            MFR.ProductInformation[i].Shelflife.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Shelflife.Description = node.Attributes["Description"].Value;
                            // Shelflife goes only through replaceBR, with no HTML decoding, so any
                            // encoded entities in it are sent as they are.
                            MFR.ProductInformation[i].Shelflife.Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("Shelflife:" + MFR.ProductInformation[i].Shelflife.Name + "-----Description:" + MFR.ProductInformation[i].Shelflife.Description + "-----Value:" + MFR.ProductInformation[i].Shelflife.Value);
                            break;
                        case "StorageCondition":
                            MFR.ProductInformation[i].StorageCondition = new MasterFormulationRecordProductInformationStorageCondition();
                            MFR.ProductInformation[i].StorageCondition.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].StorageCondition.Description = node.Attributes["Description"].Value;
                            // StorageCondition runs the steps in the opposite order: replaceBR
                            // first, then the framework's System.Web.HttpUtility.HtmlDecode rather
                            // than the data layer's htmlDecode. Swapping the order would change
                            // which "<br>" forms replaceBR sees.
                            MFR.ProductInformation[i].StorageCondition.Value = System.Web.HttpUtility.HtmlDecode(Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value));
                            StrLog.AppendLine("StorageCondition:" + MFR.ProductInformation[i].StorageCondition.Name + "-----Description:" + MFR.ProductInformation[i].StorageCondition.Description + "-----Value:" + MFR.ProductInformation[i].StorageCondition.Value);
                            break;
                        case "PrimaryPackaging":
                            MFR.ProductInformation[i].PrimaryPackaging = new MasterFormulationRecordProductInformationPrimaryPackaging();
                            MFR.ProductInformation[i].PrimaryPackaging.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].PrimaryPackaging.Description = node.Attributes["Description"].Value;
                            // PrimaryPackaging, like PharmacopoeialReference below, only goes
                            // through replaceBR.
                            MFR.ProductInformation[i].PrimaryPackaging.Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("PrimaryPackaging:" + MFR.ProductInformation[i].PrimaryPackaging.Name + "-----Description:" + MFR.ProductInformation[i].PrimaryPackaging.Description + "-----Value:" + MFR.ProductInformation[i].PrimaryPackaging.Value);
                            break;
                        case "PharmacopoeialReference":
                            MFR.ProductInformation[i].PharmacopoeialReference = new MasterFormulationRecordProductInformationPharmacopoeialReference();
                            MFR.ProductInformation[i].PharmacopoeialReference.Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].PharmacopoeialReference.Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].PharmacopoeialReference.Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("PharmacopoeialReference:" + MFR.ProductInformation[i].PharmacopoeialReference.Name + "-----Description:" + MFR.ProductInformation[i].PharmacopoeialReference.Description + "-----Value:" + MFR.ProductInformation[i].PharmacopoeialReference.Value);
                            break;
                        case "Calculation":
                            // This case and the ones that follow it store their entry as a
                            // one-element array. A repeated element replaces the array rather than
                            // adding to it, so only the last occurrence is sent.
                            MFR.ProductInformation[i].Calculation = new MasterFormulationRecordProductInformationCalculation[1];
                            MFR.ProductInformation[i].Calculation[0] = new MasterFormulationRecordProductInformationCalculation();
                            MFR.ProductInformation[i].Calculation[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Calculation[0].Description = node.Attributes["Description"].Value;
                            // Calculation values are decoded with htmlDecode before replaceBR
                            // runs, the same order used for ProductDescription, LabelClaim and
                            // Remarks.
                            MFR.ProductInformation[i].Calculation[0].Value = Sellerex.DataLayer.Data.htmlDecode(node.Attributes["Value"].Value);
                            MFR.ProductInformation[i].Calculation[0].Value = Sellerex.DataLayer.Data.replaceBR(MFR.ProductInformation[i].Calculation[0].Value);
                            StrLog.AppendLine("Calculation:" + MFR.ProductInformation[i].Calculation[0].Name + "-----Description:" + MFR.ProductInformation[i].Calculation[0].Description + "-----Value:" + MFR.ProductInformation[i].Calculation[0].Value);
                            break;
                        case "Precautions":
                            // Precautions, Utilities, Accessories, ProductSpecificInstructions,
                            // HoldTimeRecomendation and ProposedYield all follow this pattern: a
                            // one-element array, three required attributes, and replaceBR on Value
                            // only.
                            MFR.ProductInformation[i].Precautions = new MasterFormulationRecordProductInformationPrecautions[1];
                            MFR.ProductInformation[i].Precautions[0] = new MasterFormulationRecordProductInformationPrecautions();
                            MFR.ProductInformation[i].Precautions[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Precautions[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].Precautions[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("Precautions:" + MFR.ProductInformation[i].Precautions[0].Name + "-----Description:" + MFR.ProductInformation[i].Precautions[0].Description + "-----Value:" + MFR.ProductInformation[i].Precautions[0].Value);
                            break;
                        case "Utilities":
                            MFR.ProductInformation[i].Utilities = new MasterFormulationRecordProductInformationUtilities[1];
                            MFR.ProductInformation[i].Utilities[0] = new MasterFormulationRecordProductInformationUtilities();
                            MFR.ProductInformation[i].Utilities[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Utilities[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].Utilities[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("Utilities:" + MFR.ProductInformation[i].Utilities[0].Name + "-----Description:" + MFR.ProductInformation[i].Utilities[0].Description + "-----Value:" + MFR.ProductInformation[i].Utilities[0].Value);
                            break;
                        case "Accessories":
                            MFR.ProductInformation[i].Accessories = new MasterFormulationRecordProductInformationAccessories[1];
                            MFR.ProductInformation[i].Accessories[0] = new MasterFormulationRecordProductInformationAccessories();
                            MFR.ProductInformation[i].Accessories[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Accessories[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].Accessories[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("Accessories:" + MFR.ProductInformation[i].Accessories[0].Name + "-----Description:" + MFR.ProductInformation[i].Accessories[0].Description + "-----Value:" + MFR.ProductInformation[i].Accessories[0].Value);
                            break;
                        case "ProductSpecificInstructions":
                            MFR.ProductInformation[i].ProductSpecificInstructions = new MasterFormulationRecordProductInformationProductSpecificInstructions[1];
                            MFR.ProductInformation[i].ProductSpecificInstructions[0] = new MasterFormulationRecordProductInformationProductSpecificInstructions();
                            MFR.ProductInformation[i].ProductSpecificInstructions[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ProductSpecificInstructions[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].ProductSpecificInstructions[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("ProductSpecificInstructions:" + MFR.ProductInformation[i].ProductSpecificInstructions[0].Name + "-----Description:" + MFR.ProductInformation[i].ProductSpecificInstructions[0].Description + "-----Value:" + MFR.ProductInformation[i].ProductSpecificInstructions[0].Value);
                            break;
                        case "Remarks":
                            MFR.ProductInformation[i].Remarks = new MasterFormulationRecordProductInformationRemarks[1];
                            MFR.ProductInformation[i].Remarks[0] = new MasterFormulationRecordProductInformationRemarks();
                            MFR.ProductInformation[i].Remarks[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].Remarks[0].Description = node.Attributes["Description"].Value;
                            // Remarks are decoded and then passed through replaceBR. The log line
                            // decodes the stored text a second time, as for ProductDescription.
                            MFR.ProductInformation[i].Remarks[0].Value = Sellerex.DataLayer.Data.htmlDecode(node.Attributes["Value"].Value);
                            MFR.ProductInformation[i].Remarks[0].Value = Sellerex.DataLayer.Data.replaceBR(MFR.ProductInformation[i].Remarks[0].Value);
                            StrLog.AppendLine("Remarks:" + MFR.ProductInformation[i].Remarks[0].Name + "-----Description:" + MFR.ProductInformation[i].Remarks[0].Description + "-----Value:" + Sellerex.DataLayer.Data.htmlDecode(MFR.ProductInformation[i].Remarks[0].Value));
                            break;
                        // The case label must match the element name letter for letter, including
                        // its spelling, or the element falls through the switch and is dropped
                        // without notice.
                        case "HoldTimeRecomendation":
                            MFR.ProductInformation[i].HoldTimeRecomendation = new MasterFormulationRecordProductInformationHoldTimeRecomendation[1];
                            MFR.ProductInformation[i].HoldTimeRecomendation[0] = new MasterFormulationRecordProductInformationHoldTimeRecomendation();
                            MFR.ProductInformation[i].HoldTimeRecomendation[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].HoldTimeRecomendation[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].HoldTimeRecomendation[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("HoldTimeRecomendation:" + MFR.ProductInformation[i].HoldTimeRecomendation[0].Name + "-----Description:" + MFR.ProductInformation[i].HoldTimeRecomendation[0].Description + "-----Value:" + MFR.ProductInformation[i].HoldTimeRecomendation[0].Value);
                            break;
                        case "ProposedYield":
                            MFR.ProductInformation[i].ProposedYield = new MasterFormulationRecordProductInformationProposedYield[1];
                            MFR.ProductInformation[i].ProposedYield[0] = new MasterFormulationRecordProductInformationProposedYield();
                            MFR.ProductInformation[i].ProposedYield[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ProposedYield[0].Description = node.Attributes["Description"].Value;
                            MFR.ProductInformation[i].ProposedYield[0].Value = Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value);
                            StrLog.AppendLine("ProposedYield:" + MFR.ProductInformation[i].ProposedYield[0].Name + "-----Description:" + MFR.ProductInformation[i].ProposedYield[0].Description + "-----Value:" + MFR.ProductInformation[i].ProposedYield[0].Value);
                            break;
                        case "ManufacturingPlant":
                            MFR.ProductInformation[i].ManufacturingPlant = new MasterFormulationRecordProductInformationManufacturingPlant[1];
                            MFR.ProductInformation[i].ManufacturingPlant[0] = new MasterFormulationRecordProductInformationManufacturingPlant();
                            MFR.ProductInformation[i].ManufacturingPlant[0].Name = node.Attributes["Name"].Value;
                            MFR.ProductInformation[i].ManufacturingPlant[0].Description = node.Attributes["Description"].Value;
                            // Keeps only the first four characters of the plant value, then passes
                            // them through replaceBR. A missing attribute, "NA", an empty value or
                            // a value shorter than four characters all give "NA". For example,
                            // "1100 - Main" becomes "1100", "110" becomes "NA", and "NA12" is kept
                            // as "NA12".
                            MFR.ProductInformation[i].ManufacturingPlant[0].Value = (node.Attributes["Value"] != null && node.Attributes["Value"].Value != "NA" && node.Attributes["Value"].Value != "" && node.Attributes["Value"].Value != string.Empty && node.Attributes["Value"].Value != null && node.Attributes["Value"].Value.Length >= 4) ? Sellerex.DataLayer.Data.replaceBR(node.Attributes["Value"].Value.Substring(0, 4)) : "NA";
                            StrLog.AppendLine("ManufacturingPlant:" + MFR.ProductInformation[i].ManufacturingPlant[0].Name + "-----Description:" + MFR.ProductInformation[i].ManufacturingPlant[0].Description + "-----Value:" + MFR.ProductInformation[i].ManufacturingPlant[0].Value);
                            break;
                    }
                }

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~Master Recipe---------------~~~~");
                // The master recipe is a one-element array. Its Name comes from the first
                // MasterRecipe element, which must exist and carry a Name attribute.
                MFR.MasterRecipe = new MasterFormulationRecordMasterRecipe[1];
                MFR.MasterRecipe[0] = new MasterFormulationRecordMasterRecipe();
                MFR.MasterRecipe[0].Name = doc.GetElementsByTagName("MasterRecipe")[0].Attributes["Name"].Value;
                i = 0;
                // Only the first Inputs element in the document is read; any later Inputs elements
                // are ignored.
                parentNode = doc.GetElementsByTagName("Inputs");
                MFR.MasterRecipe[0].Inputs = new MasterFormulationRecordMasterRecipeInput[parentNode[0].ChildNodes.Count];
                StrLog.AppendLine("MasterRecipe Name:" + MFR.MasterRecipe[0].Name);
            
                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~INPUT LIST---------------~~~~");
                // Each input child needs all ten attributes read below, copied unchanged. The
                // child's own children then supply the quantities.
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    MFR.MasterRecipe[0].Inputs[i] = new MasterFormulationRecordMasterRecipeInput();
                    MFR.MasterRecipe[0].Inputs[i].AlternateGroup = node.Attributes["AlternateGroup"].Value;
                    MFR.MasterRecipe[0].Inputs[i].ANumber = node.Attributes["ANumber"].Value;
                    MFR.MasterRecipe[0].Inputs[i].Description = node.Attributes["Description"].Value;
                    MFR.MasterRecipe[0].Inputs[i].FuncCategory = node.Attributes["FuncCategory"].Value;
                    MFR.MasterRecipe[0].Inputs[i].Id = node.Attributes["Id"].Value;
                    MFR.MasterRecipe[0].Inputs[i].IIGListed = node.Attributes["IIGListed"].Value;
                    MFR.MasterRecipe[0].Inputs[i].Name = node.Attributes["Name"].Value;
                    MFR.MasterRecipe[0].Inputs[i].Priority = node.Attributes["Priority"].Value;
                    MFR.MasterRecipe[0].Inputs[i].PriorityText = node.Attributes["PriorityText"].Value;
                    MFR.MasterRecipe[0].Inputs[i].Type = node.Attributes["Type"].Value;
                    StrLog.AppendLine("INPUT ITEM:" + i + "-----AlternateGroup:" + MFR.MasterRecipe[0].Inputs[i].AlternateGroup + "-----ANumber:" + MFR.MasterRecipe[0].Inputs[i].ANumber + "-----Description:" + MFR.MasterRecipe[0].Inputs[i].Description + "-----FuncCategory:" + MFR.MasterRecipe[0].Inputs[i].FuncCategory + "-----Id:" + MFR.MasterRecipe[0].Inputs[i].Id + "-----IIGListed:" + MFR.MasterRecipe[0].Inputs[i].IIGListed + "-----Name:" + MFR.MasterRecipe[0].Inputs[i].Name + "-----Priority:" + MFR.MasterRecipe[0].Inputs[i].Priority + "-----PriorityText:" + MFR.MasterRecipe[0].Inputs[i].PriorityText + "-----Type:" + MFR.MasterRecipe[0].Inputs[i].Type);
                    // Enumerating an XmlNode walks its child nodes. A child named QtyBatch fills
                    // QtyBatch, and a child with any other name is treated as QtyUnit. A repeat of
                    // either kind replaces the earlier one-element array, so the last one wins.
                    foreach (XmlNode nodeIn in node)
                    {
                        if (nodeIn.Name == "QtyBatch")
                        {
                            MFR.MasterRecipe[0].Inputs[i].QtyBatch = new MasterFormulationRecordMasterRecipeInputQtyBatch[1];
                            MFR.MasterRecipe[0].Inputs[i].QtyBatch[0] = new MasterFormulationRecordMasterRecipeInputQtyBatch();
                            // Both quantity kinds need UOM and Value. UOM goes through htmlDecode,
                            // so an encoded unit is stored in decoded form, while Value is kept as
                            // the raw string.
                            MFR.MasterRecipe[0].Inputs[i].QtyBatch[0].UOM = Sellerex.DataLayer.Data.htmlDecode(nodeIn.Attributes["UOM"].Value);
                            MFR.MasterRecipe[0].Inputs[i].QtyBatch[0].Value = nodeIn.Attributes["Value"].Value;
                            StrLog.AppendLine("QtyBatch:" + i + "-----UOM:" + MFR.MasterRecipe[0].Inputs[i].QtyBatch[0].UOM + "-----Value:" + MFR.MasterRecipe[0].Inputs[i].QtyBatch[0].Value);
                        }
                        else
                        {
                            // This branch catches every non-QtyBatch child, so an unexpected
                            // element under an input overwrites QtyUnit with its own UOM and
                            // Value, or throws if it lacks them.
                            MFR.MasterRecipe[0].Inputs[i].QtyUnit = new MasterFormulationRecordMasterRecipeInputQtyUnit[1];
                            MFR.MasterRecipe[0].Inputs[i].QtyUnit[0] = new MasterFormulationRecordMasterRecipeInputQtyUnit();
                            MFR.MasterRecipe[0].Inputs[i].QtyUnit[0].UOM = Sellerex.DataLayer.Data.htmlDecode(nodeIn.Attributes["UOM"].Value);
                            MFR.MasterRecipe[0].Inputs[i].QtyUnit[0].Value = nodeIn.Attributes["Value"].Value;
                            StrLog.AppendLine("QtyUnit:" + i + "-----UOM:" + MFR.MasterRecipe[0].Inputs[i].QtyUnit[0].UOM + "-----Value:" + MFR.MasterRecipe[0].Inputs[i].QtyUnit[0].Value);
                        }
                    }
                    i++;
                }

                i = 0;
                // Outputs mirror inputs, but with seven required attributes and no QtyUnit.
                parentNode = doc.GetElementsByTagName("Outputs");
                MFR.MasterRecipe[0].Outputs = new MasterFormulationRecordMasterRecipeOutput[parentNode[0].ChildNodes.Count];
                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~OUTPUT LIST---------------~~~~");
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    MFR.MasterRecipe[0].Outputs[i] = new MasterFormulationRecordMasterRecipeOutput();
                    MFR.MasterRecipe[0].Outputs[i].Description = node.Attributes["Description"].Value;
                    MFR.MasterRecipe[0].Outputs[i].ANumber = node.Attributes["ANumber"].Value;
                    MFR.MasterRecipe[0].Outputs[i].STAGE_ID = node.Attributes["STAGE_ID"].Value;
                    MFR.MasterRecipe[0].Outputs[i].FuncCategory = node.Attributes["FuncCategory"].Value;
                    MFR.MasterRecipe[0].Outputs[i].Id = node.Attributes["Id"].Value;
                    MFR.MasterRecipe[0].Outputs[i].Name = node.Attributes["Name"].Value;
                    MFR.MasterRecipe[0].Outputs[i].Type = node.Attributes["Type"].Value;
                    StrLog.AppendLine("OUTPUT ITEM:" + i + "-----Description:" + MFR.MasterRecipe[0].Outputs[i].Description + "-----ANumber:" + MFR.MasterRecipe[0].Outputs[i].ANumber + "-----STAGE_ID:" + MFR.MasterRecipe[0].Outputs[i].STAGE_ID + "-----FuncCategory:" + MFR.MasterRecipe[0].Outputs[i].FuncCategory + "-----Id:" + MFR.MasterRecipe[0].Outputs[i].Id + "-----Name:" + MFR.MasterRecipe[0].Outputs[i].Name + "-----Type:" + MFR.MasterRecipe[0].Outputs[i].Type);
                    // Every child of an output is stored as its QtyBatch whatever its name, and
                    // the last one wins. Unlike inputs, UOM is copied without htmlDecode here.
                    foreach (XmlNode nodeIn in node)
                    {
                        MFR.MasterRecipe[0].Outputs[i].QtyBatch = new MasterFormulationRecordMasterRecipeOutputQtyBatch[1];
                        MFR.MasterRecipe[0].Outputs[i].QtyBatch[0] = new MasterFormulationRecordMasterRecipeOutputQtyBatch();
                        MFR.MasterRecipe[0].Outputs[i].QtyBatch[0].UOM = nodeIn.Attributes["UOM"].Value;
                        MFR.MasterRecipe[0].Outputs[i].QtyBatch[0].Value = nodeIn.Attributes["Value"].Value;
                        StrLog.AppendLine("QtyBatch:" + i + "-----UOM:" + MFR.MasterRecipe[0].Outputs[i].QtyBatch[0].UOM + "-----Value:" + MFR.MasterRecipe[0].Outputs[i].QtyBatch[0].Value);
                    }
                    i++;
                }

                StrLog.AppendLine(""); StrLog.AppendLine(""); StrLog.AppendLine("");
                StrLog.AppendLine("---------------~~~~~~MASTER RECIPE---------------~~~~");
                // The recipe holds one process segment with an empty name. Its operations come
                // from the children of the first ProcessSegment element in the document.
                MFR.MasterRecipe[0].ProcessSegment = new MasterFormulationRecordMasterRecipeProcessSegment[1];
                MFR.MasterRecipe[0].ProcessSegment[0] = new MasterFormulationRecordMasterRecipeProcessSegment();
                MFR.MasterRecipe[0].ProcessSegment[0].Name = "";

                parentNode = doc.GetElementsByTagName("ProcessSegment");
                MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperation[parentNode[0].ChildNodes.Count];
                // x, y and z index the three nested levels (operation, procedure, process). Each
                // is declared inside the enclosing loop, so it restarts at 0 for every parent.
                int x = 0;
                foreach (XmlNode node in parentNode[0].ChildNodes)
                {
                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperation();
                    // Operations need Name and PLM_STAGE_ID. Each operation's child elements
                    // become its procedures, in an array sized to the child count.
                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].Name = node.Attributes["Name"].Value;
                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].PLM_STAGE_ID = node.Attributes["PLM_STAGE_ID"].Value;
                    int y = 0;
                    StrLog.AppendLine("Operation Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].Name + "-----PLM_STAGE_ID:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].PLM_STAGE_ID);
                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedure[node.ChildNodes.Count];

                    foreach (XmlNode subChildNode in node.ChildNodes)
                    {
                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedure();
                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].Name = subChildNode.Attributes["Name"].Value;
                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].PLM_STAGE_ID = subChildNode.Attributes["PLM_STAGE_ID"].Value;
                        // A missing or empty Flag_For_SAP attribute becomes the string "False".
                        // Any other value is copied unparsed, so "True", "yes" and "1" are all
                        // passed on as written.
                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].Flag_For_SAP = (subChildNode.Attributes["Flag_For_SAP"] != null && subChildNode.Attributes["Flag_For_SAP"].Value != string.Empty && subChildNode.Attributes["Flag_For_SAP"].Value != "") ? subChildNode.Attributes["Flag_For_SAP"].Value : "False";
                        StrLog.AppendLine("Procedure Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].Name + "-----PLM_STAGE_ID:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].PLM_STAGE_ID + "-----Flag_For_SAP:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].Flag_For_SAP);
                        int z = 0;
                        // Each procedure's children become processes, and each process child must
                        // carry Name, PLM_STAGE_ID and STAGE_ID.
                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcess[subChildNode.ChildNodes.Count];

                        foreach (XmlNode childNodeProcess in subChildNode.ChildNodes)
                        {
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcess();
                            // Adds "OP_" in front of the process name unless the name already
                            // contains "OP_" anywhere, so "Blend" becomes "OP_Blend" while
                            // "X_OP_1" stays as it is. The check is Contains, not StartsWith.
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Name = childNodeProcess.Attributes["Name"].Value.Contains("OP_") ? childNodeProcess.Attributes["Name"].Value : "OP_" + childNodeProcess.Attributes["Name"].Value;
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].PLM_STAGE_ID = childNodeProcess.Attributes["PLM_STAGE_ID"].Value;
                            // STAGE_ID must parse as a byte, so values outside 0–255 or
                            // non-numeric text throw and abort the whole request.
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].STAGE_ID = Convert.ToByte(childNodeProcess.Attributes["STAGE_ID"].Value);
                            int parameterCount = 0; int equipmentsCount = 0;
                            StrLog.AppendLine("Process Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Name + "-----PLM_STAGE_ID:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].PLM_STAGE_ID + "-----STAGE_ID:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].STAGE_ID);

                            // A first pass over the process's children sizes the two arrays
                            // exactly before the second pass fills them. For example, three
                            // Parameter children plus one Equipments element holding two items
                            // give Parameter[3] and Equipments[2].
                            foreach (XmlNode chNodeProOprInfo in childNodeProcess.ChildNodes)
                            {
                                if (chNodeProOprInfo.Name == "Parameter")
                                {
                                    parameterCount = parameterCount + 1;
                                }
                                else if (chNodeProOprInfo.Name == "Equipments")
                                {
                                    // Items are counted across every Equipments element, so two
                                    // Equipments blocks holding two and three items give one array
                                    // of five.
                                    foreach (XmlNode equipCheck in chNodeProOprInfo.ChildNodes)
                                    {
                                        equipmentsCount = equipmentsCount + 1;
                                    }
                                }
                            }
                            // The fill indexes mirror the first pass. Every Parameter child lands
                            // in exactly one of the three Parameter branches below, and every
                            // Equipments item takes one slot, so both arrays end up full and never
                            // overrun.
                            int propCount = 0; int equipCount = 0;
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessEquipment[equipmentsCount];
                            MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter[parameterCount];
                            foreach (XmlNode childNodeProcessOperInfo in childNodeProcess.ChildNodes)
                            {
                                // Each equipment item needs Id, Name and EQNumber. Name goes
                                // through htmlDecode, while Id and EQNumber are copied raw.
                                if (childNodeProcessOperInfo.Name == "Equipments")
                                {
                                    StrLog.AppendLine("Equipments");
                                    foreach (XmlNode childNodeProcessOperInfoDetails in childNodeProcessOperInfo.ChildNodes)
                                    {
                                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessEquipment();
                                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].Id = childNodeProcessOperInfoDetails.Attributes["Id"].Value;
                                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].Name = Sellerex.DataLayer.Data.htmlDecode(childNodeProcessOperInfoDetails.Attributes["Name"].Value);
                                        MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].EQNumber = childNodeProcessOperInfoDetails.Attributes["EQNumber"].Value;
                                        StrLog.AppendLine("Equipment Count:" + equipCount + "-----Id:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].Id + "-----Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].Name + "-----EQNumber:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Equipments[equipCount].EQNumber);
                                        equipCount++;
                                    }
                                }
                                else if (childNodeProcessOperInfo.Name == "Parameter" && childNodeProcessOperInfo.Attributes["Name"] != null && childNodeProcessOperInfo.Attributes["Name"].Value.Contains("INPUT_MATERIALS_STAGE_ID"))
                                {
                                    // Parameters whose Name contains INPUT_MATERIALS_STAGE_ID keep
                                    // only Name and Value, and here Value is required. The
                                    // branches are tested in order, so a name containing both
                                    // marker strings is handled by this branch, not the
                                    // MFR_MATERIAL_LIST one.
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter();
                                    // Adds "OP_I_MFR_" in front unless the name already contains
                                    // it, so "INPUT_MATERIALS_STAGE_ID" becomes
                                    // "OP_I_MFR_INPUT_MATERIALS_STAGE_ID" and an already-prefixed
                                    // name is left unchanged.
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name = childNodeProcessOperInfo.Attributes["Name"].Value.Contains("OP_I_MFR_") ? childNodeProcessOperInfo.Attributes["Name"].Value : "OP_I_MFR_" + childNodeProcessOperInfo.Attributes["Name"].Value;
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value = childNodeProcessOperInfo.Attributes["Value"].Value;
                                    StrLog.AppendLine("Parameter Count:" + propCount + "-----Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name + "-----Value:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value);
                                    propCount++;
                                }
                                else if (childNodeProcessOperInfo.Name == "Parameter" && childNodeProcessOperInfo.Attributes["Name"] != null && childNodeProcessOperInfo.Attributes["Name"].Value.Contains("MFR_MATERIAL_LIST"))
                                {
                                    // MFR_MATERIAL_LIST parameters also need OutputRefs and
                                    // InputRefs attributes. A missing one throws and sends the
                                    // request to the outer catch.
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter();
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name = childNodeProcessOperInfo.Attributes["Name"].Value.Contains("OP_I_MFR_") ? childNodeProcessOperInfo.Attributes["Name"].Value : "OP_I_MFR_" + childNodeProcessOperInfo.Attributes["Name"].Value;
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value = childNodeProcessOperInfo.Attributes["Value"].Value;
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].OutputRefs = childNodeProcessOperInfo.Attributes["OutputRefs"].Value;
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].InputRefs = childNodeProcessOperInfo.Attributes["InputRefs"].Value;
                                    StrLog.AppendLine("Parameter Count:" + propCount + "-----Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name + "-----Value:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value+ "-----OutputRefs:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].OutputRefs + "-----InputRefs:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].InputRefs);
                                    propCount++;
                                }
                                else if (childNodeProcessOperInfo.Name == "Parameter")
                                {
                                    // Any other Parameter lands here, including one with no Name
                                    // attribute, because the earlier conditions test for a null
                                    // Name. Reading Name then throws, so every Parameter
                                    // effectively needs a Name. The remaining attributes are
                                    // optional and default to "".
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount] = new MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter();
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name = childNodeProcessOperInfo.Attributes["Name"].Value.Contains("OP_I_MFR_") ? childNodeProcessOperInfo.Attributes["Name"].Value : "OP_I_MFR_" + childNodeProcessOperInfo.Attributes["Name"].Value;
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value = (childNodeProcessOperInfo.Attributes["Value"] != null && childNodeProcessOperInfo.Attributes["Value"].Value != null && childNodeProcessOperInfo.Attributes["Value"].Value != string.Empty && childNodeProcessOperInfo.Attributes["Value"].Value != "") ? childNodeProcessOperInfo.Attributes["Value"].Value : "";
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Description = (childNodeProcessOperInfo.Attributes["Description"] != null && childNodeProcessOperInfo.Attributes["Description"].Value != null && childNodeProcessOperInfo.Attributes["Description"].Value != string.Empty && childNodeProcessOperInfo.Attributes["Description"].Value != "") ? childNodeProcessOperInfo.Attributes["Description"].Value : "";
                                    // UOM and Target go through htmlDecode, so an encoded unit or
                                    // a target such as "&lt; 5" is stored decoded. Value,
                                    // Description, ValueType, Max and Min are stored as written.
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].UOM = (childNodeProcessOperInfo.Attributes["UOM"] != null && childNodeProcessOperInfo.Attributes["UOM"].Value != null && childNodeProcessOperInfo.Attributes["UOM"].Value != string.Empty && childNodeProcessOperInfo.Attributes["UOM"].Value != "") ? Sellerex.DataLayer.Data.htmlDecode(childNodeProcessOperInfo.Attributes["UOM"].Value) : "";
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].ValueType = (childNodeProcessOperInfo.Attributes["ValueType"] != null && childNodeProcessOperInfo.Attributes["ValueType"].Value != null && childNodeProcessOperInfo.Attributes["ValueType"].Value != string.Empty && childNodeProcessOperInfo.Attributes["ValueType"].Value != "") ? childNodeProcessOperInfo.Attributes["ValueType"].Value : "";
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Max = (childNodeProcessOperInfo.Attributes["Max"] != null && childNodeProcessOperInfo.Attributes["Max"].Value != null && childNodeProcessOperInfo.Attributes["Max"].Value != string.Empty && childNodeProcessOperInfo.Attributes["Max"].Value != "") ? childNodeProcessOperInfo.Attributes["Max"].Value : "";
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Min = (childNodeProcessOperInfo.Attributes["Min"] != null && childNodeProcessOperInfo.Attributes["Min"].Value != null && childNodeProcessOperInfo.Attributes["Min"].Value != string.Empty && childNodeProcessOperInfo.Attributes["Min"].Value != "") ? childNodeProcessOperInfo.Attributes["Min"].Value : "";
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Target = (childNodeProcessOperInfo.Attributes["Target"] != null && childNodeProcessOperInfo.Attributes["Target"].Value != null && childNodeProcessOperInfo.Attributes["Target"].Value != string.Empty && childNodeProcessOperInfo.Attributes["Target"].Value != "") ? Sellerex.DataLayer.Data.htmlDecode(childNodeProcessOperInfo.Attributes["Target"].Value) : "";
                                    StrLog.AppendLine("Parameter Count:" + propCount + "-----Name:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Name + "-----Value:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Value + "-----Description:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Description + "-----UOM:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].UOM + "-----Max:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Max + "-----Min:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Min + "-----Target:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].Target + "-----ValueType:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].Parameter[propCount].ValueType);
                                    propCount++;
                                }
                                else
                                {
                                    // Any child that is neither Equipments nor Parameter supplies
                                    // ProcessDetails from its InnerText, which joins the text of
                                    // all its descendants. It is decoded first and then passed
                                    // through replaceBR. With several such children, the last one
                                    // wins.
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].ProcessDetails = Sellerex.DataLayer.Data.htmlDecode(childNodeProcessOperInfo.InnerText);
                                    MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].ProcessDetails = Sellerex.DataLayer.Data.replaceBR(MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].ProcessDetails);
                                    // Append rather than AppendLine, so the next log entry
                                    // continues on the same line as the process details.
                                    StrLog.Append("ProcessDetails:" + MFR.MasterRecipe[0].ProcessSegment[0].ManufacturingOperation[x].ManufacturingProcedure[y].ManufacturingProcess[z].ProcessDetails);
                                }
                            }
                            z++;
                        }
                        y++;
                    }
                    x++;
                }

                // The log file name is Path, an underscore, the date formatted as dd_MM_yyyy with
                // the invariant culture, and "_Log.txt", so Path "A12" yields
                // "A12_dd_MM_yyyy_Log.txt" with the day's digits filled in. All writes on the same
                // day for the same folder use the same name.
                Logger.writeLog(StrLog, Path + "_" + DateTime.Now.ToString("dd'_'MM'_'yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_Log.txt");
                // The request object wraps the record, but the call below passes MFR itself to
                // MFRMPRService.
                MFRMPRServiceRequest request = new MFRMPRServiceRequest();
                request.MasterFormulationRecord = MFR;
                // A new client is created for each request and ends in one of two ways: Close
                // after a successful call or Abort in the catch.
                PLMMFRMPRWCFServiceClient client = new PLMMFRMPRWCFServiceClient();
                MFRMPRServiceResponse response = new MFRMPRServiceResponse();
                Logger.writeLog(StrLog, Path + "_" + DateTime.Now.ToString("dd'_'MM'_'yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_Log.txt");
                // This inner try separates service-call failures from parsing failures. Its catch
                // reports "Failure 1", while errors before this point reach the outer catch and
                // report "Failure 2".
                try
                {
                    // On success the acknowledgement object returned by the service is serialized
                    // as the JSON response, so its shape, not bizMessage, is what callers receive
                    // on this path.
                    mfrack = client.MFRMPRService(MFR);
                    client.Close();
                    return Json(mfrack, JsonRequestBehavior.AllowGet);
                }
                catch (Exception ex)
                {
                    // After the call has thrown, the client is aborted rather than closed.
                    client.Abort();
                    StrLog.AppendLine("--------------------------Exception--------------------------");
                    StrLog.AppendLine("-----Failure:" + ex.Message);
                    StrLog.AppendLine("-----StackTrace:" + ex.StackTrace + "-----");
                    // The exception message, with "Failure 1" added on a new line, becomes the
                    // status message, and the stack trace is returned to the caller in
                    // DetailsError.
                    Status.Status = "Failure"; Status.Message = (ex.Message + "\n Failure 1"); Status.DetailsError = ex.StackTrace;
                    // Writes the builder again, now ending with the exception block, under the
                    // same dated file name as the earlier writes.
                    Logger.writeLog(StrLog, Path + "_" + DateTime.Now.ToString("dd'_'MM'_'yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_Log.txt");
                    return Json(Status, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Reached for any error before the service call, such as a missing file, invalid
                // XML, a missing element or attribute, a failed UInt32, Byte or Decimal
                // conversion, or an empty BatchSize. The log then holds every section parsed up to
                // the failure.
                StrLog.AppendLine("--------------------------Exception--------------------------");
                StrLog.AppendLine("-----Failure:" + ex.Message);
                StrLog.AppendLine("-----StackTrace:" + ex.StackTrace + "-----");
                // "Failure 2" marks errors raised while reading or mapping the file, as opposed to
                // "Failure 1" for the service call.
                Status.Status = "Failure"; Status.Message = (ex.Message + "\n Failure 2"); Status.DetailsError = ex.StackTrace;
                Logger.writeLog(StrLog,Path+"_"+ DateTime.Now.ToString("dd'_'MM'_'yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_Log.txt");
                return Json(Status, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns true for null or empty input, and otherwise only when the name has none of the
        /// platform's invalid file name characters and is not "." or "..". On Windows that set
        /// includes "\" and "/", so "A12" passes while "A\B", "../x" and "C:" fail, and Path cannot
        /// leave the configured folder.
        /// </summary>
        private static bool IsFolderName(string name)
        {
            return string.IsNullOrEmpty(name)
                || (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..");
        }
    }
}
