/*
 * Renders the public landing page as a hand-built render tree: a products section driven by data,
 * wrapped on the web by fixed marketing sections that are left out when running inside MAUI.
 * OnInitializedAsync fills _products from the repository. If the fetch fails or takes longer than
 * four seconds, it uses a built-in list instead. BuildRenderTree reads _products and shows a
 * loading line while it is still null. Each product card's Demo link gets its URL and file name
 * from GetDemoUrl and GetDemoFileName, and DownloadDemoAsync reuses both so it can route the
 * download through DownloadService on MAUI.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages
{
    /// <summary>
    /// Serves the component at the site root and wraps it in PublicLayout, so the page, including
    /// the MAUI host, always shows that layout's chrome around the content built here.
    /// </summary>
    [Layout(typeof(LorvaNo.SharedUI.Layout.PublicLayout))]
    [Route("/")]
    public class Home : ComponentBase
    {
        /// <summary>
        /// Holds the products to show. Null means loading has not finished and BuildRenderTree
        /// shows the loading text. Once OnInitializedAsync assigns it, an empty sequence renders an
        /// empty card row.
        /// </summary>
        private IEnumerable<Product>? _products;

        // Injected properties (code-behind style)

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        /// <summary>
        /// Used only to turn stored image paths and download URLs into the URLs the page emits,
        /// through FormatImageUrl and FormatDownloadUrl.
        /// </summary>
        [Inject]
        private ApiService ApiService { get; set; } = default!;

        /// <summary>
        /// Called only on the MAUI path of DownloadDemoAsync. In a browser the anchor's own href
        /// and download attributes do the work instead.
        /// </summary>
        [Inject]
        private IDownloadService DownloadService { get; set; } = default!;

        /// <summary>
        /// IsMaui is read in three places: it hides the marketing sections, it controls whether the
        /// Demo click's default action is prevented, and it chooses whether DownloadDemoAsync
        /// fetches the file itself.
        /// </summary>
        [Inject]
        private IAppEnvironment AppEnvironment { get; set; } = default!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private IProductRepository ProductRepository { get; set; } = default!;

        /// <summary>
        /// Builds the tree directly rather than from markup. Every sequence number is a fixed
        /// literal tied to one source position, so the diff can match frames between renders.
        /// Reusing a number for a different position, or computing numbers at run time, would make
        /// the diff less efficient or mismatch content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the document title. Its text goes in as the ChildContent render
            // fragment, with its own sequence numbers inside the fragment.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "LantezaERP - Premium Software Solutions");
            }));
            builder.CloseComponent();

            // On MAUI the hero and logo blocks are skipped entirely. The products section then
            // becomes the first content after the title.
            if (!AppEnvironment.IsMaui)
            {
                builder.AddMarkupContent(3, HeroMarkup);
                builder.AddMarkupContent(4, LogosMarkup);
            }

            // The id "products" makes this section reachable as an in-page anchor. The section and
            // its container div stay open until after the loading or card output and are closed
            // together near the end of the method.
            builder.OpenElement(5, "section");
            builder.AddAttribute(6, "class", "products-section position-relative");
            builder.AddAttribute(7, "id", "products");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container position-relative");
            builder.AddAttribute(10, "style", "z-index: 1;");
            // The header is static raw markup, so it renders the same whether products are loading
            // or loaded.
            builder.AddMarkupContent(11, ProductsHeaderMarkup);

            // Shown from the first render until OnInitializedAsync assigns _products.
            // ComponentBase renders once while the awaited fetch is pending and again when it
            // completes.
            if (_products == null)
            {
                builder.AddMarkupContent(12, "<p class=\"text-center\">Loading premium products...</p>");
            }
            else
            {
                // Only one row div wraps all the cards, and it is closed after the loop.
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "row g-4 justify-content-center");

                // Each pass emits the same sequence numbers 15 to 67. Repeating numbers inside a
                // loop is allowed. With no key set, cards are matched to the previous render by
                // their position in the list.
                foreach (var product in _products)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "col-lg-4 col-md-6");

                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "card h-100 bg-secondary bg-opacity-10 border-secondary border-opacity-25 rounded-4 overflow-hidden text-light");

                    builder.OpenElement(19, "img");
                    // A null, empty or whitespace ImageUrl goes straight to the placeholder image.
                    // Any other value goes through ApiService.FormatImageUrl, so stored relative
                    // paths are not emitted unchanged.
                    builder.AddAttribute(20, "src", string.IsNullOrWhiteSpace(product.ImageUrl) ? "https://picsum.photos/400/300" : ApiService.FormatImageUrl(product.ImageUrl));
                    builder.AddAttribute(21, "class", "card-img-top");
                    // AddAttribute encodes the value, so a product name with quotes or angle
                    // brackets cannot break out of the alt attribute.
                    builder.AddAttribute(22, "alt", product.Name);
                    builder.AddAttribute(23, "style", "height: 200px; object-fit: cover;");
                    // Runs in the browser if the image fails to load and swaps in the placeholder.
                    // It first clears onerror so a failing placeholder cannot trigger the handler
                    // again and loop.
                    builder.AddAttribute(24, "onerror", "this.onerror=null; this.src='https://picsum.photos/400/300';");
                    builder.CloseElement();
                    // These whitespace-only markup frames copy the spacing the markup would have
                    // between inline elements. Without them, adjacent inline content could render
                    // without its gaps.
                    builder.AddMarkupContent(25, "\r\n                          ");

                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "card-body p-4 d-flex flex-column");

                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "mb-2");
                    // Only two badges exist: IsMobileApp true gives the Mobile App badge, and
                    // false gives the Desktop App badge. Each branch uses its own sequence number
                    // so the diff sees a switch between them as a replacement.
                    if (product.IsMobileApp)
                    {
                        builder.AddMarkupContent(30, "<span class=\"badge bg-primary rounded-pill px-3 py-2\">Mobile App</span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(31, "<span class=\"badge bg-info text-dark rounded-pill px-3 py-2\">Desktop App</span>");
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(32, "\r\n                              ");

                    builder.OpenElement(33, "h3");
                    builder.AddAttribute(34, "class", "card-title fs-5 fw-bold mb-2");
                    // AddContent writes text, not markup. The product name and description are
                    // HTML-encoded and never parsed as tags.
                    builder.AddContent(35, product.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(36, "\r\n                              ");

                    builder.OpenElement(37, "p");
                    builder.AddAttribute(38, "class", "card-text text-secondary mb-4 flex-grow-1");
                    builder.AddContent(39, product.Description);
                    builder.CloseElement();
                    builder.AddMarkupContent(40, "\r\n                              \r\n                              ");

                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "d-flex align-items-center justify-content-between mt-auto pt-3 border-top border-secondary border-opacity-25 flex-wrap gap-2");

                    builder.OpenElement(43, "div");
                    builder.OpenElement(44, "span");
                    builder.AddAttribute(45, "class", "fs-4 fw-bold text-success");
                    // The currency sign is a fixed markup frame. The price that follows is the
                    // decimal's default ToString in the current culture, so 4999m shows as 4999
                    // and a value stored as 4999.00m shows as 4999.00, with no grouping
                    // separators.
                    builder.AddMarkupContent(46, "₹");
                    builder.AddContent(47, product.Price);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(48, "\r\n                                  ");

                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "d-flex align-items-center gap-2");

                    builder.OpenElement(51, "a");
                    // In a browser this href does the download. A root-relative FileUrl such as
                    // "/Uploads/x.apk" is used as it is, and an empty or "#" FileUrl falls back to
                    // "/api/download/{Id}".
                    builder.AddAttribute(52, "href", GetDemoUrl(product));
                    // Suggests the saved file name, such as "A_B_Demo.exe" for a desktop product
                    // named "A/B" on Windows. Browsers honour this attribute only for same-origin
                    // URLs, so an absolute external FileUrl may keep the server's own name.
                    builder.AddAttribute(53, "download", GetDemoFileName(product));
                    builder.AddAttribute(54, "target", "_blank");
                    builder.AddAttribute(55, "class", "btn btn-aether-secondary rounded-pill px-3 py-2 d-inline-flex align-items-center gap-1 shadow-sm");
                    // The lambda captures the loop variable. Because C# gives each foreach
                    // iteration a fresh variable, every card's button downloads its own product.
                    // Using the component as receiver re-renders the page after the handler
                    // finishes.
                    builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadDemoAsync(product)));
                    // Prevents the anchor's default navigation only on MAUI, where
                    // DownloadDemoAsync saves the file through DownloadService. On the web the
                    // browser follows href and download itself, and the handler does nothing
                    // further.
                    builder.AddEventPreventDefaultAttribute(57, "onclick", AppEnvironment.IsMaui);
                    // The product Id makes the button's id unique per card, as long as Ids are
                    // unique in the list.
                    builder.AddAttribute(58, "id", $"btn-demo-{product.Id}");
                    builder.AddAttribute(59, "title", "Download Demo for " + product.Name);
                    builder.AddMarkupContent(60, "<i class=\"bi bi-download\"></i>\r\n                                          ");
                    builder.AddMarkupContent(61, "<span>Demo</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(62, "\r\n                                      ");

                    builder.OpenElement(63, "a");
                    // Plain relative link with no click handler. It resolves against the app base
                    // URI, so with the base at the site root product 2 links to /checkout/2.
                    builder.AddAttribute(64, "href", "checkout/" + product.Id.ToString());
                    builder.AddAttribute(65, "class", "btn btn-aether-primary rounded-pill px-3 py-2 d-inline-flex align-items-center");
                    builder.AddAttribute(66, "id", $"btn-purchase-{product.Id}");
                    builder.AddContent(67, "Purchase");
                    builder.CloseElement();

                    // These five closes end, in order, the action button group, the price and
                    // actions footer, the card body, the card, and the grid column. Each matches
                    // an OpenElement above, and dropping or reordering one breaks the tree's
                    // nesting.
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Closes the row opened before the loop. It belongs to the else branch because the
                // row exists only once products are set.
                builder.CloseElement();
            }

            // Closes the container div and then the products section. They stay outside the else
            // branch because both the loading and loaded states render inside them.
            builder.CloseElement();
            builder.CloseElement();

            // The remaining marketing blocks follow the products on the web only. Each is a single
            // raw markup frame with a fixed sequence number, so re-renders compare the same
            // constant strings and change nothing.
            if (!AppEnvironment.IsMaui)
            {
                builder.AddMarkupContent(68, FeaturesMarkup);
                builder.AddMarkupContent(69, HowItWorksMarkup);
                builder.AddMarkupContent(70, PricingMarkup);
                builder.AddMarkupContent(71, TestimonialsMarkup);
                builder.AddMarkupContent(72, FaqMarkup);
                builder.AddMarkupContent(73, CallToActionMarkup);
            }
        }

        /// <summary>
        /// Static hero block inserted as raw markup, not escaped. Its buttons are plain anchors or
        /// in-page links with no Blazor event handlers. The stat figures are literal placeholder
        /// text and nothing here fills them in from data.
        /// </summary>
        private const string HeroMarkup =
            "<section class=\"hero position-relative overflow-hidden d-flex align-items-center\" id=\"hero\"><div class=\"hero-bg position-absolute top-0 start-0 w-100 h-100\"><div class=\"hero-bg-orb hero-bg-orb-1\"></div>\r\n      <div class=\"hero-bg-orb hero-bg-orb-2\"></div>\r\n      <div class=\"hero-bg-orb hero-bg-orb-3\"></div>\r\n      <div class=\"hero-grid\"></div></div>\r\n\r\n    <div class=\"container position-relative\" style=\"z-index: 1;\"><div class=\"row align-items-center g-5\"><div class=\"col-lg-6\"><div class=\"hero-badge d-inline-flex align-items-center gap-2 mb-3\"><span class=\"hero-badge-dot\"></span>\r\n            Now with AI-Powered Insights\r\n          </div>\r\n\r\n          <h1 class=\"hero-title display-3 fw-bold mb-3\">\r\n            Streamline Your <span class=\"highlight\">Business Operations</span> Like Never Before\r\n          </h1>\r\n\r\n          <p class=\"hero-description lead text-secondary-emphasis mb-4\">\r\n            The all-in-one ERP solution for inventory management, invoicing, accounting, sales tracking, and more — built for your modern businesses.\r\n          </p>\r\n\r\n          <div class=\"d-flex flex-wrap gap-3 mb-4 hero-cta\"><a href=\"#pricing\" class=\"btn btn-aether-primary btn-lg rounded-pill d-inline-flex align-items-center gap-2\" id=\"hero-cta-primary\">\r\n              Start Free Trial\r\n              <i class=\"bi bi-arrow-right\"></i></a>\r\n            <a href=\"/Uploads/LantezaStore.apk\" download=\"LantezaStore.apk\" class=\"btn btn-success btn-lg rounded-pill d-inline-flex align-items-center gap-2 text-white shadow-sm\" id=\"hero-cta-download-apk\"><i class=\"bi bi-android2 fs-5\"></i>\r\n              Download Lanteza Store\r\n            </a></div>\r\n\r\n          <div class=\"row g-4 hero-stats\"><div class=\"col-auto\"><div class=\"hero-stat-value\" data-count=\"500\">0+</div>\r\n              <div class=\"hero-stat-label text-secondary small\">Active Businesses</div></div>\r\n            <div class=\"col-auto\"><div class=\"hero-stat-value\" data-count=\"99.9\">0%</div>\r\n              <div class=\"hero-stat-label text-secondary small\">Uptime SLA</div></div>\r\n            <div class=\"col-auto\"><div class=\"hero-stat-value\" data-count=\"4.9\">0</div>\r\n              <div class=\"hero-stat-label text-secondary small\">User Rating</div></div></div></div>\r\n\r\n        \r\n        <div class=\"col-lg-6\"><div class=\"hero-visual position-relative\"><div class=\"hero-mockup position-relative rounded-4 overflow-hidden shadow-lg\"><div class=\"hero-mockup-glow\"></div>\r\n              <img src=\"dashboard-mockup.png\" alt=\"LantezaERP Dashboard Preview — Inventory, Sales, Finance overview\" class=\"img-fluid\" loading=\"eager\" id=\"hero-dashboard-img\"></div>\r\n\r\n            <div class=\"hero-float-card hero-float-card-1 position-absolute\"><div class=\"float-card-title small text-secondary\">Revenue Today</div>\r\n              <div class=\"float-card-value fw-bold fs-5 text-success\">₹1,42,500</div>\r\n              <div class=\"float-card-change small text-success d-flex align-items-center gap-1\"><i class=\"bi bi-caret-up-fill\"></i> +12.5% vs yesterday\r\n              </div></div>\r\n\r\n            <div class=\"hero-float-card hero-float-card-2 position-absolute\"><div class=\"float-card-title small text-secondary\">New Orders</div>\r\n              <div class=\"float-card-value fw-bold fs-5\" style=\"color: var(--secondary);\">47</div>\r\n              <div class=\"float-card-change small d-flex align-items-center gap-1\" style=\"color: var(--secondary);\"><i class=\"bi bi-caret-up-fill\"></i> +8.3% growth\r\n              </div></div></div></div></div></div></section>";

        /// <summary>
        /// Static raw markup for the logo strip. It is emitted directly after the hero and only
        /// when not on MAUI.
        /// </summary>
        private const string LogosMarkup =
            "<section class=\"logos-section py-5\"><div class=\"container\"><p class=\"text-center text-uppercase small fw-semibold text-secondary ls-wide mb-4\">Trusted by leading businesses across India</p>\r\n      <div class=\"d-flex flex-wrap justify-content-center align-items-center gap-4 gap-lg-5 logos-grid\"><div class=\"logo-item fw-bold fs-5 text-secondary\">🏪 ShopNova</div>\r\n        <div class=\"logo-item fw-bold fs-5 text-secondary\">🏭 Ferrowell Industries</div>\r\n        <div class=\"logo-item fw-bold fs-5 text-secondary\">🏥 CareRx Pharmacies</div>\r\n        <div class=\"logo-item fw-bold fs-5 text-secondary\">🚚 QuickHaul</div>\r\n        <div class=\"logo-item fw-bold fs-5 text-secondary\">🛒 FreshBasket</div>\r\n        <div class=\"logo-item fw-bold fs-5 text-secondary\">📦 StockYard Hub</div></div></div></section>";

        /// <summary>
        /// Raw markup heading for the products section. It is the only constant shown in both the
        /// web and MAUI layouts.
        /// </summary>
        private const string ProductsHeaderMarkup =
            "<div class=\"text-center mb-5 reveal\"><div class=\"section-label\">Products</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Our <span class=\"gradient-text\">Software Solutions</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">Explore our premium software products designed to help you succeed.</p></div>";

        /// <summary>
        /// Static raw markup for the features grid. Its id "features" gives it an in-page anchor.
        /// Its text is fixed and does not depend on the loaded products.
        /// </summary>
        private const string FeaturesMarkup =
            "<section class=\"features-section position-relative overflow-hidden\" id=\"features\"><div class=\"features-glow\"></div>\r\n    <div class=\"container position-relative\" style=\"z-index: 1;\"><div class=\"text-center mb-5 reveal\"><div class=\"section-label\">Features</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Powerful Features for <span class=\"gradient-text\">Every Business</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">Everything you need to manage your business operations efficiently — from inventory tracking to financial reporting, all in one platform.</p></div>\r\n\r\n      <div class=\"row g-4\"><div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-inventory\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-box-seam fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Inventory Management</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Track stock levels in real-time across multiple warehouses. Get automatic low-stock alerts and batch management tools.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-invoicing\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-receipt fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Invoicing & Billing</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Generate GST-compliant professional invoices instantly. Support for credit notes, recurring billing, and multi-currency.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-accounting\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-bar-chart-line fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Accounting & Finance</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Complete financial management with automated ledgers, balance sheets, P&L reports, and trial balance generation.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-sales\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-bullseye fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Sales Management</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Full CRM with sales pipeline tracking, quotation management, order processing, and customer relationship insights.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-purchase\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-cart-check fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Purchase Orders</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Streamline your procurement process with vendor management, purchase orders, GRN, and automated reorder points.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"feature-card h-100 p-4 rounded-4\" id=\"feature-multi-branch\"><div class=\"feature-icon mb-3\"><i class=\"bi bi-globe2 fs-4\"></i></div>\r\n            <h3 class=\"feature-title fs-5 fw-bold mb-2\">Multi-Branch Support</h3>\r\n            <p class=\"feature-desc text-secondary mb-0\">Manage multiple locations with centralized data. Inter-branch stock transfers and consolidated reporting made easy.</p></div></div></div></div></section>";

        /// <summary>
        /// Static raw markup for the three-step section, with no data binding or handlers.
        /// </summary>
        private const string HowItWorksMarkup =
            "<section class=\"how-it-works-section\" id=\"how-it-works\"><div class=\"container\"><div class=\"text-center mb-5 reveal\"><div class=\"section-label\">How It Works</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Up and Running in <span class=\"gradient-text\">3 Simple Steps</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">Get your business operations streamlined in minutes, not months. No complex setup required.</p></div>\r\n\r\n      <div class=\"row g-4 steps-grid position-relative\"><div class=\"col-lg-4 reveal\"><div class=\"step-card text-center\"><div class=\"step-number mx-auto mb-3\">1</div>\r\n            <h3 class=\"step-title fs-5 fw-bold mb-2\">Sign Up & Configure</h3>\r\n            <p class=\"step-desc text-secondary mx-auto\">Create your account and set up your company profile, branches, tax settings, and user roles.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 reveal\"><div class=\"step-card text-center\"><div class=\"step-number mx-auto mb-3\">2</div>\r\n            <h3 class=\"step-title fs-5 fw-bold mb-2\">Import Your Data</h3>\r\n            <p class=\"step-desc text-secondary mx-auto\">Easily import existing inventory, customer data, and financial records with our smart migration tools.</p></div></div>\r\n\r\n        <div class=\"col-lg-4 reveal\"><div class=\"step-card text-center\"><div class=\"step-number mx-auto mb-3\">3</div>\r\n            <h3 class=\"step-title fs-5 fw-bold mb-2\">Start Growing</h3>\r\n            <p class=\"step-desc text-secondary mx-auto\">Begin managing invoices, tracking inventory, and generating insights to grow your business.</p></div></div></div></div></section>";

        /// <summary>
        /// Static pricing table. The id "pricing" is the target of the "#pricing" links in the hero
        /// and final call-to-action blocks. The monthly and annual toggle buttons and the data
        /// attributes on the prices have no Blazor handlers, so this component never switches the
        /// displayed figures.
        /// </summary>
        private const string PricingMarkup =
            "<section class=\"pricing-section\" id=\"pricing\"><div class=\"container\"><div class=\"text-center mb-5 reveal\"><div class=\"section-label\">Pricing</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Choose Your <span class=\"gradient-text\">Plan</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">Scale your business with flexible pricing. All plans include a 14-day free trial.</p>\r\n\r\n        <div class=\"pricing-toggle d-inline-flex mt-4\" id=\"pricing-toggle\"><button class=\"pricing-toggle-btn active\" data-period=\"monthly\" id=\"toggle-monthly\">Monthly</button>\r\n          <button class=\"pricing-toggle-btn\" data-period=\"annual\" id=\"toggle-annual\">\r\n            Annual\r\n            <span class=\"badge bg-success-subtle text-success ms-1 rounded-pill small\">Save 20%</span></button></div></div>\r\n\r\n      <div class=\"row g-4 align-items-stretch justify-content-center\"><div class=\"col-lg-4 col-md-6 reveal\"><div class=\"pricing-card h-100 p-4 rounded-4 d-flex flex-column\" id=\"pricing-starter\"><div class=\"pricing-plan-name fs-5 fw-bold mb-1\">Starter</div>\r\n            <p class=\"pricing-plan-desc text-secondary small mb-3\">Perfect for small businesses getting started with ERP</p>\r\n            <div class=\"d-flex align-items-baseline gap-1 mb-1\"><span class=\"pricing-currency fs-5 fw-bold text-secondary\">₹</span>\r\n              <span class=\"pricing-value display-5 fw-bold\" data-monthly=\"999\" data-annual=\"799\">999</span></div>\r\n            <span class=\"text-secondary small mb-3\">per month</span>\r\n            <hr class=\"pricing-divider\">\r\n            <div class=\"pricing-features flex-grow-1 mb-3\"><div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> 1 User License</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Basic Inventory Management</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> GST-Compliant Invoicing</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Basic Financial Reports</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Email Support</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> 5GB Cloud Storage</div></div>\r\n            <a href=\"#\" class=\"btn btn-aether-secondary w-100 rounded-pill\" id=\"cta-starter\">Get Started</a></div></div>\r\n\r\n        \r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"pricing-card pricing-card-featured h-100 p-4 rounded-4 d-flex flex-column position-relative\" id=\"pricing-professional\"><div class=\"pricing-popular position-absolute top-0 start-50 translate-middle\">MOST POPULAR</div>\r\n            <div class=\"pricing-plan-name fs-5 fw-bold mb-1\">Professional</div>\r\n            <p class=\"pricing-plan-desc text-secondary small mb-3\">For growing businesses that need advanced capabilities</p>\r\n            <div class=\"d-flex align-items-baseline gap-1 mb-1\"><span class=\"pricing-currency fs-5 fw-bold text-secondary\">₹</span>\r\n              <span class=\"pricing-value display-5 fw-bold\" data-monthly=\"2499\" data-annual=\"1999\">2,499</span></div>\r\n            <span class=\"text-secondary small mb-3\">per month</span>\r\n            <hr class=\"pricing-divider\">\r\n            <div class=\"pricing-features flex-grow-1 mb-3\"><div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> 5 User Licenses</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Full Inventory & Warehouse</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Advanced Accounting Suite</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Sales CRM & Pipeline</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Multi-Branch Support</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Priority Support (24/7)</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> 50GB Cloud Storage</div></div>\r\n            <a href=\"#\" class=\"btn btn-aether-primary w-100 rounded-pill\" id=\"cta-professional\">Get Started</a></div></div>\r\n\r\n        \r\n        <div class=\"col-lg-4 col-md-6 reveal\"><div class=\"pricing-card h-100 p-4 rounded-4 d-flex flex-column\" id=\"pricing-enterprise\"><div class=\"pricing-plan-name fs-5 fw-bold mb-1\">Enterprise</div>\r\n            <p class=\"pricing-plan-desc text-secondary small mb-3\">For large organizations with custom requirements</p>\r\n            <div class=\"d-flex align-items-baseline gap-1 mb-1\"><span class=\"pricing-currency fs-5 fw-bold text-secondary\">₹</span>\r\n              <span class=\"pricing-value display-5 fw-bold\" data-monthly=\"4999\" data-annual=\"3999\">4,999</span></div>\r\n            <span class=\"text-secondary small mb-3\">per month</span>\r\n            <hr class=\"pricing-divider\">\r\n            <div class=\"pricing-features flex-grow-1 mb-3\"><div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Unlimited Users</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> All Professional Features</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> REST API Access</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Custom Integrations</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Dedicated Account Manager</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> White-Label Options</div>\r\n              <div class=\"pricing-feature d-flex align-items-center gap-2 py-1\"><span class=\"pricing-feature-check\"><i class=\"bi bi-check-lg\"></i></span> Unlimited Cloud Storage</div></div>\r\n            <a href=\"#\" class=\"btn btn-aether-secondary w-100 rounded-pill\" id=\"cta-enterprise\">Contact Sales</a></div></div></div></div></section>";

        /// <summary>
        /// Static raw markup for testimonial cards. None of the content comes from the product
        /// data.
        /// </summary>
        private const string TestimonialsMarkup =
            "<section class=\"testimonials-section\" id=\"testimonials\"><div class=\"container\"><div class=\"text-center mb-5 reveal\"><div class=\"section-label\">Testimonials</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Trusted by <span class=\"gradient-text\">500+ Businesses</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">See what our customers have to say about transforming their operations with LantezaERP.</p></div>\r\n\r\n      <div class=\"row g-4\"><div class=\"col-lg-4 reveal\"><div class=\"testimonial-card h-100 p-4 rounded-4\" id=\"testimonial-1\"><div class=\"testimonial-stars text-warning mb-3\">★★★★★</div>\r\n            <p class=\"testimonial-text text-secondary fst-italic mb-4\">\"LantezaERP transformed how we manage our retail chain. Inventory accuracy went from 78% to 99.5%. The multi-branch feature is a game-changer.\"</p>\r\n            <div class=\"d-flex align-items-center gap-3\"><div class=\"testimonial-avatar\">DF</div>\r\n              <div><h4 class=\"fs-6 fw-semibold mb-0\">Daniel Foster</h4>\r\n                <p class=\"text-secondary small mb-0\">CEO, ShopNova India</p></div></div></div></div>\r\n\r\n        <div class=\"col-lg-4 reveal\"><div class=\"testimonial-card h-100 p-4 rounded-4\" id=\"testimonial-2\"><div class=\"testimonial-stars text-warning mb-3\">★★★★★</div>\r\n            <p class=\"testimonial-text text-secondary fst-italic mb-4\">\"The invoicing module alone saved us 15 hours per week. GST compliance is automatic, and the financial reports help us make data-driven decisions.\"</p>\r\n            <div class=\"d-flex align-items-center gap-3\"><div class=\"testimonial-avatar\">EN</div>\r\n              <div><h4 class=\"fs-6 fw-semibold mb-0\">Elena Novak</h4>\r\n                <p class=\"text-secondary small mb-0\">CFO, Ferrowell Industries</p></div></div></div></div>\r\n\r\n        <div class=\"col-lg-4 reveal\"><div class=\"testimonial-card h-100 p-4 rounded-4\" id=\"testimonial-3\"><div class=\"testimonial-stars text-warning mb-3\">★★★★★</div>\r\n            <p class=\"testimonial-text text-secondary fst-italic mb-4\">\"We migrated from Tally to LantezaERP in a single weekend. The support team was incredible, and our team adopted it immediately. Best decision ever.\"</p>\r\n            <div class=\"d-flex align-items-center gap-3\"><div class=\"testimonial-avatar\">MR</div>\r\n              <div><h4 class=\"fs-6 fw-semibold mb-0\">Marco Ruiz</h4>\r\n                <p class=\"text-secondary small mb-0\">Director, QuickHaul</p></div></div></div></div></div></div></section>";

        /// <summary>
        /// Static accordion markup. Expanding and collapsing rely on the data-bs-toggle and
        /// data-bs-target attributes, not on component state, so this component keeps no open or
        /// closed state.
        /// </summary>
        private const string FaqMarkup =
            "<section class=\"faq-section\" id=\"faq\"><div class=\"container\"><div class=\"text-center mb-5 reveal\"><div class=\"section-label\">FAQ</div>\r\n        <h2 class=\"section-title display-5 fw-bold\">Frequently Asked <span class=\"gradient-text\">Questions</span></h2>\r\n        <p class=\"section-subtitle mx-auto\">Got questions? We've got answers. If you can't find what you're looking for, reach out to our support team.</p></div>\r\n\r\n      <div class=\"row justify-content-center\"><div class=\"col-lg-8\"><div class=\"accordion\" id=\"faqAccordion\"><div class=\"accordion-item\" id=\"faq-1\"><h2 class=\"accordion-header\"><button class=\"accordion-button\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#faqCollapse1\" aria-expanded=\"true\" aria-controls=\"faqCollapse1\">\r\n                  What is included in the free trial?\r\n                </button></h2>\r\n              <div id=\"faqCollapse1\" class=\"accordion-collapse collapse show\" data-bs-parent=\"#faqAccordion\"><div class=\"accordion-body text-secondary\">\r\n                  Our 14-day free trial includes full access to all Professional plan features. No credit card required. You get 5 user licenses, full inventory management, accounting, invoicing, and priority support during the trial period.\r\n                </div></div></div>\r\n\r\n            <div class=\"accordion-item\" id=\"faq-2\"><h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#faqCollapse2\" aria-expanded=\"false\" aria-controls=\"faqCollapse2\">\r\n                  Can I migrate data from Tally or other ERP systems?\r\n                </button></h2>\r\n              <div id=\"faqCollapse2\" class=\"accordion-collapse collapse\" data-bs-parent=\"#faqAccordion\"><div class=\"accordion-body text-secondary\">\r\n                  Yes! We offer seamless data migration from Tally, Busy, MARG, and other popular accounting software. Our migration wizard can import your masters, ledgers, transactions, and opening balances. Our support team assists with the migration at no extra cost.\r\n                </div></div></div>\r\n\r\n            <div class=\"accordion-item\" id=\"faq-3\"><h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#faqCollapse3\" aria-expanded=\"false\" aria-controls=\"faqCollapse3\">\r\n                  Is LantezaERP GST compliant?\r\n                </button></h2>\r\n              <div id=\"faqCollapse3\" class=\"accordion-collapse collapse\" data-bs-parent=\"#faqAccordion\"><div class=\"accordion-body text-secondary\">\r\n                  Absolutely. LantezaERP is fully GST-compliant. It automatically calculates CGST, SGST, IGST, and generates GST-ready invoices. You can directly file GSTR-1, GSTR-3B, and other returns from within the application.\r\n                </div></div></div>\r\n\r\n            <div class=\"accordion-item\" id=\"faq-4\"><h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#faqCollapse4\" aria-expanded=\"false\" aria-controls=\"faqCollapse4\">\r\n                  Can I upgrade or downgrade my plan anytime?\r\n                </button></h2>\r\n              <div id=\"faqCollapse4\" class=\"accordion-collapse collapse\" data-bs-parent=\"#faqAccordion\"><div class=\"accordion-body text-secondary\">\r\n                  Yes, you can switch plans at any time. When upgrading, you'll be charged the prorated difference. When downgrading, the credit will be applied to your next billing cycle. No penalties or hidden fees.\r\n                </div></div></div>\r\n\r\n            <div class=\"accordion-item\" id=\"faq-5\"><h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#faqCollapse5\" aria-expanded=\"false\" aria-controls=\"faqCollapse5\">\r\n                  Is my data secure?\r\n                </button></h2>\r\n              <div id=\"faqCollapse5\" class=\"accordion-collapse collapse\" data-bs-parent=\"#faqAccordion\"><div class=\"accordion-body text-secondary\">\r\n                  Your data security is our top priority. We use 256-bit AES encryption, daily automated backups, and host on SOC-2 certified Indian data centers. Your data never leaves India, ensuring complete compliance with data residency requirements.\r\n                </div></div></div></div></div></div></div></section>";

        /// <summary>
        /// Static closing call-to-action block. Its primary link also points to the "#pricing"
        /// anchor.
        /// </summary>
        private const string CallToActionMarkup =
            "<section class=\"cta-section\"><div class=\"container\"><div class=\"cta-box rounded-4 text-center p-5 position-relative overflow-hidden reveal\" id=\"cta-section\"><h2 class=\"display-5 fw-bold mb-3 position-relative\" style=\"z-index:1;\">Ready to Transform <span class=\"gradient-text\">Your Business?</span></h2>\r\n        <p class=\"lead text-secondary mb-4 mx-auto position-relative\" style=\"z-index:1; max-width: 500px;\">Join 500+ businesses already growing with LantezaERP. Start your 14-day free trial today — no credit card required.</p>\r\n        <div class=\"d-flex flex-wrap gap-3 justify-content-center position-relative\" style=\"z-index:1;\"><a href=\"#pricing\" class=\"btn btn-aether-primary btn-lg rounded-pill d-inline-flex align-items-center gap-2\" id=\"cta-final-primary\">\r\n            Start Free Trial\r\n            <i class=\"bi bi-arrow-right\"></i></a>\r\n          <a href=\"#\" class=\"btn btn-aether-secondary btn-lg rounded-pill\" id=\"cta-final-secondary\">Schedule a Demo</a></div></div></div></section>";

        /// <summary>
        /// Sets _products exactly once on every path: from the repository when it answers within
        /// four seconds, otherwise from GetFallbackProducts on timeout or on any exception. The
        /// first render happens while this is still awaiting, which is why the loading text exists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Starts the fetch before creating the delay, so the four-second budget covers the
                // fetch from when the delay is created. Any exception thrown synchronously by
                // GetAllAsync itself lands in the catch below.
                var fetchTask = ProductRepository.GetAllAsync();
                var timeoutTask = Task.Delay(4000);

                // WhenAny never throws for a faulted task. It only reports which task finished
                // first, so a failed fetch still needs the second await below to surface its
                // exception.
                var completed = await Task.WhenAny(fetchTask, timeoutTask);
                if (completed == fetchTask)
                {
                    // The fetch already completed, so this await returns at once. It yields the
                    // result, or rethrows the fetch's exception into the catch, which then falls
                    // back.
                    _products = await fetchTask;
                }
                else
                {
                    // The delay won, for example with a repository that needs five seconds. The
                    // page shows the built-in list, and any later result from the fetch is not
                    // used.
                    _products = GetFallbackProducts();
                }
            }
            catch
            {
                // Catches everything, including repository exceptions and cancellation, so the
                // page never stays stuck on the loading text because of a failed fetch.
                _products = GetFallbackProducts();
            }
        }

        /// <summary>
        /// Builds a new list of three active products on each call. Their FileUrls all begin with
        /// "/", so GetDemoUrl returns them unchanged instead of the download API route.
        /// </summary>
        private IEnumerable<Product> GetFallbackProducts()
        {
            return new List<Product>
            {
                new Product
                {
                    // Ids 1 to 3 feed the button ids, the checkout links, and the
                    // "/api/download/{Id}" fallback. Keeping them distinct keeps those values
                    // distinct.
                    Id = 1,
                    Name = "UniPosPro Desktop",
                    Code = "101",
                    Description = "Complete Point of Sale software for retail & supermarkets.",
                    Price = 4999m,
                    IsMobileApp = false,
                    IsActive = true,
                    ImageUrl = "https://picsum.photos/400/300",
                    FileUrl = "/Uploads/app.exe"
                },
                new Product
                {
                    Id = 2,
                    Name = "UniPosPro Mobile",
                    Code = "102",
                    Description = "Mobile billing and inventory app for Android devices.",
                    Price = 2999m,
                    IsMobileApp = true,
                    IsActive = true,
                    ImageUrl = "https://picsum.photos/400/300",
                    FileUrl = "/Uploads/LantezaStore.apk"
                },
                new Product
                {
                    Id = 3,
                    Name = "Lanteza ERP Enterprise",
                    Code = "103",
                    Description = "Enterprise resource planning suite with accounting and multi-branch support.",
                    Price = 9999m,
                    IsMobileApp = false,
                    IsActive = true,
                    ImageUrl = "https://picsum.photos/400/300",
                    FileUrl = "/Uploads/app.exe"
                }
            };
        }

        /// <summary>
        /// Chooses the demo link in priority order: a usable FileUrl that is absolute or
        /// root-relative is returned as it is, and anything else maps to the download API route for
        /// the product's Id. The nullable parameter lets a null product yield "#", which
        /// DownloadDemoAsync treats as nothing to download.
        /// </summary>
        private string GetDemoUrl(Product? product)
        {
            if (product == null) return "#";

            // Null, empty, whitespace and the literal "#" all count as no file and skip straight
            // to the API route.
            if (!string.IsNullOrWhiteSpace(product.FileUrl) && product.FileUrl != "#")
            {
                if (product.FileUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    product.FileUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    return product.FileUrl;
                }

                // A root-relative path such as "/Uploads/app.exe" is returned unchanged. A
                // relative path without the leading slash, such as "Uploads/app.exe", does not
                // match and falls through to the API route.
                if (product.FileUrl.StartsWith("/"))
                {
                    return product.FileUrl;
                }
            }

            // Worked case: product 7 with FileUrl "#" or "files/x.apk" gets "/api/download/7".
            return $"/api/download/{product.Id}";
        }

        /// <summary>
        /// Builds "&lt;name&gt;_Demo&lt;ext&gt;". The extension comes from FileUrl when it has one
        /// and otherwise follows the app type. The name has invalid file-name characters replaced
        /// by underscores.
        /// </summary>
        private string GetDemoFileName(Product product)
        {
            // Default used when FileUrl is missing, "#", or has no extension: ".apk" for mobile
            // apps and ".exe" for the rest.
            var defaultExt = product.IsMobileApp ? ".apk" : ".exe";

            if (!string.IsNullOrWhiteSpace(product.FileUrl) && product.FileUrl != "#")
            {
                // Drops any query string before the extension is read. For example,
                // "/Uploads/Store.apk?v=2" becomes "/Uploads/Store.apk", so the extension is
                // ".apk" and not ".apk?v=2".
                var cleanName = product.FileUrl.Split('?')[0];
                // GetExtension keeps the leading dot, so the value can be appended directly. For a
                // URL like "/api/download/7" it returns an empty string and the default extension
                // stays.
                var ext = Path.GetExtension(cleanName);
                if (!string.IsNullOrWhiteSpace(ext))
                {
                    defaultExt = ext;
                }
            }

            // Splits the name on characters invalid in file names for the current OS and joins the
            // pieces with "_". On Windows, "A/B: Pro" becomes "A_B_ Pro". A null name becomes
            // "App", and an empty name yields an empty base, giving "_Demo.exe".
            var safeName = string.Join("_", (product.Name ?? "App").Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
            // The extension already carries its dot, so this produces names such as
            // "App_Demo.apk".
            return $"{safeName}_Demo{defaultExt}";
        }

        /// <summary>
        /// Click handler for the Demo button. It does real work only on MAUI, where the anchor's
        /// default action is prevented. Every failure is reported to the user through a browser
        /// alert rather than thrown out of the event handler.
        /// </summary>
        private async Task DownloadDemoAsync(Product product)
        {
            try
            {
                var url = GetDemoUrl(product);
                // Repeats GetDemoUrl's "#" sentinel check. GetDemoUrl returns "#" only for a null
                // product, and in that case nothing is downloaded.
                if (string.IsNullOrWhiteSpace(url) || url == "#") return;

                // Off MAUI the browser already follows the anchor's href with its download
                // attribute, so the handler ends here without doing anything.
                if (AppEnvironment.IsMaui)
                {
                    var fileName = GetDemoFileName(product);
                    // Passes the URL chosen by GetDemoUrl together with the product Id to
                    // ApiService.FormatDownloadUrl. The result, along with the same file name the
                    // web anchor uses, goes to DownloadService.
                    var formattedUrl = ApiService.FormatDownloadUrl(url, product.Id);
                    await DownloadService.DownloadFileAsync(formattedUrl, fileName);
                }
            }
            catch (Exception ex)
            {
                // Shows the error message through a JavaScript alert. The inner catch swallows a
                // failure of the alert call itself, so an error while reporting never escapes the
                // handler as an unhandled component exception.
                try
                {
                    await JS.InvokeVoidAsync("alert", "Download error: " + ex.Message);
                }
                catch { }
            }
        }

        private void BuyProduct(int productId)
        {
            NavigationManager.NavigateTo($"/checkout/{productId}", forceLoad: false);
        }
    }
}
