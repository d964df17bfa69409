/*
 * Implements a registry-backed trial and registration check: a five-field key string (id, install
 * number, install time in seconds, use count, user name) is encrypted by a password-driven
 * character substitution and stored as the default value of a key under HKEY_CURRENT_USER.
 * VerifyKey is the entry point; it loads its arguments into the fields, then reads, installs or
 * rebuilds the key at a main path and a second path, counting uses and elapsed days. ReadKey,
 * WriteKey, InstallKey and the count and time helpers all act on whatever path m_kpath last held,
 * so each SetKpath call chooses which registry location the next step touches. When the trial
 * ends, AskForKey accepts a typed code and PermKey marks the key permanent by setting its count
 * above the limit. ParserException, an exception carrying an expression, token and position, is
 * defined alongside.
 */
using System;
using Microsoft.Win32; // RegistryKey

namespace Eweretta {

// CRkey -- Copy Right Key Class
//
// Register, Verify, and Validate registration key protect programs
//

public class CRkey
{		
	/// <summary>
	/// Backslash-separated registry path below HKEY_CURRENT_USER, for example "Software\A\B"; it
	/// needs at least one backslash or WriteKey refuses to write.
	/// </summary>
	private          string m_kpath;
	private          string m_abort;
	private          int    m_maxdays = 30 ; // 30 day trial period
	/// <summary>
	/// A count equal to this value means expired, and this value plus 9 (59 with the default) means
	/// permanent.
	/// </summary>
	private          int    m_maxcnt  = 50 ; // 50 tries per 30 day trial

 	/// <summary>
 	/// InstallKey requires exactly 10 characters; the last three are read as a number whose value
 	/// mod 100 flags an update build, so "200" is a full version and "201" an update.
 	/// </summary>
 	private          string m_pkey = "IDDYYMMVER";    // ID=SID/EID  MM=Month YY=Year VER=Vers   
 	private          string m_evnum = "EVNUMBER";     // EVNUMBER EV=evil NUM=random number (for install)
  	private          string m_pass = "Error";
	/// <summary>
	/// Separates the five key fields; both InstallKey when building and GetKeyPart, SetKeyPart and
	/// KeyString when parsing use it.
	/// </summary>
	private          string m_sep =  "_" ;
  	/// <summary>
  	/// Written as field 4 of a new key; AskForKey replaces it with the name decoded from the user's
  	/// code.
  	/// </summary>
  	public           string m_unam = "UNREGISTERED";  // UNREGISTERED

  	private          string m_ukey = "";              // Temp Key from User
  	
// ********************

 public CRkey()
 {
 }

