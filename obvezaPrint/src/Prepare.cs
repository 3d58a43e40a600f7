using System;
using System.IO;
using System.Text;

namespace obveza.Print
{
    /// <summary>
    /// Builds PrvFileName from DatFileName text and TagFileName tags. It adds page breaks, page
    /// titles and footers and optional fragment selection, then fills in page numbers.
    /// </summary>
    public class Prepare
    {
        private readonly Encoding _encoding;
        private readonly bool _pagesIndexing;

        public int PagesCount { get; private set; }

        public Prepare(Encoding encoding, bool pagesIndexing)
        {
            _encoding = encoding;
            _pagesIndexing = pagesIndexing;
        }

        /// <summary>
        /// lpp is the page height in lines. Returns the page count taken before the report footer
        /// is written.
        /// </summary>
        public int prepare( string[] selectedFragments, int lpp)
        {
            // The first pass goes to a temporary file because $pageCount$ is only known once every
            // page has been written.
            using (var sourceReader = new StreamLinesReader(CPrm.DatFileName, _encoding))
            using (var tagReader = new TagsReader(CPrm.TagFileName, _encoding))
            using (var preparedWriter = new PreparedWriter(CPrm.PrvFileName + "1", lpp, _encoding))
            {
                foreach (var str in CReportPrm.Title)
                {
                    // WriteLine is the StreamWriter method and does not count lines, so
                    // PreparedWriter starts its count at TitleCount instead.
                    preparedWriter.WriteLine(str);
                }
                prepareReader(sourceReader, tagReader, preparedWriter, selectedFragments);
                // Taken before the footer, which is written without any page-break checks.
                PagesCount = preparedWriter.PagesCount;
                foreach (var str in CReportPrm.Footer)
                {
                    preparedWriter.WriteLine(str);
                }
            }

            if (_pagesIndexing)
            {
                using (var pagesIndexWriter = new PreparedFilePagesIndexWriter(CPrm.PrvFileName + "-index"))
                {
                    pageNumbering(pagesIndexWriter);
                }
            }
            else
            {
                pageNumbering(null);
            }

            // The first-pass file is deleted only after numbering has read it.
            File.Delete(CPrm.PrvFileName + "1");

            return PagesCount;
        }

        /// <summary>
        /// Чтение исходного текстового файла.
        /// </summary>
        /// <param name="sourceReader">Поток, содержащий исходный текст для печати.</param>
        /// <param name="tagsReader">Поток, содержащий информацию о тегах для исходного текста.</param>
        /// <param name="preparedWriter">Конечный поток, куда будет записан подготовленный текст.</param>
        /// <param name="selectedFragments">Набор строк с названиями выбранных фрагментов.</param>
        private void prepareReader(StreamLinesReader sourceReader, TagsReader tagsReader, PreparedWriter preparedWriter, string[] selectedFragments)
        {
            // В этой переменной будет содержаться признак превого прогона цикла.
            // Это необходимо для незаватывания тегов, имеющих строку, равную нулю (т.е. раньше любой строки).
            // Изначально признак установлен в true, если готовится отчёт с картинками (т.е. первым будет тег, описывающий первый фрагмент).
            var firstLoop = CReportPrm.HasFragments;

            // Читаем информацию о тегах.
            tagsReader.readTag();
            // Читаем строки исходного текста до конца.
            while (sourceReader.readLine())
            {
                // Обрабатываем все теги, расположенные на текущей строке.
                while (tagsReader.TagExists && sourceReader.atLine(tagsReader.TagValue.Line))
                {
                    #region Если мы оказались на линии расположения тега
                    // All tags on the current line are handled before the line itself is written.
                    switch (tagsReader.TagValue.Tag)
                    {
                        // Если тег обозначает начало фрагмента...
                        // То для печати отчёта мы можем выдрать из полного отчёта только отдельные фрагменты.
                        // Если выбранных фрагментов больше нет - выходим полностью.
                        case TagTypes.FRAGMENT:
                            // After a skip, the loop meets the found FRAGMENT tag again at the
                            // current line. Its name is selected, so that pass neither skips nor
                            // returns.
                            if (performFragmentTag(sourceReader, tagsReader, selectedFragments)) return;
                            break;
                        // A forced break writes only the "$p" marker, with no page footer or title
                        // lines.
                        case TagTypes.PAGE:
                            if (firstLoop) firstLoop = false;
                            else preparedWriter.startNewPage();
                            break;
                        case TagTypes.BLOCK:
                            // Breaks before a block whose BlockLen lines would not fit on the
                            // current page.
                            preparedWriter.startNewPageIfNeeded(tagsReader.TagValue.BlockLen);
                            break;
                    }
                    #endregion
                    tagsReader.readTag();
                }

                // Самый простой вариант...
                preparedWriter.startNewPageIfNeeded(1);
                // A null LastString after skipping past the end is written as an empty line.
                preparedWriter.writeLine(sourceReader.LastString);
            }
        }

