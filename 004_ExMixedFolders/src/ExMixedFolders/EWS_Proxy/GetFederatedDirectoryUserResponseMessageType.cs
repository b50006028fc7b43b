using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ExMixedFolders.EWS_Proxy
{
	/// <remarks />
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[GeneratedCode("System.Xml", "4.0.30319.33440")]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	public class GetFederatedDirectoryUserResponseMessageType : ResponseMessageType
	{
		private FederatedDirectoryGroupType[] _groups;

		private string _photoUrl;

		/// <remarks />
		[XmlArrayItem("Group", Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
		public FederatedDirectoryGroupType[] Groups
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._groups;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._groups = value;
			}
		}

		/// <remarks />
		public string PhotoUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._photoUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._photoUrl = value;
			}
		}
	}
}
