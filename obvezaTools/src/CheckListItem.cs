/*
 * Pairs a document type with a checked flag and a parameter name; ToString builds the display text
 * from DocType as the document name, a dash, then its description.
 */
using obveza.Ufebs;
using obveza.Ufebs.Enums;

namespace obveza.Tools
{
    public class CheckListItem
    {
        public DocTypes DocType { get; }
        public bool IsChecked { get; set; }
        public string ParameterName { get; }
        public CheckListItem(string parameterName, DocTypes docType, bool isChecked)
        {
            DocType = docType;
            IsChecked = isChecked;
            ParameterName = parameterName;
        }
        public override string ToString()
        {
            return BaseDocType.GetDocumentName(DocType) + " - " + BaseDocType.GetDocumentDescription(DocType);
        }
    }

}
