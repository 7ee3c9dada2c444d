using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QiiNinja.Base;
using QiiNinja.Core.Ranking;
using QiiNinja.Core.Store;
using QiiNinja.Core.UI;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core
{
    internal static class Program
    {
        /// <summary>
        /// Starts QiiNinja hidden, with its tray icon and hotkey. The first argument, if any, is the
        /// attribute that picks the action Enter runs.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            LimitSingleInstance singleInstance = new LimitSingleInstance("QiiNinja");
            if (singleInstance.IsAnotherInstanceRunning())
            {
                return;
            }
            if (args.Length > 0)
            {
                ApplicationEnvironment.ActionAttribute = args[0];
            }
            List<IStore> stores = LoadStores(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            frmHidden.GetInstance().Attach(new UIManager(new frmLauncher(), stores));
            Hotkey.RegisterHotkeyAtStartup();
            ApplicationEnvironment.Settings.Save();
            string[] watchedFolders = { ShellUtils.folderStartMenu, ShellUtils.folderCommonStartMenu, ShellUtils.folderFavorites, ShellUtils.folderCommonFavorites };
            List<FileSystemWatcher> watchers = ScannerStore.Watch(watchedFolders, stores, frmHidden.GetInstance());
            Application.Run();
            GC.KeepAlive(watchers);
            GC.KeepAlive(singleInstance);
        }

        /// <summary>
        /// One store for each scanner that the IModule classes of this assembly and of the
        /// assemblies in folder name. An assembly that can't be read is passed over.
        /// </summary>
        internal static List<IStore> LoadStores(string folder)
        {
            List<Type> types = new List<Type>(Assembly.GetExecutingAssembly().GetTypes());
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    types.AddRange(Assembly.LoadFrom(file).GetTypes());
                }
                catch (Exception)
                {
                }
            }
            List<IStore> stores = new List<IStore>();
            foreach (Type type in types)
            {
                if (typeof(IModule).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    foreach (Type scannerType in ((IModule)Activator.CreateInstance(type)).ImplementedTypeList())
                    {
                        if (typeof(IScanner).IsAssignableFrom(scannerType))
                        {
                            stores.Add(new ScannerStore((IScanner)Activator.CreateInstance(scannerType), new AbbreviationRankProvider()));
                        }
                    }
                }
            }
            return stores;
        }
    }
}
