/*
 * Static helpers used across the application: swapping Greek and Latin lookalike letters, a cached
 * application directory, case-insensitive loading of name/value settings, XML-driven creation and
 * patching of database tables, a yes/no prompt, reserving unique temp files, and percent-encoding
 * bytes. CheckTablesByXML first parses every table element into a TableCommands record, then runs
 * CheckTable on each record in order. A table element that fails to parse therefore runs no SQL.
 * The cached application path is the only static value that changes after the type loads.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Text;

namespace com.bratanix
{
    public class IncaGlobal {
        /// <summary>
        /// Filled on the first AppPath call and never reset, so later calls return it whatever
        /// assembly they pass.
        /// </summary>
        static string m_AppPath = null;

        private IncaGlobal(){}

        private static string adsc = new string( Path.AltDirectorySeparatorChar, 1 );
        private static string dsc = new string( Path.DirectorySeparatorChar, 1 );

        public static string Gr2Eng( string s )
        {
            string res = s;
            // Position i in eng pairs with position i in gr, and the loop runs one Replace per
            // pair, so "ΑΒΓ" becomes "ABΓ": letters with no lookalike stay Greek.
            string eng = "ABEZHIKMNOPTXYo";
            string gr = "ΑΒΕΖΗΙΚΜΝΟΡΤΧΥο";
            System.Int32 i, cnt = eng.Length;

            for( i = 0; i < cnt; i++ )
                res = res.Replace( gr[i], eng[i] );

            return res;
        }

        public static string Eng2Gr( string s )
        {
            string res = s;
            string eng = "ABEZHIKMNOPTXYo";
            string gr = "ΑΒΕΖΗΙΚΜΝΟΡΤΧΥο";
            System.Int32 i, cnt = eng.Length;

            // The reverse swap also touches ordinary Latin words, because every matching Latin
            // letter is replaced wherever it occurs.
            for( i = 0; i < cnt; i++ )
                res = res.Replace( eng[i], gr[i] );

            return res;
        }

        /// <summary>
        /// Takes the directory of the assembly's first module and guarantees a trailing separator,
        /// so callers can append file names directly.
        /// </summary>
        public static string AppPath( Assembly a ) {
            if( m_AppPath == null )
            {
                Module[] m = a.GetModules();
                // An assembly with no modules yields just the separator character as the path.
                if( m.Length > 0 )
                {
                    // For example a module at C:\App\x.exe gives C:\App, and the check below turns
                    // it into C:\App\.
                    m_AppPath = Path.GetDirectoryName( m[0].FullyQualifiedName );
                    if( !m_AppPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) &&
                        !m_AppPath.EndsWith( Path.AltDirectorySeparatorChar.ToString() ) )
                        m_AppPath += Path.DirectorySeparatorChar.ToString();
                }
                else
                    m_AppPath = Path.DirectorySeparatorChar.ToString();
            }
            return m_AppPath;
        }

        /// <summary>
        /// The name match ignores case, and a name that does not match leaves the field untouched.
        /// Callers can therefore pass one name/value pair to every Load*Param call and only the
        /// matching field changes.
        /// </summary>
        public static void LoadStringParam( string namepart, string valuepart, string paramname, ref string paramfield )
        {
            if( string.Compare( namepart, paramname, true ) == 0 )
                paramfield = valuepart;
        }

        public static void LoadIntParam( string namepart, string valuepart, string paramname, ref Int32 paramfield, Int32 defvalue )
        {
            if( string.Compare( namepart, paramname, true ) == 0 )
            {
                try
                {
                    // A value that cannot be parsed, such as "abc", or that overflows Int32, falls
                    // back to defvalue.
                    paramfield = Convert.ToInt32( valuepart );
                }
                catch
                {
                    paramfield = defvalue;
                }
            }
        }

        public static void LoadBoolParam( string namepart, string valuepart, string paramname, ref bool paramfield, bool defvalue )
        {
            if( string.Compare( namepart, paramname, true ) == 0 )
            {
                try
                {
                    // Accepts "true" or "false" in any case. Otherwise the nested attempt reads
                    // the value as an integer, where nonzero means true ("1" gives true, "0" gives
                    // false). Anything else, such as "yes", gives defvalue.
                    paramfield = Convert.ToBoolean( valuepart );
                }
                catch
                {
                    try
                    {
                        paramfield = Convert.ToBoolean( Convert.ToInt32( valuepart ) );
                    }
                    catch
                    {
                        paramfield = defvalue;
                    }
                }
            }
        }

        /// <summary>
        /// Parsed SQL for one table. cmds run when the table cannot be queried, excmds run when it
        /// can, and notexccmds holds per-column scripts for columns that cannot be queried.
        /// </summary>
        private class TableCommands {
            public string table;
            public ArrayList cmds;
            public ArrayList excmds;
            /// <summary>
            /// Keys are column names and values are ArrayLists of SQL statements, built from the
            /// semicolon-split body of each notexccommand element.
            /// </summary>
            public Hashtable notexccmds;
            public TableCommands() {
                Init(String.Empty);
            }
            public TableCommands( string table ) {
                Init(table);
            }
            
            private void Init(string s) {
                table = s;
                cmds = new ArrayList();
                excmds = new ArrayList();
                notexccmds = new Hashtable();
            }
        }

        /// <summary>
        /// Returns false for a missing file, for an exception while loading or checking, or as soon
        /// as any table's commands fail. In that case later tables are not checked.
        /// </summary>
        public static bool CheckTablesByXML( IDbConnection con, string xmlfile, IDbCommand cmd ) {
            if( xmlfile == null || !File.Exists( xmlfile ) ) return false;

            ArrayList updates = new ArrayList();
            System.Xml.XmlDocument xd;
            TableCommands m;

            try {
                xd = new System.Xml.XmlDocument();
                // With the resolver cleared, the document loads without fetching any external DTDs
                // or entities.
                xd.XmlResolver = null;
                xd.Load(xmlfile);

                System.Xml.XmlNodeList xnl = xd.GetElementsByTagName( "table" );
                foreach( System.Xml.XmlNode n in xnl )
                    try {
                        string tname = n.Attributes["name"].Value;
                        // A table element without children produces no record, so CheckTable is
                        // never called for it.
                        if( !n.HasChildNodes ) continue;

                        m = new TableCommands( tname );
                        foreach( System.Xml.XmlNode n1 in n.ChildNodes ) {
                            if( n1.NodeType != System.Xml.XmlNodeType.Element ) continue;
                            if( n1.Name == "command" ) m.cmds.Add( n1.InnerText.Trim() );
                            else if( n1.Name == "excommand" ) m.excmds.Add( n1.InnerText.Trim() );
                            else if( n1.Name == "notexccommand" ) {
                                string col = n1.Attributes["column"].InnerText;
                                ArrayList excmds = m.notexccmds[col] as ArrayList;
                                // Several notexccommand elements for the same column append to one
                                // shared list.
                                if( excmds == null ) m.notexccmds[col] = excmds = new ArrayList();
                                
                                // Split on ';' can leave an empty last entry, for example "A;B;"
                                // gives "A", "B", "". That entry is added as an empty statement.
                                string[] sa = n1.InnerText.Trim().Split(';');
                                foreach( string s in sa ) excmds.Add( s.Trim() );
                            }
                        }
                        
                        updates.Add( m );
                    }
                    catch {}
                
                foreach( TableCommands m1 in updates )
                    if(!CheckTable( con, m1, cmd )) return false;
                
                return true;
            }
            catch( Exception ex ) {
                MessageBox.Show( ex.Message );
            }
            return false;
        }
        
        /// <summary>
        /// Reuses the caller's command object for every statement. Returns false if any statement
        /// it runs throws.
        /// </summary>
        private static bool CheckTable( IDbConnection con, TableCommands m, IDbCommand c1 ) {
            int i, c = 0;

            c1.Connection = con;
            c1.CommandText = String.Format( "SELECT COUNT(*) FROM {0}", m.table );

            object o = null;
            // A query that throws leaves o null, which chooses the table-missing branch. A
            // successful COUNT(*) returns a number, which chooses excmds.
            try { o = c1.ExecuteScalar(); } catch {}
            ArrayList cmds = o==null ? m.cmds : m.excmds;

            bool execommand = true;
            foreach( string s in cmds ) {
                c1.CommandText = s;
                // Stops at the first failing statement, so later statements in the list never run.
                try { c1.ExecuteNonQuery(); } catch { execommand = false; break; }
            }

            // The per-column pass only runs for a table that could be queried.
            if( cmds == m.excmds ) {
                int col_cnt = m.notexccmds.Count;
                string[] cols = null;
                ArrayList[] lists = null;

                if( col_cnt > 0 ) {
                    cols = new string[col_cnt];
                    lists = new ArrayList[col_cnt];
                    // Keys and Values of the same Hashtable enumerate in matching order, so
                    // cols[i] stays paired with lists[i].
                    m.notexccmds.Keys.CopyTo( cols, 0 );
                    m.notexccmds.Values.CopyTo( lists, 0 );
                }

                for( i=0; i<col_cnt; i++ ) {
                    try {
                        // A column that cannot be counted, for example because it does not exist
                        // yet, leaves o null. That triggers its scripts.
                        c1.CommandText = String.Format( "SELECT COUNT({0}) FROM {1}", cols[i], m.table );
                        o = c1.ExecuteScalar();
                    }
                    catch { o = null; }

                    if( o == null ) {
                        foreach( string s in lists[i] ) {
                            try {
                                c1.CommandText = s;
                                c1.ExecuteNonQuery();
                                // c counts successful column statements. It decides below whether
                                // the table's TBLUPDATES row is removed.
                                c++;
                            }
                            catch { execommand = false; break; }
                        }
                    }
                    
                    // This check runs after each column, so an earlier failure in excmds still
                    // lets the first column be probed and patched before the loop stops.
                    if( !execommand ) break;
                }
                
                if( c > 0 )
                    try {
                        c1.CommandText = String.Format( "DELETE FROM TBLUPDATES WHERE TABLENAME='{0}'", m.table.Replace( "'", "''" ) );
                        c1.ExecuteNonQuery();
                    }
                    catch {}
            }

            // The TBLUPDATES row is deleted after the create branch even if a create statement
            // failed, and after any column statement succeeded. Delete errors are ignored.
            if( cmds == m.cmds || c > 0 ) {
                try {
                    c1.CommandText = String.Format( "DELETE FROM TBLUPDATES WHERE TABLENAME='{0}'", m.table.Replace( "'", "''" ) );
                    c1.ExecuteNonQuery();
                }
                catch {}
            }

            return execommand;
        }

        /// <summary>
        /// The default button is Yes, so pressing Enter confirms.
        /// </summary>
        public static DialogResult Confirm( string title ) {
            return MessageBox.Show( "Είστε βέβαιος/η ;", title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button1 );
        }

        /// <summary>
        /// Reserves a new empty file in the temp directory and returns its path. Names are tried as
        /// 0.suffix, 1.suffix and so on, and suffix is used without a leading dot.
        /// </summary>
        public static string GetTempFileName(string suffix) {
            int i = 0, j = 0;
            bool exists;
            StringBuilder sb = new StringBuilder(Path.GetTempPath());
            if( !sb.ToString().EndsWith( adsc ) && !sb.ToString().EndsWith( dsc ) )
                sb.Append( dsc );
            string s0 = sb.ToString();
            string s1;
            do {
                // i increments on every attempt, so a failed create moves on to the next number.
                s1 = String.Format( "{0}{1}.{2}", s0, i++, suffix );

                exists = File.Exists( s1 );
                if( !exists ) {
                    try {
                        // Creating and closing the file reserves the name, so the next call sees
                        // it as existing. For example, if 0.tmp exists and 1.tmp is created, the
                        // path to 1.tmp is returned.
                        File.Create( s1 ).Close();
                        j = 0;
                    }
                    catch { j++; }
                    // j counts consecutive failed creates and resets on success. Three in a row
                    // gives up and returns null.
                    if( j == 3 ) s1 = null;
                }
                else {
                    if( i == 0 ) s1 = null;
                }

            } while( ( j != 0 || exists ) && s1 != null);

            return s1;
        }

        public static byte[] URL_Encode( string str ) 
        {
            return URL_Encode( Encoding.UTF8.GetBytes( str ) );
        }

        public static byte[] URL_Encode( string str, Encoding enc ) 
        {
            return URL_Encode( enc.GetBytes( str ) );
        }
                    
        /// <summary>
        /// Keeps ASCII digits and letters (byte ranges 48–57, 65–90, 97–122) and writes every other
        /// byte as '%' followed by two uppercase hex digits. For example a space, byte 32, becomes
        /// the bytes '%', '2', '0'.
        /// </summary>
        public static byte[] URL_Encode( byte[] ieBytes ) 
        {
            int i, cnt = ieBytes.Length;
            ArrayList ieArray = new ArrayList();
                            
            for( i = 0; i < cnt; i++ ) 
            {
                byte ieByte = ieBytes[i];
                if( (ieByte>=48 && ieByte<=57) ||
                    (ieByte>=65 && ieByte<=90) ||
                    (ieByte>=97 && ieByte<=122 ) ) 
                    ieArray.Add( ieByte );
                else 
                {
                    // The "X2" format always gives two digits, so the escape is always three bytes
                    // long.
                    string r = ieByte.ToString( "X2" );
                    ieArray.Add( ( byte ) 37);
                    ieArray.Add( ( byte ) r[0] );
                    ieArray.Add( ( byte ) r[1] );
                }            
            }                            
            return ( byte[] ) ieArray.ToArray( typeof( byte ) );
        }
    }
}
