/*
 * Builds the outgoing SOAP service envelope for a file taken from the gate's input and then hands
 * the result to the output resource. ProcessUfebs requires a KA envelope in Windows-1251 or UTF-8,
 * optionally checks its signature, extracts the inner document, fills the MessageInfo13,
 * SequenceInfo13 and DocInfo13 headers from that document and the gate settings, packs and then
 * encrypts the document, and saves the SOAP envelope into Stream. WriteToOut later sends Stream's
 * bytes, and IsUfebsProcessed, set only when ProcessUfebs runs to its end, decides between the
 * success path and rolling the file back.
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

using HL = uarm.Common.Tools.HistoryLevel;
using uarm.Common;

namespace uarm.Gate
{
    /// <summary>
    /// Экземпляр класса инициализируется FileInfo файла для обработки и предоставляет интерфейс для препарирования
    /// необходимой информации в характерных классах сверху.
    /// </summary>
    public class GateSndProcessingFileInfo : AParallelProcessingInfo
    {
        public GateSndProcessingFileInfo(ParallelProcessing gate)
            : base(gate, gate.GateName, null)
        {            
        }

        public GateSndProcessingFileInfo(ParallelProcessing gate, String fullFilename)
            : base(gate, gate.GateName, fullFilename)
        {
        }

        /// <summary>
        /// Stays false if ProcessUfebs throws or returns on _gate.Terminate; WriteToOut then takes
        /// the failure path even after a processed put.
        /// </summary>
        public bool IsUfebsProcessed { get; set; } = false;

        /// <summary>
        /// Обработка файла из входного ресурса
        /// </summary>
        /// <param name="streamInput"></param>
        public virtual void ProcessUfebs(FileStream streamInput)
        {
            new HL("Обработка файла " + Filename).DoAction(
                delegate(HL history)
                {
                    MemoryStream OutputStreamBytes = new MemoryStream();

                    history.record("Валидация конверта");
                    if (_gate.GatePrm.inputCheck.validateCli) _gate.Validate(streamInput, Filename);

                    history.record("Получение информации о содержимом файла");
                    DocInfo di = DocInquirer.GetStreamInfo(streamInput);

                    history.record("Проверка содержимого файла");
                    if (di.docType != obveza.Ufebs.Enums.DocTypes.SigEnvelope)
                        throw new ProcessingException(ProcessingExceptionCodes.UKNOWN_FORMAT,
                                                           String.Format("Неверный тип сообщения в файле {0}. Должен быть 'Конверт КА'",
                                                                         Filename));
                    // A null encoding counts as invalid, as does any code page other than 1251 or
                    // UTF-8.
                    if (di.encoding == null ||
                        (di.encoding.CodePage != 1251 &&
                         di.encoding.CodePage != System.Text.Encoding.UTF8.CodePage
                        )
                        )
                        throw new ProcessingException(ProcessingExceptionCodes.VALIDATION_ERROR,
                                    String.Format("Недопустимая кодировка сообщения в файле {0}. Должно быть 'Windows-1251' или 'UTF-8'",
                                                                         Filename));


                    // Проверка КА - если программно разрешено
                    if (_gate.GatePrm.inputCheck.checkSignCli)
                        _gate.CheckSignFromClient(streamInput, _gate.GatePrm.signatura.ZKMethodSign, Filename);

                    // Returning here leaves Stream unwritten and IsUfebsProcessed false.
                    if (_gate.Terminate) return;

                    SigEnvelope se_inp = new SigEnvelope();

                    history.record("Создание файла bytesObject для записи тела конверта КА");

                    // The inner document is loaded into memory, and the DocInfo read from it next
                    // describes the payload, not the KA envelope; the headers are filled from
                    // that.
                    se_inp.Object = OutputStreamBytes;
                    se_inp.Load(streamInput);

                    history.record("Получение информации о содержимом конверта КА");
                    // Информация об объекте в  SigEnvelope
                    di = DocInquirer.GetStreamInfo(OutputStreamBytes);

                    history.record("Создание конверта SOAP, заполнение заголовков");

                    SoapEnvelope e = new SoapEnvelope();
                    e.MessageInfo13 = CreateMsgInfo13(di);
                    e.SequenceInfo13 = CreateSeqInfo13();
                    e.DocInfo13 = CreateDocInfo13(di);

                    // Packing comes before encryption; the receiving side reverses this by
                    // decrypting first and unpacking second.
                    byte[] data = PackData(OutputStreamBytes, history);
                    data = CryptData(data, history, di);
                    history.record("Формирование конверта SOAP");
                    se_inp.Object = new MemoryStream(data);
                    e.SigEnvelopeBody = se_inp;
                    e.Save(Stream);
                    PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Сформирован служебный конверт", Filename);

                    PrintLogWithProcessingFile(LogMsgTypes.Details, "CK: MessageID <{0}>, To <{1}>, LegacyTransportFileName <{2}>. Размер <{3}>",
                                                 e.MessageInfo13.MessageID, e.MessageInfo13.To_asString, e.MessageInfo13.LegacyTransportFileName, Stream.Length);
                    IsUfebsProcessed = true;
                }
            );

        }


        private byte[] PackData(MemoryStream stream, HL history)
        {
            byte[] data;
            if (_gate.GatePrm.envelope.UsePack)
            {
                // With packing on, the buffer is sized from the stream length and filled by Read
                // before PackMemory replaces it; without packing, ToArray copies the whole stream.
                data = new byte[stream.Length];
                history.record("Упаковка сообщения в Pack");
                stream.Read(data, 0, data.Length);
                data = RZN.PACKAGE.Packman.PackMemory(data);
                PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Сообщение запаковано", Filename);
            }
            else data = stream.ToArray();
            return data;
        }

        private byte[] CryptData(byte[] data, HL history, DocInfo di)
        {
            if (_gate.GatePrm.envelope.UseCrypt)
            {
                history.record("Определение OID для зашифрования сообщения");
                // The recipient OID defaults to signatura.CryptOID; when a branch list exists and
                // the entry for the document's EDAuthor has a non-empty ToOID, that one is used
                // instead.
                string destination_oid = _gate.GatePrm.signatura.CryptOID;
                if (_gate.GatePrm.inputCheck.BranchInfoList.Count > 0)
                {
                    UarmCfg.BranchInfo bi = _gate.GatePrm.inputCheck.getBranchInfo(di.EDAuthor);
                    if (bi != null && !String.IsNullOrEmpty(bi.ToOID))
                        destination_oid = bi.ToOID;
                }
                PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Шифрование. OID получателя: {1}", Filename, destination_oid);
                data = obveza.Sign.ObvezaSign.Sign.Encode(data, destination_oid);
                PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Сообщение зашифровано", Filename);
            }
            return data;
        }

        private MessageInfo13 CreateMsgInfo13(DocInfo di)
        {
            MessageInfo13 msg_info13 = new MessageInfo13();
            msg_info13.From = _gate.GatePrm.envelope.From;

            // To is resolved the same way: the branch entry for EDAuthor first, then envelope.To
            // when the list is empty, the author has no entry or its To is empty; the trace note
            // on fallback is written only when a list exists.
            string address = null;
            if (_gate.GatePrm.inputCheck.BranchInfoList.Count > 0)
            {
                UarmCfg.BranchInfo bi = _gate.GatePrm.inputCheck.getBranchInfo(di.EDAuthor);
                if (bi != null) address = bi.To;
                if (String.IsNullOrEmpty(address))
                    PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Не удалось определить адрес получателя ЭС (поле To) по списку филиалов", Filename);
            }

            if (String.IsNullOrEmpty(address))
            {
                address = _gate.GatePrm.envelope.To;
            }
            PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: Заголовок СК. Определён адрес получателя ЭС (поле To): " + address, Filename);
            msg_info13.To = msg_info13.To_fromString(address);

            msg_info13.MessageType = _gate.GatePrm.envelope.MessageType;

            // Priority starts at "5". With PriorityFixed the configured value is used; otherwise
            // SystemCode "05" gives "9", "01" or "02" give "8", and any other code keeps "5".
            msg_info13.Priority = "5";


            if (_gate.GatePrm.envelope.PriorityFixed) msg_info13.Priority = _gate.GatePrm.envelope.Priority;
            else
            {
                // Приоритет для ТИ
                if (di.SystemCode == "05") msg_info13.Priority = "9";
                // Приоритет для СОО и подтверждения доставки
                else if (di.SystemCode == "01" || di.SystemCode == "02") msg_info13.Priority = "8";
            }

            // Если обмен через веб-сервис АС СБИС НФО - каждый раз формируется 
            // идентификатор для 13 версии
            if (_gate.GatePrm.envelope.UseAppMsgID)
            {
                msg_info13.AppMessageID = GetGUIDID();
            }
            // MessageID comes from its own GetGUIDID call, separate from the optional AppMessageID
            // one.
            msg_info13.MessageID = GetGUIDID();
            if (_gate.GatePrm.envelope.UseLegacyName) msg_info13.LegacyTransportFileName = Path.GetFileName(Filename);
            // CreateTime uses UTC with a literal T and Z, while the sequence date below uses local
            // time.
            msg_info13.CreateTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            msg_info13.AckRequest = _gate.GatePrm.envelope.UseAckRequest;
            return msg_info13;
        }

        private SequenceInfo13 CreateSeqInfo13()
        {
            // Returns null when UseSequence is off; otherwise the number comes from
            // UarmSeq.GetNextNo keyed by the sender address and is narrowed to int.
            SequenceInfo13 seq_info13 = null;
            if (_gate.GatePrm.envelope.UseSequence)
            {
                seq_info13 = new SequenceInfo13();
                seq_info13.SequenceNumber = (int)UarmSeq.GetNextNo(_gate.GatePrm.envelope.From);
                seq_info13.SequenceDate = DateTime.Now.ToString("yyyy-MM-dd");
            }

            return seq_info13;
        }

        private DocInfo13 CreateDocInfo13(DocInfo di)
        {
            // DocFormat is "1" for every document; the other fields copy the inner document's type
            // name, number, date and author.
            DocInfo13 doc_info13 = new DocInfo13();

            // Делаем из всех документов тип "1"
            doc_info13.DocFormat = "1";

            doc_info13.DocType = di.docTypeName;
            doc_info13.DocNo = di.EDNo;
            doc_info13.DocDate = di.EDDate;
            doc_info13.DocAuthor = di.EDAuthor;

            return doc_info13;
        }

        /// <summary>
        /// Передает обработанный файл в выходной каталог
        /// </summary>
        public void WriteToOut()
        {
            // The path is captured once, so the outgoing item and Back both receive the same name.
            string moveFilename = base.FullFilename;
            new HL("Передача файла " + moveFilename + " в ресурс обработчика для исходящих сообщений",
                    this).
            DoAction(delegate(HL history)
            {
                if (Stream == null) return;
                history.record("Заполнение полей транспортного контейнера");
                AOutcomingMessage items = _gate.MakeItemForOut(moveFilename);
                items.Data = Stream.ToArray();

                // Вариант подкаталога выполняется для каталога. В зависимости от настроек этот вариант совместим с вариантом Выходной ресурс = * ;
                FileSender os = _gate.OutputChannel.Output as FileSender;
                // Only a FileSender output takes OutSubDir; other outputs are sent without a
                // subfolder.
                if (os != null)
                    os.SubFolder = OutSubDir;

                history.record("Помещение сообщения в ресурс для исходящих сообщений обработчика");
                ASendResult sendRes = _gate.OutputChannel.Output.Put(items);
                // Success needs both a processed put and a completed ProcessUfebs; a non-empty Msg
                // on success is logged as a warning instead of the usual details and statistics.
                if (sendRes.Processed && IsUfebsProcessed)
                {
                    history.record("Запись в протокол результатов обработки сообщения");
                    if (!String.IsNullOrEmpty(sendRes?.Msg))
                        PrintLogWithProcessingFile(LogMsgTypes.Warning, "{0}: {1}", Filename, sendRes.Msg);
                    else
                    {
                        PrintLogWithProcessingFile(LogMsgTypes.Details, "{0}: Файл помещен в выходной ресурс ({1})." +
                            sendRes.getIdLogString(),
                               Filename, _gate.OutputChannel.Output.UriSource);
                           var statistics = sendRes.getStatistics();
                           if (statistics != null)
                            PrintLogWithProcessingFile(LogMsgTypes.Trace, "{0}: {1}", FullFilename, statistics);

                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(sendRes?.Msg)) PrintLogWithProcessingFile(LogMsgTypes.Error, "{0}: {1}", Filename, sendRes.Msg);
                    history.record("Восстановление счетчиков в случае неудачной передачи сообщения");
                    // On failure the gate's Back receives the source path and message, and a file
                    // named like the source is deleted from the output resource's local directory.
                    _gate.Back(moveFilename, sendRes.Msg);
                    Uri outUri = new Uri(_gate.OutputChannel.Output.UriSource);
                    File.Delete(Path.Combine(outUri.LocalPath, Filename));
                    return;
                }
                // Only with a non-folder input interface (a temporary copy) is the source file
                // deleted after a successful send.
                if(_gate.InputChannel.InterfaceType != InterfaceType.Folder)
                    DeleteExistFile(FullFilename);            
            });
        }  // End WriteToOut

    }  // End class GateSndProcessingFileInfo
}  // End namespace
