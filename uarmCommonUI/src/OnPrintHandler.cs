/*
 * Declares a callback type that takes a TStorage and a string key and returns no result.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;

    public delegate void OnPrintHandler(TStorage stg, string key);
}
