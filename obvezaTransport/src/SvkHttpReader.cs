/*
 * Reads messages over HTTP by appending a Method query parameter to the current base URI: List to
 * browse, Download to fetch a given message or the next one, and Delete to remove one. BrowseAll
 * and ReadFirst go through doReconnectableRequest, so a failure can move them to a reserve host.
 * Read and Delete send a single request on the current host. A browse response is an XML list in
 * which each MessageItem becomes a SourceItem with id, format and file name. Downloaded bodies are
 * gathered into a byte array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using obveza.Logs;

namespace obveza.Transport
{
	public class SvkHttpReader : SvkHttpTransport, IReader
	{
		public SvkHttpReader(string pUri, SvkConfig svk_config, HttpUrlReserveList host_reserve_list = null)
			: base(pUri, svk_config, host_reserve_list)
		{
		}

		public List<SourceItem> BrowseAll()
		{
			List<SourceItem> sources = new List<SourceItem>();
			doReconnectableRequest("SvkHttpReader.browseAll", () =>
			{
				// Every listing request carries Count=50. BaseUri is read again on each attempt,
				// so a retry after a host switch goes to the new host.
				using (var response = new BrowseMessagesWebRequest(WebRequestMaker, new Uri(BaseUri?.ToString() + "?Method=List&Count=50")).execute())
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						sources = processGoodResponse(response);
					}
					else if (response.StatusCode != HttpStatusCode.NoContent)
					{
						ObvezaLog.Print(LogMsgTypes.error, "browseAll", string.Format(Properties.Resources.trnsHTTPRequestError, response.StatusCode));
						return false;
					}
					return true;
				}
			});
			return sources;
		}

		private List<SourceItem> processGoodResponse(IHttpWebResponse response)
		{
			var sources = new List<SourceItem>();
			var message = "";
			using (var reader = new StreamReader(response.getResponseStream()))
			{
				message = reader.ReadToEnd();
			}
			var nameTable = new NameTable();
			var nsManager = new XmlNamespaceManager(nameTable);
			// Items are matched in the msglist namespace, so elements with the same local name in
			// another namespace are skipped.
			nsManager.AddNamespace("msglist", "urn:cbr-ru:msg:list:v1.0");
			var document = new XmlDocument();
			// With no resolver set, LoadXml does not fetch external DTDs or entities.
			document.XmlResolver = null;
			document.LoadXml(message);
			// Selects the MessageItem children of the root element, whatever the root element is
			// called.
			var items = document.SelectNodes("*/msglist:MessageItem", nsManager);
			foreach (XmlNode node in items)
			{
				if (node.OuterXml != null)
				{
					var message_source = new SourceItem();
					// The outer XML of each item is parsed again, element by element, by the
					// protected Read overload.
					Read(message_source, node.OuterXml);
					sources.Add(message_source);
				}
			}
			return sources;
		}

		public SourceItem ReadFirst(GetMessageDataResult result)
		{
			if (result == null) throw new ArgumentNullException("result");

			// Timing starts before the first attempt, so TimeOfOperation also counts time spent on
			// hosts that failed.
			var startTime = DateTime.Now;
			SourceItem item = null;
			doReconnectableRequest("SvkHttpReader.readFirst", () =>
			{
				using (var response = new ReadMessageWebRequest(WebRequestMaker, new Uri(BaseUri?.ToString() + "?Method=Download")).execute())
				{
					item = parseReadFirstResponse(response);

					result.TimeOfOperation = DateTime.Now - startTime;
					// Both 200 and 204 count as success; on 204 the returned item stays null.
					return response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NoContent;
				}
			});
			return item;
		}

		private SourceItem parseReadFirstResponse(IHttpWebResponse response)
		{
			SourceItem item = null;
			if (response.StatusCode == HttpStatusCode.OK)
			{
				item = new SourceItem();
				var header = response.Headers.Get("LegacyTransport-FileName");
				if (!string.IsNullOrEmpty(header))
				{
					// As in Read, reverses the Base64 UTF-8 encoding used when sending.
					item.Filename = Encoding.UTF8.GetString(Convert.FromBase64String(header));
				}
				// The format is taken from the Content-Type text, and "info" is checked before
				// "xmlepd". E.g. application/xmlepd gives XMLEPD, while any other type leaves
				// Format unset.
				var contentTypeFragment = response.Headers.Get("Content-Type")?.ToLower();
				if (!string.IsNullOrEmpty(contentTypeFragment))
				{
					if (contentTypeFragment.Contains("info"))
					{
						item.Format = "INFO";
					}
					else if (contentTypeFragment.Contains("xmlepd"))
					{
						item.Format = "XMLEPD";
					}
				}
				var instanceId = response.Headers.Get("InstanceID");
				if (!string.IsNullOrEmpty(instanceId))
				{
					item.Id = instanceId;
				}
				item.Data = readItemData(response);
			}
			else
			{
				if (response.StatusCode != HttpStatusCode.NoContent)
				{
					ObvezaLog.Print(LogMsgTypes.error, "read", string.Format(Properties.Resources.trnsHTTPRequestError, response.StatusCode));
				}
			}
			return item;
		}

		public bool Read(SourceItem item, GetMessageDataResult result)
		{
			if (item == null) throw new ArgumentNullException("item");

			var startTime = DateTime.Now;
			// Read sends one request on the current host without switching hosts, so a
			// WebException goes straight to the caller.
			using (var response = new ReadMessageWebRequest(WebRequestMaker, new Uri(BaseUri?.ToString() + "?Method=Download&InstanceID=" + item.Id)).execute())
			{
				if (response.StatusCode == HttpStatusCode.OK)
				{
					// A file name already taken from the browse listing is kept; the header is
					// used only when no name is set.
					if (string.IsNullOrEmpty(item.Filename))
					{
						var original_filename = response.Headers.Get("LegacyTransport-FileName");
						if (!string.IsNullOrEmpty(original_filename))
						{
							item.Filename = Encoding.UTF8.GetString(Convert.FromBase64String(original_filename));
						}
					}
					item.Data = readItemData(response);
				}
				else
				{
					ObvezaLog.Print(LogMsgTypes.error, "read", string.Format(Properties.Resources.trnsHTTPRequestError, response.StatusCode));
				}

				result.TimeOfOperation = DateTime.Now - startTime;
				return response.StatusCode == HttpStatusCode.OK;
			}
		}

		private byte[] readItemData(IHttpWebResponse response)
		{
			byte[] result = null;
			using (Stream resStream = response.getResponseStream())
			{
				var totReaden = 0;
				MemoryStream memBuff;
				// When the length is known, the memory stream is sized to it in advance;
				// HttpWebResponse reports -1 when no Content-Length is sent. Chunks of up to 2048
				// bytes are read until Read returns 0, so the body is read to its end whatever the
				// header says.
				if (response.ContentLength > 0)
				{
					memBuff = new MemoryStream((int)response.ContentLength);
				}
				else
				{
					memBuff = new MemoryStream();
				}
				var buffer = new byte[2048];
				while (true)
				{
					var count = resStream.Read(buffer, 0, 2048);
					if (count == 0)
					{
						break;
					}
					memBuff.Write(buffer, 0, count);
					totReaden += count;
				}
				// The buffered bytes are copied into an array exactly as long as the data read.
				result = new byte[memBuff.Length];
				memBuff.Seek(0, SeekOrigin.Begin);
				memBuff.Read(result, 0, (int)memBuff.Length);
			}

			return result;
		}

		public bool Delete(SourceItem item)
		{
			// Sends one request on the current host, and only 200 counts as success.
			using (var response = new DeleteMessageWebRequest(WebRequestMaker, new Uri(BaseUri?.ToString() + "?Method=Delete&InstanceID=" + item.Id)).execute())
			{
				if (response.StatusCode == HttpStatusCode.OK)
				{
					return true;
				}
				ObvezaLog.Print(LogMsgTypes.error, "delete", string.Format(Properties.Resources.trnsHTTPRequestError, response.StatusCode));
				return false;
			}
		}

		/// <summary>
		/// Walks every node of the fragment, and ReadString takes the trimmed text of each matching
		/// element. A field missing from the fragment leaves that property unchanged. The file name
		/// is used as written here, with no Base64 decoding.
		/// </summary>
		protected void Read(SourceItem item, string XmlNodeFragment)
		{
			using (var tr = new XmlTextReader(XmlNodeFragment, XmlNodeType.Element, null))
			{
				while (tr.Read())
				{
					if (tr.LocalName == "InstanceID")
					{
						item.Id = tr.ReadString().Trim();
					}
					if (tr.LocalName == "MessageFormat")
					{
						item.Format = tr.ReadString().Trim();
					}
					if (tr.LocalName == "LegacyTransportFileName")
					{
						item.Filename = tr.ReadString().Trim();
					}
				}
			}
		}
	}
}
