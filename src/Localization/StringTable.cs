/*
 * Holds thirty fixed strings packed as UTF-8 bytes in one array and hands them out by number. The
 * static constructor restores the bytes in place once, before any getter can run. Each getter then
 * returns its cached string, or decodes its own slice through ReadString, which stores the result
 * so later calls skip decoding. The slices sit back to back in the array, so every offset equals
 * the previous offset plus the previous length.
 */
namespace Localization
{
    internal class StringTable
    {
        static StringTable()
        {
            // One slot per getter, GetString0 through GetString29, so the array size must match
            // the number of getters. A null slot means that string has not been decoded yet.
            cachedStrings = new string[30];
            encodedData = new byte[] {
            253, 194, 204, 221, 198, 231, 195, 223, 203, 217, 207, 207, 210, 198, 200, 234, 202, 207, 209, 214, 208, 204, 253, 209, 219, 212, 222, 220, 211, 217,
            192, 252, 249, 200, 225, 251, 237, 250, 224, 236, 240, 202, 244, 228, 235, 211, 225, 232, 234, 247, 249, 237, 251, 205, 243, 234, 218, 246, 249, 246,
            254, 227, 215, 244, 132, 133, 135, 157, 206, 140, 131, 131, 148, 134, 146, 149, 198, 197, 198, 197, 147, 149, 140, 150, 222, 182, 185, 147, 135, 158,
            149, 131, 151, 149, 152, 144, 246, 162, 166, 189, 240, 140, 163, 160, 175, 162, 174, 165, 142, 168, 182, 172, 160, 180, 182, 173, 191, 179, 143, 173,
            179, 176, 181, 147, 179, 163, 163, 176, 79, 69, 127, 65, 75, 74, 64, 94, 113, 70, 76, 68, 69, 83, 77, 74, 84, 119, 81, 87, 91, 76, 127, 82, 94, 92,
            66, 120, 66, 82, 89, 70, 89, 100, 125, 123, 109, 106, 95, 100, 111, 115, 108, 100, 79, 115, 97, 104, 105, 72, 119, 108, 108, 124, 121, 80, 103, 127, 100, 120,
            69, 114, 120, 112, 9, 31, 13, 13, 39, 27, 9, 0, 17, 42, 14, 5, 3, 31, 51, 13, 31, 30, 20, 61, 27, 25, 21, 19, 27, 7, 25, 30, 24, 4,
            61, 1, 47, 38, 28, 44, 54, 59, 10, 34, 44, 55, 9, 53, 35, 42, 16, 32, 34, 47, 27, 54, 50, 48, 46, 20, 38, 54, 61, 5, 51, 47, 32, 6,
            207, 199, 205, 202, 218, 202, 200, 238, 205, 207, 207, 211, 209, 207, 193, 192, 214, 242, 214, 221, 219, 199, 255, 220, 220, 147, 222, 222, 194, 151,
            231, 197, 227, 229, 160, 160, 180, 175, 251, 229, 231, 230, 236, 161, 253, 183, 249, 165, 243, 232, 184, 247, 241, 235, 188, 254, 251, 225, 243, 228,
            250, 246, 230, 187, 202, 184, 141, 157, 206, 166, 159, 174, 139, 145, 131, 148, 138, 134, 150, 216, 216, 143, 138, 140, 155, 221, 220, 146, 156, 211,
            153, 133, 133, 215, 163, 157, 175, 174, 164, 141, 171, 169, 165, 163, 171, 183, 169, 174, 168, 233, 147, 173, 191, 190, 180, 137, 183, 188, 183, 184,
            160, 243, 162, 180, 184, 179, 177, 167, 79, 89, 8, 74, 92, 74, 77, 89, 71, 71, 119, 73, 67, 66, 72, 117, 83, 88, 83, 92, 76, 68, 12, 64,
            18, 65, 85, 95, 82, 82, 70, 80, 120, 43, 77, 101, 107, 98, 105, 99, 118, 35, 67, 105, 103, 105, 99, 96, 126, 59, 112, 120, 109, 81, 121, 106,
            40, 104, 33, 108, 54, 127, 117, 102, 37, 7, 12, 83, 21, 93, 17, 40, 14, 6, 13, 4, 8, 19, 68, 8, 15, 8, 12, 89, 28, 26, 92, 18,
            20, 83, 4, 8, 6, 18, 84, 34, 34, 46, 45, 37, 30, 38, 47, 38, 39, 49, 20, 41, 35, 103, 42, 48, 55, 57, 61, 43, 126, 48, 58, 125,
            59, 39, 53, 60, 37, 119, 61, 59, 138, 252, 192, 204, 203, 195, 232, 200, 196, 202, 206, 200, 210, 206, 203, 203, 201, 155, 144, 218, 203, 205,
            206, 216, 220, 199, 220, 200, 150, 204, 132, 200, 163, 171, 229, 252, 253, 251, 172, 239, 231, 163, 229, 240, 243, 230, 232, 165, 238, 244, 184, 237,
            246, 250, 188, 243, 231, 254, 242, 244, 228, 183, 251, 243, 202, 193, 194, 138, 129, 131, 128, 136, 129, 151, 137, 142, 136, 148, 206, 207, 218, 146,
            150, 217, 138, 151, 153, 221, 150, 146, 132, 144, 214, 132, 155, 128, 184, 168, 173, 233, 185, 167, 165, 174, 170, 227, 163, 180, 180, 181, 161, 171,
            174, 183, 161, 249, 183, 172, 252, 166, 227, 174, 254, 241, 149, 184, 184, 185, 79, 72, 92, 64, 65, 65, 95, 13, 67, 81, 69, 1, 85, 66,
            80, 5, 83, 85, 24, 112, 74, 90, 81, 78, 97, 92, 69, 67, 85, 82, 103, 92, 103, 123, 100, 108, 46, 39, 106, 98, 112, 35, 49, 33,
            101, 104, 104, 105, 127, 120, 108, 112, 113, 113, 53, 61, 125, 97, 48, 88, 98, 114, 121, 102, 57, 4, 29, 27, 13, 10, 33, 24, 14, 23,
            9, 65, 78, 1, 11, 23, 90, 22, 23, 11, 27, 95, 31, 18, 30, 31, 21, 18, 2, 30, 27, 27, 57, 98, 51, 121, 51, 52, 124, 48,
            104, 105, 1, 52, 50, 40, 100, 7, 51, 53, 60, 48, 48, 56, 31, 50, 60, 39, 53, 41, 34
                            };
            // Every byte is transformed in place exactly once, in the static constructor, which
            // runs before the first getter touches the fields. A second pass would turn the bytes
            // back into their stored form.
            for (int i = 0; i < encodedData.Length; i++)
            {
                // Each byte is XORed with its own index and with 170. The cast keeps only the low
                // eight bits, so only the index's low byte matters: index 300 acts like 44, since
                // 300 − 256 = 44. A stored byte b at index 1 becomes b ^ 1 ^ 170.
                encodedData[i] = (byte)(((encodedData[i] ^ i) ^ 170));
            }

        }

