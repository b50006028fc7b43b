using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ExMixedFolders.EWS_Proxy
{
    [GeneratedCode("System.Xml", "4.0.30319.33440")]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
    public enum CreateActionType
    {
        CreateNew,
        Update,
        UpdateOrCreate,
    }
}
