using System.Drawing;
using System.Windows.Forms;
using QiiNinja.Core.Store;

namespace QiiNinja.Core.UI
{
    /// <summary>
    /// The form that is never shown: it owns the hotkey's window handle, receives WM_HOTKEY and
    /// holds the tray icon.
    /// </summary>
    public class frmHidden : Form
    {
        private const int WM_HOTKEY = 0x0312;
        private static frmHidden m_Instance;
        internal NotifyIcon m_NotifyIcon = new NotifyIcon();
        private UIManager m_Manager;

        public static frmHidden GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new frmHidden();
            }
            return m_Instance;
        }

        /// <summary>
        /// Shows the tray icon: a click toggles the launcher; its menu switches the stores, changes
        /// the hotkey and exits.
        /// </summary>
        internal void Attach(UIManager manager)
        {
            m_Manager = manager;
            ContextMenu menu = new ContextMenu();
            foreach (IStore store in manager.Stores)
            {
                MenuItem storeItem = menu.MenuItems.Add(store.StoreName, (sender, e) =>
                {
                    store.StoreEnabled = !store.StoreEnabled;
                    ((MenuItem)sender).Checked = store.StoreEnabled;
                });
                storeItem.Checked = store.StoreEnabled;
            }
            menu.MenuItems.Add("-");
            // Opened once the menu has closed: a dialog run from the menu's own click ends at once.
            menu.MenuItems.Add("Hotkey...", (sender, e) => BeginInvoke(new MethodInvoker(() => new frmHotkey().ShowDialog())));
            menu.MenuItems.Add("Exit", (sender, e) =>
            {
                m_NotifyIcon.Visible = false;
                Application.Exit();
            });
            m_NotifyIcon.ContextMenu = menu;
            m_NotifyIcon.Icon = SystemIcons.Application;
            m_NotifyIcon.Text = "QiiNinja";
            m_NotifyIcon.MouseClick += (sender, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    m_Manager.ShowHide(ShowHideReason.NotifyIcon);
                }
            };
            m_NotifyIcon.Visible = true;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY)
            {
                m_Manager.ShowHide(ShowHideReason.Hotkey);
            }
            base.WndProc(ref m);
        }
    }
}
