/*
 * Small static helpers: a seed drawn from the cryptographic random source, and a generic swap of
 * two variables passed by reference.
 */
using System;
using System.Security.Cryptography;

namespace Gravity
{
    public static class Utility
    {
        /// <summary>
        /// A random seed from the system's cryptographic source.
        /// </summary>
        public static int GenerateRandomInt32()
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // Any Int32, negative ones included, can come out.
            return BitConverter.ToInt32(bytes, 0);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }
    }
}
