/*
 * Builds the HTML for a master formula record from the data object that PDFCreatorLayer.createPDF
 * returns for a path, and writes it to disk. The body, the header and the footer go into three
 * separate StringBuilders. These are written as three HTML files, plus a text copy of the body,
 * into a folder formed from the PDFServiceFolder app setting and the path. The path and file name
 * are then handed to callAgile with "PDFService", and its string result becomes the status.
 * PDFServiceIndex only wraps that string in a statusMessage. If the file writes or the call throw,
 * the error is logged and "Failure" is returned instead; exceptions raised while the markup is
 * being built are not caught here.
 */
using Sellerex.Models;
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using static Sellerex.DataLayer.Agile;

namespace Sellerex.DataLayer
{
    public class PDFServiceLayer
    {
        /// <summary>
        /// Carries one status string back to the caller: either the result string of the final
        /// callAgile call, or "Failure".
        /// </summary>
        public class statusMessage
        {
            public string Status { get; set; }
        }
        /// <summary>
        /// Runs the whole generate-write-call sequence synchronously through pdfStringCreator and
        /// puts whatever string it returns into Status.
        /// </summary>
        public static statusMessage PDFServiceIndex(string Path, string FileName)
        {
            statusMessage vr = new statusMessage();
            vr.Status = pdfStringCreator(Path, FileName);
            return vr;
        }

