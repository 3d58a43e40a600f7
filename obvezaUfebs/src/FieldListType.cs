/*
 * Declares FieldListType with three values, 0 to 2; AccDocAddInfo is the default.
 */
namespace obveza.Ufebs
{
    public enum FieldListType
    {
        AccDocAddInfo = 0,
        EDReestrFieldList = 1,
        EDFieldList = 2
    }

}
