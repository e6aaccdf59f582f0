/*
 * RegisteredApplications has only an empty constructor. RegisteredApplicationType holds an
 * application name, an icon identifier and a list of extensions that starts with one entry and
 * grows through AddExtension.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
namespace Allemex.Utilities
{
    public class RegisteredApplications
    {
        public RegisteredApplications()
        {

        }
    }
    public class RegisteredApplicationType
    {
        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
        }
        /// <summary>
        /// Returns the live list rather than a copy, so callers can add or remove extensions
        /// directly.
        /// </summary>
        public List<string> Extensions
        {
            get
            {
                return _extensions;
            }
        }
        public string IconIdentifier
        {
            get
            {
                return _iconIdentifier;
            }
        }

        private List<string> _extensions = new List<string>();
        private string _applicationName;
        private string _iconIdentifier;
        /// <summary>
        /// The first extension comes from the constructor. AddExtension appends later ones, and
        /// duplicates or null are kept as given.
        /// </summary>
        public RegisteredApplicationType(string applicationName, string extension, string iconIdentifier)
        {
            _applicationName = applicationName;
            _iconIdentifier = iconIdentifier;
            _extensions.Add(extension);
        }
        public override string ToString()
        {
            return _applicationName;
        }
        public void AddExtension(string extension)
        {
            _extensions.Add(extension);
        }
    }
}