        /// <summary>
        /// Holds the restored UTF-8 bytes once the static constructor finishes. It is internal and
        /// writable, so anything that changes it also changes what later first calls decode.
        /// </summary>
        internal static byte[] encodedData;

        /// <summary>
        /// Cache indexed by string number, filled lazily by ReadString and never cleared.
        /// </summary>
        internal static string[] cachedStrings;

        /// <summary>
        /// Every getter follows this pattern: the null-coalescing check returns the cached string
        /// when there is one, and only a missing string reaches ReadString with a fixed offset and
        /// length.
        /// </summary>
        public static string GetString0()
        {
            return cachedStrings[0] ?? ReadString(0, 0, 5);
        }

        /// <summary>
        /// Decodes length bytes starting at offset as UTF-8 and stores the result in slot i. The
        /// counts are bytes, not characters, so a character that takes several bytes in UTF-8 uses
        /// several of them. Nothing checks that i matches the slice, so a wrong pair caches one
        /// string under another's number.
        /// </summary>
        private static string ReadString(int i, int offset, int length)
        {
            string result = System.Text.Encoding.UTF8.GetString(encodedData, offset, length);
            cachedStrings[i] = result;
            return result;
        }

        public static string GetString1()
        {
            // Starts at 5, right after the 5 bytes of string 0. Each later offset is built the
            // same way, e.g. 22 = 5 + 17.
            return cachedStrings[1] ?? ReadString(1, 5, 17);
        }

