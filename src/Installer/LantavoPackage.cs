namespace De.Lantavo.Installer {
    using System.Xml.Serialization;
    using System.ServiceProcess;
    using System.Xml;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("Package", Namespace="", IsNullable=false)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoPackage", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoPackage {
        
        private LantavoPackageFile fileField;
        
        private LantavoMaintenance maintenanceField;
        
        private string formatVersionField;
        
        private string productNameField;
        
        public LantavoPackage() {
            this.maintenanceField = new LantavoMaintenance();
            this.fileField = new LantavoPackageFile();
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LantavoPackageFile File {
            get {
                return this.fileField;
            }
            set {
                this.fileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LantavoMaintenance Maintenance {
            get {
                return this.maintenanceField;
            }
            set {
                this.maintenanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FormatVersion {
            get {
                return this.formatVersionField;
            }
            set {
                this.formatVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.productNameField;
            }
            set {
                this.productNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoPackageFile", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoPackageFile {
        
        private LantavoPackageFileTypes fileTypeField;
        
        private string msiFileNameField;
        
        private string msiHashField;
        
        private string versionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LantavoPackageFileTypes FileType {
            get {
                return this.fileTypeField;
            }
            set {
                this.fileTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MsiFileName {
            get {
                return this.msiFileNameField;
            }
            set {
                this.msiFileNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MsiHash {
            get {
                return this.msiHashField;
            }
            set {
                this.msiHashField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoPathEntry", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoPathEntry {
        
        private string pathField;
        
        private string commentField;
        
        private string localizationKeyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocalizationKey {
            get {
                return this.localizationKeyField;
            }
            set {
                this.localizationKeyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoExecutePathEntry", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoExecutePathEntry : LantavoPathEntry {
        
        private string commandLineField;
        
        private int maxWaitTimeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CommandLine {
            get {
                return this.commandLineField;
            }
            set {
                this.commandLineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxWaitTime {
            get {
                return this.maxWaitTimeField;
            }
            set {
                this.maxWaitTimeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoMaintenance", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoMaintenance {
        
        private System.Collections.Generic.List<LantavoPathEntry> folderToDeleteField;
        
        private System.Collections.Generic.List<LantavoPathEntry> fileToDeleteField;
        
        private System.Collections.Generic.List<LantavoExecutePathEntry> fileToExecuteField;
        
        public LantavoMaintenance() {
            this.fileToExecuteField = new System.Collections.Generic.List<LantavoExecutePathEntry>();
            this.fileToDeleteField = new System.Collections.Generic.List<LantavoPathEntry>();
            this.folderToDeleteField = new System.Collections.Generic.List<LantavoPathEntry>();
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FolderToDelete", Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<LantavoPathEntry> FolderToDelete {
            get {
                return this.folderToDeleteField;
            }
            set {
                this.folderToDeleteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FileToDelete", Order=1)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<LantavoPathEntry> FileToDelete {
            get {
                return this.fileToDeleteField;
            }
            set {
                this.fileToDeleteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FileToExecute", Order=2)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<LantavoExecutePathEntry> FileToExecute {
            get {
                return this.fileToExecuteField;
            }
            set {
                this.fileToExecuteField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("PackageList", Namespace="", IsNullable=false)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoPackageInfoList", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoPackageInfoList {
        
        private System.Collections.Generic.List<LantavoPackageInfo> packageField;
        
        public LantavoPackageInfoList() {
            this.packageField = new System.Collections.Generic.List<LantavoPackageInfo>();
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Package", Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<LantavoPackageInfo> Package {
            get {
                return this.packageField;
            }
            set {
                this.packageField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LantavoPackageInfo", Namespace="http://tempuri.org/LantavoXml.xsd", IsReference=true)]
    public class LantavoPackageInfo {
        
        private string packageNameField;
        
        private string projectNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PackageName {
            get {
                return this.packageNameField;
            }
            set {
                this.packageNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectName {
            get {
                return this.projectNameField;
            }
            set {
                this.projectNameField = value;
            }
        }
    }
}
