/// <summary>
/// Various cryptographic methods for information security.
/// </summary>
#region Using Directives

using System;
using System.Security.Cryptography;
using System.Diagnostics;
#endregion


namespace Allemex.Utilities
{
    /// <summary>
    /// RSA signatures over SHA-1 hashes, using RSAParameters supplied by the caller.
    /// </summary>
    public static class CryptographicUtilities
    {

        #region Methods

        /// <summary>
        /// Compute the digital signature.
        /// </summary>
        /// <param name="dataToSign">the raw data to be signed</param>
        /// <param name="key">used to identify a particular user</param>
        /// <param name="index">the place to start signing</param>
        /// <param name="length">length of data to read from the starting point</param>
        /// <returns>The signature, or null if signing failed.</returns>
        public static byte[] HashAndSignBytes(byte[] dataToSign, RSAParameters key, int index,int length)
        {
            if (dataToSign == null)
            {
                throw new ArgumentNullException("dataToSign");
            }
            // Empty data always fails here, since every index is out of range for length zero.
            if (index < 0 || index >= dataToSign.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // The length is clamped to the bytes left after index: 100 bytes, index 90 and length
            // 20 sign 10 bytes.
            int lengthToUse = length;
            if (dataToSign.Length-index < length)
                lengthToUse = dataToSign.Length - index;

            try
            {
                // Create a new instance of RSACryptoServiceProvider using the 
                // key from RSAParameters.
                using (RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider())
                using (SHA1CryptoServiceProvider hash = new SHA1CryptoServiceProvider())
                {
                    // Signing needs the private parameters; a public-only key makes SignData throw
                    // CryptographicException, which ends as a null result.
                    RSAalg.ImportParameters(key);

                    // A length of zero signs the whole array, whatever the index.
                    if (length==0)
                        return RSAalg.SignData(dataToSign, hash);
                    else
                        return RSAalg.SignData(dataToSign, index,lengthToUse, hash);
                }
            }
            catch (CryptographicException ex)
            {
                // Cryptographic failures are traced and reported as null; other exception types
                // still propagate.
                Helpers.Tracer.TraceEvent(TraceEventType.Error,0, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Verifies the hash against the signature.
        /// </summary>
        /// <param name="dataToVerify">Raw data to be verified.</param>
        /// <param name="signedData">The encrypted data.</param>
        /// <param name="key">The RSA parameter key for decrypting the signature.</param>
        /// <returns>
        /// <para>
        ///     True if match is positive.
        /// </para>
        /// </returns>
        public static bool VerifySignedHash(byte[] dataToVerify, byte[] signedData, RSAParameters key)
        {
            if (dataToVerify == null)
                throw new ArgumentNullException("dataToVerify");
            if (signedData == null)
                throw new ArgumentNullException("signedData");

            try
            {
                // Create a new instance of RSACryptoServiceProvider using the 
                // key from RSAParameters.
                using (RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider())
                using (SHA1CryptoServiceProvider hash = new SHA1CryptoServiceProvider())
                {
                    // Only the public parameters are needed; the signature must be over the SHA-1
                    // hash of the whole array.
                    RSAalg.ImportParameters(key);

                    // Verify the data using the signature and an instance of SHA1CryptoServiceProvider.

                    return RSAalg.VerifyData(dataToVerify, hash, signedData);
                }
            }
            catch (CryptographicException ex)
            {
                // A cryptographic error reads the same as a signature mismatch.
                Helpers.Tracer.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                return false;
            }
        }
        #endregion
    }
}
