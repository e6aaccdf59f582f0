using System;

namespace Allemex {
    /// <summary>
    /// Raised by the library's controls when they are used out of order or without the images
    /// they need.
    /// </summary>
    [Serializable]
    public class AllemexException : Exception {
        public AllemexException() {
        }

        public AllemexException(string message)
            : base(message) {
        }
    }
}
