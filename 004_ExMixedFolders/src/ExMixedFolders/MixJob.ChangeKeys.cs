/*
 * Matches items across the two sides of a mix, keeps a change-key table for each side, and resets
 * sync state. FindMatchingItemUniqueId reads an item's search key through one service. It then
 * searches a folder through the other service for the same key and returns the id of a match that
 * has no link id yet. Its failures go through HandleMixException. SaveChangeKeyByFolderId picks
 * side 1 or side 2 by folder id, updates that side's table under a lock and sets IsDirty.
 * SerializeChangeKeys later flattens both tables into the text fields.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using Humanizer;

using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;

using ExMixedFolders.Helper;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using ExMixedFolders;

namespace ExMixedFolders
{
/// <summary>
/// Representing a mix to sync
/// </summary>
public partial class MixJob
{
    /// <summary>
    /// Returns the id of the first item in folder b, reached through service d, whose search key
    /// equals that of item c, read through service e, and which has no link id. Returns an empty
    /// string when c cannot be bound, has no search key, or no candidate qualifies. A transient
    /// server error can still escape through HandleMixException.
    /// </summary>
    private string FindMatchingItemUniqueId(FolderId b, ItemId c, ExchangeService d, ExchangeService e)
    {
        string ret = "";
        string result;
        ExtendedPropertyDefinition a = KnownExtendedProperties.Instance.PidTagSearchKey;
        ExtendedPropertyDefinition a2 = KnownExtendedProperties.Instance.PidTagSubject;
        Item origOrCopy = null;

        try
        {
            origOrCopy = ExMixedFoldersService.ItemBind(e, c, new PropertySet(BasePropertySet.IdOnly, a, a2), String.Empty);
        }
        catch (Exception ex)
        {
            Log(String.Concat("Mix", ex), Logger.loglevel.debug);
        }

        // A failed bind above was only logged, so a missing source item ends the search here with
        // no match.
        if (origOrCopy == null)
            return "";

        try
        {
            object tryGetProperty;
            origOrCopy.TryGetProperty(a, out tryGetProperty);
            if (tryGetProperty != null)
            {
                Folder f1 = ExMixedFoldersService.FolderBind(
                    d,
                    b,
                    BasePropertySet.IdOnly,
                    String.Empty);

                // Only the first page of up to 100 results is fetched, so any candidate past the
                // hundredth is never examined.
                ItemView view = new ItemView(100, 0);
                view.Traversal = ItemTraversal.Shallow;
                view.PropertySet = new PropertySet(BasePropertySet.IdOnly, a, a2);
                view.OffsetBasePoint = OffsetBasePoint.Beginning;

                // The source key is decoded once and used both in the server-side filter and in
                // the exact comparison inside the loop.
                String aorCopyKeyString = (String)ExMixedFolders.Helper.Base64.SkUrlDecode((Byte[])tryGetProperty);
                SearchFilter p = new SearchFilter.IsEqualTo(a, aorCopyKeyString);
                var policy = RetryFactory.MakeEWSRetryPolicyL2("FindMatchingItemUniqueId");
                // The Retrying handler is attached just around this call and detached after it, so
                // repeated searches do not stack handlers on the policy.
                policy.Retrying += new EventHandler<RetryingEventArgs>(ExMixedFolders.Helper.RetryFactory.policy_Retrying);
                FindItemsResults<Item> f1A = policy.ExecuteAction(() => f1.FindItems(p, view));
                policy.Retrying -= new EventHandler<RetryingEventArgs>(ExMixedFolders.Helper.RetryFactory.policy_Retrying);
                Thread.Sleep(100);

                foreach (Item origOrCopy2 in f1A)
                {
                    // Each candidate is bound again to read ExMixedFoldersLinkId, which the search
                    // view did not request.
                    Item origOrCopy2Bound = ExMixedFoldersService.ItemBind(
                        d,
                        new ItemId(origOrCopy2.Id.ToString()),
                        new PropertySet(BasePropertySet.IdOnly, a, a2, ExMixedFoldersLinkId),
                        String.Empty);

                    // Candidates that already carry a link id are skipped, so only an item not yet
                    // linked can be returned.
                    byte[] linkId = GetSyncIdSafe(origOrCopy2Bound);
                    if (linkId == null)
                    {
                        object aorCopyKeyObj;
                        origOrCopy2Bound.TryGetProperty(a, out aorCopyKeyObj);
                        if (aorCopyKeyObj != null)
                        {
                            String origOrCopy2KeyString = (String)ExMixedFolders.Helper.Base64.SkUrlDecode((Byte[])aorCopyKeyObj);
                            if (String.Equals(origOrCopy2KeyString, aorCopyKeyString))
                            {
                                // When the search reports more than one hit, the subject must also
                                // match. For two items with the same key and subjects "A" and "B",
                                // only the one whose subject equals the source's is returned. A
                                // single hit is accepted on the key alone.
                                if (f1A.TotalCount > 1)
                                {
                                    object subject2, subject1;
                                    origOrCopy2Bound.TryGetProperty(a2, out subject2);
                                    origOrCopy.TryGetProperty(a2, out subject1);
                                    if (String.Equals(Convert.ToString(subject1), Convert.ToString(subject2)))
                                    {
                                        ret = origOrCopy2.Id.ToString();
                                        Log("Mix get SO_UniqueId", Logger.loglevel.info);
                                        break;
                                    }
                                }
                                else
                                {
                                    ret = origOrCopy2.Id.ToString();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Log("Mix SKU binary empty", Logger.loglevel.error);
                        }
                    }
                    // Each candidate adds a bind and a 100 ms pause, so a full page of 100 adds
                    // about 10 seconds of sleeping.
                    Thread.Sleep(100);
                }
            }
            result = ret;
        }
        catch (Exception ex)
        {
            // ret is still empty here, so the caller sees no match unless HandleMixException
            // rethrows.
            HandleMixException(ex, "Mix2");
            result = ret;
        }
        return result;
    }

    /// <summary>
    /// Only ErrorInternalServerTransientError responses are logged and rethrown; other service
    /// response errors return silently. An AggregateException is unwrapped and each inner exception
    /// is handled in turn, so the first transient one rethrows and ends the loop. Any other
    /// exception is logged at error level and swallowed.
    /// </summary>
    private void HandleMixException(Exception ex, string plus)
    {
        if (ex is Microsoft.Exchange.WebServices.Data.ServiceResponseException)
        {
            bool tochek = (((Microsoft.Exchange.WebServices.Data.ServiceResponseException)ex).Response.ErrorCode == ServiceError.ErrorInternalServerTransientError);
            if (!tochek)
                return;

            Log("Error: SOAP Exception\r\n" + ex + plus, Logger.loglevel.info);
            throw ex;
        }

        if (ex is System.AggregateException)
        {
            System.AggregateException ae = (System.AggregateException)ex;
            Log("Error: aggregate exception handling Folder " + plus, Logger.loglevel.info);
            foreach (Exception exI in ae.InnerExceptions)
                HandleMixException(exI, plus);
            return;
        }

        Log("Error: try again in 5 seconds\r\n" + ex + plus, Logger.loglevel.error);
    }

    /// <summary>
  /// Update tables m_LastChangeKeys1, m_LastChangeKeys2 and set pending to true
  /// </summary>
  /// <param name="folderid"></param>
  /// <param name="itemId"></param>
  /// <param name="I_Deleted"></param>
  public void SaveChangeKeyByFolderId(String folderid, ItemId itemId, bool I_Deleted)
  {

      // When FolderId1 is null, the stored FolderUniqueId1 is compared instead. Any id that does
      // not equal side 1, null included, is written to side 2.
      if (String.Equals(folderid, FolderId1 != null ? FolderId1.UniqueId : FolderUniqueId1))
      {
          lock ((Hashtable)ownChangeKeys1)
          {
              ownChangeKeys1.UpdateItem(itemId, I_Deleted);
          };
          IsDirty = true;
      }
      else
      {
          lock ((Hashtable)ownChangeKeys2)
          {
              ownChangeKeys2.UpdateItem(itemId, I_Deleted);
          };
          IsDirty = true;
      }
  }

  /// <summary>
  /// Update the change key table of the given folder and set pending to true
  /// </summary>
  /// <param name="folderid"></param>
  /// <param name="itemId"></param>
  private  void UpdateChangeKeys1(String folderid, ItemId itemId)
  {
      SaveChangeKeyByFolderId(folderid, itemId, false);
  }

    /// <summary>
    /// Stores the key under its string form, replacing any existing entry. The value is empty when
    /// first is true and the key's own string otherwise.
    /// </summary>
    private static void ParamsWriteToSB(Object table, Object key, bool first)
    {
        string value = "";

        if (!first)
        {
            value = Convert.ToString(key);
        }

        IDictionary dictionary = (IDictionary)table;
        if (dictionary.Contains(key.ToString()))
            dictionary[key.ToString()] = value;
        else
            dictionary.Add(key.ToString(), value);
    }

    internal void SerializeChangeKeys()
    {
        StringBuilder sb = new StringBuilder();
        Log("Serializing change keys", Logger.loglevel.debug);

        // Each entry becomes "key=value;" and the last semicolon is cut. Entries k1→v1 and k2→v2
        // give "k1=v1;k2=v2", and an empty table gives an empty string. Hashtable order is not
        // fixed, so the order of pairs can differ between runs.
        foreach (DictionaryEntry de in ((Hashtable)ownChangeKeys1))
        {
            sb.AppendFormat("{0}={1};", de.Key, de.Value);
        }
        if (sb.Length > 1)
            sb.Remove(sb.Length - 1, 1);
        ownChangeKeysText1 = sb.ToString();

        sb.Clear();
        foreach (DictionaryEntry de in ((Hashtable)ownChangeKeys2))
        {
            sb.AppendFormat("{0}={1};", de.Key, de.Value);
        }
        if (sb.Length > 1)
            sb.Remove(sb.Length - 1, 1);
        ownChangeKeysText2 = sb.ToString();
    }
    
    internal void MarkBothPending()
    {
        // Sets the more-changes flag of both sides in one assignment.
        moreChanges1 = moreChanges2 = true;
    }

    internal void ResetAfterRetryExceeded()
    {
          Log("Exceeded retry count " + ErrorRetry, Logger.loglevel.error);
          // Clears both sides' sync state, subfolder sync state and own change key, and replaces
          // both change key tables with new empty ones. The next sync of this mix therefore starts
          // with no saved state, and InSync and InErrorState are both false.
          Syncdata1 = Syncdata2 = "";
          Subfoldersyncdata1 = Subfoldersyncdata2 = ""; 
           ownChangeKeys1 = new Hashtable(); 
           ownChangeKeys2 = new Hashtable(); 
           S_myOwnChangeKey1 = S_myOwnChangeKey2 = "";
          InSync = false;
          InErrorState = false;
    }
}
}
