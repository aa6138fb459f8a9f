using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EncodeMy
{
    /// <summary>
    /// The two sides of a Chinese script conversion: simplified (GB2312) and traditional (Big5).
    /// </summary>
    public enum ConvertType
    {
        GB2312,
        Big5
    }

    /// <summary>
    /// Converts Chinese text between simplified and traditional characters, through OpenCC
    /// (Debian's libopencc1.1).
    /// </summary>
    public class EncodeAltalix
    {
        #region Native methods

        private const string OpenCC = "libopencc.so.1.1";

        [DllImport(OpenCC)]
        private static extern IntPtr opencc_open(string configFileName);

        [DllImport(OpenCC)]
        private static extern IntPtr opencc_convert_utf8(IntPtr opencc, byte[] input, UIntPtr length);

        [DllImport(OpenCC)]
        private static extern void opencc_convert_utf8_free(IntPtr str);

        [DllImport(OpenCC)]
        private static extern int opencc_close(IntPtr opencc);

        #endregion

        #region Methods

        /// <summary>
        /// Converts simplified Chinese text (the GB2312 side) to traditional Chinese (the Big5
        /// side). Characters that have no other form are kept as they are.
        /// </summary>
        /// <param name="from">The side the text is on: GB2312</param>
        /// <param name="to">The side to convert to: Big5</param>
        /// <param name="text">The text to convert</param>
        /// <returns>The text in traditional characters</returns>
        public string SCTCConvert(ConvertType from, ConvertType to, string text)
        {
            IntPtr handle = opencc_open("s2t.json");
            if (handle == new IntPtr(-1))
            {
                throw new InvalidOperationException("OpenCC cannot open s2t.json");
            }

            try
            {
                byte[] input = Encoding.UTF8.GetBytes(text);
                IntPtr output = opencc_convert_utf8(handle, input, new UIntPtr((uint)input.Length));
                try
                {
                    int length = 0;
                    while (Marshal.ReadByte(output, length) != 0)
                    {
                        length++;
                    }

                    byte[] bytes = new byte[length];
                    Marshal.Copy(output, bytes, 0, length);
                    return Encoding.UTF8.GetString(bytes);
                }
                finally
                {
                    opencc_convert_utf8_free(output);
                }
            }
            finally
            {
                opencc_close(handle);
            }
        }

        #endregion
    }
}