        /// <summary>
        /// Path is used twice: it is passed to createPDF and it is also concatenated between the
        /// configured folder and the file names. The folder setting therefore needs its own
        /// trailing separator. For example, a setting of "C:/pdf/" with Path "job1" gives
        /// "C:/pdf/job1/MFR.html". FileName is only forwarded in the query-style parameter at the
        /// end.
        /// </summary>
        public static string pdfStringCreator(string Path, string FileName)
        {
            // Every section below reads from this object. Its members prodInfo, bomList, ProcInfo,
            // Eqps and Schematics are dereferenced without null checks, so they must all be
            // populated; RevHistory, WorkFlowList and the special-instruction and control-point
            // lists are the only ones checked.
            PDFCreator PublishPDF = PDFCreatorLayer.createPDF(Path);

            // fl collects the body, fi the page header and fo the page footer; each is written to
            // its own file at the end.
            StringBuilder fl = new StringBuilder();
            StringBuilder fi = new StringBuilder();
            StringBuilder fo = new StringBuilder();
            // This value is only returned when the catch block runs; the success path returns the
            // callAgile result directly.
            String output = "Failure";

            // Read on every call with no fallback; the value is concatenated as-is in front of
            // Path when the output files are written.
            string serverMap = ConfigurationManager.AppSettings["PDFServiceFolder"];


            // These style rules go only into the body builder, so they do not appear in the
            // separate header and footer files; borderTable is the class that gives table cells
            // their 1px solid borders.
            fl.AppendLine("<style>");
            fl.AppendLine("table.borderTable td, table.borderTable th");
            fl.AppendLine("{");
            fl.AppendLine("border-style:solid;");
            fl.AppendLine("padding-left:5px;");
            fl.AppendLine("border-width:1px;");
            fl.AppendLine("}");
            fl.AppendLine("span");
            fl.Append("{");
            fl.AppendLine("font-weight:bold;");
            fl.AppendLine("}");
            fl.AppendLine(".outerBreak");
            fl.AppendLine("{");
            fl.AppendLine("word-wrap:break-word;");
            fl.AppendLine("word-break:break-all;");
            fl.AppendLine("overflow-wrap:break-word;");
            fl.AppendLine("white-space:pre-wrap;");
            fl.AppendLine("}");
            fl.AppendLine(".last");
            fl.AppendLine("{");
            fl.AppendLine("position:fixed;");
            fl.AppendLine("bottom:130px;");
            fl.AppendLine("left:0px;");
            fl.AppendLine("right:0px;");
            fl.AppendLine("}");
            fl.AppendLine("td{");
            fl.AppendLine("word-break:break-all;");
            fl.AppendLine("word-break:break-word;");
            fl.AppendLine("word-wrap:break-word;");
            fl.AppendLine("}");
            fl.AppendLine("</style>");

            // The header is a single bordered table: the logo cell on the left, and on the right a
            // CSS table of title, record name and key product fields.
            fi.AppendLine("<header>");
            fi.AppendLine("<table style = 'width:100%;font-size:11px;border-collapse:collapse;' class='borderTable pageBreakAuto'>");
            fi.AppendLine(" <tr>");
            fi.AppendLine("<td style = 'text-align: center;width: 65px;height:30px;border:1px solid black;'>");
            fi.AppendLine(" <img src='./logo_sm.png'/>");
            fi.AppendLine("</td>");
            fi.AppendLine("<td style = 'border:1px solid black;padding:0px'>");
            fi.AppendLine("<div style='width:100%;border-collapse:collapse;text-align:left;display:table' class=''>");
            fi.AppendLine("<div style = 'display:table-row'><div style='display:table-cell;padding-left:5px;border-bottom: 1px solid;border-right: 1px solid;font-size:14px;text-align:center;' colspan='3'>MASTER FORMULA RECORD</div></div>");
            // The record name and the fields below are concatenated straight into the markup, so
            // any HTML they contain is rendered as markup.
            fi.AppendLine("<div style = 'display:table-row'><div style='display:table-cell;padding-left:5px;border-bottom: 1px solid;border-right: 1px solid;font-size:12px;' colspan='3'>MFR Name : " + PublishPDF.prodInfo.MFRName + "</div></div>");

            fi.AppendLine("<div style = 'display:table-row'><div style='display:table-cell;padding-left:5px;border-bottom: 1px solid;border-right: 1px solid;width:10%'>MFR No. : " + PublishPDF.prodInfo.prodCode.value + "</div><div style = 'display:table-cell;padding-left:5px;border-bottom: 1px solid;border-right: 1px solid;width:10%'> Market / Customer : " + PublishPDF.prodInfo.Customer + "</div><div style = 'display:table-cell;padding-left:5px;border-bottom: 1px solid;border-top: 1px solid;'> Shelf life(In Months) : " + PublishPDF.prodInfo.shelfLife.value + "</div></div>");
            // A plant name of exactly "NA" is shown as an empty value instead of the literal text;
            // any other value, including an empty string, passes through unchanged.
            fi.AppendLine("<div style = 'display:table-row'><div style= 'display:table-cell;padding-left:5px;border-right: 1px solid;;width:80%' colspan= '2'> Manufacturing Plant : " + (PublishPDF.prodInfo.plantName.value == "NA" ? "" : PublishPDF.prodInfo.plantName.value) + "</div><div style = 'display:table-cell;padding-left:5px;'> Batch Size : " + PublishPDF.prodInfo.batchSize.value + "</div></div>");
            fi.AppendLine("</div>");
            fi.AppendLine("</td>");
            fi.AppendLine("</tr>");
            fi.AppendLine("</table>");
            fi.AppendLine("</header>");

            // Revision history table. Its rows come from RevHistory.CH first and then from
            // RevHistory.PC; a single NA placeholder row is used when neither supplies data.
            fl.AppendLine("<div style = 'font-size: 11px;'>");
            fl.AppendLine("<div style = 'width:100%;text-align:left;padding-top:1%;'>");
            fl.AppendLine("<span> REASON FOR REVISION:</span>");
            fl.AppendLine("<table style = 'width:100%;border-collapse:collapse;border:1px solid black;text-align:left' class='borderTable pageBreakAuto'>");
            fl.AppendLine("<tr>");
            fl.AppendLine("<th style='width: 20%;'>Revision No</th>");
            fl.AppendLine("<th style='width:60%;white-space:pre-line'>Changes Incorporated</th>");
            fl.AppendLine("<th style='width: 20%;'>Authorised*/Effective Date</th>");
            fl.AppendLine("</tr>");
            if (PublishPDF.RevHistory != null)
            {
                if (PublishPDF.RevHistory.CH != null && PublishPDF.RevHistory.CH.Count > 0)
                {
                    // Rows are emitted from the last CH item to the first. AsEnumerable makes
                    // Reverse bind to the LINQ extension, which yields a reversed sequence and
                    // leaves the stored order of CH untouched.
                    foreach (var x in PublishPDF.RevHistory.CH.AsEnumerable().Reverse())
                    {
                        fl.AppendLine(" <tr> ");
                        fl.AppendLine(" <td> " + x.Number + " </td> ");
                        // Line feeds in the description become <br> so that multi-line change
                        // notes keep their breaks in the rendered cell. A null Description would
                        // throw here.
                        fl.AppendLine("<td style='word-break:break-word;word-wrap:break-word;'> " + x.Description.Replace("\n", "<br>") + " </td> ");
                        fl.AppendLine(" <td> " + x.Eff_Date1 + " </td> ");
                        fl.AppendLine(" </tr> ");
                    }
                }
                if(PublishPDF.RevHistory.PC != null && PublishPDF.RevHistory.PC.Count>0)
                {
                    foreach(var x in PublishPDF.RevHistory.PC)
                    {
                        // A PC entry is skipped if any one of Number, Description or Revision is
                        // exactly "NA". If every PC entry is skipped, no row is produced, and no
                        // placeholder either, because the check further down looks only at the
                        // counts.
                        if(x.Number != "NA" && x.Description != "NA" && x.Revision != "NA")
                        {
                            fl.AppendLine(" <tr> ");
                            fl.AppendLine(" <td> " + x.Number + " </td> ");
                            fl.AppendLine("<td style='word-break:break-word;word-wrap:break-word;'> " + x.Description.Replace("\n", "<br>") + " </td> ");
                            // The date column for PC rows prefers the Time1 of the first workflow
                            // entry whose Status is "Authorised By". That same time is used for
                            // every PC row; Eff_Date1 is used only when no such entry exists or
                            // WorkFlowList is null.
                            if (PublishPDF.WorkFlowList != null && PublishPDF.WorkFlowList.Any(z => z.Status == "Authorised By"))
                            {
                                foreach(var z in PublishPDF.WorkFlowList)
                                {
                                    if(z.Status == "Authorised By")
                                    {
                                        fl.AppendLine(" <td> " + z.Time1 + " </td> ");
                                        break;
                                    }
                                }
            
                            }
                            else
                            {
                                fl.AppendLine(" <td> " + x.Eff_Date1 + " </td> ");                                
                            }
                        
                            fl.AppendLine(" </tr> ");
                        }
                        
                    }
                }


                // The NA placeholder row appears only when both CH and PC are null or empty. For
                // example, with CH empty and PC holding one entry whose Number is "NA", the table
                // ends up with headers only.
                if ((PublishPDF.RevHistory.CH == null || PublishPDF.RevHistory.CH.Count == 0) && (PublishPDF.RevHistory.PC == null || PublishPDF.RevHistory.PC.Count == 0))
                {
                    fl.AppendLine("<tr> ");
                    fl.AppendLine("<td> NA </td> ");
                    fl.AppendLine("<td> NA </td> ");
                    fl.AppendLine("<td> NA </td> ");
                    fl.AppendLine("</tr> ");
                }
            }
            else
            {
                fl.AppendLine("<tr> ");
                fl.AppendLine("<td> NA </td> ");
                fl.AppendLine("<td> NA </td> ");
                fl.AppendLine("<td> NA </td> ");
                fl.AppendLine("</tr> ");
            }

            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");
            fl.AppendLine("* Wherever MES is implemented consider authorised date.");

            // Product information section; page-break-after forces the raw material section onto a
            // new page.
            fl.AppendLine("<div style = 'font-size: 11px;page-break-after:always;padding-top:1%' class='pageBreakAuto'> ");

            fl.AppendLine("<span>PRODUCT INFORMATION:</span> ");
            fl.AppendLine("<table style = 'width :100%;border-collapse:collapse;border:1px solid black;text-align:left;' class='pageBreakAuto'> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;'> Product Description</td> ");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;word-break:break-all;word-wrap:break-word;'> ");
            // Each prodInfo field is written verbatim between the cell tags, so values that
            // already contain HTML render as markup. A null field object such as prodDesc would
            // throw when .value is read.
            fl.AppendLine(PublishPDF.prodInfo.prodDesc.value);
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");


            fl.AppendLine("<tr>");
            fl.AppendLine("<td style='padding-left:5px;border:1px solid black;'> Pharmacopoeial Reference</td>");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;word-break:break-all;word-wrap:break-word'> ");
            fl.AppendLine(PublishPDF.prodInfo.phramaCo.value);
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");

            fl.AppendLine("<tr> ");
            fl.AppendLine("<td style= 'padding-left:5px;border:1px solid black;'> ");
            fl.AppendLine("Label Claim/Composition ");
            fl.AppendLine("& Strength ");
            fl.AppendLine("</td> ");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;word-break:break-all;word-wrap:break-word'> ");
            fl.AppendLine(PublishPDF.prodInfo.labelClaim.value);
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<td style= 'padding-left:5px;border:1px solid black;'> Storage Condition</td> ");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;word-break:break-all;word-wrap:break-word'> ");
            fl.AppendLine(PublishPDF.prodInfo.stageCond.value);
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<td style= 'padding-left:5px;border:1px solid black;'> Primary Packaging</td> ");
            fl.AppendLine("<td style = 'padding-left:5px;border:1px solid black;word-break:break-all;word-wrap:break-word'> ");
            fl.AppendLine(PublishPDF.prodInfo.priPackage.value);
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");

