/*
 * Entry point for printing and previewing a report file. The constructor chooses a temporary
 * directory and one random base name for the .dat, .tag and .prv exchange files, stores them in
 * CPrm, and loads report settings from the config file. preview and print then require an
 * installed printer, record the source file and fragment flag, and parse the whole report. They
 * then run the preview form or Print and delete the exchange files.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using obveza.Print.Properties;
using obveza.Tools;

namespace obveza.Print
{
    public class PrintEngine
    {
        private readonly Parser Parser = new Parser();
        
        // ReSharper disable once UnusedMember.Global
        public PrintEngine(string tmpDir, string cfgFileName, string armName, bool defaultEncoding = false)
        {
            // при самостоятельном вызове без сопутствующих компонент advanReport назначаем значения кодировкам
            // именно здесь, потому что appSettings из конфигурационного файла не будет
            if (defaultEncoding)
            {
                // Replaces the windows-1251 default of the parser and the preview with the system
                // code page.
                this.Parser.Encoding = System.Text.Encoding.Default;
                Preview.Encoding = System.Text.Encoding.Default;
            }

            // предварительные определения для файлов обмена и предварительного просмотра
            string sysFileName;
            // With an existing tmpDir the files go there; otherwise they go into the system temp
            // path, whose existence is then checked. Names are the user name, then _report_ and a
            // random name, then .dat, .tag or .prv.
            if (Directory.Exists(tmpDir))
            {
                sysFileName = Path.Combine(tmpDir, Environment.UserName + "_report_" + Path.GetRandomFileName());
            }
            else
            {
                sysFileName = Path.Combine(Path.GetTempPath(), Environment.UserName + "_report_" + Path.GetRandomFileName());
                string tmp = Path.GetDirectoryName(sysFileName);
                if (! Directory.Exists(tmp))
                    throw new PrintingException(string.Format(Resources.CommTemporaryDirNotFound, tmpDir, tmp));
                // tmpDir is replaced by the directory actually used before it is stored.
                tmpDir = tmp;
            }
            
            CPrm.TmpDir = tmpDir;

            CPrm.DatFileName = sysFileName + ".dat";
            CPrm.TagFileName = sysFileName + ".tag";
            CPrm.PrvFileName = sysFileName + ".prv";

            Preview.PreviewText = armName;

            CReportPrm.init(cfgFileName);
        }//PrintEngine
        //-------------------------------------------------
        // предварительный просмотр
        //-------------------------------------------------
        public void preview(string rptFileName, bool selectFragment, UserOptions options)
        {
            // Throws PrintingException before any parsing when no printer is installed.
            checkPrinter();
            CPrm.SelectFragment = selectFragment;
            CPrm.SrcFileName = rptFileName;
            Parser.parse(ParseMode.pm_all);

            using (var previewDialog = new Preview(options))
            {
                previewDialog.preview();
            }
            clean();
        }//preview
        //-------------------------------------------------
        // печать
        //-------------------------------------------------
        public void print(string rptFileName, bool selectFragment, UserOptions options)
        {
            checkPrinter();

            CPrm.SelectFragment = selectFragment;
            CPrm.SrcFileName = rptFileName;

            Parser.parse(ParseMode.pm_all);

            // true lets Print show the fragment dialog when the report has fragments and selection
            // was requested.
            new Print().print(true);
            
            clean();
        }//print
        //-------------------------------------------------
        private void clean()
        {
            // Removes each exchange file if present, plus the -index file named after the .prv
            // file.
            if (File.Exists(CPrm.DatFileName)) File.Delete(CPrm.DatFileName);
            if (File.Exists(CPrm.TagFileName)) File.Delete(CPrm.TagFileName);
            if (File.Exists(CPrm.PrvFileName)) File.Delete(CPrm.PrvFileName);
            string tmp = CPrm.PrvFileName + "-index";
            if (File.Exists(tmp)) File.Delete(tmp);
        }
        private static void checkPrinter()
        {
            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                throw new PrintingException(Resources.CommNoPrinterInstalledWarning);
            }
        }
    }
}
