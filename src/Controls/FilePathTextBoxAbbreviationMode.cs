namespace Allemex.Controls {
    /// <summary>
    /// None is 0, which is the value of an unset field of this type.
    /// </summary>
    public enum FilePathTextBoxAbbreviationMode {
        None,

        /// <summary>
        /// Truncate the end of the string and tack on '...'
        /// </summary>
        End,

        /// <summary>
        /// Truncate the path/filename and insert '...' in its place.
        /// </summary>
        Path

    }
}
