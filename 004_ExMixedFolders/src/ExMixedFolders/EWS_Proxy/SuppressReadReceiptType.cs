namespace ExMixedFolders.EWS_Proxy
{
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.ComponentModel;
	using System.CodeDom.Compiler;

	[GeneratedCode("System.Xml", "4.0.30319.33440")]
	[DesignerCategory("code")]
	[Serializable, DebuggerStepThrough, XmlType(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
	public class SuppressReadReceiptType : ReferenceItemResponseType
	{
	}
}
