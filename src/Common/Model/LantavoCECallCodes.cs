using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace De.Lantavo.Common.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/LantavoXml.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/LantavoXml.xsd", IsNullable=true)]
    [DataContract(Name = "LantavoCECallCodes", Namespace = "http://tempuri.org/LantavoXml.xsd", IsReference = true)]
    public class LantavoCECallCodes {
        
        private List<string> codeField;

        public LantavoCECallCodes() {
            this.codeField = new List<string>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Code", Order=0)]
        [DataMember]
        public List<string> Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
    }
}
