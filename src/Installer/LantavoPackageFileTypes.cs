using System;
using System.Xml.Serialization;

namespace De.Lantavo.Installer
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.FlagsAttribute()]
    public enum LantavoPackageFileTypes {
        
        Unknown = 1,
        
        Msi = 2,
    }
}
