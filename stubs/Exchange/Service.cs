// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices 2.2): ExchangeService and what its operations take
// and return (views, search filters, results, sync changes, name resolution, exceptions, streaming notifications),
// plus the Autodiscover and Data.Groups types. Written from the callers in 002/004. The operations are answered from
// the mailbox store on disk (Store.cs); the mailbox is the impersonated user, or the one a FolderId names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.StandIn;

namespace Microsoft.Exchange.WebServices.Data
{
    public interface ITraceListener { void Trace(string traceType, string traceMessage); }

    public abstract class ExchangeCredentials { }
    public sealed class WebCredentials : ExchangeCredentials
    {
        /// <summary>
        /// The parameterless constructor leaves Credentials null in this stub, unlike the API,
        /// which uses the default network credentials.
        /// </summary>
        public WebCredentials() { }
        public WebCredentials(string username, string password) : this(username, password, null) { }
        public WebCredentials(string username, string password, string domain) { Credentials = new NetworkCredential(username, password, domain); }
        public WebCredentials(ICredentials credentials) { Credentials = credentials; }
        public ICredentials Credentials { get; }
    }

    public sealed class ExchangeServerInfo
    {
        internal ExchangeServerInfo() { }
        /// <summary>
        /// These version values are fixed, and the Store getter attaches them on first store
        /// access, unlike the API, which fills ServerInfo from what the server reports.
        /// </summary>
        public int MajorVersion { get; internal set; } = 15;
        public string VersionString { get; internal set; } = "V2_23";
    }

    public sealed class ImpersonatedUserId
    {
        public ImpersonatedUserId() { }
        public ImpersonatedUserId(ConnectingIdType idType, string id) { IdType = idType; Id = id; }
        public ConnectingIdType IdType { get; set; }
        public string Id { get; set; }
    }

    public abstract class ExchangeServiceBase
    {
        internal ExchangeServiceBase(ExchangeVersion requestedServerVersion) { RequestedServerVersion = requestedServerVersion; }
        public ExchangeVersion RequestedServerVersion { get; }
        public string ClientRequestId { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public IDictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();
        public bool KeepAlive { get; set; } = true;
        public bool PreAuthenticate { get; set; }
        public ExchangeServerInfo ServerInfo { get; internal set; }
        public int Timeout { get; set; } = 100000;
        public bool TraceEnabled { get; set; }
        public TraceFlags TraceFlags { get; set; } = TraceFlags.All;
        public ITraceListener TraceListener { get; set; }
        internal void Trace(string type, string message)
        {
            // With tracing on but no listener set, this stub writes nothing, unlike the API, whose
            // default listener writes traces to the console.
            if (TraceEnabled && TraceListener != null) TraceListener.Trace(type, message);
        }
    }

    public sealed class ExchangeService : ExchangeServiceBase
    {
        public ExchangeService() : this(ExchangeVersion.Exchange2013_SP1) { }
        public ExchangeService(ExchangeVersion requestedServerVersion) : base(requestedServerVersion) { }
        public ExchangeService(TimeZoneInfo timeZone) : this() { TimeZone = timeZone; }
        public ExchangeService(ExchangeVersion requestedServerVersion, TimeZoneInfo timeZone) : this(requestedServerVersion) { TimeZone = timeZone; }

        public Uri Url { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
        public TimeZoneInfo TimeZone { get; } = TimeZoneInfo.Local;

        internal Store Store { get { var s = Store.Default; ServerInfo = ServerInfo ?? new ExchangeServerInfo(); return s; } }
        internal string PublicKey => Store.PublicKey(Url);

        // The mailbox this service acts for: the impersonated user, else the user of the credentials.
        internal string UserName
        {
            get
            {
                if (ImpersonatedUserId != null) return ImpersonatedUserId.Id;
                var nc = (Credentials as WebCredentials)?.Credentials as NetworkCredential;
                if (nc != null && nc.UserName != null && nc.UserName.Contains("@")) return nc.UserName;
                if (nc != null && !string.IsNullOrEmpty(nc.Domain) && nc.UserName != null) return nc.UserName + "@" + nc.Domain;
                return nc?.UserName ?? Environment.UserName;
            }
        }
        internal StoreRecord ResolveFolder(FolderId id)
        {
            if (id == null) throw new ArgumentNullException("folderId");
            Trace("EwsRequest", "ResolveFolder " + id);
            if (id.UniqueId != null) return Store.GetFolder(id.UniqueId);
            var name = id.FolderName.Value;
            if (name == WellKnownFolderName.PublicFoldersRoot) return Store.WellKnownFolder(Store.MailboxKey(PublicKey), name);
            return Store.WellKnownFolder(Store.MailboxKey(id.Mailbox?.Address ?? UserName), name);
        }

        public void AutodiscoverUrl(string emailAddress) => AutodiscoverUrl(emailAddress, null);
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            // The redirection callback is stored but never called, since GetUserSettings here
            // never redirects; an address the store does not know gives InvalidUser and so the
            // exception below.
            var r = new AutodiscoverService(RequestedServerVersion) { RedirectionUrlValidationCallback = validateRedirectionUrlCallback }
                .GetUserSettings(emailAddress, UserSettingName.ExternalEwsUrl);
            if (r.ErrorCode != AutodiscoverErrorCode.NoError) throw new AutodiscoverLocalException("The Autodiscover service couldn't be located.");
            Url = new Uri((string)r.Settings[UserSettingName.ExternalEwsUrl]);
        }

