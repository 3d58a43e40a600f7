/*
 * Declares a callback type that takes a TStorage and a string key and returns a bool result.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;

    public delegate bool OnBeforeDeleteHandler(TStorage stg, string key);
}
