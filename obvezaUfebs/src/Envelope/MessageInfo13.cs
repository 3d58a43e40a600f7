/*
 * Holds the MessageInfo header block: recipients, sender, message identifiers, type, priority and
 * timestamps, all kept as strings except the nullable AckRequest flag. Save writes the block in
 * the props13 namespace in a fixed element order. Load accepts the block in either the props or
 * the props13 namespace and fills properties by element name. To_asString and To_fromString
 * convert the To list to and from one delimited string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using obveza.Ufebs.Serialization;

namespace obveza.Ufebs.Envelope
{
    public class MessageInfo13
    {
        /// <summary>
        /// MessageType and Priority default to "-1", so an unset value is still written as an
        /// element by Save.
        /// </summary>
        public string MessageType { set; get; } = "-1";
        public string Priority { set; get; } = "-1";
        public string From { set; get; }
        public string MessageID { set; get; }
        public string AppMessageID { set; get; }
        public string LegacyTransportFileName { set; get; }
        public string CreateTime { set; get; }
        public string SendTime { set; get; }
        public string ReceiveTime { set; get; }
        public string AcceptTime { set; get; }
        public string CorrelationMessageID { set; get; }
        /// <summary>
        /// The flag is nullable so that Save can leave AckRequest out when it was never set and
        /// still write an explicit false.
        /// </summary>
        public Boolean? AckRequest { set; get; }

        /// <summary>
        /// Save enumerates this list directly, so it has to be assigned, possibly empty, before
        /// saving. Load creates it when it meets the first To element.
        /// </summary>
        public List<string> To { set; get; }
        public string To_asString
        {
            get
            {
                // Recipients are joined with "; " and the trailing semicolons and spaces are
                // trimmed, so ["A","B"] gives "A; B". A null or empty list gives an empty string.
                StringBuilder sb = new StringBuilder(String.Empty);
                if (To != null)
                {
                    foreach (string str in To)
                    {
                        sb.Append(str + "; ");
                    }
                }
                return sb.ToString().TrimEnd("; ".ToCharArray());
            }
        }

        public List<string> To_fromString(string strTo)
        {
            // To is always replaced with a fresh list, never appended to, and that list is also
            // returned.
            To = new List<string>();
            if (!String.IsNullOrEmpty(strTo))
            {
                // The input is split on semicolon, comma and space, and empty pieces are dropped,
                // so "A; B,C" gives [A, B, C]. A recipient therefore cannot contain a space, and
                // null or empty input yields an empty list, not null.
                foreach (string str in strTo.Split(";, ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    To.Add(str.Trim());
                }
            }
            return To;
        }

        public string ReceivedOnExternalMedium {set;get;}
        public string PDI { set; get; }

        internal void Save(XmlWriter xw)
        {
            xw.WriteStartElement("props", "MessageInfo", BaseEDSerializer.NSManager.LookupNamespace("props13"));

            // One To element is written per recipient, ahead of From.
            foreach (string str in To)
            {
                xw.WriteElementString("props", "To", null, str);
            }
            // From and MessageID are written even when null. The optional fields below are skipped
            // entirely when null.
            xw.WriteElementString("props", "From", null, From);
            if (AppMessageID != null)
                xw.WriteElementString("props", "AppMessageID", null, AppMessageID);
            xw.WriteElementString("props", "MessageID", null, MessageID);
            if (CorrelationMessageID != null)
                xw.WriteElementString("props", "CorrelationMessageID", null, CorrelationMessageID);
            // Both values are strings, so they are written exactly as stored, including the "-1"
            // default.
            xw.WriteElementString("props", "MessageType", null, MessageType.ToString());
            xw.WriteElementString("props", "Priority", null, Priority.ToString());
            if (LegacyTransportFileName != null)
                xw.WriteElementString("props", "LegacyTransportFileName", null, LegacyTransportFileName);
            if (CreateTime != null)
                xw.WriteElementString("props", "CreateTime", null, CreateTime);
            if (SendTime != null)
                xw.WriteElementString("props", "SendTime", null, SendTime);
            if (ReceiveTime != null)
                xw.WriteElementString("props", "ReceiveTime", null, ReceiveTime);
            if (AcceptTime != null)
                xw.WriteElementString("props", "AcceptTime", null, AcceptTime);
            if (AckRequest != null)
                xw.WriteElementString("props", "AckRequest", null, AckRequest.ToString().ToLower());

            if (ReceivedOnExternalMedium != null)
                xw.WriteElementString("props", "ReceivedOnExternalMedium", null, ReceivedOnExternalMedium);
            if (PDI != null)
                xw.WriteElementString("props", "PDI", null, PDI);

            xw.WriteEndElement(); //MessageInfo
        }

        internal object Load(XmlReader xr)
        {
            // The && binds tighter than ||, so the two namespace comparisons form one test. The
            // method throws if the node is not an element, is not named MessageInfo, or matches
            // neither namespace.
            if (xr.NodeType != XmlNodeType.Element || xr.LocalName != "MessageInfo" ||
                xr.NamespaceURI != BaseEDSerializer.NSManager.LookupNamespace("props13") && xr.NamespaceURI != BaseEDSerializer.NSManager.LookupNamespace("props"))
                throw new ESerializerException("MessageInfo");
            do
            {
                // Child elements are matched by local name only, whatever their namespace.
                if (xr.NodeType == XmlNodeType.Element)
                {
                    switch (xr.LocalName)
                    {
                        case "To":
                            // Repeated To elements accumulate in order. A list already present
                            // from To_fromString or an earlier load is appended to rather than
                            // replaced.
                            if (To == null) To = new List<string>();
                            To.Add(xr.ReadString());
                            break;
                        case "From":
                            From = xr.ReadString();
                            break;
                        case "MessageType":
                            MessageType = xr.ReadString();
                            break;
                        case "Priority":
                            Priority = xr.ReadString();
                            break;
                        case "MessageID":
                            MessageID = xr.ReadString();
                            break;
                        case "AppMessageID":
                            AppMessageID = xr.ReadString();
                            break;
                        case "CorrelationMessageID":
                            CorrelationMessageID = xr.ReadString();
                            break;
                        case "LegacyTransportFileName":
                            LegacyTransportFileName = xr.ReadString();
                            break;
                        case "CreateTime":
                            CreateTime = xr.ReadString();
                            break;
                        case "SendTime":
                            SendTime = xr.ReadString();
                            break;
                        case "ReceiveTime":
                            ReceiveTime = xr.ReadString();
                            break;
                        case "AcceptTime":
                            AcceptTime = xr.ReadString();
                            break;
                        case "AckRequest":
                            // Convert.ToBoolean accepts "true" or "false" in any case and throws a
                            // FormatException on other text such as "1".
                            AckRequest = Convert.ToBoolean(xr.ReadString());
                            break;
                        case "ReceivedOnExternalMedium":
                            ReceivedOnExternalMedium = xr.ReadString();
                            break;
                        case "PDI":
                            PDI = xr.ReadString();
                            break;
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.LocalName == "MessageInfo")
                    break;
            }
            while (xr.Read());
            return this;
        }
    }
}
