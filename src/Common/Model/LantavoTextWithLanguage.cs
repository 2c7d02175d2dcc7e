using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace De.Lantavo.Common.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/LantavoXml.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/LantavoXml.xsd", IsNullable=true)]
    [DataContract(Name = "LantavoTextWithLanguage", Namespace = "http://tempuri.org/LantavoXml.xsd", IsReference = true)]
    public class LantavoTextWithLanguage {
        
        private string bodyField;
        
        private string languageIdField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [DataMember]
        public string Body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [DataMember]
        public string LanguageId {
            get {
                return this.languageIdField;
            }
            set {
                this.languageIdField = value;
            }
        }

        public static string GetLocalizedText(IEnumerable<LantavoTextWithLanguage> allTexts, string languageId)
        {
            if (allTexts != null && allTexts.Count() > 0)
            {
                var text = allTexts.FirstOrDefault(x =>
                {
                    if (string.IsNullOrEmpty(x.LanguageId))
                        return false;

                    return x.LanguageId.StartsWith(languageId);
                });

                if (text == null)
                {
                    text = allTexts.FirstOrDefault(
                        x => string.IsNullOrEmpty(x.LanguageId));
                }

                if (text == null)
                {
                    text = allTexts.FirstOrDefault(x => x.LanguageId == "en-US");
                }

                if (text == null)
                {
                    text = allTexts.First();
                }

                return text.Body;
            }

            return null;
        }
    }
}