            // Raw material section: one row per distinct material description, unlike the bill of
            // material below, which lists every item.
            fl.AppendLine("<div style = 'padding-top:1%;page-break-after:always' class='pageBreakAuto'> ");
            fl.AppendLine("<span>RAW MATERIAL INFORMATION:</span> ");
            fl.AppendLine("<table style = 'width:100%;border-collapse:collapse;border:1px solid black;text-align:left' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<th>S.No</th> ");
            fl.AppendLine("<th>Ingredients</th> ");
            fl.AppendLine("<th>Source</th> ");
            fl.AppendLine("<th>Functional Category</th> ");
            fl.AppendLine("<th>IID Listed</th> ");
            fl.AppendLine("</tr> ");

            int j = 1;
            // Groups BOM items by MaterialDescription and keeps the first item of each group;
            // GroupBy keeps groups in order of first appearance. For example, items A(code 1), B,
            // A(code 2) produce rows A(code 1) and B, numbered 1 and 2.
            var grpC = PublishPDF.bomList.Bitem.GroupBy(x => x.MaterialDescription).Select(s => s.FirstOrDefault()).ToList();
            foreach (var item in grpC)
            {
                fl.AppendLine("<tr>");
                fl.AppendLine("<td>" + j + "</td> ");
                fl.AppendLine("<td>" + item.MaterialDescription + "</td> ");
                // Source is treated as missing when it is null, empty or "NA", and then shows as
                // "--". Otherwise "||" separators become line breaks, so "S1||S2" is shown on two
                // lines.
                string source = (item.Source != null && item.Source != "" && item.Source != string.Empty && item.Source != "NA") ? item.Source.Replace("||", "<br>") : "--";
                
                // Any description containing "purified water", in any letter case, overrides the
                // source with "In-house" regardless of the stored Source value.
                if (item.MaterialDescription != null &&
                    item.MaterialDescription != string.Empty &&
                    item.MaterialDescription.ToLower().Contains("purified water"))
                {
                    source = "In-house";
                }
                fl.AppendLine("<td>" + source + " </td> ");
                // A null or empty FunctionalCategory shows as "NA", in contrast to the "--" used
                // for a missing source.
                fl.AppendLine("<td>" + ((item.FunctionalCategory != null && item.FunctionalCategory != "" && item.FunctionalCategory != string.Empty) ? item.FunctionalCategory : "NA") + "</td> ");
                // IIGListed is concatenated directly; a null value yields an empty cell because
                // string concatenation treats null as empty.
                fl.AppendLine("<td>" + item.IIGListed + " </td> ");
                fl.AppendLine("</tr>");
                j = j + 1;
            }
            fl.AppendLine(" </table> ");
            fl.AppendLine("</div> ");
            // Bill of material: every item in bomList.Bitem in stored order, duplicates included.
            fl.AppendLine("<div style = 'padding-top:1%;' class='outerTable pageBreakAuto'> ");
            fl.AppendLine("<span>BILL OF MATERIAL:</span> ");
            fl.AppendLine("<table style = 'width:100%;border-collapse:collapse;border:1px solid black;text-align:left' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<th style='width:3%'>S.No</th> ");
            fl.AppendLine("<th style='width:9%'>Material Code</th> ");
            fl.AppendLine("<th>Material Description</th> ");
            fl.AppendLine("<th style='width:10%'>Qty(Unit)/% Composition</th> ");
            fl.AppendLine("<th style='width:10%'>Qty/Batch</th> ");
            fl.AppendLine("<!--<th>UOM</th>--> ");
            fl.AppendLine("<th style='width:5%'>Alternate Group</th> ");
            fl.AppendLine("<th style='width:5%'>Priority</th> ");
            fl.AppendLine("<th style='width:5%'>Priority Text</th> ");
            fl.AppendLine("</tr> ");
            // The serial counter is reset, so BOM numbering restarts at 1 regardless of how many
            // raw material rows were written.
            j = 1;
            foreach (var item in PublishPDF.bomList.Bitem)
            {
                fl.AppendLine("                  <tr> ");
                fl.AppendLine("        <td> " + j + " </td> ");
                fl.AppendLine("<td> " + item.MaterialCode + " </td> ");
                fl.AppendLine("<td> " + item.MaterialDescription + " </td> ");
                // Only the value is replaced by "--"; the unit is still appended with no space.
                // For example, value "" and unit "kg" gives "--kg", and value "5" with unit "kg"
                // gives "5kg".
                fl.AppendLine("<td>" + ((item.QTY_UNIT_VALUE == null || item.QTY_UNIT_VALUE == "") ? "--" : item.QTY_UNIT_VALUE) + item.QTY_UNIT_UOM + "</td> ");
                fl.AppendLine("<td>" + ((item.QTY_BATCH_VALUE == null || item.QTY_BATCH_VALUE == "") ? "--" : item.QTY_BATCH_VALUE) + item.QTY_BATCH_UOM + "</td> ");
                fl.AppendLine("<!--<td> @item.UOM </td> --> ");
                // Alternate group, priority and priority text each fall back to "--" when null or
                // empty.
                fl.AppendLine("<td>" + ((item.AlternateMaterialGroupID == null || item.AlternateMaterialGroupID == "") ? "--" : item.AlternateMaterialGroupID) + "</td> ");
                fl.AppendLine("<td>" + ((item.Priority == null || item.Priority == "") ? "--" : item.Priority) + "</td> ");
                fl.AppendLine("<td>" + ((item.PriorityText == null || item.PriorityText == "") ? "--" : item.PriorityText) + " </td> ");
                fl.AppendLine("</tr> ");
                j = j + 1;
            }

            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");
            // The calculation starts on a new page; the calc value is inserted as raw HTML inside
            // a bordered box.
            fl.AppendLine("<div style = 'padding-top:1%;page-break-before:always;page-break-inside:auto'> ");
            fl.AppendLine("<span>CALCULATION:</span><br/> ");
            fl.AppendLine("<div style = 'border:1px solid'> ");
            fl.AppendLine(PublishPDF.prodInfo.calc.value);
            fl.AppendLine("</div> ");
            fl.AppendLine("</div> ");
            fl.AppendLine("<div style='padding-top:1%;page-break-inside:auto'> ");
            fl.AppendLine("<span>REMARKS:</span><br/> ");
            fl.AppendLine("<div style='border:1px solid black;'> ");
            fl.AppendLine(PublishPDF.prodInfo.remarks.value);
            fl.AppendLine("</div> ");
            fl.AppendLine("</div> ");


