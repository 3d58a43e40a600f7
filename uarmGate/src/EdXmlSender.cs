/*
 * Packs an XML document into an enveloped file and sends it to the gate's configured output
 * resource. The constructor checks the envelope sender address and picks that resource from the
 * interface type. Either failure goes to initErrorMessage, which throws unless a subclass
 * overrides showErrorMessage to return true. sendXml builds the file, and sendMessage puts it
 * through a sender from CreateSender and closes the sender afterwards. A refused send is logged as
 * a warning, and the exception it raises is logged again as an error by sendXml before being
 * rethrown.
 */
using System;
using System.IO;
using obveza.Logs;
using obveza.Transport;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Common.UI;
using uarm.Transport;

namespace uarm.Gate {
    /// <summary>
    /// Формирователь и отправитель сообщений, файлов и потоков.
    /// </summary>
    public class EdXmlSender {
        /// <summary>
        /// The interface type selects one branch. Catalog uses OutDir. WebService and WmqClient
        /// need their target set and a FormatMarker without "INFO". Any other case gives null,
        /// which the constructor reports as a missing resource.
        /// </summary>
        private static string getOutputResourceName(UarmCfg.GatePrm gate_config) {
            if ((gate_config.pointInterface.interfaceCOI == InterfaceType.Catalog)
                 && !string.IsNullOrEmpty(gate_config.pointInterface.OutDir))
            {
                return gate_config.pointInterface.OutDir;
            }
            if ((gate_config.pointInterface.interfaceCOI == InterfaceType.WebService)
                 && !string.IsNullOrEmpty(gate_config.SvkParameters.httpServerTo) && !gate_config.SvkParameters.FormatMarker.Contains("INFO"))
            {
                return gate_config.SvkParameters.httpAdrTo();
            }
            if ((gate_config.pointInterface.interfaceCOI == InterfaceType.WmqClient)
                 && !string.IsNullOrEmpty(gate_config.SvkParameters.QueueTo) && !gate_config.SvkParameters.FormatMarker.Contains("INFO"))
            {
                return gate_config.SvkParameters.mqAdrTo();
            }

            return null;
        }

        /// <summary>
        /// Параметры ШЛЮЗа.
        /// </summary>
        private readonly UarmCfg.GatePrm GateParameters = null;
        private readonly string _outResource = null;

        /// <summary>
        /// Конструктор для отправки из шлюза
        /// </summary>
        /// <param name="gate_parameters">Параметры шлюза</param>
        public EdXmlSender(UarmCfg.GatePrm gate_parameters) {
            GateParameters = gate_parameters;

            // When From is empty the output resource is never resolved, so _outResource stays
            // null.
            if (string.IsNullOrEmpty(GateParameters.envelope.From))
                initErrorMessage("Не указан адрес отправителя в настройках служебного конверта.");
            else {

                _outResource = getOutputResourceName(GateParameters);
                if (string.IsNullOrEmpty(_outResource))
                    initErrorMessage("Не существует ресурс для отправки ЭС.");

            }

        }

        /// <summary>
        /// Отображает сообщение об ошибке, зафиксированной при инициализации и выбрасывает исключительную ситуацию.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        protected void initErrorMessage(string message) {
            // Returning true shows the error in a dialog and lets construction finish, possibly
            // with a null _outResource. The base class returns false, so it throws instead.
            if (showErrorMessage(message))
                ErrorBox.Show(message, LogMsgTypes.Error, true);
            else {
                throw new MessageSenderException(message);
            }
        }

        /// <summary>
        /// Показывает сообщение об ошибке, включая ошибки, зафиксированные при инициализации.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        /// <returns></returns>
        protected virtual bool showErrorMessage(string message) {
            return false;
        }

        /// <summary>
        /// Отправка xml-документа.
        /// </summary>
        /// <param name="document">Отправляемый документ.</param>
        public void sendXml(EdXmlEnveloper document) {
            string log_title = "Формирование " + document.getEDType();
            try {

                // The using block disposes the enveloped file only after sendMessage has returned
                // or thrown.
                using (EnvelopedEdXmlFile pack_file = document.makeEnvelopeFile(GateParameters.envelope)) {
                    sendMessage(pack_file.Filename, log_title);
                }
            }
            catch (Exception exception) {
                ObvezaLog.Print(LogMsgTypes.Error, log_title, exception.Message);
                // Rethrows the original exception unchanged after logging it, so callers still see
                // the MessageSenderException or any other error.
                throw;
            }
        }

        /// <summary>
        /// Отправка сообщения.
        /// </summary>
        /// <param name="filename">Имя отправляемого файла.</param>
        /// <param name="log_title">Сообщение, сопровдающее записи в логе.</param>
        private void sendMessage(string filename, string log_title) {
            // Id carries the full path and Filename only its last part. DataInFile tells the
            // sender to read the content from that file.
            var outcoming = new OutcomingMessage {
                Id = filename,
                Filename = Path.GetFileName(filename),
                DataInFile = true,
                Format = GateParameters.SvkParameters.FormatMarker
            };

            IMessageSender sender = CreateSender();
            try {

                ASendResult result = sender.Put(outcoming);
                if (result.Processed) {
                    ObvezaLog.PrintArgs(LogMsgTypes.Info, log_title, "Успешно сформировано сообщение <{0}> и отправлено в ресурс <{1}> ",
                                                                  filename, _outResource);
                }
                else {
                    ObvezaLog.PrintArgs(LogMsgTypes.Warning, log_title, "Cообщение сформировано <{0}>. Ошибка при отправке в ресурс <{1}>. {2} ",
                                                                  filename, _outResource, result.Msg);
                    // A result that is not Processed becomes an exception so that sendXml and its
                    // caller treat it as a failure.
                    throw new MessageSenderException(result.Msg);
                }
            }
            finally {
                // The finally block closes the sender whether Put succeeds, reports failure or
                // throws.
                if (sender != null)
                    sender.Close();
            }
        }

        /// <summary>
        /// Создать получателя сообщения
        /// </summary>
        /// <returns>Получатель сообщений</returns>
        protected virtual IMessageSender CreateSender()
        {
            // Uses the interface type and the resource chosen in the constructor. Subclasses can
            // override this to supply another sender.
            return MessageSourceCreator.CreateSender(GateParameters.pointInterface.interfaceCOI,
                                                     _outResource, GateParameters);
        }
    }
}