        private bool performFragmentTag(StreamLinesReader sourceReader, TagsReader tagsReader, string[] selectedFragments)
        {
            // With selection off, fragment tags are ignored and the whole text is printed. Returns
            // true when no selected fragment remains, which ends preparation.
            if (!CPrm.SelectFragment) return false;
            // начало фрагмента.
            // нужно синхронизировать чтение входного файла с лексемами тегов
            // находим своё имя и скипаем по нему, а если имени нет, то в конец
            findSelectedFragment(tagsReader, selectedFragments);
            // проверка на то, есть ли еще несписанные теги
            if (!tagsReader.TagExists) return true;
            // скипнуть строки
            sourceReader.skipToLine(tagsReader.TagValue.Line);
            return false;
        }

        private void findSelectedFragment(TagsReader tagsReader, string[] selectedFragments)
        {
            // кроссним до конца или до нужного фрагмента
            while (tagsReader.TagExists
                && Array.IndexOf(selectedFragments, tagsReader.TagValue.FragmentName) == -1)
            {
                // Advances to the next FRAGMENT tag, dropping tags inside skipped fragments. The
                // outer check only ever sees FRAGMENT tags, the only ones that carry a name.
                do
                {
                    tagsReader.readTag();
                }
                while (tagsReader.TagExists && tagsReader.TagValue.Tag != TagTypes.FRAGMENT);
            }
        }

        /// <summary>
        /// Добавление к печатаемому тексту номера страниц
        /// </summary>
        /// <param name="pagesIndexWriter"></param>
        private void pageNumbering(PreparedFilePagesIndexWriter pagesIndexWriter)
		{
			// Page numbers count "$p" markers. Lines after the n-th marker belong to page n+1, and
			// the marker line itself is kept.
			int pageNumber = 1;
		    using (var sr = new StreamReader(CPrm.PrvFileName + "1", _encoding))
		    using (var sw = new StreamWriter(CPrm.PrvFileName, false, _encoding))
		    {
		        string str;
		        while ((str = sr.ReadLine()) != null)
		        {
		            if (str == "$p") pageNumber++;
		            if (str.Contains("$pageNum$")) str = str.Replace("$pageNum$", pageNumber.ToString());
		            if (str.Contains("$pageCount$")) str = str.Replace("$pageCount$", PagesCount.ToString());
		            sw.WriteLine(str);
		            if (str != "$p") continue;
		            // Flush so that Position includes buffered text. The recorded offset is where
		            // the next page starts.
		            sw.Flush();
		            pagesIndexWriter?.writePagePosition(sw.BaseStream.Position);
		        }
		    }
		}
	}

    /// <summary>
    /// Предназначен для чтения исходного текста для печати
    /// </summary>
    internal class StreamLinesReader : StreamReader
    {
        /// <summary>
        /// Counts lines read, so it is 1 after the first line. It also grows on the read that hits
        /// end of file, so skipToLine always ends.
        /// </summary>
        private int LineNumber;

