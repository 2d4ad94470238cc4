/*
 * Declares an internal sealed attribute with no members, serving only as a marker.
 */
namespace Microsoft.CodeAnalysis {
  using System;

  internal sealed class EmbeddedAttribute : Attribute {
  } // EmbeddedAttribute
} // Microsoft.CodeAnalysis
