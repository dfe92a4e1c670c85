using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Generated;

/// <summary>
/// Intercepts generated binding method calls to replace reflection-based property lookup
/// with direct delegate operations.
/// </summary>
[GeneratedCode("Microsoft.Maui.Controls.BindingSourceGen, Version=10.0.0.0, Culture=neutral, PublicKeyToken=null", "10.0.0.0")]
internal static class GeneratedBindingInterceptors
{
    private static bool ShouldUseSetter(BindingMode mode, BindableProperty bindableProperty)
        => mode is BindingMode.OneWayToSource or BindingMode.TwoWay
        or (BindingMode.Default
            and (bindableProperty.DefaultBindingMode == BindingMode.OneWayToSource
                    || bindableProperty.DefaultBindingMode == BindingMode.TwoWay));
    private static bool ShouldUseSetter(BindingMode mode)
        => mode is BindingMode.OneWayToSource or BindingMode.TwoWay or BindingMode.Default;
}
