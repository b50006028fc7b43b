/*
 * Publishes sync figures as Windows performance counters. The constructor makes sure a
 * multi-instance category holds the expected counters, then opens one writable instance of each
 * counter under the caller's instance name. SetupCategory decides whether the category must be
 * built or rebuilt, and CreateCounters opens the instances and resets each to zero. The long
 * properties then read and write each instance's raw value through GetRawValue and SetRawValue.
 * Category names, counter names and help texts all come from GetString by numeric id, so a counter
 * name id in CreateCounters must match one registered in SetupCategory, or opening that instance
 * fails.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;

namespace ExMixedFolders.Monitoring
{
    partial class SyncPerformanceCounters
    {
        /// <summary>
        /// Each field holds a PerformanceCounter typed as object and is cast back at every access.
        /// All of them are assigned only in CreateCounters, which the constructor always reaches
        /// unless an earlier step throws.
        /// </summary>
        object activityCounter;
        object items1Counter;
        object items2Counter;
        object serverChanges1Counter;
        object serverChanges2Counter;
        object maxDegreeOfParallelismCounter;

        /// <summary>
        /// The same pattern holds here: 492 is the id of this counter's name and 620 the id of the
        /// other, and 620 also serves as the marker SetupCategory checks to decide whether an
        /// existing category is current.
        /// </summary>
        object folderPairsWaitingToSyncCounter;
        object folderPairsCounter;

        /// <summary>
        /// Every property reads or writes the raw value of its own counter instance directly.
        /// Because all counters are NumberOfItems32, the value shown in monitoring tools is this
        /// raw number itself, with no rate or average worked out from it.
        /// </summary>
        public long Activity
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(activityCounter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(activityCounter, value); }
        }
        public long Items1
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(items1Counter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(items1Counter, value); }
        }
        public long Items2
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(items2Counter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(items2Counter, value); }
        }
        public long Serverchanges1
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(serverChanges1Counter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(serverChanges1Counter, value); }
        }
        public long Serverchanges2
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(serverChanges2Counter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(serverChanges2Counter, value); }
        }
        public long MaxDegreeOfParallelism
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(maxDegreeOfParallelismCounter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(maxDegreeOfParallelismCounter, value); }
        }
        public long FolderPairsWaitingToSync
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(folderPairsWaitingToSyncCounter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(folderPairsWaitingToSyncCounter, value); }
        }
        public long FolderPairs
        {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetRawValue(folderPairsCounter); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetRawValue(folderPairsCounter, value); }
        }

        /// <summary>
        /// The steps run in a fixed order: runtime initialisation, then category setup, then an
        /// optional wait, then opening the counters. Opening a counter needs its category and
        /// counter name to exist already.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SyncPerformanceCounters(string instanceName)
        {
            InitializeRuntime();
            // The result is true only when the category was created on this call, either because
            // it was absent or because it was deleted as outdated.
            bool created = RunSetupCategory();
            if (created)
            {
                // The constructing thread blocks for 60000 ms, which is 60 seconds, only after a
                // fresh category was created. When the category already exists, construction goes
                // straight on without waiting.
                Pause(60000);
            }
            CreateCounters(instanceName);
        }
        /// <summary>
        /// The method returns false and leaves the category alone when it already contains the
        /// marker counter with id 620. Otherwise it deletes any existing category and registers all
        /// eight counters anew, so counter data from an outdated category is lost.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool SetupCategory()
        {
            bool missing = !CategoryExists(GetString(110));
            if (!missing)
            {
                // The category object is looked up from the full category list to test its
                // counters. Only one counter name is checked here, so a category that has the 620
                // counter counts as current even if other counters differ.
                PerformanceCounterCategory category = Enumerable.First<PerformanceCounterCategory>(Enumerable.Where<PerformanceCounterCategory>((IEnumerable<PerformanceCounterCategory>)GetCategories(), pf => pf.CategoryName == (string)GetString(110)));
                bool outdated = !CounterExists(category, GetString(620));
                if (outdated)
                {
                    // The category is deleted and then recreated below, because counters cannot be
                    // added to a category that already exists.
                    DeleteCategory(GetString(110));
                    missing = true;
                }
            }
            if (!missing)
            {
                return false;
            }

            // The eight counter definitions are collected here and registered together in a single
            // Create call further down.
            CounterCreationDataCollection counters = new CounterCreationDataCollection();

            // Each definition sets a type, a name id and a help id, then adds the definition to
            // the collection. The name ids here are the same ones CreateCounters uses to open the
            // instances.
            CounterCreationData activity = new CounterCreationData();
            SetCounterType(activity, PerformanceCounterType.NumberOfItems32);
            SetCounterName(activity, GetString(142));
            SetCounterHelp(activity, GetString(174));
            AddCounter(counters, activity);

            CounterCreationData items1 = new CounterCreationData();
            SetCounterType(items1, PerformanceCounterType.NumberOfItems32);
            SetCounterName(items1, GetString(224));
            SetCounterHelp(items1, GetString(240));
            AddCounter(counters, items1);

            CounterCreationData items2 = new CounterCreationData();
            SetCounterType(items2, PerformanceCounterType.NumberOfItems32);
            SetCounterName(items2, GetString(274));
            SetCounterHelp(items2, GetString(290));
            AddCounter(counters, items2);

            CounterCreationData serverChanges1 = new CounterCreationData();
            SetCounterType(serverChanges1, PerformanceCounterType.NumberOfItems32);
            SetCounterName(serverChanges1, GetString(326));
            SetCounterHelp(serverChanges1, GetString(358));
            AddCounter(counters, serverChanges1);

            CounterCreationData serverChanges2 = new CounterCreationData();
            SetCounterType(serverChanges2, PerformanceCounterType.NumberOfItems32);
            SetCounterName(serverChanges2, GetString(412));
            // Help id 358 is shared by serverChanges1, serverChanges2 and maxDegreeOfParallelism,
            // so these three counters show the same help text.
            SetCounterHelp(serverChanges2, GetString(358));
            AddCounter(counters, serverChanges2);

            CounterCreationData maxDegreeOfParallelism = new CounterCreationData();
            SetCounterType(maxDegreeOfParallelism, PerformanceCounterType.NumberOfItems32);
            SetCounterName(maxDegreeOfParallelism, GetString(444));
            SetCounterHelp(maxDegreeOfParallelism, GetString(358));
            AddCounter(counters, maxDegreeOfParallelism);

            CounterCreationData folderPairsWaitingToSync = new CounterCreationData();
            SetCounterType(folderPairsWaitingToSync, PerformanceCounterType.NumberOfItems32);
            SetCounterName(folderPairsWaitingToSync, GetString(492));
            SetCounterHelp(folderPairsWaitingToSync, GetString(544));
            AddCounter(counters, folderPairsWaitingToSync);

            CounterCreationData folderPairs = new CounterCreationData();
            SetCounterType(folderPairs, PerformanceCounterType.NumberOfItems32);
            // Id 620 is both this counter's name and the marker that SetupCategory checks, so
            // renaming this counter changes which categories are treated as outdated.
            SetCounterName(folderPairs, GetString(620));
            SetCounterHelp(folderPairs, GetString(646));
            AddCounter(counters, folderPairs);

            // MultiInstance lets several SyncPerformanceCounters objects with different instance
            // names write separate values under one category. String id 698 supplies the
            // category's help text.
            CreateCategory(GetString(110), GetString(698), PerformanceCounterCategoryType.MultiInstance, counters);
            return true;
        }
        /// <summary>
        /// Each counter is opened with readOnly set to false so that its RawValue can be written,
        /// and each is set to zero as soon as it is opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateCounters(string instanceName)
        {
            activityCounter = new PerformanceCounter((string)GetString(110), (string)GetString(142), instanceName, false);
            // The value is reset to 0 so that a new instance starts from zero even if an instance
            // with the same name already holds a value.
            SetRawValue(activityCounter, 0L);
            items1Counter = new PerformanceCounter((string)GetString(110), (string)GetString(224), instanceName, false);
            SetRawValue(items1Counter, 0L);
            items2Counter = new PerformanceCounter((string)GetString(110), (string)GetString(274), instanceName, false);
            SetRawValue(items2Counter, 0L);
            serverChanges1Counter = new PerformanceCounter((string)GetString(110), (string)GetString(326), instanceName, false);
            SetRawValue(serverChanges1Counter, 0L);
            serverChanges2Counter = new PerformanceCounter((string)GetString(110), (string)GetString(412), instanceName, false);
            SetRawValue(serverChanges2Counter, 0L);
            maxDegreeOfParallelismCounter = new PerformanceCounter((string)GetString(110), (string)GetString(444), instanceName, false);
            SetRawValue(maxDegreeOfParallelismCounter, 0L);
            folderPairsWaitingToSyncCounter = new PerformanceCounter((string)GetString(110), (string)GetString(492), instanceName, false);
            SetRawValue(folderPairsWaitingToSyncCounter, 0L);
            folderPairsCounter = new PerformanceCounter((string)GetString(110), (string)GetString(620), instanceName, false);
            SetRawValue(folderPairsCounter, 0L);
        }
        /// <summary>
        /// The counter is cast to PerformanceCounter and its raw value read. The property getters
        /// rely on this helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal long GetRawValue(object counter) => ((PerformanceCounter)counter).RawValue;
        /// <summary>
        /// Writing RawValue replaces the value outright rather than adding to it, so callers that
        /// want to count up must read, add, then write back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void SetRawValue(object counter, long value) => ((PerformanceCounter)counter).RawValue = value;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void InitializeRuntime()
        {
            HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool RunSetupCategory()
        {
            return SetupCategory();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void Pause(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal object GetString(int id)
        {
            return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool CategoryExists(object categoryName)
        {
            return PerformanceCounterCategory.Exists((string)categoryName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void SetCounterType(object data, PerformanceCounterType type) => ((CounterCreationData)data).CounterType = type;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void SetCounterName(object data, object name) => ((CounterCreationData)data).CounterName = (string)name;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void SetCounterHelp(object data, object help) => ((CounterCreationData)data).CounterHelp = (string)help;
        /// <summary>
        /// The index returned by Add is ignored by every caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal int AddCounter(object collection, object data) => ((CounterCreationDataCollection)collection).Add((CounterCreationData)data);
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal object CreateCategory(object categoryName, object categoryHelp, PerformanceCounterCategoryType categoryType, object counters)
        {
            return PerformanceCounterCategory.Create((string)categoryName, (string)categoryHelp, categoryType, (CounterCreationDataCollection)counters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal object GetCategories()
        {
            return PerformanceCounterCategory.GetCategories();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool CounterExists(object category, object counterName) => ((PerformanceCounterCategory)category).CounterExists((string)counterName);
        /// <summary>
        /// The whole category is removed by name, and all of its counters go with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void DeleteCategory(object categoryName)
        {
            PerformanceCounterCategory.Delete((string)categoryName);
        }
    }
}
