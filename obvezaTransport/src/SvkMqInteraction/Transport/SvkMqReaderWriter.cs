/*
 * Concrete WebSphere MQ reader and writer; each constructor installs an `MqConnector` after the
 * base constructors have set the queue parameters. The writer's `makeData` picks the bytes to
 * send. An `InfoToSvkMessage` is wrapped into a two-record DIME package holding the SOAP envelope
 * and then the data. Any other message is sent as its raw bytes, loaded first from a file when
 * `DataInFile` is set.
 */
using System;
using obveza.Logs;

namespace obveza.Transport.SvkMqInteraction.Transport
{
	/// <summary>
	/// Транспорт для операций чтения из объекта WebSphere MQ
	/// </summary>
	public class SvkMqReader : ASvkMqReader
	{
        public SvkMqReader(string uri, SvkConfig svkPrm, AHostReserveList host_reserve_list)
            : base(uri, svkPrm, host_reserve_list)
		{
			Connector = new MqConnector();
		}
	}

	/// <summary>
	/// Транспорт для операций записи в объект WebSphere MQ
	/// </summary>
	public class SvkMqWriter : ASvkMqWriter
	{
        public SvkMqWriter(string uri, SvkConfig svkPrm, AHostReserveList host_reserve_list)
            : base(uri, svkPrm, host_reserve_list)
		{
			Connector = new MqConnector();
		}

		/// <summary>
		/// создает массив байт из сообщения
		/// </summary>
		/// <param name="item">Данные для записи в файл</param>
		protected override byte[] makeData(AOutcomingMessage item)
		{
			if (item is InfoToSvkMessage)
			{
				return writeInfo(item as InfoToSvkMessage);
			}
            else
            {
                // Пишем указанный файл
                if (item.DataInFile)
	        	{
		        	// `item.Id` serves as the file path, and `item.Data` is overwritten with the
		        	// file's contents, so the message object holds the bytes afterwards.
		        	item.Data = System.IO.File.ReadAllBytes(item.Id);
	        	}

				return item.Data;
            }
		}

		/// <summary>
		/// создает DIME-пакет из конверта и данных сообщения
		/// </summary>
		/// <param name="item">Данные для записи в файл</param>
		protected byte[] writeInfo(InfoToSvkMessage item)
		{
			Ufebs.Envelope.SoapEnvelope soapEnvelope = new Ufebs.Envelope.SoapEnvelope();

			soapEnvelope.MessageInfo13 = new Ufebs.Envelope.MessageInfo13();
			soapEnvelope.MessageInfo13.To_fromString(item.AddrTo);
			soapEnvelope.MessageInfo13.From = item.AddrFrom;
			soapEnvelope.MessageInfo13.MessageType = "2";
			// Format "N" gives 32 hex digits without hyphens. The same ID names both DIME records:
			// the first record uses the ID, the second uses "part_" plus the ID.
			soapEnvelope.MessageInfo13.MessageID = "guid:" + Guid.NewGuid().ToString("N");
			soapEnvelope.MessageInfo13.LegacyTransportFileName = item.Filename;
			soapEnvelope.MessageInfo13.Priority = item.Priority;
			soapEnvelope.MessageInfo13.CreateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ");
			soapEnvelope.MessageInfo13.SendTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ");
			soapEnvelope.MessageInfo13.AckRequest = item.AckRequest;

			try
			{
				using (System.IO.MemoryStream dataStream = new System.IO.MemoryStream())
				{
					Microsoft.Web.Services2.Dime.DimeWriter writer = new Microsoft.Web.Services2.Dime.DimeWriter(dataStream);

					Microsoft.Web.Services2.Dime.DimeRecord record = writer.NewRecord(
						soapEnvelope.MessageInfo13.MessageID, "appllication/dime", Microsoft.Web.Services2.Dime.TypeFormat.MediaType);

					// Each record is closed after its body is written, before the writer starts
					// the next one.
					soapEnvelope.Save(record.BodyStream);
					record.Close();

					// `LastRecord` marks the data record as the final record of the DIME message.
					record = writer.LastRecord("part_" + soapEnvelope.MessageInfo13.MessageID, "appllication/dime", Microsoft.Web.Services2.Dime.TypeFormat.MediaType);
					record.BodyStream.Write(item.Data, 0, item.Data.Length);
					record.Close();

					writer.Close();

					// `GetBuffer` returns the stream's whole internal buffer, which can be longer
					// than what was written, so only `dataStream.Length` bytes are copied.
					byte[] result = new byte[dataStream.Length];
					Array.Copy(dataStream.GetBuffer(), result, dataStream.Length);

					return result;
				}
			}
			catch (Exception e)
			{
				// Only the message text is kept; the original exception type and stack are not
				// passed on.
				throw new SvkTransportException(e.Message);
			}
			finally
			{
				// Runs on both success and failure, closing the envelope's body stream when one
				// was set.
				if (soapEnvelope.StreamBody != null)
					soapEnvelope.StreamBody.Close();
			}
		}
    }
}
