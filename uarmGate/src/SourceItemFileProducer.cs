/*
 * Gives a received item a local file name and, except for file-system inputs, writes its data into
 * the incoming folder. Unlike SourceItemDataReceiver it fetches nothing and checks no data,
 * working on whatever item.Data already holds.
 */
using System.IO;
using obveza.Logs;
using obveza.Transport;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Gate;

namespace uarm.Gate
{
    public class SourceItemFileProducer
    {
        private readonly IInputGateChannel InputChannel;

        public string Filename { get; protected set; }

        public string FullFilename { get; protected set; }


        public SourceItemFileProducer(IInputGateChannel input_channel)
        {
            InputChannel = input_channel;
        }

        /// <summary>
        /// Получить имя и полное имя для записи сообщения в файл.
        /// </summary>
        /// <param name="item">Элемент сообщения.</param>
        public void makeDataFile(SourceItem item)
        {
            new HistoryLevel("Получение данных элемента списка принятых сообщений").DoAction(history =>
            {
                switch (InputChannel.InterfaceType)
                {
                    case InterfaceType.FileSystem:
                        history.record(@"Формирование имени файла принятого сообщения (каталог - " + InputChannel.IncomeFolder +
                                    ", имя файла - " + item.Filename + ")");
                        // A file-system item already sits in the incoming folder, so only its name
                        // is taken and nothing is written.
                        Filename = item.Filename;
                        FullFilename = Path.Combine(InputChannel.IncomeFolder, item.Filename);
                        break;
                    default:
                        history.record("Формирование имени файла для записи принятого сообщения");
                        // Without a file name the bare item Id is used, with no random suffix, as
                        // the input to MakeFolderName.
                        if (string.IsNullOrEmpty(item.Filename))
                            Filename = GateBase.MakeFolderName(item.Id);
                        else
                            Filename = GateBase.MakeFolderName(item.Filename);
                        ObvezaLog.Print(LogMsgTypes.Details, InputChannel.Name, "Сформировано имя файла " + Filename + ".");

                        history.record(
                            "Формирование полного имени файла для записи принятого сообщения (каталог - " + InputChannel.IncomeFolder +
                            ", имя файла - " + Filename + ")");
                        FullFilename = Path.Combine(InputChannel.IncomeFolder, Filename);

                        history.record("Запись принятого сообщения в файл " + FullFilename);
                        // item.Data must be non-null, because File.WriteAllBytes throws on null;
                        // an existing file of that name is overwritten, and an empty array writes
                        // a zero-length file.
                        File.WriteAllBytes(FullFilename, item.Data);
                        break;
                }
            });
        }
    }
}
