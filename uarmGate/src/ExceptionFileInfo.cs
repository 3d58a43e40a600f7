using System;
using System.Text;
using obveza.Transport;
using uarm.Common.Tools;

namespace uarm.Gate {
    /// <summary>
    /// Информация об обработанном файле, содержащая причину, в результате которой файл не был запланирован в обработку.
    /// </summary>
    public class ExceptionFileInfo : AProcessingFileInfo
    {
        /// <summary>
        /// The source item whose file was not scheduled for processing.
        /// </summary>
        public SourceItem Item { get; }
        public override sealed string ProcessingInfoId { get; set; }

        /// <summary>
        /// Конструктор, устанавливающий исходный объект и информацию об обработке и причину исключительной ситуации.
        /// </summary>
        /// <param name="item">Исходный объекта.</param>
        /// <param name="exception">Причина возникшей исключительной ситуации.</param>
        public ExceptionFileInfo(SourceItem item, Exception exception, AProcessingFileInfo processingFileInfo)
            : base(null, processingFileInfo.FullFilename) {
            Item = item;
            Exception = exception;
            Id = processingFileInfo.Id;
            ProcessingInfoId = processingFileInfo.ProcessingInfoId;
        }

        /// <summary>
        /// Исключительная ситуация.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Создание текстового представления исключения.
        /// </summary>
        /// <returns>Текст исключительной ситуации.</returns>
        public string MakeErrorString()
        {
            var str = new StringBuilder();
            // Walks the inner-exception chain, writing four lines per level: file name, code,
            // extra message and message.
            var exception = Exception;
            while (exception != null)
            {
                str.AppendLine(Filename);

                var processing_exception = exception as ProcessingException;
                if (processing_exception != null)
                {
                    str.AppendLine(processing_exception.Code);
                    str.AppendLine(processing_exception.AddMessage);
                }
                else
                {
                    // Non-ProcessingException levels use code "0000" and an empty extra line, so
                    // every block keeps the same layout.
                    str.AppendLine(ProcessingExceptionCodes.COMMON_ERROR);
                    str.AppendLine("");
                }

                str.AppendLine(exception.Message);

                exception = exception.InnerException;
            }

            return str.ToString();
        }
    }
}
