namespace System
{
    /// <summary>
    /// Reads big-endian numbers from a byte array, as stored in ICC profiles. The ICC fixed-point
    /// types are returned as float: s15Fixed16 and u16Fixed16 divide by 65536, u8Fixed8 by 256.
    /// </summary>
    public static class BitConverterBE
    {
        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)((value[startIndex] << 8) | value[startIndex + 1]);
        }

        public static short ToInt16(byte[] value, int startIndex)
        {
            return (short)ToUInt16(value, startIndex);
        }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            return ((uint)value[startIndex] << 24) | ((uint)value[startIndex + 1] << 16) | ((uint)value[startIndex + 2] << 8) | value[startIndex + 3];
        }

        public static int ToInt32(byte[] value, int startIndex)
        {
            return (int)ToUInt32(value, startIndex);
        }

        public static ulong ToUInt64(byte[] value, int startIndex)
        {
            return ((ulong)ToUInt32(value, startIndex) << 32) | ToUInt32(value, startIndex + 4);
        }

        public static long ToInt64(byte[] value, int startIndex)
        {
            return (long)ToUInt64(value, startIndex);
        }

        /// <summary>
        /// Signed 15.16 fixed point: 0x00010000 is 1.0 and 0xFFFF0000 is -1.0.
        /// </summary>
        public static float ToS15Fixed16Number(byte[] value, int startIndex)
        {
            return ToInt32(value, startIndex) / 65536f;
        }

        public static float ToU16Fixed16Number(byte[] value, int startIndex)
        {
            return ToUInt32(value, startIndex) / 65536f;
        }

        /// <summary>
        /// Unsigned 8.8 fixed point: 0x0233 is 2.19921875 (a gamma of about 2.2).
        /// </summary>
        public static float ToU8Fixed8Number(byte[] value, int startIndex)
        {
            return ToUInt16(value, startIndex) / 256f;
        }

        /// <summary>
        /// ICC dateTimeNumber: six 16-bit values, year, month, day, hours, minutes and seconds (UTC).
        /// </summary>
        public static DateTime ToDateTimeNumber(byte[] value, int startIndex)
        {
            return new DateTime(ToUInt16(value, startIndex), ToUInt16(value, startIndex + 2), ToUInt16(value, startIndex + 4),
                ToUInt16(value, startIndex + 6), ToUInt16(value, startIndex + 8), ToUInt16(value, startIndex + 10), DateTimeKind.Utc);
        }

        /// <summary>
        /// Hexadecimal pairs separated by hyphens, as BitConverter.ToString gives them.
        /// </summary>
        public static string ToString(byte[] value, int startIndex, int length)
        {
            return BitConverter.ToString(value, startIndex, length);
        }
    }
}
