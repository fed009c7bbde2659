/*
 * Describes a Master Formulation Record as classes that XmlSerializer maps to and from XML in the
 * mfrmprmasterdata/07/15 namespace. Properties marked XmlAttribute become attributes, those marked
 * XmlElement or XmlArray become child elements, and Form Unqualified puts those children in no
 * namespace. Product data is a set of Name/Description/Value items with one class per element
 * name: a single item where a field occurs once, an array where it repeats. The recipe nests from
 * process segment to operation, procedure and process, and each process carries its equipment and
 * parameters. BOM items, critical control points, instructions and process texts are flat records
 * of attributes.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Sellerex.MFR
{
    // The parts of the BizTalk MFR schema (mfrmprmasterdata/07/15) that MasterFormulationRecord holds.
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformation
    {
        /// <summary>
        /// When serialized, elements are written in this declaration order; each single-valued
        /// field is one element whose content sits in the item's Name, Description and Value
        /// attributes rather than in element text.
        /// </summary>
        [XmlElementAttribute("ProductCode", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationProductCode ProductCode { get; set; }
        /// <summary>
        /// The batch size is held as text in the item's Value attribute, so nothing here checks
        /// that it is a number when the record is read.
        /// </summary>
        [XmlElementAttribute("BatchSize", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationBatchSize BatchSize { get; set; }
        [XmlElementAttribute("ProductName", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationProductName ProductName { get; set; }
        [XmlElementAttribute("ProductDescription", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationProductDescription ProductDescription { get; set; }
        [XmlElementAttribute("LabelClaim", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationLabelClaim LabelClaim { get; set; }
        [XmlElementAttribute("Shelflife", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationShelflife Shelflife { get; set; }
        [XmlElementAttribute("StorageCondition", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationStorageCondition StorageCondition { get; set; }
        [XmlElementAttribute("PrimaryPackaging", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationPrimaryPackaging PrimaryPackaging { get; set; }
        [XmlElementAttribute("PharmacopoeialReference", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationPharmacopoeialReference PharmacopoeialReference { get; set; }
        /// <summary>
        /// An array marked XmlElement without XmlArray maps to repeated &lt;Calculation&gt;
        /// siblings directly under ProductInformation, with no wrapper element; every array
        /// property below in this class works the same way.
        /// </summary>
        [XmlElementAttribute("Calculation", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationCalculation[] Calculation { get; set; }
        [XmlElementAttribute("Precautions", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationPrecautions[] Precautions { get; set; }
        [XmlElementAttribute("Utilities", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationUtilities[] Utilities { get; set; }
        [XmlElementAttribute("Accessories", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationAccessories[] Accessories { get; set; }
        [XmlElementAttribute("ProductSpecificInstructions", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationProductSpecificInstructions[] ProductSpecificInstructions { get; set; }
        [XmlElementAttribute("Remarks", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationRemarks[] Remarks { get; set; }
        /// <summary>
        /// The element name must match this spelling exactly; an element spelled differently does
        /// not bind to this property, because XmlSerializer skips elements it does not know.
        /// </summary>
        [XmlElementAttribute("HoldTimeRecomendation", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationHoldTimeRecomendation[] HoldTimeRecomendation { get; set; }
        [XmlElementAttribute("ProposedYield", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationProposedYield[] ProposedYield { get; set; }
        [XmlElementAttribute("ManufacturingPlant", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordProductInformationManufacturingPlant[] ManufacturingPlant { get; set; }
    }

    // Each item of ProductInformation holds a Name, a Description and a Value.
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationItem
    {
        /// <summary>
        /// XmlAttribute without a name takes the property name, so the attributes are Name,
        /// Description and Value; a null string is left out of the serialized element instead of
        /// being written empty.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string Description { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <summary>
    /// Each empty subclass gives one element name its own type while inheriting the three
    /// attributes, so XmlSerializer reads and writes every product field the same way, for example
    /// &lt;ProductCode Name="..." Description="..." Value="..."/&gt;.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationProductCode : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationBatchSize : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationProductName : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationProductDescription : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationLabelClaim : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationShelflife : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationStorageCondition : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationPrimaryPackaging : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationPharmacopoeialReference : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationCalculation : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationPrecautions : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationUtilities : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationAccessories : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationProductSpecificInstructions : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationRemarks : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationHoldTimeRecomendation : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationProposedYield : MasterFormulationRecordProductInformationItem { }
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProductInformationManufacturingPlant : MasterFormulationRecordProductInformationItem { }

    /// <summary>
    /// An instruction is attributes only, and all four are strings, so no instruction value can
    /// fail to parse.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordInstruction
    {
        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string Text { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword; the XML attribute is named class.
        /// </summary>
        [XmlAttributeAttribute()]
        public string @class { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    /// <summary>
    /// Most BOM values are strings kept as written, but MaterialCode, StageID and StandardQuantity
    /// are value types: a missing attribute leaves 0, and text that is not a number in range makes
    /// deserialization throw an InvalidOperationException.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordBOMItem
    {
        [XmlAttributeAttribute()]
        public string AlternateMaterialGroupID { get; set; }
        [XmlAttributeAttribute()]
        public string BOM_PLM_STAGE_ID { get; set; }
        [XmlAttributeAttribute()]
        public string FunctionalCategory { get; set; }
        [XmlAttributeAttribute()]
        public string IIGListed { get; set; }
        [XmlAttributeAttribute()]
        public string INPUT_ID { get; set; }
        [XmlAttributeAttribute()]
        public string IsScalable { get; set; }
        /// <summary>
        /// As a uint this reads 0 to 4294967295, so a code written as 000123 reads as 123 and is
        /// written back without its leading zeros, while a negative or non-numeric code throws.
        /// </summary>
        [XmlAttributeAttribute()]
        public uint MaterialCode { get; set; }
        [XmlAttributeAttribute()]
        public string MaterialDescription { get; set; }
        [XmlAttributeAttribute()]
        public string OperationID { get; set; }
        [XmlAttributeAttribute()]
        public string Priority { get; set; }
        [XmlAttributeAttribute()]
        public string PriorityText { get; set; }
        /// <summary>
        /// Batch and unit quantities and their units stay strings, so any text passes through
        /// unchanged and unchecked.
        /// </summary>
        [XmlAttributeAttribute()]
        public string QTY_BATCH_UOM { get; set; }
        [XmlAttributeAttribute()]
        public string QTY_BATCH_VALUE { get; set; }
        [XmlAttributeAttribute()]
        public string QTY_UNIT_UOM { get; set; }
        [XmlAttributeAttribute()]
        public string QTY_UNIT_VALUE { get; set; }
        /// <summary>
        /// A byte holds 0 to 255, so a StageID of 300 throws on reading; with no Specified member,
        /// an unset StageID is still written, as 0.
        /// </summary>
        [XmlAttributeAttribute()]
        public byte StageID { get; set; }
        /// <summary>
        /// Parsed with invariant XmlConvert rules: "2.5" reads as 2.5, but "2,5" or "1E3" throws,
        /// since neither group separators nor exponents are allowed.
        /// </summary>
        [XmlAttributeAttribute()]
        public decimal StandardQuantity { get; set; }
        [XmlAttributeAttribute()]
        public string UOM { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordCriticalControlPoints
    {
        /// <summary>
        /// Points repeat directly inside CriticalControlPoints with no further wrapper; each point
        /// is five string attributes, so none of them is checked as a number.
        /// </summary>
        [XmlElementAttribute("Point", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordCriticalControlPointsPoint[] Point { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordCriticalControlPointsPoint
    {
        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string Step { get; set; }
        [XmlAttributeAttribute()]
        public string Parameter { get; set; }
        [XmlAttributeAttribute()]
        public string Justification { get; set; }
        [XmlAttributeAttribute()]
        public string RiskFactor { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipe
    {
        /// <summary>
        /// XmlArray with XmlArrayItem maps to a wrapper &lt;Inputs&gt; element holding
        /// &lt;Input&gt; children; IsNullable false means a null entry is not written as an xsi:nil
        /// element.
        /// </summary>
        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute("Input", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordMasterRecipeInput[] Inputs { get; set; }
        /// <summary>
        /// Outputs follow the same wrapper pattern as Inputs: an &lt;Outputs&gt; element holding
        /// &lt;Output&gt; children.
        /// </summary>
        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute("Output", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordMasterRecipeOutput[] Outputs { get; set; }
        /// <summary>
        /// Unlike Inputs and Outputs, process segments repeat directly under the recipe with no
        /// wrapper element.
        /// </summary>
        [XmlElementAttribute("ProcessSegment", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeProcessSegment[] ProcessSegment { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    /// <summary>
    /// An input carries repeated QtyBatch and QtyUnit children, while an output carries only
    /// QtyBatch; every attribute here is a string.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeInput
    {
        [XmlElementAttribute("QtyBatch", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeInputQtyBatch[] QtyBatch { get; set; }
        [XmlElementAttribute("QtyUnit", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeInputQtyUnit[] QtyUnit { get; set; }
        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string ANumber { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string Description { get; set; }
        [XmlAttributeAttribute()]
        public string FuncCategory { get; set; }
        [XmlAttributeAttribute()]
        public string Type { get; set; }
        [XmlAttributeAttribute()]
        public string IIGListed { get; set; }
        [XmlAttributeAttribute()]
        public string AlternateGroup { get; set; }
        [XmlAttributeAttribute()]
        public string Priority { get; set; }
        [XmlAttributeAttribute()]
        public string PriorityText { get; set; }
    }

    /// <summary>
    /// The three quantity types share one shape, a UOM and a Value string, yet stay distinct types,
    /// one per parent element.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeInputQtyBatch
    {
        [XmlAttributeAttribute()]
        public string UOM { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeInputQtyUnit
    {
        [XmlAttributeAttribute()]
        public string UOM { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeOutputQtyBatch
    {
        [XmlAttributeAttribute()]
        public string UOM { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeOutput
    {
        [XmlElementAttribute("QtyBatch", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeOutputQtyBatch[] QtyBatch { get; set; }
        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string ANumber { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string Description { get; set; }
        [XmlAttributeAttribute()]
        public string FuncCategory { get; set; }
        [XmlAttributeAttribute()]
        public string Type { get; set; }
        /// <summary>
        /// STAGE_ID is a string on an output but a byte on a manufacturing process, so only the
        /// process's value is parsed and range-checked.
        /// </summary>
        [XmlAttributeAttribute()]
        public string STAGE_ID { get; set; }
    }

    /// <summary>
    /// The top level of the process nest: segment, then operation, then procedure, then process,
    /// each level a repeated element with no wrapper.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegment
    {
        [XmlElementAttribute("ManufacturingOperation", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperation[] ManufacturingOperation { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperation
    {
        [XmlElementAttribute("ManufacturingProcedure", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedure[] ManufacturingProcedure { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        /// <summary>
        /// PLM_STAGE_ID is a string at the operation, procedure and process levels alike, so the
        /// serializer does not compare or link values across levels.
        /// </summary>
        [XmlAttributeAttribute()]
        public string PLM_STAGE_ID { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedure
    {
        [XmlElementAttribute("ManufacturingProcess", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcess[] ManufacturingProcess { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string PLM_STAGE_ID { get; set; }
        /// <summary>
        /// Flag_For_SAP is kept as the text it arrives with; nothing here turns it into a boolean.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Flag_For_SAP { get; set; }
    }

    /// <summary>
    /// A process mixes the two array styles: equipment sits inside an &lt;Equipments&gt; wrapper,
    /// while parameters repeat directly as &lt;Parameter&gt; elements.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcess
    {
        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute("Equipment", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessEquipment[] Equipments { get; set; }
        [XmlElementAttribute("Parameter", Form = XmlSchemaForm.Unqualified)]
        public MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter[] Parameter { get; set; }
        /// <summary>
        /// ProcessDetails is a child element, not an attribute, so it takes its name from the
        /// property and can carry free text of any length.
        /// </summary>
        [XmlElementAttribute(Form = XmlSchemaForm.Unqualified)]
        public string ProcessDetails { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string PLM_STAGE_ID { get; set; }
        /// <summary>
        /// A byte holds 0 to 255: a missing STAGE_ID reads as 0, and an unset one is still written
        /// as 0, because a value-type attribute has no Specified member to suppress it.
        /// </summary>
        [XmlAttributeAttribute()]
        public byte STAGE_ID { get; set; }
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessEquipment
    {
        [XmlAttributeAttribute()]
        public string Id { get; set; }
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string EQNumber { get; set; }
    }

    /// <summary>
    /// Every parameter value, including Max, Min and Target, is a string, so nothing here parses
    /// them or checks that Target lies between Min and Max.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordMasterRecipeProcessSegmentManufacturingOperationManufacturingProcedureManufacturingProcessParameter
    {
        [XmlAttributeAttribute()]
        public string Name { get; set; }
        [XmlAttributeAttribute()]
        public string Value { get; set; }
        [XmlAttributeAttribute()]
        public string Description { get; set; }
        [XmlAttributeAttribute()]
        public string UOM { get; set; }
        [XmlAttributeAttribute()]
        public string ValueType { get; set; }
        [XmlAttributeAttribute()]
        public string Max { get; set; }
        [XmlAttributeAttribute()]
        public string Min { get; set; }
        [XmlAttributeAttribute()]
        public string Target { get; set; }
        /// <summary>
        /// InputRefs and OutputRefs stay plain text; the serializer does not resolve them against
        /// Input or Output Ids.
        /// </summary>
        [XmlAttributeAttribute()]
        public string InputRefs { get; set; }
        [XmlAttributeAttribute()]
        public string OutputRefs { get; set; }
    }

    /// <summary>
    /// A process text pairs two stage attributes with a Text child element.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecordProcessText
    {
        [XmlAttributeAttribute()]
        public string STAGE_ID { get; set; }
        [XmlAttributeAttribute()]
        public string PROC_PLM_STAGE_ID { get; set; }
        /// <summary>
        /// Text is an element rather than an attribute, so longer process text is carried as
        /// element content.
        /// </summary>
        [XmlElementAttribute(Form = XmlSchemaForm.Unqualified)]
        public string Text { get; set; }
    }
}
