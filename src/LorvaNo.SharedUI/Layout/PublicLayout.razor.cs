/*
 * Builds the public site's page chrome by hand with a RenderTreeBuilder: a fixed top navbar, a
 * Bootstrap offcanvas menu for small screens, the routed page body and a footer. BuildRenderTree
 * wraps the navbar, offcanvas and footer helpers in separate regions, so each helper can number
 * its frames from zero without clashing with the outer sequence. What appears depends on two
 * inputs. AuthorizeView components choose between signed-in and anonymous content. The injected
 * IsMaui flag hides the landing-page anchors and Careers links and replaces the posted sign-out
 * form with a button that calls the auth service. Only injected services and constant data are
 * held; nothing changes between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Layout;

public class PublicLayout : LayoutComponentBase
{
    /// <summary>
    /// BrandName is interpolated into raw markup in the navbar, the offcanvas header and the
    /// footer. AddMarkupContent does not HTML-encode it, so it must not contain markup characters.
    /// </summary>
    private const string BrandName = "Arvenza";
    /// <summary>
    /// These inline style strings reach the portal buttons through AddRoleLink, giving each role
    /// group its own colour.
    /// </summary>
    private const string AdminGradient = "background: linear-gradient(135deg, #f59e0b 0%, #d97706 100%);";
    private const string TeamLeadGradient = "background: linear-gradient(135deg, #6366f1 0%, #4f46e5 100%);";
    private const string EmployeeGradient = "background: linear-gradient(135deg, #3b82f6 0%, #1d4ed8 100%);";

    /// <summary>
    /// Each pair becomes a link to "/#anchor" in both the desktop list and the offcanvas menu, in
    /// this order. Anchors and labels go into raw markup unencoded.
    /// </summary>
    private static readonly (string Anchor, string Label)[] Sections =
    {
        ("products", "Products"),
        ("features", "Features"),
        ("how-it-works", "How It Works"),
        ("pricing", "Pricing"),
        ("testimonials", "Testimonials"),
        ("faq", "FAQ")
    };

    [Inject]
    private IAuthService AuthService { get; set; } = default!;

    [Inject]
    private IAppEnvironment AppEnvironment { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Sequence numbers here must stay fixed per source position so the renderer can diff reliably;
    /// each helper's numbering restarts inside its own region.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "public-layout");

        // Without the region, BuildNavbar's numbers starting at 0 would collide with this method's
        // numbers in the same element scope.
        builder.OpenRegion(2);
        BuildNavbar(builder);
        builder.CloseRegion();

        builder.OpenRegion(3);
        BuildMobileNav(builder);
        builder.CloseRegion();

        builder.OpenElement(4, "main");
        // Offsets the body below the fixed-top navbar, which is taken out of normal flow, so page
        // content does not start underneath it.
        builder.AddAttribute(5, "style", "padding-top: 80px;");
        // Body is the routed page content supplied by LayoutComponentBase.
        builder.AddContent(6, Body);
        builder.CloseElement();

        builder.OpenRegion(7);
        BuildFooter(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }

    private void BuildNavbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "navbar navbar-expand-lg fixed-top");
        builder.AddAttribute(2, "id", "navbar");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container");

        builder.OpenComponent<NavLink>(5);
        builder.AddComponentParameter(6, "class", "navbar-brand d-flex align-items-center gap-2");
        // An empty href resolves to the app's base URI. With NavLinkMatch.All, the logo gets the
        // active class only when the current URL is exactly that root.
        builder.AddComponentParameter(7, "href", "");
        builder.AddComponentParameter(8, nameof(NavLink.Match), NavLinkMatch.All);
        builder.AddComponentParameter(9, "id", "nav-logo");
        builder.AddComponentParameter(10, nameof(NavLink.ChildContent), (RenderFragment)(b =>
            b.AddMarkupContent(0, $"<div class=\"nav-logo-icon\">A</div><span class=\"fw-bold text-light\">{BrandName}</span>")));
        builder.CloseComponent();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "d-flex align-items-center gap-2");
        // This compact pair is hidden at the lg breakpoint and up (d-lg-none); on wide screens the
        // right-hand group below takes over. Anonymous users get Log In, signed-in users get My
        // Apps.
        builder.OpenComponent<AuthorizeView>(13);
        builder.AddComponentParameter(14, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
            AddNavLink(b, 0, "login", "btn btn-outline-primary btn-sm rounded-pill d-lg-none me-1 px-3", "Log In")));
        builder.AddComponentParameter(15, "Authorized", (RenderFragment<AuthenticationState>)(_ => b =>
            AddNavLink(b, 0, "orders", "btn btn-outline-light btn-sm rounded-pill d-lg-none me-1 px-3", "My Apps")));
        builder.CloseComponent();
        // The toggler targets #mobileNav, the id set on the offcanvas container in BuildMobileNav;
        // renaming one requires renaming the other.
        builder.AddMarkupContent(16, "<button class=\"navbar-toggler border-0 shadow-none\" type=\"button\" data-bs-toggle=\"offcanvas\" data-bs-target=\"#mobileNav\" aria-controls=\"mobileNav\" aria-label=\"Toggle navigation\"><span class=\"navbar-toggler-icon\"></span></button>");
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "collapse navbar-collapse justify-content-center");
        builder.AddAttribute(19, "id", "navbarNav");
        builder.OpenElement(20, "ul");
        builder.AddAttribute(21, "class", "navbar-nav gap-lg-4 gap-3");
        // In MAUI no section anchors or Careers link are added, and the ul is still emitted empty.
        if (!AppEnvironment.IsMaui)
        {
            foreach (var (anchor, label) in Sections)
            {
                builder.AddMarkupContent(22, $"<li class=\"nav-item\"><a class=\"nav-link\" href=\"/#{anchor}\">{label}</a></li>");
            }

            // This AuthorizeView has only a NotAuthorized fragment, so Careers shows here only to
            // anonymous users and signed-in users see nothing in its place.
            builder.OpenComponent<AuthorizeView>(23);
            builder.AddComponentParameter(24, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
                AddNavLink(b, 0, "careers", "nav-link fw-bold", "Careers")));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-none d-lg-flex align-items-center gap-3");
        // Desktop-only account area (d-none d-lg-flex). Signed-in users get the full set from
        // BuildAccountLinks with offcanvas false.
        builder.OpenComponent<AuthorizeView>(27);
        builder.AddComponentParameter(28, "Authorized", (RenderFragment<AuthenticationState>)(_ => b =>
            BuildAccountLinks(b, false)));
        builder.AddComponentParameter(29, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
            AddNavLink(b, 0, "login", "nav-link fw-bold", "Log In")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildMobileNav(RenderTreeBuilder builder)
    {
        // tabindex -1 and aria-labelledby follow Bootstrap's offcanvas markup; the label id
        // matches the h5 in the header markup below.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "offcanvas offcanvas-end");
        builder.AddAttribute(2, "tabindex", "-1");
        builder.AddAttribute(3, "id", "mobileNav");
        builder.AddAttribute(4, "aria-labelledby", "mobileNavLabel");
        builder.AddMarkupContent(5,
            "<div class=\"offcanvas-header\"><h5 class=\"offcanvas-title\" id=\"mobileNavLabel\"><span class=\"d-flex align-items-center gap-2\">" +
            $"<div class=\"nav-logo-icon nav-logo-icon-sm\">A</div><span class=\"text-light\">{BrandName}</span></span></h5>" +
            "<button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"offcanvas\" aria-label=\"Close\"></button></div>");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "offcanvas-body d-flex flex-column gap-3");
        if (!AppEnvironment.IsMaui)
        {
            foreach (var (anchor, label) in Sections)
            {
                // data-bs-dismiss closes the offcanvas when a section link is tapped, so the panel
                // does not stay open over the scrolled-to section.
                builder.AddMarkupContent(8, $"<a href=\"/#{anchor}\" class=\"nav-link fs-5\" data-bs-dismiss=\"offcanvas\">{label}</a>");
            }

            // Unlike the desktop list, this Careers link sits outside any AuthorizeView, so it
            // also appears for signed-in users.
            AddNavLink(builder, 9, "careers", "nav-link fs-5", "Careers", dismissOffcanvas: true);
        }
        builder.AddMarkupContent(10, "<hr class=\"border-secondary\">");

        builder.OpenComponent<AuthorizeView>(11);
        builder.AddComponentParameter(12, "Authorized", (RenderFragment<AuthenticationState>)(_ => b =>
            BuildAccountLinks(b, true)));
        builder.AddComponentParameter(13, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
            AddNavLink(b, 0, "login", "nav-link fs-5 fw-bold", "Log In", dismissOffcanvas: true)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shared by the desktop bar (offcanvas false) and the offcanvas menu (true). The flag picks
    /// larger sizing and adds data-bs-dismiss. Callers invoke it only from an Authorized fragment,
    /// so every link here is for authenticated users. Each role link has its own AuthorizeView, so
    /// a user in several roles sees several portal buttons.
    /// </summary>
    private void BuildAccountLinks(RenderTreeBuilder builder, bool offcanvas)
    {
        var portalClass = offcanvas
            ? "btn btn-aether-primary rounded-pill mb-2"
            : "btn btn-aether-primary btn-sm rounded-pill";

        AddNavLink(builder, 0, "orders", offcanvas ? "nav-link fs-5 fw-bold" : "nav-link fw-bold", "My Apps", dismissOffcanvas: offcanvas);
        AddRoleLink(builder, 1, "Admin", "admin", portalClass, AdminGradient, "Admin Panel", offcanvas);
        // AuthorizeView splits Roles on commas and authorizes a user in any listed role, so either
        // TeamLead or TeamLeader shows this portal.
        AddRoleLink(builder, 2, "TeamLead,TeamLeader", "teamlead/dashboard", portalClass, TeamLeadGradient, "TeamLead Portal", offcanvas);
        AddRoleLink(builder, 3, "Employee", "employee/dashboard", portalClass, EmployeeGradient, "Employee Portal", offcanvas);

        // In MAUI, Sign Out is a Blazor button whose click runs HandleLogout. Otherwise it is a
        // plain HTML form posting to /api/account/logout, a full browser request outside Blazor's
        // event handling.
        if (AppEnvironment.IsMaui)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleLogout));
            builder.AddAttribute(7, "class", offcanvas
                ? "btn btn-outline-danger rounded-pill w-100 mt-2"
                : "btn btn-outline-danger btn-sm rounded-pill border-0");
            if (offcanvas)
            {
                // Only the offcanvas variant closes the menu on click; the desktop button has no
                // panel to dismiss.
                builder.AddAttribute(8, "data-bs-dismiss", "offcanvas");
            }
            builder.AddContent(9, "Sign Out");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(10, offcanvas
                ? "<form action=\"/api/account/logout\" method=\"post\" class=\"d-grid mt-2\"><button type=\"submit\" class=\"btn btn-outline-danger rounded-pill\" data-bs-dismiss=\"offcanvas\">Sign Out</button></form>"
                : "<form action=\"/api/account/logout\" method=\"post\" style=\"display: inline;\"><button type=\"submit\" class=\"btn btn-outline-danger btn-sm rounded-pill border-0\">Sign Out</button></form>");
        }
    }

    /// <summary>
    /// The footer is mostly static markup. The Company column is built element by element because
    /// its Careers item depends on IsMaui.
    /// </summary>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "footer-section");
        builder.AddAttribute(2, "id", "footer");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row g-4 pb-5 mb-4 border-bottom border-secondary border-opacity-25");

        builder.AddMarkupContent(7,
            "<div class=\"col-lg-3 col-md-6\"><div class=\"d-flex align-items-center gap-2 mb-3\"><div class=\"nav-logo-icon nav-logo-icon-sm\">A</div>" +
            $"<span class=\"fw-bold fs-5 text-light\">{BrandName}</span></div>" +
            "<p class=\"text-secondary small mb-3\">The all-in-one ERP solution powering modern Indian businesses. Manage inventory, invoicing, accounting, and more from a single platform.</p>" +
            "<div class=\"d-flex gap-2\"><a href=\"#\" class=\"footer-social-link\" aria-label=\"Twitter\"><i class=\"bi bi-twitter-x\"></i></a>" +
            "<a href=\"#\" class=\"footer-social-link\" aria-label=\"LinkedIn\"><i class=\"bi bi-linkedin\"></i></a>" +
            "<a href=\"#\" class=\"footer-social-link\" aria-label=\"YouTube\"><i class=\"bi bi-youtube\"></i></a>" +
            "<a href=\"#\" class=\"footer-social-link\" aria-label=\"Instagram\"><i class=\"bi bi-instagram\"></i></a></div></div>");

        builder.AddMarkupContent(8,
            "<div class=\"col-lg-2 col-md-6 col-6\"><h4 class=\"footer-heading\">Product</h4><ul class=\"list-unstyled footer-links\">" +
            "<li><a href=\"/#features\">Features</a></li><li><a href=\"/#pricing\">Pricing</a></li><li><a href=\"#\">Integrations</a></li>" +
            "<li><a href=\"#\">Changelog</a></li><li><a href=\"#\">Roadmap</a></li></ul></div>");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-lg-2 col-md-6 col-6");
        builder.AddMarkupContent(11, "<h4 class=\"footer-heading\">Company</h4>");
        builder.OpenElement(12, "ul");
        builder.AddAttribute(13, "class", "list-unstyled footer-links");
        builder.AddMarkupContent(14, "<li><a href=\"#\">About Us</a></li><li><a href=\"#\">Blog</a></li>");
        // Mirrors the navbar: MAUI builds get no Careers entry.
        if (!AppEnvironment.IsMaui)
        {
            builder.OpenElement(15, "li");
            builder.OpenElement(16, "a");
            builder.AddAttribute(17, "href", "/careers");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/careers")));
            builder.AddContent(19, "Careers");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.AddMarkupContent(20, "<li><a href=\"#\">Press Kit</a></li><li><a href=\"#\">Partners</a></li>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(21,
            "<div class=\"col-lg-2 col-md-6 col-6\"><h4 class=\"footer-heading\">Resources</h4><ul class=\"list-unstyled footer-links\">" +
            "<li><a href=\"#\">Documentation</a></li><li><a href=\"#\">API Reference</a></li><li><a href=\"#\">Help Center</a></li>" +
            "<li><a href=\"#\">Community</a></li><li><a href=\"#\">Webinars</a></li></ul></div>");

        builder.AddMarkupContent(22,
            "<div class=\"col-lg-2 col-md-6 col-6\"><h4 class=\"footer-heading\">Legal</h4><ul class=\"list-unstyled footer-links\">" +
            "<li><a href=\"#\">Privacy Policy</a></li><li><a href=\"#\">Terms of Service</a></li><li><a href=\"#\">Cookie Policy</a></li>" +
            "<li><a href=\"#\">GDPR</a></li><li><a href=\"#\">SLA</a></li></ul></div>");
        builder.CloseElement();

        builder.AddMarkupContent(23,
            "<div class=\"d-flex flex-column flex-md-row align-items-center justify-content-between py-3 gap-2\">" +
            $"<p class=\"text-secondary small mb-0\">&copy; 2026 {BrandName}. All rights reserved. Made with \u2764\uFE0F in India</p>" +
            "<div class=\"d-flex gap-3\"><a href=\"#\" class=\"text-secondary small text-decoration-none footer-bottom-link\">Privacy</a>" +
            "<a href=\"#\" class=\"text-secondary small text-decoration-none footer-bottom-link\">Terms</a>" +
            "<a href=\"#\" class=\"text-secondary small text-decoration-none footer-bottom-link\">Cookies</a></div></div>");

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the link only for users holding one of the comma-separated roles. There is no
    /// NotAuthorized fragment, so other users get nothing. The region lets each caller pass its own
    /// sequence while the inner numbering restarts at 0.
    /// </summary>
    private static void AddRoleLink(RenderTreeBuilder builder, int sequence, string roles, string href, string cssClass, string style, string text, bool dismissOffcanvas)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, nameof(AuthorizeView.Roles), roles);
        builder.AddComponentParameter(2, "Authorized", (RenderFragment<AuthenticationState>)(_ => b =>
            AddNavLink(b, 0, href, cssClass, text, style, dismissOffcanvas)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The region isolates the inner sequence numbers 0 to 5, so callers can pass any sequence,
    /// including 0 inside fragments. NavLink forwards class, style and data-bs-dismiss as
    /// attributes on its anchor and appends its active class. style and data-bs-dismiss are added
    /// only when requested, so no empty attributes are emitted.
    /// </summary>
    private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string cssClass, string text, string? style = null, bool dismissOffcanvas = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<NavLink>(0);
        builder.AddComponentParameter(1, "href", href);
        builder.AddComponentParameter(2, "class", cssClass);
        if (style != null)
        {
            builder.AddComponentParameter(3, "style", style);
        }
        if (dismissOffcanvas)
        {
            builder.AddComponentParameter(4, "data-bs-dismiss", "offcanvas");
        }
        // AddContent HTML-encodes the text, unlike the interpolated markup strings elsewhere in
        // this layout.
        builder.AddComponentParameter(5, nameof(NavLink.ChildContent), (RenderFragment)(b => b.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wired only in the MAUI branch of BuildAccountLinks. It just awaits the auth service's logout
    /// and does no navigation itself.
    /// </summary>
    private async Task HandleLogout()
    {
        await AuthService.LogoutAsync();
    }
}