            fl.AppendLine("<div style = 'padding-top:1%;page-break-inside:avoid'> ");
            fl.AppendLine("<span> ");
            fl.AppendLine("SPECIAL INSTRUCTIONS:<br /> ");
            fl.AppendLine("Before starting and during manufacturing operation, both production and IPQA personnel should ensure the following. ");
            fl.AppendLine("</span> ");

            // A null instruction list produces a hidden empty div. A non-null but empty list still
            // produces the table with only its header row.
            if (PublishPDF.prodInfo.splIinst.SIlist == null)
            {
                fl.AppendLine("<div style = 'display:none;'></div> ");
            }
            else
            {
                fl.AppendLine("<table style = 'width:100%;border-collapse:collapse;' class='borderTable pageBreakAuto'> ");
                fl.AppendLine("<tr><td style = 'width:5%;'> Sl.No </td><td style='width:95%;word-break:break-all;word-wrap:break-word;'> Instruction </td></tr> ");
                // Id and Text are written as given, so numbering comes from the data and not from
                // a counter.
                foreach (var x in PublishPDF.prodInfo.splIinst.SIlist)
                {
                    fl.AppendLine("<tr> ");
                    fl.AppendLine("<td>" + x.Id + "</td> ");
                    fl.AppendLine("<td style='word-break:break-all;word-wrap:break-word;'>" + x.Text + "</td> ");
                    fl.AppendLine("</tr> ");
                }
                fl.AppendLine("</table> ");
            }
            fl.AppendLine(" </div> ");


