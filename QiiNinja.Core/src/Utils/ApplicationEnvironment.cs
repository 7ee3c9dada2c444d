using System.Configuration;
using System.Windows.Forms;

namespace QiiNinja.Core.Utils
{
    /// <summary>
    /// What the whole program shares: the user's settings and the attribute it was started with.
    /// </summary>
    internal static class ApplicationEnvironment
    {
        private static UserSettings m_Settings = new UserSettings();

        public static UserSettings Settings
        {
            get { return m_Settings; }
        }

        /// <summary>
        /// The command-line attribute; null when QiiNinja was started without one.
        /// </summary>
        public static string ActionAttribute { get; set; }
    }

    internal class UserSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Null until a hotkey is stored; a Keys setting would read Keys.None instead.
        /// </summary>
        [UserScopedSetting]
        public Keys? StoredHotKey
        {
            get { return (Keys?)this["StoredHotKey"]; }
            set { this["StoredHotKey"] = value; }
        }

        /// <summary>
        /// Throws NullReferenceException while no hotkey is stored, which
        /// Hotkey.RegisterHotkeyAtStartup takes as the sign to store its fallback.
        /// </summary>
        public Keys HotKey
        {
            get { return (Keys)this["StoredHotKey"]; }
            set { this["StoredHotKey"] = value; }
        }
    }
}
