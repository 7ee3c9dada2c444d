using System.Drawing;
using System.Windows.Forms;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.UI
{
    /// <summary>
    /// Takes a new hotkey: the current one is released while the dialog is open, OK stores the
    /// combination pressed, and either way the stored hotkey is acquired again on closing.
    /// </summary>
    internal class frmHotkey : Form
    {
        private Label m_KeysLabel = new Label();
        private Keys m_HotKey = ApplicationEnvironment.Settings.HotKey;

        public frmHotkey()
        {
            Text = "Hotkey";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 90);
            m_KeysLabel.SetBounds(10, 10, 240, 35);
            m_KeysLabel.Text = m_HotKey.ToString();
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(90, 55);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(175, 55);
            Controls.AddRange(new Control[] { m_KeysLabel, ok, cancel });
            Hotkey.ReleaseHotkeyTemporarly();
        }

        /// <summary>
        /// Every key pressed goes to the new combination; a modifier alone is not one.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            if (key != Keys.ShiftKey && key != Keys.ControlKey && key != Keys.Menu)
            {
                m_HotKey = keyData;
                m_KeysLabel.Text = keyData.ToString();
            }
            return true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                ApplicationEnvironment.Settings.HotKey = m_HotKey;
                ApplicationEnvironment.Settings.Save();
            }
            Hotkey.AcquireHotkeyAgain();
            base.OnFormClosed(e);
        }
    }
}
