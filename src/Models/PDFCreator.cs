/*
 * Data classes that gather everything one PDF needs: product info, an instruction, control points,
 * BOM, equipment, process steps, schematics, revision history and workflow sign-offs. Process
 * steps nest three levels, from PDFProcessList to PDFOperation to PDFProcedure, which finally
 * holds xProcess nodes from the flow-chart models. Revision history keeps changed and pending
 * entries in separate lists of identically shaped rows.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Sellerex.Models
{
    /// <summary>
    /// 
    /// PDF Region
    /// </summary>
    ///
    public class PDFCreator
    {
        public ProductInfo prodInfo { get; set; }
        /// <summary>
        /// Holds a single SpecialInstruction, whereas ProductInfo carries a list of them through
        /// SpecialInstructions.
        /// </summary>
        public SpecialInstruction splInst { get; set; }
        public CriticalControlPoint cPoint { get; set; }
        public BOM bomList { get; set; }
        public List<Equipment> Eqps { get; set; }
        public PDFProcessList ProcInfo { get; set; }
        public List<PDFSchematics> Schematics { get; set; }
        public RevisonHistory RevHistory { get; set; }
        public List<Workflow> WorkFlowList { get; set; }
        
    }
    //PDF SCHEMATICS
    public class PDFSchematics
    {
        public string ProcessNo { get; set; }
        public string ProcessName { get; set; }
        public string InprocessControls { get; set; }

        public List<Equipment> Eqps { get; set; }
        public List<Input> Inps { get; set; }

    }
    public class PDFProcessList
    {
        public List<PDFOperation> PDFOperation { get; set; }
    }
    public class PDFOperation
    {
        public string Operation { get; set; }
        public List<PDFProcedure> PDFProceure { get; set; }

    }
    public class PDFProcedure
    {
        public string Procedure { get; set; }
        public List<xProcess> processInfo { get; set; }
    }
    public class PDFViewer
    {
        public string fileName { get; set; }
    }

    public class RevisonHistory
    {
        public List<ChangeHistory> CH { get; set; }
        public List<PendingChanges> PC{ get; set; }
    }
    public class ChangeHistory
    {
        public string Number { get; set; }
        public string Eff_Date { get; set; }
        /// <summary>
        /// Eff_Date and Eff_Date1 are both strings, so these classes do no date parsing or
        /// formatting.
        /// </summary>
        public string Eff_Date1 { get; set; }
        public string Description { get; set; }
        public string Revision { get; set; }
    }
    public class PendingChanges
    {
        public string Number { get; set; }
        public string Eff_Date { get; set; }
        public string Eff_Date1 { get; set; }
        public string Description { get; set; }
        public string Revision { get; set; }
    }
    public class Workflow
    {
        public string Status { get; set; }
        public string SignOff { get; set; }
        public string Time { get; set; }
        public string Time1 { get; set; }
        public string Reviewer { get; set; }
    }
    /// <summary>
    /// Same fields as Workflow except Time, which is a DateTime; being a value type it is never
    /// null and defaults to DateTime.MinValue when unset, so it can be compared and sorted as a
    /// date.
    /// </summary>
    public class WorkflowFilter
    {
        public string Status { get; set; }
        public string SignOff { get; set; }
        public DateTime Time { get; set; }
        public string Time1 { get; set; }
        public string Reviewer { get; set; }
    }

    public class deleteBOM
    {
        /// <summary>
        /// The three string keys match the BOMItem members of the same names.
        /// </summary>
        public string StageID { get; set; }
        public string INPUT_ID { get; set; }
        public string BOM_PLM_STAGE_ID { get; set; }
    }
}
