/*
 * Holds one loaded electronic message in static state and writes it back out in forms suited to
 * signature checking. Preparse must run first: it opens the file and unwraps it. A service
 * envelope is decoded and then unpacked, while a KA envelope yields its inner content plus
 * signature bytes in ka. Preparse then loads the XML into xmlEd and reports the message type and
 * whether signatures are present. The document-level save methods read that shared state. Each
 * Preparse clears ka and docStream first, so saves always refer to the most recent file. The item
 * methods work only on the element passed in.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
using RZN.PACKAGE;
using obveza.Transport;
using obveza.Logs;
using obveza.Ufebs;
using obveza.Ufebs.Enums;
using obveza.Ufebs.Serialization;
using uarm.Cfg;
using uarm.Common.Tools;
using obveza.Sign;

namespace uarm.Admin
{
    public static class UnlDoc
    {
        /// <summary>
        /// Appended to the full output name, so "out.xml" gets its KA file at "out.xml.ka.p7s".
        /// </summary>
        private const string KA_FILE_EXTENSION = ".ka.p7s";
        private const string ZK_FILE_EXTENSION = ".zk.p7s";
        private const string ACTION = "Выгрузка ЭС в формате для проверки ЭП";
        private const string RESULT_MESSAGE = "Для проверки ЭП успешно сформирован файл {0}";
        private const string RESULT_MESSAGE_MULTIPLE_FILES = "Для проверки ЭП успешно сформированы файлы: {0}, {1}.ka.p7s";
        private const string SIG_XPATH = "dsig:SigValue";

        /// <summary>
        /// Unwrapped message content shared between Preparse and the saves; when no envelope was
        /// found it is the opened file stream itself.
        /// </summary>
        private static Stream docStream;
        /// <summary>
        /// Signature bytes taken from an envelope; null when none was extracted.
        /// </summary>
        private static byte[] ka;
        /// <summary>
        /// Shared by every writer here; Preparse overwrites Encoding for each loaded message.
        /// </summary>
        private static XmlWriterSettings xws;

        public static string Filename { get; private set; }
        public static XmlElement DocumentElement => xmlEd.DocumentElement;
        /// <summary>
        /// Replaced by an empty document when Preparse fails, which sends SaveDocClean to its
        /// raw-copy branch.
        /// </summary>
        static XmlDocument xmlEd { get; set; } = new XmlDocument();


        static UnlDoc()
        {
            xws = new XmlWriterSettings();
            xws.Indent = true;
        }

        /// <summary>
        /// Never throws: any exception yields a DocInfoExt of type notux whose result holds the
        /// message.
        /// </summary>
        public static DocInfoExt Preparse(string filename)
        {
            DocInfoExt docinfo = null;
            FileStream fs = null;

            try
            {
                // State from the previous file is dropped first, so a failure cannot leave stale
                // KA bytes or a stale stream behind.
                ka = null;
                docStream?.Dispose();
                docStream = null;

                // Escaping makes each invalid character literal inside the character class; an
                // empty name also fails because "+" needs at least one character.
                string invalid = Regex.Escape(new string(Path.GetInvalidPathChars()));
                if (!Regex.IsMatch(filename, $"^[^{invalid}]+$"))
                    throw new ArgumentException("Имя файла для выгрузки имеет некорректный формат");

                fs = File.OpenRead(filename);
                Filename = Path.GetFileName(filename);

                // This first detection on the raw file only decides which envelope, if any, must
                // be removed.
                var di = DocInquirer.GetStreamInfo(fs);

                switch (di.docType)
                {
                    case DocTypes.msg0501002:
                        {
                            byte[] decoded = null;

                            ObvezaLog.Print(LogMsgTypes.debug, ACTION, "Выгрузка ЭС формата служебного конверта");

                            // A fresh stream starts at offset zero however far GetStreamInfo has
                            // read fs.
                            using (FileStream envelopeStream = File.OpenRead(filename))
                            {
                                Transformator.SAX1.ParseSoapEnvelope(envelopeStream, ref decoded, ref ka);
                            }

                            // Decoding comes before unpacking; the unpacked bytes become the
                            // document.
                            decoded = obveza.Sign.ObvezaSign.Sign.Decode(decoded);

                            obveza.Logs.ObvezaLog.Print(LogMsgTypes.debug, ACTION, "ЭС расшифровано");

                            decoded = Packman.UnpackMemory(decoded);

                            obveza.Logs.ObvezaLog.Print(LogMsgTypes.debug, ACTION, "ЭС распаковано");

                            docStream = new MemoryStream(decoded);

                            break;
                        }
                    case DocTypes.msg0502002:
                        {
                            byte[] envelope = null;
                            ObvezaLog.Print(LogMsgTypes.debug, ACTION, "Выгрузка ЭС формата конверта КА");
                            Transformator.SAX1.ParseSigEnvelope(fs, ref envelope, ref ka);
                            docStream = new MemoryStream(envelope);

                            break;
                        }

                    default:
                        // The file stream itself becomes the content, which is why the finally
                        // block leaves it open.
                        docStream = fs;
                        break;
                }

                // Type detection runs again on the unwrapped content so the returned info
                // describes the inner message; for notux the first result stands.
                if (di.docType != DocTypes.notux)
                {
                    di = DocInquirer.GetStreamInfo(docStream);
                }

                // The content's own encoding is reused so saved copies keep it.
                xws.Encoding = BaseDocInquirer.GetStreamEncoding(docStream);

                // Detection has moved the position, and Load must read from the start.
                docStream.Seek(0, System.IO.SeekOrigin.Begin);

                xmlEd.Load(docStream);
                // Counts SigValue elements that are direct children of the root element.
                int cnt = xmlEd.SelectNodes($"*/{SIG_XPATH}", BaseEDSerializer.NSManager).Count;
                // The KA flag is set only for non-empty ka bytes; the signature flag needs at
                // least one root-level SigValue.
                docinfo = new DocInfoExt(di, ka != null && ka.Length != 0, cnt > 0);
            }
            catch (Exception ex)
            {
                // docinfo is still null when the failure happened before it was built just above.
                if (docinfo == null)
                {
                    docinfo = new DocInfoExt();
                }
                docinfo.docType = DocTypes.notux;
                docinfo.result = ex.Message;
                xmlEd = new XmlDocument();
                ObvezaLog.Print(LogMsgTypes.error, ACTION, ex.Message);
            }
            finally
            {
                // The file stays open only when it became docStream.
                if (fs != docStream)
                    fs?.Dispose();
            }

            return docinfo;
        }


        /// <summary>
        ///     Выгрузка ЭС в формате для проверки ЭП без КА и ЗК
        /// </summary>
        /// <param name="strFileName"></param>
        public static void SaveDocClean(string strFileName)
        {
            // The output file is created or truncated before anything else; serialization errors
            // are shown and logged but not rethrown, and the success message is logged anyway.
            using (FileStream fsOut = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (xmlEd.ChildNodes.Count != 0)
                    try
                    {
                        // Works on a clone so xmlEd keeps its signatures for later saves.
                        var doc = (XmlDocument)xmlEd.Clone();
                        doc.RemoveNodes($"*/{SIG_XPATH}");
                        // Only SigValue elements at root level and one level deeper are removed.
                        doc.RemoveNodes($"*/*/{SIG_XPATH}");
                        var XmlOut = XmlWriter.Create(fsOut, xws);
                        doc.Save(XmlOut);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.ToString());
                        ObvezaLog.Print(LogMsgTypes.error, ACTION, exc.Message + "\n" + exc.StackTrace);
                    }
                else
                    CopyStream(docStream, fsOut);
                ObvezaLog.Print(LogMsgTypes.debug, ACTION, string.Format(RESULT_MESSAGE, strFileName));
            }
        }

        /// <summary>
        /// Removes every match of xpath under the node, each from its own parent.
        /// </summary>
        private static void RemoveNodes(this XmlNode xmlDocument, string xpath)
        {
            var l = xmlDocument.SelectNodes(xpath, BaseEDSerializer.NSManager);
            if (l == null)
            {
                return;
            }
            foreach (XmlElement n in l)
            {
                n.ParentNode.RemoveChild(n);
            }
        }


        public static void SaveItemClean(string strFileName, XmlElement pXe)
        {
            // The clone is detached, so the caller's tree is untouched; the bare SIG_XPATH removes
            // only direct-child SigValue elements.
            var doc = pXe.Clone();
            doc.RemoveNodes(SIG_XPATH);
            using (FileStream fsOut = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                XmlWriter XmlOut = XmlWriter.Create(fsOut, xws);
                doc.WriteTo(XmlOut);
                // Closing flushes the writer before fsOut is disposed.
                XmlOut.Close();
                ObvezaLog.Print(LogMsgTypes.debug, ACTION, string.Format(RESULT_MESSAGE, strFileName));
            }
        }


        public static void SaveDocKA(string strFileName)
        {
            // Checked before the output file is created, so a missing KA leaves no empty file.
            if (ka == null)
                throw new KaZkException("КА отсутствует в ЭС");
            using (FileStream fsOut = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                CopyStream(docStream, fsOut);
                File.WriteAllBytes(strFileName + KA_FILE_EXTENSION, ka);
                ObvezaLog.Print(LogMsgTypes.debug, ACTION, string.Format(RESULT_MESSAGE_MULTIPLE_FILES, strFileName, strFileName));
            }
        }


        public static void SaveDocZK(string strFileName)
        {
            using (FileStream fsOut = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // Earlier reads leave docStream at its end.
                docStream.Seek(0, SeekOrigin.Begin);
                // transform writes to fsOut and returns ZK byte arrays; only the first is saved,
                // and an empty list throws after fsOut has already been written.
                var zks = Transformator.SAX1.transform(docStream, fsOut);
                if (zks.Count == 0)
                    throw new KaZkException("ЗК отсутствует в документе");

                File.WriteAllBytes(strFileName + ZK_FILE_EXTENSION, zks[0]);
                ObvezaLog.Print(LogMsgTypes.debug, ACTION, string.Format(RESULT_MESSAGE, strFileName + ZK_FILE_EXTENSION));
            }
        }

        public static void SaveItemZK(string strFileName, XmlElement xe)
        {
            // Checks direct-child SigValue elements before any file is created.
            if (xe.SelectNodes(SIG_XPATH, BaseEDSerializer.NSManager).Count == 0)
                throw new KaZkException("ЗК отсутствует.");

            using (FileStream fsOut = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            using (Stream instream = xe.ChildNodes.Count > 1000
                  ? (Stream)new FileStream(System.IO.Path.Combine(UarmCfg.Directories.Common.Tmp, "ZK_buff.tmp"),
                                           FileMode.Create, FileAccess.ReadWrite, FileShare.None)
                  : new MemoryStream())
            {
                XmlWriter XmlOut = XmlWriter.Create(instream, xws);
                xe.WriteTo(XmlOut);
                // Flushing and then rewinding gives transform the complete XML from its start.
                XmlOut.Flush();
                instream.Seek(0, SeekOrigin.Begin);
                var zks = Transformator.SAX1.transform(instream, fsOut);
                if (zks.Count == 0)
                    throw new KaZkException("ЗК отсутствует в ЭС");
                File.WriteAllBytes(strFileName + ZK_FILE_EXTENSION, zks[0]);
                ObvezaLog.Print(LogMsgTypes.debug, ACTION, string.Format(RESULT_MESSAGE, strFileName + ZK_FILE_EXTENSION));
            }

        }


        private static void CopyStream(Stream instream, Stream outstream)
        {
            // Rewinding each time lets repeated saves copy the whole content.
            instream.Seek(0, System.IO.SeekOrigin.Begin);
            instream.CopyTo(outstream);
        }

        public static DocInfoExt GetItemInfo(XmlNode xn)
        {
            var docinfo = DocInquirer.GetInfo((XmlElement)xn);
            int sigCount = xn.SelectNodes(SIG_XPATH, BaseEDSerializer.NSManager).Count;
            // A lone element carries no envelope, so the KA flag is always false.
            return new DocInfoExt(docinfo, false, sigCount > 0);
        }
    }
}