        public static string GetString2()
        {
            return cachedStrings[2] ?? ReadString(2, 22, 9);
        }

        public static string GetString3()
        {
            return cachedStrings[3] ?? ReadString(3, 31, 10);
        }

        public static string GetString4()
        {
            return cachedStrings[4] ?? ReadString(4, 41, 12);
        }

        public static string GetString5()
        {
            return cachedStrings[5] ?? ReadString(5, 53, 9);
        }

        public static string GetString6()
        {
            return cachedStrings[6] ?? ReadString(6, 62, 16);
        }

        public static string GetString7()
        {
            return cachedStrings[7] ?? ReadString(7, 78, 23);
        }

        public static string GetString8()
        {
            return cachedStrings[8] ?? ReadString(8, 101, 7);
        }

        public static string GetString9()
        {
            return cachedStrings[9] ?? ReadString(9, 108, 28);
        }

        public static string GetString10()
        {
            return cachedStrings[10] ?? ReadString(10, 136, 19);
        }

        public static string GetString11()
        {
            return cachedStrings[11] ?? ReadString(11, 155, 17);
        }

        public static string GetString12()
        {
            return cachedStrings[12] ?? ReadString(12, 172, 16);
        }

        public static string GetString13()
        {
            return cachedStrings[13] ?? ReadString(13, 188, 18);
        }

        public static string GetString14()
        {
            return cachedStrings[14] ?? ReadString(14, 206, 16);
        }

        public static string GetString15()
        {
            return cachedStrings[15] ?? ReadString(15, 222, 12);
        }

        public static string GetString16()
        {
            return cachedStrings[16] ?? ReadString(16, 234, 13);
        }

        public static string GetString17()
        {
            return cachedStrings[17] ?? ReadString(17, 247, 21);
        }

        public static string GetString18()
        {
            return cachedStrings[18] ?? ReadString(18, 268, 10);
        }

        public static string GetString19()
        {
            // The longest slices are this one (88 bytes) and string 23 (248 bytes). Changing any
            // length means shifting every later offset by the same amount.
            return cachedStrings[19] ?? ReadString(19, 278, 88);
        }

        public static string GetString20()
        {
            // Strings 20 to 23 are read by the wheel picker renderer. String 20 is logged on
            // construction, 21 is a format taking three arguments, 22 is an exception message and
            // 23 is a format taking two arguments.
            return cachedStrings[20] ?? ReadString(20, 366, 28);
        }

        public static string GetString21()
        {
            return cachedStrings[21] ?? ReadString(21, 394, 61);
        }

        public static string GetString22()
        {
            return cachedStrings[22] ?? ReadString(22, 455, 35);
        }

        public static string GetString23()
        {
            return cachedStrings[23] ?? ReadString(23, 490, 248);
        }

        public static string GetString24()
        {
            return cachedStrings[24] ?? ReadString(24, 738, 3);
        }

        public static string GetString25()
        {
            return cachedStrings[25] ?? ReadString(25, 741, 4);
        }

        public static string GetString26()
        {
            return cachedStrings[26] ?? ReadString(26, 745, 1);
        }

        public static string GetString27()
        {
            return cachedStrings[27] ?? ReadString(27, 746, 4);
        }

        public static string GetString28()
        {
            return cachedStrings[28] ?? ReadString(28, 750, 1);
        }

        public static string GetString29()
        {
            // Last slice, ending at 751 + 14 = 765. The renderer compares property names against
            // this string while binding item views.
            return cachedStrings[29] ?? ReadString(29, 751, 14);
        }

    }

}
