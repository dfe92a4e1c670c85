/*
 * Builds the team-lead navigation by hand: a header shown only on narrow screens, with a logo link
 * and a toggle button, then an aside holding a desktop logo, seven NavLink entries and a sign-out
 * area. A single flag, isMobileMenuOpen, drives both the toggle icon and the show-mobile class.
 * Below lg, the stylesheet shows the sidebar only when that class is present. Logo clicks, nav
 * link clicks and the MAUI logout all close the menu before they act. Under MAUI, sign-out goes
 * through IAuthService.LogoutAsync; on other hosts it is a plain HTML form post to the logout
 * endpoint.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Services;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Layout
{
    public class TeamLeadNavMenu : ComponentBase
    {
        [Inject]
        private IAuthService AuthService { get; set; } = default!;

        [Inject]
        private IAppEnvironment AppEnvironment { get; set; } = default!;

        [Inject]
        private AuthenticationStateProvider AuthStateProvider { get; set; } = default!;

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        /// <summary>
        /// Starts false, so on narrow screens the sidebar stays hidden until the toggle is pressed.
        /// The handlers that change it are EventCallbacks created with this component as receiver,
        /// so the component re-renders after each one and the class and icon update.
        /// </summary>
        private bool isMobileMenuOpen = false;

        /// <summary>
        /// Inserted as raw markup into both logo links, so it must stay well-formed HTML.
        /// </summary>
        private const string LogoMarkup = "<i class=\"bi bi-shield-lock-fill\" style=\"color: #6366f1;\"></i> TeamLead Portal";

        /// <summary>
        /// Shared by the MAUI button and the form button so both look the same. Because it is
        /// concatenated into a quoted attribute in the form markup, it must not contain a double
        /// quote.
        /// </summary>
        private const string SignOutButtonClass = "btn btn-danger w-100 rounded-3 py-2 fw-semibold d-flex align-items-center justify-content-center gap-2";

        /// <summary>
        /// Concatenated into a quoted style attribute in the form markup just like the class
        /// string, so the same no-double-quote rule applies.
        /// </summary>
        private const string SignOutButtonStyle = "background: rgba(239, 68, 68, 0.2); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.4);";

        /// <summary>
        /// Under the 992px breakpoint, .teamlead-sidebar is display:none !important unless
        /// show-mobile is also present. That rule is the only way the sidebar becomes visible on
        /// narrow screens.
        /// </summary>
        private const string MenuStyles = @"<style>
    .teamlead-sidebar {
        width: 260px;
        background-color: #0f172a;
        border-right: 1px solid rgba(255, 255, 255, 0.1);
        padding: 1.5rem;
        display: flex;
        flex-direction: column;
        flex-shrink: 0;
        transition: all 0.3s ease-in-out;
    }

    .nav-item-link {
        text-align: left;
        background: transparent;
        color: var(--text-main, #f3f4f6);
        padding: 0.75rem 1rem;
        border-radius: 8px;
        text-decoration: none;
        display: flex;
        align-items: center;
        transition: background 0.2s;
    }

    .nav-item-link:hover {
        background: rgba(255, 255, 255, 0.08) !important;
        color: #ffffff !important;
    }

    .active-nav-link {
        background: rgba(99, 102, 241, 0.25) !important;
        color: #818cf8 !important;
        border: 1px solid rgba(99, 102, 241, 0.4);
        font-weight: 600;
    }

    @media (max-width: 991.98px) {
        .teamlead-sidebar {
            width: 100% !important;
            border-right: none !important;
            border-bottom: 1px solid rgba(255, 255, 255, 0.1) !important;
            display: none !important;
            padding: 1rem 1.5rem 1.5rem 1.5rem !important;
        }

        .teamlead-sidebar.show-mobile {
            display: flex !important;
        }
    }
</style>";

        /// <summary>
        /// Sequence numbers are fixed literals, so each element keeps the same identity across
        /// renders. The IsMaui sign-out branch uses different numbers for each side so the diff never
        /// mixes them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Mobile header with logo and menu toggle
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "teamlead-mobile-header d-lg-none d-flex align-items-center justify-content-between p-3");
            builder.AddAttribute(2, "style", "background-color: #0f172a; border-bottom: 1px solid rgba(255, 255, 255, 0.1); width: 100%;");

            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", "/");
            // The handler closes the menu and then navigates to the root.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
            // Preventing the default stops the browser from also following the href, so the only
            // navigation is the one NavigateTo performs.
            builder.AddEventPreventDefaultAttribute(6, "onclick", true);
            builder.AddAttribute(7, "class", "logo d-flex align-items-center gap-2 text-decoration-none fw-bold fs-5 text-light");
            builder.AddMarkupContent(8, LogoMarkup);
            builder.CloseElement();

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-outline-light btn-sm border-0 fs-3 p-1 shadow-none");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMobileMenu));
            builder.AddAttribute(13, "aria-label", "Toggle navigation");
            builder.OpenElement(14, "i");
            // Shows a close icon while the menu is open and a list icon while it is shut; the
            // re-render after ToggleMobileMenu swaps it.
            builder.AddAttribute(15, "class", "bi " + (isMobileMenuOpen ? "bi-x-lg" : "bi-list"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Sidebar
            builder.OpenElement(16, "aside");
            // When the menu is closed this yields "teamlead-sidebar " with a trailing space, which
            // the browser ignores.
            builder.AddAttribute(17, "class", "teamlead-sidebar " + (isMobileMenuOpen ? "show-mobile" : ""));

            builder.OpenElement(18, "div");
            // d-none d-lg-flex shows this logo block only at lg width and above, the opposite of
            // the mobile header.
            builder.AddAttribute(19, "class", "d-none d-lg-flex align-items-center mb-4");
            builder.OpenElement(20, "a");
            builder.AddAttribute(21, "href", "/");
            // This is the desktop copy of the logo link with the same closing behaviour. It is
            // hidden below lg, where the mobile header's logo takes over.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo("/")));
            builder.AddEventPreventDefaultAttribute(23, "onclick", true);
            builder.AddAttribute(24, "class", "logo text-decoration-none fw-bold fs-4 text-light d-flex align-items-center gap-2");
            builder.AddMarkupContent(25, LogoMarkup);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "nav");
            builder.AddAttribute(27, "class", "d-flex flex-column gap-2 flex-grow-1");
            // Only Dashboard passes NavLinkMatch.All, so it is highlighted only on an exact URL
            // match. The others use NavLink's default prefix matching, so a deeper path such as
            // teamlead/careers/5 still highlights Careers. The hrefs have no leading slash and
            // resolve against the app's base URI.
            AddNavLink(builder, 28, "teamlead/dashboard", "bi bi-speedometer2 me-2 text-primary", "Dashboard", matchAll: true);
            AddNavLink(builder, 29, "teamlead/constituency", "bi bi-building-gear me-2 text-info", "Allotted Constituency");
            AddNavLink(builder, 30, "teamlead/careers", "bi bi-briefcase-fill me-2 text-primary", "Careers");
            AddNavLink(builder, 31, "teamlead/product-orders", "bi bi-box-seam-fill me-2 text-warning", "Product Orders");
            AddNavLink(builder, 32, "teamlead/sales-report", "bi bi-graph-up-arrow me-2 text-success", "Sales Report");
            AddNavLink(builder, 33, "teamlead/profile", "bi bi-person-circle me-2 text-success", "My Profile");
            AddNavLink(builder, 34, "teamlead/change-password", "bi bi-key-fill me-2 text-danger", "Change Password");
            builder.CloseElement();

            // Sign out
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "mt-auto pt-3 border-top border-secondary border-opacity-25");
            // The MAUI branch uses sequences 37–42 and the form branch uses 43, so switching
            // branches never reuses a frame.
            if (AppEnvironment.IsMaui)
            {
                builder.OpenElement(37, "button");
                builder.AddAttribute(38, "type", "button");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleLogout));
                builder.AddAttribute(40, "class", SignOutButtonClass);
                builder.AddAttribute(41, "style", SignOutButtonStyle);
                builder.AddMarkupContent(42, "<i class=\"bi bi-box-arrow-right\"></i> Sign Out");
                builder.CloseElement();
            }
            else
            {
                // The form posts through a normal browser request outside Blazor's event handling,
                // so CloseMobileMenu is not called on this path.
                builder.AddMarkupContent(43,
                    "<form action=\"/api/account/logout\" method=\"post\">" +
                    "<button type=\"submit\" class=\"" + SignOutButtonClass + "\" style=\"" + SignOutButtonStyle + "\">" +
                    "<i class=\"bi bi-box-arrow-right\"></i> Sign Out</button></form>");
            }
            builder.CloseElement();

            builder.CloseElement();

            // Appended after the aside closes, as a sibling of the header and the sidebar.
            builder.AddMarkupContent(44, MenuStyles);
        }

        /// <summary>
        /// OpenRegion gives each link its own sequence space, so the inner numbers 0–6 can repeat
        /// on every call. For example, Dashboard gets region 28 and adds Match at 3, while Careers
        /// (region 30) skips 3. Skipping is allowed because sequences only need to increase.
        /// </summary>
        private void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string iconClass, string text, bool matchAll = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavLink>(0);
            builder.AddComponentParameter(1, "class", "btn nav-item-link");
            builder.AddComponentParameter(2, "href", href);
            if (matchAll)
            {
                builder.AddComponentParameter(3, "Match", NavLinkMatch.All);
            }
            // NavLink passes unmatched parameters such as class, href and onclick through to its
            // anchor, so a click closes the mobile menu while NavLink's own routing still handles
            // the navigation.
            builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
            builder.AddComponentParameter(5, "ActiveClass", "active-nav-link");
            // iconClass and text are concatenated into markup without encoding; every call in
            // BuildRenderTree passes literal strings.
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, "<i class=\"" + iconClass + "\"></i> " + text)));
            builder.CloseComponent();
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

        /// <summary>
        /// Closes the menu before navigating, so the menu is already shut when the page changes.
        /// </summary>
        private void NavigateTo(string uri)
        {
            CloseMobileMenu();
            Navigation.NavigateTo(uri);
        }

        /// <summary>
        /// The menu is closed first. What happens after logout, such as a redirect or a state
        /// change, depends on the IAuthService implementation.
        /// </summary>
        private async Task HandleLogout()
        {
            CloseMobileMenu();
            await AuthService.LogoutAsync();
        }
    }
}
