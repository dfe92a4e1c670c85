using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.TeamLead;

/// <summary>
/// The "teamlead/..." hrefs in the Quick Actions block are relative and resolve against the
/// document base, not against this route. Moving the page does not change where they point.
/// </summary>
[Route("/teamlead/dashboard")]
[Layout(typeof(TeamLeadLayout))]
[Authorize(Roles = "TeamLead,Admin")]
public class Dashboard : ComponentBase
{
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = default!;
    private TeamLeadDashboardData? _data;
    /// <summary>
    /// This starts true so the very first render shows the loading text instead of an empty page.
    /// </summary>
    private bool _isLoading = true;

    /// <summary>
    /// The integer passed to each builder call is a sequence number. Blazor's diffing relies on
    /// these staying fixed for each source position, so keep them as constant literals and never
    /// compute them. They must also stay increasing within this method.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // PageTitle sets the browser tab title, not the heading shown on the page.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.AddContent(2, "TeamLead Dashboard");
        }));
        __builder.CloseComponent();

        __builder.AddMarkupContent(3, "\n\n");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "animate-fade-in");
        __builder.AddAttribute(6, "style", "max-width: 1200px;");

        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1rem;");
        
        __builder.OpenElement(9, "div");
        __builder.AddMarkupContent(10, "<h2 style=\"margin: 0; font-weight: 700;\">Team Leader Dashboard</h2>\n            ");
        __builder.OpenElement(11, "p");
        __builder.AddAttribute(12, "style", "color: var(--text-muted, #9ca3af); margin: 0.25rem 0 0 0;");
        __builder.AddContent(13, "Welcome back, ");
        __builder.OpenElement(14, "strong");
        __builder.AddAttribute(15, "style", "color: #818cf8;");
        // The "TeamLeader" fallback shows while loading and whenever the service returned null.
        __builder.AddContent(16, _data?.UserName ?? "TeamLeader");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        
        __builder.AddMarkupContent(17, "\n        ");
        __builder.AddMarkupContent(18, "<span class=\"badge\" style=\"background: rgba(99, 102, 241, 0.2); color: #818cf8; border: 1px solid rgba(99, 102, 241, 0.4); padding: 0.5rem 1rem; font-size: 0.9rem;\">\n            🛡️ Role: Team Leader\n        </span>");
        // This closes the header flex row opened for the title block and the role badge. The
        // loading and data sections below sit outside that row.
        __builder.CloseElement();

        // If the service returns null, neither branch renders, so only the header stays visible.
        // No empty-state message is shown.
        if (_isLoading)
        {
            __builder.AddMarkupContent(19, "<p style=\"color: var(--text-muted);\">Loading dashboard...</p>");
        }
        else if (_data != null)
        {
            __builder.OpenElement(20, "div");
            // The auto-fit grid with a 240px minimum wraps the four cards onto more rows as the
            // width shrinks. Up to 1200px wide, at most four cards fit in one row.
            __builder.AddAttribute(21, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(240px, 1fr)); gap: 1.5rem; margin-bottom: 2rem;");

            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "style", "background: linear-gradient(135deg, rgba(245,158,11,0.15), rgba(245,158,11,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(245,158,11,0.3);");
            __builder.AddMarkupContent(24, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">🏛️</span>\n                    <div style=\"font-size: 0.85rem; color: #f59e0b; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Allotted Constituencies</div></div>\n                ");
            __builder.OpenElement(25, "div");
            __builder.AddAttribute(26, "style", "font-size: 2rem; font-weight: 700; color: #fde68a;");
            __builder.AddContent(27, _data.AllocatedConstituencyCount);
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\n                ");
            __builder.AddMarkupContent(29, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Constituencies under management</div>");
            __builder.CloseElement();

            __builder.AddMarkupContent(30, "\n\n            \n            ");
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "style", "background: linear-gradient(135deg, rgba(99,102,241,0.15), rgba(99,102,241,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(99,102,241,0.3);");
            __builder.AddMarkupContent(33, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">👥</span>\n                    <div style=\"font-size: 0.85rem; color: #818cf8; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Assigned Employees</div></div>\n                ");
            __builder.OpenElement(34, "div");
            __builder.AddAttribute(35, "style", "font-size: 2rem; font-weight: 700; color: #c7d2fe;");
            __builder.AddContent(36, _data.TotalUserCount);
            __builder.CloseElement();
            __builder.AddMarkupContent(37, "\n                ");
            __builder.AddMarkupContent(38, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Employees in your constituencies</div>");
            __builder.CloseElement();

            __builder.AddMarkupContent(39, "\n\n            \n            ");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute(41, "style", "background: linear-gradient(135deg, rgba(16,185,129,0.15), rgba(16,185,129,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
            __builder.AddMarkupContent(42, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">🛒</span>\n                    <div style=\"font-size: 0.85rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">Constituency Orders</div></div>\n                ");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "style", "font-size: 2rem; font-weight: 700; color: #6ee7b7;");
            __builder.AddContent(45, _data.TotalOrdersCount);
            __builder.CloseElement();
            __builder.AddMarkupContent(46, "\n                ");
            __builder.AddMarkupContent(47, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Orders under your constituencies</div>");
            __builder.CloseElement();

            __builder.AddMarkupContent(48, "\n\n            \n            ");
            __builder.OpenElement(49, "div");
            __builder.AddAttribute(50, "style", "background: linear-gradient(135deg, rgba(59,130,246,0.15), rgba(59,130,246,0.05)); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(59,130,246,0.3);");
            __builder.AddMarkupContent(51, "<div style=\"display: flex; align-items: center; gap: 0.6rem; margin-bottom: 0.75rem;\"><span style=\"font-size: 1.4rem;\">💰</span>\n                    <div style=\"font-size: 0.85rem; color: #60a5fa; text-transform: uppercase; letter-spacing: 1px; font-weight: 600;\">This Month Revenue</div></div>\n                ");
            __builder.OpenElement(52, "div");
            __builder.AddAttribute(53, "style", "font-size: 2rem; font-weight: 700; color: #bfdbfe;");
            // The rupee sign is written as fixed markup. The number that follows carries no
            // currency symbol from the culture.
            __builder.AddMarkupContent(54, "₹");
            // "N2" uses the current culture's grouping and always shows two decimals. For example,
            // 123456.5 becomes "123,456.50" under en-US.
            __builder.AddContent(55, _data.MonthlyRevenue.ToString("N2"));
            __builder.CloseElement();
            __builder.AddMarkupContent(56, "\n                ");
            __builder.AddMarkupContent(57, "<div style=\"font-size: 0.8rem; color: var(--text-muted); margin-top: 0.25rem;\">Revenue from constituency sales</div>");
            __builder.CloseElement();

            // This closes the card grid. The Quick Actions panel that follows spans the full width
            // below it.
            __builder.CloseElement();

            __builder.AddMarkupContent(58, "<div style=\"background-color: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.08);\"><h3 style=\"margin-top: 0; margin-bottom: 1rem; font-size: 1.1rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;\">Quick Actions</h3>\n            <div style=\"display: flex; gap: 1rem; flex-wrap: wrap;\"><a href=\"teamlead/constituency\" class=\"btn\" style=\"background: linear-gradient(135deg, #f59e0b, #d97706); color: #18181b; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    🏛️ View Allotted Constituencies & Employees\n                </a>\n                <a href=\"teamlead/careers\" class=\"btn\" style=\"background: linear-gradient(135deg, #3b82f6, #2563eb); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    💼 View Constituency Careers\n                </a>\n                <a href=\"teamlead/product-orders\" class=\"btn\" style=\"background: linear-gradient(135deg, #10b981, #059669); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 700; text-decoration: none;\">\n                    📦 View Product Orders Report\n                </a>\n                <a href=\"teamlead/profile\" class=\"btn\" style=\"background: linear-gradient(135deg, #6366f1, #4f46e5); color: white; padding: 0.6rem 1.25rem; border-radius: 8px; font-weight: 600; text-decoration: none;\">My Profile</a>\n                <a href=\"teamlead/change-password\" class=\"btn\" style=\"background: rgba(255,255,255,0.08); color: var(--text-main, #f3f4f6); padding: 0.6rem 1.25rem; border-radius: 8px; text-decoration: none;\">Change Password</a></div></div>");
        }

        // This closes the outer container opened before the header. It stays outside the if/else
        // so that every branch leaves the element tree balanced.
        __builder.CloseElement();
    }

    /// <summary>
    /// Blazor renders once before the await completes, which shows the loading state. It renders
    /// again after this method returns, now with the data.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        // Whatever the service returns is stored as is. A null result leads to the header-only
        // view described at the loading check.
        _data = await PortalService.GetDashboardAsync();
        // This is reset only after the await succeeds, so the loading text stays up until the data
        // has arrived.
        _isLoading = false;
    }
}
