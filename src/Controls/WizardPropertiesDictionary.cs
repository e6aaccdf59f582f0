using System.Collections.Generic;

namespace Allemex.Controls
{
    /// <summary>
    /// Wizard state shared by the host and its pages, keyed by name.
    /// </summary>
    public class WizardPropertiesDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Adds the value under the name, or replaces the value already stored there.
        /// </summary>
        public void SetValue(string name, object value)
        {
            this[name] = value;
        }
    }
}
