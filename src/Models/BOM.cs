/*
 * Plain data classes for a bill of materials: a BOM holds a list of BOMItem rows whose fields are
 * almost all strings, so quantities and identifiers travel as text and any parsing is left to the
 * code that reads them.
 */
using System.Collections.Generic;
using System.Web;

namespace Sellerex.Models
{
    public class BOM
    {
        /// <summary>
        /// Auto-property with no initializer, so it is null until assigned; callers must set it
        /// before enumerating.
        /// </summary>
        public List<BOMItem> Bitem { get; set; }

    }

    public class BOMItem
    {
        public string MaterialCode { get; set; }
        public string MaterialDescription { get; set; }
        public string StandardQuantity { get; set; }
        public string StageID { get; set; }
        public string AlternateMaterialGroupID { get; set; }
        public string OperationID { get; set; }
        public string FunctionalCategory { get; set; }
        public bool IsScalable { get; set; }
        public string UOM { get; set; }
        public string Source { get; set; }
        public string PLM_STAGE_ID { get; set; }
        public string Priority { get; set; }
        public string PriorityText { get; set; }
        public string INPUT_ID { get; set; }
        public string QTY_UNIT_UOM { get; set; }
        public string QTY_UNIT_VALUE { get; set; }
        public string QTY_BATCH_UOM { get; set; }
        public string QTY_BATCH_VALUE { get; set; }
        public string BOM_PLM_STAGE_ID { get; set; }
        public string IIGListed { get; set; }

    }
}
