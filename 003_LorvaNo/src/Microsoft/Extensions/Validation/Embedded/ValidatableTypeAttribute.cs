namespace Microsoft.Extensions.Validation.Embedded;

/// <summary>
/// Indicates that the given type is validatable.
/// </summary>
/// <remarks>
/// This attribute is added to the generated code that is emitted when an app is published via the
/// Microsoft.Extensions.Validation.ValidationsGenerator.
/// </remarks>
[AttributeUsage(AttributeTargets.Class)]
internal sealed class ValidatableTypeAttribute : Attribute
{
}
