/*
 * Internal enum of five conditions: array, object, non-property, property and value.
 */
namespace LitJson {
  internal enum Condition {
    InArray,
    InObject,
    NotAProperty,
    Property,
    Value
  }
}
