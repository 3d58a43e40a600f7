using System.Xml;
using obveza.Ufebs.Serialization;
using uarm.Cfg;

namespace uarm.Gate
{
    /// <summary>
    /// Содержит тело документа, созданного в режиме для ЗК.
    /// </summary>
    internal class ZKSignedXmlElement
    {
        private XmlElement Element;

        public NodeContentType ContentType { get; protected set; }


        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="element">Элемент узла документа созданного в режиме для ЗК.</param>
        public ZKSignedXmlElement(XmlElement element)
        {
            if (element == null)
                throw new System.ArgumentNullException(nameof(element), "Параметр \"Тело конверта КА\" не может быть null");

            Element = element;
            ContentType = getNodeContentType();
        }


        /// <summary>
        /// Получить метод создания ЭП для ZK.
        /// </summary>
        /// <returns>ZKMethod.MethodA | ZKMethod.MethodB | ZKMethod.None, если метод не определен.</returns>
        public ZKMethod getZKMethod()
        {
            // An Unknown body is never checked for signatures, so the result is None.
            if (ContentType != NodeContentType.Unknown)
            {
                //для одиночного документа
                if ((Element.HasChildNodes) && (Element.FirstChild.LocalName.Contains("SigValue")))
                    return ZKMethod.MethodA;

                if (ContentType == NodeContentType.Packet)
                {
                    // Method B looks for a dsig:SigValue inside any direct child of a packet.
                    XmlElement xembed = (XmlElement)Element.SelectSingleNode("*/dsig:SigValue", BaseEDSerializer.NSManager);
                    if (xembed != null)
                        return ZKMethod.MethodB;
                }
            }

            return ZKMethod.None;
        }

        public bool hasUnknownContentType()
        {
            return (ContentType == NodeContentType.Unknown);
        }

        /// <summary>
        /// Определяет тип тела конверта отправителя.
        /// </summary>
        /// <returns>NodeContentType.Single | NodeContentType.Packet | NodeContentType.Unknown в случаи ошибки.</returns>
        private NodeContentType getNodeContentType()
        {
            // Matching is by substring, and "ED" is tested first, so a name containing both "ED"
            // and "Packet" counts as Single.
            if (Element.LocalName.Contains("ED"))
                return NodeContentType.Single;
            
            if (Element.LocalName.Contains("Packet"))
                return NodeContentType.Packet;
            
            return NodeContentType.Unknown;
        }


        public enum NodeContentType
        {
            Unknown,
            Single,
            Packet
        }
    }
}
