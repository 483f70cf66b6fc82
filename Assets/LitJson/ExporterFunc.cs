/*
 * Delegates that write an object through a JsonWriter, in internal untyped and public generic
 * forms.
 */
namespace LitJson {
  internal delegate void ExporterFunc (object obj, JsonWriter writer);
  public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
