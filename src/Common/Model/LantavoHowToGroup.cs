using System;
using System.Xml.Serialization;

namespace De.Lantavo.Common.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34230")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/LantavoXml.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/LantavoXml.xsd", IsNullable=false)]
    public enum LantavoHowToGroup {
        
        HowTo,
        
        Troubleshooting,
    }
}
