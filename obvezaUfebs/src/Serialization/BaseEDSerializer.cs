/*
 * Defines the deserialization exception and an abstract base serializer that moves ISerialize
 * objects to and from XML under a fixed set of prefix-to-namespace bindings. A Serialize overload
 * sets the writer field, then serialize writes the document around the object's Save(this) and
 * clears the field. A Deserialize overload sets the reader field, then deserialize maps each
 * element it reads to a type through mapObjects, creates it, calls Load(this) and clears the
 * field. Objects reach the active reader or writer through the Reader and Writer properties during
 * these calls, and the static PreCheck helpers test the current node by name and namespace.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace obveza.Ufebs.Serialization {
  /// <summary>
  /// Исключение на ошибки десериализации
  /// </summary>
  [Serializable()]
  public class ESerializerException : System.ApplicationException {
    /// <summary>
    /// The message is the resource template with edType inserted by String.Format.
    /// </summary>
    public ESerializerException(string edType) : base(String.Format(Properties.Resources.obvezaUFEBSIncorrectEDCallException, edType)) { }
    public ESerializerException(string msg, Exception inner_exception) : base(msg, inner_exception) { }
    /// <summary>
    /// Lets the exception pass through binary serialization, as the Serializable attribute
    /// requires.
    /// </summary>
    protected ESerializerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }

  public abstract class BaseEDSerializer {
    /// <summary>
    /// Links an element local name in the ed namespace to the type that findObjectType returns for
    /// it.
    /// </summary>
    protected struct ObjectMap {
      internal static readonly string prefix = "ed";
      internal string localName;
      internal Type objectType;
      public ObjectMap(string name, Type objtype) {
        localName = name; objectType = objtype;
      }
    }
    /// <summary>
    /// keeps the means for output stream manipulation in serialize process
    /// </summary>
    protected Stream stream;
    /// <summary>
    /// Keeps means for input document manipulation in deserialize process
    /// </summary>
    protected XmlReader reader;
    /// <summary>
    /// Keeps means for output document manipulation in serialize processs
    /// </summary>
    protected XmlWriter writer;
    /// <summary>
    /// Subclasses override this to supply the element-to-type table; the base supplies null.
    /// </summary>
    protected virtual ObjectMap[] mapObjects {
      get { return null; }
    }
    /// <summary>
    /// Менеджер пространств имен для СПФС
    /// </summary>
    protected static readonly System.Xml.XmlNamespaceManager nsMan;
    /// <summary>
    /// Статический конструктор класса 
    /// </summary>
    static BaseEDSerializer() {
      // Built once and shared by every serializer and by NSManager callers; these prefixes are the
      // keys the PreCheck helpers and LookupNamespace calls accept.
      nsMan = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
      nsMan.AddNamespace("dc", @"urn:cbr-ru:dc:v1.0");
      nsMan.AddNamespace("ed", @"urn:cbr-ru:ed:v2.0");
      nsMan.AddNamespace("dsig", @"urn:cbr-ru:dsig:v1.1");
      nsMan.AddNamespace("sen", @"urn:cbr-ru:dsig:env:v1.1");
      nsMan.AddNamespace("props", @"urn:cbr-ru:msg:props:v1.2");
      nsMan.AddNamespace("props13", @"urn:cbr-ru:msg:props:v1.3");
      nsMan.AddNamespace("eprops", @"urn:cbr-rzn:msg:eprops:v1.0");
      nsMan.AddNamespace("env", @"http://www.w3.org/2003/05/soap-envelope");
    }
    /// <summary>
    /// The instance and static accessors return the same shared manager.
    /// </summary>
    public System.Xml.XmlNamespaceManager NSMan {
      get { return nsMan; }
    }
    public static System.Xml.XmlNamespaceManager NSManager {
      get { return nsMan; }
    }
    /// <summary>
    /// Reader's gate
    /// </summary>
    public System.Xml.XmlReader Reader {
      // Throws ESerializerException outside a deserialization, because deserialize clears the
      // reader when it ends.
      get { CheckForNull(reader, Properties.Resources.obvezaUFEBSSerializerIsNotReadable); return reader; }
    }
    /// <summary>
    /// Writer's gate
    /// </summary>
    public XmlWriter Writer {
      // Throws ESerializerException outside a serialization, because serialize clears the writer
      // when it ends.
      get { CheckForNull(writer, Properties.Resources.obvezaUFEBSSerializerIsNotWriteable); return writer; }
    }
    /// <summary>
    /// Properties
    /// </summary>
    public Stream Stream {
      get { return stream; }
    }
    /// <summary>
    /// Applies only to the Stream-based Serialize overloads; a caller-supplied XmlWriter keeps its
    /// own encoding.
    /// </summary>
    public Encoding Encoding { get; set; } = Encoding.GetEncoding(1251);
    /// <summary>
    /// Class constructor
    /// </summary>
    protected BaseEDSerializer() { }

    private void CheckForNull(object obj, string exceptionMessage) {
      if (obj == null) throw new ESerializerException(exceptionMessage, null);
    }

    internal void serialize(object obj) {
      // WriteStartDocument is unconditional, so a supplied writer must not have written anything
      // yet.
      writer.WriteStartDocument();
      ((ISerialize)obj).Save(this);
      writer.WriteEndDocument();
      // Writers made here by XmlWriter.Create keep the default CloseOutput=false and leave the
      // stream open, but a caller-supplied writer is closed as well; clearing the field makes
      // Writer throw afterwards.
      writer.Close();
      writer = null;
    }

    // try to serialize document into stream
    public virtual void Serialize(object obj) {
      // Uses the stream field, which must already be set; an unwritable stream is rejected before
      // any writer is made.
      if (!stream.CanWrite) throw new ESerializerException(Properties.Resources.obvezaUFEBSSerializerThreadIsNotWriteable, null);
      XmlWriterSettings ws = new XmlWriterSettings();
      ws.Encoding = Encoding;
      ws.Indent = true;
      writer = XmlWriter.Create(stream, ws);
      serialize(obj);
    }

    public virtual void Serialize(Stream pStream, object obj) {
      if (!pStream.CanWrite) throw new ESerializerException(Properties.Resources.obvezaUFEBSSerializerThreadIsNotWriteable, null);
      XmlWriterSettings ws = new XmlWriterSettings();
      ws.Encoding = Encoding;
      ws.Indent = true;
      writer = XmlWriter.Create(pStream, ws);
      serialize(obj);
    }

    public virtual void Serialize(XmlWriter pXmlWriter, object obj) {
      writer = pXmlWriter;
      serialize(obj);
    }

    protected virtual object deserialize() {
      // Normalization is switched on only for an XmlTextReader; readers from XmlReader.Create keep
      // their settings.
      if (reader is System.Xml.XmlTextReader) {
        ((System.Xml.XmlTextReader)reader).Normalization = true;
      }
      object res = null;
      try {
        // Every element met at this level must map to a type or the wrong-type exception is
        // raised; when several map, res keeps the last loaded object, and how far Load advances
        // the reader decides which elements this loop sees next.
        while (reader.Read()) {
          if (reader.NodeType == XmlNodeType.Element) {
            Type t = findObjectType(reader);
            if (t == null) throw new ESerializerException(String.Format(Properties.Resources.obvezaUFEBSWrongDocTypeException, reader.LocalName, reader.NamespaceURI), null);
            res = ((ISerialize)Activator.CreateInstance(t)).Load(this);
          }
        }
      } catch (Exception ex) {
        // Every failure, the wrong-type exception included, surfaces as the generic
        // deserialization error with the cause as inner exception; the finally block closes and
        // clears the reader even on success, so a caller-supplied XmlReader is closed too.
        throw new ESerializerException(Properties.Resources.obvezaUFEBSEDDeserializationError, ex);
      } finally { reader.Close(); reader = null; }
      return res;
    }

    /// <summary>
    /// Используется в случае не явного указания типа документа
    /// </summary>
    protected virtual Type findObjectType(XmlReader reader) {
      foreach (ObjectMap om in mapObjects) {
        // Both the local name and the ed namespace must match; the first matching entry wins, so a
        // duplicate name resolves to the earlier type.
        if ((om.localName == reader.LocalName) && (reader.NamespaceURI == nsMan.LookupNamespace(ObjectMap.prefix))) return om.objectType;
      }
      return null;
    }
    /// <summary>
    /// Try to deserialize stream
    /// </summary>
    public virtual object Deserialize() {
      // Reads from the stream's current position, whereas the Stream overload rewinds first and so
      // needs a seekable stream.
      if (!stream.CanRead) throw new ESerializerException(Properties.Resources.obvezaUFEBSSerializerThreadIsNotReadable, null);
      reader = XmlReader.Create(stream);
      return deserialize();
    }
    /// <summary>
    /// Try to deserialize stream
    /// </summary>
    /// <param name="pStream">Stream object</param>
    public virtual object Deserialize(Stream pStream) {
      if (!pStream.CanRead) throw new ESerializerException(Properties.Resources.obvezaUFEBSSerializerThreadIsNotReadable, null);
      pStream.Seek(0, SeekOrigin.Begin);
      reader = XmlReader.Create(pStream);
      return deserialize();
    }
    public virtual object Deserialize(TextReader pTextReader) {
      // No readability check here; the text reader goes straight to XmlReader.Create.
      reader = XmlReader.Create(pTextReader);
      return deserialize();
    }
    public virtual object Deserialize(XmlReader pXmlReader) {
      reader = pXmlReader;
      return deserialize();
    }

    public static bool PreCheckElement(BaseEDSerializer sr, string elementName, string nameSpace = "ed") {
      // Goes through Reader, so it throws outside a deserialization; a null or empty prefix
      // matches by local name alone, while the default ed makes PreCheckElement(sr, "Doc") true
      // only for a start element Doc in urn:cbr-ru:ed:v2.0.
      bool ret = (sr.Reader.NodeType == XmlNodeType.Element) && (sr.Reader.LocalName == elementName);
      if (!String.IsNullOrEmpty(nameSpace)) {
        ret = ret && (sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace(nameSpace));
      }
      return ret;
    }
    public static bool PreCheckElement(BaseEDSerializer sr) {
      return (sr.Reader.NodeType == XmlNodeType.Element) && (sr.Reader.NamespaceURI == sr.NSMan.LookupNamespace("ed"));
    }
    public static bool PreCheckElementXmlReader(XmlReader xr, string elementName, string nameSpace, bool checkType = true) {
      // With checkType false, end tags match too, e.g. both <sen:Object> and </sen:Object> pass;
      // an unbound prefix gives a null namespace, which no node's NamespaceURI equals, so nothing
      // matches.
      bool ret = (xr.LocalName == elementName) && (xr.NamespaceURI == NSManager.LookupNamespace(nameSpace));
      if (checkType) {
        ret = ret && (xr.NodeType == XmlNodeType.Element);
      }
      return ret;
    }
    public static bool PreCheckElementXmlReader(XmlReader xr, string nameSpace) {
      // Matches any element in the namespace bound to the prefix, whatever its name.
      return (xr.NodeType == XmlNodeType.Element) && (xr.NamespaceURI == NSManager.LookupNamespace(nameSpace));
    }
  }
}
