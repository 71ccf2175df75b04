using System;
using System.Security.Cryptography;

namespace Utilities.Guids
{
    /// <summary>
    /// Builds a Guid from an MD5 hash of the input Guids' bytes, so the same inputs in the same
    /// order always give the same Guid.
    /// </summary>
    public static class GuidHelper
    {
        /// <summary>
        /// Combines two guids into a new one.
        /// Can be used to compare dataset, is order is preserved.
        /// </summary>
        public static Guid CombineGuids(Guid guid1, Guid guid2)
        {
            // Hashing guid1 then guid2 means swapping them gives a different result.
            using MD5 md5 = MD5.Create();
            md5.TransformBlock(guid1.ToByteArray(), 0, 16, null, 0);
            md5.TransformFinalBlock(guid2.ToByteArray(), 0, 16);
            // The 16 hash bytes become 32 hex digits, which the Guid constructor reads as its "N"
            // format.
            string guidString = BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
            return new Guid(guidString);
        }
        /// <summary>
        /// Combines guids into a new one.
        /// Can be used to compare dataset, is order is preserved.
        /// </summary>
        public static Guid CombineGuids(Guid[] guids)
        {
            // An empty array throws IndexOutOfRangeException at the final block; one element
            // hashes just that Guid.
            using MD5 md5 = MD5.Create();

            for (int i = 0; i < guids.Length - 1; i++)
            {
                md5.TransformBlock(guids[i].ToByteArray(), 0, 16, null, 0);
            }

            md5.TransformFinalBlock(guids[guids.Length - 1].ToByteArray(), 0, 16);

            string guidString = BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
            return new Guid(guidString);
        }
    }
}
