namespace Allemex.NativeMethods {
    /// <summary>
    /// This flags are passed to ExtractImage via IExtractImage::GetLocation(...).
    /// </summary>
    public enum EIEIFLAG:int {
        /// <summary>
        /// The extraction can be carried out asynchronously. If this flag is not set, IExtractImage::Extract must block.
        /// </summary>
        IEIFLAG_ASYNC = 1,

        /// <summary>
        /// The extraction can be cached. If this flag is not set, IExtractImage::Extract should not save the extracted 
        /// image in the shell image cache.
        /// </summary>
        IEIFLAG_CACHE = 2,

        /// <summary>
        /// The image aspect should be taken into account.
        /// </summary>
        IEIFLAG_ASPECT = 4,

        /// <summary>
        /// The extraction is taking place on a remote machine.The extraction should be carried out as quickly as possible and should only fail 
        /// under dire circumstances.
        /// </summary>
        IEIFLAG_OFFLINE = 8,

        /// <summary>
        /// Each member is one bit, with values doubling from 1 to 512, so flags combine with OR.
        /// Example: IEIFLAG_CACHE | IEIFLAG_ASPECT = 6.
        /// </summary>
        IEIFLAG_GLEAM = 16,

        /// <summary>
        /// The image is to be used in a screen saver.
        /// </summary>
        IEIFLAG_SCREEN = 32,

        IEIFLAG_ORIGSIZE = 64,
        
        /// <summary>
        /// The image does not have a shortcut-type overlay in its lower left corner.
        /// </summary>
        IEIFLAG_NOSTAMP = 128,

        /// <summary>
        /// The image does not have a border.
        /// </summary>
        IEIFLAG_NOBORDER = 256,
        
        IEIFLAG_QUALITY = 512

    }
}
