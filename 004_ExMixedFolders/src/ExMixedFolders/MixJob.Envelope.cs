/*
 * Formats EWS errors and item or folder names for the log, returns exported item bytes through an
 * optional local item cache, and filters items by a subject regex. LoadCopyItemIfChanged looks in
 * FT_ItemCache, keyed by UniqueId plus ChangeKey, before calling EWSProxy.ExportItem, and then
 * stores the bytes. CacheItemsIfChanged bulk-exports the changed items that pass
 * IsIncludedByCategory and IsValidEnvelope and are not yet cached. ParseServiceResponseError sets
 * the shared InErrorState flag for some failures, and the CanShowNamesInLog and LogLevel settings
 * shape GetSubject's text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;

using Microsoft.Exchange.WebServices.Data;

using ExMixedFolders.Logging;

using ExMixedFolders.Helper;
using ExMixedFolders.PropertyInformation;

using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


namespace ExMixedFolders
{
	public partial class MixJob
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseServiceResponseError(Exception exData, string owner)
		{
				// Of the service response errors, only ErrorTooManyObjectsOpened sets
				// InErrorState; the others are only logged.
				if(exData is ServiceResponseException)
				{
					ServiceResponseException errData = (ServiceResponseException) exData;
					Logger.Log(owner, $": EWS Request Response Error: {errData.GetHashCode()} - {errData.ErrorCode.ToString()}", Logger.loglevel.error);
					if(errData.ErrorCode == ServiceError.ErrorTooManyObjectsOpened)
					{
						InErrorState = true;
						return;
					}
				}
				else if (exData is ServiceRequestException)
				{
					ServiceRequestException errData = (ServiceRequestException)exData;
					Logger.Log(owner, $": EWS Request Request Error: {errData.StackTrace} - {errData.Message}", Logger.loglevel.error);
				}
				else if (exData is AggregateException)
				{
					AggregateException errData = (AggregateException)exData;
					Logger.Log(owner, $"Start of Subexception..", Logger.loglevel.info);
					// Each inner exception is handled by recursion, so an inner error that sets
					// InErrorState sets it for the whole aggregate, although the aggregate itself
					// sets nothing.
					foreach(Exception subEx in errData.InnerExceptions)
					{
						ParseServiceResponseError(subEx, owner);
					}
					return;
				}
				else
				{
					// Any exception type not matched above is logged in full and marks the job as
					// in error.
					Logger.Log(owner, $"{exData.ToString()}..", Logger.loglevel.error);
					InErrorState = true;
				}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSubject(Item elem)
		{
			string retVal = "";
			if(elem != null)
			{
				// With names hidden, retVal stays empty, so only the ID tag from the switch below
				// is returned.
				if(Properties.Settings.Default.CanShowNamesInLog)
				{ 
					try
					{
						retVal = elem.Subject;
					}
					catch(ServiceObjectPropertyException exData)
					{
						// Subject throws when it was not loaded; the raw subject extended property
						// is tried before the placeholder is used.
						if(!elem.TryGetProperty(KnownExtendedProperties.Instance.PidTagSubject, out retVal))
							retVal = "{No Subject}";
						
					}
					catch
					{
						retVal = "{Error}";
					}
				}

				try
				{
					// LogLevel 2 appends the full UniqueId and 1 appends its hash; for example,
					// level 1 with names hidden yields " [hash]". Other levels append nothing, and
					// a failed Id lookup is ignored.
					switch(Properties.Settings.Default.LogLevel)
                    {
						case 2:
							retVal = $"{retVal} [{elem.Id.UniqueId}]";
							break;
						case 1:
							retVal = $"{retVal} [{elem.Id.UniqueId.GetHashCode()}]";
						    break;
                        
                    }
				}
				catch
				{
				}

            }
			else
			{
				retVal = (string)"{No Item}";
			}
			return retVal;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDisplayName(Folder elem)
		{
			string overlay = "";
			if(elem != null)
			{
				try
				{
					// If the property cannot be read, the empty string is returned.
					overlay = elem.DisplayName;
				}
				catch
				{
				}
			}
			else
			{
				overlay = "{NoFolder}";
			}
			return overlay;
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] LoadCopyItemIfChanged(ExchangeService connExch, ItemId ifolder)
		{
			byte[] retVal = null;
			bool NewVersion = false;

			// Local File Cache


			try
			{
				if (FT_ItemCache != null)
				{
					// The key includes ChangeKey, so an item that changed on the server misses the
					// cache and is exported again.
					if(FT_ItemCache.Exists(ifolder.UniqueId, ifolder.ChangeKey))
						retVal = FT_ItemCache.ExportItem(ifolder.UniqueId, ifolder.ChangeKey);
				}
			}
			catch (Exception exData)
			{
				Logger.Log(SMixJobID, $"Error Reading Cache Entry: {exData.ToString()}", Logger.loglevel.error);
			}

			// A null result means either a cache miss or a failed cache read; both fall through to
			// a server export.
			NewVersion = retVal == null;


			if (NewVersion)
			{
				EWSProxy.ExportItem(connExch, ifolder, out retVal);
            } else
            {
				Logger.Log(SMixJobID, "Cache Hit", Logger.loglevel.debug3);
			}

			// Bytes are imported after a cache hit as well as after a fresh export.
			try
			{
				if (FT_ItemCache != null)
				{
					if (retVal != null)
						FT_ItemCache.ImportItem(ifolder.UniqueId, (string)ifolder.ChangeKey, retVal);
				}
			}
			catch (Exception exData)
			{
				Logger.Log(SMixJobID, $"Error Caching Item: {exData.ToString()}", Logger.loglevel.error);
			}

			return retVal;

		}

		// This function iterates through a list of item changes. And updates the Service Cache
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CacheItemsIfChanged(ExchangeService connExch, List<ItemChange> ItemChanges)
		{
			if (FT_ItemCache == null) return;
			
			try
			{
				// This loop only logs once, and only if at least one change is a create or update.
				foreach (ItemChange c in ItemChanges)
				{
					if(c.ChangeType == ChangeType.Create || c.ChangeType == ChangeType.Update)
					{
						Logger.Log(SMixJobID, $"Prefetching Items for subscription..({ItemChanges.Count})", Logger.loglevel.debug3);
						break;
					}
				}

				Dictionary<ItemId, byte[]> MissingItems = new Dictionary<ItemId, byte[]>();
				// Changes without an Item object, such as those whose item is absent, are skipped.
				foreach (ItemChange c in ItemChanges.Where(ix => (ix.Item != null)))
				{
					if (IsIncludedByCategory(c.Item) && IsValidEnvelope(c.Item))
					{
						if (!FT_ItemCache.Exists(c.ItemId.UniqueId, c.ItemId.ChangeKey))
							MissingItems.Add(c.ItemId, null);
					}
				}

				if (MissingItems.Count > 0)
				{

					// The returned dictionary replaces MissingItems, so the loop below imports
					// what the export returned.
					EWSProxy.ExportItems(connExch, MissingItems, out MissingItems);
					Logger.Log(SMixJobID, $"Prefetched {MissingItems.Count} Items not in cache", Logger.loglevel.debug);
				}

				foreach (KeyValuePair<ItemId, byte[]> p in MissingItems)
				{
					// A failure for one item is logged and the remaining items are still cached.
					try
					{
						if (p.Key.ChangeKey == null)
						{
							Logger.Log(SMixJobID, $"Change Key is Null for {ItemChanges.Count}..", Logger.loglevel.debug3);
						}
						FT_ItemCache.ImportItem(p.Key.UniqueId, p.Key.ChangeKey, p.Value);
					}
					catch (Exception exData)
					{
						Logger.Log(SMixJobID, $"Error Caching Item: {exData.Message}", Logger.loglevel.error);
					}
				}


			}
			catch (Exception exData)
			{
				// A bulk failure is logged at info level and not rethrown, so the caller goes on
				// without prefetched items.
				Logger.Log(SMixJobID, $"Item Cache Bulk Prefetch Error: {exData.Message}", Logger.loglevel.info);
			}

		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool LogicAND(object a, object b)
		{
			// True only when both values convert to at least 2; for example, (3, 2) gives true and
			// (3, 1) gives false.
			return Convert.ToInt16(a) >= 2 && !(Convert.ToInt16(b) < 2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string SubjectStripRegexp(String a)
		{
			// Removes a leading run of R, F or W letters, each optionally followed by E or e; for
			// example, "RERE: x" becomes ": x".
			Regex normalize = new Regex(@"^([RFW][Ee]?)+");
			return normalize.Replace(a, String.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsValidEnvelope(Item e)
		{
			bool retVal = false;
			// An empty filter lets every item through, as the block below shows.
			bool doSubjectFilter = !String.IsNullOrEmpty(SubjectFilter);
			bool hadError = false;
			bool itemGood = false;

			if(doSubjectFilter)
			{ 
				try
				{
					// The pattern is compiled on each call; an invalid pattern throws here and is
					// caught below.
					Regex itemRegExp = new Regex(SubjectFilter);

					// A null item or a null subject fails the filter before any match is tried.
					retVal = (e != null);

					if(retVal)
						itemGood = (e.Subject != null);

					if (doSubjectFilter)
						retVal = retVal && itemGood;

					if (retVal && itemGood)
						retVal = itemRegExp.IsMatch(e.Subject);
				} catch(Exception exData)
				{
					Logger.Log(SMixJobID, $"Failure Matching Envelope Entry [{GetSubject(e)}] {exData.ToString()}", Logger.loglevel.error);
					hadError = true;
				}
			}

			// After an error, the item is let through rather than excluded.
			if (!doSubjectFilter || hadError)
			{
				Logger.Log(SMixJobID, $"[{GetSubject(e)}] Subject Filter Skipped.", Logger.loglevel.info);
				retVal = true;
			}


			return retVal;
		}
	}
}
