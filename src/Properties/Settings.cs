/*
 * Wraps the user-scoped settings for language, level and opening in one synchronized instance.
 * Saving writes every value out, including those still at their default. Read and write through
 * Default; changes persist only when Save is called.
 */
namespace Isola.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that settings access is locked across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Returns the same shared instance each time, so a change made anywhere is seen
        /// everywhere.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("de")]
        public string LangID {
            get {
                return ((string)(this["LangID"]));
            }
            set {
                this["LangID"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 1, the value of Level.Novice, and is stored as a plain int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Level {
            get {
                return ((int)(this["Level"]));
            }
            set {
                this["Level"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to 1, the value of Opening.SpImmer, and is stored as a plain int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Opening {
            get {
                return ((int)(this["Opening"]));
            }
            set {
                this["Opening"] = value;
            }
        }
        
        /// <summary>
        /// Mono saves a setting still at its default as an empty value, which a string setting then
        /// reads back; so every value is set anew before it is saved.
        /// </summary>
        public override void Save() {
            foreach (global::System.Configuration.SettingsPropertyValue value in this.PropertyValues) {
                // Assigning the value back marks it dirty and no longer using its default, so
                // base.Save writes it explicitly instead of leaving it empty.
                value.PropertyValue = value.PropertyValue;
            }
            base.Save();
        }
    }
}
