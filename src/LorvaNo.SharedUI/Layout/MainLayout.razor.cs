/*
 * Lays out every page as a full-height flex column: a header holding NavMenu, a main area that
 * grows to fill the space and renders the routed Body, and a footer written as fixed markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using LorvaNo.SharedUI.Services;
using System.Text.Json;

namespace LorvaNo.SharedUI.Layout
{
   
    public class MainLayout : LayoutComponentBase
    {
        private const string Footer = "<footer class=\"py-4 mt-auto border-top\" style=\"border-color: rgba(255, 255, 255, 0.1) !important; background-color: rgba(15, 23, 42, 0.8);\"><div class=\"container text-center fs-7\" style=\"color: var(--text-muted, #94a3b8);\"><p class=\"mb-0\">&copy; 2026 <strong>Northwind Business Suite</strong>. All Rights Reserved.</p></div></footer>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // min-vh-100 with the flex column lets the main area's flex-grow-1 push the footer to
            // the bottom on short pages.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-layout d-flex flex-column min-vh-100");
            builder.AddAttribute(2, "style", "background-color: var(--bg-dark, #0f172a); color: var(--text-main, #f8fafc);");

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "header");
            // NavMenu is rendered with no parameters.
            builder.OpenComponent<NavMenu>(5);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n\n    ");

            builder.OpenElement(7, "main");
            builder.AddAttribute(8, "class", "content-area flex-grow-1");
            // Body is the content of the page matched for the current route.
            builder.AddContent(9, Body);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n\n    ");

            // The footer string is added verbatim, after main and inside the wrapper div.
            builder.AddMarkupContent(11, Footer);
            builder.CloseElement();
        }
    }
}
