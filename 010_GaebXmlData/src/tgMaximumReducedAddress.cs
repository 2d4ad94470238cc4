using System;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.wingaeb.de/DA31/3.2")]
public partial class tgMaximumReducedAddress {  
    private string name1Field;

    /// <remarks/>
    public void SetName1(string value) {
        this.Name1 = value;
    }
    
    /// <remarks/>
    public string Name1 {
        get {
            return this.name1Field;
        }
        set {
            this.name1Field = value;
        }
    }
}
