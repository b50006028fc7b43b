/*
 * Declares MixJob's callback delegate types for subfolder, folder-update and meeting-request
 * notifications, plus the SyncType enumeration.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Exchange.WebServices.Data;
using System.Dynamic;

namespace ExMixedFolders
{
	[Serializable]
	public partial class MixJob
	{
		/// <summary>
		/// The first four delegates share one signature taking SubfolderEventArgs and differ only
		/// by name.
		/// </summary>
		public delegate void SubFolderEventHandler(object sender, SubfolderEventArgs e);
		public delegate void SubFolderDeletedEventHandler(object sender, SubfolderEventArgs e);
		public delegate void BeforeSubfolderCreate(object sender, SubfolderEventArgs e);		
		public delegate void FolderUpdateEventHandler(object sender, SubfolderEventArgs e);
		public delegate void MeetingRequestHandlingHandler(object sender, MeetingRequestEventArgs e);		

		/// <summary>
		/// Members take default values counting up from 0, so MIX is 0 and InOut is 7.
		/// </summary>
		public enum SyncType {
			MIX,
			GAL,
			BACKUP,
			RECOVER,
			CATEGORY,
			CSV,
			SUBMIX,
			InOut
		}
	}
}
