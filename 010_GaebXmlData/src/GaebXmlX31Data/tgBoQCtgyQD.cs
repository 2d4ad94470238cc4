using System;
using System.Xml;
using System.Xml.Serialization;
using GaebXmlData;

namespace GaebXmlX31Data
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class tgBoQCtgyQD
        {
        private tgCPVCode[] cPVCodeField;        
        private string aLNBGroupNoField;        
        private string aLNBSerNoField;        
        private tgAccepted acceptedField;
        private bool acceptedFieldSpecified;        
        private tgCtlgAssign[] ctlgAssignField;        
        private tgBoQBodyQD boQBodyField;        
        private string idField;        
        private string rNoPartField;
        private string _oz;
        private string _normalizedOz;

    

        [System.Xml.Serialization.XmlElementAttribute("CPVCode")]
        public tgCPVCode[] CPVCode
        {
            get
            {
                return this.cPVCodeField;
            }
            set
            {
                this.cPVCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ALNBGroupNo
        {
            get
            {
                return this.aLNBGroupNoField;
            }
            set
            {
                this.aLNBGroupNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ALNBSerNo
        {
            get
            {
                return this.aLNBSerNoField;
            }
            set
            {
                this.aLNBSerNoField = value;
            }
        }
        
        public tgAccepted Accepted
        {
            get
            {
                return this.acceptedField;
            }
            set
            {
                this.acceptedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptedSpecified
        {
            get
            {
                return this.acceptedFieldSpecified;
            }
            set
            {
                this.acceptedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public tgCtlgAssign[] CtlgAssign
        {
            get
            {
                return this.ctlgAssignField;
            }
            set
            {
                this.ctlgAssignField = value;
            }
        }
        
        public tgBoQBodyQD BoQBody
        {
            get
            {
                return this.boQBodyField;
            }
            set
            {
                this.boQBodyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string RNoPart
        {
            get
            {
                return this.rNoPartField;
            }
            set
            {
                this.rNoPartField = value;
            }
        }

        public string GetOz()
        {
            return this._oz;
        }

        public string GetNormalizedOz()
        {
            return this._normalizedOz;
        }

        public FenveLin.DoubleInt BuildOZ(string ozPart, string normalizedOzPart)
        {
            FenveLin.DoubleInt n = null;

            if (this.RNoPart != null)
            {
                if (ozPart == "")
                {
                    ozPart = this.RNoPart;
                    normalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim());
                }
                else
                {
                    ozPart = ozPart + "." + this.RNoPart;
                    normalizedOzPart = normalizedOzPart + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim());
                }
                this._oz = ozPart;
                this._normalizedOz = normalizedOzPart;
            }
            else
            {
                this._oz = ozPart + ".";
                this._normalizedOz = normalizedOzPart + ".";
            }
            if (this.BoQBody != null)
            {
                n = this.BoQBody.BuildOZ(this._oz, this._normalizedOz);
            }

            return n;
        }
    }
}
