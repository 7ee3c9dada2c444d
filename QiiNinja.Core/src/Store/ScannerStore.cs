/*
 * Holds one scanner's subjects as StoreItems in a dictionary keyed by Description, and answers a
 * search by ranking every item against the term. The constructor adds what the scanner already
 * found. Update rescans and diffs by Description, adding new subjects and dropping vanished ones.
 * The static Watch method hooks FileSystemWatchers that run Update on every store. Their events
 * are marshalled to the form passed in, which puts updates on the thread that also handles keys
 * and searches.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using QiiNinja.Base;
using QiiNinja.Core.Ranking;

namespace QiiNinja.Core.Store
{
    /// <summary>
    /// The store of one scanner: its subjects as store items, keyed by their Description (for
    /// Core's subjects, the file they were found in).
    /// </summary>
    internal class ScannerStore : IStore
    {
        private IScanner m_Scanner;
        private IRankProvider m_RankProvider;
        private Dictionary<string, IStoreItem> m_Items = new Dictionary<string, IStoreItem>();

        public ScannerStore(IScanner scanner, IRankProvider rankProvider)
        {
            m_Scanner = scanner;
            m_RankProvider = rankProvider;
            StoreEnabled = true;
            foreach (ISubject subject in scanner.Items)
            {
                AddStoreItem(new StoreItem(subject));
            }
        }

        public void GetResults(string searchTerm, SortedDisplayItemList resultList)
        {
            // The tray menu toggles StoreEnabled. A disabled store contributes nothing, but it
            // keeps its items and is still updated.
            if (!StoreEnabled)
            {
                return;
            }
            foreach (IStoreItem item in m_Items.Values)
            {
                // AddRanked keeps only items whose rank is above zero. The cast holds because
                // StoreItem derives from SearchableObject.
                resultList.AddRanked((ISearchable)item, searchTerm, m_RankProvider);
            }
        }

        public string StoreCategory
        {
            get { return m_Scanner.Description; }
        }

        public string StoreName
        {
            get { return m_Scanner.Name; }
        }

        public bool StoreEnabled { get; set; }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public IStoreItem this[string index]
        {
            get { return m_Items[index]; }
            // The setter stores the item as given, without setting its Store or registering
            // actions as AddStoreItem does.
            set { m_Items[index] = value; }
        }

        public Dictionary<string, IStoreItem>.KeyCollection Keys
        {
            get { return m_Items.Keys; }
        }

        public void RemoveItem(IStoreItem item)
        {
            // Removal goes by Description; an item not in the dictionary leaves it unchanged.
            m_Items.Remove(item.Description);
        }

        public int AddStoreItem(IStoreItem item)
        {
            // Store must be set before RegisterParentActions, because that method reads
            // Store.StoreName for the Remove action's text.
            item.Store = this;
            item.RegisterActions();
            item.RegisterParentActions();
            // A second item with the same Description replaces the first. The return value is the
            // count afterwards.
            m_Items[item.Description] = item;
            return m_Items.Count;
        }

        /// <summary>
        /// Has the scanner look again, then adds the subjects it found anew and drops those gone.
        /// </summary>
        public void Update()
        {
            m_Scanner.Update();
            HashSet<string> found = new HashSet<string>();
            foreach (ISubject subject in m_Scanner.Items)
            {
                found.Add(subject.Description);
                // Items already present are kept as they are, so their actions and any references
                // the UI holds stay valid. Only unseen descriptions get new StoreItems.
                if (!m_Items.ContainsKey(subject.Description))
                {
                    AddStoreItem(new StoreItem(subject));
                }
            }
            // The values are copied first, since removing from a dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (IStoreItem item in new List<IStoreItem>(m_Items.Values))
            {
                if (!found.Contains(item.Description))
                {
                    RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// Watches the folders that exist, subfolders included, and updates every store when a file
        /// there is added, removed or renamed; the events run through synchronizingObject.
        /// </summary>
        public static List<FileSystemWatcher> Watch(string[] folders, List<IStore> stores, ISynchronizeInvoke synchronizingObject)
        {
            List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
            // One handler serves all watchers. Any event in any watched folder updates every
            // store, not just the store that scans that folder.
            FileSystemEventHandler changed = (sender, e) =>
            {
                foreach (ScannerStore store in stores)
                {
                    store.Update();
                }
            };
            foreach (string folder in folders)
            {
                if (Directory.Exists(folder))
                {
                    FileSystemWatcher watcher = new FileSystemWatcher(folder);
                    watcher.IncludeSubdirectories = true;
                    // With SynchronizingObject set, the watcher raises its events through that
                    // object's Invoke.
                    watcher.SynchronizingObject = synchronizingObject;
                    // Only creation, deletion and renaming are handled; a change to an existing
                    // file's contents fires no update.
                    watcher.Created += changed;
                    watcher.Deleted += changed;
                    // Renamed takes a RenamedEventHandler, so the shared handler is wrapped.
                    // RenamedEventArgs derives from FileSystemEventArgs.
                    watcher.Renamed += (sender, e) => changed(sender, e);
                    watcher.EnableRaisingEvents = true;
                    watchers.Add(watcher);
                }
            }
            // The watchers stay active only while referenced; Program holds the list with
            // GC.KeepAlive until Application.Run returns.
            return watchers;
        }
    }
}
