using uarm.Cfg;
using obveza.Transport;

namespace uarm.Gate
{
    public interface IGateChannel
    {
        InterfaceType InterfaceType { get; }

        string Name { get; }

        /// <summary>
        /// Открыть канал.
        /// </summary>
        void open();

        /// <summary>
        /// Закрыть канал.
        /// </summary>
        void close();

        /// <summary>
        /// Запись в протокол точки.
        /// </summary>
        /// <param name="gate_name">Имя точки.</param>
        void writeToLog(string gate_name);
    }


    /// <summary>
    /// IncomeFolder is where received files are written or read; it is combined with item names.
    /// </summary>
    public interface IInputGateChannel : IGateChannel
    {
        /// <summary>
        /// Каталог файлов принятых точкой.
        /// </summary>
        string IncomeFolder { get; }

        /// <summary>
        /// Входной ресурс.
        /// </summary>
        IMessageReceiver Input { get; }
    }


    public interface IOutputGateChannel : IGateChannel
    {
        /// <summary>
        /// Выходной ресурс.
        /// </summary>
        IMessageSender Output { get; }

        /// <summary>
        /// Перезаписывать сообщения с совпадающим именем файла?
        /// </summary>
        bool Overwrite { get; set; }

    }
}
