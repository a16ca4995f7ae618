using System.Runtime.InteropServices;

// μετατροπή κειμένου ανάμεσα σε unicode/ελληνικο
namespace com.bratanix {
 /// <summary>
 /// Maps text to and from a single-byte Greek code page. Both directions agree on the mapped
 /// ranges.
 /// </summary>
 public class G437Encoding : IncaEncodingBase {
  /// <summary>
  /// Code points below 128 pass through unchanged. Unmapped characters become '_' unless Alt is set
  /// and CtlByte returns a nonzero byte for them.
  /// </summary>
  protected override byte FromUnicode(char c) {
   byte val;
   // In the capital range the minus one closes the gap at 0x03a2, so 0x03a1 is 144 and 0x03a3 is
   // 145. By offset from 152, 0x03c2 and 0x03c3 would take 169 and 170. They take them the other
   // way round, and ToUnicode mirrors this.
   if (c>=0 && c<128) val=(byte)c;
   else if (c>=0x0391 && c<=0x03a9) val=(byte)(128+c-0x0391-(c>0x03a1?1:0));
   else if (c>=0x03b1 && c<=0x03c8 && c!=0x03c2 && c!=0x03c3) val=(byte)(152+(byte)(c-0x03b1));
   else if (c==0x03c2) val=170;
   else if (c==0x03c3) val=169;
   else if (c==0x03c9) val=224;
   else if (c==0x0386) val=234;
   else if (c>=0x0388 && c<=0x038f) val=(byte)(235+c-0x0388-(c>0x038a?1:0)-(c>0x038c?1:0));
   else if (c>=0x03aa && c<=0x03ab) val=(byte)(244+c-0x03aa);
   else if (c>=0x03ac && c<=0x03ae) val=(byte)(225+c-0x03ac);
   else if (c==0x03af) val=229;
   else if (c>=0x03cc && c<=0x03cd) val=(byte)(230+c-0x03cc);
   else if (c==0x03ce) val=233;
   else if (c==0x03ca) val=228; // iota+diaeresis, fallback on iota (228)
   else if (c==0x03cb || c==0x03b0) val=232; // upsilon+diaeresis, fallback on upsilon (232)
   else if (c==0x0390) val=228; // iota+diaeresis+oxia, fallback on iota (228)
   else if (c==0x037e) val=(byte)';'; // semicolon
   else if (c>=0x2591 && c<=0x2593) val=(byte)(176+c-0x2591);
   else if (c==0x2500) val=(byte)'\xC4';
   else if (c==0x2502) val=(byte)'\xB3';
   else if (c==0x250c) val=(byte)'\xDA';
   else if (c==0x2510) val=(byte)'\xBF';
   else if (c==0x2514) val=(byte)'\xC0';
   else if (c==0x2518) val=(byte)'\xD9';
   else if (c==0x251c) val=(byte)'\xC3';
   else if (c==0x2524) val=(byte)'\xB4';
   else if (c==0x252c) val=(byte)'\xC2';
   else if (c==0x2534) val=(byte)'\xC1';
   else if (c==0x253c) val=(byte)'\xC5';
   else if (c==0x2550) val=(byte)'\xCD';
   else if (c==0x2551) val=(byte)'\xBA';
   else if (c>=0x2552 && c<=0x2553) val=(byte)(213+c-0x2552);
   else if (c==0x2554) val=(byte)'\xC9';
   else if (c>=0x2555 && c<=0x2556) val=(byte)(184-(c-0x2555));
   else if (c==0x2557) val=(byte)'\xBB';
   else if (c>=0x2558 && c<=0x2559) val=(byte)(212-(c-0x2558));
   else if (c==0x255a) val=(byte)'\xC8';
   else if (c>=0x255b && c<=0x255d) val=(byte)(190-(c-0x255b));
   else if (c>=0x255e && c<=0x255f) val=(byte)(198+c-0x255e);
   else if (c==0x2560) val=(byte)'\xCC';
   else if (c>=0x2561 && c<=0x2562) val=(byte)(181+c-0x2561);
   else if (c==0x2563) val=(byte)'\xB9';
   else if (c>=0x2564 && c<=0x2565) val=(byte)(209+c-0x2564);
   else if (c==0x2566) val=(byte)'\xCB';
   else if (c>=0x2567 && c<=0x2568) val=(byte)(207+c-0x2567);
   else if (c==0x2569) val=(byte)'\xCA';
   else if (c>=0x256a && c<=0x256b) val=(byte)(216-(c-0x256a));
   else if (c==0x256c) val=(byte)'\xCE';
   else if (c==0x2580) val=(byte)'\xDF';
   else if (c==0x2584) val=(byte)'\xDC';
   else if (c==0x2588) val=(byte)'\xDB';
   else if (c==0x258c) val=(byte)'\xDD';
   else if (c==0x2590) val=(byte)'\xDE';
   else if (c==0x00b1) val=(byte)'\xF1';
   else if (c>=0x2264 && c<=0x2265) val=(byte)(243-(c-0x2264));
   else if (c==0x00f7) val=(byte)'\xF6';
   else if (c==0x2248) val=(byte)'\xF7';
   else if (c==0x00b0) val=(byte)'\xF8';
   else if (c==0x25aa) val=(byte)'\xF9';
   else if (c==0x2022) val=(byte)'\xFA';
   else if (c==0x221a) val=(byte)'\xFB';
   else if (c==0x207f) val=(byte)'\xFC';
   else if (c==0x00b2) val=(byte)'\xFD';
   else if (c==0x25a0) val=(byte)'\xFE';
   else if (c==0xfffc) val=(byte)'\xFF';
   else if (Alt && CtlByte(c)!=0) val=CtlByte(c);
   else val=(byte)'_';
   return val;
  }

