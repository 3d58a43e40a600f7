/*
 * Holds the print settings and the binary tag record. CTagDsc writes and reads one tag in a fixed
 * binary layout. CReportPrm keeps the current report's settings in static properties. It stores
 * them as a '#'-joined string in a CReportPrmCollection keyed by report id, and that collection is
 * saved as "key$value" lines. init(string) must run before getPrm, setPrm or save, because it
 * creates the collection and records the config file name. CPrm carries the minimum margin, the
 * fragment flag and the work file names.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using System.Collections;
using System.Xml.Serialization;

namespace obveza.Print
{
    public static class PrintConfig
    {
        // флаг работы с 64-битной версией
        public static bool Isx64 { get; set; }
    }
    #region Печатаемый отчёт
    // структура записи тега
    public struct CTagDsc {
        internal TagTypes Tag { get; set; }			// тип тега T_BLOCK|T_PAGE|T_FRAGMENT
        internal uint Line { get; set; }					// номер строки, где тег встретился
        internal uint BlockLen { get; set; }				// длина блока
        internal uint Pos { get; set; }						// позиция
        internal byte FragmentAmount { get; set; }		// кол-во фрагментов
	    internal string FragmentName { get; set; }		// [кол,[имя1,имя2,...,имякол]]
	     	
	    // запись и чтение тегов
	    public ErrCodes WriteTag(BinaryWriter bw)
	    {
            // Layout: the tag as a char, then Line, BlockLen and Pos as four-byte uints, then the
            // count byte and the length-prefixed name for FRAGMENT only, then '\n'. ReadTag
            // mirrors this order exactly and skips '\n' with one ReadByte, so the writer's
            // encoding must encode '\n' in a single byte.
            bw.Write((char)Tag);
            bw.Write(Line);
            bw.Write(BlockLen);
            bw.Write(Pos);
            if (Tag == TagTypes.FRAGMENT)
            {
                bw.Write(FragmentAmount);
                bw.Write(FragmentName);
            }
            bw.Write('\n');
            bw.Flush();
			return ErrCodes.E_SUCCESS;
	    }
        public ErrCodes ReadTag(BinaryReader br)
        {
            try
            {
                Tag = (TagTypes)br.ReadChar();
                // Each uint was written as four bytes, so reading an Int32 and casting it back
                // restores the same value.
                Line = (uint)br.ReadInt32();
                BlockLen = (uint)br.ReadInt32();
                Pos = (uint)br.ReadInt32();
                if (Tag == TagTypes.FRAGMENT)
                {
                    FragmentAmount = br.ReadByte();
                    FragmentName = br.ReadString();
                }
                br.ReadByte(); // пропускаем \n
                return ErrCodes.E_SUCCESS;
            }
            catch (Exception)
            {
                // Any exception, including reaching the end of the stream, gives E_NOTAG.
                // TagsReader takes that as "no more tags".
                return ErrCodes.E_NOTAG;
            }
        }
    }

    //------------------------------------------- 
    //----------- настройки принтера
    //------------------------------------------- 
    public static class CReportPrm
    {
        // имя отчёта
        internal static string ReportId { private get; set; }
        /// <summary>
        /// Static initializers run in textual order, so FontSize is already 10 when Font is built
        /// on the next line.
        /// </summary>
        internal static float FontSize { get; set; } = 10f;
        internal static Font Font { get; set; } = new Font("Courier new", FontSize);
        internal static int Top { get; set; }
        internal static int Bottom { get; set; }
        internal static int Left { get; set; }
        internal static int Right { get; set; }
        internal static PageFormat PageFormat { get; set; } = PageFormat.pf_A4;
        internal static PageOrientation PageOrientation { get; set; } = PageOrientation.po_port;
        internal static bool MirrorFields { get; set; }		// зеркальное расположение полей

        //------------------------------------------- Параметры отчёта
        internal static string ReportName { get; set; }
        internal static string FragmentName { get; set; }
        // ведутся ли фрагменты в данном отчёте
        internal static bool HasFragments { get; set; }
        // имена параметров отчёта
        internal static string[] Title { get; set; }
        internal static string[] PageTitle { get; set; }
        internal static string[] PageFooter { get; set; }
        internal static string[] Footer { get; set; }
        /// <summary>
        /// Each count is the number of lines minus one, or zero for an empty array; a three-line
        /// Title gives 2. The arrays must not be null, so init() sets them empty.
        /// </summary>
        internal static int TitleCount => (Title.Length == 0 ? 0 : Title.Length - 1);
        internal static int PageTitleCount => (PageTitle.Length == 0 ? 0 : PageTitle.Length - 1);
        internal static int PageFooterCount => (PageFooter.Length == 0 ? 0 : PageFooter.Length - 1);
        internal static int FooterCount => (Footer.Length == 0 ? 0 : Footer.Length - 1);

        //----------------------------------------------------------------
        // инициализация  параметров отчёта
        internal static void init()
        {
            ReportId = "";
            Font = new Font("Courier new", FontSize);
            // Margins start at MinOffset, so they already satisfy the dialog's Minimum.
            Right = Left = Bottom = Top = CPrm.MinOffset;
            PageFormat = PageFormat.pf_A4;
            PageOrientation = PageOrientation.po_port;
            HasFragments = false;
            // MirrorFields, ReportName and FragmentName are not reset here and keep their earlier
            // values.
            Footer = PageFooter = PageTitle = Title = new string[0];
        }
        // инициализация параметров отчёта и класса настроек из файла настроек
        private static CReportPrmCollection rpc = null;
		private static string cfgFileName = null;
        internal static void init(string pCfgFileName)
        {
            init();
            // rpc is created only once. If the file is missing, the entries already in rpc stay,
            // because Deserialize (which clears first) is not called.
            if (rpc == null) rpc = new CReportPrmCollection();
            if (File.Exists(pCfgFileName))
            {
                using (FileStream fs = new FileStream(pCfgFileName, FileMode.OpenOrCreate))
                    rpc.Deserialize(fs);
            }
            // Recorded even when the file does not exist; save creates it later.
            cfgFileName = pCfgFileName;
        }
        // получить параметры из строки
        internal static ErrCodes getPrm()
        {
            string[] vals = null;
            char[] delimiters = { '#' };
            // Needs init(string) to have run, since rpc is created there. A missing key yields
            // null and leaves the init() defaults.
            string sPrm = rpc[CReportPrm.ReportId];
            if (sPrm != null)
            {
                try
                {
                    // Fields come in setPrm's order: name, size, style, left, top, right, bottom,
                    // format, orientation, for example "Courier
                    // New#10#Regular#5#5#5#5#pf_A4#po_port". MirrorFields is not part of the
                    // string. Enum names round-trip through ToString and Enum.Parse, including
                    // combined styles such as "Bold, Italic".
                    vals = sPrm.Split(delimiters);
                    // Both the write and the read use the current culture, so a size such as 10.5
                    // uses that culture's decimal separator.
                    CReportPrm.FontSize = (float)Convert.ToDouble(vals[1]);
                    FontStyle FStyle = (FontStyle)Enum.Parse(typeof(FontStyle), vals[2]);
                    CReportPrm.Font = new Font(vals[0], CReportPrm.FontSize, FStyle);
                    CReportPrm.Left = Convert.ToInt32(vals[3]);
                    CReportPrm.Top = Convert.ToInt32(vals[4]);
                    CReportPrm.Right = Convert.ToInt32(vals[5]);
                    CReportPrm.Bottom = Convert.ToInt32(vals[6]);
                    CReportPrm.PageFormat = (PageFormat)Enum.Parse(typeof(PageFormat), vals[7]);
                    CReportPrm.PageOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), vals[8]);
                }
                catch (Exception)
                {
                    // Fields set before the failing one keep their new values. For example, a bad
                    // top value leaves Font and Left updated but Top through orientation
                    // unchanged. Fewer than nine fields fail the same way.
                    return ErrCodes.E_SUCCESS;
                }

            }
            return ErrCodes.E_SUCCESS;
        }
        // сохранить параметры в строку
        internal static ErrCodes setPrm()
        {
            //--------------------------------------- сформировать строку prm
            String sPrm = String.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}#{8}", CReportPrm.Font.Name, CReportPrm.Font.Size, CReportPrm.Font.Style, CReportPrm.Left, CReportPrm.Top, CReportPrm.Right, CReportPrm.Bottom, CReportPrm.PageFormat, CReportPrm.PageOrientation);
            //--------------------------------------- добавить в коллекцию с увеличением
            rpc[CReportPrm.ReportId] = sPrm;
            return ErrCodes.E_SUCCESS;
        }
        internal static ErrCodes save()
        {
            // FileMode.Create truncates the file, so the whole collection is rewritten each time.
            using (FileStream fs = new FileStream(cfgFileName, FileMode.Create))
                rpc.Serialize(fs);
            return ErrCodes.E_SUCCESS;
        }
    }

    public class CReportPrmCollection : DictionaryBase
    {
        public string this[string key]
        {
            // An unknown key reads as null.
            get { return (Dictionary.Contains(key) ? (string)Dictionary[key] : null); }
            set
            {
                // Assigning null removes an existing key. Null for a missing key is ignored,
                // because the dictionary never holds null values.
                if (Dictionary.Contains(key))
                {
                    if (value == null) { Dictionary.Remove(key); return; }
                    Dictionary[key] = value;
                    return;
                }
                if (value != null) Dictionary.Add(key, value);
            }
        }
        public void Serialize(Stream s)
        {
            // Closing the StreamWriter also closes the stream passed in.
            StreamWriter sr = new StreamWriter(s);
            foreach (DictionaryEntry de in Dictionary)
            {
                // A key or value containing '$' splits into more than two parts, so Deserialize
                // drops that line.
                sr.WriteLine(string.Format("{0}${1}", de.Key, de.Value));
            }
            sr.Close();
        }
        public void Deserialize(Stream s)
        {
            string tempStr;
            string[] vals;
            char[] delimiters = new char[] { '$' };
            // Clearing first makes the file's contents replace everything held before.
            Dictionary.Clear();
            StreamReader sr = new StreamReader(s);
            while ((tempStr = sr.ReadLine()) != null)
            {
                vals = tempStr.Split(delimiters);
                if (vals.Length != 2) continue;
                // The indexer is used instead of Add, so for a duplicate key the last line wins.
                Dictionary[vals[0]] = vals[1];
            }
            sr.Close();
        }
    }
    #endregion

    #region общие параметры
    public static class CPrm
    {

        // минимальное смещение границ поля при печати
        public static int MinOffset { get; set; } = 5;

        // флаг выбора  фрагментов
        public static bool SelectFragment { get; set; }

        // временная директория
        internal static string TmpDir { get; set; }

        // имена для htmlToRTF
        public static string SrcFileName { get; set; }
        /// <summary>
        /// Prepare reads the source text from DatFileName and the tag records from TagFileName.
        /// </summary>
        public static string DatFileName { get; set; }
        public static string TagFileName { get; set; }
        /// <summary>
        /// Prepare writes its first pass to PrvFileName + "1" and deletes it afterwards. It writes
        /// the numbered result to PrvFileName and the page index to PrvFileName + "-index".
        /// </summary>
        public static string PrvFileName { get; set; }
    }
    #endregion
}
