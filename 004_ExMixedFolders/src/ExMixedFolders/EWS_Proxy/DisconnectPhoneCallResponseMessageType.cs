using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System;
using System.Xml.Schema;
using System.ComponentModel;

namespace ExMixedFolders.EWS_Proxy {
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
    public class DisconnectPhoneCallResponseMessageType : ResponseMessageType {
        public DisconnectPhoneCallResponseMessageType() {
        }
    }
}
