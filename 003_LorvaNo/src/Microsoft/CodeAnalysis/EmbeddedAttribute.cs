namespace Microsoft.CodeAnalysis;

/// <summary>
/// Marker attribute with no members; it only tags other types.
/// </summary>
internal sealed class EmbeddedAttribute : Attribute;