            // Precautions, product-specific instructions, proposed yield and hold time are each a
            // one-cell bordered table holding a single raw prodInfo value.
            fl.AppendLine("<div style = 'padding-top:1%;page-break-inside:avoid' class='pageBreakAuto'> ");
            fl.AppendLine("<span>PRECAUTIONS:</span> ");
            fl.AppendLine("<table style = 'width:100%' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr><td><div style = 'word-break:break-all;word-wrap:break-word'> " + PublishPDF.prodInfo.preCaution.value + "</div></td></tr> ");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");

            fl.AppendLine("<div style='padding-top:1%;page-break-inside:avoid' class='pageBreakAuto'> ");
            fl.AppendLine("<span>PRODUCT SPECIFIC INSTRUCTIONS:</span> ");
            fl.AppendLine("<table style = 'width:100%' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr><td><span style='word-wrap: break-word;overflow-wrap: break-word; font-weight:normal;font-size:11px;'>" + PublishPDF.prodInfo.prodSpecific.value + "</span></td></tr> ");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");

            fl.AppendLine("<div style='' class='pageBreakAuto'> ");
            fl.AppendLine("<span>EQUIPMENT INFORMATION:</span> ");
            fl.AppendLine("<table style = 'border:1px solid black;border-collapse:collapse;width:100%;text-align:left' class='borderTable'> ");
            // One row per equipment name, followed by fixed Accessories and Utilities rows; these
            // two rows appear even when Eqps is empty.
            foreach (var x in PublishPDF.Eqps)
            {
                fl.AppendLine("<tr><td>" + x.Name + "</td></tr> ");
            }
            fl.AppendLine("<tr><td><b>Accessories :</b>" + PublishPDF.prodInfo.accessories.value + "</td></tr> ");
            fl.AppendLine("<tr><td><b>Utilities :</b>" + PublishPDF.prodInfo.utility.value + "</td></tr> ");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");

            fl.AppendLine("<div style='padding-top:1%;page-break-after:always;page-break-inside:avoid' class=''> ");
            // A control point list that is null or empty collapses to the single line "CRITICAL
            // CONTROL POINTS: NA" instead of an empty table.
            if (PublishPDF.prodInfo.cCtrlPoints.cPlist != null && PublishPDF.prodInfo.cCtrlPoints.cPlist.Count > 0)
            {
                fl.AppendLine("<div style=''>");
                fl.AppendLine("<span> CRITICAL CONTROL POINTS:</span> ");
                fl.AppendLine("<table style='border:1px solid;width:100%;border-collapse:collapse;' class='borderTable pageBreakAuto'> ");
                fl.AppendLine("<tr><td>Sl.No</td><td>Critical Process Steps</td><td>Parameter To Be Studied</td><td>Justification</td><td>Risk Factor</td></tr> ");
                foreach (var x in PublishPDF.prodInfo.cCtrlPoints.cPlist)
                {
                    fl.AppendLine("<tr> ");
                    fl.AppendLine("<td> " + x.Id + " </td> ");
                    fl.AppendLine("<td style='word-break:break-all;word-wrap:break-word'> " + x.step + " </td> ");
                    fl.AppendLine("<td style='word-break:break-all;word-wrap:break-word'> " + x.parameter + " </td> ");
                    fl.AppendLine("<td style='word-break:break-all;word-wrap:break-word'> " + x.justification + " </td> ");
                    fl.AppendLine("<td style='word-break:break-all;word-wrap:break-word'> " + x.riskFactor + "</td> ");
                    fl.AppendLine("</tr> ");
                }
                fl.AppendLine("</table> ");
                fl.AppendLine("</div> ");
            }
            else
            {
                fl.AppendLine("<span> CRITICAL CONTROL POINTS: NA</span> ");
            }
            fl.AppendLine("</div> ");

            // The manufacturing procedure is a two-column fixed-layout table. The narrow first
            // column holds stage IDs, and operation titles span both columns.
            fl.AppendLine("<div style='padding-top:1%;'> ");
            fl.AppendLine("<div style=''> ");
            fl.AppendLine("<table style = 'table-layout: fixed;width:100%;border-collapse:collapse;border:none !important;text-align:left;page-break-before:avoid;'> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<td style='page-break-before:avoid;' colspan='2'> ");
            fl.AppendLine("<span>MANUFACTURING PROCEDURE:</span> ");
            fl.AppendLine("</td> ");
            fl.AppendLine("</tr> ");

