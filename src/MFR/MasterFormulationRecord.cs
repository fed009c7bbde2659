using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Schema;

namespace Sellerex.MFR
{
    [GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public class MasterFormulationRecord : INotifyPropertyChanged
    {

        private MasterFormulationRecordProductInformation[] productInformationField;

        private MasterFormulationRecordInstruction[] specialInstructionField;

        private MasterFormulationRecordBOMItem[] bOMField;

        private MasterFormulationRecordCriticalControlPoints[] criticalControlPointsField;

        private MasterFormulationRecordMasterRecipe[] masterRecipeField;

        private MasterFormulationRecordProcessText[] processDetailsTextField;

        private string mFRNameField;

        private string versionField;

        [XmlElementAttribute("ProductInformation", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public MasterFormulationRecordProductInformation[] ProductInformation
        {
            get
            {
                return this.productInformationField;
            }
            set
            {
                this.productInformationField = value;
                this.RaisePropertyChanged("ProductInformation");
            }
        }

        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified, Order = 1)]
        [XmlArrayItemAttribute("Instruction", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordInstruction[] SpecialInstruction
        {
            get
            {
                return this.specialInstructionField;
            }
            set
            {
                this.specialInstructionField = value;
                this.RaisePropertyChanged("SpecialInstruction");
            }
        }

        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified, Order = 2)]
        [XmlArrayItemAttribute("BOMItem", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordBOMItem[] BOM
        {
            get
            {
                return this.bOMField;
            }
            set
            {
                this.bOMField = value;
                this.RaisePropertyChanged("BOM");
            }
        }

        [XmlElementAttribute("CriticalControlPoints", Form = XmlSchemaForm.Unqualified, Order = 3)]
        public MasterFormulationRecordCriticalControlPoints[] CriticalControlPoints
        {
            get
            {
                return this.criticalControlPointsField;
            }
            set
            {
                this.criticalControlPointsField = value;
                this.RaisePropertyChanged("CriticalControlPoints");
            }
        }

        [XmlElementAttribute("MasterRecipe", Form = XmlSchemaForm.Unqualified, Order = 4)]
        public MasterFormulationRecordMasterRecipe[] MasterRecipe
        {
            get
            {
                return this.masterRecipeField;
            }
            set
            {
                this.masterRecipeField = value;
                this.RaisePropertyChanged("MasterRecipe");
            }
        }

        [XmlArrayAttribute(Form = XmlSchemaForm.Unqualified, Order = 5)]
        [XmlArrayItemAttribute("ProcessText", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public MasterFormulationRecordProcessText[] ProcessDetailsText
        {
            get
            {
                return this.processDetailsTextField;
            }
            set
            {
                this.processDetailsTextField = value;
                this.RaisePropertyChanged("ProcessDetailsText");
            }
        }

        [XmlAttributeAttribute()]
        public string MFRName
        {
            get
            {
                return this.mFRNameField;
            }
            set
            {
                this.mFRNameField = value;
                this.RaisePropertyChanged("MFRName");
            }
        }

        [XmlAttributeAttribute()]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
