using System.Configuration;

namespace _Elvovex_Modell__Car_System.Properties
    {
    /// <summary>
    /// The user's settings, kept by .NET's settings store across runs of the program.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
        {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// True until the settings of the previous version have been taken over.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpgradeRequired
            {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
            }

        /// <summary>
        /// True until the program has started once.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsFirstRun
            {
            get { return (bool)this["IsFirstRun"]; }
            set { this["IsFirstRun"] = value; }
            }
        }
    }