            // The procedure has three nesting levels: each operation heading is followed by its
            // procedures, and each procedure by its process steps, all in stored order.
            foreach (var x in PublishPDF.ProcInfo.PDFOperation)
            {
                fl.AppendLine(" <tr> ");
                fl.AppendLine("<td style = 'text-align:left;font-weight:bold;padding-top:15px;border-bottom: 1px solid !important;border: none;page-break-before:avoid;page-break-inside:avoid' colspan='2'> ");
                fl.AppendLine(x.Operation);
                fl.AppendLine("</td> ");
                fl.AppendLine("</tr> ");
                foreach (var y in x.PDFProceure)
                {
                    fl.AppendLine("<tr> ");
                    // The empty 6.5% cell lines the procedure title up under the text column,
                    // leaving the stage ID column blank for that row.
                    fl.AppendLine("<td style = 'width:6.5%;padding:0px;border:none !important'></td> ");
                    fl.AppendLine("<td style='font-weight:bold;width:93.5%;border:none!important;padding-top:5px;padding-left:3px;'>" + y.Procedure + "</td> ");
                    fl.AppendLine("</tr> ");
                    foreach (var z in y.processInfo)
                    {
                        fl.AppendLine("<tr> ");
                        // Each process step row pairs PLM_STAGE_ID with the raw textBx1 content.
                        fl.AppendLine("<td style = 'width:6.5%;border:1px solid'>" + z.PLM_STAGE_ID + "</td> ");
                        fl.AppendLine("<td style='width:93.5%;border:1px solid;padding-left:3px;'> ");
                        fl.AppendLine("<span style = 'word-wrap: break-word;font-weight:normal;font-size:11px;'> " + z.textBx1 + " </span> ");
                        fl.AppendLine("</td> ");
                        fl.AppendLine("</tr> ");
                    }
                }
            }
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");
            fl.AppendLine("</div> ");

            // This wrapper holds both proposed yield and hold time; it closes after the hold time
            // block, and its page-break-after starts the schematic section on a new page.
            fl.AppendLine("<div style = 'padding-top:1%;page-break-after:always' class='pageBreakAuto'> ");
            fl.AppendLine("<div> ");
            fl.AppendLine("<span>PROPOSED YIELD:</span> ");
            fl.AppendLine("<table style = 'width:100%' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr><td><span style='word-wrap: break-word;  overflow-wrap: break-word; font-weight:normal; font-size:11px;'>" + PublishPDF.prodInfo.propYield.value + "</span></td></tr> ");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");

            fl.AppendLine("<div style = 'padding-top:1%;' class='pageBreakAuto'> ");
            fl.AppendLine("<span>HOLD TIME RECOMMENDATION:</span> ");
            fl.AppendLine("<table style = 'width:100%' class='borderTable pageBreakAuto'> ");
            fl.AppendLine("<tr><td><span style='word-wrap: break-word; overflow-wrap: break-word; font-weight:normal; font-size:11px;'>" + PublishPDF.prodInfo.hTRecomnd.value + "</span></td></tr>");
            fl.AppendLine("</table> ");
            fl.AppendLine("</div> ");
            fl.AppendLine("</div> ");

            fl.AppendLine("<div style = 'padding-top:1%;' class='pageBreakAuto'> ");
            fl.AppendLine("<span>MANUFACTURING SCHEMATIC REPRESENTATION:</span> ");
            // The border-spacing of 1em horizontal and 3em vertical separates the schematic cells
            // into spaced boxes rather than a collapsed grid.
            fl.AppendLine("<table style = 'border:none;width:100%;border-spacing: 1em 3em;table-layout:fixed;' class='pageBreakAuto'> ");
            fl.AppendLine("<tr> ");
            fl.AppendLine("<th style = 'border:1px solid;width:7%'> Step </th> ");
            fl.AppendLine("<th style='border:1px solid;width:28%'>Materials</th> ");
            fl.AppendLine("<th style = 'border:1px solid;width:17%'> Manufacturing Process</th> ");
            fl.AppendLine("<th style = 'border:1px solid;;width:22%'> In Process Controls</th> ");
            fl.AppendLine("<th style = 'border:1px solid;width:25%'> Equipment </th> ");
            fl.AppendLine("                        </tr> ");
            // Each schematic entry becomes one five-cell row. Cells with no content are emitted
            // without a border, so a missing part shows as a gap instead of an empty box.
            foreach (var y in PublishPDF.Schematics)
            {
                fl.AppendLine("<tr style = 'margin-top:2%'> ");
                // ProcessNo is trimmed and must not be null.
                fl.AppendLine("<td style = 'border:1px solid;width:7%;padding-left:3px;'> " + y.ProcessNo.Trim() + " </td> ");

                // Every input name is followed by ",<br>", the last one included, so inputs "A"
                // and "B" render as "A,<br>B,<br>".
                if (y.Inps.Any())
                {
                    String l = String.Empty;
                    foreach (var x in y.Inps)
                    {
                        l = l + x.Name.Trim() + ",<br>";
                    }

                    fl.AppendLine("<td style = 'border:1px solid;width:28%;padding-left:5px;word-break:break-all;word-wrap:break-word;'> ");
                    fl.AppendLine(l);
                    fl.AppendLine("</td> ");
                }
                else
                {
                    fl.AppendLine("<td style = 'width:28%;padding-left:5px;word-break:break-all;word-wrap:break-word;'></td> ");
                }
                if (y.ProcessName != null && y.ProcessName != String.Empty)
                {
                    fl.AppendLine("<td style = 'border:1px solid;width:17%;padding-left:5px;word-break:break-all;word-wrap:break-word;'> " + y.ProcessName.Trim() + " </td> ");
                }
                else
                {
                    fl.AppendLine("<td style = 'width:17%;word-break:break-all;word-wrap:break-word;'></td> ");
                }
                if (y.InprocessControls != null && y.InprocessControls != "" && y.InprocessControls != String.Empty)
                {
                    // Environment.NewLine is replaced first, so on Windows, where it is "\r\n",
                    // each CRLF becomes one <br>; remaining bare "\n" are then converted as well.
                    // For example, "a\r\nb\nc" becomes "a<br>b<br>c".
                    var val = y.InprocessControls.Replace(Environment.NewLine, "<br>").Replace("\n", "<br>");
                    fl.AppendLine("<td style = 'border:1px solid;word-break:break-all;word-wrap:break-word; padding-left:5px;;width:22%'>" + val + " </td> ");
                }
                else
                {
                    fl.AppendLine("<td style = 'padding-left:5px;width:22%;word-break:break-all;word-wrap:break-word;'></td> ");
                }
                // Equipment names are joined the same way as inputs, with a trailing ",<br>" after
                // each name.
                if (y.Eqps.Any())
                {
                    String l = string.Empty;
                    foreach (var x in y.Eqps)
                    {
                        l = l + x.Name.Trim() + ",<br>";
                    }

                    fl.AppendLine("<td style = 'border:1px solid;width:25%;padding-left:5px;word-break:break-all;word-wrap:break-word;'> ");
                    fl.AppendLine(l);
                    fl.AppendLine("</td> ");
                }
                else
                {
                    fl.AppendLine("<td style = 'width:25%;padding-left:5px;word-break:break-all;word-wrap:break-word;'></td> ");
                }
                fl.AppendLine("</tr> ");
            }
            fl.AppendLine("</table>");
            fl.AppendLine("</div>");
            fl.AppendLine("</div>");

