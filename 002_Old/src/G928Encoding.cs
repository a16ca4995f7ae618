using System;
using System.Text;
using System.Runtime.InteropServices;

// μετατροπή κειμένου ανάμεσα σε unicode/ελληνικο
namespace com.bratanix {

 /// <summary>
 /// Base for single-byte encodings. Every char maps to exactly one byte and back, so byte and char
 /// counts are always equal. Subclasses supply the per-unit mapping.
 /// </summary>
 public abstract class IncaEncodingBase : System.Text.Encoding {

  /// <summary>
  /// When true, bytes 1 to 31 decode to the symbols in CtlChar, and those symbols encode back to
  /// the same bytes.
  /// </summary>
  public bool Alt;

  protected abstract byte FromUnicode(char c);
                                       
  protected abstract char ToUnicode(byte b);

  public override int GetMaxCharCount(int byteCount) {
   return byteCount;
  }

  public override int GetMaxByteCount(int charCount) {
   return charCount;
  }

  public override int GetByteCount(char[] chars, int index, int count) {
   if (chars==null) throw new System.ArgumentNullException();
   if (count<0 || index<0 || count+index>chars.Length) throw new System.ArgumentOutOfRangeException();
   return GetMaxByteCount(count);
  }

  public override int GetCharCount(byte[] bytes, int index, int count) {
   if (bytes==null) throw new System.ArgumentNullException();
   if (count<0 || index<0 || count+index>bytes.Length) throw new System.ArgumentOutOfRangeException();
   return GetMaxCharCount(count);
  }

  public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) {
   if (chars==null || bytes==null) throw new System.ArgumentNullException();
   if (charIndex<0 || charCount<0 || byteIndex<0 || charIndex+charCount>chars.Length) throw new System.ArgumentOutOfRangeException();
   // backup previous state of bytes array (deal with unmappable characters)
   byte[] cache=new byte[bytes.Length];
   bytes.CopyTo(cache,0);
   // If the output array is too short for charCount, the write throws. The catch then restores the
   // whole array, so a failed call leaves no partial output, and rethrows as ArgumentException.
   try {
    for (int i=0; i<charCount; i++) bytes[byteIndex+i]=FromUnicode(chars[charIndex+i]);
    return charCount;
   }
   catch (Exception e) {
    cache.CopyTo(bytes,0);
    throw new System.ArgumentException(string.Empty,e);
   }
  }

