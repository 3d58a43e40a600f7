/*
 * Builds one static table that maps each DocTypes value to a display name and a localized
 * description, and answers name and description lookups from it. The table is filled once, when
 * the class is first used. RelocalizeDocTypes rewrites only the descriptions in that table.
 * GetElementType works the other way, turning an XML root element name back into a DocTypes value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using obveza.Ufebs.Enums;
using obveza.Ufebs.Properties;

namespace obveza.Ufebs
{
    /// <summary>
    /// Names and descriptions of the UFEBS document types, and the type of a document by its root element.
    /// </summary>
    public class BaseDocType
    {
        /// <summary>
        /// Every lookup reads this table, and RelocalizeDocTypes writes to it. Each public static
        /// field of DocTypes gives one entry, so aliases add no extra entries.
        /// </summary>
        private static readonly Dictionary<DocTypes, DocTypeName> docTypeNames = makeTable();

        private static Dictionary<DocTypes, DocTypeName> makeTable()
        {
            var table = new Dictionary<DocTypes, DocTypeName>();
            // Fields come in declaration order, so a value keeps its first name and not a later alias.
            foreach (FieldInfo f in typeof(DocTypes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var t = (DocTypes)f.GetValue(null);
                // SoapEnvelope is stored under the name Envelope, which is its root element name;
                // GetElementType maps that name back to SoapEnvelope. Every other value keeps its
                // field name.
                if (!table.ContainsKey(t))
                    table[t] = new DocTypeName(t, t == DocTypes.SoapEnvelope ? "Envelope" : f.Name, 0, describe(t));
            }
            return table;
        }

        /// <summary>
        /// The resource string is read at call time, so it comes in the culture current at that
        /// moment. Any value missing from the switch gets an empty description.
        /// </summary>
        private static string describe(DocTypes t)
        {
            switch (t)
            {
                case DocTypes.ED201: return Resources.obvezaUfebsED201Type;
                case DocTypes.ED501: return Resources.obvezaUfebsED501Type;
                case DocTypes.ED503: return Resources.obvezaUfebsED503Type;
                case DocTypes.ED504: return Resources.obvezaUfebsED504Type;
                case DocTypes.ED505: return Resources.obvezaUfebsED505Type;
                case DocTypes.ED506: return Resources.obvezaUfebsED506Type;
                case DocTypes.ED507: return Resources.obvezaUfebsED507Type;
                case DocTypes.ED508: return Resources.obvezaUfebsED508Type;
                case DocTypes.ED510: return Resources.obvezaUfebsED510Type;
                case DocTypes.ED511: return Resources.obvezaUfebsED511Type;
                case DocTypes.ED512: return Resources.obvezaUfebsED512Type;
                case DocTypes.ED540: return Resources.obvezaUfebsED540Type;
                case DocTypes.ED541: return Resources.obvezaUfebsED541Type;
                case DocTypes.ED542: return Resources.obvezaUfebsED542Type;
                case DocTypes.ED573: return Resources.obvezaUfebsED573Type;
                case DocTypes.ED574: return Resources.obvezaUfebsED574Type;
                case DocTypes.ED599: return Resources.obvezaUfebsED599Type;
                case DocTypes.ED819: return Resources.obvezaUfebsED819Type;
                case DocTypes.SoapEnvelope: return Resources.obvezaUFEBSSoapEnvType;
                case DocTypes.SigEnvelope: return Resources.obvezaUFEBSSygEnvType;
                case DocTypes.TckSnd: return Resources.obvezaUFEBSTckSndType;
                case DocTypes.TckRcv: return Resources.obvezaUFEBSTckRcvType;
                case DocTypes.TckAcp: return Resources.obvezaUFEBSTckAcpType;
                case DocTypes.Info: return Resources.obvezaUFEBSInfMesType;
                case DocTypes.Unknown: return Resources.obvezaUFEBSUnknownDocType;
                default: return "";
            }
        }

        public static string GetDocumentName(DocTypes type)
        {
            // The fallback is reached only for a value that has no DocTypes field, such as a cast
            // integer; ToString then gives its number.
            return docTypeNames.TryGetValue(type, out DocTypeName n) ? n.name : type.ToString();
        }

        public static string GetDocumentDescription(DocTypes type)
        {
            return docTypeNames.TryGetValue(type, out DocTypeName n) ? n.description : "";
        }

        /// <summary>
        /// Reads the descriptions again after the resource culture has changed.
        /// </summary>
        public static void RelocalizeDocTypes()
        {
            // The keys are copied into a list first, so the table is not being enumerated while
            // its entries are written back.
            foreach (DocTypes t in new List<DocTypes>(docTypeNames.Keys))
            {
                DocTypeName n = docTypeNames[t];
                // Only the description changes; the name, and the 0 stored at construction, stay
                // as makeTable set them.
                n.description = describe(t);
                docTypeNames[t] = n;
            }
        }

        /// <summary>
        /// "EDnnn" and "Packet*" by their enum names, "SigEnvelope" and "Envelope"; anything else is Unknown.
        /// </summary>
        public static DocTypes GetElementType(string rootLocalName)
        {
            // Envelope and SigEnvelope are tested first because neither starts with ED or Packet.
            if (rootLocalName == "Envelope")
                return DocTypes.SoapEnvelope;
            if (rootLocalName == "SigEnvelope")
                return DocTypes.SigEnvelope;
            // The name must match a DocTypes member exactly, including case. For example, ED501
            // parses to ED501, while ED999 or ed501 gives Unknown. A null name throws at
            // StartsWith.
            if ((rootLocalName.StartsWith("ED") || rootLocalName.StartsWith("Packet"))
                && Enum.IsDefined(typeof(DocTypes), rootLocalName))
                return (DocTypes)Enum.Parse(typeof(DocTypes), rootLocalName);
            return DocTypes.Unknown;
        }
    }
}
