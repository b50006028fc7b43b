/*
 * Finds Exchange folders and items that share link or search-key properties, and wraps EWS folder
 * and item calls in RetryFactory policies. GetRefIdFromName pages through a deep folder search 100
 * results at a time until a folder whose property exactly matches the name turns up. MixItem calls
 * MixItemIntern with growing back-off delays. MixItemIntern looks for items in the source folder
 * that share the source item's PidTagSearchKey and settles duplicates: it either gives the source
 * item a fresh key or soft-deletes the other copies. Each server call runs inside a policy with
 * RetryFactory.policy_Retrying subscribed while it executes.
 */
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ExMixedFolders
{
	public partial class MixJob
	{
		/// <summary>
		/// Searches the whole subtree under targetparentfolderId for folders whose property equals
		/// displayname. It rebinds each hit to read the property and keeps the first one whose
		/// string form matches exactly. It returns that folder's UniqueId, or an empty string when
		/// nothing matches or an exception occurs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetRefIdFromName(dynamic targetparentfolderId, dynamic displayname, int offset, dynamic service, dynamic property)
		{
			string result;
			string id = "";
			try
			{
				Folder folder = ExMixedFoldersService.FolderBind(service, targetparentfolderId, PropertySet.IdOnly, "");
				FolderView view = new FolderView(100, offset);
				// The view has already taken the old offset, so only the recursive call below sees
				// the new value. For example, a call with offset 0 fetches results 0–99 and a
				// recursive call fetches from 100.
				offset += 100; // The Response is limited to 100, next Request need Offset
				view.Traversal = FolderTraversal.Deep;
				view.PropertySet = new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { property });
				view.OffsetBasePoint = OffsetBasePoint.Beginning;
				SearchFilter searchFilter1 = new SearchFilter.IsEqualTo(property, displayname);
				FindFoldersResults findResults;
				var policy = RetryFactory.MakeEWSRetryPolicyL1("BlindExchange");
				policy.Retrying += RetryFactory.policy_Retrying;
				findResults = policy.ExecuteAction(() =>
				{
					return folder.FindFolders(searchFilter1, view);
				});
				policy.Retrying -= RetryFactory.policy_Retrying;
				foreach (Folder f in findResults)
				{
					Folder linkedFolder = ExMixedFoldersService.FolderBind(service, new FolderId(f.Id.UniqueId), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { property }), "");
					object x;
					linkedFolder.TryGetProperty(property, out x);
					// A folder found by the filter but missing the property on rebind is logged
					// and skipped rather than treated as a match.
					if (x == null)
					{
						Logger.write(property, "_folder_no_link_entry_found", Logger.loglevel.error);
						continue;
					}
					if (!x.ToString().Equals(displayname)) continue;
					id = f.Id.UniqueId;
					break;
				}
				// Recursion only happens when this page held no exact match and the server reports
				// more results. Each level moves on by one 100-item page.
				if (string.IsNullOrEmpty(id) && findResults.MoreAvailable)
				{
					result = GetRefIdFromName(targetparentfolderId, displayname, offset, service, property);
				}
				else
				{
					result = id;
				}
			}
			catch (Exception ex)
			{
				// Errors are swallowed here, so callers get the id found so far (usually empty)
				// instead of an exception.
				Logger.write(property, "_Folder_Name_TO_Link_Id_Error_:_" + ExMixedFoldersService.GetExceptionMessageChain(ex), Logger.loglevel.error);
				result = id;
			}
			return result;
		}

		/// <summary>
		/// Retries MixItemIntern only on ArgumentException or ServiceResponseException, sleeping 1
		/// s, 2 s, 3 s and then 4 s between attempts. The fifth failure is rethrown, so the loop
		/// bound of 10 is never reached through these exceptions. Any other exception propagates at
		/// once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MixItem(Item _sourceitem, ExchangeService _sourceservice, FolderId _sourcefolderId, ExchangeService _targetservice, FolderId _targetfolderId, bool sync)
		{
			int counter = 1;
			bool resultValue = false;
			do
			{
				resultValue = false;
				try
				{
					resultValue = MixItemIntern(_sourceitem, _sourceservice, _sourcefolderId, _targetservice, _targetfolderId, sync);
					break;
				}
				catch (ArgumentException ex)
				{
					Log("MixItemMulitRunCounter_fail_" + ExMixedFoldersService.GetExceptionMessageChain(ex), Logger.loglevel.debug);
					if (counter >= 5) throw;
				}
				catch (ServiceResponseException)
				{
					if (counter >= 5) throw;
				}
				Thread.Sleep(1000 * counter++);
			} while (counter <= 10);
			return resultValue;
		}

		/// <summary>
		/// Returns false without acting when the source item has no PidTagSearchKey, or when at
		/// most one item in the source folder carries it. Only the first 100 matches of a shallow
		/// search are examined.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MixItemIntern(Item _sourceitem, ExchangeService _sourceservice, FolderId _sourcefolderId, ExchangeService _targetservice, FolderId _targetfolderId, bool sync)
		{
			bool result = false;
			try
			{
				object x;
				_sourceitem.TryGetProperty(KnownExtendedProperties.Instance.PidTagSearchKey, out x);
				if (x != null)
				{
					Folder folder = ExMixedFoldersService.FolderBind(_sourceservice, _sourcefolderId, PropertySet.IdOnly, "");
					ItemView view = new ItemView(100, 0);
					view.Traversal = ItemTraversal.Shallow;
					view.PropertySet = new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { KnownExtendedProperties.Instance.PidTagSearchKey, ExMixedFoldersLinkId });
					view.OffsetBasePoint = OffsetBasePoint.Beginning;
					// The binary search key is compared as a Base64 string in the filter.
					string afilter = Convert.ToBase64String((byte[])x);
					SearchFilter searchFilter1 = new SearchFilter.IsEqualTo(KnownExtendedProperties.Instance.PidTagSearchKey, afilter);
					var policy = RetryFactory.MakeEWSRetryPolicyL1("BlindExchange");
					policy.Retrying += RetryFactory.policy_Retrying;
					FindItemsResults<Item> findResults = policy.ExecuteAction(() =>
					{
						return folder.FindItems(searchFilter1, view) as FindItemsResults<Item>;
					});
					policy.Retrying -= RetryFactory.policy_Retrying;
					// TotalCount counts every match on the server, while the loop below sees only
					// the items returned in this 100-item view.
					if (findResults.TotalCount > 1)
					{
						byte[] refId;
						// When the source item already has a link id, the branch depends on sync.
						// In sync mode it re-keys the source item if its own stored link matches.
						// Outside sync mode it soft-deletes every other duplicate.
						if (_sourceitem.TryGetProperty(ExMixedFoldersLinkId, out refId))
						{
							Log("_found_more_than_one_Item_entry_want_to_update_desturd_ref_same_item", Logger.loglevel.debug);
							foreach (var item in findResults.Items)
							{
								if (string.Equals(item.Id.UniqueId, _sourceitem.Id.UniqueId))
								{
									byte[] itemref;
									if ((sync && item.TryGetProperty(ExMixedFoldersLinkId, out itemref)))
									{
										if (Convert.ToBase64String(itemref).Equals(Convert.ToBase64String(refId)))
										{
											Log("_message_ref_already_set_maybe_copy", Logger.loglevel.debug);
											// The "N" GUID format gives 32 hex characters, which
											// are valid Base64. They decode to 24 bytes that
											// become the new unique search key.
											byte[] guid = Convert.FromBase64String(Guid.NewGuid().ToString("N"));
											_sourceitem.SetExtendedProperty(KnownExtendedProperties.Instance.PidTagSearchKey, guid);
											_sourceitem.RemoveExtendedProperty(ExMixedFoldersLinkId);
											try
											{
												UpdateItem(_sourceitem);
												result = true;
											}
											catch (ServiceResponseException e)
											{
												// An irresolvable conflict is rethrown so MixItem
												// can retry it. Other update failures are logged as
												// skipped and leave result unchanged.
												if (e.ErrorCode == ServiceError.ErrorIrresolvableConflict) //ErrorIrresolvableConflict
												{
													Log("_ERROR_MIXED_ITEM_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.error);
													throw;
												}
												Log("_MIXED_ITEM_SKIPPED_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
											}
											catch (Exception e)
											{
												Log("_MIXED_ITEM_SKIPPED_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
											}
										}
									}
								}
								else
								{
									if (!sync)
									{
										// Each duplicate that is not the source item is
										// soft-deleted and its entry is removed from items_links,
										// keyed by the item id and the folder id.
										DeleteJobItem(item, DeleteMode.SoftDelete);
										ExMixedFoldersService.ServiceExMixedFolders.items_links.LinkSetRemove(item.Id.UniqueId, folder.Id.UniqueId);
										result = true;
									}
								}
							}
						}
						else
						{
							// With no link id, the source item gets a new search key, loses any
							// link property and is passed to MoveItem with AutoResolve.
							Log("_found_more_than_one_Item_entry_want_to_create_new_Link", Logger.loglevel.debug);
							byte[] guid = Convert.FromBase64String(Guid.NewGuid().ToString("N"));
							_sourceitem.SetExtendedProperty(KnownExtendedProperties.Instance.PidTagSearchKey, guid);
							_sourceitem.RemoveExtendedProperty(ExMixedFoldersLinkId);
							try
							{
								MoveItem(_sourceitem, ConflictResolutionMode.AutoResolve, 0);
								result = true;
							}
							catch (ServiceResponseException e)
							{
								// As in the update branch, only ErrorIrresolvableConflict escapes.
								// Any other failure is logged and result stays false.
								if (e.ErrorCode == ServiceError.ErrorIrresolvableConflict) //ErrorIrresolvableConflict
								{
									Log("_ERROR_MIXED_ITEM_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
									throw;
								}
								Log("_MIXED_ITEM_SKIPPED_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
							}
							catch (Exception e)
							{
								Log("_MIXED_ITEM_SKIPPED_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
							}
						}
					}
				}
			}
			catch (ArgumentException e)
			{
				// ArgumentException is logged at debug level and rethrown, which lets MixItem's
				// retry loop count it as a failed attempt.
				Log("_ERROR_MIXED_LASTRUNITEM_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.debug);
				throw;
			}
			catch (Exception e)
			{
				// Every other exception is logged at info level and rethrown.
				Log("_ERROR_MIXED_LASTRUNITEM_" + ExMixedFoldersService.GetExceptionMessageChain(e), Logger.loglevel.info);
				throw;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DeleteFolder(Folder folder, DeleteMode mode = DeleteMode.SoftDelete)
		{
			var policy = RetryFactory.MakeEWSRetryPolicyL1("BlindExchange");
			policy.Retrying += RetryFactory.policy_Retrying;
			policy.ExecuteAction(() =>
			{
				folder.Delete(mode);
			});
			policy.Retrying -= RetryFactory.policy_Retrying;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateFolder(Folder folder)
		{
			// Uses the L2 policy, unlike the other folder operations here, which use L1.
			var policy = RetryFactory.MakeEWSRetryPolicyL2("BlindExchangeLonger");
			policy.Retrying += RetryFactory.policy_Retrying;
			policy.ExecuteAction(() =>
			{
				folder.Update();
			});
			policy.Retrying -= RetryFactory.policy_Retrying;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveFolder(Folder folder, FolderId parentfolderId)
		{
			var policy = RetryFactory.MakeEWSRetryPolicyL1("BlindExchange");
			policy.Retrying += RetryFactory.policy_Retrying;
			policy.ExecuteAction(() =>
			{
				folder.Save(parentfolderId);
			});
			policy.Retrying -= RetryFactory.policy_Retrying;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeleteItemById(ExchangeService service, ItemId itemid, DeleteMode mode = DeleteMode.SoftDelete)
		{
			// The instance overload tags its log entries with this job's SMixJobID.
			DeleteItemById(service, itemid, mode, this.SMixJobID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DeleteItemById(ExchangeService service, ItemId itemid, DeleteMode mode, string loginfo)
		{
			var policy = RetryFactory.MakeEWSRetryPolicyL1("BlindExchange");
			policy.Retrying += RetryFactory.policy_Retrying;
			try
			{
				policy.ExecuteAction(() =>
				{
					DeleteItemIntern(service, itemid, mode);
				});
			}
			catch
			{
				if (mode == DeleteMode.MoveToDeletedItems)
				{
					Logger.write(loginfo, "_PERPETUAL_DELETE_ON_CLIENT", Logger.loglevel.debug);
					policy.ExecuteAction(() =>
					{
						DeleteItemIntern(service, itemid, DeleteMode.HardDelete);
					});
				}
				else
				{
					throw;
				}
			}
			policy.Retrying -= RetryFactory.policy_Retrying;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DeleteItemIntern(ExchangeService service, ItemId itemid, DeleteMode mode = DeleteMode.SoftDelete)
		{
			// The extra true argument suppresses read receipts. The requested server version must
			// be Exchange 2013 or later for this overload, so older versions use the four-argument
			// call.
			if (service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
			{
				service.DeleteItems(new ItemId[] { itemid }, mode, SendCancellationsMode.SendToNone, AffectedTaskOccurrence.AllOccurrences, true);
			}
			else
			{
				service.DeleteItems(new ItemId[] { itemid }, mode, SendCancellationsMode.SendToNone, AffectedTaskOccurrence.AllOccurrences);
			}
		}
	}
}
