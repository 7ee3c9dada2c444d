/*
 * Turns one shell folder item found by a scanner into a subject. Its name is the file name without
 * extension and its description is the item's path. It offers two actions, Open and Reveal, and
 * each hands the wrapped item back to ShellUtils.
 */
using System.Collections.Generic;
using System.IO;
using QiiNinja.Base;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.Scanners
{
    /// <summary>
    /// A shortcut or favourite found in a scanned folder, which the shell opens or reveals.
    /// </summary>
    internal class FolderItemSubject : IApplicationSubject
    {
        private Shell32.FolderItem m_FolderItem;

        public FolderItemSubject(Shell32.FolderItem folderItem)
        {
            m_FolderItem = folderItem;
            // The icon starts as the item's path. UIDisplaySlot later loads the picture from this
            // string through ShellUtils.LoadImage.
            Icon = folderItem.Path;
        }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(m_FolderItem.Path); }
        }

        public string Description
        {
            // ScannerStore keys its items by this path, so a rescan finds the same entry again,
            // and two items with one path would share an entry.
            get { return m_FolderItem.Path; }
        }

        public string Icon { get; set; }

        public string Executable
        {
            get { return ShellUtils.GetFolderItemPath(m_FolderItem); }
        }

        public List<IAction> GetListOfActions()
        {
            // Executable is read once here, when the actions are built, so the descriptions keep
            // the path as it was then.
            GeneralAction reveal = new GeneralAction("Reveal", "Shows " + Executable + " in its folder", null, false, true, subject => ShellUtils.RevealFolderItem(m_FolderItem), typeof(IApplicationSubject));
            // StoreItem.ExecuteDefaultAction compares this value with the first argument QiiNinja
            // was started with.
            reveal.ActionAttribute = "/reveal";
            return new List<IAction>
            {
                new GeneralAction("Open", "Opens " + Executable, null, true, false, subject => ShellUtils.LaunchFolderItem(m_FolderItem), typeof(IApplicationSubject)),
                reveal
            };
        }
    }
}
