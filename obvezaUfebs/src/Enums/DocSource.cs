/*
 * Declares the DocSource enum; Unknown, zero, is its default value.
 */
namespace obveza.Ufebs.Enums
{
    public enum DocSource
    {
        Unknown = 0,
        Import = 1,
        Input = 2,
        ImportCOI = 3,
        LogCtrl = 4,
        ImportKA = 5,
        Isolated = 6
    }
}