	    public string LastString { get; private set; }


	    public StreamLinesReader(string filename, Encoding encoding) : base(filename, encoding) {}
		
	    public bool readLine()
	    {
	        LastString = ReadLine();
		    LineNumber++;
		    return (LastString != null);
	    }
	    public void skipToLine(uint lineNumber)
	    {
	        while (LineNumber < lineNumber)
		    {
			    readLine();
		    }
	    }
	    public bool atLine(uint lineNumber)
	    {
	        return (LineNumber == lineNumber);
	    }
    }
    internal class TagsReader : BinaryReader
    {
        private CTagDsc? CurrentTag;
	    /// <summary>
	    /// Throws when no tag is loaded, so check TagExists first.
	    /// </summary>
	    public CTagDsc TagValue => CurrentTag.Value;

        public bool TagExists => CurrentTag.HasValue;

        public TagsReader(string tagFilename, Encoding encoding) : base(new FileStream(tagFilename, FileMode.Open), encoding) {}

	    public CTagDsc? readTag()
        {
            CTagDsc tag = new CTagDsc();
            // A failed read, end of file included, leaves no current tag.
            CurrentTag = (tag.ReadTag(this) == ErrCodes.E_SUCCESS) ? (CTagDsc?)tag : null;
            return CurrentTag;
        }
    }
	internal class PreparedWriter : StreamWriter
	{
	    /// <summary>
	    /// Starts at 1 and grows by one with every "$p" written.
	    /// </summary>
	    public int PagesCount { get; private set; } = 1;
        /// <summary>
        /// Title lines are written uncounted, so the count starts past them. The value is read at
        /// construction, so Title must already be set.
        /// </summary>
        private int PageLineNumber = CReportPrm.TitleCount;
        private readonly int LinesPerPage;

		public PreparedWriter(string preparedFilename, int linesPerPage, Encoding encoding) : base(preparedFilename, false, encoding)
		{
		    LinesPerPage = linesPerPage;
		}

	    public void startNewPageIfNeeded(uint blockLen=0)
	    {
	        // Example: LinesPerPage 60, PageLineNumber 55, blockLen 4 and PageFooterCount 2 give
	        // 61 > 60, so the page is closed.
	        if (PageLineNumber + blockLen + CReportPrm.PageFooterCount <= LinesPerPage) return;
            
            foreach (var str in CReportPrm.PageFooter)
            {
                WriteLine(str);
            }
            WriteLine("$p");
            foreach (var str in CReportPrm.PageTitle)
            {
                WriteLine(str);
            }
            PagesCount++;
            PageLineNumber = CReportPrm.PageTitleCount;
	    }
	    public void startNewPage()
	    {
	        WriteLine("$p");
	        PageLineNumber = 1;
			PagesCount++;
	    }
        public void writeLine(string line)
	    {
	        base.WriteLine(line);
		    PageLineNumber++;
	    }
	}

    internal class PreparedFilePagesIndexWriter : BinaryWriter
    {
        public PreparedFilePagesIndexWriter(string indexFilename) : base(new FileStream(indexFilename, FileMode.Create)) {}

        public void writePagePosition(long position)
        {
            // Each entry is an 8-byte long.
            Write(position);
        }
    }
    public class PreparedFilePagesIndexReader : BinaryReader
    {
        public PreparedFilePagesIndexReader(string indexFilename) : base(new FileStream(indexFilename, FileMode.Open)) {}

        public long readPagePosition(int pageNumber)
        {
            // Page 1 starts at 0 and has no entry, so entry n-2 holds page n. For example, page 3
            // reads the value at offset 8. Pages outside the file return -1.
            if (pageNumber == 1) return 0;
            long index = (pageNumber - 2) * 8;
			if (index < 0 || index > BaseStream.Length - 8) return -1;
			BaseStream.Seek(index, SeekOrigin.Begin);
			return ReadInt64();
        }
    }
}
