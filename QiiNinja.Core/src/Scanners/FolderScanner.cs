/*
 * Lists the files that match a pattern in some shell folders and their subfolders, and turns each
 * into a FolderItemSubject. Two subclasses fix the folders and patterns: .lnk files in the Start
 * Menus and .url files in the Favorites. CoreModule names both, so Program.LoadStores builds a
 * ScannerStore for each. Update rebuilds the item list; the constructor runs it, and later
 * ScannerStore.Update runs it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QiiNinja.Base;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.Scanners
{
    /// <summary>
    /// Finds the files matching a pattern in some folders and their subfolders, passing over the
    /// folders that don't exist.
    /// </summary>
    internal class FolderScanner : IScanner
    {
        private string m_Name;
        private string m_SearchPattern;
        private string[] m_Folders;
        private List<ISubject> m_Items;

        public FolderScanner(string name, string searchPattern, params string[] folders)
        {
            m_Name = name;
            m_SearchPattern = searchPattern;
            m_Folders = folders;
            // Items must be filled before ScannerStore's constructor reads it.
            Update();
        }

        public List<ISubject> Items
        {
            get { return m_Items; }
        }

        public void Update()
        {
            ArrayList folderItems = new ArrayList();
            foreach (string folder in m_Folders)
            {
                // A folder that is absent, such as a missing common Favorites folder, is skipped
                // rather than walked.
                if (Directory.Exists(folder))
                {
                    ShellUtils.WalkFolder(folder, folderItems, m_SearchPattern);
                }
            }
            List<ISubject> items = new List<ISubject>();
            foreach (Shell32.FolderItem folderItem in folderItems)
            {
                items.Add(new FolderItemSubject(folderItem));
            }
            // The new list is swapped in whole, so a caller holding the previous Items list keeps
            // it unchanged.
            m_Items = items;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string Description
        {
            // For the Start Menu scanner this gives "*.lnk in " followed by both folder paths,
            // comma-separated. ScannerStore shows it as the store's category.
            get { return m_SearchPattern + " in " + string.Join(", ", m_Folders); }
        }

        public string Icon { get; set; }
    }

    internal class StartMenuScanner : FolderScanner
    {
        public StartMenuScanner() : base("Start Menu", "*.lnk", ShellUtils.folderStartMenu, ShellUtils.folderCommonStartMenu)
        {
        }
    }

    internal class FavoritesScanner : FolderScanner
    {
        public FavoritesScanner() : base("Favorites", "*.url", ShellUtils.folderFavorites, ShellUtils.folderCommonFavorites)
        {
        }
    }

    /// <summary>
    /// Core's own module: the scanners of the Start Menu and of the Favorites.
    /// </summary>
    internal class CoreModule : IModule
    {
        public Type[] ImplementedTypeList()
        {
            // Program.LoadStores creates each listed type through Activator with no arguments, so
            // each needs a parameterless constructor.
            return new Type[] { typeof(StartMenuScanner), typeof(FavoritesScanner) };
        }

        public string Name
        {
            get { return "QiiNinja Core"; }
        }

        public string Description
        {
            get { return "The Start Menu and the Favorites"; }
        }

        public string Icon { get; set; }
    }
}
