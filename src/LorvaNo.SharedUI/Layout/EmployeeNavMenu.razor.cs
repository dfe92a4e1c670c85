/*
 * Renders the employee portal's navigation as a hand-built Blazor render tree: a small-screen
 * header with a toggle button, a sidebar of NavLink entries, a sign-out area and an inline style
 * block. The private flag isMobileMenuOpen is the component's only mutable state. The toggle flips
 * it, and the logo, link and in-app sign-out handlers clear it. The flag picks both the header
 * icon and whether the sidebar carries the show-mobile class. Each link is emitted through
 * AddNavLink inside its own region. Sign-out goes through the injected auth service when
 * AppEnvironment.IsMaui is true, otherwise through a posted HTML form.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Layout
{
    public class EmployeeNavMenu : ComponentBase
    {
        /// <summary>
        /// Shared by both sign-out variants: passed as attributes to the rendered button and
        /// concatenated into the form markup, so a change here alters both.
        /// </summary>
        private const string SignOutButtonClass = "btn btn-danger w-100 rounded-3 py-2 fw-semibold d-flex align-items-center justify-content-center gap-2";
        private const string SignOutButtonStyle = "background: rgba(239, 68, 68, 0.2); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.4);";

        /// <summary>
        /// Rendered as raw markup after the sidebar on every render. Below 992px wide the media
        /// query hides .employee-sidebar entirely, and only the show-mobile class, present while
        /// isMobileMenuOpen is true, shows it again.
        /// </summary>
        private const string Styles = "<style>\n    .employee-sidebar {\n        width: 260px;\n        background-color: #0f172a;\n        border-right: 1px solid rgba(255, 255, 255, 0.1);\n        padding: 1.5rem;\n        display: flex;\n        flex-direction: column;\n        flex-shrink: 0;\n        transition: all 0.3s ease-in-out;\n    }\n\n    .nav-item-link {\n        text-align: left;\n        background: transparent;\n        color: var(--text-main, #f3f4f6);\n        padding: 0.75rem 1rem;\n        border-radius: 8px;\n        text-decoration: none;\n        display: flex;\n        align-items: center;\n        transition: background 0.2s;\n    }\n\n    .nav-item-link:hover {\n        background: rgba(255, 255, 255, 0.08) !important;\n        color: #ffffff !important;\n    }\n\n    .active-nav-link {\n        background: rgba(59, 130, 246, 0.25) !important;\n        color: #60a5fa !important;\n        border: 1px solid rgba(59, 130, 246, 0.4);\n        font-weight: 600;\n    }\n\n    @media (max-width: 991.98px) {\n        .employee-sidebar {\n            width: 100% !important;\n            border-right: none !important;\n            border-bottom: 1px solid rgba(255, 255, 255, 0.1) !important;\n            display: none !important;\n            padding: 1rem 1.5rem 1.5rem 1.5rem !important;\n        }\n\n        .employee-sidebar.show-mobile {\n            display: flex !important;\n        }\n    }\n</style>";

        /// <summary>
        /// Starts false, so on small screens the sidebar stays hidden until the toggle is pressed.
        /// Handlers created with this component as receiver re-render it after they run, which is
        /// why no StateHasChanged call follows the flag changes.
        /// </summary>
        private bool isMobileMenuOpen = false;

        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = default!;
        [Inject] private NavigationManager Navigation { get; set; } = default!;
        [Inject] private IAuthService AuthService { get; set; } = default!;
        [Inject] private IAppEnvironment AppEnvironment { get; set; } = default!;

        /// <summary>
        /// Sequence numbers are fixed literals tied to source position, which the renderer's
        /// diffing relies on. Computing them or reusing one for a different element would make it
        /// mismatch elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Mobile header
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "employee-mobile-header d-lg-none d-flex align-items-center justify-content-between p-3");
            builder.AddAttribute(2, "style", "background-color: #0f172a; border-bottom: 1px solid rgba(255, 255, 255, 0.1); width: 100%;");
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", "/");
            // Clicking the logo closes the menu and then navigates to "/" in code.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
            // Stops the browser from following the href itself, so navigation happens only through
            // NavigateTo, after the menu flag is cleared.
            builder.AddEventPreventDefaultAttribute(6, "onclick", true);
            builder.AddAttribute(7, "class", "logo d-flex align-items-center gap-2 text-decoration-none fw-bold fs-5 text-light");
            builder.AddMarkupContent(8, "<i class=\"bi bi-person-badge-fill text-primary\"></i> Employee Portal\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n    ");
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", "btn btn-outline-light btn-sm border-0 fs-3 p-1 shadow-none");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMobileMenu));
            builder.AddAttribute(14, "aria-label", "Toggle navigation");
            builder.OpenElement(15, "i");
            // Shows a close icon while the menu is open and a list icon while it is closed.
            builder.AddAttribute(16, "class", "bi " + (isMobileMenuOpen ? "bi-x-lg" : "bi-list"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n\n\n");

            // Sidebar
            builder.OpenElement(18, "aside");
            // When the menu is closed this yields "employee-sidebar " with a trailing space, which
            // the browser treats the same as the bare class.
            builder.AddAttribute(19, "class", "employee-sidebar " + (isMobileMenuOpen ? "show-mobile" : ""));
            builder.OpenElement(20, "div");
            // This logo copy shows only at large widths, since the mobile header carries its own.
            builder.AddAttribute(21, "class", "d-none d-lg-flex align-items-center mb-4");
            builder.OpenElement(22, "a");
            builder.AddAttribute(23, "href", "/");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
            builder.AddEventPreventDefaultAttribute(25, "onclick", true);
            builder.AddAttribute(26, "class", "logo text-decoration-none fw-bold fs-4 text-light d-flex align-items-center gap-2");
            builder.AddMarkupContent(27, "<i class=\"bi bi-person-badge-fill text-primary\"></i> Employee Portal\n        ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n\n    ");

            builder.OpenElement(29, "nav");
            builder.AddAttribute(30, "class", "d-flex flex-column gap-2 flex-grow-1");
            // Only Dashboard uses exact matching, so it is highlighted only when the URL is
            // employee/dashboard itself. The other links use NavLink's default prefix matching and
            // stay active on deeper paths under their href.
            AddNavLink(builder, 31, "employee/dashboard", "bi-speedometer2", "text-primary", "Dashboard", matchAll: true);
            AddNavLink(builder, 32, "employee/profile", "bi-person-circle", "text-info", "My Profile");
            AddNavLink(builder, 33, "employee/change-password", "bi-key-fill", "text-warning", "Change Password");
            AddNavLink(builder, 34, "employee/ledger", "bi-journal-text", "text-success", "Ledger Report");
            AddNavLink(builder, 35, "employee/customers", "bi-people-fill", "text-info", "Customers");
            AddNavLink(builder, 36, "employee/salesman", "bi-briefcase-fill", "text-primary", "Salesman");
            AddNavLink(builder, 37, "employee/sm-ledger", "bi-book-half", "text-warning", "SM Ledger");
            AddNavLink(builder, 38, "employee/customersreceipt", "bi-receipt-cutoff", "text-success", "Salesman Receipt");
            // isLast omits the whitespace markup that otherwise follows each link.
            AddNavLink(builder, 39, "employee/constituency-careers", "bi-person-lines-fill", "text-info", "Constituency Careers", isLast: true);
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n\n    ");

            // Sign out
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "mt-auto pt-3 border-top border-secondary border-opacity-25");
            // In this mode sign-out is a component click handler that calls the injected service.
            if (AppEnvironment.IsMaui)
            {
                builder.OpenElement(43, "button");
                builder.AddAttribute(44, "type", "button");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleLogout));
                builder.AddAttribute(46, "class", SignOutButtonClass);
                builder.AddAttribute(47, "style", SignOutButtonStyle);
                builder.AddMarkupContent(48, "<i class=\"bi bi-box-arrow-right\"></i> Sign Out\n            ");
                builder.CloseElement();
            }
            else
            {
                // Otherwise sign-out is a plain HTML form posting to /api/account/logout, so the
                // browser sends a request itself instead of raising a component event, and the
                // menu flag is left as it is.
                builder.AddMarkupContent(49, "<form action=\"/api/account/logout\" method=\"post\"><button type=\"submit\" class=\"" + SignOutButtonClass + "\" style=\"" + SignOutButtonStyle + "\"><i class=\"bi bi-box-arrow-right\"></i> Sign Out\n                </button></form>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\n\n");
            builder.AddMarkupContent(51, Styles);
        }

        /// <summary>
        /// The region gives the inner calls their own sequence space, so every link reuses the
        /// literals 0 to 7 while the outer argument, 31 to 39, tells the links apart. The optional
        /// Match parameter at 3 leaves a gap when skipped rather than shifting later numbers,
        /// keeping them stable.
        /// </summary>
        private void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string icon, string iconColor, string text, bool matchAll = false, bool isLast = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavLink>(0);
            builder.AddComponentParameter(1, "class", "btn nav-item-link");
            builder.AddComponentParameter(2, "href", href);
            if (matchAll)
            {
                builder.AddComponentParameter(3, "Match", NavLinkMatch.All);
            }
            // NavLink passes attributes it does not declare through to its anchor, so this onclick
            // closes the mobile menu while the link's href still drives navigation.
            builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
            builder.AddComponentParameter(5, "ActiveClass", "active-nav-link");
            // The label is built as raw markup, so icon, iconColor and text enter the HTML exactly
            // as written. For example, "bi-key-fill", "text-warning" and "Change Password" give an
            // icon with both classes followed by that text.
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, $"<i class=\"bi {icon} me-2 {iconColor}\"></i> {text}\n        ")));
            builder.CloseComponent();
            if (!isLast)
            {
                builder.AddMarkupContent(7, "\n        ");
            }
            builder.CloseRegion();
        }

        private void ToggleMobileMenu()
        {
            isMobileMenuOpen = !isMobileMenuOpen;
        }

        private void CloseMobileMenu()
        {
            isMobileMenuOpen = false;
        }

        private void NavigateTo(string uri)
        {
            // Clearing the flag first means the render after this handler shows the menu closed at
            // the new location.
            CloseMobileMenu();
            Navigation.NavigateTo(uri);
        }

        private async Task HandleLogout()
        {
            // The flag is cleared before the await, so any render during or after logout shows the
            // menu shut.
            CloseMobileMenu();
            await AuthService.LogoutAsync();
        }
    }
}
