/*
 * Wraps employee pages in a flex container that places EmployeeNavMenu beside a main region
 * holding the routed Body, followed by an inline style block. It holds no state and injects no
 * services.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace LorvaNo.SharedUI.Layout;

public class EmployeeLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "employee-layout");
        // EmployeeNavMenu receives no parameters from this layout.
        builder.OpenComponent<EmployeeNavMenu>(2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n    \n    ");
        builder.OpenElement(4, "main");
        builder.AddAttribute(5, "class", "employee-main");
        builder.AddContent(6, Body);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n\n");
        // Below 992px the layout switches to a column, stacking the menu above main. The
        // !important flags override conflicting rules of normal importance.
        builder.AddMarkupContent(8, "<style>\n    .employee-layout {\n        display: flex;\n        min-height: 100vh;\n        background-color: var(--bg-main, #0f1115);\n        color: var(--text-main, #f3f4f6);\n    }\n\n    .employee-main {\n        flex-grow: 1;\n        padding: 2rem;\n        overflow-y: auto;\n    }\n\n    @media (max-width: 991.98px) {\n        .employee-layout {\n            flex-direction: column !important;\n        }\n\n        .employee-main {\n            padding: 1.25rem !important;\n        }\n    }\n</style>");
    }
}