        // ------------------------------------------------------------ find
        public FindFoldersResults FindFolders(FolderId parentFolderId, FolderView view) => FindFolders(parentFolderId, null, view);
        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view) => FindFolders(new FolderId(parentFolderName), null, view);
        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, SearchFilter searchFilter, FolderView view) => FindFolders(new FolderId(parentFolderName), searchFilter, view);
        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view)
        {
            var parent = ResolveFolder(parentFolderId);
            // A null view throws NullReferenceException here when Traversal is read, unlike the
            // API, which checks the view first and throws ArgumentNullException.
            var all = Store.ChildFolders(parent.Id, view.Traversal == FolderTraversal.Deep);
            var page = StoreQuery.Page(all, searchFilter, view, out bool more, out int? next);
            var r = new FindFoldersResults { TotalCount = page.Total, MoreAvailable = more, NextPageOffset = next };
            foreach (var rec in page.Items) r.Folders.Add(Folder.FromRecord(this, rec, view.PropertySet, true));
            return r;
        }
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view) => FindItems(parentFolderId, (SearchFilter)null, view);
        public FindItemsResults<Item> FindItems(WellKnownFolderName parentFolderName, ItemView view) => FindItems(new FolderId(parentFolderName), (SearchFilter)null, view);
        public FindItemsResults<Item> FindItems(WellKnownFolderName parentFolderName, SearchFilter searchFilter, ItemView view) => FindItems(new FolderId(parentFolderName), searchFilter, view);
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ItemView view)
        {
            var parent = ResolveFolder(parentFolderId);
            var all = Store.Items(parent.Id, view.Traversal == ItemTraversal.SoftDeleted)
                .Where(r => (view.Traversal == ItemTraversal.Associated) == (r.Props.TryGetValue("IsAssociated", out var a) && a is bool b && b)).ToList();
            var page = StoreQuery.Page(all, searchFilter, view, out bool more, out int? next);
            var r = new FindItemsResults<Item> { TotalCount = page.Total, MoreAvailable = more, NextPageOffset = next };
            foreach (var rec in page.Items) r.Items.Add(Item.FromRecord(this, rec, view.PropertySet, true));
            return r;
        }

        public ServiceResponseCollection<ServiceResponse> DeleteItems(IEnumerable<ItemId> itemIds, DeleteMode deleteMode, SendCancellationsMode? sendCancellationsMode, AffectedTaskOccurrence? affectedTaskOccurrences)
            => DeleteItems(itemIds, deleteMode, sendCancellationsMode, affectedTaskOccurrences, false);
        public ServiceResponseCollection<ServiceResponse> DeleteItems(IEnumerable<ItemId> itemIds, DeleteMode deleteMode, SendCancellationsMode? sendCancellationsMode, AffectedTaskOccurrence? affectedTaskOccurrences, bool suppressReadReceipt)
        {
            var c = new ServiceResponseCollection<ServiceResponse>();
            // An empty itemIds gives an empty response collection here, unlike the API, which
            // throws ArgumentException for an empty collection; sendCancellationsMode,
            // affectedTaskOccurrences and suppressReadReceipt are not used by this stub.
            foreach (var id in itemIds)
            {
                try { Store.DeleteItem(id.UniqueId, deleteMode); c.Add(new ServiceResponse()); }
                catch (ServiceResponseException ex) { c.Add(ex.Response); }
            }
            return c;
        }

        // ------------------------------------------------------------ sync
        public ChangeCollection<ItemChange> SyncFolderItems(FolderId syncFolderId, PropertySet propertySet, IEnumerable<ItemId> ignoredItemIds, int maxChangesReturned, SyncFolderItemsScope syncScope, string syncState)
        {
            var folder = ResolveFolder(syncFolderId);
            var seen = StoreSync.Decode(syncState, folder.Id);
            // syncScope is never read, and maxChangesReturned is not checked against the range 1
            // to 512 as in the API, which throws ServiceValidationException outside it; here the
            // value only caps how many changes the diff returns.
            var current = Store.Items(folder.Id, false);
            var ignored = new HashSet<string>((ignoredItemIds ?? Enumerable.Empty<ItemId>()).Select(i => i.UniqueId));
            var diff = StoreSync.Diff(seen, current, maxChangesReturned, ignored, true, out bool more);
            var r = new ChangeCollection<ItemChange> { MoreChangesAvailable = more };
            foreach (var d in diff)
                r.Add(new ItemChange
                {
                    ChangeType = d.Type, ItemId = new ItemId(d.Id) { ChangeKey = d.Record?.Version.ToString() },
                    Item = d.Record == null || d.Type == ChangeType.Delete || d.Type == ChangeType.ReadFlagChange ? null : Item.FromRecord(this, d.Record, propertySet, true),
                    IsRead = d.Record != null && d.Record.Props.TryGetValue("IsRead", out var ir) && ir is bool b && b
                });
            r.SyncState = StoreSync.Encode(seen, folder.Id);
            return r;
        }
        public ChangeCollection<FolderChange> SyncFolderHierarchy(PropertySet propertySet, string syncState) => SyncFolderHierarchy(new FolderId(WellKnownFolderName.Root), propertySet, syncState);
        public ChangeCollection<FolderChange> SyncFolderHierarchy(FolderId syncFolderId, PropertySet propertySet, string syncState)
        {
            var folder = ResolveFolder(syncFolderId);
            var seen = StoreSync.Decode(syncState, folder.Id);
            var diff = StoreSync.Diff(seen, Store.ChildFolders(folder.Id, true), int.MaxValue, null, false, out bool more);
            var r = new ChangeCollection<FolderChange> { MoreChangesAvailable = more };
            foreach (var d in diff)
                r.Add(new FolderChange { ChangeType = d.Type, FolderId = new FolderId(d.Id) { ChangeKey = d.Record?.Version.ToString() }, Folder = d.Type == ChangeType.Delete ? null : Folder.FromRecord(this, d.Record, propertySet, true) });
            r.SyncState = StoreSync.Encode(seen, folder.Id);
            return r;
        }

        // ------------------------------------------------------------ address list
        public NameResolutionCollection ResolveName(string nameToResolve) => ResolveName(nameToResolve, ResolveNameSearchLocation.ContactsThenDirectory, false);
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
            => ResolveName(nameToResolve, null, searchScope, returnContactDetails, null);
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails, PropertySet contactDataPropertySet)
            => ResolveName(nameToResolve, null, searchScope, returnContactDetails, contactDataPropertySet);
        public NameResolutionCollection ResolveName(string nameToResolve, IEnumerable<FolderId> parentFolderIds, ResolveNameSearchLocation searchScope, bool returnContactDetails)
            => ResolveName(nameToResolve, parentFolderIds, searchScope, returnContactDetails, null);
        public NameResolutionCollection ResolveName(string nameToResolve, IEnumerable<FolderId> parentFolderIds, ResolveNameSearchLocation searchScope, bool returnContactDetails, PropertySet contactDataPropertySet)
        {
            var found = new List<NameResolution>();
            void Add(IEnumerable<Tuple<EmailAddress, StoreRecord>> entries)
            {
                foreach (var e in entries)
                    if (!found.Any(f => string.Equals(f.Mailbox.Address, e.Item1.Address, StringComparison.OrdinalIgnoreCase)))
                        found.Add(new NameResolution(e.Item1, returnContactDetails && e.Item2 != null ? Item.FromRecord(this, e.Item2, contactDataPropertySet, false) as Contact : null));
            }
            void Contacts()
            {
                foreach (var f in parentFolderIds?.Select(ResolveFolder).ToList() ?? new List<StoreRecord> { ResolveFolder(new FolderId(WellKnownFolderName.Contacts)) })
                    Add(StoreDirectory.Match(Store.Items(f.Id, false), nameToResolve, false));
            }
            void Directory() => Add(StoreDirectory.Match(StoreDirectory.Entries(Store), nameToResolve, true));
            if (searchScope == ResolveNameSearchLocation.DirectoryThenContacts || searchScope == ResolveNameSearchLocation.DirectoryOnly) Directory();
            if (searchScope != ResolveNameSearchLocation.DirectoryOnly) Contacts();
            if (searchScope == ResolveNameSearchLocation.ContactsThenDirectory) Directory();
            // no match is an empty result (the API ignores ErrorNameResolutionNoResults here)
            var r = new NameResolutionCollection { IncludesAllResolutions = found.Count <= 100 };
            r.Items.AddRange(found.Take(100));
            return r;
        }
        public ExpandGroupResults ExpandGroup(string smtpAddress)
        {
            var g = StoreDirectory.FindGroup(Store, smtpAddress)
                ?? throw new ServiceResponseException(new ServiceResponse(ServiceError.ErrorNameResolutionNoResults, "No results were found."));
            var r = new ExpandGroupResults();
            foreach (var m in StoreDirectory.Members(g)) r.Members.Add(m);
            return r;
        }
        public Collection<Groups.UnifiedGroupsSet> GetUserUnifiedGroups(IEnumerable<Groups.RequestedUnifiedGroupsSet> requestedUnifiedGroupsSets, string userSmtpAddress)
        {
            // Unified (Microsoft 365) groups the user belongs to: the address list's groups that list the user.
            var user = Store.MailboxKey(userSmtpAddress ?? UserName);
            var c = new Collection<Groups.UnifiedGroupsSet>();
            // The FilterType of each requested set is never read in this stub, so every set holds
            // all of the user's groups, whereas the API filters each set by it.
            foreach (var req in requestedUnifiedGroupsSets ?? new[] { new Groups.RequestedUnifiedGroupsSet() })
            {
                var set = new Groups.UnifiedGroupsSet();
                foreach (var g in StoreDirectory.GroupsOf(Store, user))
                    set.Groups.Add(new Groups.UnifiedGroup { SmtpAddress = g.Item1, DisplayName = g.Item2 });
                var sorted = req.SortType == Groups.UnifiedGroupsSortType.DisplayName
                    ? (req.SortDirection == SortDirection.Descending ? set.Groups.OrderByDescending(g => g.DisplayName) : set.Groups.OrderBy(g => g.DisplayName)).ToList() : set.Groups;
                set.Groups = sorted;
                c.Add(set);
            }
            return c;
        }
        // Ids of the store are the same in every format: converting keeps the id and checks it names a stored object.
        public AlternateId ConvertId(AlternateId id, IdFormat destinationFormat)
        {
            if (Store.TryGetItem(id.UniqueId) == null) Store.GetFolder(id.UniqueId);
            return new AlternateId(destinationFormat, id.UniqueId, id.Mailbox);
        }

        // ------------------------------------------------------------ notifications
        public StreamingSubscription SubscribeToStreamingNotifications(IEnumerable<FolderId> folderIds, params EventType[] eventTypes)
            => new StreamingSubscription(this, folderIds.Select(ResolveFolder).Select(f => f.Id).ToList(), eventTypes);
    }

    public enum ResolveNameSearchLocation { DirectoryOnly, DirectoryThenContacts, ContactsOnly, ContactsThenDirectory }

    // ---------------------------------------------------------------- views

    public abstract class ViewBase
    {
        public PropertySet PropertySet { get; set; }
    }
    public abstract class PagedView : ViewBase
    {
        internal PagedView(int pageSize, int offset, OffsetBasePoint offsetBasePoint)
        {
            if (pageSize <= 0) throw new ArgumentException("The value must be greater than 0.", nameof(pageSize));
            PageSize = pageSize; Offset = offset; OffsetBasePoint = offsetBasePoint;
        }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public OffsetBasePoint OffsetBasePoint { get; set; }
    }
    public sealed class FolderView : PagedView
    {
        public FolderView(int pageSize) : this(pageSize, 0) { }
        public FolderView(int pageSize, int offset) : this(pageSize, offset, OffsetBasePoint.Beginning) { }
        public FolderView(int pageSize, int offset, OffsetBasePoint offsetBasePoint) : base(pageSize, offset, offsetBasePoint) { }
        public FolderTraversal Traversal { get; set; }
    }
    public sealed class ItemView : PagedView
    {
        public ItemView(int pageSize) : this(pageSize, 0) { }
        public ItemView(int pageSize, int offset) : this(pageSize, offset, OffsetBasePoint.Beginning) { }
        public ItemView(int pageSize, int offset, OffsetBasePoint offsetBasePoint) : base(pageSize, offset, offsetBasePoint) { }
        public ItemTraversal Traversal { get; set; }
        public OrderByCollection OrderBy { get; } = new OrderByCollection();
    }
    public sealed class OrderByCollection : IEnumerable<KeyValuePair<PropertyDefinitionBase, SortDirection>>
    {
        internal readonly List<KeyValuePair<PropertyDefinitionBase, SortDirection>> Items = new List<KeyValuePair<PropertyDefinitionBase, SortDirection>>();
        public int Count => Items.Count;
        public void Add(PropertyDefinitionBase propertyDefinition, SortDirection sortDirection)
        {
            if (Items.Any(i => i.Key.Key == propertyDefinition.Key)) throw new ServiceLocalException("Property " + propertyDefinition + " already exists in OrderByCollection.");
            Items.Add(new KeyValuePair<PropertyDefinitionBase, SortDirection>(propertyDefinition, sortDirection));
        }
        public void Clear() => Items.Clear();
        public bool Remove(PropertyDefinitionBase propertyDefinition) => Items.RemoveAll(i => i.Key.Key == propertyDefinition.Key) > 0;
        public IEnumerator<KeyValuePair<PropertyDefinitionBase, SortDirection>> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    // ---------------------------------------------------------------- search filters (evaluated by StoreQuery)

    public abstract class SearchFilter
    {
        public abstract class PropertyBasedFilter : SearchFilter
        {
            internal PropertyBasedFilter() { }
            internal PropertyBasedFilter(PropertyDefinitionBase propertyDefinition) { PropertyDefinition = propertyDefinition; }
            public PropertyDefinitionBase PropertyDefinition { get; set; }
        }
        public abstract class RelationalFilter : PropertyBasedFilter
        {
            internal RelationalFilter() { }
            internal RelationalFilter(PropertyDefinitionBase propertyDefinition, PropertyDefinitionBase otherPropertyDefinition) : base(propertyDefinition) { OtherPropertyDefinition = otherPropertyDefinition; }
            internal RelationalFilter(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition) { Value = value; }
            public PropertyDefinitionBase OtherPropertyDefinition { get; set; }
            public object Value { get; set; }
        }
        public sealed class Exists : PropertyBasedFilter
        {
            public Exists() { }
            public Exists(PropertyDefinitionBase propertyDefinition) : base(propertyDefinition) { }
        }
        public sealed class IsEqualTo : RelationalFilter
        {
            public IsEqualTo() { }
            public IsEqualTo(PropertyDefinitionBase propertyDefinition, PropertyDefinitionBase otherPropertyDefinition) : base(propertyDefinition, otherPropertyDefinition) { }
            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value) { }
        }
        public sealed class IsNotEqualTo : RelationalFilter
        {
            public IsNotEqualTo() { }
            public IsNotEqualTo(PropertyDefinitionBase propertyDefinition, PropertyDefinitionBase otherPropertyDefinition) : base(propertyDefinition, otherPropertyDefinition) { }
            public IsNotEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value) { }
        }
        public sealed class IsGreaterThan : RelationalFilter
        {
            public IsGreaterThan() { }
            public IsGreaterThan(PropertyDefinitionBase propertyDefinition, PropertyDefinitionBase otherPropertyDefinition) : base(propertyDefinition, otherPropertyDefinition) { }
            public IsGreaterThan(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value) { }
        }
        public sealed class SearchFilterCollection : SearchFilter, IEnumerable<SearchFilter>
        {
            internal readonly List<SearchFilter> Filters = new List<SearchFilter>();
            public SearchFilterCollection() { }
            public SearchFilterCollection(LogicalOperator logicalOperator) { LogicalOperator = logicalOperator; }
            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters) : this(logicalOperator, (IEnumerable<SearchFilter>)searchFilters) { }
            public SearchFilterCollection(LogicalOperator logicalOperator, IEnumerable<SearchFilter> searchFilters) { LogicalOperator = logicalOperator; Filters.AddRange(searchFilters); }
            public LogicalOperator LogicalOperator { get; set; }
            public int Count => Filters.Count;
            public void Add(SearchFilter searchFilter) => Filters.Add(searchFilter);
            public void AddRange(IEnumerable<SearchFilter> searchFilters) => Filters.AddRange(searchFilters);
            public IEnumerator<SearchFilter> GetEnumerator() => Filters.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => Filters.GetEnumerator();
        }
    }

    // ---------------------------------------------------------------- results

    public sealed class FindFoldersResults : IEnumerable<Folder>
    {
        internal FindFoldersResults() { }
        public int TotalCount { get; internal set; }
        public bool MoreAvailable { get; internal set; }
        public int? NextPageOffset { get; internal set; }
        public Collection<Folder> Folders { get; } = new Collection<Folder>();
        public IEnumerator<Folder> GetEnumerator() => Folders.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Folders.GetEnumerator();
    }
    public sealed class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        internal FindItemsResults() { }
        public int TotalCount { get; internal set; }
        public bool MoreAvailable { get; internal set; }
        public int? NextPageOffset { get; internal set; }
        public Collection<TItem> Items { get; } = new Collection<TItem>();
        public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class Change
    {
        public ChangeType ChangeType { get; internal set; }
    }
    public sealed class ItemChange : Change
    {
        public Item Item { get; internal set; }
        public ItemId ItemId { get; internal set; }
        public bool IsRead { get; internal set; }
    }
    public sealed class FolderChange : Change
    {
        public Folder Folder { get; internal set; }
        public FolderId FolderId { get; internal set; }
    }
    public sealed class ChangeCollection<TChange> : IEnumerable<TChange> where TChange : Change
    {
        readonly List<TChange> changes = new List<TChange>();
        internal ChangeCollection() { }
        internal void Add(TChange c) => changes.Add(c);
        public int Count => changes.Count;
        public TChange this[int index] => changes[index];
        public string SyncState { get; internal set; }
        public bool MoreChangesAvailable { get; internal set; }
        public IEnumerator<TChange> GetEnumerator() => changes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => changes.GetEnumerator();
    }

    public sealed class NameResolution
    {
        internal NameResolution(EmailAddress mailbox, Contact contact) { Mailbox = mailbox; Contact = contact; }
        public EmailAddress Mailbox { get; }
        public Contact Contact { get; }
    }
    public sealed class NameResolutionCollection : IEnumerable<NameResolution>
    {
        internal readonly List<NameResolution> Items = new List<NameResolution>();
        internal NameResolutionCollection() { }
        public int Count => Items.Count;
        public bool IncludesAllResolutions { get; internal set; }
        public NameResolution this[int index] => Items[index];
        public IEnumerator<NameResolution> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
    public sealed class ExpandGroupResults : IEnumerable<EmailAddress>
    {
        internal ExpandGroupResults() { }
        public int Count => Members.Count;
        public Collection<EmailAddress> Members { get; } = new Collection<EmailAddress>();
        public IEnumerator<EmailAddress> GetEnumerator() => Members.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Members.GetEnumerator();
    }

    // ---------------------------------------------------------------- responses and exceptions

    public class ServiceResponse
    {
        internal ServiceResponse() { Result = ServiceResult.Success; ErrorCode = ServiceError.NoError; }
        public ServiceResponse(ServiceError error, string message) { Result = ServiceResult.Error; ErrorCode = error; ErrorMessage = message; }
        public ServiceResult Result { get; }
        public ServiceError ErrorCode { get; }
        public string ErrorMessage { get; }
        public Collection<PropertyDefinitionBase> ErrorProperties { get; } = new Collection<PropertyDefinitionBase>();
    }
    public sealed class ServiceResponseCollection<TResponse> : IEnumerable<TResponse> where TResponse : ServiceResponse
    {
        readonly List<TResponse> responses = new List<TResponse>();
        internal ServiceResponseCollection() { }
        internal void Add(TResponse r) => responses.Add(r);
        public int Count => responses.Count;
        public TResponse this[int index] => responses[index];
        public IEnumerator<TResponse> GetEnumerator() => responses.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => responses.GetEnumerator();
    }

    public class ServiceLocalException : Exception
    {
        public ServiceLocalException() { }
        public ServiceLocalException(string message) : base(message) { }
        public ServiceLocalException(string message, Exception innerException) : base(message, innerException) { }
    }
    public sealed class ServiceValidationException : ServiceLocalException
    {
        public ServiceValidationException() { }
        public ServiceValidationException(string message) : base(message) { }
    }
    public sealed class ServiceVersionException : ServiceLocalException
    {
        public ServiceVersionException() { }
        public ServiceVersionException(string message) : base(message) { }
    }
    public class ServiceXmlSerializationException : ServiceLocalException
    {
        public ServiceXmlSerializationException() { }
        public ServiceXmlSerializationException(string message) : base(message) { }
    }
    public class ServiceObjectPropertyException : ServiceLocalException
    {
        public ServiceObjectPropertyException(string message, PropertyDefinitionBase propertyDefinition) : base(message) { PropertyDefinition = propertyDefinition; }
        public PropertyDefinitionBase PropertyDefinition { get; }
    }
    public class ServiceRemoteException : Exception
    {
        public ServiceRemoteException() { }
        public ServiceRemoteException(string message) : base(message) { }
        public ServiceRemoteException(string message, Exception innerException) : base(message, innerException) { }
    }
    public class ServiceRequestException : ServiceRemoteException
    {
        public ServiceRequestException() { }
        public ServiceRequestException(string message) : base(message) { }
        public ServiceRequestException(string message, Exception innerException) : base(message, innerException) { }
    }
    public class ServiceResponseException : ServiceRemoteException
    {
        public ServiceResponseException(ServiceResponse response) { Response = response; }
        public ServiceResponse Response { get; }
        public ServiceError ErrorCode => Response.ErrorCode;
        public override string Message => Response.ErrorMessage;
    }
    public class ServerBusyException : ServiceResponseException
    {
        public ServerBusyException(ServiceResponse response) : base(response) { }
    }
    public class AutodiscoverLocalException : ServiceLocalException
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }

    // ---------------------------------------------------------------- streaming notifications

    public abstract class NotificationEvent
    {
        /// <summary>
        /// The timestamp argument is dropped, so these events have no TimeStamp property, unlike
        /// the API's NotificationEvent.
        /// </summary>
        internal NotificationEvent(EventType eventType, DateTime timestamp) { EventType = eventType; }
        public EventType EventType { get; }
        public FolderId ParentFolderId { get; internal set; }
        public FolderId OldParentFolderId { get; internal set; }
    }
    public sealed class ItemEvent : NotificationEvent
    {
        internal ItemEvent(EventType eventType, DateTime timestamp) : base(eventType, timestamp) { }
        public ItemId ItemId { get; internal set; }
    }
    public sealed class FolderEvent : NotificationEvent
    {
        internal FolderEvent(EventType eventType, DateTime timestamp) : base(eventType, timestamp) { }
        public FolderId FolderId { get; internal set; }
    }
    public class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(StreamingSubscription subscription, IEnumerable<NotificationEvent> events) { Subscription = subscription; Events = events; }
        public StreamingSubscription Subscription { get; }
        public IEnumerable<NotificationEvent> Events { get; }
    }
    public class SubscriptionErrorEventArgs : EventArgs
    {
        internal SubscriptionErrorEventArgs(StreamingSubscription subscription, Exception exception) { Subscription = subscription; Exception = exception; }
        public StreamingSubscription Subscription { get; }
        public Exception Exception { get; }
    }

    public abstract class SubscriptionBase
    {
        internal SubscriptionBase(ExchangeService service) { Service = service; Id = Guid.NewGuid().ToString("N"); }
        public ExchangeService Service { get; }
        public string Id { get; }
    }
    // Watches folders of the store: each poll compares what the folders hold with what it saw last time.
    public sealed class StreamingSubscription : SubscriptionBase
    {
        internal readonly List<string> FolderIds;
        internal readonly HashSet<EventType> Types;
        internal Dictionary<string, StoreSync.Seen> Seen;
        internal StreamingSubscription(ExchangeService service, List<string> folderIds, EventType[] types) : base(service)
        {
            FolderIds = folderIds;
            Types = new HashSet<EventType>(types ?? new EventType[0]);
            Seen = StoreSync.Snapshot(Current());
        }
        internal List<StoreRecord> Current()
        {
            var list = new List<StoreRecord>();
            foreach (var f in FolderIds)
            {
                list.AddRange(Service.Store.Items(f, false));
                list.AddRange(Service.Store.ChildFolders(f, false));
            }
            return list;
        }
        internal bool Active = true;
        public void Unsubscribe() => Active = false;
    }

    public sealed class StreamingSubscriptionConnection : IDisposable
    {
        public delegate void NotificationEventDelegate(object sender, NotificationEventArgs args);
        public delegate void SubscriptionErrorDelegate(object sender, SubscriptionErrorEventArgs args);
        readonly List<StreamingSubscription> subscriptions = new List<StreamingSubscription>();
        readonly int lifetimeMinutes;
        Thread thread;
        volatile bool open;

        public StreamingSubscriptionConnection(ExchangeService service, int lifetime)
        {
            if (lifetime < 1 || lifetime > 30) throw new ArgumentOutOfRangeException(nameof(lifetime));
            Service = service; lifetimeMinutes = lifetime;
        }
        public StreamingSubscriptionConnection(ExchangeService service, IEnumerable<StreamingSubscription> subscriptions, int lifetime) : this(service, lifetime)
        {
            this.subscriptions.AddRange(subscriptions);
        }
        public ExchangeService Service { get; }
        public event NotificationEventDelegate OnNotificationEvent;
        public event SubscriptionErrorDelegate OnSubscriptionError;
        public event SubscriptionErrorDelegate OnDisconnect;
        public bool IsOpen => open;
        IEnumerable<StreamingSubscription> CurrentSubscriptions { get { lock (subscriptions) return subscriptions.Where(s => s.Active).ToList(); } }
        public void AddSubscription(StreamingSubscription subscription) { lock (subscriptions) subscriptions.Add(subscription); }

        public void Open()
        {
            lock (subscriptions) if (subscriptions.Count == 0) throw new ServiceLocalException("You must add at least one subscription to this connection before it can be opened.");
            if (open) throw new ServiceLocalException("The connection has already opened.");
            open = true;
            thread = new Thread(Run) { IsBackground = true, Name = "StreamingSubscriptionConnection" };
            thread.Start();
        }
        /// <summary>
        /// Close only clears the flag; the poll thread sees it after its current sleep and then
        /// raises OnDisconnect. The API's Close throws ServiceLocalException when the connection is
        /// not open, and this one does not.
        /// </summary>
        public void Close() { open = false; }
        public void Dispose() => Close();

        void Run()
        {
            var end = DateTime.UtcNow.AddMinutes(lifetimeMinutes);
            Exception error = null;
            while (open && DateTime.UtcNow < end)
            {
                // Events come from polling the store at this interval and comparing with the last
                // snapshot, not from a stream the server holds open as in the API.
                Thread.Sleep(StoreSync.PollMilliseconds);
                foreach (var s in CurrentSubscriptions)
                {
                    try
                    {
                        var events = StoreSync.Events(s);
                        if (events.Count > 0) OnNotificationEvent?.Invoke(this, new NotificationEventArgs(s, events));
                    }
                    catch (Exception ex) { OnSubscriptionError?.Invoke(this, new SubscriptionErrorEventArgs(s, ex)); }
                }
            }
            open = false;
            OnDisconnect?.Invoke(this, new SubscriptionErrorEventArgs(null, error));
        }
    }
}

