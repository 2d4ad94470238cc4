using System;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.wingaeb.de/DA31/3.2")]
public partial class tgReducedCnstSite {
    
    private tgMaximumReducedAddress addressField;

    public tgReducedCnstSite() {
        this.addressField = new tgMaximumReducedAddress();
    }

    public tgMaximumReducedAddress Address {
        get {
            return this.addressField;
        }
        set {
            this.addressField = value;
        }
    }
}
