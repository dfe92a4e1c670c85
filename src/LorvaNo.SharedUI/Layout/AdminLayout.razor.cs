/*
 * Builds the admin area's page shell by hand with a RenderTreeBuilder: a sticky header shown only
 * on narrow screens, a sidebar of NavLink entries with a sign-out area, a main region holding the
 * routed page, and an inline style block. One boolean, isMobileMenuOpen, links rendering to the
 * handlers. The header button toggles it, while the logo links, each nav link and the MAUI
 * sign-out button clear it. Because every handler is an EventCallback bound to this component, a
 * re-render follows each click, and the header icon and sidebar class follow the new value.
 * Sign-out depends on IAppEnvironment.IsMaui: it either calls IAuthService.LogoutAsync or renders
 * a plain HTML form that posts to the logout endpoint.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Layout;

/// <summary>
/// The Body property inherited from LayoutComponentBase carries the routed page, which is rendered
/// inside the main element.
/// </summary>
public class AdminLayout : LayoutComponentBase
{
    /// <summary>
    /// The three injected services are assigned by dependency injection before the first render;
    /// default! only silences the nullable warning.
    /// </summary>
    [Inject] private IAuthService AuthService { get; set; } = default!;
    [Inject] private IAppEnvironment AppEnvironment { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    /// <summary>
    /// Starts false, so on narrow screens the sidebar stays off-canvas until the header button is
    /// pressed. It selects both the header icon and whether the sidebar gets show-mobile.
    /// </summary>
    private bool isMobileMenuOpen = false;

    /// <summary>
    /// The sequence numbers are fixed literals that the diffing algorithm uses to match frames
    /// between renders, so they must stay unique and increasing in code order when elements are
    /// added. The if/else branches below use separate numbers (124-128 against 129), so a change of
    /// branch is treated as different content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // d-lg-none hides this header at Bootstrap's lg width and above, where the sidebar's own
        // logo takes over. Its z-index of 1040 sits below the 1050 the media query gives the
        // sidebar.
        builder.AddAttribute(1, "class", "admin-mobile-header d-lg-none d-flex align-items-center justify-content-between p-3");
        builder.AddAttribute(2, "style", "background-color: #0f172a; border-bottom: 1px solid rgba(255, 255, 255, 0.1); width: 100%; position: sticky; top: 0; z-index: 1040;");
        builder.OpenElement(3, "a");
        builder.AddAttribute(4, "href", "/");
        // The click goes through NavigateTo so the menu closes before navigation. The
        // preventDefault on the next line stops the browser from also following href itself, which
        // would load the page a second time.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
        builder.AddEventPreventDefaultAttribute(6, "onclick", true);
        builder.AddAttribute(7, "class", "logo d-flex align-items-center gap-2 text-decoration-none fw-bold fs-5 text-light");
        builder.AddMarkupContent(8, "<i class=\"bi bi-shield-lock-fill text-warning\"></i> Admin Panel\n    ");
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n    ");
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "class", "btn btn-outline-light btn-sm border-0 fs-3 p-1 shadow-none");
        builder.AddAttribute(12, "type", "button");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMobileMenu));
        builder.AddAttribute(14, "aria-label", "Toggle navigation");
        builder.OpenElement(15, "i");
        // Shows an X icon while the menu is open and a list icon while it is closed, for example
        // bi-list on first render.
        builder.AddAttribute(16, "class", "bi " + (isMobileMenuOpen ? "bi-x-lg" : "bi-list"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n\n");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "admin-layout");
        builder.OpenElement(20, "aside");
        // show-mobile has a rule only inside the narrow-screen media query, where it sets
        // translateX(0) and slides the sidebar in. On wide screens the class changes nothing.
        builder.AddAttribute(21, "class", "admin-sidebar " + (isMobileMenuOpen ? "show-mobile" : ""));
        builder.OpenElement(22, "div");
        // d-none d-lg-flex is the reverse of the mobile header's d-lg-none, so exactly one logo
        // link is visible at any width.
        builder.AddAttribute(23, "class", "d-none d-lg-flex align-items-center mb-4");
        builder.OpenElement(24, "a");
        builder.AddAttribute(25, "href", "/");
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
        builder.AddEventPreventDefaultAttribute(27, "onclick", true);
        builder.AddAttribute(28, "class", "logo text-decoration-none fw-bold fs-4 text-light d-flex align-items-center gap-2");
        builder.AddMarkupContent(29, "<i class=\"bi bi-shield-lock-fill text-warning\"></i> Admin Panel\n            ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\n        \n        ");

        builder.OpenElement(31, "nav");
        builder.AddAttribute(32, "class", "d-flex flex-column gap-2 flex-grow-1");

        // Only Dashboard uses NavLinkMatch.All, so "admin" is active only on that exact path; the
        // other links use the default prefix match. For example, at admin/products/5 Products gets
        // active-nav-link and Dashboard does not. The hrefs have no leading slash and resolve
        // against the base URI. The class and onclick values are unmatched parameters that NavLink
        // passes on to its anchor. Its onclick only closes the menu, because NavLink's href
        // handles the navigation.
        builder.OpenComponent<NavLink>(33);
        builder.AddComponentParameter(34, "class", "btn nav-item-btn");
        builder.AddComponentParameter(35, "href", "admin");
        builder.AddComponentParameter(36, "Match", NavLinkMatch.All);
        builder.AddComponentParameter(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(38, "ActiveClass", "active-nav-link");
        // ChildContent is a RenderFragment, and its lambda writes into a separate builder whose
        // sequence numbers are matched only within that fragment.
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(40, "<i class=\"bi bi-speedometer2 me-2 text-primary\"></i> Dashboard\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\n            ");

        builder.OpenComponent<NavLink>(42);
        builder.AddComponentParameter(43, "class", "btn nav-item-btn");
        builder.AddComponentParameter(44, "href", "admin/products");
        builder.AddComponentParameter(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(46, "ActiveClass", "active-nav-link");
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(48, "<i class=\"bi bi-box-seam-fill me-2 text-info\"></i> Products\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(49, "\n            ");

        builder.OpenComponent<NavLink>(50);
        builder.AddComponentParameter(51, "class", "btn nav-item-btn");
        builder.AddComponentParameter(52, "href", "admin/product-orders");
        builder.AddComponentParameter(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(54, "ActiveClass", "active-nav-link");
        builder.AddAttribute(55, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(56, "<i class=\"bi bi-receipt-cutoff me-2 text-success\"></i> Product Orders\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(57, "\n            ");

        builder.OpenComponent<NavLink>(58);
        builder.AddComponentParameter(59, "class", "btn nav-item-btn");
        builder.AddComponentParameter(60, "href", "admin/pricing");
        builder.AddComponentParameter(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(62, "ActiveClass", "active-nav-link");
        builder.AddAttribute(63, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(64, "<i class=\"bi bi-tags-fill me-2 text-warning\"></i> Pricing Plans\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(65, "\n            ");

        builder.OpenComponent<NavLink>(66);
        builder.AddComponentParameter(67, "class", "btn nav-item-btn");
        builder.AddComponentParameter(68, "href", "admin/unipos");
        builder.AddComponentParameter(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(70, "ActiveClass", "active-nav-link");
        builder.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(72, "<i class=\"bi bi-calculator me-2 text-danger\"></i> Unipos\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(73, "\n            ");

        builder.OpenComponent<NavLink>(74);
        builder.AddComponentParameter(75, "class", "btn nav-item-btn");
        builder.AddComponentParameter(76, "href", "admin/corecount");
        builder.AddComponentParameter(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(78, "ActiveClass", "active-nav-link");
        builder.AddAttribute(79, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(80, "<i class=\"bi bi-cpu me-2 text-primary\"></i> Core Count\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(81, "\n            ");

        builder.OpenComponent<NavLink>(82);
        builder.AddComponentParameter(83, "class", "btn nav-item-btn");
        builder.AddComponentParameter(84, "href", "admin/careers");
        builder.AddComponentParameter(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(86, "ActiveClass", "active-nav-link");
        builder.AddAttribute(87, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(88, "<i class=\"bi bi-briefcase-fill me-2 text-info\"></i> Careers\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(89, "\n            ");

        builder.OpenComponent<NavLink>(90);
        builder.AddComponentParameter(91, "class", "btn nav-item-btn");
        builder.AddComponentParameter(92, "href", "admin/employee-commission");
        builder.AddComponentParameter(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(94, "ActiveClass", "active-nav-link");
        builder.AddAttribute(95, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(96, "<i class=\"bi bi-currency-dollar me-2 text-success\"></i> Employee Commission\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(97, "\n            ");

        builder.OpenComponent<NavLink>(98);
        builder.AddComponentParameter(99, "class", "btn nav-item-btn");
        builder.AddComponentParameter(100, "href", "admin/sales-report");
        builder.AddComponentParameter(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(102, "ActiveClass", "active-nav-link");
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(104, "<i class=\"bi bi-bar-chart-fill me-2 text-warning\"></i> Sales Report\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(105, "\n            ");

        builder.OpenComponent<NavLink>(106);
        builder.AddComponentParameter(107, "class", "btn nav-item-btn");
        builder.AddComponentParameter(108, "href", "admin/team-leaders");
        builder.AddComponentParameter(109, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(110, "ActiveClass", "active-nav-link");
        builder.AddAttribute(111, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(112, "<i class=\"bi bi-people-fill me-2 text-info\"></i> Team Leaders\n            ")));
        builder.CloseComponent();
        builder.AddMarkupContent(113, "\n            ");

        builder.OpenComponent<NavLink>(114);
        builder.AddComponentParameter(115, "class", "btn nav-item-btn");
        builder.AddComponentParameter(116, "href", "admin/geo");
        builder.AddComponentParameter(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
        builder.AddComponentParameter(118, "ActiveClass", "active-nav-link");
        builder.AddAttribute(119, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(120, "<i class=\"bi bi-geo-alt-fill me-2 text-primary\"></i> Geo Management\n            ")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(121, "\n        \n        ");

        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "mt-auto pt-3 border-top border-secondary border-opacity-25");
        // MAUI gets an in-app button that goes through the auth service. Other hosts get a form
        // posted by the browser.
        if (AppEnvironment.IsMaui)
        {
            builder.OpenElement(124, "button");
            builder.AddAttribute(125, "type", "button");
            // HandleLogout returns a Task, and the EventCallback awaits it, re-rendering again
            // once LogoutAsync completes.
            builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleLogout));
            builder.AddAttribute(127, "class", "btn btn-outline-danger w-100 rounded-3 d-flex align-items-center justify-content-center gap-2");
            builder.AddMarkupContent(128, "<i class=\"bi bi-box-arrow-right\"></i> Sign Out\n                ");
            builder.CloseElement();
        }
        else
        {
            // This is raw markup with no Blazor handler, so submitting it is a normal browser POST
            // that leaves the app. Whatever the endpoint returns is shown next, and
            // isMobileMenuOpen is never touched.
            builder.AddMarkupContent(129, "<form action=\"/api/account/logout\" method=\"post\"><button type=\"submit\" class=\"btn btn-outline-danger w-100 rounded-3 d-flex align-items-center justify-content-center gap-2\"><i class=\"bi bi-box-arrow-right\"></i> Sign Out\n                    </button></form>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(130, "\n\n    \n    ");

        builder.OpenElement(131, "main");
        builder.AddAttribute(132, "class", "admin-main");
        // The routed page renders here. It is the only content that changes on navigation, while
        // the sidebar persists.
        builder.AddContent(133, Body);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(134, "\n\n");
        // The styles are re-emitted on every render. The 991.98px limit matches Bootstrap's lg
        // breakpoint, the same one d-lg-none uses. Below it, the sidebar becomes fixed, starts
        // 60px from the top beneath the header, and is translated -100% off-screen until
        // show-mobile resets the transform.
        builder.AddMarkupContent(135, "<style>\n    .admin-layout {\n        display: flex;\n        min-height: 100vh;\n        background-color: var(--bg-main, #0f172a);\n        color: var(--text-main, #f8fafc);\n    }\n\n    .admin-sidebar {\n        width: 260px;\n        background-color: #0f172a;\n        border-right: 1px solid rgba(255, 255, 255, 0.1);\n        padding: 1.5rem;\n        display: flex;\n        flex-direction: column;\n        flex-shrink: 0;\n    }\n\n    .admin-main {\n        flex-grow: 1;\n        padding: 2rem;\n        overflow-y: auto;\n    }\n\n    .nav-item-btn {\n        text-align: left;\n        background: transparent;\n        color: #94a3b8;\n        padding: 0.75rem 1rem;\n        border-radius: 8px;\n        text-decoration: none;\n        display: flex;\n        align-items: center;\n        transition: all 0.2s ease;\n    }\n\n    .nav-item-btn:hover {\n        background: rgba(255, 255, 255, 0.05) !important;\n        color: #f8fafc;\n    }\n\n    .active-nav-link {\n        background: rgba(59, 130, 246, 0.2) !important;\n        color: #60a5fa !important;\n        border: 1px solid rgba(59, 130, 246, 0.4);\n        font-weight: 600;\n    }\n\n    @media (max-width: 991.98px) {\n        .admin-layout {\n            flex-direction: column;\n        }\n\n        .admin-sidebar {\n            position: fixed;\n            top: 60px;\n            left: 0;\n            bottom: 0;\n            width: 280px;\n            z-index: 1050;\n            transform: translateX(-100%);\n            transition: transform 0.3s ease-in-out;\n            box-shadow: 4px 0 15px rgba(0, 0, 0, 0.5);\n            background-color: #0f172a !important;\n        }\n\n        .admin-sidebar.show-mobile {\n            transform: translateX(0);\n        }\n\n        .admin-main {\n            padding: 1.25rem;\n        }\n    }\n</style>");
    }

    /// <summary>
    /// Invoked through an EventCallback, so the re-render that follows swaps the icon and sidebar
    /// class. Two clicks return it to closed.
    /// </summary>
    private void ToggleMobileMenu()
    {
        isMobileMenuOpen = !isMobileMenuOpen;
    }

    /// <summary>
    /// Setting false repeatedly has no further effect, so nav links call this on desktop widths
    /// too, where the flag has no visible result.
    /// </summary>
    private void CloseMobileMenu()
    {
        isMobileMenuOpen = false;
    }

    /// <summary>
    /// The menu is cleared before navigating, so the render after the click already shows the
    /// sidebar closed. Here uri is always "/", the app root.
    /// </summary>
    private void NavigateTo(string uri)
    {
        CloseMobileMenu();
        Navigation.NavigateTo(uri);
    }

    /// <summary>
    /// The menu is closed before the await, so it is already hidden in the render that follows. No
    /// navigation happens here, and any redirect after logout is left to LogoutAsync.
    /// </summary>
    private async Task HandleLogout()
    {
        CloseMobileMenu();
        await AuthService.LogoutAsync();
    }
}
