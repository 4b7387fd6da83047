/*
 * Declares the reader's condition states and the untyped and typed importer delegates, which turn
 * an input value into another value.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray      = 0,
        InObject     = 1,
        NotAProperty = 2,
        Property     = 3,
        Value        = 4
    }


    internal delegate object ImporterFunc (object input);

    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
