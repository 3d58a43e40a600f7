/*
 * Turns an item from the input channel's received list into a local file name and, for buffered
 * remote inputs, writes the item's data to the incoming folder. GetDataFile picks the path by
 * interface type and returns whether a usable file results, with a separate flag for data that
 * could not be read. TryWriteDataToFile runs the fetch checks, the optional deletion of empty
 * items and the write. Filename and FullFilename keep their last values when a call sets nothing.
 */
using System.IO;
using obveza.Logs;
using obveza.Transport;
using uarm.Cfg;
using uarm.Common;
using uarm.Gate;
using uarm.Gate.Helpers;

namespace uarm.Gate
{
    public class SourceItemDataReceiver
    {
        private readonly IInputGateChannel InputChannel;
        private readonly bool DeleteEmptyIncomingMessages;

        public string Filename { get; protected set; }
        public string FullFilename { get; protected set; }


        public SourceItemDataReceiver(IInputGateChannel input_channel, bool delete_empty_incoming_messages)
        {
            InputChannel = input_channel;
            DeleteEmptyIncomingMessages = delete_empty_incoming_messages;
        }


        /// <summary>
        /// Returns false with isProcessed true when the item had no data or an empty block, and
        /// false with isProcessed false when the data read failed; the Common interface returns
        /// true without setting any name.
        /// </summary>
        public bool GetDataFile(SourceItem item, out bool isProcessed)
        {
            bool tempIsProcessed = true;
            bool dataResult = false;
            new Common.Tools.HistoryLevel("Получение данных элемента списка принятых сообщений").DoAction(history =>
            {
                switch (InputChannel.InterfaceType)
                {
                    case InterfaceType.FileSystem:
                        history.record(@"Формирование имени файла принятого сообщения (каталог - " + InputChannel.IncomeFolder +
                                       ", имя файла - " + item.Filename + ")");
                        Filename = item.Filename;
                        FullFilename = Path.Combine(InputChannel.IncomeFolder, item.Filename);
                        break;
                    case InterfaceType.Common:
                        break;
                    default:
                        ObvezaLog.Print(LogMsgTypes.Information, InputChannel.Name, @"Прием сообщения с ID " + item.Id);
                        history.record(@"Загрузка данных элемента (Id - " + item.Id + ")");
                        // This branch requires the input to implement IBufferedMessageReceiver;
                        // otherwise the as-cast gives null and the call throws.
                        GetMessageDataResult result = ((InputChannel.Input as IBufferedMessageReceiver)).getData(item);

                        if (!TryWriteDataToFile(item, history, result, ref tempIsProcessed))
                        {
                            // Leaves the action before dataResult is set, so GetDataFile returns
                            // false.
                            return;
                        }

                        break;
                }

                dataResult = true;
            });

            isProcessed = tempIsProcessed;
            return dataResult;
        }

        private bool TryWriteDataToFile(SourceItem item, Common.Tools.HistoryLevel history, GetMessageDataResult result, ref bool tempIsProcessed)
        {
            //проверка на null
            if (item.Data == null)
            {
                // Checked before DataRead: an item with no data block is deleted from the server,
                // and tempIsProcessed stays true.
                ObvezaLog.Print(LogMsgTypes.Warning, InputChannel.Name, "Данные для " + item.Id + @" недоступны.");
                history.record("Удаление с сервера элемента с пустым блоком данных (Id - " + item.Id + ")");
                InputChannel.Input.Delete(item);
                return false;
            }

            if (!result.DataRead)
            {
                // A failed read does not delete the item and is the only case that reports it as
                // not processed.
                tempIsProcessed = false;
                return false;
            }

            history.record("Запись в протокол характеристик принятого блока данных");
            ObvezaLog.PrintArgs(LogMsgTypes.Details, InputChannel.Name, "Принято: ID {0}. Размер {1}. Время {2}. Скорость {3}.", item.Id,
                item.Data.Length, result.TimeOfOperation, Connection.CalculateSpeed(item.Data.Length, result.TimeOfOperation));

            //обработка пустого блока данных
            if (item.Data.Length == 0)
            {
                // Zero-length items are never written; they are removed from the server only when
                // that option is on.
                if (DeleteEmptyIncomingMessages)
                {
                    history.record("Удаление с сервера элемента c блоком данных нулевой длины");
                    InputChannel.Input.Delete(item);
                }

                return false;
            }

            history.record("Формирование имени файла для записи принятого сообщения");
            if (string.IsNullOrEmpty(item.Filename))
            {
                // Without a file name, the item Id plus a random name without extension is used;
                // for Id 42 and random name ab12cd34.xyz the input to MakeFolderName is
                // 42_ab12cd34.
                string rnd = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                Filename = GateBase.MakeFolderName(item.Id + "_" + rnd);
            }
            else
                Filename = GateBase.MakeFolderName(item.Filename);

            ObvezaLog.Print(LogMsgTypes.Details, InputChannel.Name, "Сформировано имя файла " + Filename + ".");

            history.record("Формирование полного имени файла для записи принятого сообщения (каталог - " + InputChannel.IncomeFolder + ", имя файла - " + Filename + ")");
            FullFilename = Path.Combine(InputChannel.IncomeFolder, Filename);

            history.record("Запись принятого сообщения в файл " + FullFilename);
            // File.WriteAllBytes creates the file or overwrites one of the same name.
            File.WriteAllBytes(FullFilename, item.Data);
            return true;
        }
    }
}
