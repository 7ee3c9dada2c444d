/*
 * Registers one system-wide hotkey against the hidden form's window handle, always under id 1. A
 * Keys value is split into modifier flags and a key code, and any earlier registration is removed
 * first, so only one such hotkey is held at a time. At startup the hotkey comes from the settings,
 * falling back to Ctrl+Space; errors are shown in a message box instead of being thrown.
 * ReleaseHotkeyTemporarly and AcquireHotkeyAgain form a pair: the first frees the key, and the
 * second registers it again from the settings as they are then.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QiiNinja.Core.UI;

namespace QiiNinja.Core.Utils
{
    public class Hotkey
    {

        const byte VK_SHIFT = 0x10;
        const byte VK_CONTROL = 0x11;
        const byte VK_MENU = 0x12;
        const byte VK_SPACE = 0x20;
        const byte VK_C = 0x43;


        const byte VK_F1 = 0x70;
        const byte VK_F2 = 0x71;
        const byte VK_F3 = 0x72;
        const byte VK_F4 = 0x73;
        const byte VK_F5 = 0x74;
        const byte VK_F6 = 0x75;
        const byte VK_F7 = 0x76;
        const byte VK_F8 = 0x77;
        const byte VK_F9 = 0x78;
        const byte VK_F10 = 0x79;
        const byte VK_F11 = 0x7a;
        const byte VK_F12 = 0x7b;

        const uint KEYEVENTF_KEYDOWN = 0x0000;
        const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        const uint KEYEVENTF_KEYUP = 0x0002;
        const uint KEYEVENTF_UNICODE = 0x0004;
        const uint KEYEVENTF_SCANCODE = 0x0008;


        /// <summary>
        /// These are the bits RegisterHotKey takes in fsModifiers; they are public so that other
        /// code can combine them.
        /// </summary>
        public const uint MOD_ALT = 0x0001;
        public const uint MOD_CONTROL = 0x0002;
        public const uint MOD_SHIFT = 0x0004;
        public const uint MOD_WIN = 0x0008;

        const int WM_HOTKEY = 0x0312;
        const int WM_DRAWCLIPBOARD = 0x0308;
        const int WM_CHANGECBCHAIN = 0x030D;

        [DllImport("user32.dll")]
        static extern void keybd_event (byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll")]
        static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("user32.dll")]
        private static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(
                IntPtr hWnd, // handle to destination window (form in this case) 
                int Msg, // message 
                IntPtr wParam, // first message parameter 
                IntPtr lParam // second message parameter 
        );

        /// <summary>
        /// The id 1 must match the one used in RegisterFormHotkey. The result is the Win32 call's
        /// success flag, not an exception.
        /// </summary>
        public static bool UnregisterFormHotkey()
        {
          return UnregisterHotKey(frmHidden.GetInstance().Handle, 1);
        }

        public static bool RegisterFormHotkey(Keys hotKey)
        {
          // The modifier is built up bit by bit; for example, Control|Shift|A gives 0x0002 |
          // 0x0004 = 0x0006.
          uint modifier = 0x00;
          uint vk = 0x00;

          bool hotKeyRegistered;

          // KeyEventArgs splits a combined Keys value: for Control|Space, Control is true and
          // KeyCode is Space. The MOD_WIN bit is never set here.
          KeyEventArgs hotKeyModifiers = new KeyEventArgs(hotKey);
          if (hotKeyModifiers.Shift)
          {
            modifier = modifier | MOD_SHIFT;
          }
          if (hotKeyModifiers.Alt)
          {
            modifier = modifier | MOD_ALT;
          }
          if (hotKeyModifiers.Control)
          {
            modifier = modifier | MOD_CONTROL;
          }
          //Unregister earlier registered hotkey
          Hotkey.UnregisterFormHotkey();

          vk = (uint)hotKeyModifiers.KeyCode;
          // This uses the same window and id as the unregister call just before it, so
          // re-registering replaces the old hotkey rather than adding a second one.
          hotKeyRegistered = RegisterHotKey(frmHidden.GetInstance().Handle, 1, modifier, vk);

          // A failure throws with the Win32 error code, so the return below is true whenever it is
          // reached.
          if (!hotKeyRegistered)
          {
            int lastError = Marshal.GetLastWin32Error();
            throw new Exception("Failed to register hotkey " + hotKey.ToString() + 
                                " with error: " + lastError + "!");
          }
          return hotKeyRegistered;
        }

        public static void RegisterHotkeyAtStartup()
        {
          try
          {
            Keys hotKeyDefined;
            try
            {
              hotKeyDefined = ApplicationEnvironment.Settings.HotKey;
            }
            catch (NullReferenceException)
            {
              hotKeyDefined = Keys.Control | Keys.Space;
              ApplicationEnvironment.Settings.HotKey = hotKeyDefined;
            }
            RegisterFormHotkey(hotKeyDefined);
          }
          catch (Exception ex)
          {
            // Any failure, including the exception thrown by RegisterFormHotkey, is only shown to
            // the user, and startup continues without a hotkey.
            MessageBox.Show(ex.Message, "Failed to set hotkey");
          }
        }

        /// <summary>
        /// This only unregisters the hotkey; AcquireHotkeyAgain restores it.
        /// </summary>
        public static bool ReleaseHotkeyTemporarly()
        {
          return UnregisterFormHotkey();
        }

        public static bool AcquireHotkeyAgain()
        {
          try
          {
            // The hotkey is read from the settings again, so a value changed while it was released
            // takes effect. Errors become a message box and a false result.
            return RegisterFormHotkey(ApplicationEnvironment.Settings.HotKey);
          }
          catch (Exception ex)
          {
            MessageBox.Show("There were problems registering the changes you made. " + ex.Message + "!");
          }
          return false;
        }
    }
}
