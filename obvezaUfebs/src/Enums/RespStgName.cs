/*
 * Declares RespStgName with three codes, 0 to 2; Acp, zero, is its default.
 */
namespace obveza.Ufebs.Enums
{
    public enum RespStgName
    {
        Acp = 0,
        Acd = 1,
        Kvit = 2,
    }
}
