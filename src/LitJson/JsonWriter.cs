/*
 * Declares untyped and typed exporter delegates that write an object through a JsonWriter.
 */
namespace LitJson
{
    internal delegate void ExporterFunc (object obj, JsonWriter writer);

    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
