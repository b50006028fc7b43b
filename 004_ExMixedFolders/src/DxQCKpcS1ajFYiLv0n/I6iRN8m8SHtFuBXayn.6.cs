/*
 * Keeps a keyed map of folder entries, holds a keyed collection of such maps, and configures a
 * text-output wrapper. rGthbP9yNKimBXKTuUf stores entries in HTRXXSDiIdr, each with a name, folder
 * path, state and tag: it adds or updates Persistent entries, removes them, and logs deletions
 * under generated keys built from the counter AHGXXH97U8p. s002lJ9qAXnCSrf1261 indexes such maps
 * by their Name, by position or by key. g1T3Rv9DLCrfQ9q77ls holds indentation, delimiter and
 * assignment settings over a TextWriter. Most members route through small static helpers that cast
 * untyped object arguments to the concrete types.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace DxQCKpcS1ajFYiLv0n
{

	internal sealed partial class I6iRN8m8SHtFuBXayn
	{

		internal sealed partial class rGthbP9yNKimBXKTuUf
		{

			// Get the names of all persistent entries
			[MethodImpl(MethodImplOptions.NoInlining)] public string[] GetPersistentNames()
			{
				// Walks the map by position and keeps only Persistent entries, so Deleted records
				// from RecordDeletion never appear; with none, an empty array is returned.
				ArrayList names = new ArrayList();
				for (int index = 0; index < GetMapCount(HTRXXSDiIdr); index++)
				{
					w9GsVx9UJbkuFgdn7xi entry = (w9GsVx9UJbkuFgdn7xi)GetMapEntryAt(HTRXXSDiIdr, index);
					if (GetEntryState(entry) == oF6mvq988DWZTPfx5p6.Persistent)
						AddToList(names, GetEntryName(entry));
				}
				// The array is sized from the list's count, so CopyListTo fills it exactly, in the
				// map's positional order.
				string[] result = new string[GetListCount(names)];
				CopyListTo(names, result, 0);
				return result;
			}

			// Check if a key exists
			[MethodImpl(MethodImplOptions.NoInlining)] public bool ContainsKey(string key)
			{
				// A key counts as present only when the lookup returns a non-null value.
				return !(GetMapEntry(HTRXXSDiIdr, key) == null);
			}

			// Add or update a key-folder mapping
			[MethodImpl(MethodImplOptions.NoInlining)] public void AddOrUpdate(string key, string folderPath, string tag)
			{
				w9GsVx9UJbkuFgdn7xi entry = null;
				// An existing entry keeps its current state, and only its folder and tag are
				// replaced; new entries always start as Persistent.
				if (ContainsKey(key))
				{
					entry = (w9GsVx9UJbkuFgdn7xi)GetMapEntry(HTRXXSDiIdr, key);
					SetEntryFolder(entry, folderPath);
					SetEntryTag(entry, tag);
					return;
				}
				entry = new w9GsVx9UJbkuFgdn7xi(key, folderPath, oF6mvq988DWZTPfx5p6.Persistent, tag);
				AddMapEntry(HTRXXSDiIdr, key, entry);
			}

			// Update the folder path of a key, or add the mapping if the key is missing
			[MethodImpl(MethodImplOptions.NoInlining)] public void UpdateFolder(string key, string folderPath)
			{
				w9GsVx9UJbkuFgdn7xi entry = null;
				if (ContainsKey(key))
				{
					entry = (w9GsVx9UJbkuFgdn7xi)GetMapEntry(HTRXXSDiIdr, key);
					SetEntryFolder(entry, folderPath);
					// Unlike AddOrUpdate, the tag comes from the field oPWXXNFTZeB rather than
					// from the caller, while a newly created entry gets a null tag.
					SetEntryTag(entry, oPWXXNFTZeB);
					return;
				}
				entry = new w9GsVx9UJbkuFgdn7xi(key, folderPath, oF6mvq988DWZTPfx5p6.Persistent, null);
				AddMapEntry(HTRXXSDiIdr, key, entry);
			}

			// Record a deletion entry for a key
			[MethodImpl(MethodImplOptions.NoInlining)] public void RecordDeletion(string key)
			{
				// The deletion key is a looked-up prefix followed by the counter, e.g. with the
				// counter at 5 the key is the prefix plus "5". The deleted key itself is stored as
				// the tag, with a null folder.
				string deletedKey = (string)Concat(GetString(426386), AHGXXH97U8p);
				w9GsVx9UJbkuFgdn7xi entry = new w9GsVx9UJbkuFgdn7xi(deletedKey, null, oF6mvq988DWZTPfx5p6.Deleted, key);
				AddMapEntry(HTRXXSDiIdr, deletedKey, entry);
				// The counter advances only after the entry has been added, so the next call
				// builds a different key.
				AHGXXH97U8p++;
			}

			// Record a deletion entry without a key
			[MethodImpl(MethodImplOptions.NoInlining)] public void RecordDeletion()
			{
				// The cast selects the string overload; the resulting deletion record carries a
				// null tag.
				RecordDeletion((string)null);
			}

			// Remove a key-folder mapping
			[MethodImpl(MethodImplOptions.NoInlining)] public void Remove(string key)
			{
				// Removing an absent key does nothing and raises no error.
				if (ContainsKey(key))
					RemoveMapEntry(HTRXXSDiIdr, key);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeRuntime()
			{
				HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
			}
			/// <summary>
			/// Each helper below casts its object argument, so passing the wrong type fails with
			/// InvalidCastException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetMapCount(object map)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).Count;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetMapEntry(object map, object key)
			{
				return ((CSDhtx9LPsFBF7GDG58)map)[key];
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetEntryData(object entry)
			{
				return ((w9GsVx9UJbkuFgdn7xi)entry).Do9B9SMV5a();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetMapEntryAt(object map, int index)
			{
				// Positional access used by the loop in GetPersistentNames.
				return ((CSDhtx9LPsFBF7GDG58)map).jur2mjuGfa(index);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static oF6mvq988DWZTPfx5p6 GetEntryState(object entry)
			{
				return ((w9GsVx9UJbkuFgdn7xi)entry).vpUB4o2ra9();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetEntryName(object entry)
			{
				return ((w9GsVx9UJbkuFgdn7xi)entry).Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int AddToList(object list, object value)
			{
				return ((ArrayList)list).Add(value);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetListCount(object list)
			{
				return ((ArrayList)list).Count;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CopyListTo(object list, object array, int index)
			{
				((ArrayList)list).CopyTo((Array)array, index);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetEntryFolder(object entry, object folderPath)
			{
				((w9GsVx9UJbkuFgdn7xi)entry).sL8Bu01fDm((string)folderPath);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetEntryTag(object entry, object tag)
			{
				((w9GsVx9UJbkuFgdn7xi)entry).CMjB6vQYn0((string)tag);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AddMapEntry(object map, object key, object value)
			{
				((CSDhtx9LPsFBF7GDG58)map).Add(key, value);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetString(int id)
			{
				// Turns a numeric id into text through another class; here it supplies the
				// deletion-key prefix.
				return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object Concat(object first, object second)
			{
				// string.Concat(object, object) converts the integer counter to text and treats a
				// null argument as empty.
				return string.Concat(first, second);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void RemoveMapEntry(object map, object key)
			{
				((CSDhtx9LPsFBF7GDG58)map).Remove(key);
			}
		}

		[DefaultMember("Item")] internal partial class s002lJ9qAXnCSrf1261 : ICollection, IEnumerable
		{

			/// <summary>
			/// Holds the maps, keyed by each map's Name as given to Add.
			/// </summary>
			private object items;

			// Access by index
			[MethodImpl(MethodImplOptions.NoInlining), SpecialName] public rGthbP9yNKimBXKTuUf GetItem(int index)
			{
				// Looks up by position in the underlying map, not by key.
				return (rGthbP9yNKimBXKTuUf)GetItemAt(items, index);
			}

			// Access by key
			[MethodImpl(MethodImplOptions.NoInlining), SpecialName] public rGthbP9yNKimBXKTuUf GetItem(string key)
			{
				return (rGthbP9yNKimBXKTuUf)GetItemByKey(items, key);
			}

			// Properties
			public int Count
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetMapCount(items);
				}
			}

			public object SyncRoot
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return GetMapSyncRoot(items);
				}
			}

			public bool IsSynchronized
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return IsMapSynchronized(items);
				}
			}

			// Add by key
			[MethodImpl(MethodImplOptions.NoInlining)] public void Add(rGthbP9yNKimBXKTuUf item)
			{
				// The membership check runs before adding, and the ArgumentException carries a
				// looked-up message; the stored key is the item's Name.
				if (MapContains(items, item))
					throw new ArgumentException((string)GetString(426406));
				AddMapEntry(items, GetItemName(item), item);
			}

			// Remove by key
			[MethodImpl(MethodImplOptions.NoInlining)] public void Remove(string key)
			{
				RemoveMapEntry(items, key);
			}

			// Copy to array
			[MethodImpl(MethodImplOptions.NoInlining)] public void CopyTo(Array array, int index)
			{
				CopyMapTo(items, array, index);
			}
			/// <summary>
			/// Reaches the same map through ICollection.CopyTo, so both copy methods produce the
			/// same contents.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)] public void CopyToArray(rGthbP9yNKimBXKTuUf[] array, int index)
			{
				CopyCollectionTo(items, array, index);
			}

			// Enumerator
			[MethodImpl(MethodImplOptions.NoInlining)] public IEnumerator GetEnumerator()
			{
				return (IEnumerator)GetMapEnumerator(items);
			}

			// Constructor
			[MethodImpl(MethodImplOptions.NoInlining)] public s002lJ9qAXnCSrf1261()
			{
				// Runtime setup runs first, then the map is created, and only then is this
				// instance passed to RxCnLyPi1R8vL95hOPhj, so that call already sees a non-null
				// map.
				InitializeRuntime();
				items = new CSDhtx9LPsFBF7GDG58();
				RxCnLyPi1R8vL95hOPhj(this);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetItemAt(object map, int index)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).jur2mjuGfa(index);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetItemByKey(object map, object key)
			{
				return ((CSDhtx9LPsFBF7GDG58)map)[key];
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			int GetMapCount(object map)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).Count;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetMapSyncRoot(object map)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).SyncRoot;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			bool IsMapSynchronized(object map)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).IsSynchronized;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			bool MapContains(object map, object key)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).Contains(key);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetString(int id)
			{
				return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetItemName(object item)
			{
				return ((rGthbP9yNKimBXKTuUf)item).Name;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			void AddMapEntry(object map, object key, object value)
			{
				((CSDhtx9LPsFBF7GDG58)map).Add(key, value);
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			void RemoveMapEntry(object map, object key)
			{
				((CSDhtx9LPsFBF7GDG58)map).Remove(key);
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			void CopyMapTo(object map, object array, int index)
			{
				((CSDhtx9LPsFBF7GDG58)map).CopyTo((Array)array, index);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			void CopyCollectionTo(object map, object array, int index)
			{
				((ICollection)map).CopyTo((Array)array, index);
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)] internal static
			object GetMapEnumerator(object map)
			{
				return ((CSDhtx9LPsFBF7GDG58)map).PHHXXaIgxTg();
			}
			/// <summary>
			/// The same static setup is also called by rGthbP9yNKimBXKTuUf.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)] internal static void InitializeRuntime()
			{
				HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
			}
		}

		internal partial class g1T3Rv9DLCrfQ9q77ls : IDisposable
		{
			/// <summary>
			/// Indentation width; it is never negative because SetIndentation rejects negative
			/// values.
			/// </summary>
			private int indentation;

			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public int GetIndentation()
			{
				return indentation;
			}
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public void SetIndentation(int value)
			{
				// The check runs before any field changes, so a rejected value leaves the
				// indentation and the buffer as they were.
				if (value < 0)
					throw new ArgumentException((string)OyeRLwPiJAjdLOenW1oO(426460));
				indentation = value;
				// The buffer is passed from position 0 for its full length and then receives one
				// space per level, e.g. a value of 4 passes ' ' four times.
				NcMJwQPiRmLjmqqEcKhh(indentBuffer, 0, dPItYrPiULFmHBmsXUex(indentBuffer));
				for (int count = 0; count < value; count++)
					PKFWYJPiBjhc0CoWm7wb(indentBuffer, ' ');
			}
			private bool enabled;

			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public bool GetEnabled()
			{
				return enabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public void SetEnabled(bool value)
			{
				enabled = value;
			}
			/// <summary>
			/// The only assignment shown is in Close, which sets it to Disposed.
			/// </summary>
			private fmO16G9ggh0pNZgbOww state;
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public fmO16G9ggh0pNZgbOww GetState()
			{
				return state;
			}
			private char delimiter;
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public char GetDelimiter()
			{
				return delimiter;
			}
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public void SetDelimiter(char value)
			{
				delimiter = value;
			}
			private char assignmentChar;
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public char GetAssignmentChar()
			{
				return assignmentChar;
			}
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public void SetAssignmentChar(char value)
			{
				assignmentChar = value;
			}
			/// <summary>
			/// The TextWriter given to the constructor, used by Close.
			/// </summary>
			private object writer;
			private object text;
			private object indentBuffer;
			/// <summary>
			/// Set only when the writer is a StreamWriter; otherwise it stays null.
			/// </summary>
			private object baseStream;
			private bool disposedValue;
			/// <summary>
			/// Returns null when the wrapped writer is not a StreamWriter.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)] [SpecialName] public Stream GetBaseStream()
			{
				return (Stream)baseStream;
			}
			[MethodImpl(MethodImplOptions.NoInlining)] public g1T3Rv9DLCrfQ9q77ls(TextWriter output)
			{
				// Defaults are ';' between items and '=' between name and value; the setters can
				// change both later.
				uu7xLEPiqZpFTidgfj0l();
				delimiter = ';';
				assignmentChar = '=';
				text = OyeRLwPiJAjdLOenW1oO(256792);
				// The indent buffer exists before this instance is passed to Lc0nOkPi3FWnCAbNtSgE,
				// while the writer is only assigned afterwards.
				indentBuffer = new StringBuilder();
				Lc0nOkPi3FWnCAbNtSgE(this);
				writer = output;
				// An as-cast, so any other TextWriter leaves baseStream null without throwing.
				StreamWriter streamWriter = output as StreamWriter;
				if (streamWriter != null)
					baseStream = eVp1HZPi0nEZNjVsmqGG(streamWriter);
			}
			[MethodImpl(MethodImplOptions.NoInlining)] public void Close()
			{
				// State becomes Disposed only after the writer helper returns, so if that helper
				// throws, the state is left unchanged.
				mKW94xPidW0hXBGRJ6dQ(writer);
				state = fmO16G9ggh0pNZgbOww.Disposed;
			}
		}
	}
}
