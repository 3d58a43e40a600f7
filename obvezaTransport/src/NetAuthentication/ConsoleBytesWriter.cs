/*
 * Dumps transport data to the console for tracing. Each call prints the prefix and the text, with
 * CRLF shown as the literal characters \r\n. It then prints the text's ASCII bytes in hex through
 * the trnsLogData resource format, followed by a separator line.
 */
using System;
using System.Text;
using obveza.Transport.Helpers;
using obveza.Transport.Properties;

namespace obveza.Transport.NetAuthentication {
    internal static class ConsoleBytesWriter {
        public static void Write(String pref, Byte[] buff) {
            // Bytes are decoded as ASCII, so any byte above 0x7F comes out as '?' and is dumped as
            // 3f.
            Write(pref, Encoding.ASCII.GetString(buff));
        }

        public static void Write(String pref, String str) {
            if(str != null) {
                Console.WriteLine("{0}: {1}", pref, str.Replace("\r\n", "\\r\\n"));
                Console.WriteLine(Resources.trnsLogData, StringAsBytes(str));
            }
            Console.WriteLine("------------------------------------------------------------------");
        }

        private static String StringAsBytes(String inc) {
            return BytesToString(Encoding.ASCII.GetBytes(inc));
        }

        private static String BytesToString(Byte[] buff) {
            StringBuilder sb = new StringBuilder();
            foreach(Byte b in buff)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
