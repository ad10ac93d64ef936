// Stands in for the IFC toolkit's global ids: a GUID in the 22 characters of IFC's base-64 alphabet.
using System;

namespace Xbim.XbimExtensions
{
    public partial class IfcGloballyUniqueId
    {
        private const string _Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        public static string ConvertToBase64(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            // the GUID's 128 bits, most significant first, as the text form gives them
            byte[] bytes = { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
            var chars = new char[22];
            // the first character holds the top 2 bits, each further one 6 bits
            System.Numerics.BigInteger n = new System.Numerics.BigInteger(Reverse(bytes));
            for (int i = 21; i >= 0; i--)
            {
                chars[i] = _Alphabet[(int)(n % 64)];
                n /= 64;
            }
            return new string(chars);
        }

        public static string NewId() => ConvertToBase64(Guid.NewGuid());

        private static byte[] Reverse(byte[] bigEndian)
        {
            var little = new byte[bigEndian.Length + 1];
            for (int i = 0; i < bigEndian.Length; i++)
            {
                little[i] = bigEndian[bigEndian.Length - 1 - i];
            }
            return little;
        }
    }
}
