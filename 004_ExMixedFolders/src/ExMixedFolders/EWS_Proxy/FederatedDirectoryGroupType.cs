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
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	public class FederatedDirectoryGroupType
	{
		private string _alias;

		private string _calendarUrl;

		private string _displayName;

		private string _externalDirectoryObjectId;

		private FederatedDirectoryGroupTypeType _groupType;

		private bool _groupTypeSpecified;

		private string _inboxUrl;

		private bool _isMember;

		private bool _isMemberSpecified;

		private bool _isPinned;

		private bool _isPinnedSpecified;

		private DateTime _joinDate;

		private bool _joinDateSpecified;

		private string _legacyDn;

		private string _peopleUrl;

		private string _photoUrl;

		private string _smtpAddress;

		/// <remarks />
		public string Alias
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._alias;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._alias = value;
			}
		}

		/// <remarks />
		public string CalendarUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._calendarUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._calendarUrl = value;
			}
		}

		/// <remarks />
		public string DisplayName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._displayName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._displayName = value;
			}
		}

		/// <remarks />
		public string ExternalDirectoryObjectId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._externalDirectoryObjectId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._externalDirectoryObjectId = value;
			}
		}

		/// <remarks />
		public FederatedDirectoryGroupTypeType GroupType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._groupType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._groupType = value;
			}
		}

		/// <remarks />
		[XmlIgnore]
		public bool GroupTypeSpecified
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._groupTypeSpecified;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._groupTypeSpecified = value;
			}
		}

		/// <remarks />
		public string InboxUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._inboxUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._inboxUrl = value;
			}
		}

		/// <remarks />
		public bool IsMember
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isMember;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._isMember = value;
			}
		}

		/// <remarks />
		[XmlIgnore]
		public bool IsMemberSpecified
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isMemberSpecified;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._isMemberSpecified = value;
			}
		}

		/// <remarks />
		public bool IsPinned
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isPinned;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._isPinned = value;
			}
		}

		/// <remarks />
		[XmlIgnore]
		public bool IsPinnedSpecified
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isPinnedSpecified;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._isPinnedSpecified = value;
			}
		}

		/// <remarks />
		public DateTime JoinDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._joinDate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._joinDate = value;
			}
		}

		/// <remarks />
		[XmlIgnore]
		public bool JoinDateSpecified
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._joinDateSpecified;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._joinDateSpecified = value;
			}
		}

		/// <remarks />
		public string LegacyDn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._legacyDn;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._legacyDn = value;
			}
		}

		/// <remarks />
		public string PeopleUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._peopleUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._peopleUrl = value;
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

		/// <remarks />
		public string SmtpAddress
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._smtpAddress;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._smtpAddress = value;
			}
		}
	}
}
