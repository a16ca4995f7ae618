/*
 * P/Invoke declarations for zlib in zlibce1.dll: one-shot compress and uncompress on byte buffers,
 * plus the gz* calls that read and write gzip files through an IntPtr handle that gzopen returns
 * and gzclose releases. Paths and modes are passed as byte arrays, so callers do the encoding
 * themselves. cTest runs compress once on repeated mixed Latin and Greek text and shows zlib's
 * return code.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace com.bratanix {
    public sealed class ZlibNative
    {
        /// <summary>
        /// zlib's success code, returned by compress and uncompress when they finish.
        /// </summary>
        public const int Z_OK = 0;
        // utility functions
        [DllImport( "zlibce1.dll", EntryPoint = "compress" )]
        public static extern int compress( byte[] dest, ref uint destLen, byte[] source, uint sourceLen );

        /// <summary>
        /// On entry destLen must hold dest's capacity. On return it holds the number of bytes
        /// actually written.
        /// </summary>
        [DllImport( "zlibce1.dll", EntryPoint = "uncompress" )]
        public static extern int uncompress( byte[] dest, ref uint destLen, byte[] source, uint sourceLen );

        [DllImport( "zlibce1.dll", EntryPoint = "gzopen" )]
        public static extern IntPtr gzopen( byte[] path, byte[] mode );

        [DllImport( "zlibce1.dll", EntryPoint = "gzread" )]
        public static extern int gzread( IntPtr file, byte[] buf, int len );

        [DllImport( "zlibce1.dll", EntryPoint = "gzwrite" )]
        public static extern int gzwrite( IntPtr file, byte[] buf, int len );

        [DllImport( "zlibce1.dll", EntryPoint = "gzputs" )]
        public static extern int gzputs( IntPtr file, string s );

        /// <summary>
        /// Returns a pointer to the filled buffer, or zero at end of file or on error.
        /// </summary>
        [DllImport( "zlibce1.dll", EntryPoint = "gzgets" )]
        public static extern IntPtr gzgets( IntPtr file, byte[] buf, int len );

        [DllImport( "zlibce1.dll", EntryPoint = "gzputc" )]
        public static extern int gzputc( IntPtr file, char c );

        [DllImport( "zlibce1.dll", EntryPoint = "gzgetc" )]
        public static extern int gzgetc( IntPtr file );

        [DllImport( "zlibce1.dll", EntryPoint = "gzflush" )]
        public static extern int gzflush( IntPtr file, int flush );

        [DllImport( "zlibce1.dll", EntryPoint = "gzseek" )]
        public static extern uint gzseek( IntPtr file, uint offset, int whence );

        [DllImport( "zlibce1.dll", EntryPoint = "gzrewind" )]
        public static extern int gzrewind( IntPtr file );

        [DllImport( "zlibce1.dll", EntryPoint = "gztell" )]
        public static extern uint gztell( IntPtr file );

        [DllImport( "zlibce1.dll", EntryPoint = "gzeof" )]
        public static extern int gzeof( IntPtr file );

        [DllImport( "zlibce1.dll", EntryPoint = "gzclose" )]
        public static extern int gzclose( IntPtr file );

        /// <summary>
        /// Returns a pointer to zlib's message string and sets errnum to the error code.
        /// </summary>
        [DllImport( "zlibce1.dll", EntryPoint = "gzerror" )]
        public static extern IntPtr gzerror( IntPtr file, ref int errnum );
        private ZlibNative(){}

        public static void cTest()
        {
            StringBuilder s = new StringBuilder();
            int i;
            for( i = 0; i < 100; i++ )
                s.Append( "Text to be compressed\nΚείμενο προς συμπίεση\n" );
            // Encoding.Unicode writes UTF-16, two bytes per char, so the Greek and Latin text
            // encode the same way.
            byte[] source = Encoding.Unicode.GetBytes( s.ToString() );
            byte[] dest;
            // Room for the input plus 1% plus 12 bytes; for example 1000 source bytes give a
            // 1022-byte buffer.
            uint destLen = ( uint ) ( source.Length * 1.01m + 12 );
            dest = new byte[destLen];
            // The box shows only the return code (Z_OK on success); the compressed data is
            // discarded.
            MessageBox.Show( compress( dest, ref destLen, source, (uint) source.Length ).ToString() );
        }

    }
}
