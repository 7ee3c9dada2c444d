using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using System.IO;

namespace QiiNinja.Core.Utils
{
    /// <summary>
    /// Static shell helpers; the static constructor resolves the shell object and the folder paths
    /// once, on first use of the class.
    /// </summary>
    public class ShellUtils
    {
        private static Shell32.Shell shell;
        internal static string folderStartMenu;
        internal static string folderCommonStartMenu;
        internal static string folderFavorites;
        internal static string folderCommonFavorites;
        private static string folderSystem;
        private static Shell32.Folder desktopFolder;

        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

        static ShellUtils()
        {
            shell = new Shell32.ShellClass();
            // The desktop root is the namespace that ParseName in GetFolderItemFromFile resolves
            // full paths against.
            desktopFolder = shell.NameSpace((int)ShellFolderSpecialConstants.ssfDESKTOP);
            folderStartMenu = GetSpecialFolder(ShellFolderSpecialConstants.ssfSTARTMENU);
            folderCommonStartMenu = GetSpecialFolder(ShellFolderSpecialConstants.ssfCOMMONSTARTMENU);
            folderSystem = GetSpecialFolder(ShellFolderSpecialConstants.ssfSYSTEM);
            folderFavorites = GetSpecialFolder(ShellFolderSpecialConstants.ssfFAVORITES);
            folderCommonFavorites = GetSpecialFolder(ShellFolderSpecialConstants.ssfCOMMONFAVORITES);
        }

        /// <summary>
        /// Returns an empty string when the call fails, because its result code is ignored and the
        /// buffer is left empty.
        /// </summary>
        public static string GetSpecialFolder(ShellFolderSpecialConstants folder)
        {
            // 260 characters is the classic MAX_PATH, the buffer size SHGetFolderPath expects.
            StringBuilder path = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, path);
            return path.ToString();
        }

        public static Shell32.Folder ShellNamespace(object vDir)
        {
            return shell.NameSpace(vDir);
        }

        public static Shell32.Shell Shell()
        {
            return shell;
        }

        /// <summary>
        /// Returns null when the shell gives no info for the path; otherwise the Icon is a copy that
        /// owns its handle, and the one the shell returned is destroyed.
        /// </summary>
        public static Icon LoadImage(string path)
        {
            IntPtr result;
            SHFILEINFO shinfo = new SHFILEINFO();
            result = Win32.SHGetFileInfo(path, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON);
            if (result == IntPtr.Zero)
            {
                return null;
            }
            Icon icon = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
            Win32.DestroyIcon(shinfo.hIcon);
            return icon;
        }

        /// <summary>
        /// The same lookup as LoadImage; the path may be a parsing name such as a Control Panel
        /// item's, passed as a string, not as an item ID list.
        /// </summary>
        public static Icon LoadImageForControlPanel(string path)
        {
            return LoadImage(path);
        }

        /// <summary>
        /// The same lookup as LoadImage: null when the shell gives no info for the path.
        /// </summary>
        public static Icon LoadImageForFile(string path)
        {
            return LoadImage(path);
        }

        /// <summary>
        /// File system items are started by path; virtual items such as Control Panel entries run
        /// their first verb, which is usually the default one.
        /// </summary>
        public static void LaunchFolderItem(Shell32.FolderItem fItem)
        {
            if (fItem.IsFileSystem)
            {
                Process.Start(fItem.Path);
                return;
            }
            Shell32.FolderItemVerbs verbs = fItem.Verbs();
            // Items with no verbs are silently left alone.
            if (verbs.Count > 0)
            {
                verbs.Item(0).DoIt();
            }
        }

        /// <summary>
        /// For a shortcut, returns the target path; if resolving the link throws, the item's own
        /// path is returned instead.
        /// </summary>
        public static string GetFolderItemPath(Shell32.FolderItem fItem)
        {
            string path = fItem.Path;
            try
            {
                if (fItem.IsLink)
                {
                    Shell32.ShellLinkObject link = (Shell32.ShellLinkObject)fItem.GetLink;
                    path = link.Path;
                }
            }
            catch (Exception)
            {
            }
            return path;
        }

        /// <summary>
        /// Opens Explorer with the shortcut's target selected; items that are not links are
        /// ignored.
        /// </summary>
        internal static void RevealFolderItem(Shell32.FolderItem folderItem)
        {
            if (folderItem.IsLink)
            {
                string path = GetFolderItemPath(folderItem);
                // The path is quoted so that spaces do not split the /select argument.
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
            }
        }