namespace Microsoft.Exchange.WebServices.Data.Groups
{
    public sealed class RequestedUnifiedGroupsSet
    {
        public RequestedUnifiedGroupsSet() { }
        public RequestedUnifiedGroupsSet(UnifiedGroupsFilterType filterType, UnifiedGroupsSortType sortType, SortDirection sortDirection)
        { FilterType = filterType; SortType = sortType; SortDirection = sortDirection; }
        public UnifiedGroupsFilterType FilterType { get; set; }
        public UnifiedGroupsSortType SortType { get; set; }
        public SortDirection SortDirection { get; set; }
    }
    public class UnifiedGroup
    {
        public string SmtpAddress { get; set; }
        public string DisplayName { get; set; }
    }
    public class UnifiedGroupsSet
    {
        public List<UnifiedGroup> Groups { get; internal set; } = new List<UnifiedGroup>();
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    using Microsoft.Exchange.WebServices.Data;

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public abstract class AutodiscoverResponse
    {
        public AutodiscoverErrorCode ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
    }
    public sealed class GetUserSettingsResponse : AutodiscoverResponse
    {
        public string SmtpAddress { get; internal set; }
        public string RedirectTarget { get; internal set; }
        public IDictionary<UserSettingName, object> Settings { get; } = new Dictionary<UserSettingName, object>();
        public bool TryGetSettingValue<T>(UserSettingName setting, out T value)
        {
            if (Settings.TryGetValue(setting, out var v)) { value = (T)v; return true; }
            value = default(T);
            return false;
        }
    }
    public sealed class AlternateMailbox
    {
        public string SmtpAddress { get; internal set; }
        public string OwnerSmtpAddress { get; internal set; }
    }
    public sealed class AlternateMailboxCollection
    {
        public List<AlternateMailbox> Entries { get; } = new List<AlternateMailbox>();
    }

