/*
 * Base for single-byte encodings in which each char maps to exactly one byte and back, through the
 * FromUnicode and ToUnicode pair supplied by subclasses. Byte and char counts are therefore always
 * equal to the input length. GetBytes and GetChars snapshot the entire output array first, so a
 * conversion that throws part way restores it before rethrowing as ArgumentException. CtlByte and
 * CtlChar give subclasses a shared mapping for the 0–31 range, which depends on Alt.
 */
using System;
using System.Text;

namespace com.bratanix {
    public abstract class ZaltalinEncodingBase : Encoding {
        // This is to handle the control chars encoding correctly.
        public bool Alt = false;
        
        protected abstract byte FromUnicode( char c );
        protected abstract char ToUnicode( byte b );

        public override int GetMaxCharCount( int byteCount ) {
            return byteCount;
        }

        public override int GetMaxByteCount( int charCount ) {
            return charCount;
        }

        /// <summary>
        /// After validating the range, the count is the char count itself, because each char
        /// becomes one byte.
        /// </summary>
        public override int GetByteCount( char[] chars, int index, int count ) {
            if( chars == null)
                throw new ArgumentNullException();
            if( count < 0 || index < 0 || count + index > chars.Length)
                throw new ArgumentOutOfRangeException();
            return GetMaxByteCount( count );
        }

        public override int GetCharCount( byte[] bytes, int index, int count ) {
            if( bytes == null)
                throw new ArgumentNullException();
            if( count < 0 || index < 0 || count + index > bytes.Length)
                throw new ArgumentOutOfRangeException();
            return GetMaxCharCount( count );
        }

        // Return the resulting number of Bytes
        public override int GetBytes( char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex ) {
            if( chars == null || bytes == null )
                throw new ArgumentNullException();
            if( charIndex<0 || charCount<0 || byteIndex<0 || charIndex+charCount>chars.Length )
                throw new ArgumentOutOfRangeException();

            // The whole destination is copied, not just the target range, so the restore below
            // puts back every byte.
            byte[] oldBytes = new byte[bytes.Length];
            bytes.CopyTo( oldBytes, 0 );                
            
            try {
         
                for( int i = 0; i < charCount; i++ ) 
                    bytes[byteIndex+i] = FromUnicode(chars[charIndex+i]);

                return charCount;
            }
            catch( Exception ex ) {
                oldBytes.CopyTo( bytes, 0);
                throw new ArgumentException( string.Empty, ex );
            }
        }

        // Return the resulting number of Chars
        public override int GetChars( byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex ) {
            if( chars == null || bytes == null )
                throw new ArgumentNullException();
            if( charIndex<0 || byteCount<0 || byteIndex<0 || byteIndex+byteCount>bytes.Length )
                throw new ArgumentOutOfRangeException();
            
            char[] old = new char[chars.Length];
            chars.CopyTo( old, 0 );
            try {
                // One ToUnicode call per byte; the return value equals byteCount.
                for( int i = 0; i < byteCount; i++ )
                    chars[charIndex+i] = ToUnicode(bytes[byteIndex+i]);
                
                return byteCount;
            }
            catch( Exception ex ) {
                old.CopyTo( chars, 0);
                throw new ArgumentException( string.Empty, ex );
            }
        }

        protected byte CtlByte( char c ){
            byte b = 0;
            if( !Alt ) b = (byte) c;
            else {
                if( c == '\0' ) b = 0;
                else if( c >= '\u263A' && c <= '\u263B' ) b = (byte) (1+(c-'\u263A'));
                else if( c >= '\u2665' && c <= '\u2666' ) b = (byte) (3+(c-'\u2665'));
                else if( c == '\u2663' ) b = 5;
                else if( c == '\u2660' ) b = 6;
                else if( c == '\u25CF' ) b = 7;
                else if( c == '\u25D8' ) b = 8;
                else if( c == '\u25CB' ) b = 9;
                else if( c == '\u25D9' ) b = 10;
                else if( c == '\u2642' ) b = 11;
                else if( c == '\u2640' ) b = 12;
                else if( c >= '\u266A' && c <= '\u266B' ) b = (byte) (13+(c-'\u266A'));
                else if( c == '\u263C' ) b = 15;
                else if( c == '\u25BA' ) b = 16;
                else if( c == '\u25C4' ) b = 17;
                else if( c == '\u2195' ) b = 18;
                else if( c == '\u203C' ) b = 19;
                else if( c == '\u00B6' ) b = 20;
                else if( c == '\u00A7' ) b = 21;
                else if( c == '\u25AC' ) b = 22;
                else if( c == '\u21A8' ) b = 23;
                else if( c == '\u2191' ) b = 24;
                else if( c == '\u2193' ) b = 25;
                else if( c == '\u2192' ) b = 26;
                else if( c == '\u2190' ) b = 27;
                else if( c == '\u02DB' ) b = 28;
                else if( c == '\u2194' ) b = 29;
                else if( c == '\u25B2' ) b = 30;
                else if( c == '\u25BC' ) b = 31;
            }
            return b;
        }

        protected char CtlChar( byte b ) {
            char c = '\x0';
            if( !Alt ) c = (char)b;
            else {
                if( b == 0 ) c= '\0';
                else if( b >= 1 && b <= 2 ) c = (char)('\u263A'+(b-1));
                else if( b >= 3 && b <= 4 ) c = (char)('\u2665'+(b-3));
                else if( b == 5 ) c = '\u2663';
                else if( b == 6 ) c = '\u2660';
                else if( b == 7 ) c = '\u25CF';
                else if( b == 8 ) c = '\u25D8';
                else if( b == 9 ) c = '\u25CB';
                else if( b == 10 ) c = '\u25D9';
                else if( b == 11 ) c = '\u2642';
                else if( b == 12 ) c = '\u2640';
                else if( b >= 13 && b <= 14 ) c = (char)('\u266A'+(b-13));
                else if( b == 15 ) c = '\u263C';
                else if( b == 16 ) c = '\u25BA';
                else if( b == 17 ) c = '\u25C4';
                else if( b == 18 ) c = '\u2195';
                else if( b == 19 ) c = '\u203C';
                else if( b == 20 ) c = '\u00B6';
                else if( b == 21 ) c = '\u00A7';
                else if( b == 22 ) c = '\u25AC';
                else if( b == 23 ) c = '\u21A8';
                else if( b == 24 ) c = '\u2191';
                else if( b == 25 ) c = '\u2193';
                else if( b == 26 ) c = '\u2192';
                else if( b == 27 ) c = '\u2190';
                else if( b == 28 ) c = '\u02DB';
                else if( b == 29 ) c = '\u2194';
                else if( b == 30 ) c = '\u25B2';
                else if( b == 31 ) c = '\u25BC';
            }
            return c;
        }
    }
}
