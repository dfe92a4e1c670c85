/*
 * Renders the team-lead page shell: a flex container holding the TeamLeadNavMenu sidebar beside a
 * main element that shows the routed page Body, followed by an inline style block. Below 992px
 * wide the stylesheet stacks the sidebar above the content and reduces the main padding.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Layout
{
    public class TeamLeadLayout : LayoutComponentBase
    {
        private const string LayoutStyles = @"<style>
    .teamlead-layout {
        display: flex;
        min-height: 100vh;
        background-color: var(--bg-main, #0f1115);
        color: var(--text-main, #f3f4f6);
    }

    .teamlead-main {
        flex-grow: 1;
        padding: 2rem;
        overflow-y: auto;
    }

    @media (max-width: 991.98px) {
        .teamlead-layout {
            flex-direction: column !important;
        }

        .teamlead-main {
            padding: 1.25rem !important;
        }
    }
</style>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "teamlead-layout");

            builder.OpenComponent<TeamLeadNavMenu>(2);
            builder.CloseComponent();

            builder.OpenElement(3, "main");
            builder.AddAttribute(4, "class", "teamlead-main");
            builder.AddContent(5, Body);
            builder.CloseElement();

            builder.CloseElement();

            // The style markup is added after the outer div closes, so it renders as a sibling of
            // the layout. All sequence numbers from 0 to 6 are fixed literals, so each frame keeps
            // the same identity across renders.
            builder.AddMarkupContent(6, LayoutStyles);
        }
    }
}
