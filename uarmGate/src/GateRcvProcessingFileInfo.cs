/*
 * Takes one file received in a SOAP service envelope and produces the file the gate passes on,
 * leaving its path in MoveFilename and an optional client subfolder in OutSubDir. ProcessUfebs
 * validates the stream, parses the envelope and writes its body to rcv-object.txt in tmpDir, then
 * branches: acknowledgements go to processTicket, MessageType "2" envelopes go to processInfo, and
 * all others must carry a KA. For those, makePlainDocument decrypts and unpacks the body in place,
 * makeSigEnvelopeFile wraps the plain document into a KA envelope at MoveFilename,
 * checkSignFromCOI optionally checks the KA, and getOutSubfolder reads the plain document. Each of
 * these steps reads what the step before it left, so their order must be kept.
 */
using System;
using System.IO;
using obveza.Ufebs;
using obveza.Ufebs.Envelope;
using uarm.Common.Tools;
using uarm.Cfg;
using obveza.Logs;
using obveza.Transport.FileInteraction;
using obveza.Transport;
using uarm.Common;

using HL = uarm.Common.Tools.HistoryLevel;

namespace uarm.Gate
{
    public class GateRcvProcessingFileInfo : ASequenceProcessingFileInfo
    {
        public GateRcvProcessingFileInfo(SequenceProcessing gate, string fullFilename) : base(gate, fullFilename)
        {
        }

        /// <summary>
        /// The getter is protected and the setter public; assigning replaces the gate that the
        /// methods below read through _gate, including tmpDir and the GatePrm switches that turn
        /// each step on or off.
        /// </summary>
        public SequenceProcessing Gate
        {
            protected get { return _gate; }
            set { _gate = value; }
        }