 private void SetSep( string sep ) { m_sep = sep ; }
 public void SetKpath( string kpath) { m_kpath = kpath ; }
 public void SetMaxCnt( int maxcnt ) { m_maxcnt = maxcnt ; }
 public void SetMaxDays( int maxdays ) { m_maxdays = maxdays ; }
 public void SetPkey( string pkey ) { m_pkey = pkey ; }
 public void SetEvnum( string evnum ) { m_evnum = evnum ; }
 public void SetPass( string pass ) { m_pass = pass ; }

// ********************

public string ReadKey() 
{
	string encr = "Error 1";
	// Opened writable; a missing path gives null rather than an exception.
	RegistryKey rKey = Registry.CurrentUser.OpenSubKey( m_kpath , true );

	if ( rKey == null ) { return "Error 2"; }
	
	// A missing default value makes GetValue return null, so ToString throws and the catch reports
	// "Error 3".
	try { encr = rKey.GetValue("").ToString(); }
	catch { return "Error 3"; }
	
	return DeCrypt( encr, m_pass );

}

// ***** NumKeys ******

public int NumKeys()
{
 int pos1 = 0;
 int ctr = 0;

 // Counts backslashes, capped at 20; "Software\A\B" loops until ctr is 2 and then gets one added
 // for the final segment, giving 3, while a path with no backslash returns 0.
 for ( ; pos1 != -1 && ctr < 20; ctr++,pos1++ )
 {
  pos1 = m_kpath.IndexOf( "\u005c", pos1);  // backslash
  if ( pos1 == -1 ) { break; }
 }

 if ( ctr != 0 ) { ctr++; }

  // + 1 because last key not separated by sep char
 
 return ctr; 
}

// ***** ParseKey ******

public string ParseKey( int pos)
{
 int pos1 = 0;
 int pos2 = 0;
 int ctr = 0;

 string[] keyparts = new string[20];

 // Splits m_kpath into at most 20 segments; the last segment runs to the end of the string.
 while ( pos1 != -1 && ctr < 20 )
 {
  pos2 = m_kpath.IndexOf( "\u005c", pos1); // backslash
  if ( pos2 == -1 ) 
  { 
   keyparts[ctr++] = m_kpath.Substring( pos1); 
   break;
  }
  keyparts[ctr++] = m_kpath.Substring( pos1, pos2 - pos1);
  pos1 = pos2 + 1;
 }

 // An out-of-range index returns "Error" rather than a null array slot.
 if ( pos < 0 || pos >= ctr ) { return "Error"; }
 return keyparts[pos];
}


// ********************
// WriteKey ( RegKey )
// NOTE: This is ONLY for copyright keys, it 
// requires an encrypted value to write
// The key string to be written shouldn't
// be more than 255 chars or so or Windows will
// error ( sonar scan ).

public string WriteKey(string key)
{
 int i;
 string nkey= "";
 int count = NumKeys();


 if ( count == 0 ) { return "Error"; }
 
 // Encryption fails on characters outside the allowed set, so an invalid key is never written.
 string ekey = EnCrypt( key, m_pass );
 if ( ekey.StartsWith("Error") ) { return "Error"; }
 

 
 RegistryKey[] rKeys = new RegistryKey[20];
 
 nkey = ParseKey( 0 );
 // Only the first segment must already exist; every later segment is created if absent, so
 // "Software\A\B" opens Software, then creates or opens A and B and stores the value on B.
 rKeys[0] = Registry.CurrentUser.OpenSubKey( nkey , true );
 if ( rKeys[0] == null ) { return "Error"; }

 for ( i=1; i < count; i++ )
 {
  nkey = ParseKey( i );
  rKeys[i] = rKeys[i-1].CreateSubKey( nkey );
  if ( rKeys[i] == null ) { return "Error"; }
 }

 
 try { rKeys[count-1].SetValue("", ekey ); }
 catch { return "Error"; }

 return "Success";

}

// ********************

public string InstallKey() 
{
 string msg;
 string nkey;
 System.DateTime epoch = new System.DateTime(1970, 1,1,1,1,1);
 System.DateTime time = System.DateTime.Now;
 System.TimeSpan diff = time-epoch;
 // Seconds since the fixed epoch, truncated to int; GetTimDif measures from the same epoch.
 int date = (int)diff.TotalSeconds;
 int i = 0;

 if ( m_pkey.Length != 10 ) 
 { 
  msg = String.Format( "Installkey - Invalid internal pkey length {0}", m_pkey.Length );
  System.Windows.Forms.MessageBox.Show( msg );
  return "Error - InstallKey - m_pkey";
 }

 // Produces id_evnum_seconds_0000_name: a fresh key always starts with a use count of zero.
 nkey = m_pkey;
 nkey += m_sep;
 nkey += m_evnum;
 nkey += m_sep;
 nkey += date.ToString();
 nkey += m_sep;
 nkey += i.ToString("0000");
 nkey += m_sep;
 nkey += m_unam;

 if ( nkey.StartsWith("Error") ) { 
  System.Windows.Forms.MessageBox.Show ( "Invalid registration key" );
  return "Error - InstallKey - Encrypt";
 }

 return WriteKey( nkey );		
}


// ********************

public string VerifyKey( string kpath, 
                                      string spath, 
                                      string pkey, 
                                      string evnum,
                                      string pass,
                                      int days,
                                      int count ) 
{

m_abort  = "The trial period has expired.\r\n";
m_abort += "Please obtain a valid registration key\r\n";
m_abort += "to continue using this program.";
	
 SetKpath( kpath );
 SetPkey( pkey );
 SetEvnum( evnum );
 SetPass( pass );
 SetMaxDays( days );
 SetMaxCnt( count );

 int i, days2;
 string key;
 string tmp = "";

 string tmp2 = "";
 

 // A key is still read here, but its check result is overwritten before any later use.
 key = ReadKey();
 tmp = CheckKey( key );
 
 // The main key is missing but the second path still has one, so a new key with the current time
 // and a zero count is written at the main path.
 if ( key.StartsWith("Error") )
 { 
  SetKpath( spath );
  key = ReadKey();
  if ( ! key.StartsWith("Error") )
  {
   SetKpath( kpath );
   tmp = InstallKey();
   if ( tmp.StartsWith("Error") ) { return DisMsg( "Invalid - Unable to Install" ); }
  }
 }

 SetKpath( kpath );
 key = ReadKey();
 if ( key.StartsWith("Error") ) 
 { 
  // No key at either path: an update build is refused, while a full build installs a fresh key at
  // both paths and is accepted.
  tmp = m_pkey.Substring( m_pkey.Length - 3 );
  i = System.Convert.ToInt32( tmp );
  i %= 100;
  if ( i != 0 ) 
   { 
    SetKpath( kpath );
    return DisMsg( "Invalid - Update version" ); 
   }

  SetKpath( kpath );
  tmp = InstallKey();
  if ( tmp.StartsWith("Error") ) 
   { return DisMsg( "Invalid - Unable to Install" ); }

  SetKpath( spath );
  tmp = InstallKey();
  if ( tmp.StartsWith("Error") ) 
   { 
   	SetKpath( kpath);
    return DisMsg( "Invalid - Unable to Install" ); 
   }

  
  return "Valid";
 }

 SetKpath( kpath );
 key = ReadKey();
 tmp = CheckKey( key );

 // A key that was never registered cannot run an update build.
 if ( key.IndexOf("UNREGISTERED") != -1 )
 { 
  tmp2 = m_pkey.Substring( m_pkey.Length - 3 );
  i = System.Convert.ToInt32( tmp2 );
  i %= 100;

  if ( i != 0 ) 
   { 
    SetKpath( kpath );
    return DisMsg( "Invalid - Update version" ); 
   }
 }


 // The clock is at least a day behind the install time, so one use is charged at each path.
 if ( tmp.IndexOf("Set Back") != -1 )
 { 
  SetKpath( kpath );
  IncCount();
  SetKpath( spath );
  IncCount();
 }

 tmp = CheckKey( key );
 if ( tmp.IndexOf( "Expired" ) != -1 )
 {
  System.Windows.Forms.MessageBox.Show ( m_abort );
  tmp2 = AskForKey();
  // A correct code makes PermKey rewrite the stored key with the permanent count.
  if ( tmp2 == "Valid" ) { SetKeyPart( key, m_unam, 4 ); PermKey( key ); return "Valid - From AskForKey"; }
  if (  tmp2 == "Cancel" ) { return ""; }
  return DisMsg( "Invalid unknown key" ); 
 }

 
 if ( tmp.IndexOf( "Permanent" ) != -1 )
   { return "Valid - Permanent"; }


 // Days are checked only after the expired and permanent cases; each trial start adds one use at
 // both paths.
 days2 = DaysLeft();
 if ( days2 > 0 )
 { 
   SetKpath( kpath);
   IncCount();
   SetKpath( spath);
   IncCount();
  return "Valid - Trial Period"; 
 }


 System.Windows.Forms.MessageBox.Show( m_abort );
 tmp2 = AskForKey();
 if ( tmp2 == "Valid" ) { SetKeyPart( key, m_unam, 4 ); PermKey( key ); return "Valid - From AskForKey"; }
 if (  tmp2 == "Cancel" ) { return ""; }
 
 return DisMsg( "Invalid unknown key" );
}


// ********************

public string TrialWarning( bool silent, int df, int cf )
{
 int days, cnts;
 string key = ReadKey();
 string tstr = CheckKey( key );

 if ( tstr.IndexOf( "Permanent" ) != -1 )
   { return "No Warning"; } 

 days = DaysLeft();
 cnts = CountLeft();

 // Warns when either remaining days or remaining uses fall to the given thresholds; for example df
 // 5 and cf 10 warn with 3 days and 40 uses left.
 if ( days <= df || cnts <= cf )
 {
  key = "The trial period for this program\r\nis almost over.\r\n";
  tstr = "\r\nDays remaining: " + days.ToString();
  tstr += "\r\nTries remaining: " + cnts.ToString();
  key += tstr;
  if ( ! silent )
      System.Windows.Forms.MessageBox.Show( key );
  return ( key );
 }

 return "No Warning";
}

// ********************

public string DisMsg( string msg )
{
 string mstr = "";

 // Each known code shows its own message box; the code is returned unchanged so callers can return
 // DisMsg(...) directly.
 if ( msg == "Invalid - Unable to Install" ) 
 {
  mstr  = "An unknown error occurred accessing Windows Registry.\r\n";
  mstr += "The program cannot be installed.";
  System.Windows.Forms.MessageBox.Show( mstr );
 }

 if ( msg == "Invalid - Update version" ) 
 {
  mstr  = "This program is an update version only.\r\n";
  mstr += "A previous registered version must exist before\r\n";
  mstr += "installing this update." ;
  System.Windows.Forms.MessageBox.Show( mstr );
 }

 if ( msg == "Invalid unknown key" ) 
 {
  mstr  = "Invalid registration key" ;
  System.Windows.Forms.MessageBox.Show( mstr );
 }
 
 return msg;
}

// ********************

public void Abort()
{

}



// ********************

public int DaysLeft()
{
 int days;
 int tmp = GetTimDif();
 // With a 30-day limit and 12 elapsed days this gives 18; a clock set back makes the elapsed value
 // negative and the result larger than the limit.
 days = m_maxdays - tmp;
 if ( days <= 0 ) { return 0; }
 return ( days );
}

// ***********************************

public int CountLeft()
{
 string key = ReadKey();
 // No readable key counts as a full set of uses left.
 if ( key.StartsWith( "Error" ) ) 
{
	return( m_maxcnt );
}

 string tmp = GetKeyPart( key, 3 );
 int count = System.Convert.ToInt32( tmp );
 // A stored count of zero also returns 0 here.
 if ( count <= 0 ) { return 0; }

 // With a limit of 50 and a count of 12 this gives 38; the permanent count of 59 gives a negative
 // difference and returns 0.
 int tmp2 = (m_maxcnt - count);
 if ( tmp2 <= 0 ) { return 0; }
 
 return ( tmp2 );

}

// Increment count part

public int IncCount()
{
 int count;

 string key = ReadKey();

 if ( key.StartsWith( "Error" ) ) 
{
	return(0);
}
	
 string tmp = GetKeyPart( key, 3 );
 if ( tmp.StartsWith( "Error" ) ) 
{
	return( 0 );
}
 count = System.Convert.ToInt32( tmp );

 // A count already at or past the limit, including the permanent value, is left unchanged and 0 is
 // returned.
 if ( count >= m_maxcnt ) { return 0; }

 count++;
 // Padding to four digits keeps the field in the same form that InstallKey writes.
 tmp = count.ToString("0000");

 tmp = SetKeyPart( key, tmp, 3 );
 if ( tmp.StartsWith( "Error" )  ) 
{
	return( 0 );
}

 tmp = WriteKey( tmp );
 if ( tmp.StartsWith( "Error" ) ) 
{
	return( 0 );
}

 return ( count );
}

// ********************

public string GenEvnum( string pkey )
{
 string num;
 int tmp;
 // Mixes random digits with characters 0-1, 7 and 8-9 of pkey into a 10-character string, so pkey
 // must be at least 10 characters; Next(99) yields 0 to 98 and Next(9) yields 0 to 8.
 Random rnd = new Random();

// include just enough of Programmers Key to give them
// access to the correct installkey, NEVER enough to
// get Month or Year from it
 
 tmp = rnd.Next(99);
 num = tmp.ToString("00");
 num += pkey.Substring( 0, 2 );      

 tmp = rnd.Next(9);
 num += tmp.ToString("0");
 num += pkey.Substring( 7, 1 );

 tmp = rnd.Next(9);
 num += tmp.ToString("0");
 num += pkey.Substring( 8, 2 );

 tmp = rnd.Next(9);
 num += tmp.ToString("0");

 return ( num );
}

// ********************

public string AskForKey()
{
 int i;
 string key;
 string res, spart;
 string tmp;

 res = "Canceled";
 key = ReadKey();
 tmp = CheckKey( key );

 // An already permanent key shows the registered name from field 4 and does not open the dialog.
 if ( tmp.IndexOf( "Permanent" ) != -1 )
 {
  spart = GetKeyPart( key, 4 );
  System.Windows.Forms.MessageBox.Show("This program is already registered to\r\n" + spart ); 
  return "Invalid";
 }

 AskKeyForm dlg = new AskKeyForm();
 tmp = "Register Eweretta: SN: ";

 // The dialog title shows field 2, the install time in seconds.
 tmp += GetKeyPart( key, 2);
 dlg.Text = tmp;

 dlg.ShowDialog();
 
 m_ukey = dlg.m_res;
 dlg.Dispose();
 
 // An empty result and "Cancel" are passed through before decryption.
 if (  m_ukey == "" ) return "";
 if (  m_ukey == "Cancel" ) return "Cancel";

 m_ukey = DeCrypt( m_ukey, m_pass );

 // The decoded code is name, separator, product id; the text before the first separator becomes
 // m_unam, and the rest must equal m_pkey exactly, so "NAME_" followed by the pkey is accepted.
 i = m_ukey.IndexOf( m_sep );
 if ( i == -1 || i == m_ukey.Length -1 ) { return "Invalid"; }
 m_unam = m_ukey.Substring( 0, i );
 m_ukey = m_ukey.Substring( i + 1); 

 res = "Invalid";
 if ( m_ukey == m_pkey ) { res = "Valid"; }
 return ( res );

}



// ********************

public string CheckKey( string key )
{
 int count, date, mon;
 string tmp, sub;
 string res = "";

 // Results are space-separated flags that callers test with IndexOf, so several can be present at
 // once.
 if ( ! KeyString( key ) ) { return "Not KeyString"; }

 tmp = GetKeyPart( key, 3 );            // count
 if ( tmp.StartsWith( "Error" ) )  { return "Error - CheckKey - GetKeyPart"; }
 count = System.Convert.ToInt32( tmp );
 if ( count == m_maxcnt )  { res += "Expired "; }
 if ( count == m_maxcnt + 9 )  { res += "Permanent "; }

 
 tmp = GetKeyPart( key, 0 );            // id
 if ( tmp.StartsWith( "Error" ) ) { return "Error - CheckKey - GetKeyPart"; }
 if ( tmp != m_pkey ) { res += "Not Same "; }

 // The id field also counts as permanent when it equals the string these numbers build,
 // "1942194500".
 date = 1942;
 mon = 1945;
 count = 0;

 sub = date.ToString("0000");
 sub += mon.ToString("0000");
 sub += count.ToString("00" );
 if ( tmp == sub  )  { res += "Permanent "; } 
 

 tmp = m_pkey.Substring( m_pkey.Length - 3  );
 count = System.Convert.ToInt32( tmp );
 count %= 100;
 if ( count != 0 ) { res += "Update "; }


 // "Normal" is set before the clock test, so a set-back clock gives "Normal Set Back ".
 if ( res == "" ) res = "Normal"; 

 // GetTimDif reads the stored key again rather than using the key argument.
 date =  GetTimDif();
 if ( date < 0 ) { res += "Set Back "; }

 if ( res == "" ) res = "Normal"; 
 return ( res );

}


// ***********************************

public string PermKey( string key )
{
 int count;

 string tmp = GetKeyPart( key, 3 );            // count
 if ( tmp.StartsWith( "Error" ) ) { return "Error - PermKey - GetKeypart"; }
 count = System.Convert.ToInt32( tmp );
 // Marking permanent sets the count to the limit plus 9, which CheckKey reports and IncCount never
 // changes.
 if ( count == m_maxcnt + 9)  { return "Error - PermKey - Already Permanent"; }

 count = m_maxcnt + 9;
 tmp = count.ToString("0000");

 string npk = SetKeyPart( key, tmp, 3 );
 if ( npk.StartsWith( "Error" ) ) { return "Error - PermKey - SetKeypart"; }

 npk = WriteKey( npk ); 
 if ( npk.StartsWith( "Error" ) ) { return "Error - PermKey - WriteKey"; }
 
 return "Success";
}

// ********************

public string ExpireKey( string key )
{
 int count;

 string tmp = GetKeyPart( key, 3 );            // count
 if ( tmp.StartsWith( "Error" ) ) { return "Error - ExpireKey - GetKeypart"; }
 
 // Setting the count exactly to the limit makes CheckKey report "Expired".
 count = m_maxcnt;
 tmp = count.ToString("0000");

 string npk = SetKeyPart( key, tmp, 3 );
 if ( npk.StartsWith( "Error" ) ) { return "Error - ExpireKey - SetKeypart"; }

 npk = WriteKey( npk ); 
 if ( npk.StartsWith( "Error" ) ) { return "Error - ExpireKey - WriteKey"; }
 
 return "Success";
}

// ********************

public int GetTimDif() 
{
 int date, now, diff;
 int days = 0;
 string tmp;

 // A missing key, unreadable field or non-positive time all report zero elapsed days.
 string key = ReadKey();
 if ( key.StartsWith( "Error" ) ) { return 0; }

 tmp = GetKeyPart( key, 2 );            // date key
 if ( tmp.StartsWith( "Error" ) ) { return 0; }
 date = System.Convert.ToInt32( tmp );
 if ( date <= 0 ) { return 0; } 

 System.DateTime epoch = new System.DateTime(1970, 1,1,1,1,1);
 System.DateTime time = System.DateTime.Now;
 System.TimeSpan diff2 = time-epoch;
 now = (int)diff2.TotalSeconds;
 diff = now - date;
 // Integer division truncates toward zero: 200000 seconds gives 2 days, and a clock 86399 seconds
 // behind still gives 0, so "Set Back" needs a full day.
 days = diff / ( 24 * 60 * 60 );

 return ( days);
}

// ********************

public string GetKeyPart( string key, int part )
{
 int st, sp;
 string res = "Error - Keypart - part";

 if ( ! KeyString( key ) ) { return "Error - KeyPart - KeyString"; }
 st = 0;

 // Scans exactly five fields; a missing separator makes a field run to the end, text after a fifth
 // separator is never returned, and any part outside 0 to 4 gives the error string.
 for ( int i = 0; i < 5; i++ )
 {
  sp = key.IndexOf( m_sep, st );
  if ( sp == -1 ) { sp = key.Length; }
  if ( part == i ) { res = key.Substring( st, (sp-st) ); }
  st = sp + 1;
 }
 return ( res );
}

// ********************

public string SetKeyPart( string key, string nstr, int part )
{
 int st, sp;
 string []parts = new string[5];

 if ( ! KeyString( key ) ) { return "Error - KeyPart - KeyString"; }

 st = 0;
 // Anything after a fifth separator is dropped when the key is rebuilt; part must be 0 to 4 or the
 // array index fails.
 for ( int i = 0; i < 5; i++ )
 {
  sp = key.IndexOf( m_sep, st );
  if ( sp == -1 ) { sp = key.Length; }
  parts[i] = key.Substring( st, (sp-st) );
  st = sp + 1;
 }

 parts[part] = nstr;
 key = "";
 for ( int i = 0; i < 5; i++ )
  {
   key += parts[i] ;
   if ( i != 4 ) key += m_sep ;
  }
 return ( key );

}

// ********************

public bool KeyString( string key ) 
{
 // True once four separators are found, which is the minimum for five fields.
 int i = key.IndexOf( m_sep );
 if ( i == -1 ) { return false; }

 i = key.IndexOf( m_sep, i+1 );
 if ( i == -1 ) { return false; }

 i = key.IndexOf( m_sep, i+1 );
 if ( i == -1 ) { return false; }

 i = key.IndexOf( m_sep, i+1 );
 if ( i == -1 ) { return false; }

 return ( true );


}

// ********************

public string EnCrypt( string key, string pass ) 
{
 string weed   = " !\"#$%&'()*+'-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_";
 string sendo1 = " _#0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
 string sendo2 = "E1A6K4T8PG0ZM2HWO7CYRIVF3QJ9DXUL5SNB&+-";
 string sendo3 = "F3DN0QYBVUI7A5SMCPL91GW6J2TKX8O4ZRHE-+&";

 string cstr = key;
 string pstr = pass;

 cstr = cstr.ToUpper();
 pstr = pstr.ToUpper();

 int clen = cstr.Length;
 int plen = pstr.Length;

 int i,j,tmp,sum;
 char ch;
 string crypt = "";

 // Sums each password character's index in weed, then multiplies by 1001; an index sum of 1 gives
 // 1001, binary 1111101001, so the first key character uses sendo2 and the next two use sendo3.
 sum = 0;
 for (i = 0; i < plen; i++ )
 {
  tmp = weed.IndexOf(pstr[i]);
  if ( tmp == -1 ) { return "Error"; }
  sum += tmp;
 }
 sum += (1000 * sum);

 j = 0;

 for ( i = 0; i < clen; i++ )
 {

  ch = cstr[i];

  if ( ch == '#' ) { return "Error"; }
  // Both '.' and space are stored as '#', so DeCrypt returns a space for either; a literal '#' is
  // rejected.
  if ( ch == '.' ) { ch = ' '; }
  if ( ch == ' ' ) { ch = '#'; }

  tmp = sendo1.IndexOf(ch);
  if ( tmp == -1 ) { return "Error"; }
  
  if ( ( ( sum >> j++ ) & 01 )  == 1 ) { ch = sendo2[tmp]; }
  else { ch = sendo3[tmp]; }
  
  crypt += ch;
  // j returns to 0 after 32; a shift count of 32 is masked to 0 in C#, so it repeats bit 0.
  if ( j > 32 ) { j = 0; }
  // Two spaces after every fifth output character group the text; DeCrypt skips spaces.
  if ( ( i + 1 ) % 5 == 0 ) { crypt += "  "; }
 }
 return crypt ;
}


// ********************

public string DeCrypt( string key, string pass ) 
{
 string weed   = " !\"#$%&'()*+'-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_";
 string sendo1 = " _#0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
 string sendo2 = "E1A6K4T8PG0ZM2HWO7CYRIVF3QJ9DXUL5SNB&+-";
 string sendo3 = "F3DN0QYBVUI7A5SMCPL91GW6J2TKX8O4ZRHE-+&";
 
 string cstr = key;
 string pstr = pass;
 cstr = cstr.ToUpper();
 pstr = pstr.ToUpper();

 int clen = cstr.Length;
 int plen = pstr.Length;

 int i,j,tmp,sum;
 char ch;
 string crypt = "";

 sum = 0;
 for (i = 0; i < plen; i++ )
 {
  tmp = weed.IndexOf(pstr[i]); 
  if ( tmp == -1 ) { return "Error"; }
  sum += tmp;
 }
 sum += (1000 * sum);
 j = 0;

 for ( i = 0; i < clen; i++ )
 {

  ch = key[i];
  // Spaces are skipped without advancing j, so the bit sequence matches the one used per character
  // in EnCrypt.
  if ( ch != ' ' )
  {

   if ( ( ( sum >> j++ ) & 01 ) == 1  ) { tmp = sendo2.IndexOf(ch); }
   else { tmp = sendo3.IndexOf(ch); }

   if ( tmp == -1 ) { return "Error"; }
   
   ch = sendo1[tmp];
   if ( j > 32 ) { j = 0; }
   if ( ch == '#' ) { ch = ' '; }
   crypt += ch;
  }
 }

 return crypt ;
}

// ********************

public void ReadLicense()
{
 // Opens licenser.txt from the current directory through the shell; any failure shows a message
 // instead of throwing.
 string lfile = System.IO.Directory.GetCurrentDirectory();
 lfile += "\u005clicenser.txt";
  try{
      System.Diagnostics.Process.Start( lfile );
     }
  catch{   System.Windows.Forms.MessageBox.Show( "ERROR: Cannot view license file\r\nEnsure that the license file exists and is a .txt file" ); }
}



// ********************
 
} // class


/// <summary>
/// Carries the expression, the position and token where parsing stopped, and a message that Message
/// returns in place of the base text.
/// </summary>
public class ParserException : System.Exception
{
    private string m_sMsg  ;
    private string m_sExpr ;
    private string m_sTok  ;
    private int    m_nPos  ;

    public ParserException(string sExpr, 
                           string sMsg, 
                           int nPos,
                           string sTok)
    {
      m_sExpr = sExpr ;
      m_sTok  = sTok ;   
      m_nPos  = nPos ;  
      m_sMsg  = sMsg ;
    }

    public string Expression
    {
     get { return m_sExpr; }
    }

    public override string Message
    {
     get { return m_sMsg; }
    }

    public string Token
    {
     get { return m_sTok; }
    }

    public int Position
    {
     get { return m_nPos; }
    }
}

} // namespace
