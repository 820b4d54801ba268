/*
 * Ustawienia użytkownika starszej wersji programu (Wizrad): sposób uruchomienia Sfery. Przy
 * autoUruchom Sfera łączy się z podmiotem wskazanym przez Subiekta; w przeciwnym razie z bazą db na
 * serwerze server, z autentykacją Windows albo użytkownikiem i hasłem SQL, i z operatorem InsUser.
 */
namespace zensatia.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool autoUruchom
        {
            get
            {
                return ((bool)(this["autoUruchom"]));
            }
            set
            {
                this["autoUruchom"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string db
        {
            get
            {
                return ((string)(this["db"]));
            }
            set
            {
                this["db"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string server
        {
            get
            {
                return ((string)(this["server"]));
            }
            set
            {
                this["server"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool autentykacja
        {
            get
            {
                return ((bool)(this["autentykacja"]));
            }
            set
            {
                this["autentykacja"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string user
        {
            get
            {
                return ((string)(this["user"]));
            }
            set
            {
                this["user"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string pass
        {
            get
            {
                return ((string)(this["pass"]));
            }
            set
            {
                this["pass"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InsUser
        {
            get
            {
                return ((string)(this["InsUser"]));
            }
            set
            {
                this["InsUser"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InsHaslo
        {
            get
            {
                return ((string)(this["InsHaslo"]));
            }
            set
            {
                this["InsHaslo"] = value;
            }
        }
    }
}