        /// <summary>
        /// Обрабатывает входящее сообщение
        /// </summary>
        /// <param name="filename"></param>
        public override void ProcessUfebs(string filename)
        {
            // MoveFilename holds the incoming name until the type and encoding checks pass, and
            // only then is switched to the result path in tmpDir.
            new HL("Обработка файла " + filename).DoAction(
                delegate (HL history)
                {

                    // Это - имя файла для выгрузки в транспортный ресурс по окончании обработки
                    MoveFilename = filename;
                    // Каталог временных файлов
                    string tmpDir = _gate.tmpDir;

                    history.record("Валидация конверта");
                    if (_gate.GatePrm.inputCheck.validateCOI) _gate.ValidateStream(StreamInput);

                    history.record("Получение информации о содержимом файла");
                    // Only SOAP envelopes pass, and only in code page 1251 or the UTF-8 code page;
                    // other types raise UKNOWN_FORMAT and other encodings raise VALIDATION_ERROR,
                    // both before any temporary file exists.
                    DocInfo di = DocInquirer.GetStreamInfo(StreamInput);
                    if (!DocType.IsSOAP(di.docType))
                        throw new ProcessingException(ProcessingExceptionCodes.UKNOWN_FORMAT, "Файл недопустимого типа. Ожидается сообщение в служебном конверте");

                    // Проверка кодировки
                    if (di.encoding.CodePage != 1251 &&
                        di.encoding.CodePage != System.Text.Encoding.UTF8.CodePage)
                        throw new ProcessingException(ProcessingExceptionCodes.VALIDATION_ERROR, String.Format("Недопустимая кодировка сообщения в файле {0}. Должно быть 'Windows-1251' или 'UTF-8'", filename));

                    // Устанавливаем имя файла (адрес каталога, имя и расширение) для записи разобранного
                    // конверта КА для архива и подпапок в соответствии с настройками.
                    history.record("Построение имени файла для записи результата обработки (временный каталог - " + tmpDir +
                        ", имя файла - " + Filename);
                    // From here MoveFilename points to a file of the same name in tmpDir, where
                    // makeSigEnvelopeFile writes the result; processTicket and processInfo
                    // overwrite it instead.
                    MoveFilename = Path.Combine(tmpDir, Filename);

                    // The TempFile block spans every later step because decryption, envelope
                    // building, the signature check and the subfolder lookup all read
                    // rcv-object.txt.
                    string rcv_obj_filename = Path.Combine(tmpDir, "rcv-object.txt");
                    using (new TempFile(rcv_obj_filename))
                    {
                        SoapEnvelope e = new SoapEnvelope();
                        history.record("Создание файла " + rcv_obj_filename + " для записи тела конверта SOAP");
                        // The write handle is opened with FileShare.None and closes at the end of
                        // this block, before later steps move, delete and reopen rcv-object.txt.
                        using (FileStream StreamRcvObj = new FileStream(rcv_obj_filename, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            history.record("Разбор полученного конверта и запись тела конверта в файл " + rcv_obj_filename);
                            e.SigEnvelopeBody = new SigEnvelope(StreamRcvObj);
                            e.Read(StreamInput);

                            history.record("Вывод в протокол основных реквизитов конверта SOAP");
                            PrintLogWithProcessingFile(LogMsgTypes.Trace, "Служебный конверт разобран");
                            // MessageInfo13 may be absent, so its IDs are logged only when
                            // present.
                            if (e.MessageInfo13 != null)
                                PrintLogWithProcessingFile(LogMsgTypes.Details,
                                    "Параметры СК: MessageID <{0}>, CrlMessageID <{1}>, AppMessageID <{2}>",
                                    e.MessageInfo13.MessageID, e.MessageInfo13.CorrelationMessageID, e.MessageInfo13.AppMessageID);
                        }

                        // Тип поступившего сообщения - подтверждение приемке. Обрабатывается иначе, чем СК с ЭС
                        if (e.AcknowledgementInfo13 != null)
                        {
                            // Acknowledgements skip the KA, decryption and subfolder steps,
                            // leaving OutSubDir unchanged here.
                            processTicket(filename, e.AcknowledgementInfo13);
                            return;
                        }

                        // MessageType "2" needs no KA; its body is written again to
                        // rcv-object.txt.info unless the envelope supplies a usable legacy name.
                        if (e.MessageInfo13.MessageType == "2")
                        {
                            processInfo(rcv_obj_filename + ".info", e);
                            return;
                        }

                        // Every other envelope must carry a KA; without one, processing stops with
                        // INVALID_KA_FORMAT before decryption.
                        if (e.SigEnvelopeBody.KA == null)
                            throw new ProcessingException(ProcessingExceptionCodes.INVALID_KA_FORMAT, "В сообщении отсутствует значение кода аутентификации (КА)");

                        makePlainDocument(rcv_obj_filename);


                        makeSigEnvelopeFile(rcv_obj_filename, MoveFilename, e.SigEnvelopeBody);


                        if (_gate.GatePrm.inputCheck.checkSignCOI)
                            checkSignFromCOI(rcv_obj_filename, e.SigEnvelopeBody, _gate.GatePrm.signatura.ZKMethodCheck);

                        getOutSubfolder(e, rcv_obj_filename);
                        if (!String.IsNullOrEmpty(OutSubDir))
                            PrintLogWithProcessingFile(LogMsgTypes.Trace, "Подкаталог: " + OutSubDir);
                    }
                }
            );
        }

        /// <summary>
        /// Определяет подкаталог внутри выходного каталога (транспортного ресурса) в соответствии с тэгами
        /// SplitFrom и SplitReceiver
        /// </summary>
        /// <param name="env"></param>
        /// <param name="body_filename"></param>
        private void getOutSubfolder(SoapEnvelope env, string body_filename)
        {
            // OutSubDir is rebuilt on each call. With both split flags set, the folder made from
            // the sender address (A) and the document's EDReceiver (R) are joined as
            // Path.Combine(A, R); with only the receiver flag, Path.Combine of the empty string
            // and R gives just R; with neither flag it stays empty.
            new HL("Определение имени подкаталога для выгрузки файла клиенту").DoAction(
                delegate(HL history)
                {
                    OutSubDir = String.Empty;
                    // Если установлены настроечные тэги для формирования подкаталогов, то вначале формируется
                    // полное имя подкаталога.
                    if (_gate.GatePrm.pointInterface.RcvSplitFrom)
                    {
                        history.record("Получение имени подкаталога из адреса отправителя (" + env.MessageInfo13.From + ")");
                        OutSubDir = GateBase.MakeFolderName(env.MessageInfo13.From);
                    }


                    if (_gate.GatePrm.pointInterface.RcvSplitReceiver)
                    {
                        history.record("Получение EDReceiver из файла " + body_filename);
                        // A missing file info or EDReceiver gives null through ?. and plainName,
                        // and nothing is appended; plainName also strips directory parts, so at
                        // most one folder level is added.
                        String edReceiver = plainName(DocInquirer.GetFileInfo(body_filename)?.EDReceiver);
                        if (edReceiver != null)
                        {
                            history.record("Дополнение имени подкаталога EDReceiver, полученным из документа, содержащегося в конверте (" + edReceiver + ")");
                            OutSubDir = Path.Combine(OutSubDir, edReceiver);
                        }
                    }
                }
           );
        }

        /// <summary>
        /// Обрабатывает тикет. 
        /// </summary>
        /// <param name="filename">Имя входящего файла для формирования имени выходящего</param>
        /// <param name="ack_info">Информация о тикете - содержимое соответствующего тэга СК</param>
        private void processTicket(string filename, AcknowledgementInfo13 ack_info)
        {
            // Acknowledgements are only logged. With transmitKvit set, MoveFilename becomes the
            // original received file name, so the ticket is passed on as received; otherwise
            // MoveFilename is set to null and the log records that processing has finished.
            new HL("Обработка квитанции").DoAction(
                delegate(HL history)
                {
                    PrintLogWithProcessingFile(LogMsgTypes.Details,
                                "{0}: Квитанция.  Тип <{1}>, Код <{2}>",
                                Filename, ack_info.AcknowledgementType, ack_info.ResultCode);
                    if (_gate.GatePrm.inputCheck.transmitKvit) MoveFilename = filename;
                    else
                    {
                        PrintLogWithProcessingFile(LogMsgTypes.Details, "{0}: Квитанция. Обработка завершена.", Filename);
                        MoveFilename = null;
                    }
                }
            );
        }

        /// <summary>
        /// Обрабатыает сообщения типа INFO, которые предназаначены для получения информации от 
        /// сервиса СБИС. Полученные сообщения передаются в выходной ресурс.
        /// </summary>
        /// <param name="infoFileName">Имя файла в каталоге временных файлов</param>
        /// <param name="env">Конверт SOAP с информацией</param>
        private void processInfo(string infoFileName, SoapEnvelope env)
        {
            // A legacy name reduced by plainName replaces the caller's default,
            // rcv-object.txt.info, and is combined with tmpDir; null, empty, "." or ".." keep the
            // default.
            new HL("Обработка сообщения типа INFO (MessageType - 2)").DoAction(
                delegate(HL history)
                {
                    history.record("Формирование имени файла");
                    string legacyName = plainName(env.MessageInfo13.LegacyTransportFileName);
                    if (!String.IsNullOrEmpty(legacyName))
                        infoFileName = Path.Combine(_gate.tmpDir, legacyName);

                    history.record("Создание файла " + infoFileName);
                    using (Stream outputStreamInfo = new FileStream(infoFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        history.record("Запись тела сообщения в файл " + infoFileName);
                        env.StreamBody = outputStreamInfo;
                        // The first Read in ProcessUfebs consumed StreamInput, so it is rewound
                        // and the whole envelope is parsed again, this time with StreamBody
                        // sending the body into this file.
                        StreamInput.Seek(0, SeekOrigin.Begin);
                        env.Read(StreamInput);
                    }
                    MoveFilename = infoFileName;
                    _gate.FlagInfo = true;
                }
            );
        }

        /// <summary>
        /// Возвращает имя файла без каталогов или null, если имя не задано
        /// </summary>
        private static string plainName(string name)
        {
            if (String.IsNullOrEmpty(name)) return null;
            string result = Path.GetFileName(name);
            // Path.GetFileName keeps only the last segment, so "dir/sub/a.xml" gives "a.xml",
            // while "dir/" gives an empty name and "..", like ".", gives null.
            return (String.IsNullOrEmpty(result) || result == "." || result == "..") ? null : result;
        }

        /// <summary>
        /// Если установлен признак шифрования, то файл расшифровывается и переименовывается в имя
        /// полученное из файла входящего конверта КА, а если есть признак упаковки - распаковывается.
        /// </summary>
        /// <param name="document_filename">Имя файла для расшифровывания и распаковки</param>
        private void makePlainDocument(string document_filename)
        {
            // With neither UseCrypt nor UsePack set, the file is left untouched. Otherwise the
            // document passes through rcv-dec.txt and returns under its own name: decryption
            // writes into rcv-dec.txt (or a move stands in for it), then unpacking writes back (or
            // a delete plus move stands in). With UseCrypt only, for example, Decode fills
            // rcv-dec.txt, the encrypted original is deleted and rcv-dec.txt is moved onto
            // document_filename.
            new HL("Подготовка расшифрованного и распакованного ЭД").DoAction(
                delegate(HL history)
                {
                    UarmCfg.GatePrm prm = _gate.GatePrm;

                    if (prm.envelope.UseCrypt ||
                        prm.envelope.UsePack)
                    {
                        history.record("Формирование имени временного файла в каталоге " + _gate.tmpDir);
                        string ReceivedDecodedFileName = Path.Combine(_gate.tmpDir, "rcv-dec.txt");
                        using (new TempFile(ReceivedDecodedFileName))
                        {
                            if (prm.envelope.UseCrypt)
                            {
                                try
                                {
                                    history.record("Расшифровка сообщения из файла " + document_filename + " в " + ReceivedDecodedFileName);
                                    obveza.Sign.ObvezaSign.Sign.Decode(document_filename, ReceivedDecodedFileName);
                                    PrintLogWithProcessingFile(LogMsgTypes.Trace, "Сообщение расшифровано");
                                }
                                catch (obveza.Sign.SignatureProxyException ex)
                                {
                                    throw new ProcessingException(ProcessingExceptionCodes.COMMON_ERROR, ex);
                                }
                            }
                            else
                            {
                                history.record("Замена файла " + ReceivedDecodedFileName + " файлом " + document_filename +
                                    " вместо расшифровки"
                                    );
                                // The move leaves no file at document_filename until unpacking or
                                // the move back recreates it.
                                File.Move(document_filename, ReceivedDecodedFileName);
                            }


                            if (prm.envelope.UsePack)
                            {
                                history.record("Распаковка сообщения из файла " + ReceivedDecodedFileName + " в " + document_filename);
                                RZN.PACKAGE.Packman.UnpackFile(ReceivedDecodedFileName, document_filename);
                                PrintLogWithProcessingFile(LogMsgTypes.Trace, "Сообщение распаковано");
                            }
                            else
                            {
                                history.record("Замена файла " + document_filename + " файлом " + ReceivedDecodedFileName + " вместо распаковки");
                                // File.Move fails when the target exists, so the original is
                                // deleted first; when encryption was off the file had already been
                                // moved, and File.Delete of a missing file does not throw.
                                File.Delete(document_filename);
                                File.Move(ReceivedDecodedFileName, document_filename);
                            }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Заполняет "Конверт КА". Запись в файл, имя которого записано в sigenvelope_filename, тела конверта КА (SigEnvelopeBody).
        /// </summary>
        /// <param name="document_filename">Имя файла - источника документа для записи в "сырое" тело "конверта КА"</param>
        /// <param name="sigenvelope_filename">Имя файла - получателя для записи "конверта КА"</param>
        /// <param name="sig_envelope">Конверт КА для формирования "конверта КА"</param>
        private void makeSigEnvelopeFile(string document_filename, string sigenvelope_filename, SigEnvelope sig_envelope)
        {
            // The plain document stream becomes the SigEnvelope object, and Save writes the
            // envelope to sigenvelope_filename, created or truncated, while the document stream is
            // still open.
            new HL("Формирование конверта КА").DoAction(
                delegate(HL history)
                {
                    history.record("Подготовка к чтению файла с расшифрованным и распакованным телом ЭС (" + document_filename + ")");
                    using (FileStream dec_osr_f = new FileStream(document_filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        sig_envelope.Object = dec_osr_f;
                        history.record("Подготовка к записи в файл конверта КА (" + sigenvelope_filename + ")");
                        using (FileStream rcv_osr_f = new FileStream(sigenvelope_filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            history.record("Запись конверта КА в файл " + sigenvelope_filename);
                            sig_envelope.Save(rcv_osr_f);
                        }
                        PrintLogWithProcessingFile(LogMsgTypes.Trace, "Конверт КА с \"чистым\" ЭС cформирован");
                    }
                }
            );
        }

        /// <summary>
        /// Проверяет КА и ЗК для файла, полученного из конверта КА. Записывает КА в файл с именем, сформированным из полного имени файла, записанного в 
        /// SigEnvelope_FileName, дополненного расширением .ka.
        /// </summary>
        /// <param name="document_filename">Файл секоренным документом из конверта КА</param>
        /// <param name="sig_envelope">Конверт КА для извлечения объекта, КА, ЭЦ</param>
        private void checkSignFromCOI(string document_filename, SigEnvelope sig_envelope, uarm.Cfg.ZKMethod zk_check_method)
        {
            new HL("Проверка КА и ЗК в файле конверта КА " + document_filename).DoAction(
                delegate (HL history)
                {
                    string tmpDir = _gate.tmpDir;
                    history.record("Формирование имен временных файлов в каталоге " + tmpDir);
                    // The KA bytes go into tmpDir under the document's file name plus .ka, so
                    // rcv-object.txt gives rcv-object.txt.ka, because _gate.CheckSign takes the
                    // signature as a file path.
                    string ka_filename = Path.Combine(tmpDir, System.IO.Path.GetFileName(document_filename) + ".ka");
                    using (new TempFile(ka_filename))
                    {
                        history.record("Запись КА в файл " + ka_filename);
                        File.WriteAllBytes(ka_filename, sig_envelope.KA);
                        _gate.CheckSign(document_filename, ka_filename, zk_check_method);
                    }
                }
            );
        }
    }
}
