/*
 * Maps electronic documents and their nested blocks to and from XML through a shared
 * BaseEDSerializer, whose Writer, Reader and NSMan every Save and Load use. Each Save writes one
 * element in the namespace bound to the "ed" prefix; the signature goes to "dsig". Each Load
 * expects the reader already on its start element and throws ESerializerException otherwise. It
 * then fills the object from attributes and child elements and returns itself. Composite blocks
 * load children by switching on the child's local name and handing the same reader to that child's
 * Load. Esid drives whole-document round-tripping through overridable hooks, and ED adds an
 * optional base64 signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using obveza.Ufebs.Serialization;
using obveza.Ufebs.Enums;

namespace obveza.Ufebs
{
	/// <summary>
	/// Reference to a document by number, date and author, written as an attribute-only element.
	/// Its element name defaults to EDRefID but can be set per instance, so the same shape serves
	/// other element names.
	/// </summary>
	public class EDRefID: ISerialize
    {
		public string EDNo { get; set; }
		public string EDDate { get; set; }
		public string EDAuthor { get; set; }
		public string EDReceiver { get; set; }

		/// <summary>
		/// Element local name used by both Save and Load; subclasses such as InitialED replace it
		/// in their constructors.
		/// </summary>
		protected string elementName = "EDRefID";

		public EDRefID()
        {}
		public EDRefID(string pElementName)
        {
			elementName = pElementName;
		}
		
		/// <summary>
		/// Writes EDNo, EDDate and EDAuthor unconditionally but EDReceiver only when it is not
		/// null, so a reference without a receiver round-trips without that attribute.
		/// </summary>
		public virtual void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement(elementName, sr.NSMan.LookupNamespace("ed"));

			sr.Writer.WriteAttributeString("EDNo", EDNo);
			sr.Writer.WriteAttributeString("EDDate", EDDate);
			sr.Writer.WriteAttributeString("EDAuthor", EDAuthor);
			if (EDReceiver != null) sr.Writer.WriteAttributeString("EDReceiver", EDReceiver);

			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Requires the reader on the start tag of elementName in the ed namespace; missing
		/// attributes come back as null. For a non-empty element it reads forward to the matching
		/// end tag, so the reader ends on that end tag or on the self-closing start tag. The
		/// caller's next Read then moves past the whole block.
		/// </summary>
		public virtual object Load(BaseEDSerializer sr)
		{
			if (sr.Reader.NodeType == XmlNodeType.Element &&
				sr.Reader.LocalName == elementName &&
				sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
			{
                EDNo = sr.Reader.GetAttribute("EDNo");
				EDDate = sr.Reader.GetAttribute("EDDate");
				EDAuthor = sr.Reader.GetAttribute("EDAuthor");
				EDReceiver = sr.Reader.GetAttribute("EDReceiver");
			}
			else
            {
				throw new ESerializerException(elementName);
			}

			if (!sr.Reader.IsEmptyElement)
			{
				while (sr.Reader.Read())
				{
					if (sr.Reader.NodeType == XmlNodeType.EndElement &&
						sr.Reader.LocalName  == elementName &&
						sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"))
						break;
				}
			}

			return this;
		}
        /// <summary>
        /// Copies all four attributes and the element name into a new EDRefID; the result is always
        /// of the base type, even when called on a subclass.
        /// </summary>
        public object Clone()
        {
            EDRefID ed = new EDRefID();
            ed.EDNo = EDNo;
            ed.EDDate = EDDate;
            ed.EDAuthor = EDAuthor;
            ed.EDReceiver = EDReceiver;
            ed.elementName = elementName;

            return ed;
        }
	}

	/// <summary>
	/// Common base of documents. It holds the document type, which Esid uses as the root element
	/// name, and an optional signature value ZK stored as raw bytes.
	/// </summary>
	public class ED: EDRefID
	{
        public DocTypes edType { get; set; }

        public byte[] ZK { get; set; }

		/// <summary>
		/// Writes only the dsig:SigValue element with ZK base64-encoded, or nothing when ZK is
		/// null. It does not write the EDRefID element, so Esid calls it between its attributes and
		/// child elements to place the signature inside the document root.
		/// </summary>
		public override void Save(BaseEDSerializer sr)
		{
			if (ZK != null)
			{
				sr.Writer.WriteStartElement("dsig", "SigValue", sr.NSMan.LookupNamespace("dsig"));
				sr.Writer.WriteBase64(ZK, 0, ZK.Length);
				sr.Writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Reads the text of a dsig:SigValue element and base64-decodes it into ZK; malformed
		/// base64 raises FormatException from Convert. Esid.Load calls it when it meets that
		/// element.
		/// </summary>
		public override object Load(BaseEDSerializer sr)
		{
			if (sr.Reader.NodeType == XmlNodeType.Element &&
				sr.Reader.LocalName  == "SigValue" &&
				sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("dsig"))
			{
				string strZK = sr.Reader.ReadString();
				ZK = Convert.FromBase64String(strZK);
			}
			else
            {
				throw new ESerializerException(GetType().Name);
			}

			return this;
		}
		
		/// <summary>
		/// Decodes base64 text to bytes, then to a string, choosing the encoding from the XML
		/// declaration inside those bytes (UTF-8 when absent or unreadable). ToArray returns the
		/// whole buffer regardless of where the encoding probe leaves the position.
		/// </summary>
		public string FromBase64ToString(string str)
		{
			byte[] arrResult = Convert.FromBase64String(str);
			MemoryStream ms = new MemoryStream(arrResult);
			
			return BaseDocInquirer.GetStreamEncoding(ms).GetString(ms.ToArray());
		}
	}

	/// <summary>
	/// Template for a full document element. Save and Load fix the root framing and signature
	/// handling, while subclasses fill in the attribute, child-element and clear hooks.
	/// </summary>
	public class Esid: ED
    {
		/// <summary>
		/// The root element name is edType.ToString(), so edType must be set before saving.
		/// Attributes must come before the signature and child elements, because an XmlWriter
		/// rejects attributes once element content has started.
		/// </summary>
		public override void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", edType.ToString(), sr.NSMan.LookupNamespace("ed"));

			writeAttributes(sr);
			base.Save(sr);
			writeElements(sr);

			sr.Writer.WriteEndElement();
		}
        /// <summary>
        /// Checks the node type and local name against edType but not the namespace. Attributes are
        /// read first, and clear() then resets collected children so a reused instance does not
        /// accumulate them. After that, each child element start goes to readElement until the end
        /// tag named after edType.
        /// </summary>
        public override object Load(BaseEDSerializer sr)
        {
            if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != edType.ToString())
                throw new ESerializerException(edType.ToString());

			readAttributes(sr);
            clear();
            if (!sr.Reader.IsEmptyElement)
            {
                while (sr.Reader.Read())
                {
                    if (sr.Reader.NodeType == XmlNodeType.Element)
                    {
                        // The signature is loaded by ED.Load, and readElement still runs in the
                        // same iteration, so overrides must check the reader's current node rather
                        // than assume a fresh start tag.
                        if (sr.Reader.LocalName == "SigValue" && sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("dsig"))
                            base.Load(sr);

                        readElement(sr);
                    }

                    if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == edType.ToString())
                        break;
                }
            }

            return this;
        }

		/// <summary>
		/// Hook run once per Load, after attributes and before children; the base has nothing to
		/// reset.
		/// </summary>
		protected virtual void clear()
        { }

		/// <summary>
		/// Reads the three identifying attributes only; EDReceiver is not read or written on the
		/// document root here.
		/// </summary>
		protected virtual void readAttributes(BaseEDSerializer sr)
		{
			EDNo = sr.Reader.GetAttribute("EDNo");
			EDDate = sr.Reader.GetAttribute("EDDate");
			EDAuthor = sr.Reader.GetAttribute("EDAuthor");
		}
		protected virtual void writeAttributes(BaseEDSerializer sr)
		{
			sr.Writer.WriteAttributeString("EDNo", EDNo);
			sr.Writer.WriteAttributeString("EDDate", EDDate);
			sr.Writer.WriteAttributeString("EDAuthor", EDAuthor);
		}

		/// <summary>
		/// Hook called for every child element start met by Load; the base ignores them.
		/// </summary>
		protected virtual void readElement(BaseEDSerializer sr)
        { }

		protected virtual void writeElements(BaseEDSerializer sr)
        { }
	}


	/// <summary>
	/// Document carrying a list of nested ED items; clear empties Items at the start of each Load.
	/// </summary>
	public class Packet : Esid
    {
        protected override void clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// Starts as an empty list, so clear and callers see no null unless the property is
        /// reassigned.
        /// </summary>
        public List<ED> Items { get; set; } = new List<ED>();
	}

	/// <summary>
	/// Document reference serialised under the element name InitialED instead of EDRefID.
	/// </summary>
	public class InitialED: EDRefID
    {
		public InitialED()
		{
			elementName = "InitialED";
		}
	}


	/// <summary>
	/// Settlement constraint holding either a session identifier or a settlement time, treated as
	/// alternatives.
	/// </summary>
	public class SettleNotEarlier : ISerialize
	{
		public string SessionID { get; set; }

        public string SettlementTime { get; set; }


		/// <summary>
		/// Writes SessionID when set, otherwise SettlementTime when set, otherwise an empty
		/// element. The children pass a null namespace, so their namespace comes from the ed prefix
		/// already in scope.
		/// </summary>
		public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", "SettleNotEarlier", sr.NSMan.LookupNamespace("ed"));

            if (SessionID != null)
                sr.Writer.WriteElementString("ed", "SessionID", null, SessionID);
            else if (SettlementTime != null)
                sr.Writer.WriteElementString("ed", "SettlementTime", null, SettlementTime);

            sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Each recognised child overwrites one field and nulls the other, so whichever of
		/// SessionID or SettlementTime is read last wins, matching the either-or rule of Save.
		/// Unknown children are skipped, and the loop stops at the SettleNotEarlier end tag.
		/// </summary>
		public object Load(BaseEDSerializer sr)
        {
			if (BaseEDSerializer.PreCheckElement(sr, "SettleNotEarlier"))
			{
				if (!sr.Reader.IsEmptyElement)
				{
					while (sr.Reader.Read())
					{
						if (sr.Reader.NodeType == XmlNodeType.Element)
						{
							switch (sr.Reader.LocalName)
							{
								case "SessionID":
									SessionID = sr.Reader.ReadString();
                                    SettlementTime = null;
									break;
								case "SettlementTime":
									SettlementTime = sr.Reader.ReadString();
                                    SessionID = null;
									break;
							}
						}
						else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "SettleNotEarlier")
							break;
					}
				}
			}
			else
				throw new ESerializerException(GetType().Name);

			return this;
		}
	}

	/// <summary>
	/// Settlement deadline with a single SettlementTime child, written on every Save.
	/// </summary>
	public class SettleNotLater : ISerialize
	{
        public string SettlementTime { get; set; }
		
		public void Save(BaseEDSerializer sr)
		{
            sr.Writer.WriteStartElement("ed", "SettleNotLater", sr.NSMan.LookupNamespace("ed"));

            sr.Writer.WriteElementString("ed", "SettlementTime", null, SettlementTime);

			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Reads the SettlementTime text whenever PreCheckElement accepts the current node, and
		/// stops at the SettleNotLater end tag. A missing child leaves SettlementTime unchanged.
		/// </summary>
		public object Load(BaseEDSerializer sr)
        {
			if (BaseEDSerializer.PreCheckElement(sr, "SettleNotLater"))
			{
				if (!sr.Reader.IsEmptyElement)
				{
					while (sr.Reader.Read())
					{
						if (BaseEDSerializer.PreCheckElement(sr, "SettlementTime"))
							SettlementTime = sr.Reader.ReadString();
						else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "SettleNotLater")
							break;

					}
				}
			}
            else
                throw new ESerializerException(GetType().Name);

            return this;
		}
	}

	/// <summary>
	/// Processing options: three optional attributes plus an optional nested Session block.
	/// </summary>
	public class ProcessingDetails : ISerialize
	{
		public string BusinessScenario { get; set; }
		
		public string DebitDate { get; set; }
		
		public string CreditDate { get; set; }
		
		public Session Session { get; set; }

		/// <summary>
		/// Null attributes and a null Session are omitted from the output.
		/// </summary>
		public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", "ProcessingDetails", sr.NSMan.LookupNamespace("ed"));

			if (BusinessScenario != null) sr.Writer.WriteAttributeString("BusinessScenario", BusinessScenario);
			if (DebitDate != null) sr.Writer.WriteAttributeString("DebitDate", DebitDate);
			if (CreditDate != null) sr.Writer.WriteAttributeString("CreditDate", CreditDate);
			if (Session != null) Session.Save(sr);

			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Reads the attributes from the start tag, then creates a new Session for each Session
		/// child; if there are several, the last one replaces the others.
		/// </summary>
		public object Load(BaseEDSerializer sr)
		{
			if (BaseEDSerializer.PreCheckElement(sr, "ProcessingDetails"))
			{
				BusinessScenario = sr.Reader.GetAttribute("BusinessScenario");
				DebitDate = sr.Reader.GetAttribute("DebitDate");
				CreditDate = sr.Reader.GetAttribute("CreditDate");

				if (!sr.Reader.IsEmptyElement)
				{
					while (sr.Reader.Read())
					{
						if (BaseEDSerializer.PreCheckElement(sr, "Session"))
						{
                            Session = new Session();
							Session.Load(sr);
						}
						else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "ProcessingDetails")
							break;
					}
				}
			}
			else
				throw new ESerializerException(GetType().Name);
			
			return this;
		}
	}

	/// <summary>
	/// Time interval stored as two attributes on an element with no children.
	/// </summary>
	public class TimeFromTo : ISerialize
	{
		public string TimeFrom { get; set; }

		public string TimeTo { get; set; }

		public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", "TimeFromTo", sr.NSMan.LookupNamespace("ed"));

            sr.Writer.WriteAttributeString("TimeFrom", TimeFrom);
            sr.Writer.WriteAttributeString("TimeTo", TimeTo);

			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Reads only the attributes and leaves the reader on the start tag for the caller's loop
		/// to continue; the namespace is not checked.
		/// </summary>
		public object Load(BaseEDSerializer sr)
        {
            if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != "TimeFromTo")
                throw new ESerializerException(GetType().Name);

		    TimeFrom = sr.Reader.GetAttribute("TimeFrom");
		    TimeTo = sr.Reader.GetAttribute("TimeTo");
			
			return this;
		}
	}




	/// <summary>
	/// Session reference with an optional SessionType attribute and either a SessionID or a
	/// SettlementTime child.
	/// </summary>
	public class Session : ISerialize
	{
        public string SessionType { get; set; }

        public string SessionID { get; set; }

        public string SettlementTime { get; set; }

		/// <summary>
		/// SessionID takes precedence over SettlementTime when both are set; both children are
		/// written in the ed namespace explicitly.
		/// </summary>
		public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", "Session", sr.NSMan.LookupNamespace("ed"));

			if (SessionType != null)
				sr.Writer.WriteAttributeString("SessionType", SessionType);
			
			if (SessionID != null)
				sr.Writer.WriteElementString("ed", "SessionID", sr.NSMan.LookupNamespace("ed"), SessionID);
			else if (SettlementTime != null)
				sr.Writer.WriteElementString("ed", "SettlementTime", sr.NSMan.LookupNamespace("ed"), SettlementTime);

			sr.Writer.WriteEndElement();
		}
        /// <summary>
        /// As in SettleNotEarlier, the later of SessionID and SettlementTime wins and clears the
        /// other; reading stops at the Session end tag.
        /// </summary>
        public object Load(BaseEDSerializer sr)
        {
            if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != "Session")
                throw new ESerializerException(GetType().Name);

            SessionType = sr.Reader.GetAttribute("SessionType");
            if (!sr.Reader.IsEmptyElement)
            {
                while (sr.Reader.Read())
                {
                    if (sr.Reader.NodeType == XmlNodeType.Element)
                    {
                        switch (sr.Reader.LocalName)
                        {
                            case "SessionID":
                                SessionID = sr.Reader.ReadString();
                                SettlementTime = null;
                                break;
                            case "SettlementTime":
                                SettlementTime = sr.Reader.ReadString();
                                SessionID = null;
                                break;
                        }
                    }
                    else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "Session")
                        break;
                }
            }

            return this;
        }
	}


	/// <summary>
	/// Condition code plus an optional scheme-specific parameter block, held through the
	/// SchemeParameters base type.
	/// </summary>
	public class SettlementCondition : ISerialize
	{
		public string ConditionCode { get; set; }
		
		public SchemeParameters SchemeParameters { get; set; }

        public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("ed", "SettlementCondition", sr.NSMan.LookupNamespace("ed"));

			sr.Writer.WriteAttributeString("ConditionCode", ConditionCode);
			if (SchemeParameters != null)
				SchemeParameters.Save(sr);
			
			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Picks the concrete SchemeParameters subclass by the child's local name. For example, a
		/// child named RCPSchemeParameters yields an RcpSchemeParameters loaded from that element.
		/// Unrecognised children are ignored, and a later recognised child replaces an earlier one.
		/// </summary>
		public object Load(BaseEDSerializer sr)
        {
			if (BaseEDSerializer.PreCheckElement(sr, "SettlementCondition"))
			{
                ConditionCode = sr.Reader.GetAttribute("ConditionCode");
				
				if (!sr.Reader.IsEmptyElement)
				{
					while (sr.Reader.Read())
					{
						if (sr.Reader.NodeType == XmlNodeType.Element)
						{
							switch (sr.Reader.LocalName)
							{
								case "LiquidityReservationSchemeParameters":
                                    LiquidityReservationSchemeParameters liquidityReservationSchemeParameters = new LiquidityReservationSchemeParameters();
                                    liquidityReservationSchemeParameters.Load(sr);
                                    SchemeParameters = liquidityReservationSchemeParameters;
									break;
								case "CoverFundsSchemeParameters":
                                    CoverFundsSchemeParameters coverFundsSchemeParameters = new CoverFundsSchemeParameters();
                                    coverFundsSchemeParameters.Load(sr);
                                    SchemeParameters = coverFundsSchemeParameters;
									break;
								case "RCPSchemeParameters":
									RcpSchemeParameters rcpSchemeParameters = new RcpSchemeParameters();
									rcpSchemeParameters.Load(sr);
									SchemeParameters = rcpSchemeParameters;
									break;
							}
						}
						else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "SettlementCondition")
							break;
					}
				}
			}
			else
				throw new ESerializerException(GetType().Name);

			return this;
		}
	}





	/// <summary>
	/// Polymorphic base for parameter blocks: its Save writes nothing and its Load returns null, so
	/// only subclasses produce or consume XML.
	/// </summary>
	public class SchemeParameters
    {
		public virtual void Save(BaseEDSerializer sr)
		{}
		public virtual object Load(BaseEDSerializer sr)
        {
			return null;
		}
	}




	/// <summary>
	/// Reservation parameters: CancelIfNotReserved is always written, ConfirmationMessageAuthor
	/// only when it is not null.
	/// </summary>
	public class LiquidityReservationSchemeParameters : SchemeParameters, ISerialize
    {
		public string ConfirmationMessageAuthor { get; set; }
		public string CancelIfNotReserved { get; set; }
		
		public override void Save(BaseEDSerializer sr)
		{
			// No prefix is given, so the writer reuses a prefix in scope for the ed namespace or
			// declares that namespace itself.
			sr.Writer.WriteStartElement("LiquidityReservationSchemeParameters", sr.NSMan.LookupNamespace("ed"));

			if (ConfirmationMessageAuthor != null)
				sr.Writer.WriteAttributeString("ConfirmationMessageAuthor", ConfirmationMessageAuthor);
			
			sr.Writer.WriteAttributeString("CancelIfNotReserved", CancelIfNotReserved);
			
			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Attribute-only element: reads both attributes and leaves the reader on the start tag.
		/// </summary>
		public override object Load(BaseEDSerializer sr)
        {
            if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != "LiquidityReservationSchemeParameters")
                throw new ESerializerException(GetType().Name);

            ConfirmationMessageAuthor = sr.Reader.GetAttribute("ConfirmationMessageAuthor");
            CancelIfNotReserved = sr.Reader.GetAttribute("CancelIfNotReserved");
			
			return this;
		}
	}



	/// <summary>
	/// Cover-funds parameters with an optional participant to notify and an optional CoverSum
	/// range.
	/// </summary>
	public class CoverFundsSchemeParameters : SchemeParameters, ISerialize
    {
        public string ParticipantToBeNotified { get; set; }

		public CoverSum CoverSum { get; set; }

        public override void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("CoverFundsSchemeParameters", sr.NSMan.LookupNamespace("ed"));

			if (ParticipantToBeNotified != null)
				sr.Writer.WriteAttributeString("ParticipantToBeNotified", ParticipantToBeNotified);

			if (CoverSum != null) CoverSum.Save(sr);
			
			sr.Writer.WriteEndElement();
		}
		/// <summary>
		/// Loads a new CoverSum for each CoverSum child and stops at the CoverFundsSchemeParameters
		/// end tag.
		/// </summary>
		public override object Load(BaseEDSerializer sr)
        {
			if (BaseEDSerializer.PreCheckElement(sr, "CoverFundsSchemeParameters"))
			{
				ParticipantToBeNotified = sr.Reader.GetAttribute("ParticipantToBeNotified");
				
				if (!sr.Reader.IsEmptyElement)
				{
					while (sr.Reader.Read())
					{
						if (BaseEDSerializer.PreCheckElement(sr, "CoverSum"))
                        {
							CoverSum = new CoverSum();
							CoverSum.Load(sr);
						}
						else if (sr.Reader.NodeType == XmlNodeType.EndElement && sr.Reader.LocalName == "CoverFundsSchemeParameters")
							break;
					}
				}
			}
			else
				throw new ESerializerException(GetType().Name);

			return this;
		}
	}



	/// <summary>
	/// Minimum and maximum amounts, kept as strings exactly as they appear in the attributes.
	/// </summary>
	public class CoverSum : ISerialize
	{
		public string Min { get; set; }
		public string Max { get; set; }

		public void Save(BaseEDSerializer sr)
		{
			sr.Writer.WriteStartElement("CoverSum", sr.NSMan.LookupNamespace("ed"));

			sr.Writer.WriteAttributeString("Min", Min);
			sr.Writer.WriteAttributeString("Max", Max);
			
			sr.Writer.WriteEndElement();
		}
		public object Load(BaseEDSerializer sr)
		{
            if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != "CoverSum")
                throw new ESerializerException(GetType().Name);

            Min = sr.Reader.GetAttribute("Min");
            Max = sr.Reader.GetAttribute("Max");

            return this;
		}
	}

    /// <summary>
    /// Parameters whose XML element name is RCPSchemeParameters. Both processing dates are written
    /// on every Save, while ClearingCircuit is optional.
    /// </summary>
    public class RcpSchemeParameters : SchemeParameters, ISerialize
    {
        public string BeginProcessingDate { get; set; }

    public string EndProcessingDate { get; set; }

    public string ClearingCircuit { get; set; }

	public override void Save(BaseEDSerializer sr)
	{
		sr.Writer.WriteStartElement("RCPSchemeParameters", sr.NSMan.LookupNamespace("ed"));

		sr.Writer.WriteAttributeString("BeginProcessingDate", BeginProcessingDate);
		sr.Writer.WriteAttributeString("EndProcessingDate", EndProcessingDate);
		if (ClearingCircuit != null)
			sr.Writer.WriteAttributeString("ClearingCircuit", ClearingCircuit);
            
		sr.Writer.WriteEndElement();
	}
	/// <summary>
	/// Reads all three attributes from the start tag; an absent ClearingCircuit becomes null, which
	/// Save then omits.
	/// </summary>
	public override object Load(BaseEDSerializer sr)
 {
     if (sr.Reader.NodeType != XmlNodeType.Element || sr.Reader.LocalName != "RCPSchemeParameters")
         throw new ESerializerException(GetType().Name);

     BeginProcessingDate = sr.Reader.GetAttribute("BeginProcessingDate");
     EndProcessingDate = sr.Reader.GetAttribute("EndProcessingDate");
     ClearingCircuit = sr.Reader.GetAttribute("ClearingCircuit");

     return this;
 }
}
}
