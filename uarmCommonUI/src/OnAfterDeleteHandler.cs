/*
 * Declares a callback type that takes a TStorage and a string key and returns nothing.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;

    public delegate void OnAfterDeleteHandler(TStorage stg, string key);
}
