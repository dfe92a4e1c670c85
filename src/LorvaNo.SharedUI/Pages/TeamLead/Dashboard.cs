/*
 * Renders a team leader's dashboard page: a header, then four summary cards and a row of
 * quick-action links, all built by hand in BuildRenderTree rather than from a Razor template. The
 * data comes from one call to the injected portal service in OnInitializedAsync, which fills _data
 * and clears _isLoading. BuildRenderTree reads only those two fields, so what it draws depends on
 * where that call has got to. The first render shows a loading message, and the render after the
 * await completes shows the cards.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.TeamLead;

[Route("/teamlead/dashboard")]
[Layout(typeof(TeamLeadLayout))]
[Authorize(Roles = "TeamLead,Admin")]
public class Dashboard : ComponentBase
{
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = default!;
    /// <summary>
    /// Stays null until the service call returns, and stays null if the service itself returns
    /// null.
    /// </summary>
    private TeamLeadDashboardData? _data;
    /// <summary>
    /// Starts true so that the first render, which Blazor runs while OnInitializedAsync is still
    /// awaiting, shows the loading text and not an empty page.
    /// </summary>
    private bool _isLoading = true;

    /// <summary>
    /// Sequence numbers are fixed literals that rise through the method, including inside the
    /// conditional branches. Blazor's diff matches frames across renders by these numbers, so each
    /// must stay unique and constant. A number computed at runtime or reused would make the diff
    /// pair the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // PageTitle sets the browser tab text through its ChildContent fragment; the lambda's
        // builder is separate from the outer one.
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((title) =>
        {
            title.AddContent(2, "TeamLead Dashboard");
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "\n\n");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1200px;");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1rem;");
        
        builder.OpenElement(9, "div");
        builder.AddMarkupContent(10, "<h2 style=\"margin: 0; font-weight: 700;\">Team Leader Dashboard</h2>\n            ");
        builder.OpenElement(11, "p");
        builder.AddAttribute(12, "style", "color: var(--text-muted, #9ca3af); margin: 0.25rem 0 0 0;");
        builder.AddContent(13, "Welcome back, ");
        builder.OpenElement(14, "strong");
        builder.AddAttribute(15, "style", "color: #818cf8;");
        // During loading, or when _data is null, the greeting falls back to the literal
        // placeholder name.
        builder.AddContent(16, _data?.UserName ?? "TeamLeader");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        
        builder.AddMarkupContent(17, "\n        ");
        builder.AddMarkupContent(18, "<span class=\"badge\" style=\"background: rgba(99, 102, 241, 0.2); color: #818cf8; border: 1px solid rgba(99, 102, 241, 0.4); padding: 0.5rem 1rem; font-size: 0.9rem;\">\n            🛡️ Role: Team Leader\n        </span>");
        builder.CloseElement();

        // There are three outcomes. While loading, only the message shows. Once loaded with data,
        // the cards and links show. If loading finished but _data is null, only the header renders
        // and no error text appears.
        if (_isLoading)
        {
            builder.AddMarkupContent(19, "<p style=\"color: var(--text-muted);\">Loading dashboard...</p>");
        }
        else if (_data != null)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(240px, 1fr)); gap: 1.5rem; margin-bottom: 2rem;");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "background: linear-gradient(135deg, rgba(245,158,11,0.15), rgba(245,158,11,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(245,158,11,0.3);");
            builder.AddMarkupContent(24, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">🏛️</span>\n                    <div style=\"font-size: 0.85rem; color: #f59e0b; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Allotted Constituencies</div></div>\n                ");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "style", "font-size: 2rem; font-weight: 700; color: #fde68a;");
            // An int from the service rendered as text, so a count of 0 shows "0" and not an empty
            // card.
            builder.AddContent(27, _data.AllocatedConstituencyCount);
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n                ");
            builder.AddMarkupContent(29, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Constituencies under management</div>");
            builder.CloseElement();

            builder.AddMarkupContent(30, "\n\n            \n            ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "style", "background: linear-gradient(135deg, rgba(99,102,241,0.15), rgba(99,102,241,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(99,102,241,0.3);");
            builder.AddMarkupContent(33, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">👥</span>\n                    <div style=\"font-size: 0.85rem; color: #818cf8; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Assigned Employees</div></div>\n                ");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "font-size: 2rem; font-weight: 700; color: #c7d2fe;");
            builder.AddContent(36, _data.TotalUserCount);
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n                ");
            builder.AddMarkupContent(38, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Employees in your constituencies</div>");
            builder.CloseElement();

            builder.AddMarkupContent(39, "\n\n            \n            ");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "background: linear-gradient(135deg, rgba(16,185,129,0.15), rgba(16,185,129,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
            builder.AddMarkupContent(42, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">🛒</span>\n                    <div style=\"font-size: 0.85rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Constituency Orders</div></div>\n                ");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "style", "font-size: 2rem; font-weight: 700; color: #6ee7b7;");
            builder.AddContent(45, _data.TotalOrdersCount);
            builder.CloseElement();
            builder.AddMarkupContent(46, "\n                ");
            builder.AddMarkupContent(47, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Orders under your constituencies</div>");
            builder.CloseElement();

            builder.AddMarkupContent(48, "\n\n            \n            ");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "style", "background: linear-gradient(135deg, rgba(59,130,246,0.15), rgba(59,130,246,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(59,130,246,0.3);");
            builder.AddMarkupContent(51, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">💰</span>\n                    <div style=\"font-size: 0.85rem; color: #60a5fa; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">This Month Revenue</div></div>\n                ");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "style", "font-size: 2rem; font-weight: 700; color: #bfdbfe;");
            // The rupee sign is added as separate markup, so the formatted number that follows
            // carries no currency symbol of its own.
            builder.AddMarkupContent(54, "₹");
            // "N2" gives group separators and exactly two decimals in the current culture. For
            // example, 12345.6 becomes "12,345.60" under an English culture, and then appears as
            // ₹12,345.60.
            builder.AddContent(55, _data.MonthlyRevenue.ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(56, "\n                ");
            builder.AddMarkupContent(57, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Revenue from constituency sales</div>");
            builder.CloseElement();

            // Closes the grid container opened at sequence 20. The quick-actions panel below sits
            // outside the grid, so it spans the full width.
            builder.CloseElement();

            // The hrefs have no leading slash, so the browser resolves them against the document's
            // base URI and not against the current /teamlead/dashboard path.
            builder.AddMarkupContent(58, "<div style=\"background-color: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.08);\"><h3 style=\"margin-top: 0; margin-bottom: 1rem; font-size: 1.1rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;\">Quick Actions</h3>\n            <div style=\"display: flex; gap: 1rem; flex-wrap: wrap;\"><a href=\"teamlead/constituency\" class=\"btn\" style=\"background: linear-gradient(135deg, #f59e0b, #d97706); color: #18181b; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    🏛️ View Allotted Constituencies & Employees\n                </a>\n                <a href=\"teamlead/careers\" class=\"btn\" style=\"background: linear-gradient(135deg, #3b82f6, #2563eb); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    💼 View Constituency Careers\n                </a>\n                <a href=\"teamlead/product-orders\" class=\"btn\" style=\"background: linear-gradient(135deg, #10b981, #059669); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    📦 View Product Orders Report\n                </a>\n                <a href=\"teamlead/profile\" class=\"btn\" style=\"background: linear-gradient(135deg, #6366f1, #4f46e5); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 600; text-decoration: none;\">My Profile</a>\n                <a href=\"teamlead/change-password\" class=\"btn\" style=\"background: rgba(255,255,255,0.08); color: var(--text-main, #f3f4f6); padding: 0.6rem 1.25rem; border-radius: 8px; text-decoration: none;\">Change Password</a></div></div>");
        }

        // Closes the outer animate-fade-in div. It is opened before the branch, so it must close
        // here whichever branch ran.
        builder.CloseElement();
    }

    /// <summary>
    /// Blazor renders once when this method first yields at the await, and again after the returned
    /// task completes. That gives the loading state and then the data state without an explicit
    /// StateHasChanged call.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Repeats the field's initial value, so the loading view also shows if this method runs
        // again on a fresh instance.
        _isLoading = true;
        // If GetDashboardAsync throws, the exception leaves this method before the next line runs,
        // and _isLoading keeps its true value.
        _data = await PortalService.GetDashboardAsync();
        // Clearing the flag after the assignment means the next render sees either the data or a
        // null _data, never a half-finished state.
        _isLoading = false;
    }
}