  /// <summary>
  /// Inverse mapping. Bytes 0-31 go through CtlChar, unlike FromUnicode, which copies code points
  /// below 32 unchanged.
  /// </summary>
  protected override char ToUnicode(byte b) {
   char c;
   // Byte 228 decodes to 0x03ca and 232 to 0x03cb, so 0x0390 and 0x03b0 do not come back as
   // themselves. The 0x0388 run splits into 235-237, 238 and 239-240, matching the two skips in
   // FromUnicode.
   if (b>=32 && b<128) c=(char)b;
   else if (b>=128 && b<=144) c=(char)(0x0391+(b-128));
   else if (b>=145 && b<=151) c=(char)(0x03a3+(b-145));
   else if (b>=152 && b<=175 && b!=169 && b!=170) c=(char)(0x03b1+(b-152));
   else if (b>=169 && b<=170) c=(char)(0x03c3-(b-169));
   else if (b==224) c=(char)0x03c9;
   else if (b>=225 && b<=227) c=(char)(0x03ac+(b-225));
   else if (b==228) c=(char)0x03ca;
   else if (b==229) c=(char)0x03af;
   else if (b>=230 && b<=231) c=(char)(0x03cc+(b-230));
   else if (b==232) c=(char)0x03cb;
   else if (b==233) c=(char)0x03ce;
   else if (b==234) c=(char)0x0386;
   else if (b>=235 && b<=237) c=(char)(0x0388+(b-235));
   else if (b==238) c=(char)0x038c;
   else if (b>=239 && b<=240) c=(char)(0x038e+(b-239));
   else if (b>=244 && b<=245) c=(char)(0x03aa+(b-244));
   else if (b>=176 && b<=178) c=(char)(0x2591+(b-176));
   else if (b==179) c=(char)0x2502;
   else if (b==180) c=(char)0x2524;
   else if (b>=181 && b<=182) c=(char)(0x2561+(b-181));
   else if (b==183) c=(char)0x2556;
   else if (b==184) c=(char)0x2555;
   else if (b==185) c=(char)0x2563;
   else if (b==186) c=(char)0x2551;
   else if (b==187) c=(char)0x2557;
   else if (b==188) c=(char)0x255d;
   else if (b==189) c=(char)0x255c;
   else if (b==190) c=(char)0x255b;
   else if (b==191) c=(char)0x2510;
   else if (b==192) c=(char)0x2514;
   else if (b==193) c=(char)0x2534;
   else if (b==194) c=(char)0x252c;
   else if (b==195) c=(char)0x251c;
   else if (b==196) c=(char)0x2500;
   else if (b==197) c=(char)0x253c;
   else if (b>=198 && b<=199) c=(char)(0x255e+(b-198));
   else if (b==200) c=(char)0x255a;
   else if (b==201) c=(char)0x2554;
   else if (b==202) c=(char)0x2569;
   else if (b==203) c=(char)0x2566;
   else if (b==204) c=(char)0x2560;
   else if (b==205) c=(char)0x2550;
   else if (b==206) c=(char)0x256c;
   else if (b>=207 && b<=208) c=(char)(0x2567+(b-207));
   else if (b>=209 && b<=210) c=(char)(0x2564+(b-209));
   else if (b==211) c=(char)0x2559;
   else if (b==212) c=(char)0x2558;
   else if (b>=213 && b<=214) c=(char)(0x2552+(b-213));
   else if (b==215) c=(char)0x256b;
   else if (b==216) c=(char)0x256a;
   else if (b==217) c=(char)0x2518;
   else if (b==218) c=(char)0x250c;
   else if (b==219) c=(char)0x2588;
   else if (b==220) c=(char)0x2584;
   else if (b==221) c=(char)0x258c;
   else if (b==222) c=(char)0x2590;
   else if (b==223) c=(char)0x2580;
   else if (b==241) c=(char)0x00b1;
   else if (b==242) c=(char)0x2265;
   else if (b==243) c=(char)0x2264;
   else if (b==246) c=(char)0x00f7;
   else if (b==247) c=(char)0x2248;
   else if (b==248) c=(char)0x00b0;
   else if (b==249) c=(char)0x25aa;
   else if (b==250) c=(char)0x2022;
   else if (b==251) c=(char)0x221a;
   else if (b==252) c=(char)0x207f;
   else if (b==253) c=(char)0x00b2;
   else if (b==254) c=(char)0x25a0;
   else if (b==255) c=(char)0xfffc;
   else if (b>=0 && b<=31) c=CtlChar(b);
   else c='_';
   return c;
  }
 }

}
