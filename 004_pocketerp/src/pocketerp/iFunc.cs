/*
 * Keeps the client's shared static state and helpers in one class: settings read from config.txt
 * in the application folder, the single SQL Server Compact connection that InitDB opens and DB
 * returns, and utility routines used by the forms. LoadConfig must run before the setting
 * properties return configured values; until then they hold the DEF_ defaults or empty strings.
 * The database helpers read strings, MAX and COUNT values, TBLUPDATES timestamps and adapter
 * commands through that one connection, optionally inside a caller's transaction. Order and
 * receipt routines copy rows into DataSets, and the Mark routines then move WEBIO states or add an
 * ORD_SENT property. The remaining helpers are key handlers for read-only, capital-letter and
 * numeric text boxes, and code that saves and restores ListView and DataGrid column widths in
 * ISHOP_LISTS using static cached commands and a cache for one key at a time.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using com.bratanix;
using pocketerp;

namespace com.bratanix
{
    public class iFunc
    {
        #region constants

        /// <summary>
        /// Document type ids with their display names, searched by GetEntypDesc. Ids 6, 8, 9 and 10
        /// have no entry, so those return an empty description. ProposedDocId accepts only a subset
        /// of these ids (0 to 4 and 7).
        /// </summary>
        public static EntypDescItem[] EntypDesc = {
            new EntypDescItem(0,"ΠΑΡΑΓΓΕΛΙΑ"),
            new EntypDescItem(1,"ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ"),
            new EntypDescItem(2,"ΤΙΜΟΛΟΓΙΟ ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ"),
            new EntypDescItem(3,"ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ"),
            new EntypDescItem(4,"ΠΙΣΤΩΤΙΚΟ ΤΙΜΟΛΟΓΙΟ ΕΠΙΣΤΡΟΦΗΣ"),
            new EntypDescItem(5,"ΑΚΥΡΩΤΙΚΟ"),
            new EntypDescItem(7, "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ ΠΩΛΗΣΗΣ"),
            new EntypDescItem(11, "ΑΠΟΔΕΙΞΗ ΕΙΣΠΡΑΞΗΣ"),
        };

        /// <summary>
        /// Defaults for the integer settings. LoadConfig passes them as fallbacks, and the Cishop,
        /// PrinterSerial and RecordChunk getters return them again whenever the stored value is
        /// zero or negative.
        /// </summary>
        private const int DEF_PRNSERIAL = 1;
        private const int DEF_RECCHUNK = 300;
        private const int DEF_CISHOP = 1;
        private const int DEF_MINKARTDAYS = 15;
        private const int DEF_PROPOSEDDOCID = 0;
        private const int DEF_NONEXISTENTCODES = 0;
        private const int DEF_TIMEOUTPERIOD = 60;

        /// <summary>
        /// Decimal places for discount percentages. With 2, DiscPercFormat below becomes "F02".
        /// </summary>
        public const int DISCOUNT_PERC_DEC = 2;

        /// <summary>
        /// Setting fields start with the defaults and keep them when config.txt has no matching
        /// line. LoadConfig clears only the string fields (and ProposedDocId) before reading, so on
        /// a second call the other fields keep any value loaded the first time.
        /// </summary>
        static string FProposedSeq = string.Empty;
        static int FPrinterSerial = DEF_PRNSERIAL;
        static int FRecordChunk = DEF_RECCHUNK;
        static int FCishop = DEF_CISHOP;
        static int FMinKartDays = DEF_MINKARTDAYS;
        static int FProposedDocId = DEF_PROPOSEDDOCID;
        static int FInitPrintDelay = 0;
        static int FNonExistentCodes = DEF_NONEXISTENTCODES;
        static int FMaxItemLines = 0;
        static int FTimeoutPeriod = DEF_TIMEOUTPERIOD;
        static int FFiscalStart = 1;
        static bool FTryImmediateSend = true;
        static bool FAutoKeyboard = true;
        static bool FTryImmediateSendPlan = true;
        static bool FTryImmediateSendVisits = true;

        /// <summary>
        /// Taken from the current culture once, when the class initialises. UpdateEconomicMbrProp
        /// uses it to turn '.' in stored amounts into the local separator before parsing.
        /// </summary>
        static string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        static int FPriDec = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;

        /// <summary>
        /// Numeric format strings built from decimal counts. With two currency digits PriceFormat
        /// is "F02" and CurrFormat is "C02". LoadConfig rebuilds the price formats after a PriceDec
        /// line may have changed FPriDec; DiscPercFormat is never rebuilt.
        /// </summary>
        public static string DiscPercFormat = string.Format("F{0:00}", DISCOUNT_PERC_DEC);
        public static string PriceFormat = string.Format("F{0:00}", FPriDec);
        public static string CurrFormat = string.Format("C{0:00}", FPriDec);

        #endregion

        // a never time: year 1900 month Jan day 1
        public static readonly DateTime NEVER = new DateTime(1900, 1, 1);

        /// <summary>
        /// The connection behind DB. Only a successful InitDB assigns it, and RepairDB closes and
        /// reopens the same object.
        /// </summary>
        private static SqlCeConnection db;
        private static string FRemoteDB, FAlternateDB, FDBPath, FEafdss, FBackupPath, FInvoiceFlex, FReceiptFlex,
            FFlexCodes, FUserName, FUserPassword, FPocketHTMLPrintLicense, FSalesReportFlex, FStockReportFlex;
        private static bool FUseLPT, FAutoBackorder, FMegatron, FAllowZeroQua, FGzip,
            FManualUpdateBasicFiles, FNoAutoVisits, FOrderPrinting, FAutoEntry, FBarcodeQua, FPocketHTMLPrint,
            FShowBackground;

        #region reader data function

        /// <summary>
        /// Returns the named column as a string, or an empty string when the column is missing
        /// (GetOrdinal throws), holds DBNull, or is not a string (the cast throws). All failures
        /// are swallowed.
        /// </summary>
        public static string Str(SqlCeDataReader r, string colname)
        {
            string res = String.Empty;
            try
            {
                int j = r.GetOrdinal(colname);
                if (!r.IsDBNull(j))
                    res = (string)r[colname];
            }
            catch {}
            return res;
        }

        #endregion

        /// <summary>
        /// The DataRowView overload delegates to its underlying DataRow, so both overloads behave
        /// the same.
        /// </summary>
        public static string Str(System.Data.DataRowView r, string colname)
        {
            return Str(r.Row, colname);
        }

        /// <summary>
        /// Same contract as the reader overload: an empty string for a null value, an unknown
        /// column or a non-string value, and no exception escapes.
        /// </summary>
        public static string Str(System.Data.DataRow r, string colname)
        {
            string res = string.Empty;
            try
            {
                if (!r.IsNull(colname))
                    res = (string)r[colname];
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Parses the control's text with the current culture into the parameter's type: Decimal,
        /// Double, or Int32 for any other DbType. Empty or unparsable text sets the value to 0
        /// instead of throwing. For example, "12.5" on an Int32 parameter fails to parse and
        /// becomes 0.
        /// </summary>
        public static void SetValue(SqlCeParameter p, Control c)
        {
            try
            {
                if(p.DbType == System.Data.DbType.Decimal)
                    p.Value = Decimal.Parse(c.Text);
                else if(p.DbType == System.Data.DbType.Double)
                    p.Value = Double.Parse(c.Text);
                else
                    p.Value = Int32.Parse(c.Text);
            }
            catch
            {
                p.Value = 0;
            }
        }

        #region class attributes setup

        // static properties

        public static string AppPath
        {
            get
            {
                // Resolved once on first use and cached in m_AppPath. Every file path in this
                // class (config, backup, database, templates, chktable.xml) is built from it, so
                // it is expected to end with a separator.
                if (m_AppPath == null)
                    m_AppPath = IncaGlobal.AppPath(Assembly.GetExecutingAssembly());
                return m_AppPath;
            }
        }

        /// <summary>
        /// Reads config.txt line by line into the static setting fields, then clamps ProposedDocId
        /// and FiscalStart and rebuilds the price format strings. Call it before reading any
        /// setting property; a setting that is absent from the file keeps its default.
        /// </summary>
        public static void LoadConfig()
        {
            // The backup folder is reset to its default before reading, so a BackupPath line in
            // the file overrides it.
            FBackupPath = AppPath + "Backup" + System.IO.Path.DirectorySeparatorChar;
            FPocketHTMLPrintLicense = FFlexCodes = FStockReportFlex = 
                FSalesReportFlex = FReceiptFlex = FInvoiceFlex = FUserPassword = FUserName =
                FEafdss = FDBPath = FAlternateDB = FRemoteDB = string.Empty;
            FProposedDocId = DEF_PROPOSEDDOCID;

            StreamReader sr = null;
            FileStream fs = null;
            // nodata starts as true when config.txt does not exist. It ends true only if the file
            // could neither be copied from _config.txt, created, nor opened, and in that case no
            // lines are read.
            string configname = AppPath + "config.txt", line;
            bool nodata = !File.Exists(configname);

            try
            {
                // When config.txt is missing, _config.txt is copied to it if that file exists. A
                // failed copy is ignored and leaves nodata set, so an empty config.txt is then
                // created.
                if (nodata)
                {
                    string configname0 = AppPath + "_config.txt";
                    if (File.Exists(configname0))
                        try
                        {
                            File.Copy(configname0, configname);
                            nodata = false;
                        }
                        catch { }
                }
                // A newly created file is empty, so the reader over it returns no lines and every
                // setting keeps its default.
                if (nodata)
                {
                    fs = File.Create(configname);
                    sr = new StreamReader(fs);
                }
                else
                    sr = new StreamReader(configname);
                nodata = false;
            }
            catch { nodata = true; }

            // Each line is split at the first '=' only, so "DBPath=a=b" gives name "DBPath" and
            // value "a=b". Lines without '=' are skipped. Every line is offered to every loader
            // call below; each call gets the line's name and value, its own key, the target field
            // by ref and, for bool and int settings, a default.
            if (!nodata)
            {

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    string[] ta = line.Split("=".ToCharArray(), 2);
                    if (ta.Length < 2)
                        continue;

                    string namepart = ta[0].Trim(), valuepart = ta[1].Trim();

                    // String settings are loaded through IncaGlobal helpers. The template and flex
                    // file settings go through LoadFileParam instead, which also resolves relative
                    // names against AppPath.
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "AutoKeyboard", ref FAutoKeyboard, true);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "RemoteDB", ref FRemoteDB);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "AlternateDB", ref FAlternateDB);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "DBPath", ref FDBPath);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "Eafdss", ref FEafdss);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "BackupPath", ref FBackupPath);
                    LoadFileParam(namepart, valuepart, "InvoiceFlex", ref FInvoiceFlex);
                    LoadFileParam(namepart, valuepart, "ReceiptFlex", ref FReceiptFlex);
                    LoadFileParam(namepart, valuepart, "SalesReportFlex", ref FSalesReportFlex);
                    LoadFileParam(namepart, valuepart, "StockReportFlex", ref FStockReportFlex);
                    LoadFileParam(namepart, valuepart, "FlexCodes", ref FFlexCodes);

                    IncaGlobal.LoadIntParam(namepart, valuepart, "PrinterSerial", ref FPrinterSerial, DEF_PRNSERIAL);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "TryImmediateSend", ref FTryImmediateSend, true);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "AutoBackorder", ref FAutoBackorder, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "UseLPT", ref FUseLPT, false);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "InitPrintDelay", ref FInitPrintDelay, 0);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "MegatronEcon", ref FMegatron, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "AllowZeroQua", ref FAllowZeroQua, false);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "RecordChunk", ref FRecordChunk, DEF_RECCHUNK);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "Cishop", ref FCishop, DEF_CISHOP);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "MinKartDays", ref FMinKartDays, DEF_MINKARTDAYS);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "Gzip", ref FGzip, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "ManualUpdateBasicFiles", ref FManualUpdateBasicFiles, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "TryImmediateSendPlan", ref FTryImmediateSendPlan, true);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "TryImmediateSendVisits", ref FTryImmediateSendVisits, true);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "NoAutoVisits", ref FNoAutoVisits, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "OrderPrinting", ref FOrderPrinting, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "AutoEntry", ref FAutoEntry, false);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "UserName", ref FUserName);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "UserPassword", ref FUserPassword);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "ProposedDocID", ref FProposedDocId, DEF_PROPOSEDDOCID);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "ProposedSeq", ref FProposedSeq);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "BarcodeQua", ref FBarcodeQua, false);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "PocketHTMLPrint", ref FPocketHTMLPrint, false);
                    IncaGlobal.LoadStringParam(namepart, valuepart, "PocketHTMLPrintLicense", ref FPocketHTMLPrintLicense);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "NonExistentCodes", ref FNonExistentCodes, DEF_NONEXISTENTCODES);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "MaxItemLines", ref FMaxItemLines, 0);
                    // PriceDec falls back to the current value of FPriDec, which starts as the
                    // culture's currency decimal digits.
                    IncaGlobal.LoadIntParam(namepart, valuepart, "PriceDec", ref FPriDec, FPriDec);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "TimeoutPeriod", ref FTimeoutPeriod, DEF_TIMEOUTPERIOD);
                    IncaGlobal.LoadIntParam(namepart, valuepart, "FiscalStart", ref FFiscalStart, 1);
                    IncaGlobal.LoadBoolParam(namepart, valuepart, "ShowBackground", ref FShowBackground, false);
                }
            }
            // && binds tighter than ||, so this keeps 0 to 4 and 7 and resets anything else to the
            // default 0. For example, 5 and 11 become 0, while 7 is kept.
            if (FProposedDocId < 0 || FProposedDocId > 4 && FProposedDocId != 7)
                FProposedDocId = DEF_PROPOSEDDOCID;

            // Month numbers outside 0 to 12 fall back to 1. For example, 13 becomes 1; 0 is kept.
            if (FFiscalStart < 0 || FFiscalStart > 12)
                FFiscalStart = 1;

            // Rebuilt from PriDec so that a PriceDec line in the file takes effect. With
            // PriceDec=3 the formats become "F03" and "C03".
            PriceFormat = string.Format("F{0:00}", PriDec);
            CurrFormat = string.Format("C{0:00}", PriDec);

            // The streams are closed only after the whole file has been read.
            if (fs != null)
                fs.Close();
            if (sr != null)
                sr.Close();
        }

        /// <summary>
        /// Matches the parameter name without regard to case. A value that does not begin with a
        /// backslash is treated as relative to the application folder: "inv.flx" becomes AppPath +
        /// "inv.flx", while "\Storage\inv.flx" is kept as written.
        /// </summary>
        private static void LoadFileParam(string namepart, string valuepart, string paramname, ref string paramfield)
        {
            if (String.Compare(namepart, paramname, true) == 0)
            {
                paramfield = valuepart;
                if (!paramfield.StartsWith(@"\"))
                    paramfield = AppPath + paramfield;
            }
        }

        // static public properties

        public static string Eafdss { get { return FEafdss; } }

        public static string RemoteDB { get { return FRemoteDB; } }

        public static string AlternateDB { get { return FAlternateDB; } }

        public static bool AutoEntry { get { return FAutoEntry; } }

        public static string UserName { get { return FUserName; } }

        public static string UserPassword { get { return FUserPassword; } }

        public static int ProposedDocId { get { return FProposedDocId; } }

        public static string ProposedSeq { get { return FProposedSeq; } }

        public static bool AllowZeroQua { get { return FAllowZeroQua; } }

        public static bool AutoKeyboard { get { return FAutoKeyboard; } }

        public static bool OrderPrinting { get { return FOrderPrinting; } }

        public static bool Gzip { get { return FGzip; } }

        public static bool ManualUpdateBasicFiles { get { return FManualUpdateBasicFiles; } }

        public static int MinKartDays { get { return FMinKartDays; } }

        public static string InvoiceFlex { get { return FInvoiceFlex; } }

        public static string ReceiptFlex { get { return FReceiptFlex; } }
        
        public static string SalesReportFlex { get { return FSalesReportFlex; } }

        public static string StockReportFlex { get { return FStockReportFlex; } }

        public static string FlexCodes { get { return FFlexCodes; } }

        public static bool TryImmediateSend { get { return FTryImmediateSend; } }

        public static bool TryImmediateSendPlan { get { return FTryImmediateSendPlan; } }

        public static bool TryImmediateSendVisits { get { return FTryImmediateSendVisits; } }

        public static bool NoAutoVisits { get { return FNoAutoVisits; } }

        public static bool AutoBackorder { get { return FAutoBackorder; } }

        public static bool UseLPT { get { return FUseLPT; } }

        public static int InitPrintDelay { get { return FInitPrintDelay; } }

        public static bool MegatronEcon { get { return FMegatron; } }

        public static bool BarcodeQua { get { return FBarcodeQua; } }

        public static bool PocketHTMLPrint { get { return FPocketHTMLPrint; } }

        public static string PocketHTMLPrintLicense { get { return FPocketHTMLPrintLicense; } }

        public static int NonExistentCodes { get { return FNonExistentCodes; } }

        public static int MaxItemLines { get { return FMaxItemLines; } }

        public static int PriDec { get { return FPriDec; } }

        public static int TimeoutPeriod { get { return FTimeoutPeriod; } }

        public static int FiscalStart { get { return FFiscalStart; } }

        public static bool ShowBackground { get { return FShowBackground; } }

        public static string BackupPath
        {
            get
            {
                // An empty setting becomes AppPath + "Backup" + separator. A configured path gets
                // a trailing separator if it ends with neither separator character, so callers can
                // append file names directly. The normalised value is written back to the field.
                if (FBackupPath == null || FBackupPath.Length == 0)
                    FBackupPath = AppPath + "Backup" + System.IO.Path.DirectorySeparatorChar;
                else if (!FBackupPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                    !FBackupPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                    FBackupPath = string.Concat(FBackupPath, System.IO.Path.DirectorySeparatorChar);
                return FBackupPath;
            }
        }

        public static string DBPath
        {
            get
            {
                // Defaults to the application folder. Otherwise it is normalised like BackupPath
                // so that "incadb.sdf" can be appended; RepairDB relies on this.
                if (FDBPath == null || FDBPath.Length == 0)
                    FDBPath = AppPath;
                else if (!FDBPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                    !FDBPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                    FDBPath = string.Concat(FDBPath, System.IO.Path.DirectorySeparatorChar);
                return FDBPath;
            }
        }

        public static int Cishop
        {
            get
            {
                // A zero or negative configured value is replaced with the default, and the field
                // is overwritten. The same rule applies to PrinterSerial and RecordChunk below.
                if (FCishop <= 0)
                    FCishop = DEF_CISHOP;
                return FCishop;
            }
        }

        public static int PrinterSerial
        {
            get
            {
                if (FPrinterSerial <= 0)
                    FPrinterSerial = DEF_PRNSERIAL;
                return FPrinterSerial;
            }
        }

        public static int RecordChunk
        {
            get
            {
                if (FRecordChunk <= 0)
                    FRecordChunk = DEF_RECCHUNK;
                return FRecordChunk;
            }
        }

        #endregion

        /// <summary>
        /// After the user confirms, rebuilds incadb.sdf in DBPath by compacting it into a temporary
        /// file and swapping that file in. The shared connection is closed first so the file is
        /// free, then reopened. If it cannot be reopened, the application exits.
        /// </summary>
        public static void RepairDB()
        {
            if (DialogResult.Yes != IncaGlobal.Confirm("Ανακατασκευή βάσης δεδομένων"))
                return;

            Cursor.Current = Cursors.WaitCursor;
            string s = DBPath + "incadb.sdf";
            // Argument {3} is the directory separator, so "\db\incadb.sdf" gives the temporary
            // name "\db\incadb-n.sdf".
            string f = String.Format("{0}{3}{1}-n{2}", 
                Path.GetDirectoryName(s),
                Path.GetFileNameWithoutExtension(s), Path.GetExtension(s), Path.DirectorySeparatorChar);
            string cs1 = string.Format("Data Source={0}", s);
            string cs2 = string.Format("Data Source={0}", f);
            // The compact needs the file not to be in use by the shared connection. Any temporary
            // file left by an earlier run is deleted because Compact writes a new file at that
            // path.
            if (iFunc.DB != null)
                iFunc.DB.Close();
            if (File.Exists(f))
                File.Delete(f);
            SqlCeEngine engine = new SqlCeEngine(cs1);
            try
            {
                // The original is deleted and replaced only after Compact succeeds. If Compact or
                // the swap throws, the error is shown and the code still tries to reopen whatever
                // file is at s.
                engine.Compact(cs2);
                File.Delete(s);
                File.Move(f, s);
            }
            catch (Exception e)
            {
                iFunc.ExcMessage(e);
            }
            // Reopens the same connection object that DB returns. Failure ends the application,
            // since the rest of the program uses this connection.
            try
            {
                iFunc.DB.Open();
            }
            catch 
            {
                Application.Exit();
            }
            engine.Dispose();
            // delete temp... file
            File.Delete(f);
            Cursor.Current = Cursors.Default;
        }


        public static SqlCeConnection InitDB(string FileName)
        {
            string dummy;
            return InitDB(FileName, out dummy);
        }

        /// <summary>
        /// Runs a command whose single '?' placeholder receives param as an Int, and returns an
        /// open reader on DB. On failure the error is shown and null is returned, so callers must
        /// check for null and close the reader.
        /// </summary>
        public static SqlCeDataReader Sql1Int(string cmdstr, int param)
        {
            SqlCeDataReader res = null;
            try
            {
                SqlCeCommand cmd = new SqlCeCommand(cmdstr, DB);
                cmd.Parameters.Add("PARAM0", SqlDbType.Int).Value = param;
                res = cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                ExcMessage(e);
            }
            return res;
        }

        /// <summary>
        /// The table and field names are inserted into the SQL text as given, not as parameters, so
        /// they must be column and table identifiers. Returns 0 for an empty table (MAX gives NULL)
        /// and -1 if the query fails.
        /// </summary>
        public static int GetMax(SqlCeTransaction tx, string table, string field)
        {
            SqlCeCommand cmd = new SqlCeCommand(string.Format("SELECT MAX({0}) FROM {1}", field, table), DB, tx);
            int res = -1;
            try
            {
                object o = cmd.ExecuteScalar();
                if (o == DBNull.Value || o == null)
                    res = 0;
                else
                    res = Convert.ToInt32(o);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Returns the row count, or 0 when the query fails, so an error cannot be told apart from
        /// an empty table. The table name is placed directly into the SQL text.
        /// </summary>
        public static int GetCount(SqlCeTransaction tx, string table)
        {
            SqlCeCommand cmd = new SqlCeCommand(string.Format("SELECT COUNT(*) FROM {0}", table), DB, tx);
            int res = 0;
            try
            {
                object o = cmd.ExecuteScalar();
                if (o != null && o != DBNull.Value)
                    res = Convert.ToInt32(o);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Creates the database file if it does not exist, opens it, and has
        /// IncaGlobal.CheckTablesByXML check the tables against chktable.xml. The connection
        /// becomes the shared DB only after that check passes. On failure the connection is closed,
        /// null is returned, InitMsg holds the error text, and any previously stored DB is left
        /// unchanged.
        /// </summary>
        public static SqlCeConnection InitDB(string FileName, out string InitMsg)
        {
            SqlCeConnection con = null;

            try
            {
                string cs = "Data Source=" + FileName;
                SqlCeEngine engine;

                // CreateDatabase runs only when the file is missing. An existing file is opened as
                // it is.
                if (!File.Exists(FileName)) // then create the database
                {
                    engine = new SqlCeEngine(cs);
                    engine.CreateDatabase();
                }

                con = new SqlCeConnection(cs);
                con.Open();

                System.Data.SqlServerCe.SqlCeCommand cmd = new SqlCeCommand();
                // A false result is turned into an exception so that the catch below closes the
                // connection and reports the message.
                if (!IncaGlobal.CheckTablesByXML(con, AppPath + "chktable.xml", cmd))
                    throw new Exception("Table creation failed");

                db = con;
                InitMsg = string.Empty;
                return con;

            }
            catch (Exception e)
            {
                if (con != null && (con.State == System.Data.ConnectionState.Open || con.State == System.Data.ConnectionState.Connecting))
                    con.Close();
                SqlCeException sqlce = e as System.Data.SqlServerCe.SqlCeException;
                if (sqlce != null)
                    InitMsg = sqlce.Message;
                else
                    InitMsg = e.Message;
                // The caller always receives a message on failure, so an exception with an empty
                // message is reported as "Unknown error".
                if (InitMsg == null || InitMsg.Length == 0)
                    InitMsg = "Unknown error";
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates the TBLUPDATES row for the table and agent so that its LASTUPDATE
        /// equals dtm. The select comes from the shared GetTblUpdatesCmd, and CreateAdapterCommands
        /// derives the insert and update commands that da.Update runs.
        /// </summary>
        public static void UpdateTimes(string table, int agentid, DateTime dtm, SqlCeTransaction tx)
        {
            SqlCeDataAdapter da = new SqlCeDataAdapter(GetTblUpdatesCmd(table, agentid, tx));
            CreateAdapterCommands(da);

            DataSet ds = new DataSet();
            da.Fill(ds);
            DataTable dt = ds.Tables[0];
            DataRowCollection rows = ds.Tables[0].Rows;
            DataRow r;

            // If the row does not exist yet, it is created with its two key columns. It is added
            // to the table only after LASTUPDATE is set, so da.Update sends one INSERT; an
            // existing row produces an UPDATE.
            if (rows.Count > 0)
                r = rows[0];
            else
            {
                r = dt.NewRow();
                r["AGENTID"] = agentid;
                r["TABLENAME"] = table;
            }
            r["LASTUPDATE"] = dtm;
            if (rows.Count == 0)
                rows.Add(r);

            da.Update(ds);
        }

        /// <summary>
        /// Formats the last update as "yyyy-MM-dd HH:mm:ss". With no row or a failed read this
        /// gives "1900-01-01 00:00:00", from NEVER.
        /// </summary>
        public static string GetLastUpd(string table, int agentid)
        {
            return GetLastUpdDate(table, agentid).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// One command object shared by every caller. Each call overwrites its parameter values and
        /// transaction, so a returned command must be used before the next call.
        /// </summary>
        private static System.Data.SqlServerCe.SqlCeCommand tblupdcmd = null;

        /// <summary>
        /// Creates the command on first use and rebinds it if the DB connection object has changed,
        /// for example after a new InitDB. The command returned is bound to the given agent, table
        /// and transaction.
        /// </summary>
        public static System.Data.SqlServerCe.SqlCeCommand GetTblUpdatesCmd(string table, int agentid, SqlCeTransaction tx)
        {
            if (tblupdcmd == null)
                tblupdcmd = new SqlCeCommand("SELECT * FROM TBLUPDATES WHERE AGENTID=? AND TABLENAME=?", DB);
            else if (tblupdcmd.Connection != DB)
                tblupdcmd.Connection = DB;
            SqlCeParameterCollection r = tblupdcmd.Parameters;
            // The '?' placeholders are positional, so AGENTID must be added before TABLENAME to
            // match the WHERE clause. They are added only once because the parameter collection is
            // kept with the cached command.
            if (r.Count == 0)
            {
                r.Add("AGENTID", SqlDbType.Int);
                r.Add("TABLENAME", SqlDbType.NVarChar);
            }
            r["AGENTID"].Value = agentid;
            r["TABLENAME"].Value = table;
            // A command's transaction must match the work it joins. null is allowed and is what
            // GetLastUpdDate passes.
            if (tblupdcmd.Transaction != tx)
                tblupdcmd.Transaction = tx;
            return tblupdcmd;
        }

        /// <summary>
        /// Reads LASTUPDATE for the table and agent outside any transaction. Returns NEVER when
        /// there is no row, or when the read or the DateTime cast throws.
        /// </summary>
        public static DateTime GetLastUpdDate(string table, int agentid)
        {
            DateTime dt = NEVER;
            try
            {
                SqlCeDataReader r = GetTblUpdatesCmd(table, agentid, null).ExecuteReader(CommandBehavior.SingleRow);
                if (r.Read())
                    dt = (DateTime)r["LASTUPDATE"];
                r.Close();
            }
            catch
            {
            }
            return dt;
        }

        /// <summary>
        /// Null until InitDB succeeds. Every query helper here uses it directly, so they all
        /// require InitDB to have run first.
        /// </summary>
        static public SqlCeConnection DB { get { return db; } }

        /// <summary>
        /// Has SqlCeCommandBuilder generate insert, update and delete commands for the adapter's
        /// select. When the update command has more parameters than insert and delete together, the
        /// delete command is rebuilt with the update's WHERE clause and the update's trailing
        /// parameters.
        /// </summary>
        static void CreateAdapterCommands(SqlCeDataAdapter da)
        {
            SqlCeCommandBuilder cb = new SqlCeCommandBuilder(da);
            da.InsertCommand = cb.GetInsertCommand();
            da.UpdateCommand = cb.GetUpdateCommand();
            da.DeleteCommand = cb.GetDeleteCommand();

            SqlCeCommand cmd1 = da.InsertCommand, cmd2 = da.UpdateCommand, cmd3 = da.DeleteCommand;

            // Example: with 3 insert, 2 delete and 7 update parameters, paramdif is 2, so the
            // delete command is rebuilt.
            int paramdif = cmd2.Parameters.Count - (cmd1.Parameters.Count + cmd3.Parameters.Count);
            if (paramdif > 0)
            {
                // The new delete text is the delete's own text up to WHERE, followed by the
                // update's WHERE clause onward. Both texts must contain "WHERE" for the Substring
                // calls to work.
                int o3 = cmd3.CommandText.IndexOf("WHERE");
                int o2 = cmd2.CommandText.IndexOf("WHERE");
                StringBuilder sb = new StringBuilder(cmd3.CommandText.Substring(0, o3));
                sb.Append(cmd2.CommandText.Substring(o2));
                cmd3.CommandText = sb.ToString();
                // The parameters after the first (insert-count) update parameters are the ones its
                // WHERE clause uses. In the example above, 7 - 3 = 4 parameters, taken from index
                // 3 to 6, are copied onto the delete command with the same names, types, sizes and
                // source columns.
                paramdif = cmd2.Parameters.Count - cmd1.Parameters.Count;
                cmd3.Parameters.Clear();
                for (int j = 0; j < paramdif; j++)
                {
                    SqlCeParameter par = cmd2.Parameters[cmd2.Parameters.Count - paramdif + j];
                    cmd3.Parameters.Add(par.ParameterName, par.SqlDbType, par.Size, par.SourceColumn);
                }
            }
        }

        /// <summary>
        /// Builds an adapter over the whole table with generated commands. Only the select command
        /// is set to the given transaction here.
        /// </summary>
        public static SqlCeDataAdapter CreateAdapter(string tbl, SqlCeConnection con, SqlCeTransaction tx)
        {
            SqlCeDataAdapter res = new SqlCeDataAdapter("SELECT * FROM " + tbl, con);
            res.SelectCommand.Transaction = tx;
            CreateAdapterCommands(res);
            return res;
        }

        public static void ExcMessage(Exception e1)
        {
            ExcMessage(e1, 0);
        }

        /// <summary>
        /// Shows the error in a message box with the current managed memory total appended to the
        /// text. The caption is "#stage" followed by the exception's ToString, trimmed. For
        /// example, stage 3 gives "#3 System.Exception: ...", and stage 0 drops the prefix.
        /// </summary>
        public static void ExcMessage(Exception e1, int stage)
        {
            SqlCeException ex = e1 as SqlCeException;
            // For ObjectDisposedException the disposed object's name is added to the message in
            // parentheses.
            ObjectDisposedException oex = e1 as ObjectDisposedException;
            string txt;
            if (ex != null)
                txt = ex.Message;
            else if (oex != null)
                txt = string.Format("{0}({1})", oex.Message, oex.ObjectName);
            else
                txt = e1.Message;
            string stageStr = stage != 0 ? string.Format("#{0}", stage) : string.Empty;
            txt = string.Format("{0}\nAllocated Memory: {1}", txt, GC.GetTotalMemory(false));
            MessageBox.Show(txt, String.Format("{0} {1}", stageStr, e1.ToString()).Trim(),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Swallows every character so that a text box wired to it accepts no typing.
        /// </summary>
        public static void ReadOnlyKeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// One saved text and selection shared by all controls that use the read-only key handlers.
        /// It is taken on key down and put back on key up. A null keyDownText means no key is
        /// currently held.
        /// </summary>
        static string keyDownText;
        static int keyDownSelStart, keyDownSelLength;

        /// <summary>
        /// Saves the control's text and selection only on the first key down since the last key up,
        /// so auto-repeated key downs do not overwrite the saved values with edited text.
        /// </summary>
        public static void ReadOnlyKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (keyDownText == null)
                {
                    TextBoxBase tb = sender as TextBoxBase;
                    if (tb != null)
                    {
                        keyDownSelStart = tb.SelectionStart;
                        keyDownSelLength = tb.SelectionLength;
                    }
                    keyDownText = (sender as Control).Text;
                }
            }
            catch 
            { }
            e.Handled = true;
        }

        /// <summary>
        /// Puts the saved text and selection back on the control and clears the snapshot, undoing
        /// any change made while the key was down, such as a delete or a paste.
        /// </summary>
        public static void ReadOnlyKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            try
            {
                // If there is no snapshot (for example, key down never reached this handler),
                // nothing is restored. keyDownText is already null in that case.
                if (keyDownText == null)
                    return;
                (sender as Control).Text = keyDownText;
                TextBoxBase tb = sender as TextBoxBase;
                if (tb != null)
                {
                    tb.SelectionStart = keyDownSelStart;
                    tb.SelectionLength = keyDownSelLength;
                }
            }
            catch
            { }
            keyDownText = null;
        }

        /// <summary>
        /// Inserts letters as capitals. Latin a to z and the Greek lowercase range α to ω are
        /// upper-cased. Accented and diaeresis Greek vowels of either case become the plain capital
        /// vowel. Any other key passes through unchanged.
        /// </summary>
        public static void CapsKeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;
            if (e.KeyChar >= 'a' && e.KeyChar <= 'z'
                || e.KeyChar >= '\x03b1' && e.KeyChar <= '\x03c9')
            {
                // Writing to SelectedText replaces the current selection at the caret. Marking the
                // key as handled stops the original lowercase character from also being inserted.
                tb.SelectedText = e.KeyChar.ToString().ToUpper();
                e.Handled = true;
            }
            else
            {
                char c = e.KeyChar;
                if (c == '\x0386' || c == '\x03ac')
                    c = '\x0391';
                else if (c == '\x0388' || c == '\x03ad')
                    c = '\x0395';
                else if (c == '\x0389' || c == '\x03ae')
                    c = '\x0397';
                else if (c == '\x038a' || c == '\x03ca' || c == '\x0390' || c == '\x03af' || c == '\x03aa')
                    c = '\x0399';
                else if (c == '\x038c' || c == '\x03cc')
                    c = '\x039f';
                else if (c == '\x038e' || c == '\x03cd' || c == '\x03cb' || c == '\x03b0' || c == '\x03ab')
                    c = '\x03a5';
                else if (c == '\x038f' || c == '\x03ce')
                    c = '\x03a9';
                // The key counts as handled only if a replacement was chosen. An unmapped
                // character keeps Handled false and is inserted normally.
                e.Handled = c != e.KeyChar;

                if (e.Handled)
                    tb.SelectedText = c.ToString();
            }
        }

        /// <summary>
        /// Limits a TextBox to digits and control characters (codes below 32, such as backspace),
        /// with optional decimal and negative sign. Any other printable key is swallowed.
        /// </summary>
        private static void inner_numerickeypress(object sender, KeyPressEventArgs e,
            bool allowdec, bool allowneg)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            // Both '.' and ',' are read as the decimal key, and the culture's currency decimal
            // separator is inserted instead, only once per text. For example, on a ',' culture,
            // typing '.' into "12" gives "12,", and a second '.' or ',' is ignored.
            if (e.KeyChar == '.' || e.KeyChar == ',')
            {
                if (allowdec)
                {
                    char[] cs = new char[] { '.', ',' };
                    if (tb.Text.IndexOfAny(cs) == -1)
                        tb.SelectedText = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;
                }
                e.Handled = true;
            }
            else if (e.KeyChar == '-') // minus
            {
                // '-' toggles the sign rather than inserting at the caret. For example, "5"
                // becomes "-5", and a later '-' removes every minus sign to give "5". On empty
                // text nothing is added.
                if (allowneg)
                {
                    int x = tb.Text.IndexOf(e.KeyChar);
                    if (x == -1)
                    {
                        if (tb.Text.Length > 0)
                            tb.Text = "-" + tb.Text;
                    }
                    else tb.Text = tb.Text.Replace("-", "");
                }
                e.Handled = true;
            }
            else
                e.Handled = !(e.KeyChar >= '0' && e.KeyChar <= '9' || e.KeyChar >= '\x0000' && e.KeyChar < 32);
        }

        public static void KeyPressForNumeric(object sender, KeyPressEventArgs e)
        {
            inner_numerickeypress(sender, e, false, false);
        }

        public static void KeyPressForDecimal(object sender, KeyPressEventArgs e)
        {
            inner_numerickeypress(sender, e, true, false);
        }

        public static void KeyPressForNegativeDecimal(object sender, KeyPressEventArgs e)
        {
            inner_numerickeypress(sender, e, true, true);
        }

        /// <summary>
        /// The returned command has AGENTID bound to the form's agent. The CODE parameter is left
        /// without a value for the caller to set before each lookup.
        /// </summary>
        public static SqlCeCommand CreateItemSelectionCommand(Form1 f)
        {
            SqlCeCommand cmd = new SqlCeCommand("SELECT * FROM ISHOP_ITEM WHERE AGENTID=? AND CODE=?", DB);
            cmd.Parameters.Add("AGENTID", SqlDbType.Int).Value = f.AgentID;
            cmd.Parameters.Add("CODE", SqlDbType.NVarChar);
            return cmd;
        }

        /// <summary>
        /// Fills the form's customer from a PNAME/PVALUE property set using FindValue, so missing
        /// properties become empty strings. Returns true on success. On an exception, the object
        /// from MakeCopy, taken before any field was set, is passed to GetValuesFrom, the error is
        /// shown, and false is returned.
        /// </summary>
        public static bool UpdateCustomerData(Form1 f1, DataSet ds)
        {
            bool done = false;

            CustData oldc = f1.Customer.MakeCopy();

            try
            {
                decimal vatPerc = 0;
                f1.Customer.Login = FindValue(ds, "MBR_LOGIN");
                f1.Customer.Company = FindValue(ds, "MBR_COMPANY");
                f1.Customer.Name = FindValue(ds, "MBR_NAME");
                f1.Customer.Job = FindValue(ds, "MBR_JOB");
                f1.Customer.Addr1 = FindValue(ds, "MBR_ADDR1");
                f1.Customer.Addr2 = FindValue(ds, "MBR_ADDR2");
                f1.Customer.City = FindValue(ds, "MBR_CITY");
                f1.Customer.State = FindValue(ds, "MBR_STATE");
                f1.Customer.Zip = FindValue(ds, "MBR_ZIP");
                f1.Customer.VatNo = FindValue(ds, "MBR_VATNO");
                f1.Customer.Doy = FindValue(ds, "MBR_DOY");
                // VAT code defaults to 2 when MBR_VATCODE is missing or unparsable, or when it
                // falls outside 1 to 4. The VAT percentage is used only for code 4. For example,
                // "4" with MBR_VATPER "13" gives 13; "7" gives code 2 and 0%.
                f1.Customer.VATCode = 2;
                try { f1.Customer.VATCode = Convert.ToByte(FindValue(ds, "MBR_VATCODE")); }
                catch { }
                try { vatPerc = Convert.ToDecimal(FindValue(ds, "MBR_VATPER")); }
                catch { }
                if (f1.Customer.VATCode < 1 || f1.Customer.VATCode > 4)
                    f1.Customer.VATCode = 2;
                f1.Customer.VATPerc = f1.Customer.VATCode == 4 ? vatPerc : 0;

                // PriceList, DlvMethod and PayMethod are reset to 0, -1 and -1 before parsing.
                // SalesGrp and BaseDiscount have no reset, so an unparsable value leaves their
                // previous values in place.
                f1.Customer.PriceList = 0;
                try { f1.Customer.PriceList = Convert.ToInt32(FindValue(ds, "MBR_PRLISTNO")); }
                catch { }

                try { f1.Customer.SalesGrp = Convert.ToInt32(FindValue(ds, "MBR_CSALESGRP1")); }
                catch { }

                f1.Customer.DlvMethod = -1;
                try { f1.Customer.DlvMethod = Convert.ToInt32(FindValue(ds, "MBR_DLVMETHOD")); }
                catch { }

                f1.Customer.PayMethod = -1;
                try { f1.Customer.PayMethod = Convert.ToInt32(FindValue(ds, "MBR_PAYMETHOD")); }
                catch { }

                try { f1.Customer.BaseDiscount = Convert.ToDecimal(FindValue(ds, "MBR_BASEDISC")); }
                catch { }
                done = true;
            }
            catch (Exception e)
            {
                f1.Customer.GetValuesFrom(oldc);
                iFunc.ExcMessage(e);
            }
            return done;
        }

        /// <summary>
        /// Loads the customer from a local customer row. Unlike the property-set overload, it also
        /// sets Phone and Fax and casts the columns directly, so a null or wrongly typed VATCODE,
        /// or VATPER when the code is 4, throws. The catch then calls GetValuesFrom with the
        /// MakeCopy result, shows the error and returns false.
        /// </summary>
        public static bool UpdateCustomerData(Form1 f1, DataRow r)
        {
            bool done = false;

            CustData oldc = f1.Customer.MakeCopy();

            try
            {
                f1.Customer.Login = iFunc.Str(r, "LOGIN");
                f1.Customer.Company = iFunc.Str(r, "COMPANY");
                f1.Customer.Name = iFunc.Str(r, "NAME");
                f1.Customer.Job = iFunc.Str(r, "JOB");
                f1.Customer.Addr1 = iFunc.Str(r, "ADDR1");
                f1.Customer.Addr2 = iFunc.Str(r, "ADDR2");
                f1.Customer.City = iFunc.Str(r, "CITY");
                f1.Customer.State = iFunc.Str(r, "STATE");
                f1.Customer.Zip = iFunc.Str(r, "ZIP");
                f1.Customer.VatNo = iFunc.Str(r, "VATNO");
                f1.Customer.Doy = iFunc.Str(r, "DOY");
                f1.Customer.Phone = iFunc.Str(r, "PHONE");
                f1.Customer.Fax = iFunc.Str(r, "FAX");
                f1.Customer.VATCode = (byte)r["VATCODE"];
                if (f1.Customer.VATCode < 1 || f1.Customer.VATCode > 4)
                    f1.Customer.VATCode = 2;
                f1.Customer.VATPerc = f1.Customer.VATCode == 4 ? (decimal)r["VATPER"] : 0;

                // A NULL in an optional column gives 0, except delivery and payment method, which
                // give -1 as in the other overload.
                f1.Customer.PriceList = r.IsNull("PRLISTNO") ? 0 : (int)r["PRLISTNO"];
                f1.Customer.SalesGrp = r.IsNull("CSALESGRP1") ? 0 : (int)r["CSALESGRP1"];
                f1.Customer.DlvMethod = r.IsNull("DLVMETHOD") ? -1 : (int)r["DLVMETHOD"];
                f1.Customer.PayMethod = r.IsNull("PAYMETHOD") ? -1 : (int)r["PAYMETHOD"];
                f1.Customer.BaseDiscount = r.IsNull("BASEDISC") ? 0 : (decimal)r["BASEDISC"];
                done = true;
            }
            catch(Exception e)
            {
                f1.Customer.GetValuesFrom(oldc);
                iFunc.ExcMessage(e);
            }
            return done;
        }

        /// <summary>
        /// Linear search of EntypDesc. An unknown id returns an empty string.
        /// </summary>
        public static string GetEntypDesc(int docid)
        {
            foreach (EntypDescItem it in EntypDesc)
                if (it.DocID == docid)
                    return it.Desc;
            return String.Empty;
        }

        #region class EntypDescItem

        /// <summary>
        /// Immutable pair of document id and description. ToString returns the description, so an
        /// instance can be shown directly in a list control.
        /// </summary>
        public class EntypDescItem
        {
            int docid;
            string desc;
            public EntypDescItem(int docid, string desc)
            {
                this.docid = docid;
                this.desc = desc;
            }
            public int DocID { get { return this.docid; } }
            public string Desc { get { return this.desc; } }
            public override string ToString()
            {
                return desc;
            }
        }

        #endregion

        /// <summary>
        /// Forces a visible control to repaint by hiding, refreshing and showing it. Hidden
        /// controls are left alone.
        /// </summary>
        private static void DoRefresh(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c != null)
            {
                if (c.Visible)
                {
                    c.Hide();
                    c.Refresh();
                    c.Show();
                }
            }
        }

        /// <summary>
        /// Reads a column from the first row of the first table. Throws if the data set has no
        /// tables or no rows.
        /// </summary>
        public static object Get(DataSet ds, string columnname)
        {
            return ds.Tables[0].Rows[0][columnname];
        }

        /// <summary>
        /// Treats the first table as name/value pairs in PNAME and PVALUE columns. Returns the
        /// value for keyval as a string, or an empty string when the key is missing, the columns do
        /// not exist, or the value is DBNull.
        /// </summary>
        public static string FindValue(DataSet ds, string keyval)
        {
            string res = string.Empty;
            object o = FindInDataSet(ds, "PNAME", keyval, "PVALUE");
            if (o != null)
            {
                try { res = Convert.ToString(o); }
                catch { }
            }
            return res;
        }

        /// <summary>
        /// Returns returncol from the first row whose keycol equals keyval, or null if there is no
        /// match or a column is missing. The comparison uses object.Equals, so types must match: a
        /// boxed long key does not match an int column value.
        /// </summary>
        public static object FindInDataSet(DataSet ds, string keycol, object keyval, string returncol)
        {
            object res = null;
            try
            {
                DataTable dt = ds.Tables[0];

                int keycoindex = dt.Columns[keycol].Ordinal;
                int outcoindex = dt.Columns[returncol].Ordinal;

                DataRow row;
                foreach (DataRow r in dt.Rows)
                {
                    row = r;
                        if (row.ItemArray[keycoindex].Equals(keyval))
                        {
                            res = row.ItemArray[outcoindex];
                            break;
                        }
                }
            }
            catch { }
            return res;
        }

        // private static fields
        static string m_AppPath, m_Serial;

        /// <summary>
        /// Device serial, read once and cached. It is looked up first as the "Device ID" registry
        /// value and otherwise from OpenNETCF's GetDeviceID. Any exception leaves an empty string,
        /// which is cached as well, so the lookup is not retried.
        /// </summary>
        public static string Serial
        {
            get
            {
                if (m_Serial == null)
                {
                    try
                    {
                        Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Example Vendor");
                        if(reg != null)
                        {
                            m_Serial = (string)reg.GetValue("Device ID");
                            reg.Close();
                        }
                        if (m_Serial == null)
                            m_Serial = OpenNETCF.WindowsCE.DeviceManagement.GetDeviceID();
                    }
                    catch
                    { m_Serial = String.Empty; }
                }
                return m_Serial;
            }
        }

        /// <summary>
        /// Builds an OR condition over integer ids, for example ("S80ROW", [5, 9]) gives "(S80ROW=5
        /// OR S80ROW=9)". An empty key field or id list returns an empty string. Every element must
        /// be a boxed int or the cast throws.
        /// </summary>
        public static string MakeWhereString(string keyfield, ArrayList rowids)
        {
            if (keyfield == null || keyfield.Trim().Length == 0 || rowids == null || rowids.Count == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int j = 0; j < rowids.Count; j++)
            {
                if (j == 0)
                    sb.Append("(");
                else
                    sb.Append(" OR ");
                sb.Append(keyfield.Trim()).Append("=").Append((int)rowids[j]);
                if (j == rowids.Count - 1)
                    sb.Append(")");
            }
            return sb.ToString();
        }

        #region sent marks

        public static void MarkVisitsAsSent(DataTable dt)
        {
            // Each row sets REASON to that row's REASON value, but only where the stored REASON is
            // 1000 or more. The parameters are added in the order of the '?' placeholders.
            string Qstr = @"UPDATE ISHOP_CUVISIT SET REASON=? WHERE AGENTID=? AND RESELID=? AND LOGIN=? AND VISDAYTIME=? AND REASON>=1000";

            SqlCeCommand cmd = new SqlCeCommand(Qstr, DB);
            SqlCeParameterCollection parms = cmd.Parameters;
            parms.Add("REASON", SqlDbType.Int);
            parms.Add("AGENTID", SqlDbType.Int);
            parms.Add("RESELID", SqlDbType.Int);
            parms.Add("LOGIN", SqlDbType.NVarChar);
            parms.Add("VISDAYTIME", SqlDbType.DateTime);

            // All rows are updated in one transaction. Any failure rolls back every row and is not
            // reported to the caller.
            SqlCeTransaction transaction = DB.BeginTransaction();
            cmd.Transaction = transaction;
            try
            {
                foreach (DataRow r in dt.Rows)
                {
                    parms["REASON"].Value = (int)r["REASON"];
                    parms["AGENTID"].Value = (int)r["AGENTID"];
                    parms["RESELID"].Value = (int)r["RESELID"];
                    parms["LOGIN"].Value = (string)r["LOGIN"];
                    parms["VISDAYTIME"].Value = (DateTime)r["VISDAYTIME"];
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch
            {
                try
                {
                    transaction.Rollback();
                }
                catch { }
            }
        }

        /// <summary>
        /// Clears UNSENT for each plan row, matched on agent, reseller, date, time and login. Like
        /// MarkVisitsAsSent, it runs in its own transaction and rolls back silently on any error.
        /// </summary>
        public static void MarkPlanAsSent(DataTable dt)
        {
            string Qstr = @"UPDATE ISHOP_TPLAN SET UNSENT=0 WHERE AGENTID=? AND RESELID=? AND PLANDATE=? AND PLANTIME=? AND LOGIN=?";

            SqlCeCommand cmd = new SqlCeCommand(Qstr, DB);
            SqlCeParameterCollection parms = cmd.Parameters;
            parms.Add("AGENTID", SqlDbType.Int);
            parms.Add("RESELID", SqlDbType.Int);
            parms.Add("PLANDATE", SqlDbType.DateTime);
            parms.Add("PLANTIME", SqlDbType.Int);
            parms.Add("LOGIN", SqlDbType.NVarChar);

            SqlCeTransaction transaction = DB.BeginTransaction();
            cmd.Transaction = transaction;
            try
            {
                foreach (DataRow r in dt.Rows)
                {
                    parms["AGENTID"].Value = (int)r["AGENTID"];
                    parms["RESELID"].Value = (int)r["RESELID"];
                    parms["PLANDATE"].Value = (DateTime)r["PLANDATE"];
                    parms["PLANTIME"].Value = (int)r["PLANTIME"];
                    parms["LOGIN"].Value = (string)r["LOGIN"];
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch
            {
                try
                {
                    transaction.Rollback();
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs inside the caller's transaction and lets exceptions reach the caller. D3200 rows
        /// with WEBIO 1 become 1001, and the G1100 row with WEBIO 2 becomes 1002. Each affected
        /// state has 1000 added, and rows in other states are untouched.
        /// </summary>
        public static void MarkReceiptAsSent(SqlCeTransaction tx, int g11row)
        {
            SqlCeCommand cmd = new SqlCeCommand("UPDATE D3200 SET WEBIO=1001 WHERE WEBIO=1 AND G11ROW=?", DB, tx);
            cmd.Parameters.Add("G11ROW", SqlDbType.Int).Value = g11row;
            cmd.ExecuteNonQuery();
            cmd = new SqlCeCommand("UPDATE G1100 SET WEBIO=1002 WHERE WEBIO=2 AND G11ROW=?", DB, tx);
            cmd.Parameters.Add("G11ROW", SqlDbType.Int).Value = g11row;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Within the caller's transaction, reads the S8000 and G1100 row ids linked to the order
        /// through ORDER_PROP. It then adds an ORD_SENT property holding remoteID and raises the
        /// WEBIO states of the linked rows by 1000. Exceptions propagate, so the caller can roll
        /// back.
        /// </summary>
        public static void MarkOrderAsSent(SqlCeTransaction tx, int oID, int remoteID)
        {
            SqlCeCommand cmd;
            string keyfield;

            ArrayList S80RowIDs = new ArrayList();
            ArrayList G11RowIDs = new ArrayList();

            // The escaped underscores match a literal "ORD_S80ROW_" prefix rather than any single
            // character. Values that are not numeric strings are skipped by the inner catch.
            cmd = new SqlCeCommand("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME LIKE 'ORD\\_S80ROW\\_%' ESCAPE '\\'", DB, tx);
            cmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;
            SqlCeDataReader r = cmd.ExecuteReader();
            while (r.Read())
            {
                try
                {
                    S80RowIDs.Add(Convert.ToInt32((string)r["PVALUE"]));
                }
                catch { }
            }
            r.Close();

            // The reader above is closed before this command runs on the same connection. A value
            // that cannot be converted is skipped and does not add to G11RowIDs.
            cmd = new SqlCeCommand("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_G11ROW'", DB, tx);
            cmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;
            object o = cmd.ExecuteScalar();
            try
            {
                G11RowIDs.Add(Convert.ToInt32((string)o));
            }
            catch { }

            string[] keyfields = { "ORDERID", "S80ROW", "G11ROW" };
            string Qstr;
            for (int j = 0; j < keyfields.Length; j++)
            {
                // Each step runs only if it has something to act on: a positive order id for
                // ORD_SENT, and non-empty id lists for the S8000 and G1100 updates.
                if (j == 0 && oID <= 0)
                    continue;
                if (j == 1 && (S80RowIDs == null || S80RowIDs.Count == 0))
                    continue;
                if (j == 2 && (G11RowIDs == null || G11RowIDs.Count == 0))
                    continue;

                if (j == 1)
                    keyfield = MakeWhereString(keyfields[j], S80RowIDs);
                else if (j == 2)
                    keyfield = MakeWhereString(keyfields[j], G11RowIDs);
                else
                    keyfield = String.Empty;


                    if (j == 0)
                    {
                        cmd = new SqlCeCommand("INSERT INTO ORDER_PROP (ORDERID,PNAME,PVALUE) VALUES (?,'ORD_SENT',?)", DB, tx);
                        cmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;
                        cmd.Parameters.Add("PVALUE", SqlDbType.NVarChar).Value = remoteID.ToString();
                        cmd.ExecuteNonQuery();
                    }
                    else if (j == 1)
                    {
                        // Two passes move WEBIO 1 to 1001 and 2 to 1002. For i = 2 with ids 5 and
                        // 9 the text is "UPDATE S8000 SET WEBIO=1002 WHERE WEBIO=2 AND (S80ROW=5
                        // OR S80ROW=9)".
                        for (int i = 1; i <= 2; i++)
                        {
                            Qstr = string.Format(@"UPDATE S8000 SET WEBIO={0} WHERE WEBIO={1} AND {2}",
                            1000 + i, i, keyfield);

                            cmd = new SqlCeCommand(Qstr, DB, tx);
                            cmd.ExecuteNonQuery();

                        }
                    }
                    else
                    {
                        // Only G1100 rows in state 1 are moved here, to 1001, unlike
                        // MarkReceiptAsSent, which moves state 2.
                        Qstr = string.Format(@"UPDATE G1100 SET WEBIO=1001 WHERE WEBIO=1 AND {0}", keyfield);
                        cmd = new SqlCeCommand(Qstr, DB, tx);
                        cmd.ExecuteNonQuery();
                    }
                
            }
        }

        #endregion

        /// <summary>
        /// Copies the order's header, lines, properties and signature rows into one DataSet with
        /// one table per source table, including schema. Returns null if any query fails. A
        /// non-positive oID skips every table and returns an empty DataSet rather than null.
        /// </summary>
        public static DataSet MakeOrderDataSet(SqlCeTransaction tx, int oID)
        {
            DataSet ds = null;

            try
            {
                DataSet newds = new DataSet();
                StringBuilder sb = new StringBuilder();

                SqlCeCommand cmd;
                SqlCeDataAdapter da;

                string whereclause, tablename;

                string[] keyfields = { "ORDERID", "ORDERID", "ORDERID", "ORDERID" };
                string[] tablenames = { "ORDER_MAIN", "ORDER_LINE", "ORDER_PROP", "ORDER_SIG" };

                for (int j = 0; j < tablenames.Length; j++)
                {
                    // j is never above 3 for these four tables, so this test skips all of them
                    // whenever oID is not positive.
                    if (j <= 3 && oID <= 0)
                        continue;

                    sb.Length = 0;
                    sb.Append(keyfields[j]).Append("=").Append(oID.ToString());
                    // Leaves out the ORD_G11ROW and ORD_S80ROW_* properties, the local row links
                    // that MarkOrderAsSent reads.
                    if (j == 2)
                        sb.Append(" AND PNAME<>'ORD_G11ROW' AND PNAME NOT LIKE 'ORD\\_S80ROW\\_%' ESCAPE '\\'");
                    whereclause = sb.ToString();
                    sb.Length = 0;
                    tablename = tablenames[j];
                    newds.Tables.Add(tablename);
                    sb.Append("SELECT * FROM ").Append(tablename).Append(" WHERE ").Append(whereclause);
                    cmd = new SqlCeCommand(sb.ToString(), DB);
                    cmd.Transaction = tx;
                    da = new SqlCeDataAdapter(cmd);
                    // FillSchema first gives the table its columns and keys from the database,
                    // then Fill loads the rows into that schema.
                    da.FillSchema(newds, SchemaType.Mapped, tablename);
                    da.Fill(newds, tablename);
                }
                ds = newds;
            }
            catch { }

            return ds;
        }

        /// <summary>
        /// Copies the G1100 row and the D3200 rows that share g11row into a two-table DataSet.
        /// Returns null if either query fails.
        /// </summary>
        public static DataSet MakeReceiptDataSet(SqlCeTransaction tx, int g11row)
        {
            DataSet ds = null;

            try
            {
                DataSet newds = new DataSet();
                StringBuilder sb;

                SqlCeCommand cmd;
                SqlCeDataAdapter da;

                string[] tablenames = { "G1100", "D3200" };

                for (int j = 0; j < tablenames.Length; j++)
                {
                    string tablename = tablenames[j];

                    sb = new StringBuilder("SELECT * FROM ").Append(tablename).Append(" WHERE G11ROW=?");
                    cmd = new SqlCeCommand(sb.ToString(), DB);
                    cmd.Transaction = tx;
                    cmd.Parameters.Add("G11ROW", SqlDbType.Int).Value = g11row;

                    da = new SqlCeDataAdapter(cmd);
                    da.FillSchema(newds, SchemaType.Mapped, tablename);
                    da.Fill(newds, tablename);
                }
                ds = newds;
            }
            catch { }

            return ds;
        }

        /// <summary>
        /// Applies returned quantities to the local order. Each row of the first table with a
        /// positive QUA2 sets that line's QUANTITY, and a zero or negative QUA2 deletes the line;
        /// CODE matches ICODE. If no lines remain, the ORDER_MAIN row is deleted too. Returns the
        /// count of remaining lines. A null DataSet throws.
        /// </summary>
        public static int UpdateQuantities(SqlCeTransaction tx, int oID, DataSet ds)
        {
            int rescount = 0;

            if (ds == null)
                throw new Exception("Κενό dataset");
            DataTable dt = null;
            dt = ds.Tables[0];

            decimal qua2;

            SqlCeCommand updateLineCmd = new SqlCeCommand(@"UPDATE ORDER_LINE SET QUANTITY=? WHERE ORDERID=? AND ICODE=?", iFunc.DB);
            SqlCeCommand deleteLineCmd = new SqlCeCommand(@"DELETE FROM ORDER_LINE WHERE ORDERID=? AND ICODE=?", iFunc.DB);
            SqlCeCommand countLinesCmd = new SqlCeCommand(@"SELECT COUNT(*) FROM ORDER_LINE WHERE ORDERID=?", iFunc.DB);
            SqlCeCommand deleteOrderCmd = new SqlCeCommand(@"DELETE FROM ORDER_MAIN WHERE ORDERID=?", iFunc.DB);

            updateLineCmd.Parameters.Add("QUANTITY", SqlDbType.Decimal);
            updateLineCmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;
            updateLineCmd.Parameters.Add("ICODE", SqlDbType.NVarChar);

            deleteLineCmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;
            deleteLineCmd.Parameters.Add("ICODE", SqlDbType.NVarChar);

            countLinesCmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;

            deleteOrderCmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = oID;

            deleteOrderCmd.Transaction = countLinesCmd.Transaction = deleteLineCmd.Transaction = updateLineCmd.Transaction = tx;

            SqlCeCommand lineCmd;
            // Example: rows (A, QUA2 3) and (B, QUA2 0) update A to 3 and delete B. With one line
            // left, the order stays and 1 is returned; if both had 0, the count is 0 and the
            // header is deleted.
            foreach (DataRow r in dt.Rows)
            {
                qua2 = (decimal)r["QUA2"];
                if (qua2 > 0)
                {
                    lineCmd = updateLineCmd;
                    lineCmd.Parameters["QUANTITY"].Value = qua2;
                }
                else
                    lineCmd = deleteLineCmd;
                lineCmd.Parameters["ICODE"].Value = (string)r["CODE"];
                lineCmd.ExecuteNonQuery();
            }

            // The count runs after every line change in the same transaction, so it sees the lines
            // just deleted.
            if ((rescount = (int)countLinesCmd.ExecuteScalar()) == 0)
            {
                deleteOrderCmd.ExecuteNonQuery();
            }
            return rescount;
        }

        #region customer data

        /// <summary>
        /// Builds a temporary CustData from the MBR_* properties and returns its ToString text. VAT
        /// code, price list and payment fields are not used here.
        /// </summary>
        public static string FormatCustomerData(DataSet ds)
        {
            CustData mfc = new CustData();
            mfc.Company = iFunc.FindValue(ds, "MBR_COMPANY");
            mfc.Name = iFunc.FindValue(ds, "MBR_NAME");
            mfc.Job = iFunc.FindValue(ds, "MBR_JOB");
            mfc.Addr1 = iFunc.FindValue(ds, "MBR_ADDR1");
            mfc.Addr2 = iFunc.FindValue(ds, "MBR_ADDR2");
            mfc.Zip = iFunc.FindValue(ds, "MBR_ZIP");
            mfc.City = iFunc.FindValue(ds, "MBR_CITY");
            mfc.State = iFunc.FindValue(ds, "MBR_STATE");
            mfc.Phone = iFunc.FindValue(ds, "MBR_PHONE");
            mfc.Fax = iFunc.FindValue(ds, "MBR_FAX");
            mfc.VatNo = iFunc.FindValue(ds, "MBR_VATNO");
            mfc.Doy = iFunc.FindValue(ds, "MBR_DOY");
            return FormatCustomerData(mfc);
        }

        public static string FormatCustomerData(Form1 mf)
        {
            return FormatCustomerData(mf.Customer);
        }

        private static string FormatCustomerData(CustData mfc)
        {
            return mfc.ToString();
        }

        #endregion

        /// <summary>
        /// Updates one of three amounts from a property row, chosen by its PNAME after
        /// IncaGlobal.Gr2Eng: PRO_XRH_TZI sets ptz, TRE_XRH_TZI sets ctz and TRE_XRH_YPOL_A sets
        /// ypol. Other names, NULL names or unparsable values leave all three unchanged.
        /// </summary>
        public static void UpdateEconomicMbrProp(DataRow r, ref decimal ptz, ref decimal ctz, ref decimal ypol)
        {
            if (r.IsNull("PNAME"))
                return;
            decimal amt = 0;
            string s;
            switch (IncaGlobal.Gr2Eng((string)r["PNAME"]))
            {
                case "PRO_XRH_TZI":
                case "TRE_XRH_TZI":
                case "TRE_XRH_YPOL_A":
                    s = Str(r, "PVALUE");
                    try
                    {
                        // Stored values use '.' as the decimal point. It is replaced with the
                        // culture separator before Convert.ToDecimal parses with the current
                        // culture; on a ',' culture "12.50" becomes "12,50", which parses to
                        // 12.50.
                        s = s.Replace(".", decimalSeparator);
                        amt = Convert.ToDecimal(s);
                        switch (IncaGlobal.Gr2Eng((string)r["PNAME"]))
                        {
                            case "PRO_XRH_TZI":
                                ptz = amt;
                                break;
                            case "TRE_XRH_TZI":
                                ctz = amt;
                                break;
                            case "TRE_XRH_YPOL_A":
                                ypol = amt;
                                break;
                        }
                    }
                    catch { }
                    break;
            }
        }

        /// <summary>
        /// Replaces each Latin character in gl with the Greek character at the same index in gm,
        /// rewriting the caller's string through ref. Upper-case Latin letters that share a shape
        /// with a Greek capital become that capital, and 'o' becomes the Greek small omicron. Other
        /// characters are kept.
        /// </summary>
        public static void PrepareMat(ref string ms)
        {
            char[] gl = new char[] { 'A', 'B', 'E', 'Z', 'H', 'I', 'K', 'M', 'N', 'O', 'P', 'T', 'X', 'Y', 'o' };
            char[] ge = new char[] { 'a', 'b', 'e', 'z', 'h', 'i', 'k', 'm', 'n', 'o', 'p', 't', 'x', 'y', 'o' };
            char[] gm = new char[] { '\x391', '\x392', '\x395', '\x396', '\x397', '\x399', '\x39a', '\x39c', '\x39d', '\x39f', '\x3a1', '\x3a4', '\x3a7', '\x3a5', '\x3bf' };
            for (int j = 0, k = gl.Length; j < k; j++)
                ms = ms.Replace(gl[j], gm[j]);
        }

        public static void StoreListViewColumnWidths(ListView lv, string keyfield) { StoreListViewColumnWidths(lv, keyfield, null); }
        /// <summary>
        /// Saves each column's width under keyfield and the column index. Negative widths are
        /// skipped, and each save clears the width cache so the next read reloads from the table.
        /// </summary>
        public static void StoreListViewColumnWidths(ListView lv, string keyfield, SqlCeTransaction tx)
        {
            int j, w;
            int colcnt = lv.Columns.Count;
            for (j = 0; j < colcnt; j++)
            {
                w = lv.Columns[j].Width;
                if (w >= 0)
                    StoreColumnWidth(keyfield, j, w, tx);
            }
        }

        /// <summary>
        /// Cached commands and the width cache. lastwidths holds COLIDX to WIDTH for prev_keyfield
        /// only, and a null prev_keyfield forces the next read to query again.
        /// </summary>
        private static SqlCeCommand inslistscmd = null;
        private static SqlCeCommand updlistscmd = null;
        private static SqlCeCommand listscmd = null;
        private static string prev_keyfield = null;
        private static Hashtable lastwidths = null;

        /// <summary>
        /// Loads all stored widths for keyfield into lastwidths, but only when the key differs from
        /// the one already cached. The command is created on first use and rebound to the current
        /// DB and transaction like the other cached commands.
        /// </summary>
        private static void GetAllColumnWidths(string keyfield, SqlCeTransaction tx)
        {
            bool hasdata = true;

            if (listscmd == null)
                listscmd = new SqlCeCommand("SELECT COLIDX,WIDTH FROM ISHOP_LISTS WHERE KEYFIELD=?", DB);
            else if (listscmd.Connection != DB)
                listscmd.Connection = DB;
            SqlCeParameterCollection parms = listscmd.Parameters;

            if (parms.Count == 0)
                parms.Add("KEYFIELD", SqlDbType.NVarChar);

            if (keyfield != prev_keyfield)
            {
                parms["KEYFIELD"].Value = keyfield;
                prev_keyfield = keyfield;
                hasdata = false;
            }

            if (listscmd.Transaction != tx)
                listscmd.Transaction = tx;

            if (!hasdata)
            {
                SqlCeDataReader r = null;
                try
                {
                    try
                    {
                        // The table is cleared before reading, so widths from a previous key never
                        // mix in. A duplicate COLIDX makes Hashtable.Add throw and ends in the
                        // catch.
                        if (lastwidths == null)
                            lastwidths = new Hashtable();
                        else
                            lastwidths.Clear();

                        r = listscmd.ExecuteReader();
                        while (r.Read())
                            lastwidths.Add(r["COLIDX"], r["WIDTH"]);
                    }
                    catch 
                    { 
                        // On any read error the cache is dropped, so GetColumnWidth returns -1 for
                        // every column and the next call queries again.
                        prev_keyfield = null;
                        lastwidths = null;
                    }
                }
                finally
                {
                    if (r != null) r.Close();
                }
            }
        }

        /// <summary>
        /// Looks up a cached width by boxed int key. -1 means "not stored", and callers then keep
        /// the control's current width.
        /// </summary>
        private static int GetColumnWidth(int column)
        {
            if (lastwidths != null && lastwidths.ContainsKey(column))
                return (int)lastwidths[column];
            else
                return -1;
        }

        /// <summary>
        /// Stores a width by trying an INSERT first and falling back to an UPDATE when the insert
        /// throws (for example, when the row already exists) or affects no rows. Errors from the
        /// update are swallowed.
        /// </summary>
        private static void StoreColumnWidth(string keyfield, int column, int width, SqlCeTransaction tx)
        {
            // Clearing the cached key makes the next GetAllColumnWidths reload, so it sees the
            // width just saved.
            prev_keyfield = null;
            if (inslistscmd == null)
                inslistscmd = new SqlCeCommand("INSERT INTO ISHOP_LISTS (KEYFIELD,COLIDX,WIDTH) VALUES (?,?,?)", DB);
            else if (inslistscmd.Connection != DB)
                inslistscmd.Connection = DB;

            SqlCeParameterCollection parms = inslistscmd.Parameters;

            if (parms.Count == 0)
            {
                parms.Add("KEYFIELD", SqlDbType.NVarChar);
                parms.Add("COLIDX", SqlDbType.Int);
                parms.Add("WIDTH", SqlDbType.Int);
            }

            parms["KEYFIELD"].Value = keyfield;
            parms["COLIDX"].Value = column;
            parms["WIDTH"].Value = width;

            if (inslistscmd.Transaction != tx)
                inslistscmd.Transaction = tx;

            int ires = 0;
            try
            {
                ires = inslistscmd.ExecuteNonQuery();
            }
            catch { }
            if (ires > 0)
                return;

            if (updlistscmd == null)
                updlistscmd = new SqlCeCommand("UPDATE ISHOP_LISTS SET WIDTH=? WHERE KEYFIELD=? AND COLIDX=?", DB);
            else if (updlistscmd.Connection != DB)
                updlistscmd.Connection = DB;


            parms = updlistscmd.Parameters;

            if (parms.Count == 0)
            {
                parms.Add("WIDTH", SqlDbType.Int);
                parms.Add("KEYFIELD", SqlDbType.NVarChar);
                parms.Add("COLIDX", SqlDbType.Int);
            }

            parms["WIDTH"].Value = width;
            parms["KEYFIELD"].Value = keyfield;
            parms["COLIDX"].Value = column;

            if (updlistscmd.Transaction != tx)
                updlistscmd.Transaction = tx;

            try
            {
                updlistscmd.ExecuteNonQuery();
            }
            catch { }
        }

        public static void GetListViewColumnWidths(ListView lv, string keyfield) { GetListViewColumnWidths(lv, keyfield, null); }

        /// <summary>
        /// Applies stored widths by column index to a ListView. Columns with no stored width keep
        /// their current width, and a null list does nothing.
        /// </summary>
        public static void GetListViewColumnWidths(ListView lv, string keyfield, SqlCeTransaction tx)
        {
            if (lv == null)
                return;
            int j, w;
            int colcnt = lv.Columns.Count;

            GetAllColumnWidths(keyfield, tx);

            for (j = 0; j < colcnt; j++)
            {
                w = GetColumnWidth(j);
                if (w >= 0)
                    lv.Columns[j].Width = w;
            }
        }

        public static void GetDataGridColumnWidths(System.Windows.Forms.DataGrid dg, string keyfield) { GetDataGridColumnWidths(dg, keyfield, null); }

        /// <summary>
        /// Same as the ListView version but uses only the grid's first table style. A grid without
        /// table styles is left unchanged.
        /// </summary>
        public static void GetDataGridColumnWidths(System.Windows.Forms.DataGrid dg, string keyfield, SqlCeTransaction tx)
        {
            if (dg == null || dg.TableStyles.Count <= 0)
                return;
            int j, w;
            int colcnt = dg.TableStyles[0].GridColumnStyles.Count;

            GetAllColumnWidths(keyfield, tx);

            for (j = 0; j < colcnt; j++)
            {
                w = GetColumnWidth(j);
                if (w >= 0)
                    dg.TableStyles[0].GridColumnStyles[j].Width = w;
            }
        }

        public static void StoreDataGridColumnWidths(System.Windows.Forms.DataGrid dg, string keyfield) { StoreDataGridColumnWidths(dg, keyfield, null); }
        /// <summary>
        /// Saves widths from the grid's first table style by column index, skipping negative
        /// widths. Does nothing if the grid is null or has no table styles.
        /// </summary>
        public static void StoreDataGridColumnWidths(System.Windows.Forms.DataGrid dg, string keyfield, SqlCeTransaction tx)
        {
            if (dg == null || dg.TableStyles.Count <= 0)
                return;
            int j, w;
            int colcnt = dg.TableStyles[0].GridColumnStyles.Count;
            for (j = 0; j < colcnt; j++)
            {
                w = dg.TableStyles[0].GridColumnStyles[j].Width;
                if (w >= 0)
                    StoreColumnWidth(keyfield, j, w, tx);
            }
        }

        /// <summary>
        /// -1 means not yet tested, 0 means no browser and 1 means available. The first read tries
        /// to construct a WebBrowser, records whether that worked, and disposes it; later reads
        /// return the cached result.
        /// </summary>
        static sbyte m_Browser = -1;
        public static bool CanUseWebBrowser
        {
            get
            {
                if (m_Browser < 0)
                {
                    System.Windows.Forms.WebBrowser wb = null;
                    try
                    {
                        wb = new System.Windows.Forms.WebBrowser();
                        m_Browser = 1;
                    }
                    catch
                    {
                        m_Browser = 0;
                    }
                    finally { if (wb != null) wb.Dispose(); }
                }
                return m_Browser == 0 ? false : true;
            }
        }
    }
}
