/*
 * Shows a borderless, topmost launcher holding two display slots side by side: slot 0 for
 * searching and slot 1, visible only while it is active, for actions. Keys reach the registered
 * UIManager through ProcessCmdKey before normal form handling, and printable characters typed into
 * the form are appended to the active slot's search key, each one starting a new search.
 * RegisterUIManager must run before any key arrives, because both key paths and TextEntryAction
 * call into m_Manager.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QiiNinja.Core.UI
{
    /// <summary>
    /// The launcher window: the search slot and, after Tab, the action slot beside it.
    /// </summary>
    internal class frmLauncher : Form, IUIProvider
    {
        private UIManager m_Manager;
        private List<IUIDisplaySlot> m_Slots = new List<IUIDisplaySlot>();
        /// <summary>
        /// Index into m_Slots of the slot receiving input; only ActivateUISlot changes it, to 0 or
        /// 1.
        /// </summary>
        private int m_CurrentSlot;

        public frmLauncher()
        {
            Text = "QiiNinja";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            KeyPreview = true;
            ClientSize = new Size(490, 210);
            for (int i = 0; i < 2; i++)
            {
                UIDisplaySlot slot = new UIDisplaySlot();
                // Slots sit 245 pixels apart, so slot 0 is at x=5 and slot 1 at x=250 inside the
                // 490-wide client area.
                slot.Location = new Point(5 + i * 245, 5);
                Controls.Add(slot);
                m_Slots.Add(slot);
            }
            // Starts with slot 0 selected and slot 1 hidden.
            ActivateUISlot(0);
        }

        public void RegisterUIManager(UIManager Manager)
        {
            m_Manager = Manager;
        }

        /// <summary>
        /// Enter hides the window; the hotkey and the tray icon toggle it, showing it fresh.
        /// </summary>
        public void ShowHideAction(ShowHideReason reason)
        {
            // Enter always hides, while the hotkey and the tray icon toggle: a visible window
            // hides, a hidden one opens below.
            if (reason == ShowHideReason.EnterKey || IsUIVisible())
            {
                Hide();
                return;
            }
            // Reopening goes back to the search slot with an empty search key, so no earlier query
            // or action list carries over.
            ActivateUISlot(0);
            m_Slots[0].EraseSearchKey();
            Show();
            Activate();
        }

        public bool IsUIVisible()
        {
            return Visible;
        }

        public void EscapeAction()
        {
            // The first Escape clears a search in progress, and a second Escape, with nothing left
            // to clear, hides the window.
            if (CurrentDisplaySlot.IsInSearchMode)
            {
                CurrentDisplaySlot.EraseSearchKey();
            }
            else
            {
                Hide();
            }
        }

        public void TabAction()
        {
            ActivateUISlot(1);
        }

        public void ActivateUISlot(int slotIndex)
        {
            m_CurrentSlot = slotIndex;
            for (int i = 0; i < m_Slots.Count; i++)
            {
                m_Slots[i].SelectedSlot = i == slotIndex;
            }
            // Slot 0 stays visible in both states; only the action slot is shown or hidden.
            m_Slots[1].Visible = slotIndex == 1;
        }

        public List<IUIDisplaySlot> GetListOfUISlots()
        {
            return m_Slots;
        }

        public IUIDisplaySlot CurrentDisplaySlot
        {
            get { return m_Slots[m_CurrentSlot]; }
        }

        public void TextEntryAction()
        {
            m_Manager.Search();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters such as Backspace, Tab, Enter and Escape are not appended here;
            // they go to m_Manager.ProcessKey through ProcessCmdKey instead.
            if (!char.IsControl(e.KeyChar))
            {
                CurrentDisplaySlot.SearchKey += e.KeyChar;
                TextEntryAction();
            }
            // Marked handled even when skipped, so the form does no default handling of any
            // character.
            e.Handled = true;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // UIManager gets the first chance; the base handling runs only when ProcessKey returns
            // false.
            return m_Manager.ProcessKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
