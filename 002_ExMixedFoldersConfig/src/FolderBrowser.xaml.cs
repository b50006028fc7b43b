/*
 * Lets the user pick an Exchange folder of a given folder class from a tree. The tree covers the
 * signed-in mailbox, the public folders and, when an SMTP address is known, unified group
 * mailboxes and alternate (shared or archive) mailboxes found through Autodiscover. InitDialog
 * gathers these roots and collects the ids from a previously chosen folder up to its root. It
 * hands that id list to every ExchangeFolder it builds, then binds the result as DataContext
 * through ExchangeFolderViewModelRoot. The OK button turns the tree selection into a
 * FolderBrowserReturn stored in selectedFolder and closes the window, so the caller reads that
 * field afterwards. Menu and middle-click handlers create subfolders (then rerun InitDialog), back
 * up or restore a folder, or open folder settings. Progress is written to the main window's
 * TaskbarItemInfo, so Application.Current.MainWindow must have one.
 */
using ExMixedFolders;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ExMixedFoldersConfig
{
	/// <summary>
	/// Interaktionslogik für FolderBrowser.xaml
	/// </summary>
	public partial class FolderBrowser : Window
	{
		ExchangeService _service;
		/// <summary>
		/// Loads only the id, display name, child count and parent id, which is all InitDialog
		/// needs to walk up the parent chain of the previous folder.
		/// </summary>
		private PropertySet folderNodePropertySet = new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName, FolderSchema.ChildFolderCount, FolderSchema.ParentFolderId });
		string _folderclass = "";
		/// <summary>
		/// Stays null until Button_Click builds a result; callers read it after the window closes.
		/// </summary>
		public FolderBrowserReturn selectedFolder;
		/// <summary>
		/// An empty value skips the parent walk, so parentids stays empty.
		/// </summary>
		string _previousFolderUID = "";
		/// <summary>
		/// Only assigned for servers newer than Exchange2013; otherwise it stays null and the
		/// Autodiscover and unified-group lookups in InitDialog are skipped.
		/// </summary>
		string _smtpUserAddress;
		string _username = "";

        public FolderBrowser(ExchangeService service,string folderclass,string previousFolderUID, string username, string smtpUserAddress)
        {
            if (service.RequestedServerVersion > ExchangeVersion.Exchange2013)
            {
                _smtpUserAddress = smtpUserAddress;
            }
            _username = username;
			_service = service;
			_folderclass = folderclass;
			_previousFolderUID = previousFolderUID;
			// InitDialog runs synchronously inside the constructor, so every EWS and Autodiscover
			// call finishes before the window is shown.
			InitializeComponent();

			this.Title = "FolderClass: [" + folderclass + "]";

			InitDialog();
		}

		private void InitDialog()
		{
			// Progress moves from .1 through .2, .5, .7 and .9 to 1 as each lookup stage
			// completes, then resets to 0 at the end.
			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = .1;

			// Default roots: the user's own mailbox top folder and the public folder root.
			var mbf = new FolderId(WellKnownFolderName.MsgFolderRoot);
			var ppf = new FolderId(WellKnownFolderName.PublicFoldersRoot);

			// MailboxList collects unified group mailboxes; AdditionalMailboxList collects
			// Autodiscover alternate mailboxes, which are later split into archive and shared
			// roots.
			List<FolderId> MailboxList = new List<FolderId>();
			List<FolderId> AdditionalMailboxList = new List<FolderId>();
			ExchangeFolder[] _exchangeFolders;

			// Check for semtpUserAddress and get all addition folder like  
			if (!String.IsNullOrEmpty(_smtpUserAddress))
			{

                // Any Autodiscover failure is swallowed, so the tree still gets its default roots
                // and any groups.
                try
                {
                        // Autodiscover reuses the service's version and credentials, with SCP
                        // lookup disabled and redirections checked by
                        // ExchangeServiceAcc.RedirectionUrlValidationCallback.
                        Microsoft.Exchange.WebServices.Autodiscover.AutodiscoverService autodiscoverService = new Microsoft.Exchange.WebServices.Autodiscover.AutodiscoverService(_service.RequestedServerVersion);
                        autodiscoverService.Credentials = _service.Credentials;
                        autodiscoverService.EnableScpLookup = false;
                        autodiscoverService.RedirectionUrlValidationCallback = new Microsoft.Exchange.WebServices.Autodiscover.AutodiscoverRedirectionUrlValidationCallback(ExchangeServiceAcc.RedirectionUrlValidationCallback);
                        autodiscoverService.PreAuthenticate = true;
                        autodiscoverService.KeepAlive = false;

                        // Request alternate mailbox.
                        Microsoft.Exchange.WebServices.Autodiscover.UserSettingName[] log = new Microsoft.Exchange.WebServices.Autodiscover.UserSettingName[1] { Microsoft.Exchange.WebServices.Autodiscover.UserSettingName.AlternateMailboxes };
                        Microsoft.Exchange.WebServices.Autodiscover.GetUserSettingsResponse userSettings = autodiscoverService.GetUserSettings(_smtpUserAddress, log);
                        Microsoft.Exchange.WebServices.Autodiscover.AlternateMailboxCollection alternateMailboxSettings;

                        if (userSettings.TryGetSettingValue<Microsoft.Exchange.WebServices.Autodiscover.AlternateMailboxCollection>(Microsoft.Exchange.WebServices.Autodiscover.UserSettingName.AlternateMailboxes, out alternateMailboxSettings))
                        {
                            foreach (Microsoft.Exchange.WebServices.Autodiscover.AlternateMailbox mb in alternateMailboxSettings.Entries)
                            {
                                try
                                {
                                    // An entry with an SmtpAddress becomes a shared mailbox rooted
                                    // at MsgFolderRoot; otherwise an entry with an
                                    // OwnerSmtpAddress becomes that owner's archive root; entries
                                    // with neither are ignored.
                                    if (mb.SmtpAddress != null)
                                    {
                                        Microsoft.Exchange.WebServices.Data.FolderId mailbox = new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.MsgFolderRoot, mb.SmtpAddress);
                                        ExMixedFolders.Logging.Logger.LogInfo("FolderSelect", string.Format("Additionally mailbox found: {0}", mb.SmtpAddress));
                                        AdditionalMailboxList.Add(mailbox);
                                    }
                                    else if (mb.OwnerSmtpAddress != null)
                                    {
                                        Microsoft.Exchange.WebServices.Data.FolderId mailbox = new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.ArchiveMsgFolderRoot, mb.OwnerSmtpAddress);
                                        ExMixedFolders.Logging.Logger.LogInfo("FolderSelect", string.Format("Archiv mailbox found: {0}", mb.OwnerSmtpAddress));
                                        AdditionalMailboxList.Add(mailbox);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                catch { }
                System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = .2;
                // The group lookup has its own try so that an Autodiscover failure does not
                // prevent it.
                try
                {
	                // GetUserUnifiedGroups
	                Microsoft.Exchange.WebServices.Data.Groups.RequestedUnifiedGroupsSet requestedSet = new Microsoft.Exchange.WebServices.Data.Groups.RequestedUnifiedGroupsSet(Microsoft.Exchange.WebServices.Data.Groups.UnifiedGroupsFilterType.All, Microsoft.Exchange.WebServices.Data.Groups.UnifiedGroupsSortType.FavoriteDate, SortDirection.Ascending);
	                List<Microsoft.Exchange.WebServices.Data.Groups.RequestedUnifiedGroupsSet> l = new List<Microsoft.Exchange.WebServices.Data.Groups.RequestedUnifiedGroupsSet>();
	                l.Add(requestedSet);
	                // Requests all unified groups of the user, sorted by favorite date ascending;
	                // each group's SMTP address becomes a mailbox root.
	                IEnumerable<Microsoft.Exchange.WebServices.Data.Groups.UnifiedGroupsSet> grps = _service.GetUserUnifiedGroups(l, _smtpUserAddress);
	                foreach (Microsoft.Exchange.WebServices.Data.Groups.UnifiedGroupsSet gSet in grps)
	                {
		                foreach (Microsoft.Exchange.WebServices.Data.Groups.UnifiedGroup group in gSet.Groups)
		                {
                            try
                            {
                                FolderId grpFolderId = new FolderId(WellKnownFolderName.MsgFolderRoot, group.SmtpAddress);
                                MailboxList.Add(grpFolderId);
                                ExMixedFolders.Logging.Logger.LogInfo("FolderSelect", string.Format("Groupmailbox found: {0}", group.SmtpAddress));
                            }
                            catch { }
                        }
	                }
                }
                catch { }
                System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = .5;
            }

            // Browse only to selected folder

            List<string> parentids = new List<string>();
			if (!String.IsNullOrEmpty(_previousFolderUID))
			{
				try
				{
					// Browse till parentfolder matches my id
					parentids.Add(_previousFolderUID);

					Microsoft.Exchange.WebServices.Data.Folder folder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, new FolderId(_previousFolderUID), folderNodePropertySet);
					// The walk stops when a folder names itself as parent, when Bind returns null,
					// or when Bind throws into the catch. Example: previous id C with parent B, B
					// with parent A, A reporting A as its parent gives parentids [C, B, A].
					while (folder.ParentFolderId.UniqueId != folder.Id.UniqueId)
					{
						parentids.Add(folder.ParentFolderId.UniqueId);
						folder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, folder.ParentFolderId, folderNodePropertySet);
						if (folder == null) { break; }
					}
				}
				catch { }
			}

			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = .7;

			try
			{

				List<ExchangeFolder> Structure = new List<ExchangeFolder>();
				// The own mailbox root is outside any inner try; if it throws, the outer catch
				// shows an error and no new DataContext is set.
				Structure.Add(new ExchangeFolder(_service, mbf, _folderclass, parentids.ToArray(), _username, null));
				try
				{
					// A missing public folder root only shows a message; the remaining roots are
					// still added.
					Structure.Add(new ExchangeFolder(_service, ppf, _folderclass, parentids.ToArray(), _username, null));
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Publicfolder or MailboxRoot not found");

				}


				try
				{
					// The try wraps the whole loop, so one failing group mailbox also skips every
					// group after it.
					foreach (FolderId Mailbox in MailboxList)
					{
						Structure.Add(new ExchangeFolder(_service, Mailbox, _folderclass, parentids.ToArray(), _username, Mailbox.Mailbox.Address));
					}

				}
				catch (Exception Ex)
				{
					MessageBox.Show(Ex.Message, "Groupfolder not found");
				}

				System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = .9;

				// Fill Additional folders
				try
				{
					// Skips ids without a Mailbox, because both branches below read
					// Mailbox.Mailbox.Address.
					foreach (FolderId Mailbox in AdditionalMailboxList.Where(mb => mb.Mailbox != null))
					{
                        switch (Mailbox.FolderName)
                        {
                            case WellKnownFolderName.ArchiveMsgFolderRoot:

                                // The signed-in user's own archive is built with a null mailbox
                                // address like the own root, while another owner's archive carries
                                // that owner's address; the comparison is an exact string match.
                                if (_username == Mailbox.Mailbox.Address)
                                {
                                    Structure.Add(new ExchangeFolder(_service, Mailbox, _folderclass, parentids.ToArray(), _username, null, MailboxTypeEnum.Archive));

                                }
                                else
                                {
                                    Structure.Add(new ExchangeFolder(_service, Mailbox, _folderclass, parentids.ToArray(), _username, Mailbox.Mailbox.Address, MailboxTypeEnum.Archive));

                                }
                                break;
                            default:

                                // Any non-archive alternate mailbox is added as a shared mailbox
                                // with its address.
                                Structure.Add(new ExchangeFolder(_service, Mailbox, _folderclass, parentids.ToArray(), _username, Mailbox.Mailbox.Address));

                                break;
                        }
                        
					}

				}
				catch (Exception Ex)
				{
					MessageBox.Show(Ex.Message, "Sharedmailbox not found");
				}

				System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = 1;

				_exchangeFolders = Structure.ToArray();
			}
			catch (Exception Ex)
			{
				MessageBox.Show(Ex.Message, "Error on browsing folders");
				_exchangeFolders = null;
			}

			// When building failed, DataContext keeps whatever it held before, so after a
			// subfolder creation the old tree stays visible.
			if (_exchangeFolders != null)
			{
				ExchangeFolderViewModelRoot MailboxViewModel = new ExchangeFolderViewModelRoot(_exchangeFolders);
				this.DataContext = MailboxViewModel;
			}
			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = 0;
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			System.Windows.Application.Current.MainWindow.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
			// Clears any application-wide cursor override so the normal cursor shows once the
			// window is loaded.
			System.Windows.Input.Mouse.OverrideCursor = null;
		}

		void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string FolderPath = null;
				// With nothing selected this is null, the next line throws, the empty catch
				// swallows it, selectedFolder stays null and the window still closes.
				var selectedItem = (ExchangeFolderViewModel)treeView1.SelectedItem;

				FolderId SelectedId = selectedItem.Folderid;
				string folderclass = selectedItem.foldertype;

				// The mailbox address comes from the folder id when it names a mailbox; otherwise
				// the view model's Mailbox value is used.
				if (SelectedId.Mailbox != null && SelectedId.Mailbox.Address != null)
				{
					FolderPath = SelectedId.Mailbox.Address;
				}
				else
				{
					FolderPath = selectedItem.Mailbox;
				}

				// Localized names of the mailbox top folder are mapped to "Mailbox" and
				// IPM_SUBTREE to "Public", so a path starting with "Top of Information Store" is
				// returned starting with "Mailbox".
				string FolderPathString = selectedItem.FolderPath
					.Replace("Top of Information Store", "Mailbox")
					.Replace("IPM_SUBTREE", "Public")
					.Replace("Oberste Ebene des Informationsspeichers", "Mailbox")
					.Replace("principio de almacen de informacion", "Mailbox")
					.Replace("Partie supérieure de la banque d'informations", "Mailbox");

                if (selectedItem.MailboxType == MailboxTypeEnum.Archive)
                {
                    // Replace touches every occurrence of "Mailbox", including any inside folder
                    // names further down the path.
                    FolderPathString = FolderPathString.Replace("Mailbox", "Archive");
                }

                selectedFolder = new FolderBrowserReturn()
				{
					SelectedFolderId = SelectedId,
					Mailbox = FolderPath,
					FolderPath = FolderPathString,
					FolderClass = folderclass
				};

			}
			catch { }
			this.Close();
		}

		private void MenuItem_Click_CreateSubfolder(object sender, RoutedEventArgs e)
		{
			// The menu item's Tag holds either a well-known root name or a folder unique id.
			string Tag = (sender as MenuItem).Tag.ToString();
			Microsoft.Exchange.WebServices.Data.Folder parentfolder = null;
			if (Tag == "MsgFolderRoot")
			{
				parentfolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, WellKnownFolderName.MsgFolderRoot, new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.FolderClass }));
			}
			else if (Tag == "PublicFoldersRoot")
			{
				parentfolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, WellKnownFolderName.PublicFoldersRoot, new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.FolderClass }));
			}
			else
			{
				parentfolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, new FolderId(Tag), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.FolderClass }));
			}

			// Create
			CreateSubfolder CSD = new CreateSubfolder(parentfolder.FolderClass);
			CSD.ShowDialog();
			try
			{
				// An empty or null name means nothing is created and the tree is not rebuilt.
				if (CSD.FolderName != null && CSD.FolderName.Length > 0)
				{
					// With no type chosen the new folder inherits the parent's folder class.
					if (String.IsNullOrEmpty(CSD.FolderType))
					{
						Microsoft.Exchange.WebServices.Data.Folder NewFolder = new Microsoft.Exchange.WebServices.Data.Folder(_service)
						{
							FolderClass = parentfolder.FolderClass,
							DisplayName = CSD.FolderName,
						};
						NewFolder.Save(parentfolder.Id);
					}
					else
					{
						// Calendar, task and contact types get their typed EWS folder classes; any
						// other type is saved as a generic folder with that class string.
						if (CSD.FolderType.StartsWith("IPF.Appointment"))
						{
							Microsoft.Exchange.WebServices.Data.Folder NewFolder = new CalendarFolder(_service);
							NewFolder.DisplayName = CSD.FolderName;
							NewFolder.Save(parentfolder.Id);
						}
						else {
							if (CSD.FolderType.StartsWith("IPF.Task"))
							{
								Microsoft.Exchange.WebServices.Data.Folder NewFolder = new TasksFolder(_service);
								NewFolder.DisplayName = CSD.FolderName;
								NewFolder.Save(parentfolder.Id);
							}
							else
							{
								if (CSD.FolderType.StartsWith("IPF.Contact"))
								{
									Microsoft.Exchange.WebServices.Data.Folder NewFolder = new ContactsFolder(_service);
									NewFolder.DisplayName = CSD.FolderName;
									NewFolder.Save(parentfolder.Id);
								}
								else
								{
									Microsoft.Exchange.WebServices.Data.Folder NewFolder = new Microsoft.Exchange.WebServices.Data.Folder(_service)
									{
										FolderClass = CSD.FolderType,
										DisplayName = CSD.FolderName
									};
									NewFolder.Save(parentfolder.Id);
								}
							}
						}
					}
					// Rebuilds the whole tree so the new folder appears; this repeats all
					// Autodiscover, group and binding calls.
					InitDialog();
				}
			}
			catch (Exception Ex)
			{
				// On failure the browser closes first, so selectedFolder stays as it was and the
				// message shows afterwards.
				this.Close();
				MessageBox.Show(Ex.Message);
			}
		}

		private void MenuItem_Click_BackupFolder(object sender, RoutedEventArgs e)
		{
			string Tag = (sender as MenuItem).Tag.ToString();
			// Binds only to read the display name used in the progress title.
			Microsoft.Exchange.WebServices.Data.Folder backupfolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, new FolderId(Tag), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName }));

			System.Windows.Forms.FolderBrowserDialog fld = new System.Windows.Forms.FolderBrowserDialog();
			fld.Description = "Backup";
			// Starting at MyComputer lets the user pick any drive as the backup target.
			fld.RootFolder = System.Environment.SpecialFolder.MyComputer;
			if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				BackupSelectedFolder(_service, Tag, fld.SelectedPath, "Backup:" + backupfolder.DisplayName);
			}
		}

		/// <summary>
		/// The service parameter shadows the field of the same name; the call is passed straight to
		/// BackupFolder.Backup.
		/// </summary>
		private void BackupSelectedFolder(ExchangeService _service, string mainfolderid, string path, string progrsstitle)
		{
			BackupFolder.Backup(_service, mainfolderid, path, progrsstitle);
		}

		private void MenuItem_Click_RestoreFolder(object sender, RoutedEventArgs e)
		{
			string Tag = (sender as MenuItem).Tag.ToString();
			Microsoft.Exchange.WebServices.Data.Folder restorefolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, new FolderId(Tag), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName }));
			System.Windows.Forms.FolderBrowserDialog fld = new System.Windows.Forms.FolderBrowserDialog();
			fld.Description = "Restore";
			fld.RootFolder = System.Environment.SpecialFolder.MyComputer;
			if (fld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Restores from the chosen directory into the folder identified by Tag.
				BackupFolder.Restore(_service, Tag, fld.SelectedPath, "Restore:" + restorefolder.DisplayName);
			}
		}

		private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Only the middle mouse button opens the settings dialog; other buttons fall through
			// to normal tree handling.
			if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
			{
				string Tag = (sender as TextBlock).Tag.ToString();
				// Loads the display name for the dialog title plus the PidTagResolveMethod
				// extended property for FolderSettings.
				Microsoft.Exchange.WebServices.Data.Folder foldersettings = Microsoft.Exchange.WebServices.Data.Folder.Bind(_service, new FolderId(Tag), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName, ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.PidTagResolveMethod }));
				FolderSettings folderSettings = new FolderSettings(_service, foldersettings, "Settings:" + foldersettings.DisplayName);
				// The browser is minimized while the modal settings dialog is open and restored
				// once it closes.
				this.WindowState = WindowState.Minimized;
				folderSettings.ShowDialog();
				this.WindowState = WindowState.Normal;
			}
		}

	}

	/// <summary>
	/// Result handed back to the caller: the folder id, its mailbox address, the display path after
	/// root-name mapping, and the selected item's folder type.
	/// </summary>
	public class FolderBrowserReturn
	{
		public FolderId SelectedFolderId { get; set; }
		public string Mailbox { get; set; }
		public string FolderPath { get; set; }
		public string FolderClass { get; set; }
	}
}
