/*
 * Exercises the launcher, UIManager, stores, ranking, hotkey, tray menu, single-instance check and
 * folder watching, wired together as Program wires them, against a scratch home folder. The static
 * constructor builds that folder once and points HOME, XDG_DATA_HOME, EXPLORER_LOG and PATH at it
 * for the whole process, so every test shares those settings. Shortcuts are made as symbolic
 * links, which Shell32.FolderItem resolves with readlink. PluginModule and PluginScanner supply an
 * extra store from this assembly, which the "ninja" search shows Program.LoadStores(Folder) picks
 * up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using QiiNinja.Base;
using QiiNinja.Core;
using QiiNinja.Core.Ranking;
using QiiNinja.Core.Scanners;
using QiiNinja.Core.Store;
using QiiNinja.Core.UI;
using QiiNinja.Core.Utils;
using Xunit;

namespace QiiNinja.Tests
{
    /// <summary>
    /// What QiiNinja does, through the classes as Program joins them, on a scratch HOME holding a
    /// "Start Menu" and "Favorites". Needs an X display (xvfb-run) and xdotool.
    /// </summary>
    public class QiiNinjaTests
    {
        /// <summary>
        /// A fresh GUID per run keeps separate runs from sharing or clobbering each other's files.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "qiininja-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Folder holding the test assembly and QiiNinja.exe; it is put first on PATH so commands
        /// placed there are found before the system's own.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        [DllImport("libc")]
        private static extern int chmod(string path, int mode);

        /// <summary>
        /// Runs once before any test, and the environment variables it sets apply to the whole test
        /// process.
        /// </summary>
        static QiiNinjaTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Start Menu", "Sub"));
            Directory.CreateDirectory(Path.Combine(Root, "Favorites"));
            Directory.CreateDirectory(Path.Combine(Root, "Plugin"));
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            // The reveal tests wait for this log and look in it for the "/select," argument.
            Environment.SetEnvironmentVariable("EXPLORER_LOG", Path.Combine(Root, "explorer.log"));
            Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            // When calc.sh runs it creates calc-ran, which the Enter test waits for as proof the
            // program was launched.
            File.WriteAllText(Path.Combine(Root, "calc.sh"), "#!/bin/sh\ntouch '" + Root + "/calc-ran'\n");
            chmod(Path.Combine(Root, "calc.sh"), 493);
            foreach (string name in new[] { "Notepad", "Network Places", "Paint" })
            {
                // Notepad, Network Places and Paint are top-level links to /bin/true; Calculator
                // sits in Sub so searches show that subfolders are scanned, and it points at
                // calc.sh so launching it leaves a trace.
                symlink("/bin/true", Path.Combine(Root, "Start Menu", name + ".lnk"));
            }
            symlink(Path.Combine(Root, "calc.sh"), Path.Combine(Root, "Start Menu", "Sub", "Calculator.lnk"));
            File.WriteAllText(Path.Combine(Root, "Favorites", "Search.url"), "[InternetShortcut]\nURL=http://localhost/\n");
            // An empty file, not a link, in a folder that only PluginScanner reads, so it can only
            // come from the plugin store.
            File.WriteAllText(Path.Combine(Root, "Plugin", "Ninja Plugin.lnk"), "");
        }

        /// <summary>
        /// Replaces the whole search key instead of appending, then searches the way one typed
        /// character would.
        /// </summary>
        private static void Type(frmLauncher launcher, string text)
        {
            launcher.CurrentDisplaySlot.SearchKey = text;
            launcher.TextEntryAction();
        }

        private static string[] Names(IUIDisplaySlot slot)
        {
            return slot.DisplayItems.Items.Select(item => item.Name).ToArray();
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds, calling DoEvents so window messages such as the
        /// hotkey are handled meanwhile; the last assert makes a timeout fail the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void RankingKeepsOrderIgnoresCaseAndPrefersPrefixThenWordStarts()
        {
            AbbreviationRankProvider ranking = new AbbreviationRankProvider();
            MutableIndexSet hitMask = new MutableIndexSet();
            // Letters must occur in order: "ap" has an 'a' but no 'p' after it in "Paint", so the
            // rank is 0.
            Assert.Equal(0, ranking.CalculateRank("Paint", "ap"));
            Assert.Equal(0, ranking.CalculateRank("Paint", "zzz", hitMask));
            // A failed match leaves the hit mask empty.
            Assert.Empty(hitMask);
            Assert.Equal(ranking.CalculateRank("Paint", "pa"), ranking.CalculateRank("PAINT", "Pa"));
            double prefix = ranking.CalculateRank("Places", "pl");
            double wordStart = ranking.CalculateRank("Network Places", "pl", hitMask);
            // The mask holds indexes of the matched characters: in "Network Places" the 'P' is at
            // 8 and the 'l' at 9.
            Assert.Equal(new[] { 8, 9 }, hitMask);
            double scattered = ranking.CalculateRank("Sample", "pl");
            Assert.True(prefix > wordStart && wordStart > scattered && scattered > 0);
            // A capital inside a word counts as a word start, so "NetworkPlaces" beats the
            // scattered match in "Peoples".
            Assert.True(ranking.CalculateRank("NetworkPlaces", "pl") > ranking.CalculateRank("Peoples", "pl"));
            ranking.CalculateRank("Paint", "pt", hitMask);
            // Each call replaces the mask instead of adding to it: {8, 9} becomes {0, 4}, the 'P'
            // and 't' of "Paint".
            Assert.Equal(new[] { 0, 4 }, hitMask);
        }

        [Fact]
        public void SecondCopyEndsAtOnce()
        {
            LimitSingleInstance first = new LimitSingleInstance("QiiNinja");
            // While first exists, a second instance with the same name sees the first.
            Assert.True(new LimitSingleInstance("QiiNinja").IsAnotherInstanceRunning());
            // The path is quoted in case Folder contains spaces; the copy must exit within 30
            // seconds on its own.
            Process copy = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "QiiNinja.exe") + "\"") { UseShellExecute = false });
            Assert.True(copy.WaitForExit(30000));
            // Keeps first reachable until the copy has exited.
            GC.KeepAlive(first);
        }

        [Fact]
        public void HotkeyTogglesLauncherAndTrayMenuAndDialogChangeIt()
        {
            // With nothing stored, Settings.HotKey throws, which makes RegisterHotkeyAtStartup
            // store its fallback, Ctrl+Space, as checked below.
            ApplicationEnvironment.Settings.StoredHotKey = null;
            frmLauncher launcher = new frmLauncher();
            List<IStore> stores = Program.LoadStores(Folder);
            // The hidden form now routes hotkey and tray actions to this UIManager and launcher.
            frmHidden.GetInstance().Attach(new UIManager(launcher, stores));
            Hotkey.RegisterHotkeyAtStartup();
            Assert.Equal(Keys.Control | Keys.Space, ApplicationEnvironment.Settings.HotKey);
            // xdotool sends a real key press through the X server; WaitFor pumps messages until
            // the launcher is shown.
            Process.Start("xdotool", "key ctrl+space").WaitForExit();
            WaitFor(() => launcher.Visible);

            Menu.MenuItemCollection menu = frmHidden.GetInstance().m_NotifyIcon.ContextMenu.MenuItems;
            // The tray menu lists one entry per store, in the order LoadStores returns them,
            // followed by a separator, "Hotkey..." and "Exit".
            Assert.Equal(stores.Select(store => store.StoreName).Concat(new[] { "-", "Hotkey...", "Exit" }), menu.Cast<MenuItem>().Select(item => item.Text));
            Assert.True(menu[0].Checked);
            menu[0].PerformClick();
            // Clicking a store's entry both unchecks it and disables the store.
            Assert.False(menu[0].Checked || stores[0].StoreEnabled);

            frmHotkey dialog = new frmHotkey();
            dialog.Show();
            // F9 goes through the dialog's key preprocessing as if typed; closing with OK then
            // stores it as the hotkey.
            Message key = Message.Create(dialog.Handle, 0x0100, (IntPtr)Keys.F9, IntPtr.Zero);
            dialog.PreProcessMessage(ref key);
            dialog.DialogResult = DialogResult.OK;
            dialog.Close();
            Assert.Equal(Keys.F9, ApplicationEnvironment.Settings.HotKey);
            Assert.True(Hotkey.ReleaseHotkeyTemporarly());
        }

        [Fact]
        public void SearchRanksGatheredStoresInFirstSlot()
        {
            frmLauncher launcher = new frmLauncher();
            List<IStore> stores = Program.LoadStores(Folder);
            UIManager manager = new UIManager(launcher, stores);
            IUIDisplaySlot slot = launcher.CurrentDisplaySlot;
            Type(launcher, "pa");
            // "Paint" comes first because "pa" is its prefix; its hit mask covers indexes 0 and 1.
            Assert.Equal(new[] { "Paint", "Notepad", "Network Places" }, Names(slot));
            Assert.Equal(new[] { 0, 1 }, slot.HitMask);
            manager.ProcessKey(Keys.Down);
            Assert.Equal("Notepad", slot.DisplayText);
            manager.ProcessKey(Keys.Up);
            Assert.Equal("Paint", slot.DisplayText);
            // Backspace drops the last character, leaving "p" of "pa".
            manager.ProcessKey(Keys.Back);
            Assert.Equal("p", slot.SearchKey);
            // Escape clears the search, so the list empties too.
            manager.ProcessKey(Keys.Escape);
            Assert.False(slot.IsInSearchMode);
            Assert.Empty(Names(slot));
            Type(launcher, "calc");
            Assert.Equal(new[] { "Calculator" }, Names(slot));
            Type(launcher, "ninja");
            Assert.Equal("Ninja Plugin", Names(slot).First());
            Type(launcher, "zzz");
            Assert.Empty(Names(slot));
            // A file that does not exist gives no image instead of throwing.
            Assert.Null(ShellUtils.LoadImageForFile(Path.Combine(Root, "missing.lnk")));
            // With Start Menu disabled, only the Favorites item "Search" still matches "s".
            stores.Find(store => store.StoreName == "Start Menu").StoreEnabled = false;
            Type(launcher, "s");
            Assert.Equal(new[] { "Search" }, Names(slot));
        }

        [Fact]
        public void EnterRunsDefaultOrAttributedActionAndTabListsActions()
        {
            frmLauncher launcher = new frmLauncher();
            UIManager manager = new UIManager(launcher, Program.LoadStores(Folder));
            IUIDisplaySlot first = launcher.CurrentDisplaySlot;
            Type(launcher, "calc");
            // Enter runs the default action, launching Calculator's target, calc.sh.
            manager.ProcessKey(Keys.Enter);
            WaitFor(() => File.Exists(Path.Combine(Root, "calc-ran")));

            Type(launcher, "calc");
            // Tab moves to the action slot, which lists the selected item's actions with "Open"
            // preselected.
            manager.ProcessKey(Keys.Tab);
            IUIDisplaySlot actions = launcher.CurrentDisplaySlot;
            Assert.Equal(new[] { "Open", "Reveal", "Remove" }, Names(actions));
            Assert.Equal("Open", actions.DisplayText);
            // Typing in the action slot searches among the actions.
            Type(launcher, "rev");
            Assert.Equal("Reveal", actions.DisplayText);
            manager.ProcessKey(Keys.Enter);
            string log = Path.Combine(Root, "explorer.log");
            // Reveal passes the link's target, calc.sh, not the link itself, after "/select,".
            WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("/select," + Path.Combine(Root, "calc.sh")));
            File.Delete(log);

            launcher.ActivateUISlot(0);
            // With "/reveal" as the start-up attribute, Enter runs Reveal instead of the default
            // action; it is reset so later searches use the default again.
            ApplicationEnvironment.ActionAttribute = "/reveal";
            Type(launcher, "calc");
            manager.ProcessKey(Keys.Enter);
            ApplicationEnvironment.ActionAttribute = null;
            WaitFor(() => File.Exists(log));

            Type(launcher, "calc");
            manager.ProcessKey(Keys.Tab);
            // Backspace in the action slot returns to the first slot.
            manager.ProcessKey(Keys.Back);
            Assert.Same(first, launcher.CurrentDisplaySlot);
            manager.ProcessKey(Keys.Tab);
            Type(launcher, "remove");
            manager.ProcessKey(Keys.Enter);
            launcher.ActivateUISlot(0);
            Type(launcher, "calc");
            // After Remove, Calculator no longer turns up for "calc".
            Assert.Empty(Names(first));
            manager.ProcessKey(Keys.Tab);
            // With no item selected, Tab stays in the first slot.
            Assert.Same(first, launcher.CurrentDisplaySlot);
        }

        [Fact]
        public void WatchedFolderAddsAndDropsShortcuts()
        {
            string folder = Path.Combine(Root, "Watched");
            Directory.CreateDirectory(folder);
            ScannerStore store = new ScannerStore(new FolderScanner("Watched", "*.lnk", folder), new AbbreviationRankProvider());
            // Watches the new folder and feeds changes to the given stores.
            List<FileSystemWatcher> watchers = ScannerStore.Watch(new[] { folder }, new List<IStore> { store }, null);
            string link = Path.Combine(folder, "Editor.lnk");
            symlink("/bin/true", link);
            WaitFor(() => store.Count == 1);
            // The store is keyed by each shortcut's full path.
            Assert.Equal(link, store.Keys.Single());
            File.Delete(link);
            WaitFor(() => store.Count == 0);
            // Keeps the watchers reachable so their events keep arriving until the test ends.
            GC.KeepAlive(watchers);
        }
    }

    /// <summary>
    /// Module from this assembly whose listed type, PluginScanner, becomes an extra store.
    /// </summary>
    internal class PluginModule : IModule
    {
        public Type[] ImplementedTypeList()
        {
            return new[] { typeof(PluginScanner) };
        }

        public string Name
        {
            get { return "Plugin"; }
        }

        public string Description
        {
            get { return "A module of another assembly"; }
        }

        public string Icon { get; set; }
    }

    internal class PluginScanner : FolderScanner
    {
        /// <summary>
        /// Reads HOME when constructed, so it scans the Plugin folder under the scratch home set up
        /// above.
        /// </summary>
        public PluginScanner() : base("Plugin", "*.lnk", Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Plugin"))
        {
        }
    }
}
