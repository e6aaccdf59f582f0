namespace Allemex {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Gets the default settings instance.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

		/// <summary>
		/// Gets the application setting value for the specified key.
		/// </summary>
		public static object GetValue( string key )
		{
			try
			{
				return Default[key];
			}
			catch ( System.Configuration.SettingsPropertyNotFoundException )
			{
				return null;
			}
		}

		/// <summary>
		/// Sets the specified key to the value specified.
		/// </summary>
		public static void SetValue( string key, object itemValue )
		{
			System.Configuration.SettingsProperty sp = new System.Configuration.SettingsProperty(key);
			System.Configuration.SettingsPropertyValue spv = new System.Configuration.SettingsPropertyValue(sp);
			spv.PropertyValue = itemValue;
			// Default[key] finds only a key that Properties holds.
			if ( Default.Properties[key] == null )
			{
				Default.Properties.Add(sp);
			}
			Default.PropertyValues.Remove(key);
			Default.PropertyValues.Add(spv);
		}
    }
}
