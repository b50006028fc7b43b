using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

namespace ExMixedFolders.EWS_Proxy
{
    [GeneratedCode("System.Xml", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
    public class SIDType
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
