/*
 * Declares a callback type that passes a TStorage and a string key and returns nothing.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;

    public delegate void OnViewHandler(TStorage stg, string key);
}
