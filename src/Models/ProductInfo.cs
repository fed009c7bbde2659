/*
 * Data classes for a product's master data. ProductInfo is a container with one property per
 * section, and most sections are their own small class of the same shape: a Name, a Description
 * and a lower-case value string. BatchSize adds a UOM string, while CriticalControlPoints and
 * SpecialInstructions hold lists instead. AgileProductInfo holds much of the same data flat, as
 * one string per field, so mapping between the two is field by field.
 */
using System.Collections.Generic;
using System.Web;

namespace Sellerex.Models
{
    public class ProductInfo
    {
        /// <summary>
        /// Every section property starts null, so a new ProductInfo has no sections until each one
        /// is assigned.
        /// </summary>
        public ProductCode prodCode { get; set; }
        public ProductName prodName { get; set; }
        public BatchSize batchSize { get; set; }
        public ProductDescription prodDesc { get; set; }
        public LabelClaim labelClaim { get; set; }
        public Shelflife shelfLife { get; set; }
        /// <summary>
        /// Typed StorageCondition; the property name differs from the type's.
        /// </summary>
        public StorageCondition stageCond { get; set; }
        public PrimaryPackaging priPackage { get; set; }
        public PharmacopoeialReference phramaCo { get; set; }
        public ProductSpecificInstructions prodSpecific { get; set; }
        public Calculation calc { get; set; }
        public Precautions preCaution { get; set; }
        public Utilities utility { get; set; }
        public Accessories accessories { get; set; }

        public CriticalControlPoints cCtrlPoints { get; set; }

        public Remarks remarks { get; set; }
        public HoldTimeRecomendation hTRecomnd { get; set; }
        public Specification spec { get; set; }
        public ProposedYield propYield { get; set; }
        /// <summary>
        /// MFRName and Customer are plain strings on ProductInfo itself rather than section
        /// objects.
        /// </summary>
        public string MFRName { get; set; }

        public Plant plantName { get; set; }

        /// <summary>
        /// splIinst holds a list wrapper, while PDFCreator's splInst holds a single
        /// SpecialInstruction.
        /// </summary>
        public SpecialInstructions splIinst { get; set; }

        public string Customer { get; set; }
    }

    public class HoldTimeRecomendation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }
    public class ProposedYield
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A yield figure is stored as text here, so any arithmetic needs parsing first.
        /// </summary>
        public string value { get; set; }
    }
    public class CriticalControlPoints
    {
        /// <summary>
        /// The class does not tie this flag to whether cPlist has entries, so a false flag and a
        /// non-empty list can coexist.
        /// </summary>
        public bool IsApplicable { get; set; }
        public List<CriticalControlPoint> cPlist { get; set; }
    }
    public class CriticalControlPoint
    {

        /// <summary>
        /// Id is a string, so any ordering by it is textual: "10" sorts before "2".
        /// </summary>
        public string Id { get; set; }
        public string step { get; set; }
        public string parameter { get; set; }
        public string justification { get; set; }
        public string riskFactor { get; set; }

    }
    public class SpecialInstructions
    {
        /// <summary>
        /// Null until assigned, like the other list members.
        /// </summary>
        public List<SpecialInstruction> SIlist { get; set; }

    }
    public class SpecialInstruction
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
    public class Remarks
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class ProductCode
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class ProductName
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class BatchSize
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
        /// <summary>
        /// BatchSize is the only section with its own UOM, so a size of 500 keeps the number in
        /// value and its UOM apart.
        /// </summary>
        public string UOM { get; set; }
    }

    public class ProductDescription
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }

    }

    public class LabelClaim
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }
    public class Shelflife
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class StorageCondition
    {
        public string Name { get; set; }

        public string Description { get; set; }
        public string value { get; set; }
    }

    public class PrimaryPackaging
    {
        public string Name { get; set; }

        public string Description { get; set; }
        public string value { get; set; }
    }

    public class PharmacopoeialReference
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class Calculation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class ProductSpecificInstructions
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class Utilities
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class Accessories
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class Precautions
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    public class Specification
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Flat counterpart of ProductInfo: Manufacturing_Plant, Product_Code and the rest line up with
    /// plantName, prodCode and so on, each as a single string.
    /// </summary>
    public class AgileProductInfo
    {
        public string Manufacturing_Plant { get; set; }
        public string Product_Code { get; set; }
        public string Product_Description { get; set; }
        public string Total_Shelf_Life { get; set; }
        public string Label_Claim { get; set; }
        public string Storage_Condition { get; set; }
        public string Primary_Package { get; set; }
        public string Pharmacopoeial_Reference { get; set; }
        public string Product_Name { get; set; }
        public string Revision { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// BatchSize and UOM are separate strings here, matching the value and UOM of the BatchSize
        /// section.
        /// </summary>
        public string BatchSize { get; set; }
        public string MFRName { get; set; }
        public string UOM { get; set; }
        /// <summary>
        /// Sits beside MFRName as a second name string; nothing here relates the two.
        /// </summary>
        public string MFRNewName { get; set; }
        /// <summary>
        /// Customer appears both here and on ProductInfo.
        /// </summary>
        public string Customer { get; set; }
    }

    public class Plant
    {
        /// <summary>
        /// Plant has the same triple shape as the other sections and is held by
        /// ProductInfo.plantName.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public string value { get; set; }
    }
}
