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
    [DataContract(Name = "LantavoStep", Namespace = "http://tempuri.org/LantavoXml.xsd", IsReference = true)]
    public class LantavoStep {
        
        private string imageFileNameField;
        
        private List<LantavoTextWithLanguage> textField;
        
        private int idField;

        public LantavoStep() {
            this.textField = new List<LantavoTextWithLanguage>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [DataMember]
        public string ImageFileName {
            get {
                return this.imageFileNameField;
            }
            set {
                this.imageFileNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Text", Order=1)]
        [DataMember]
        public List<LantavoTextWithLanguage> Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [DataMember]
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
