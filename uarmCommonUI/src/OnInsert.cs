/*
 * Declares a callback type that takes one StorageAttributes argument and returns nothing.
 */
namespace uarm.Common.UI
{
    using uarm.Stg;


    public delegate void OnInsert(StorageAttributes sa);
}
