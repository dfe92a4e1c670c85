/*
 * Renders the site's top navigation bar as a hand-built Blazor render tree. It has a brand link, a
 * collapsible list of links (some shown only to signed-in users or certain roles) and a user area
 * that shows either Sign In and Register buttons or an account dropdown. Two private booleans are
 * the only UI state: one for whether the collapsible section is hidden and one for whether the
 * user dropdown is shown. Click handlers flip or reset them, ComponentBase re-renders after each
 * handled event, and BuildRenderTree reads them again to choose CSS classes and styles. Navigation
 * and sign-out both close the menus first, then call NavigationManager or IAuthService.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Layout;

public class NavMenu : ComponentBase
{
    /// <summary>
    /// Starts false so the dropdown is hidden on first render; when true, the list's class gains
    /// "show" and an inline display:block style is added.
    /// </summary>
    private bool isUserDropdownOpen = false;
    /// <summary>
    /// Starts true so the link section begins collapsed; NavMenuCssClass turns this into the
    /// Bootstrap classes for the section.
    /// </summary>
    private bool collapseNavMenu = true;

    [Inject]
    private IAppEnvironment AppEnvironment { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private IAuthService AuthService { get; set; }

    /// <summary>
    /// Example: true gives "collapse navbar-collapse", hidden below the lg breakpoint until
    /// toggled; false gives "navbar-collapse show". Because the nav uses navbar-expand-lg, wide
    /// screens show the links whatever the value.
    /// </summary>
    private string NavMenuCssClass => collapseNavMenu ? "collapse navbar-collapse" : "navbar-collapse show";

    /// <summary>
    /// The sequence numbers are fixed literals that Blazor's diffing uses to match frames between
    /// renders, so they must stay constant and rise in source order; new frames should get fresh
    /// numbers rather than reuse existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "navbar navbar-expand-lg navbar-dark bg-slate-900 border-bottom border-secondary border-opacity-25 sticky-top py-2.5 px-3");
        builder.AddAttribute(2, "style", "background-color: #0f172a; backdrop-filter: blur(12px);");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container-fluid max-w-7xl");

        builder.OpenElement(5, "a");
        builder.AddAttribute(6, "class", "navbar-brand d-flex align-items-center gap-2 fw-bold fs-4");
        builder.AddAttribute(7, "href", "/");
        // The click runs NavigateTo so both menus close before routing. The next line's
        // preventDefault stops the browser from also following the href itself.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
        builder.AddEventPreventDefaultAttribute(9, "onclick", true);
        builder.AddMarkupContent(10, "<i class=\"bi bi-box-seam-fill text-primary\"></i>\r\n            ");
        builder.AddMarkupContent(11, "<span style=\"background: linear-gradient(135deg, #f8fafc 0%, #a5b4fc 100%); -webkit-background-clip: text; -webkit-text-fill-color: transparent;\">Lanteza</span>\r\n            ");
        builder.AddMarkupContent(12, "<span class=\"badge bg-primary bg-opacity-25 text-primary fs-7 px-2 py-1 ms-1\">ERP</span>");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n\r\n        ");

        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "navbar-toggler border-0 shadow-none");
        builder.AddAttribute(16, "type", "button");
        // Flips the collapse flag; without this button the collapsed section could not be opened
        // on narrow screens.
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
        builder.AddMarkupContent(18, "<span class=\"navbar-toggler-icon\"></span>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n\r\n        ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", NavMenuCssClass);
        builder.AddAttribute(22, "id", "navbarContent");
        builder.OpenElement(23, "ul");
        builder.AddAttribute(24, "class", "navbar-nav me-auto mb-2 mb-lg-0 gap-1 ms-lg-4");

        builder.OpenElement(25, "li");
        builder.AddAttribute(26, "class", "nav-item");
        // NavLink passes unmatched parameters such as class and onclick on to the anchor it
        // renders, and adds an active class when the current URL matches href.
        builder.OpenComponent<NavLink>(27);
        builder.AddComponentParameter(28, "class", "nav-link px-3 fw-medium");
        builder.AddComponentParameter(29, "href", "");
        // An empty href is the base URI, and the default prefix match would mark this link active
        // on every page; NavLinkMatch.All makes it active only on the exact root.
        builder.AddComponentParameter(30, "Match", NavLinkMatch.All);
        // CloseNavMenu sets the flag rather than toggling it, so picking a link always leaves the
        // section collapsed. NavLink still performs the navigation, since default is not prevented
        // here.
        builder.AddComponentParameter(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(link =>
            link.AddMarkupContent(33, "<i class=\"bi bi-shop me-1 text-primary\"></i> Store\r\n                    ")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n                ");

        builder.OpenElement(35, "li");
        builder.AddAttribute(36, "class", "nav-item");
        builder.OpenComponent<NavLink>(37);
        builder.AddComponentParameter(38, "class", "nav-link px-3 fw-medium");
        // Relative hrefs resolve against the base URI. The default prefix match keeps this link
        // active on sub-paths under careers.
        builder.AddComponentParameter(39, "href", "careers");
        builder.AddComponentParameter(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
        builder.AddAttribute(41, "ChildContent", (RenderFragment)(link =>
            link.AddMarkupContent(42, "<i class=\"bi bi-briefcase me-1 text-info\"></i> Careers\r\n                    ")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n                ");

        // With no Roles this shows its content to any authenticated user. It has no NotAuthorized
        // fragment, so anonymous users see nothing here.
        builder.OpenComponent<AuthorizeView>(44);
        builder.AddAttribute(45, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(46, "li");
            content.AddAttribute(47, "class", "nav-item");
            content.OpenComponent<NavLink>(48);
            content.AddComponentParameter(49, "class", "nav-link px-3 fw-medium");
            content.AddComponentParameter(50, "href", "orders");
            content.AddComponentParameter(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
            content.AddAttribute(52, "ChildContent", (RenderFragment)(link =>
                link.AddMarkupContent(53, "<i class=\"bi bi-grid-3x3-gap-fill me-1 text-success\"></i> My Apps\r\n                            ")));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(54, "\r\n                ");

        builder.OpenComponent<AuthorizeView>(55);
        // Roles is a comma-separated list and membership in any one of them is enough. Admin
        // appears in this list and in the next two, so an Admin sees every portal link.
        builder.AddComponentParameter(56, "Roles", "Employee,Admin");
        builder.AddAttribute(57, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(58, "li");
            content.AddAttribute(59, "class", "nav-item");
            content.OpenComponent<NavLink>(60);
            content.AddComponentParameter(61, "class", "nav-link px-3 fw-medium");
            content.AddComponentParameter(62, "href", "employee/dashboard");
            content.AddComponentParameter(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
            content.AddAttribute(64, "ChildContent", (RenderFragment)(link =>
                link.AddMarkupContent(65, "<i class=\"bi bi-person-badge-fill me-1 text-warning\"></i> Employee Portal\r\n                            ")));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(66, "\r\n                ");

        builder.OpenComponent<AuthorizeView>(67);
        // Both the TeamLead and TeamLeader role names are accepted here.
        builder.AddComponentParameter(68, "Roles", "TeamLead,TeamLeader,Admin");
        builder.AddAttribute(69, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(70, "li");
            content.AddAttribute(71, "class", "nav-item");
            content.OpenComponent<NavLink>(72);
            content.AddComponentParameter(73, "class", "nav-link px-3 fw-medium");
            content.AddComponentParameter(74, "href", "teamlead/dashboard");
            content.AddComponentParameter(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
            content.AddAttribute(76, "ChildContent", (RenderFragment)(link =>
                link.AddMarkupContent(77, "<i class=\"bi bi-people-fill me-1 text-info\"></i> TeamLead Portal\r\n                            ")));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(78, "\r\n                ");

        builder.OpenComponent<AuthorizeView>(79);
        builder.AddComponentParameter(80, "Roles", "Admin");
        builder.AddAttribute(81, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(82, "li");
            content.AddAttribute(83, "class", "nav-item");
            content.OpenComponent<NavLink>(84);
            content.AddComponentParameter(85, "class", "nav-link px-3 fw-medium text-primary");
            content.AddComponentParameter(86, "href", "admin");
            content.AddComponentParameter(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseNavMenu));
            content.AddAttribute(88, "ChildContent", (RenderFragment)(link =>
                link.AddMarkupContent(89, "<i class=\"bi bi-shield-lock-fill me-1\"></i> Admin Panel\r\n                            ")));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(90, "\r\n\r\n            ");

        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "d-flex align-items-center gap-2 mt-2 mt-lg-0");
        // This AuthorizeView supplies both fragments, so exactly one of the account dropdown or
        // the Sign In/Register pair renders, depending on authentication state.
        builder.OpenComponent<AuthorizeView>(93);
        builder.AddAttribute(94, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(95, "div");
            content.AddAttribute(96, "class", "dropdown");
            content.OpenElement(97, "button");
            content.AddAttribute(98, "class", "btn btn-outline-light btn-sm dropdown-toggle d-flex align-items-center gap-2 px-3 py-2 rounded-3 border-opacity-25");
            content.AddAttribute(99, "type", "button");
            content.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleUserDropdown));
            content.AddMarkupContent(101, "<i class=\"bi bi-person-circle fs-5 text-primary\"></i>\r\n                                ");
            content.OpenElement(102, "span");
            // If the identity has no name, AddContent renders nothing and the button shows only
            // the icon.
            content.AddContent(103, context.User.Identity?.Name);
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(104, "\r\n                            ");

            content.OpenElement(105, "ul");
            // When closed, the class ends with a trailing space and no "show"; when open, "show"
            // is appended.
            content.AddAttribute(106, "class", "dropdown-menu dropdown-menu-end shadow-lg border-0 mt-2 bg-slate-800 text-light " + (isUserDropdownOpen ? "show" : ""));
            // The inline style applies only while open; when closed it is an empty string and
            // Bootstrap's dropdown-menu class keeps the list hidden.
            content.AddAttribute(107, "style", isUserDropdownOpen ? "display: block; position: absolute; background-color: #1e293b; border: 1px solid rgba(255,255,255,0.1) !important;" : "");
            content.OpenElement(108, "li");
            content.OpenElement(109, "a");
            content.AddAttribute(110, "class", "dropdown-item text-light");
            content.AddAttribute(111, "href", "orders");
            // CloseAllMenus resets both flags, and default is not prevented, so the anchor's href
            // still navigates to orders.
            content.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAllMenus));
            content.AddMarkupContent(113, "<i class=\"bi bi-app-indicator me-2 text-primary\"></i>My Purchased Apps");
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(114, "\r\n                                ");
            content.AddMarkupContent(115, "<li><hr class=\"dropdown-divider border-secondary opacity-25\"></li>\r\n                                ");
            content.OpenElement(116, "li");
            content.OpenElement(117, "button");
            content.AddAttribute(118, "class", "dropdown-item text-danger");
            // Sign-out closes both menus first, then awaits the auth service.
            content.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleLogout));
            content.AddMarkupContent(120, "<i class=\"bi bi-box-arrow-right me-2\"></i>Sign Out\r\n                                    ");
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.AddAttribute(121, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            content.OpenElement(122, "a");
            content.AddAttribute(123, "class", "btn btn-outline-primary btn-sm px-3 fw-semibold rounded-3");
            content.AddAttribute(124, "href", "/login");
            // Same pattern as the brand link: the handler closes the menus and routes, and the
            // next line stops the browser from following /login itself.
            content.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/login")));
            content.AddEventPreventDefaultAttribute(126, "onclick", true);
            content.AddMarkupContent(127, "<i class=\"bi bi-box-arrow-in-right me-1\"></i> Sign In\r\n                        ");
            content.CloseElement();
            content.AddMarkupContent(128, "\r\n                        ");
            content.OpenElement(129, "a");
            content.AddAttribute(130, "class", "btn btn-primary btn-sm px-3 fw-semibold rounded-3");
            content.AddAttribute(131, "href", "/register");
            content.AddAttribute(132, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/register")));
            content.AddEventPreventDefaultAttribute(133, "onclick", true);
            content.AddMarkupContent(134, "<i class=\"bi bi-person-plus me-1\"></i> Register\r\n                        ");
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // These close, in reverse order of opening, the navbarContent div, the container div and
        // the nav. Every Open needs a matching Close or later elements nest in the wrong parent.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Wired only to the toggler button; each click reverses the current collapse state.
    /// </summary>
    private void ToggleNavMenu()
    {
        collapseNavMenu = !collapseNavMenu;
    }

    private void CloseNavMenu()
    {
        collapseNavMenu = true;
    }

    /// <summary>
    /// Each click on the name button reverses the dropdown state; it stays open until clicked again
    /// or a handler calls CloseAllMenus.
    /// </summary>
    private void ToggleUserDropdown()
    {
        isUserDropdownOpen = !isUserDropdownOpen;
    }

    /// <summary>
    /// Resets both flags at once. It runs before every NavigateTo and before logout, so the
    /// re-render after the event shows both menus closed.
    /// </summary>
    private void CloseAllMenus()
    {
        collapseNavMenu = true;
        isUserDropdownOpen = false;
    }

    private void NavigateTo(string uri)
    {
        CloseAllMenus();
        // forceLoad false keeps navigation inside the app's router without a full page reload.
        // replace false adds a browser history entry rather than overwriting the current one.
        Navigation.NavigateTo(uri, false, false);
    }

    private async Task HandleLogout()
    {
        // ComponentBase re-renders when an async handler yields, so the menus appear closed while
        // LogoutAsync is still running.
        CloseAllMenus();
        await AuthService.LogoutAsync();
    }
}