  public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) {
   if (chars==null || bytes==null) throw new System.ArgumentNullException();
   if (charIndex<0 || byteCount<0 || byteIndex<0 || byteIndex+byteCount>bytes.Length) throw new System.ArgumentOutOfRangeException();
   // backup previous state of chars array (deal with unmappable characters)
   char[] cache=new char[chars.Length];
   chars.CopyTo(cache,0);
   // Same all-or-nothing rule as GetBytes.
   try {
    for (int i=0; i<byteCount; i++) chars[charIndex+i]=ToUnicode(bytes[byteIndex+i]);
    return byteCount;
   }
   catch (Exception e) {
    cache.CopyTo(chars,0);
    throw new System.ArgumentException(string.Empty,e);
   }
  }

  /// <summary>
  /// Inverse of CtlChar. In Alt mode a char that is not one of the symbols gives 0, which
  /// FromUnicode treats as unmapped. Without Alt the low byte of the char is returned.
  /// </summary>
  protected byte CtlByte(char c) {
   byte val=0;
   if (Alt) {
    if (c==0) {
     val=0;
    }
    else if (c>=0x263a && c<=0x263b) {
     val=(byte)(0x01+(c-0x263a));
    }
    else if (c>=0x2665 && c<=0x2666) {
     val=(byte)(0x03+(c-0x2665));
    }
    else if (c==0x2663) {
     val=0x05;
    }
    else if (c==0x2660) {
     val=0x06;
    }
    else if (c==0x25cf) {
     val=0x07;
    }
    else if (c==0x25d8) {
     val=0x08;
    }
    else if (c==0x25cb) {
     val=0x09;
    }
    else if (c==0x25d9) {
     val=0x0a;
    }
    else if (c==0x2642) {
     val=0x0b;
    }
    else if (c==0x2640) {
     val=0x0c;
    }
    else if (c>=0x266a && c<=0x266b) {
     val=(byte)(0x0d+(c-0x266a));
    }
    else if (c==0x263c) {
     val=0x0f;
    }
    else if (c==0x25ba) {
     val=0x10;
    }
    else if (c==0x25c4) {
     val=0x11;
    }
    else if (c==0x2195) {
     val=0x12;
    }
    else if (c==0x203c) {
     val=0x13;
    }
    else if (c==0xb6) {
     val=0x14;
    }
    else if (c==0xa7) {
     val=0x15;
    }
    else if (c==0x25ac) {
     val=0x16;
    }
    else if (c==0x21a8) {
     val=0x17;
    }
    else if (c==0x2191) {
     val=0x18;
    }
    else if (c==0x2193) {
     val=0x19;
    }
    else if (c==0x2192) {
     val=0x1a;
    }
    else if (c==0x2190) {
     val=0x1b;
    }
    else if (c==0x02db) {
     val=0x1c;
    }
    else if (c==0x2194) {
     val=0x1d;
    }
    else if (c==0x25b2) {
     val=0x1e;
    }
    else if (c==0x25bc) {
     val=0x1f;
    }
   }
   else {
    val=(byte)c;
   }
   return val;
  }

  protected char CtlChar(byte b) {
   char val='\0';
   if (Alt) {
    if (b==0) {
     val='\0';
    }
    else if (b>=0x01 && b<=0x02) {
     val=(char)(0x263a+(b-0x01));
    }
    else if (b>=0x03 && b<=0x04) {
     val=(char)(0x2665+(b-0x03));
    }
    else if (b==0x05) {
     val='♣';
    }
    else if (b==0x06) {
     val='♠';
    }
    else if (b==0x07) {
     val='●';
    }
    else if (b==0x08) {
     val='◘';
    }
    else if (b==0x09) {
     val='○';
    }
    else if (b==0x0a) {
     val='◙';
    }
    else if (b==0x0b) {
     val='♂';
    }
    else if (b==0x0c) {
     val='♀';
    }
    else if (b>=0x0d && b<=0x0e) {
     val=(char)(0x266a+(b-0x0d));
    }
    else if (b==0x0f) {
     val='☼';
    }
    else if (b==0x10) {
     val='►';
    }
    else if (b==0x11) {
     val='◄';
    }
    else if (b==0x12) {
     val='↕';
    }
    else if (b==0x13) {
     val='‼';
    }
    else if (b==0x14) {
     val='¶';
    }
    else if (b==0x15) {
     val='§';
    }
    else if (b==0x16) {
     val='▬';
    }
    else if (b==0x17) {
     val='↨';
    }
    else if (b==0x18) {
     val='↑';
    }
    else if (b==0x19) {
     val='↓';
    }
    else if (b==0x1a) {
     val='→';
    }
    else if (b==0x1b) {
     val='←';
    }
    else if (b==0x1c) {
     val='˛';
    }
    else if (b==0x1d) {
     val='↔';
    }
    else if (b==0x1e) {
     val='▲';
    }
    else if (b==0x1f) {
     val='▼';
    }
   }
   else {
    val=(char)b;
   }
   return val;
  }
 }

 /// <summary>
 /// Chars 0 to 160 and a few Latin-1 chars keep their value. Greek 0x0384 to 0x03CE shifts down to
 /// bytes 180 to 254, e.g. 0x03CE gives 180+0x4A=254. Anything else encodes as '_'.
 /// </summary>
 public class G928Encoding : IncaEncodingBase {
  protected override byte FromUnicode(char c) {
   byte val;
   // Controls below 32 pass through even in Alt mode, so a control char and its Alt symbol both
   // encode to the same byte.
   if (c>=0 && c<32) val=(byte)c;
   else if ((c>=32 && c<=160) || c==163 || (c>=166 && c<=169) || (c>=171 && c<=173) || (c>=176 && c<=179) || c==0xb7 || c==0xbb || c==0xbd) val=(byte)c;
   else if (c>=0x2018 && c<=0x2019) val=(byte)(161+c-0x2018);
   else if (c==0x20ac) val=164;
   else if (c==0x20af) val=165;
   else if (c==0x037a) val=170;
   else if (c==0x2015) val=175;
   else if ((c>=0x0384 && c<=0x0386) || (c>=0x0388 && c<=0x038a) || c==0x038c || (c>=0x038e && c<=0x03a1) || (c>=0x03a3 && c<=0x03ce)) val=(byte)(180+c-0x0384);
   else if (c==0xfffc) val=255;
   else if (Alt && CtlByte(c)!=0) val=CtlByte(c);
   else val=(byte)'_';
   return val;
  }

  protected override char ToUnicode(byte b) {
   char c;
   // Bytes 183, 187 and 189 match the Latin-1 branch before the Greek range. Byte 210 matches no
   // branch and decodes to '_'.
   if (b>=0 && b<=31) c=CtlChar(b);
   else if (b>=32 && b<128) c=(char)b;
   else if ((b>=128 && b<=160) || b==163 || (b>=166 && b<=169) || (b>=171 && b<=173) || (b>=176 && b<=179) || b==183 || b==187 || b==189) c=(char)b;
   else if (b>=161 && b<=162) c=(char)(0x2018+(b-161));
   else if (b==164) c=(char)0x20ac;
   else if (b==165) c=(char)0x20af;
   else if (b==170) c=(char)0x037a;
   else if (b==175) c=(char)0x2015;
   else if ((b>=180 && b<=182) || (b>=184 && b<=186) || b==188 || (b>=190 && b<=209) || (b>=211 && b<=254)) c=(char)(0x0384+(b-180));
   else if (b==255) c=(char)0xfffc;
   else c='_';
   return c;
  }
 }

}