            // The footer is one row of four bordered signature boxes: prepared, checked, approved
            // and authorised. Each is filled from WorkFlowList entries whose Status matches the
            // box label exactly.
            fo.AppendLine("<footer>");
            fo.AppendLine("<div style='font-size:11px;font-weight:bold;'>");
            fo.AppendLine("<table style = 'border:none;border-collapse:separate;width:100%;border-spacing:5px;'>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style='padding:5px;border:1px solid black;vertical-align:top'>");
            fo.AppendLine("<table style = 'width:100%;border-collapse:collapse;vertical-align:top'>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style='vertical-align:top;text-align:center;border-bottom:1px solid'>");
            fo.AppendLine("<span style = ''>");
            fo.AppendLine("PREPARED BY"); ;
            fo.AppendLine("</span>:");
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'padding-top:1%;text-align:center;'>");
            // This flag records whether any matching workflow entry was written. It is reset
            // before each of the four boxes, and when it stays true the box gets two blank lines
            // instead.
            bool isNoWorkFlowRecords = true;
            if (PublishPDF.WorkFlowList != null && PublishPDF.WorkFlowList.Count > 0)
            {
                foreach (var x in PublishPDF.WorkFlowList)
                {
                    // Every entry with Status "Prepared By" and a non-empty Reviewer is appended,
                    // not just the first, each as the reviewer name over its Time1.
                    if (x.Status == "Prepared By" && x.Reviewer != null && x.Reviewer != String.Empty && x.Reviewer != "")
                    {
                        isNoWorkFlowRecords = false;
                        fo.AppendLine((x.Status == "Prepared By" ? (x.Reviewer + "<br>" + x.Time1) : "<br><br>"));
                    }
                }
                if (isNoWorkFlowRecords)
                {
                    fo.AppendLine("<br><br>");
                }
            }
            else
            {
                fo.AppendLine("<br><br>");
            }
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");
            fo.AppendLine("</td>");
            fo.AppendLine("<td style = 'border:1px solid black;padding:5px;vertical-align:top;'>");
            fo.AppendLine("<table style='width:100%;border-collapse:collapse;vertical-align:top'>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'vertical-align:top;text-align:center;border-bottom:1px solid'>");
            fo.AppendLine("<span style=''>");
            fo.AppendLine("CHECKED BY");
            fo.AppendLine("</span>:");
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'padding-top:1%;text-align:center'>");
            // Reset so the checked box is judged only on "Checked By" entries.
            isNoWorkFlowRecords = true;
            if (PublishPDF.WorkFlowList != null && PublishPDF.WorkFlowList.Count > 0)
            {
                foreach (var x in PublishPDF.WorkFlowList)
                {
                    if (x.Status == "Checked By" && x.Reviewer != null && x.Reviewer != String.Empty && x.Reviewer != "")
                    {
                        isNoWorkFlowRecords = false;
                        fo.AppendLine((x.Status == "Checked By" ? (x.Reviewer + "<br>" + (x.Time1)) : "<br><br>"));
                    }
                }
                if (isNoWorkFlowRecords)
                {
                    fo.AppendLine("<br><br>");
                }
            }
            else
            {
                fo.AppendLine("<br><br>");
            }
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");
            fo.AppendLine("</td>");
            fo.AppendLine("<td style = 'border:1px solid black;padding:5px;vertical-align:top;'>");
            fo.AppendLine("<table style='width:100%;border-collapse:collapse;vertical-align:top'>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'vertical-align:top;text-align:center;border-bottom:1px solid'>");
            fo.AppendLine("<span style=''>");
            fo.AppendLine("APPROVED BY");
            fo.AppendLine("</span>:");
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'padding-top:1%;text-align:center'>");


