/*
 * Declares a callback type with the same TStorage-and-key signature, returning no value to the
 * caller.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;

    public delegate void OnDeleteHandler(TStorage stg, string key);
}
