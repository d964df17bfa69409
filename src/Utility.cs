/*
 * Saves a form's bounds, a rich text box's font and a group of static Form1 values under the
 * current user's registry, and reads them back. It also writes the two-column Form1.Lview list to
 * a semicolon-separated text file and reloads it, and it provides a matching pair of
 * character-substitution routines. SetReg and GetReg must agree on one key layout, in which every
 * value is the unnamed default value of its own subkey. StrFont and GetFont handle the Font branch
 * of that layout through a LOGFONT record. Encode and Decode must share the same tables, key
 * derivation and bit stepping, or text will not round-trip.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using System.Timers;
using System.Security.Cryptography;

namespace Eweretta
{
    /// <summary>
    /// Has no fields of its own; every method works on its arguments or on static members of Form1.
    /// </summary>
    class Utility
    {
        /// <summary>
        /// Managed mirror of the Win32 LOGFONT record, passed to Font.ToLogFont and
        /// Font.FromLogFont; the field order and types must follow the native layout, and it is a
        /// class so that ToLogFont can fill the instance in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class LOGFONT
        {
            public Int32 lfHeight;
            public Int32 lfWidth;
            public Int32 lfEscapement;
            public Int32 lfOrientation;
            public Int32 lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            /// <summary>
            /// The face name is marshaled as a fixed buffer of 32 characters, matching the native
            /// record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        /// <summary>
        /// Writes the form's bounds, the box's font and the Form1 values under the current user's
        /// Software key; every exception is swallowed, and a null from CreateSubKey stops the
        /// writing, so values written before that point stay in the registry.
        /// </summary>
        public void SetReg(Form frm, RichTextBox rbox)
        {
            int n = 0;
            string s = "";
            Point loc = frm.Location;
            Size sz = frm.Size;
            // A maximized or minimized window stores a fixed origin of 0,0 and a size of 500 by
            // 700 instead of its current bounds.
            if (frm.WindowState == FormWindowState.Maximized || frm.WindowState == FormWindowState.Minimized)
            {
                loc.X = 0;
                loc.Y = 0;
                sz.Width = 500;
                sz.Height = 700;
            }
            // A width or height below 20 is replaced independently, so a stored size of 10 by 600
            // becomes 500 by 600.
            if(sz.Width < 20)   sz.Width = 500;
            if(sz.Height < 20)  sz.Height = 700;


            // Slots are reused below: 6 and 7 first hold SizW and SizH, then Font and Misc.
            Microsoft.Win32.RegistryKey[] rkey = new Microsoft.Win32.RegistryKey[20];
            try
            {
                 // Opened writable because subkeys are created beneath it; if it is missing,
                 // nothing is written.
                 rkey[0] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                 if(rkey[0] == null)
                    return;

                 rkey[1] = rkey[0].CreateSubKey("Example Vendor Ltd");
                 if(rkey[1] == null)
                    return;
                 rkey[2] = rkey[1].CreateSubKey("Eweretta");
                 if(rkey[2] == null)
                    return;
                 rkey[3] = rkey[2].CreateSubKey("Position");
                 if(rkey[3] == null)
                    return;
                 rkey[4] = rkey[3].CreateSubKey("LocX");
                 if (rkey[4] == null)
                     return;
                 // Each setting is a subkey whose unnamed default value holds the number, which is
                 // the layout GetReg reads.
                 rkey[4].SetValue("", loc.X, Microsoft.Win32.RegistryValueKind.DWord);
                 rkey[5] = rkey[3].CreateSubKey("LocY");
                 if (rkey[5] == null)
                     return;
                 rkey[5].SetValue("", loc.Y, Microsoft.Win32.RegistryValueKind.DWord);
                 rkey[6] = rkey[3].CreateSubKey("SizW");
                 if (rkey[6] == null)
                     return;
                 rkey[6].SetValue("", sz.Width, Microsoft.Win32.RegistryValueKind.DWord);
                 rkey[7] = rkey[3].CreateSubKey("SizH");
                 if (rkey[7] == null)
                     return;
                 rkey[7].SetValue("", sz.Height, Microsoft.Win32.RegistryValueKind.DWord);

                 // The Font subkey is filled by StrFont, which swallows its own errors, so a
                 // failed font write does not stop the Misc values.
                 rkey[6] = rkey[2].CreateSubKey("Font");
                 if (rkey[6] == null)
                     return;
                 StrFont(rkey[6], rbox.Font);

                 rkey[7] = rkey[2].CreateSubKey("Misc");
                 if (rkey[7] == null)
                     return;
                 rkey[8] = rkey[7].CreateSubKey("Xmin");
                 if (rkey[8] == null)
                     return;
                 s = Form1.Xmin.ToString("F3");
                 rkey[8].SetValue("", s, Microsoft.Win32.RegistryValueKind.String);
                 rkey[9] = rkey[7].CreateSubKey("Xmax");
                 if (rkey[9] == null)
                     return;
                 s = Form1.Xmax.ToString("F3");
                 rkey[9].SetValue("", s, Microsoft.Win32.RegistryValueKind.String);
                 rkey[10] = rkey[7].CreateSubKey("Xint");
                 if (rkey[10] == null)
                     return;
                 s = Form1.Xint.ToString("F3");
                 rkey[10].SetValue("", s, Microsoft.Win32.RegistryValueKind.String);
                 rkey[11] = rkey[7].CreateSubKey("Labint");
                 if (rkey[11] == null)
                     return;
                 rkey[11].SetValue("", Form1.Labint, Microsoft.Win32.RegistryValueKind.DWord);
                 // Booleans are stored as DWORD 1 for true and 0 for false.
                 n = 0;
                 if (Form1.Labpts)
                     n = 1;
                 rkey[12] = rkey[7].CreateSubKey("Labpts");
                 if (rkey[12] == null)
                     return;
                 rkey[12].SetValue("", n, Microsoft.Win32.RegistryValueKind.DWord);
                 n = 0;
                 if (Form1.Grid)
                     n = 1;
                 rkey[13] = rkey[7].CreateSubKey("Grid");
                 if (rkey[13] == null)
                     return;
                 rkey[13].SetValue("", n, Microsoft.Win32.RegistryValueKind.DWord);
                 rkey[14] = rkey[7].CreateSubKey("Ymin");
                 if (rkey[14] == null)
                     return;
                 s = Form1.Ymin.ToString("F3");
                 rkey[14].SetValue("", s, Microsoft.Win32.RegistryValueKind.String);
                 rkey[15] = rkey[7].CreateSubKey("Ymax");
                 if (rkey[15] == null)
                     return;
                 s = Form1.Ymax.ToString("F3");
                 rkey[15].SetValue("", s, Microsoft.Win32.RegistryValueKind.String);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores what SetReg wrote, in the same order: bounds first, then font, then the Misc
        /// values; a missing Position, Font or Misc key, or a missing Misc subkey, ends the method
        /// and leaves everything not yet read unchanged.
        /// </summary>
        public void GetReg(Form frm, RichTextBox rbox)
        {
            String s = "";
            int n = 0;
            string apath = "Software\\Example Vendor Ltd\\Eweretta\\";
            string spath = "";
            Point loc = new Point();
            Size sz = new Size();

            Microsoft.Win32.RegistryKey[] rkey = new Microsoft.Win32.RegistryKey[20];

            try
            {
                spath = apath + "Position";
                rkey[0] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(spath);
                if(rkey[0] == null)
                    return;
                rkey[1] = rkey[0].OpenSubKey("LocX");
                // A DWORD value comes back as an int; a missing LocX subkey makes rkey[1] null,
                // and the resulting exception lands in the catch below.
                loc.X = (int) rkey[1].GetValue("");
                rkey[2] = rkey[0].OpenSubKey("LocY");
                loc.Y = (int) rkey[2].GetValue("");
                // The location is applied before the size is read, so a failure on SizW or SizH
                // leaves the new location in place until the catch resets it.
                frm.Location = loc;
                rkey[3] = rkey[0].OpenSubKey("SizW");
                sz.Width = (int)rkey[3].GetValue("");
                rkey[4] = rkey[0].OpenSubKey("SizH");
                sz.Height = (int)rkey[4].GetValue("");
                frm.Size = sz;

                spath = apath + "Font";
                rkey[0] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(spath);
                if (rkey[0] == null)
                   return;
                // GetFont returns null instead of throwing, and that result is assigned to the box
                // as it is.
                rbox.Font = GetFont(rkey[0]);

                spath = apath + "Misc";
                rkey[0] = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(spath);
                if (rkey[0] == null)
                    return;
                // Stopping here keeps the Form1 values already read and leaves the rest at their
                // current values.
                rkey[8] = rkey[0].OpenSubKey("Xmin");
                if (rkey[8] == null)
                    return;
                s = (string)rkey[8].GetValue("");
                // Text that does not parse under the current culture throws a FormatException,
                // which also reaches the catch.
                Form1.Xmin = Convert.ToDouble(s);
                rkey[9] = rkey[0].OpenSubKey("Xmax");
                if (rkey[9] == null)
                    return;
                s = (string)rkey[9].GetValue("");
                Form1.Xmax = Convert.ToDouble(s);
 

                rkey[10] = rkey[0].OpenSubKey("Xint");
                if (rkey[10] == null)
                    return;
                s = (string)rkey[10].GetValue("");
                Form1.Xint = Convert.ToDouble(s);


                rkey[11] = rkey[0].OpenSubKey("Labint");
                if (rkey[11] == null)
                    return;
                Form1.Labint = (int)rkey[11].GetValue("");

                rkey[12] = rkey[0].OpenSubKey("Labpts");
                if (rkey[12] == null)
                    return;
                n = (int)rkey[12].GetValue("");
                // Only a stored 1 gives true; 0 or any other number gives false.
                Form1.Labpts = false;
                if (n == 1)
                    Form1.Labpts = true;

                
                rkey[13] = rkey[0].OpenSubKey("Grid");
                if (rkey[13] == null)
                    return;
                n = (int)rkey[13].GetValue("");
                Form1.Grid = false;
                if (n == 1)
                    Form1.Grid = true;


                rkey[14] = rkey[0].OpenSubKey("Ymin");
                if (rkey[14] == null)
                    return;
                s = (string)rkey[14].GetValue("");
                Form1.Ymin = Convert.ToDouble(s);

                rkey[15] = rkey[0].OpenSubKey("Ymax");
                if (rkey[15] == null)
                    return;
                s = (string)rkey[15].GetValue("");
                Form1.Ymax = Convert.ToDouble(s);



            }
            catch
            {
                // Any exception, including one raised while reading the font or the Misc values,
                // resets the window to 500 by 700 at 0,0, even if its bounds loaded correctly.
                frm.Size = new Size(500, 700);
                frm.Location = new Point(0, 0);
            }

            
        }

        /// <summary>
        /// Stores every LOGFONT field of the font as its own subkey under rb, named after the
        /// field; an exception stops the writing and is swallowed, so earlier fields stay written.
        /// </summary>
        public void StrFont(Microsoft.Win32.RegistryKey rb, Font font)
        {
            try
            {
                LOGFONT lf = new LOGFONT();

                // Fills lf in place from the font's properties.
                font.ToLogFont(lf);
                Microsoft.Win32.RegistryKey rkey = rb.CreateSubKey("lfHeight");
                rkey.SetValue("", lf.lfHeight, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfWidth");
                rkey.SetValue("", lf.lfWidth, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfEscapement");
                rkey.SetValue("", lf.lfEscapement, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfOrientation");
                rkey.SetValue("", lf.lfOrientation, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfWeight");
                rkey.SetValue("", lf.lfWeight, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfItalic");
                // The byte fields are widened to int so they can be stored as DWORD values.
                rkey.SetValue("", lf.lfItalic, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfUnderline");
                rkey.SetValue("", lf.lfUnderline, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfStrikeOut");
                rkey.SetValue("", lf.lfStrikeOut, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfCharSet");
                rkey.SetValue("", lf.lfCharSet, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfOutPrecision");
                rkey.SetValue("", lf.lfOutPrecision, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfClipPrecision");
                rkey.SetValue("", lf.lfClipPrecision, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfQuality");
                rkey.SetValue("", lf.lfQuality, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfPitchAndFamily");
                rkey.SetValue("", lf.lfPitchAndFamily, Microsoft.Win32.RegistryValueKind.DWord);
                rkey = rb.CreateSubKey("lfFaceName");
                // The face name is the only field stored as a string value.
                rkey.SetValue("", lf.lfFaceName, Microsoft.Win32.RegistryValueKind.String);
               

            }
            catch
            {
            }

        }
        /// <summary>
        /// Rebuilds a Font from the subkeys StrFont wrote; a missing subkey gives a null key and an
        /// exception, and any exception makes the result null.
        /// </summary>
        public Font GetFont(Microsoft.Win32.RegistryKey rb)
        {
            LOGFONT lf = new LOGFONT();
            try
            {
                int n;

                Microsoft.Win32.RegistryKey rkey = rb.OpenSubKey("lfHeight");
                lf.lfHeight = (int)rkey.GetValue("");
                rkey = rb.OpenSubKey("lfWidth");
                lf.lfWidth = (int)rkey.GetValue("");
                rkey = rb.OpenSubKey("lfEscapement");
                lf.lfEscapement = (int)rkey.GetValue("");
                rkey = rb.OpenSubKey("lfOrientation");
                lf.lfOrientation = (int)rkey.GetValue("");
                rkey = rb.OpenSubKey("lfWeight");
                lf.lfWeight = (int)rkey.GetValue("");
                rkey = rb.OpenSubKey("lfItalic");
                // DWORDs come back as int and are narrowed to byte; values written by StrFont came
                // from bytes, so they fit in 0 to 255.
                n = (int)rkey.GetValue("");
                lf.lfItalic = (byte)n;
                rkey = rb.OpenSubKey("lfUnderline");
                n = (int)rkey.GetValue("");
                lf.lfUnderline =(byte) n;
                rkey = rb.OpenSubKey("lfStrikeOut");
                n = (int)rkey.GetValue("");
                lf.lfStrikeOut = (byte)n;
                rkey = rb.OpenSubKey("lfCharSet");
                n = (int)rkey.GetValue("");
                lf.lfCharSet = (byte)n;
                rkey = rb.OpenSubKey("lfOutPrecision");
                n = (int)rkey.GetValue("");
                lf.lfOutPrecision = (byte)n;
                rkey = rb.OpenSubKey("lfClipPrecision");
                n = (int)rkey.GetValue("");
                lf.lfClipPrecision = (byte)n;
                rkey = rb.OpenSubKey("lfQuality");
                n = (int)rkey.GetValue("");
                lf.lfQuality = (byte)n;
                rkey = rb.OpenSubKey("lfPitchAndFamily");
                n = (int)rkey.GetValue("");
                lf.lfPitchAndFamily = (byte)n;
                rkey = rb.OpenSubKey("lfFaceName");
                lf.lfFaceName = (string)rkey.GetValue("");

                // Builds the font from the refilled record, so height, weight, style flags and
                // face name all come from the registry.
                return Font.FromLogFont(lf);
            }
            catch
            {
                return null;
            }
          
        }

        /// <summary>
        /// Substitutes each character of key using pass as the secret: a character's position in T1
        /// selects the character at that position in T2 or T3, and a bit of a number derived from
        /// pass chooses which table. Any character of key or pass that is not in T1 makes the whole
        /// result the text "Error".
        /// </summary>
        public string Encode(string key, string pass)
        {
            // T1 is the table that positions are looked up in; T2 and T3 are read at the same
            // positions, so Decode inverts the mapping by looking up in T2 or T3 and reading T1.
            string T1 = "~!@#$%^&*()_+QWERTYUIOP{}|ASD FGHJKL:\"ZXCVBNM<>?`1234567890-=qwerty";
            T1 = T1 + "uiop[]\\asdfghjkl;'zxcvbnm,./\r\n";
            string T2 = "SxqGb\"wv8PehrQRf5M]9 tu@B(m,'p1^sd>?W+ZN\\K-!7E4a}6yV<ki`olC)2IgT~X";
            T2 = T2 + ":#0$L*JH%&_Y3U=[j;O{|Azcn./FD";
            string T3 = "Pd9SNBxrQqMZse,u8@Gb\"w_E:I!0$C^H3&nA(R'K[6ckl`o#1{7m+ Ypz-%y>h?Ov\\W";
            T3 = T3 + "}i5gfJ)X.4L/=Uj*|T~FDV;at<2]";


            string s1 = key;
            string s2 = pass;
            int len1 = s1.Length;
            int len2 = s2.Length;
            int h, i, j, k;
            char c;
            string etext = "";

            j = 0;
            i = 0;
            // The derived number j is the sum of the T1 positions of the pass characters, so
            // characters at positions 3 and 5 give 8; an empty pass gives 0.
            while (i < len2)
            {
                k = T1.IndexOf(s2[i]);
                if (k == -1)
                    return "Error";
                j = j + k;
                i = i + 1;
            }
            // Equals 1001 times the sum, so 8 becomes 8008; a very long pass can exceed the int
            // range, and the sum then wraps in the default unchecked context.
            j = j + 1000 * j;
            i = 0;
            h = 0;

            while (h < len1)
            {
                c = s1[h];
                // Carriage return, line feed and tab are copied unchanged and do not advance the
                // bit counter, so Decode, which skips the same characters, stays aligned.
                if (c == '\r' || c == '\n' || c == '\t')
                {
                    etext = etext + c;
                    if (i > 32) i = 0;
                    h = h + 1;
                    continue;
                }
                k = T1.IndexOf(c);
                if (k == -1)
                    return "Error";


                // For j = 8008, binary 1111101001000, bit 0 is clear, so the first character is
                // taken from T3, while bit 3 is set, so the fourth character is taken from T2.
                // With j = 0 every character comes from T3.
                if (((j >> i) & 1) == 1)
                    c = T2[k];
                else
                    c = T3[k];
                etext = etext + c;

                i = i + 1;
                // The counter cycles through 0 to 32; for 32, C# masks an int shift count to its
                // low five bits, so bit 0 of j is tested again.
                if (i > 32)
                    i = 0;

                h = h + 1;
            }

            return etext;

        }
        /// <summary>
        /// Reverses Encode with the same pass: the bit of j selects T2 or T3, the character's
        /// position in that table is found, and the character at that position in T1 is emitted. A
        /// character absent from the chosen table gives "Error".
        /// </summary>
        public string Decode(string key, string pass)
        {
            string T1 = "~!@#$%^&*()_+QWERTYUIOP{}|ASD FGHJKL:\"ZXCVBNM<>?`1234567890-=qwerty";
            T1 = T1 + "uiop[]\\asdfghjkl;'zxcvbnm,./\r\n";
            string T2 = "SxqGb\"wv8PehrQRf5M]9 tu@B(m,'p1^sd>?W+ZN\\K-!7E4a}6yV<ki`olC)2IgT~X";
            T2 = T2 + ":#0$L*JH%&_Y3U=[j;O{|Azcn./FD";
            string T3 = "Pd9SNBxrQqMZse,u8@Gb\"w_E:I!0$C^H3&nA(R'K[6ckl`o#1{7m+ Ypz-%y>h?Ov\\W";
            T3 = T3 + "}i5gfJ)X.4L/=Uj*|T~FDV;at<2]";

            string s1 = key;
            string s2 = pass;
            int len1 = s1.Length;
            int len2 = s2.Length;
            int h, i, j, k;
            char c;
            string dtext = "";


            j = 0;
            i = 0;
            while (i < len2)
            {
                k = T1.IndexOf(s2[i]);
                if (k == -1)
                    return "Error";
                j = j + k;
                i = i + 1;
            }
            j = j + 1000 * j;
            i = 0;
            h = 0;




            while (h < len1)
            {
                // key is the same string as s1, so this matches Encode's per-character walk.
                c = key[h];
                if (c == '\r' || c == '\n' || c == '\t')
                {
                    if (i > 32) i = 0;
                    dtext = dtext + c;
                    h = h + 1;
                    continue;
                }
                    

                // The table choice must use the same bit index as Encode for this character, which
                // is why the counter advances only after the lookup.
                if (((j >> i) & 1) == 1)
                    k = T2.IndexOf(c);
                else
                    k = T3.IndexOf(c);

                // Advancing before the error check does not change the output, since an error
                // returns at once.
                i = i + 1;
                if (i > 32)
                    i = 0;

                if (k == -1)
                    return "Error";

                // Position k in T1 is the original character, because Encode wrote T2[k] or T3[k]
                // for it.
                c = T1[k];

                dtext = dtext + c;
                h = h + 1;

            }


            return dtext;

        }



        /// <summary>
        /// Writes each list item as its trimmed text, a semicolon and its trimmed first sub item,
        /// one line per item; every item needs at least one sub item beyond its text. Returns false
        /// after showing the exception message if anything fails.
        /// </summary>
        public bool SaveFile(string fil)
        {
            char[] delim = new char[1];
            delim[0] = ';';
            string s;

            try
            {
                using (StreamWriter outfile = new StreamWriter(fil))
                {
                    foreach (ListViewItem lvi in Form1.Lview.Items)
                    {
                        // A semicolon inside the item text splits that line at the wrong place
                        // when LoadFile reads it back; semicolons in the sub item are kept whole.
                        s = lvi.Text.Trim() + delim[0];
                        s = s + lvi.SubItems[1].Text.Trim() + "\r\n";
                        outfile.Write(s);
                    }
                    outfile.Flush();
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }


        }

        /// <summary>
        /// Replaces the list with the lines of the file, splitting each at its first semicolon;
        /// returns true and scrolls to the last item on success, false on any exception.
        /// </summary>
        public bool LoadFile(string fil)
        {
            char[] delim = new char[1];
            delim[0] = ';';
            string[] parms;
            string s = "";

            // The list is cleared before the file is opened, so a failure leaves it empty or
            // holding the lines added before the error.
            Form1.Lview.Items.Clear();

            try
            {
                using (StreamReader infile = new StreamReader(fil))
                {
                    while (!(infile.EndOfStream))
                    {
                        s = infile.ReadLine();
                        // A count of 2 keeps every later semicolon in the second part, so "a;b;c"
                        // gives "a" and "b;c".
                        parms = s.Split(delim, 2);
                        ListViewItem lvitem = new ListViewItem(parms[0], 0);
                        // A line with no semicolon yields a single part, so this index throws and
                        // LoadFile returns false.
                        lvitem.SubItems.Add(parms[1]);
                        Form1.Lview.Items.Add(lvitem);
                    }
                    
                }
                 // Runs only after every line is read, so the view ends on the last loaded item.
                 Vlast();
                 return true;
            }
            catch
            {
                return false;
            }
       }

        /// <summary>
        /// Scrolls Form1.Lview so its last item is visible; an empty list is left as it is.
        /// </summary>
        private void Vlast()
        {
            int val = Form1.Lview.Items.Count;

            if (val != 0)
                Form1.Lview.EnsureVisible(val - 1);
            else
                return;
        }

    }
}
