using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace ExMixedFolders.EWS_Proxy
{
    [XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.33440")]
    public class PrimarySmtpAddressType
    {
        private string valueField;

        [XmlText]
        public string Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }
}
