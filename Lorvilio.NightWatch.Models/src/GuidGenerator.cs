using System;
using System.Security.Cryptography;

using Shouldly;

using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Builds GUIDs from a 6-byte millisecond timestamp plus 10 random bytes. The timestamp sits
    /// where the target database sorts first, so inserts land roughly in time order. Two GUIDs made
    /// in the same millisecond order by their random bytes, not by creation.
    /// </summary>
    public class GuidGenerator
    {
        private static readonly RandomNumberGenerator RandomNumberGenerator = RandomNumberGenerator.Create();
        private readonly SequentialGuidType _guidType;

        public GuidGenerator(SequentialGuidType guidType)
        {
            _guidType = guidType;
        }


        public Guid Create()
        {
            return Create(_guidType);
        }

        /// <summary>
        /// MySQL and SQLite share the PostgreSQL layout. Any other value throws
        /// NotSupportedException.
        /// </summary>
        public static GuidGenerator CreateGenerator(SupportedDatabases db)
        {
            GuidGenerator generator = db switch
            {
                SupportedDatabases.Postgres => new GuidGenerator(SequentialGuidType.PostgreOrMySql),
                SupportedDatabases.SqlServer => new GuidGenerator(SequentialGuidType.SqlServer),
                SupportedDatabases.MySql => new GuidGenerator(SequentialGuidType.PostgreOrMySql),
                SupportedDatabases.Sqlite => new GuidGenerator(SequentialGuidType.PostgreOrMySql),
                _ => throw new NotSupportedException($"Database {db} is not supported"),
            };

            return generator;
        }

        public Guid Create(SequentialGuidType guidType)
        {
            // We start with 10 bytes of cryptographically strong random data.
            var randomBytes = new byte[10];
            RandomNumberGenerator.GetBytes(randomBytes);

            // Now we have the random basis for our GUID. Next, we need to
            // create the six-byte block which will be our timestamp.

            // We start with the number of milliseconds that have elapsed since
            // DateTime.MinValue. This will form the timestamp. There's no use
            // being more specific than milliseconds, since DateTime.Now has
            // limited resolution.

            // Using millisecond resolution for our 48-bit timestamp gives us
            // about 5900 years before the timestamp overflows and cycles.
            // Hopefully this should be sufficient for most purposes. Overflowing
            // the timestamp won't cause a failure, though: GUIDs will continue
            // to be generated with the new timestamp.

            var timestamp = BitConverter.GetBytes(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);

            // Flip the bytes so that values are ordered from most to least significant
            if (BitConverter.IsLittleEndian)
                Array.Reverse(timestamp);

            // Bytes 2..7 of the big-endian 8-byte value are its low 48 bits. Current values of
            // about 6.4e13 ms lie well below 2^48 (about 2.8e14), so the two skipped bytes are
            // zero.
            byte[] guidBytes = new byte[16];

            switch (guidType)
            {
                case SequentialGuidType.PostgreOrMySql:
                // Oracle skips the reversal, so ToByteArray returns the timestamp first.
                case SequentialGuidType.Oracle:
                    // The 6 bytes of tick data go first, followed by the
                    // 10 bytes of random data.

                    // Copy the timestamp at the beginning of the guid:
                    Buffer.BlockCopy(timestamp, 2, guidBytes, 0, 6);
                    Buffer.BlockCopy(randomBytes, 0, guidBytes, 6, 10);

                    // If formatting as a string, we have to reverse the order
                    // of the GUID data to make it look closer to raw byte order.
                    // (i.e. we want the least significant GUID bytes at the end)
                    if (guidType == SequentialGuidType.PostgreOrMySql && BitConverter.IsLittleEndian)
                    {
                        // The Guid constructor reads bytes 0-3 and 4-5 as little-endian numbers.
                        // Pre-reversing them makes the string form begin with the timestamp's most
                        // significant byte. Bytes 6-7 hold random data, so they are left alone.
                        Array.Reverse(guidBytes, 0, 4);
                        Array.Reverse(guidBytes, 4, 2);
                    }

                    break;
                // SQL Server compares uniqueidentifier values starting from the last six bytes.
                // The Guid constructor copies bytes 10-15 unchanged, so the timestamp stays
                // big-endian there.
                case SequentialGuidType.SqlServer:
                    // For MsSQL, we want our timestamps on the right so that the least significant
                    // bytes are incremented:
                    // FEDC-BA--RNDMDATA-JIHG

                    // Copy the timestamp at the end of the guid:
                    Buffer.BlockCopy(timestamp, 2, guidBytes, 10, 6);

                    // Copy the random data over:
                    Buffer.BlockCopy(randomBytes, 0, guidBytes, 0, 10);
                    break;
            }

            return new Guid(guidBytes);
        }
    }

}