            // Approvers go side by side in a nested one-row table, one cell each, instead of being
            // stacked like the other boxes.
            fo.AppendLine("<table style = 'display:table;width:100%;border-collapse;text-align:center'>");
            fo.AppendLine("<tr style = 'display:table-row'>");
            isNoWorkFlowRecords = true;
            if (PublishPDF.WorkFlowList != null && PublishPDF.WorkFlowList.Count > 0)
            {
                // counter only tells the first approver cell apart: it goes from 1 to 2 once and
                // stays there, so the second and every later cell gets a left border as a divider.
                var counter = 1;
                foreach (var x in PublishPDF.WorkFlowList)
                {
                    if (x.Status == "Approved By" && x.Reviewer != null && x.Reviewer != String.Empty && x.Reviewer != "")
                    {
                        isNoWorkFlowRecords = false;
                        if (counter == 1)
                        {
                            fo.AppendLine("<td style = 'display:table-cell;'>");
                            fo.AppendLine((x.Status == "Approved By" ? (x.Reviewer + "<br>" + x.Time1) : "<br><br>"));
                            fo.AppendLine("</td>");
                            counter = counter + 1;
                        }
                        else
                        {
                            fo.AppendLine("<td style = 'display:table-cell;border-left: 1px solid;'>");
                            fo.AppendLine((x.Status == "Approved By" ? (x.Reviewer + "<br>" + x.Time1) : "<br><br>"));
                            fo.AppendLine("</td>");
                        }
                    }
                }
                // With no qualifying approver, a single blank cell keeps the nested row from being
                // empty.
                if (isNoWorkFlowRecords)
                {
                    fo.AppendLine("<td style = 'display:table-cell;'>");
                    fo.AppendLine("<br><br>");
                    fo.AppendLine("</td>");
                }
            }
            else
            {
                fo.AppendLine("<td style = 'display:table-cell'>");
                fo.AppendLine("<br><br>");
                fo.AppendLine("</td>");
            }


            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");

            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");
            fo.AppendLine("</td>");
            fo.AppendLine("<td style = 'border:1px solid black;padding:5px;vertical-align:top;'>");
            fo.AppendLine("<table style='width:100%;border-collapse:collapse;vertical-align:top;'>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'vertical-align:top;text-align:center;;border-bottom:1px solid'>");
            fo.AppendLine("<span style=''>AUTHORISED BY</span>:");
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("<tr>");
            fo.AppendLine("<td style = 'padding-top:1%;text-align:center'>");
            // The authorised box uses the same "Authorised By" status that supplies the revision
            // table date, but here it lists every such entry that has a reviewer.
            isNoWorkFlowRecords = true;
            if (PublishPDF.WorkFlowList != null && PublishPDF.WorkFlowList.Count > 0)
            {
                foreach (var x in PublishPDF.WorkFlowList)
                {
                    if (x.Status == "Authorised By" && x.Reviewer != null && x.Reviewer != String.Empty && x.Reviewer != "")
                    {
                        isNoWorkFlowRecords = false;
                        fo.AppendLine((x.Status == "Authorised By" ? (x.Reviewer + "<br>" + x.Time1) : "<br><br>"));
                    }
                }
                if (isNoWorkFlowRecords)
                {
                    fo.AppendLine("<br><br>");
                }
            }
            else
            {
                fo.AppendLine("<br><br>");
            }
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");
            fo.AppendLine("</td>");
            fo.AppendLine("</tr>");
            fo.AppendLine("</table>");
            fo.AppendLine("</div>");
            fo.AppendLine("</footer>");

            // Final closing tag appended to the body just before it is written; the header and
            // footer builders are already complete at this point.
            fl.AppendLine("</div>");

            try
            {
                // WriteAllText creates or overwrites each file. It throws if the folder built from
                // serverMap and Path does not exist, which lands in the catch and yields
                // "Failure".
                System.IO.File.WriteAllText(serverMap + Path + "/MFR.html", fl.ToString());
                System.IO.File.WriteAllText(serverMap + Path + "/MFR-Header.html", fi.ToString());
                System.IO.File.WriteAllText(serverMap + Path + "/MFR-Footer.html", fo.ToString());

                // MFR.txt receives exactly the same content as MFR.html, just under a different
                // extension.
                System.IO.File.WriteAllText(serverMap + Path + "/MFR.txt", fl.ToString());

                // Both values are joined into a query-style string as given. For example, Path
                // "job1" and FileName "a.pdf" give "Path=job1&FileName=a.pdf".
                String Param = "Path=" + Path + "&FileName=" + FileName;
                // Task.Run and .Result block this thread until callAgile finishes, and its string
                // is returned unchanged as the status. A fault in the call surfaces here as an
                // AggregateException, which the catch below handles.
                var output1 = Task.Run(async () =>
                {
                    return await callAgile(Param, "PDFService");
                }).Result;

                return (output1);

            }
            catch (Exception ex)
            {
                // Only the exception message and stack trace are logged; the caller receives the
                // plain "Failure" string with no details.
                Logger.writeException(ex.Message, ex.StackTrace, "");
                output = "Failure";
            }

            return output;
        }
    }
}