        /// <summary>
        /// Recursive walk: matching files of every subfolder are appended to folderItems as shell
        /// items; any unreadable folder throws out of the whole walk.
        /// </summary>
        internal static void WalkFolder(string folder, ArrayList folderItems, string searchPattern)
        {
            string[] files = Directory.GetFiles(folder, searchPattern);
            string[] directories = Directory.GetDirectories(folder);
            foreach (string file in files)
            {
                folderItems.Add(GetFolderItemFromFile(file));
            }
            foreach (string directory in directories)
            {
                WalkFolder(directory, folderItems, searchPattern);
            }
        }

        public static Shell32.FolderItem GetFolderItemFromFile(string fileName)
        {
            return desktopFolder.ParseName(fileName);
        }
    }

    /// <summary>
    /// Layout must match the native SHFILEINFO, including the fixed 260 and 80 character buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public IntPtr iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    public enum ShowCommands : int
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_NORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_SHOWMAXIMIZED = 3,
        SW_MAXIMIZE = 3,
        SW_SHOWNOACTIVATE = 4,
        SW_SHOW = 5,
        SW_MINIMIZE = 6,
        SW_SHOWMINNOACTIVE = 7,
        SW_SHOWNA = 8,
        SW_RESTORE = 9,
        SW_SHOWDEFAULT = 10,
        SW_FORCEMINIMIZE = 11,
        SW_MAX = 11
    }

    public class Win32
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern UInt32 FormatMessage(
         UInt32 dwFlags,
         IntPtr lpSource,
         UInt32 dwMessageId,
         UInt32 dwLanguageId,
         ref IntPtr lpBuffer,
         UInt32 nSize,
         IntPtr pArguments);

        public const uint SHGFI_ICON = 0x000000100;
        /// <summary>
        /// Value 0, so passing SHGFI_ICON alone yields the large icon.
        /// </summary>
        public const uint SHGFI_LARGEICON = 0x000000000;      // 'Large icon
        public const uint SHGFI_SMALLICON = 0x000000001;
        public const uint SHGFI_PIDL = 0x000000008;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath,
                                                    uint dwFileAttributes,
                                                    ref SHFILEINFO psfi,
                                                    uint cbSizeFileInfo,
                                                    uint uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ShellExecute(
                                                  IntPtr hwnd,
                                                  string lpOperation,
                                                  string lpFile,
                                                  string lpParameters,
                                                  string lpDirectory,
                                                  ShowCommands nShowCmd
                                                );

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }

    public enum ShellFolderSpecialConstants
    {
        ssfALTSTARTUP = 29,
        ssfAPPDATA = 26, // This macro is equivalent to passing the CSIDL_APPDATA constant in the nFolder parameter of 
        // SHGetFolderLocation. Version 5.0
        // Denotes the file system directory that serves as a common repository for application-specific data.
        // A typical path is C:\Documents and Settings\username\Application Data

        ssfBITBUCKET = 10, //This macro is equivalent to passing the CSIDL_BITBUCKET constant in the nFolder parameter of
        // SHGetFolderLocation. Version 4.71.
        //Denotes the virtual folder that contains the objects in the user's Recycle Bin.

        ssfCOMMONALTSTARTUP = 30,
        ssfCOMMONAPPDATA = 35, //This macro is equivalent to passing the CSIDL_COMMON_APPDATA constant in the nFolder 
        //parameter of SHGetFolderLocation. Version 5.0.

        ssfCOMMONDESKTOPDIR = 25, //This macro is equivalent to passing the CSIDL_COMMON_DESKTOPDIRECTORY constant in the 
        //nFolder parameter of SHGetFolderLocation. Version 5.0 in NT. This will work only for NT, Windows 2000/XP.
        //Denotes the file system directory that contains files and folders that appear on the desktop for all users. 
        //A typical path is C:\Documents and Settings\All Users\Desktop.

        ssfCOMMONFAVORITES = 31, //This macro is equivalent to passing the CSIDL_COMMON_FAVORITES constant in the 
        //nFolder parameter of SHGetFolderLocation. Version 5.0.
        //Denotes the file system directory that serves as a common repository for the user's favorite items. 

        ssfCOMMONPROGRAMS = 23, //This macro is equivalent to passing the CSIDL_COMMON_PROGRAMS constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 5.0.
        //Denotes the file system directory that contains the directories for the common program groups that appear on the Start 
        //menu for all users. A typical path is C:\Documents and Settings\All Users\Start Menu\Programs.

        ssfCOMMONSTARTMENU = 22, //This macro is equivalent to passing the CSIDL_COMMON_STARTMENU constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 5.0.

        ssfCOMMONSTARTUP = 24, // This macro is equivalent to passing the CSIDL_COMMON_STARTUP constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 5.0.
        //Denotes the file system directory that contains the programs that appear in the Startup folder for all users. A typical path 
        // is C:\Documents and Settings\All Users\Start Menu\Programs\Startup.

        ssfCONTROLS = 3, //This macro is equivalent to passing the CSIDL_CONTROLS constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.

        ssfCOOKIES = 33, // The file system directory that serves as a common repository for Internet cookies.

        ssfDESKTOP = 0, // The virtual folder that represents the Windows desktop.

        ssfDESKTOPDIRECTORY = 16, //This macro is equivalent to passing the CSIDL_DESKTOPDIRECTORY constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //Denotes the file system directory used to physically store file objects on the desktop (not to be confused with the desktop folder 
        //itself). A typical path is C:\Documents and Settings\username\Desktop.

        ssfDRIVES = 17, // This macro is equivalent to passing the CSIDL_DRIVES constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.

        ssfFAVORITES = 6, // This macro is equivalent to passing the CSIDL_FAVORITES constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71
        //Denotes the file system directory that serves as a common repository for the user's favorite items. A typical path is C:\Documents and Settings
        //\username\Favorites.

        ssfFONTS = 20, // This macro is equivalent to passing the CSIDL_FONTS constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71

        ssfHISTORY = 34, // The file system directory that serves as a common repository for Internet history items.

        ssfINTERNETCACHE = 32, //The file system directory that serves as a common repository for temporary Internet files. A typical path is C:\Documents 
        //and Settings\username\Local Settings\Temporary Internet Files.

        ssfLOCALAPPDATA = 28, //This macro is equivalent to passing the CSIDL_LOCAL_APPDATA constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 5.0.
        //Denotes the file system directory that serves as a data repository for local (nonroaming) applications. A typical path is C:\Documents and 
        //Settings\username\Local Settings\Application Data.

        ssfMYPICTURES = 39,

        ssfNETHOOD = 19, //This macro is equivalent to passing the CSIDL_NETHOOD constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //Denotes the file system directory containing objects that appear in the network neighborhood. A typical 
        //path is C:\Documents and Settings\username\NetHood.

        ssfNETWORK = 18, //This macro is equivalent to passing the CSIDL_NETWORK constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //A virtual folder representing Network Neighborhood, the root of the network namespace hierarchy.

        ssfPERSONAL = 5, //This macro is equivalent to passing the CSIDL_PERSONAL constant in the nFolder 
        //parameter of SHGetFolderLocation. Version 4.71.
        // The file system directory used to physically store a user's common repository of documents. A typical path is 
        // C:\Documents and Settings\username\My Documents.

        ssfPRINTERS = 4, //This macro is equivalent to passing the CSIDL_PRINTERS constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //A virtual folder containing installed printers.

        ssfPRINTHOOD = 27, //This macro is equivalent to passing the CSIDL_PRINTHOOD constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 5.0.
        //The file system directory that serves as a common repository for printer links. A typical path is C:\Documents 
        //and Settings\username\PrintHood.

        ssfPROFILE = 40, //The user's profile folder. A typical path is C:\Documents and Settings\username. 

        ssfPROGRAMFILES = 38, //The Program Files folder. A typical path is C:\Program Files.

        ssfPROGRAMS = 2, //This macro is equivalent to passing the CSIDL_PROGRAMS constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory that contains the user's program groups (which are themselves file system directories).
        //A typical path is C:\Documents and Settings\username\Start Menu\Programs.

        ssfRECENT = 8, //This macro is equivalent to passing the CSIDL_RECENT constant in the nFolder parameter  of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory that contains the user's most recently used documents. A typical path is 
        //C:\Documents and Settings\username\Recent.

        ssfSENDTO = 9, //This macro is equivalent to passing the CSIDL_SENDTO constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory that contains Send To menu items. A typical path is C:\Documents and Settings\username\SendTo.

        ssfSTARTMENU = 11, //This macro is equivalent to passing the CSIDL_STARTMENU constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory containing Start menu items. A typical path is C:\Documents and Settings\username\Start Menu.

        ssfSTARTUP = 7, //This macro is equivalent to passing the CSIDL_STARTUP constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory that corresponds to the user's Startup program group. The system starts these programs whenever 
        //a user logs on. A typical path is C:\Documents and Settings\username\Start Menu\Programs\Startup.

        ssfSYSTEM = 37, //The Windows System folder. A typical path is C:\WINDOWS\SYSTEM32.

        ssfTEMPLATES = 21, //This macro is equivalent to passing the CSIDL_TEMPLATES constant in the nFolder parameter of 
        //SHGetFolderLocation. Version 4.71.
        //The file system directory that serves as a common repository for document templates. A typical path is 
        //C:\Documents and Settings\username\Templates.

        ssfWINDOWS = 36 //The Windows directory or SYSROOT. This corresponds to the %windir% or %SYSTEMROOT% environment variables. 
        //A typical path is C:\WINDOWS.
    }
}