    // Answers for the mailboxes of the store: their address, the EWS url of this machine and their archive.
    public sealed class AutodiscoverService : ExchangeServiceBase
    {
        public AutodiscoverService() : this(ExchangeVersion.Exchange2013_SP1) { }
        public AutodiscoverService(ExchangeVersion requestedServerVersion) : base(requestedServerVersion) { }
        public Uri Url { get; set; }
        public bool EnableScpLookup { get; set; } = true;
        public AutodiscoverRedirectionUrlValidationCallback RedirectionUrlValidationCallback { get; set; }

        public GetUserSettingsResponse GetUserSettings(string userSmtpAddress, params UserSettingName[] userSettingNames)
        {
            var r = new GetUserSettingsResponse { SmtpAddress = userSmtpAddress };
            var key = Store.Default.TryMailboxKey(userSmtpAddress);
            if (key == null)
            {
                r.ErrorCode = AutodiscoverErrorCode.InvalidUser;
                r.ErrorMessage = "The e-mail address cannot be found.";
                return r;
            }
            var ews = Store.EwsUrl;
            // A requested setting the switch does not handle is left out of Settings with no error
            // entry, whereas the API reports it in the response's UserSettingErrors.
            foreach (var n in userSettingNames)
            {
                switch (n)
                {
                    case UserSettingName.AutoDiscoverSMTPAddress: r.Settings[n] = key; break;
                    // The display name is the part of the mailbox key before '@', not a stored
                    // name as the API returns.
                    case UserSettingName.UserDisplayName: r.Settings[n] = key.Split('@')[0]; break;
                    case UserSettingName.InternalEwsUrl: case UserSettingName.ExternalEwsUrl: r.Settings[n] = ews; break;
                    case UserSettingName.GroupingInformation: r.Settings[n] = new Uri(ews).Host; break;
                    case UserSettingName.InternalMailboxServer: case UserSettingName.ExternalMailboxServer: r.Settings[n] = new Uri(ews).Host; break;
                    case UserSettingName.AlternateMailboxes:
                        var c = new AlternateMailboxCollection();
                        c.Entries.Add(new AlternateMailbox { OwnerSmtpAddress = key });   // the archive: its owner, no address of its own
                        r.Settings[n] = c;
                        break;
                }
            }
            return r;
        }
    }
}
