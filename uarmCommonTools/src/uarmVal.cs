/*
 * Validates XML against schemas held in one static XmlSchemaSet. Init loads the set from the files
 * the HashMap lists under "Xsd", adding each under the targetNamespace of its schema root; Done
 * drops the set. ValidateFile and ValidateStream lock the set and call validate. validate wraps
 * the reader in a schema-validating XmlReader, optionally applies strict checks, and collects
 * problems either as '#'-separated lines in an error stream or as exceptions. The handler, error
 * stream and error flag are static fields, and the public entry points hold the lock around
 * validate.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.IO;
using uarm.Cfg;
using obveza.Logs;

namespace uarm.Common.Tools
{
    public class uarmVal
    {
        private uarmVal() { }

        private static XmlSchemaSet xss;
        private static string logFileName;

        public static void Init()
        {
            xss = new XmlSchemaSet();
            HashMap hm = new HashMap((string)null);
            hm.Load();
            string[] files = hm.GetNames("Xsd");
            // Only a null list returns early. The set then stays empty, and later validation
            // throws because no schema is loaded.
            if (files == null) 
                return;
            foreach (var file in files)
            {
                string fname = Path.Combine(UarmCfg.Directories.Common.Xsd, file);
                var rd = new XmlTextReader(fname);
                while (rd.Read())
                {
                    // Only the first schema element is read. A file whose root has no
                    // targetNamespace is skipped, and break ends the scan either way.
                    if (rd.NodeType == XmlNodeType.Element && rd.LocalName == "schema")
                    {
                        string NSname = rd.GetAttribute("targetNamespace");
                        if (!String.IsNullOrEmpty(NSname))
                        {
                            xss.Add(NSname, fname);
                            ObvezaLog.PrintArgs(LogMsgTypes.Debug, "Загрузка схем", "Загружена схема '{0}', файл '{1}'", NSname, file);
                        }
                        break;
                    }
                }
                rd.Close();
            }
        }

        public static void Done() 
        {
            xss = null;
        }

        /// <summary>
        /// Set by the handler and the catch blocks during one validate call, and reset at its
        /// start.
        /// </summary>
        private static bool bError;
        private static Stream streamError;

        private static void ValidationEventHandle(Object sender, ValidationEventArgs args)
        {
            // Without an error stream, the first validation event, warning or error, is thrown as
            // its XmlSchemaException and caught in validate.
            if (streamError == null)
                throw args.Exception;
            writeLine((IXmlLineInfo)sender, args);
            bError = true;
        }

        private static void writeLine(IXmlLineInfo xr, ValidationEventArgs args)
        {
            if (streamError != null)
            {
                string strOut = string.Format("{0}#{1}#{2}#?#{3}\r\n",
                    (args.Severity == XmlSeverityType.Error) ? 1 : 0,
                    xr.LineNumber, xr.LinePosition, args.Message);
                // Code page 1251 is used for every log line written in this class.
                Byte[] arr = Encoding.GetEncoding(1251).GetBytes(strOut);
                streamError.Write(arr, 0, arr.Length);
            }
        }

        private static void validate(XmlTextReader xr, bool strong, Stream streamErr)
        {
            xr.WhitespaceHandling = WhitespaceHandling.All;
            if (xss == null || xss.Count == 0)
                throw new GalvafenException("Не загружено ни одной XML-схемы");
            Exception xe = null;
            XmlReaderSettings xrs = new XmlReaderSettings();
            xrs.Schemas = xss;
            xrs.ValidationType = ValidationType.Schema;
            // Strict mode also reports warnings, which the handler treats like errors by setting
            // bError.
            xrs.ValidationFlags = (strong) ? XmlSchemaValidationFlags.ReportValidationWarnings : 0;
            xrs.ValidationEventHandler += ValidationEventHandle;
            xr.EntityHandling = EntityHandling.ExpandEntities;
            // Entities are expanded, and with a null resolver no external resources are fetched.
            xr.XmlResolver = null;
            XmlReader r = XmlReader.Create(xr, xrs);
            // Stored after the reader is created. The finally block clears it, so the next call
            // starts without a stream.
            streamError = streamErr;
            try
            {
                bError = false;
                // The first node must be the XML declaration. Otherwise a code-2 line is logged,
                // or, with no stream, an XmlSchemaException is thrown into the catch below.
                if (r.Read())
                {
                    if (r.NodeType != XmlNodeType.XmlDeclaration)
                    {
                        if (streamError != null)
                        {
                            string strOut = string.Format("2#{0}#{1}#?#{2}\r\n", xr.LineNumber, xr.LinePosition, "Отсутствует XML-декларация");
                            Byte[] arr = Encoding.GetEncoding(1251).GetBytes(strOut);
                            streamError.Write(arr, 0, arr.Length);
                            bError = true;
                        }
                        else
                            throw new XmlSchemaException("Отсутствует XML-декларация");
                    }
                }

                while (r.Read())
                {
                    // In relaxed mode an Object element from that envelope namespace is read past
                    // together with its subtree.
                    if (!strong &&
                        r.NodeType == XmlNodeType.Element && r.LocalName == "Object" && r.NamespaceURI == "urn:cbr-ru:dsig:env:v1.1")
                        r.Skip();
                    // Strict mode rejects CDATA, comments, processing instructions and DOCTYPE.
                    // The GalvafenException is caught by the general catch and logged as a code-2
                    // line.
                    if (strong &&
                        (r.NodeType == XmlNodeType.CDATA || r.NodeType == XmlNodeType.Comment ||
                         r.NodeType == XmlNodeType.ProcessingInstruction || r.NodeType == XmlNodeType.DocumentType))
                        throw new GalvafenException("Обнаружена запрещённая конструкция типа '" + r.NodeType + "'");
                    if (strong && r.NodeType == XmlNodeType.Element && r.HasAttributes)
                    {
                        for (int i = 0; i < r.AttributeCount; i++)
                        {
                            r.MoveToAttribute(i);
                            // Attributes in the xsi or xml namespaces are forbidden, and an xmlns
                            // prefix declaration must name a namespace present in the schema set.
                            if (r.NamespaceURI == "http://www.w3.org/2001/XMLSchema-instance" ||
                                r.NamespaceURI == "http://www.w3.org/XML/1998/namespace")
                                throw new GalvafenException("Обнаружен атрибут '" + r.Name +
                                                       "' запрещённого пространства имен '" + r.NamespaceURI + "'");
                            if (r.Prefix == "xmlns" && !String.IsNullOrEmpty(r.Value) && !xss.Contains(r.Value))
                                throw new GalvafenException("Обнаружено объявление неописанного пространства имен '" + r.Value +
                                                       "'");
                        }
                    }
                    // Every namespaced element must also belong to a loaded schema namespace;
                    // elements with no namespace pass this check.
                    if (strong && r.NodeType == XmlNodeType.Element && !String.IsNullOrEmpty(r.NamespaceURI) &&
                        !xss.Contains(r.NamespaceURI))
                        throw new GalvafenException("Обнаружено использование для '" + r.Name + "' неописанного пространства имён '" +
                                               r.NamespaceURI + "'");
                }
            }
            catch (XmlSchemaException xse)
            {
                bError = true;
                xe = xse;
            }
            catch (OutOfMemoryException nme)
            {
                // Memory exhaustion is logged with code 3 and no position.
                if (streamError != null)
                {
                    string strOut = string.Format("3#?#?#?#{0}\r\n", nme.Message);
                    Byte[] arr = Encoding.GetEncoding(1251).GetBytes(strOut);
                    streamError.Write(arr, 0, arr.Length);
                }
                bError = true;
                xe = nme;
            }
            catch (Exception e)
            {
                // Other failures, including the GalvafenExceptions thrown above, become code-2
                // lines at the reader's current position.
                if (streamError != null)
                {
                    string strOut = string.Format("2#{0}#{1}#?#{2}\r\n", xr.LineNumber, xr.LinePosition, e.Message);
                    Byte[] arr = Encoding.GetEncoding(1251).GetBytes(strOut);
                    streamError.Write(arr, 0, arr.Length);
                }
                bError = true;
                xe = e;
            }
            finally
            {
                if (streamError != null)
                    streamError.Flush();
                streamError = null;
            }
            // Any logged or caught error ends in one GalvafenException. Its inner exception is null
            // when only handler events occurred.
            if (bError)
                throw new GalvafenException("Обнаружены ошибки валидации. Протокол ошибок создан", xe);
        }

        private static void validateFile(string fileName, bool bStrong, Stream streamError)
        {
            // Locking the static set lets only one validation run at a time through this path,
            // because the handler, bError and streamError are shared.
            lock (xss)
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlTextReader xr = new XmlTextReader(fs);
                    validate(xr, bStrong, streamError);
                }
            }
        }

        /// <summary>
        /// The log is written in finally, so it exists even when validation throws. It is written
        /// only when at least one line was logged and a log file is named (the gate passes none).
        /// </summary>
        public static void ValidateFile(string fileName, string strLogFileName, bool bStrong)
        {
            MemoryStream ms = new MemoryStream();
            try
            {
                validateFile(fileName, bStrong, ms);
            }
            finally
            {
                if (ms.Length > 0 && strLogFileName != null)
                    File.WriteAllBytes(strLogFileName, ms.ToArray());
            }
        }

        public static void ValidateStream(Stream s, bool bStrong)
        {
            lock (xss)
            {
                XmlTextReader xr = new XmlTextReader(s);
                // No error stream is passed, so any validation event surfaces as an exception
                // inside validate.
                validate(xr, bStrong, null);
            }
        }

        public static int SchemaCount
        {
            get { return xss != null ? xss.Count : 0; }
        }

        public static string LogFileName
        {
            get { return logFileName; }
        }

    }
}
