/*
 * Shows a checkout page for the single product whose id comes from the route. The page loads the
 * product and the buyer's checkout info, applies any discount code and coin discount in advance,
 * and lets the buyer pay the rest. The applied discount and coin fields feed PayableAmount, which
 * the price summary, the pay button and the payment requests all read, so the Apply and Remove
 * handlers must keep those fields in step. There are several ways to pay: a hosted session polled
 * in the background on MAUI, a Razorpay window opened through JS interop that calls back
 * PaymentSuccess or PaymentFailed, a full coin payment, or admin-only direct and demo orders.
 * Every payment path ends by setting either IsSuccess with SuccessActivationKey, or ErrorMessage.
 * Admin orders are always written straight through the database context; the full coin and
 * verification paths do the same only when the API gives no answer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages
{
    /// <summary>
    /// The int route constraint means a URL whose last segment is not an integer does not reach
    /// this component at all, so ProductId always holds a parsed integer.
    /// </summary>
    [Route("/checkout/{ProductId:int}")]
    public class Checkout : ComponentBase, IDisposable
    {
        /// <summary>
        /// These style constants are only used where attributes are added one by one. The markup
        /// strings passed to AddMarkupContent repeat the same values as literal text, so changing a
        /// constant does not restyle those blocks.
        /// </summary>
        private const string CardStyle = "background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);";
        private const string PanelStyle = "background-color: rgba(15, 23, 42, 0.6); border-color: rgba(255, 255, 255, 0.15) !important;";
        private const string MainTextStyle = "color: var(--text-main, #f8fafc);";
        private const string MutedTextStyle = "color: var(--text-muted, #94a3b8);";
        private const string RowBorderStyle = "border-color: rgba(255,255,255,0.1) !important;";

        /// <summary>
        /// Cancels the background status polling started for a MAUI checkout session. It is
        /// replaced on each new session, cancelled by a successful manual check, by Cancel and by
        /// Dispose, and disposed only in Dispose.
        /// </summary>
        private CancellationTokenSource? _pollingCts;

        /// <summary>
        /// Decides between the MAUI session flow and the browser Razorpay flow, and opens external
        /// checkout URLs on MAUI.
        /// </summary>
        [Inject] private IAppEnvironment AppEnvironment { get; set; } = default!;
        /// <summary>
        /// Resolved on demand for the database context, UserManager, repository, payment service
        /// and configuration. GetService returns null where a service is not registered, and every
        /// caller checks for null and skips its database fallback in that case.
        /// </summary>
        [Inject] private IServiceProvider ServiceProvider { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager Navigation { get; set; } = default!;
        [Inject] private ApiService ApiService { get; set; } = default!;
        [Inject] private Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthStateProvider { get; set; } = default!;

        /// <summary>
        /// Read only in OnInitializedAsync, so the product and checkout info are loaded once for
        /// each component instance.
        /// </summary>
        [Parameter] public int ProductId { get; set; }

        private ProductDto? Product;
        private CheckoutInfoDto? CheckoutInfo;
        /// <summary>
        /// Starts true so the first render shows the spinner rather than "Product Not Found" while
        /// the product request is still pending. OnInitializedAsync clears it as its last step.
        /// </summary>
        private bool IsLoading = true;
        /// <summary>
        /// Disables the inputs and buttons and swaps the button labels for spinners while a payment
        /// or order request is in flight. Each path that sets it also clears it, except the browser
        /// Razorpay path, where the script callbacks clear it.
        /// </summary>
        private bool IsProcessing;
        private bool IsSuccess;
        private string? ErrorMessage;

        /// <summary>
        /// Sent with every order, session and full coin request, and shown as the license type on
        /// the success screen. Nothing in this class assigns it after initialisation.
        /// </summary>
        private string PlanType = "Lifetime";
        /// <summary>
        /// Filled in OnInitializedAsync from the checkout info, or else from the signed-in
        /// identity's name. Each payment handler needs it non-blank and containing "@" before it
        /// will proceed.
        /// </summary>
        private string EndUserEmail = "";

        // Discount Code state
        private string DiscountCodeInput = "";
        /// <summary>
        /// An empty string means no code is applied. The discount section uses that emptiness to
        /// choose between the Apply and Remove buttons and to lock the input.
        /// </summary>
        private string AppliedDiscountCode = "";
        /// <summary>
        /// The amount taken off the price. For employee-type buyers it includes the product
        /// commission, for example a discount of 100 plus a commission of 50 gives 150.
        /// </summary>
        private decimal AppliedDiscountAmount;
        private string? DiscountMessage;

        // Coin Discount state
        private decimal UserCoinBalance;
        /// <summary>
        /// Holds the amount the user typed, or the amount pre-filled on load. It becomes
        /// AppliedCoinDiscount only after ApplyCoinDiscount checks it.
        /// </summary>
        private decimal CoinDiscountInput;
        private decimal AppliedCoinDiscount;
        /// <summary>
        /// Once true, the coin input is locked and Remove is shown instead of Apply.
        /// RemoveCoinDiscount is the only way back.
        /// </summary>
        private bool CoinDiscountApplied;
        private string? CoinDiscountMessage;

        /// <summary>
        /// True when the server reports an employee, or when the signed-in principal has the
        /// Employee or Admin role, so admins are treated as employees for discounts.
        /// </summary>
        private bool IsEmployee => (CheckoutInfo?.IsEmployee ?? false) || _isRoleEmployee;
        private bool IsCustWtEmpBnfts => CheckoutInfo?.IsCustWtEmpBnfts ?? false;
        /// <summary>
        /// True from either the checkout info or the Admin role claim. It shows the direct purchase
        /// and demo buttons.
        /// </summary>
        private bool IsAdmin => (CheckoutInfo?.IsAdmin ?? false) || _isRoleAdmin;
        /// <summary>
        /// The coin section appears only when the product allows a coin discount, the user has a
        /// positive balance, and the user is an employee or holds the right to apply coins. With
        /// CoinDiscount 0 the section is hidden whatever the balance.
        /// </summary>
        private bool CanApplyCoinDiscount => (Product?.CoinDiscount ?? 0m) > 0 && UserCoinBalance > 0 && (IsEmployee || (CheckoutInfo?.RightToApplyCoin ?? false));
        /// <summary>
        /// Offers full coin payment when the balance covers the price after the code discount,
        /// ignoring any partial coin discount. For example, a price of 1000, a discount of 150 and
        /// a balance of 900 gives 900 ≥ 850, so the button shows.
        /// </summary>
        private bool CanUseFullCoinPayment => (CheckoutInfo?.RightToApplyCoin ?? false) && Product != null && UserCoinBalance > 0 && UserCoinBalance >= (Product.Price - AppliedDiscountAmount);

        /// <summary>
        /// Clamped at zero so that stacked discounts never give a negative charge. For example, a
        /// price of 1000, a discount of 150 and coins of 200 gives 650, while a price of 300 with
        /// 200 and 200 gives 0.
        /// </summary>
        private decimal PayableAmount => Math.Max(0, (Product?.Price ?? 0m) - AppliedDiscountAmount - AppliedCoinDiscount);

        // --- Layout ---
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers passed to the builder are fixed per call site and unique across
            // this method and its helpers; the helpers take the ranges 9–54, 55–88, 89–124,
            // 125–153, 154–196 and 212–235. Blazor's diffing relies on them staying constant, so
            // new calls need unused numbers and must never be numbered by a loop or a counter.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Complete Purchase - LorvaNo")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\n\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container py-4 py-md-5");
            builder.AddAttribute(6, "style", "max-width: 800px;");

            // The order of the checks matters: loading wins, then a missing product, then success,
            // so a success flag never shows without a product to describe.
            if (IsLoading)
            {
                builder.AddMarkupContent(7, "<div class=\"text-center py-5\"><div class=\"spinner-border text-primary\" role=\"status\"></div>\n            <p class=\"mt-2 text-muted\">Loading order summary...</p></div>");
            }
            else if (Product == null)
            {
                builder.AddMarkupContent(8, "<div class=\"card shadow-lg border-0 rounded-4 p-5 text-center\" style=\"background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);\"><i class=\"bi bi-exclamation-triangle fs-1 text-warning d-block mb-3\"></i>\n            <h4 class=\"fw-bold\" style=\"color: var(--text-main, #f8fafc);\">Product Not Found</h4>\n            <p class=\"mb-4\" style=\"color: var(--text-muted, #94a3b8);\">The requested product could not be located in our catalog.</p>\n            <div><a href=\"/\" class=\"btn btn-outline-primary fw-semibold px-4\">Return to Store</a></div></div>");
            }
            else if (IsSuccess)
            {
                RenderSuccess(builder, Product);
            }
            else
            {
                RenderOrderForm(builder, Product);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Shows the purchased product, PlanType and SuccessActivationKey, with a copy button whose
        /// label follows KeyCopied.
        /// </summary>
        private void RenderSuccess(RenderTreeBuilder builder, ProductDto product)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card shadow-lg border-0 rounded-4 overflow-hidden p-4 p-md-5 text-center");
            builder.AddAttribute(11, "style", CardStyle);
            builder.AddMarkupContent(12, "<div class=\"my-3 text-success\"><i class=\"bi bi-check-circle-fill display-1\"></i></div>\n            ");
            builder.AddMarkupContent(13, "<h2 class=\"fw-bold mb-2\" style=\"color: var(--text-main, #f8fafc);\">Payment Successful!</h2>\n            ");
            builder.AddMarkupContent(14, "<p class=\"mb-4\" style=\"color: var(--text-muted, #94a3b8);\">Your application license has been generated and activated.</p>\n\n            ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "p-4 rounded-3 text-start mb-4 border");
            builder.AddAttribute(17, "style", PanelStyle);
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row g-3");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-md-6");
            builder.AddMarkupContent(22, "<span class=\"fs-7 d-block\" style=\"color: var(--text-muted, #94a3b8);\">Product Purchased</span>\n                        ");
            builder.OpenElement(23, "strong");
            builder.AddAttribute(24, "class", "fs-6");
            builder.AddAttribute(25, "style", MainTextStyle);
            builder.AddContent(26, product.Name);
            builder.AddContent(27, " (Code: ");
            builder.AddContent(28, product.Code);
            builder.AddContent(29, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\n                    ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-md-6");
            builder.AddMarkupContent(33, "<span class=\"fs-7 d-block\" style=\"color: var(--text-muted, #94a3b8);\">License Type</span>\n                        ");
            builder.OpenElement(34, "strong");
            builder.AddAttribute(35, "class", "fs-6");
            builder.AddAttribute(36, "style", MainTextStyle);
            builder.AddContent(37, PlanType);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(38, "\n                    ");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col-12");
            builder.AddMarkupContent(41, "<span class=\"fs-7 d-block\" style=\"color: var(--text-muted, #94a3b8);\">Activation Key</span>\n                        ");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "p-3 border rounded text-primary fw-bold font-monospace fs-5 mt-1 d-flex justify-content-between align-items-center");
            builder.AddAttribute(44, "style", "background-color: rgba(15, 23, 42, 0.9); border-color: rgba(255, 255, 255, 0.15) !important;");
            builder.OpenElement(45, "span");
            builder.AddContent(46, SuccessActivationKey);
            builder.CloseElement();
            builder.AddMarkupContent(47, "\n                            ");
            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "class", "btn btn-sm btn-outline-secondary");
            // CopyActivationKey re-renders with "Copied!" and switches back after its delay.
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyActivationKey));
            builder.AddMarkupContent(51, "<i class=\"bi bi-clipboard me-1\"></i> ");
            builder.AddContent(52, KeyCopied ? "Copied!" : "Copy");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(53, "\n\n            ");
            builder.AddMarkupContent(54, "<div class=\"d-flex flex-wrap justify-content-center gap-3\"><a href=\"orders\" class=\"btn btn-primary px-4 py-2.5 fw-bold\"><i class=\"bi bi-grid-3x3-gap-fill me-2\"></i> View My Apps & Orders\n                </a>\n                <a href=\"/\" class=\"btn btn-outline-secondary px-4 py-2.5\">Return to Store</a></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the purchase form. It shows the discount code section only for buyers who are not
        /// employees and the coin section only when CanApplyCoinDiscount is true. Then come the
        /// email input, any error, and either the mobile waiting panel or the Razorpay button,
        /// followed by the optional full coin and admin buttons.
        /// </summary>
        private void RenderOrderForm(RenderTreeBuilder builder, ProductDto product)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "card shadow-lg border-0 rounded-4 p-4 p-md-5");
            builder.AddAttribute(57, "style", CardStyle);
            builder.AddMarkupContent(58, "<h2 class=\"fw-bold mb-4\" style=\"color: var(--text-main, #f8fafc);\"><i class=\"bi bi-shield-check text-primary me-2\"></i> Order Summary\n            </h2>\n\n            ");

            // Product header
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "p-3 rounded-3 mb-4 d-flex align-items-center gap-3 border");
            builder.AddAttribute(61, "style", PanelStyle);
            builder.OpenElement(62, "img");
            // A blank image URL falls back to a fixed external image; any other value goes through
            // ApiService.FormatImageUrl.
            builder.AddAttribute(63, "src", string.IsNullOrWhiteSpace(product.ImageUrl) ? "https://picsum.photos/400/300" : ApiService.FormatImageUrl(product.ImageUrl));
            builder.AddAttribute(64, "class", "rounded-3");
            builder.AddAttribute(65, "width", "80");
            builder.AddAttribute(66, "height", "80");
            builder.AddAttribute(67, "style", "object-fit: cover;");
            builder.AddAttribute(68, "alt", product.Name);
            builder.CloseElement();
            builder.AddMarkupContent(69, "\n                ");
            builder.OpenElement(70, "div");
            builder.OpenElement(71, "h5");
            builder.AddAttribute(72, "class", "fw-bold mb-1");
            builder.AddAttribute(73, "style", MainTextStyle);
            builder.AddContent(74, product.Name);
            builder.CloseElement();
            builder.AddMarkupContent(75, "\n                    ");
            builder.OpenElement(76, "span");
            builder.AddAttribute(77, "class", "badge bg-primary bg-opacity-25 text-primary mb-1");
            builder.AddContent(78, "Code: ");
            builder.AddContent(79, product.Code);
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n                    ");
            builder.OpenElement(81, "span");
            builder.AddAttribute(82, "class", "d-block fs-7");
            builder.AddAttribute(83, "style", MutedTextStyle);
            builder.OpenElement(84, "i");
            builder.AddAttribute(85, "class", (product.IsMobileApp ? "bi bi-phone" : "bi bi-laptop") + " me-1");
            builder.CloseElement();
            builder.AddMarkupContent(86, "\n                        ");
            builder.AddContent(87, product.IsMobileApp ? "Mobile App" : "Desktop Application");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(88, "\n\n            ");

            RenderPriceSummary(builder, product);

            // Employees get their discount applied automatically on load, so they never see the
            // code input or the Remove button.
            if (!IsEmployee)
            {
                RenderDiscountCodeSection(builder);
            }

            if (CanApplyCoinDiscount)
            {
                RenderCoinDiscountSection(builder);
            }

            // End user email
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "mb-4");
            builder.AddMarkupContent(199, "<label class=\"form-label fw-semibold fs-7 mb-1\" style=\"color: var(--text-muted, #94a3b8);\">End User Email <span class=\"text-danger\">*</span></label>\n                ");
            builder.OpenElement(200, "input");
            builder.AddAttribute(201, "type", "email");
            builder.AddAttribute(202, "class", "form-control py-2.5");
            builder.AddAttribute(203, "style", "background-color: rgba(15, 23, 42, 0.6); border: 1px solid rgba(255, 255, 255, 0.15); color: #f8fafc;");
            builder.AddAttribute(204, "placeholder", "Enter end user email address");
            builder.AddAttribute(205, "disabled", IsProcessing);
            builder.AddAttribute(206, "value", BindConverter.FormatValue(EndUserEmail, (CultureInfo?)null));
            // Binding on oninput updates EndUserEmail on every keystroke, so a payment click
            // always sees the latest text even if the field never lost focus.
            builder.AddAttribute(207, "oninput", EventCallback.Factory.CreateBinder(this, value => EndUserEmail = value, EndUserEmail, (CultureInfo?)null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                builder.OpenElement(208, "div");
                builder.AddAttribute(209, "class", "alert alert-danger p-3 rounded-3 mb-4 fs-7");
                builder.AddMarkupContent(210, "<i class=\"bi bi-exclamation-triangle-fill me-2\"></i> ");
                builder.AddContent(211, ErrorMessage);
                builder.CloseElement();
            }

            // While a MAUI session is open, the waiting panel replaces the pay button, so a second
            // session cannot be started from this form.
            if (IsAwaitingMobilePayment)
            {
                RenderMobilePaymentPanel(builder);
            }
            else
            {
                builder.OpenElement(236, "button");
                builder.AddAttribute(237, "class", "btn btn-primary w-100 py-3 fs-5 fw-bold shadow mb-3");
                builder.AddAttribute(238, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ProcessPayment));
                builder.AddAttribute(239, "disabled", IsProcessing);
                if (IsProcessing)
                {
                    builder.AddMarkupContent(240, "<span class=\"spinner-border spinner-border-sm me-2\" role=\"status\"></span>\n                        ");
                    builder.AddMarkupContent(241, "<span>Processing Payment...</span>");
                }
                else
                {
                    builder.AddMarkupContent(242, "<i class=\"bi bi-credit-card-fill me-2\"></i>\n                        ");
                    builder.OpenElement(243, "span");
                    builder.AddMarkupContent(244, "Pay ₹");
                    // Shows PayableAmount with the N2 format, which uses the current culture's
                    // separators. For example, 650 is shown as 650.00 under an invariant or
                    // English culture.
                    builder.AddContent(245, PayableAmount.ToString("N2"));
                    builder.AddContent(246, " via Razorpay");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // The full coin button sits beside the regular pay button rather than replacing it.
            // Its label amount leaves out any partial coin discount, matching what
            // ProcessFullCoinPayment charges.
            if (CanUseFullCoinPayment && Product != null)
            {
                builder.OpenElement(247, "button");
                builder.AddAttribute(248, "class", "btn btn-warning text-dark w-100 py-3 fs-5 fw-bold shadow");
                builder.AddAttribute(249, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ProcessFullCoinPayment));
                builder.AddAttribute(250, "disabled", IsProcessing);
                if (IsProcessing)
                {
                    builder.AddMarkupContent(251, "<span class=\"spinner-border spinner-border-sm me-2\" role=\"status\"></span>\n                        ");
                    builder.AddMarkupContent(252, "<span>Processing Coin Payment...</span>");
                }
                else
                {
                    builder.AddMarkupContent(253, "<i class=\"bi bi-coin me-2\"></i>\n                        ");
                    builder.OpenElement(254, "span");
                    builder.AddMarkupContent(255, "🪙 Sell with Full Coin Discount (₹");
                    // Price minus the code discount, for example 1000 − 150 shows 850.00.
                    builder.AddContent(256, (Product.Price - AppliedDiscountAmount).ToString("N2"));
                    builder.AddContent(257, ")");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Both admin buttons write completed orders without going through any payment, and
            // they share IsProcessing with the other buttons to block double submission.
            if (IsAdmin)
            {
                builder.OpenElement(258, "div");
                builder.AddAttribute(259, "class", "mt-3 pt-3 border-top border-secondary");
                builder.OpenElement(260, "button");
                builder.AddAttribute(261, "class", "btn btn-outline-success w-100 py-2.5 mb-2 fw-bold");
                builder.AddAttribute(262, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AdminDirectPurchase));
                builder.AddAttribute(263, "disabled", IsProcessing);
                builder.AddMarkupContent(264, "<i class=\"bi bi-check-circle-fill me-2\"></i>\n                        ");
                builder.AddMarkupContent(265, "<span>✅ Add Purchase (No Payment)</span>");
                builder.CloseElement();
                builder.AddMarkupContent(266, "\n                    ");
                builder.OpenElement(267, "button");
                builder.AddAttribute(268, "class", "btn btn-outline-info w-100 py-2.5 fw-bold");
                builder.AddAttribute(269, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AdminDemoPurchase));
                builder.AddAttribute(270, "disabled", IsProcessing);
                builder.AddMarkupContent(271, "<i class=\"bi bi-person-fill-gear me-2\"></i>\n                        ");
                builder.AddMarkupContent(272, "<span>🎯 Give Demo App</span>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Lists the product price, a discount row only when AppliedDiscountAmount is positive, a
        /// coin row only when AppliedCoinDiscount is positive, and the clamped total.
        /// </summary>
        private void RenderPriceSummary(RenderTreeBuilder builder, ProductDto product)
        {
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "order-summary mb-4");

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "d-flex justify-content-between py-2 border-bottom");
            builder.AddAttribute(93, "style", "border-color: rgba(255,255,255,0.1) !important; color: var(--text-muted, #94a3b8);");
            builder.AddMarkupContent(94, "<span>Product Price</span>\n                    ");
            builder.OpenElement(95, "span");
            builder.AddAttribute(96, "class", "fw-semibold");
            builder.AddAttribute(97, "style", MainTextStyle);
            builder.AddMarkupContent(98, "₹");
            builder.AddContent(99, product.Price.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            if (AppliedDiscountAmount > 0)
            {
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "d-flex justify-content-between py-2 border-bottom text-success");
                builder.AddAttribute(102, "style", RowBorderStyle);
                builder.OpenElement(103, "span");
                builder.AddContent(104, "Discount ");
                // Employees see a generic label instead of the code, even when a referral or
                // career code was applied for them.
                builder.AddContent(105, IsEmployee ? "(Employee Special Discount)" : "(" + AppliedDiscountCode + ")");
                builder.CloseElement();
                builder.AddMarkupContent(106, "\n                        ");
                builder.OpenElement(107, "span");
                builder.AddMarkupContent(108, "-₹");
                builder.AddContent(109, AppliedDiscountAmount.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
            }

            if (AppliedCoinDiscount > 0)
            {
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "d-flex justify-content-between py-2 border-bottom text-warning");
                builder.AddAttribute(112, "style", RowBorderStyle);
                builder.AddMarkupContent(113, "<span>🪙 Coin Discount</span>\n                        ");
                builder.OpenElement(114, "span");
                builder.AddMarkupContent(115, "-₹");
                builder.AddContent(116, AppliedCoinDiscount.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "d-flex justify-content-between py-3 fw-bold fs-4 border-top mt-2");
            builder.AddAttribute(119, "style", RowBorderStyle);
            builder.AddMarkupContent(120, "<span style=\"color: var(--text-main, #f8fafc);\">Total Payable Amount</span>\n                    ");
            builder.OpenElement(121, "span");
            builder.AddAttribute(122, "class", "text-primary");
            builder.AddMarkupContent(123, "₹");
            builder.AddContent(124, PayableAmount.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Text input with an Apply/Remove toggle and a result message. Apply sends the typed code
        /// to server validation through ApplyDiscountCode.
        /// </summary>
        private void RenderDiscountCodeSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "p-3 rounded-3 border mb-4");
            builder.AddAttribute(127, "style", PanelStyle);
            builder.AddMarkupContent(128, "<label class=\"form-label fw-semibold fs-7 mb-2\" style=\"color: var(--text-muted, #94a3b8);\">Discount Code</label>\n                    ");

            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "input-group");
            builder.OpenElement(131, "input");
            builder.AddAttribute(132, "type", "text");
            builder.AddAttribute(133, "class", "form-control text-uppercase py-2");
            builder.AddAttribute(134, "style", "background-color: rgba(15, 23, 42, 0.6); border: 1px solid rgba(255, 255, 255, 0.15); color: #f8fafc;");
            builder.AddAttribute(135, "placeholder", "Enter discount code");
            // Locked while a code is applied, so the shown code always matches AppliedDiscountCode
            // until Remove clears both.
            builder.AddAttribute(136, "disabled", !string.IsNullOrEmpty(AppliedDiscountCode) || IsProcessing);
            builder.AddAttribute(137, "value", BindConverter.FormatValue(DiscountCodeInput, (CultureInfo?)null));
            // Binding on onchange commits only when the field loses focus or the value is
            // committed. A click on Apply usually blurs the input first, so DiscountCodeInput is
            // current when the handler runs.
            builder.AddAttribute(138, "onchange", EventCallback.Factory.CreateBinder(this, value => DiscountCodeInput = value, DiscountCodeInput, (CultureInfo?)null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            if (string.IsNullOrEmpty(AppliedDiscountCode))
            {
                builder.OpenElement(139, "button");
                builder.AddAttribute(140, "class", "btn btn-outline-secondary");
                builder.AddAttribute(141, "type", "button");
                builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyDiscountCode));
                builder.AddAttribute(143, "disabled", IsProcessing);
                builder.AddContent(144, "Apply");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(145, "button");
                builder.AddAttribute(146, "class", "btn btn-outline-danger");
                builder.AddAttribute(147, "type", "button");
                builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDiscountCode));
                builder.AddAttribute(149, "disabled", IsProcessing);
                builder.AddContent(150, "Remove");
                builder.CloseElement();
            }
            builder.CloseElement();

            if (!string.IsNullOrEmpty(DiscountMessage))
            {
                builder.OpenElement(151, "div");
                // The message is green whenever any discount is applied and red otherwise, so a
                // failure message left behind while an earlier discount still holds would show
                // green.
                builder.AddAttribute(152, "class", "fs-7 mt-2 " + (AppliedDiscountAmount > 0 ? "text-success" : "text-danger"));
                builder.AddContent(153, DiscountMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Shows the coin balance and the product's coin cap, with a numeric input checked by
        /// ApplyCoinDiscount.
        /// </summary>
        private void RenderCoinDiscountSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "p-3 rounded-3 border mb-4");
            builder.AddAttribute(156, "style", "background-color: rgba(250, 204, 21, 0.05); border-color: rgba(250, 204, 21, 0.25) !important;");

            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "d-flex justify-content-between align-items-center mb-2");
            builder.AddMarkupContent(159, "<label class=\"form-label fw-semibold fs-7 mb-0\" style=\"color: #fde68a;\">🪙 Coin Discount</label>\n                        ");
            builder.OpenElement(160, "span");
            builder.AddAttribute(161, "class", "fs-7 text-warning");
            builder.AddMarkupContent(162, "\n                            Balance: ");
            builder.OpenElement(163, "strong");
            // The balance is shown with N0, so fractional coins are rounded for display only. The
            // comparisons in ApplyCoinDiscount use the exact decimal.
            builder.AddContent(164, UserCoinBalance.ToString("N0"));
            builder.CloseElement();
            builder.AddContent(165, " coins | Max allowed: ");
            builder.OpenElement(166, "strong");
            builder.AddMarkupContent(167, "₹");
            builder.AddContent(168, (Product?.CoinDiscount ?? 0m).ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(169, "\n                    ");

            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "input-group");
            builder.OpenElement(172, "input");
            builder.AddAttribute(173, "type", "number");
            builder.AddAttribute(174, "min", "0");
            builder.AddAttribute(175, "step", "0.01");
            builder.AddAttribute(176, "class", "form-control py-2");
            builder.AddAttribute(177, "style", "background-color: rgba(15, 23, 42, 0.6); border: 1px solid rgba(250, 204, 21, 0.3); color: #f8fafc;");
            builder.AddAttribute(178, "placeholder", "Enter coin discount amount");
            builder.AddAttribute(179, "disabled", CoinDiscountApplied || IsProcessing);
            // Formatting and parsing with the invariant culture keeps the decimal point as ".",
            // which is the format a number input uses whatever the user's locale.
            builder.AddAttribute(180, "value", BindConverter.FormatValue(CoinDiscountInput, CultureInfo.InvariantCulture));
            builder.AddAttribute(181, "onchange", EventCallback.Factory.CreateBinder(this, value => CoinDiscountInput = value, CoinDiscountInput, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            if (!CoinDiscountApplied)
            {
                builder.OpenElement(182, "button");
                builder.AddAttribute(183, "class", "btn btn-warning text-dark fw-bold");
                builder.AddAttribute(184, "type", "button");
                builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyCoinDiscount));
                builder.AddAttribute(186, "disabled", IsProcessing);
                builder.AddContent(187, "Apply");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(188, "button");
                builder.AddAttribute(189, "class", "btn btn-outline-danger");
                builder.AddAttribute(190, "type", "button");
                builder.AddAttribute(191, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveCoinDiscount));
                builder.AddAttribute(192, "disabled", IsProcessing);
                builder.AddContent(193, "Remove");
                builder.CloseElement();
            }
            builder.CloseElement();

            if (!string.IsNullOrEmpty(CoinDiscountMessage))
            {
                builder.OpenElement(194, "div");
                // Yellow after a successful apply, red for a refusal.
                builder.AddAttribute(195, "class", "fs-7 mt-2 " + (CoinDiscountApplied ? "text-warning" : "text-danger"));
                builder.AddContent(196, CoinDiscountMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Shown while a MAUI checkout session is open. It offers a manual status check, reopening
        /// of the checkout URL when one is known, and cancellation, while background polling keeps
        /// running.
        /// </summary>
        private void RenderMobilePaymentPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(212, "div");
            builder.AddAttribute(213, "class", "card p-4 rounded-4 mb-4 text-center border");
            builder.AddAttribute(214, "style", "background-color: rgba(15, 23, 42, 0.85); border-color: rgba(59, 130, 246, 0.4) !important;");
            builder.AddMarkupContent(215, "<div class=\"spinner-border text-primary mb-3\" style=\"width: 2.5rem; height: 2.5rem;\" role=\"status\"></div>\n                    ");
            builder.AddMarkupContent(216, "<h5 class=\"fw-bold mb-1\" style=\"color: #f8fafc;\">Payment Window Active</h5>\n                    ");
            builder.AddMarkupContent(217, "<p class=\"fs-7 mb-3\" style=\"color: #94a3b8;\">\n                        Please complete payment in the opened browser window.<br>\n                        <span class=\"text-success\"><i class=\"bi bi-shield-check me-1\"></i> Origin verified on store.example</span></p>\n\n                    ");

            builder.OpenElement(218, "div");
            builder.AddAttribute(219, "class", "d-flex flex-column gap-2");

            builder.OpenElement(220, "button");
            builder.AddAttribute(221, "class", "btn btn-primary py-2.5 fw-bold");
            builder.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckCurrentSessionStatusAsync));
            // Disabled during a manual check so that overlapping status requests are not sent from
            // this button.
            builder.AddAttribute(223, "disabled", IsCheckingStatus);
            if (IsCheckingStatus)
            {
                builder.AddMarkupContent(224, "<span class=\"spinner-border spinner-border-sm me-2\"></span>\n                                ");
                builder.AddMarkupContent(225, "<span>Checking Status...</span>");
            }
            else
            {
                builder.AddMarkupContent(226, "<i class=\"bi bi-arrow-repeat me-2\"></i>\n                                ");
                builder.AddMarkupContent(227, "<span>I Have Completed Payment</span>");
            }
            builder.CloseElement();

            if (!string.IsNullOrEmpty(CurrentCheckoutUrl))
            {
                builder.OpenElement(228, "button");
                builder.AddAttribute(229, "class", "btn btn-outline-secondary py-2 fs-7");
                builder.AddAttribute(230, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReopenCheckoutUrlAsync));
                builder.AddMarkupContent(231, "<i class=\"bi bi-box-arrow-up-right me-1\"></i> Reopen Payment Window\n                            ");
                builder.CloseElement();
            }

            builder.OpenElement(232, "button");
            builder.AddAttribute(233, "class", "btn btn-link text-muted fs-7 text-decoration-none mt-1");
            builder.AddAttribute(234, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelMobilePayment));
            builder.AddMarkupContent(235, "\n                            Cancel & Return\n                        ");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Loads data in a fixed order: product, checkout info, role claims, then a database-built
        /// checkout info if needed, then email prefill, then discounts and coins. Each later step
        /// reads what the earlier ones set, so reordering changes which discount applies. IsLoading
        /// is cleared only at the end, and an exception from the unguarded API calls would leave
        /// the spinner showing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            // Created before any payment can start, because ProcessPayment passes it to the
            // Razorpay script so that the script can call PaymentSuccess or PaymentFailed on this
            // instance. Dispose releases it.
            DotNetRef = DotNetObjectReference.Create(this);

            // Product starts null, so on first initialisation this always fetches it.
            if (Product == null)
            {
                Product = await ApiService.GetProductByIdAsync(ProductId);
            }
            CheckoutInfo = await ApiService.GetCheckoutInfoAsync(ProductId);

            var authState = await AuthStateProvider.GetAuthenticationStateAsync();
            var authUser = authState.User;

            // Admin counts as employee here as well as being recorded separately. These flags feed
            // IsEmployee and IsAdmin even when the API returns no checkout info.
            _isRoleEmployee = authUser.IsInRole("Employee") || authUser.IsInRole("Admin");
            _isRoleAdmin = authUser.IsInRole("Admin");

            // When the API gave no checkout info, or gave one without a discount code, the same
            // facts are rebuilt from the database where the context and UserManager resolve. Any
            // exception is swallowed, and the page continues with whatever CheckoutInfo already
            // held.
            if (CheckoutInfo == null || CheckoutInfo.DiscountCode == null)
            {
                try
                {
                    var dbContext = ServiceProvider.GetService(typeof(LorvaNo.Infrastructure.Data.ApplicationDbContext)) as LorvaNo.Infrastructure.Data.ApplicationDbContext;
                    var userManager = ServiceProvider.GetService(typeof(Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;

                    // Needs an authenticated principal with a name, because the name is the key
                    // for the user lookups.
                    if (dbContext != null && userManager != null && (authUser.Identity?.IsAuthenticated ?? false) && !string.IsNullOrEmpty(authUser.Identity.Name))
                    {
                        // The identity name may be either an email or a user name, so the lookup
                        // tries email first and then user name.
                        var appUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                        if (appUser == null)
                        {
                            appUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                        }

                        if (appUser != null)
                        {
                            var roles = await userManager.IsInRoleAsync(appUser, "Employee");
                            // Counts the buyer as an employee by Identity role or by a
                            // CustomerType of "Employee" or "Salesman". Only the Identity role
                            // query is awaited; CustomerType is a plain field check.
                            var isEmp = roles || appUser.CustomerType == "Employee" || appUser.CustomerType == "Salesman";

                            var isAdmin = await userManager.IsInRoleAsync(appUser, "Admin");
                            _isRoleAdmin = isAdmin;

                            // Either right alone is enough to mark the buyer as IsCustWtEmpBnfts.
                            var custWtEmpBnfts = appUser.RightToApplyCoin || appUser.RightToGetFullDisc;

                            // Looks for an active career record owned by the user, matching either
                            // the user id or the email without regard to case. If none is found,
                            // the next step tries the user's referral code against the career
                            // discount codes.
                            var career = await dbContext.Career
                                .FirstOrDefaultAsync(c => c.IsActive && (c.ApplicationUserId == appUser.Id || (c.Email != null && c.Email.ToLower() == appUser.Email.ToLower())));

                            if (career == null && !string.IsNullOrWhiteSpace(appUser.ReferralCode))
                            {
                                var refCode = appUser.ReferralCode.Trim().ToUpper();
                                career = await dbContext.Career
                                    .FirstOrDefaultAsync(c => c.IsActive && c.DiscountCode != null && c.DiscountCode.Trim().ToUpper() == refCode);
                            }

                            // The career's code wins over the user's own referral code, and the
                            // coin balance is 0 when no career record matched.
                            var discountCode = career?.DiscountCode ?? appUser.ReferralCode;
                            var coinBalance = career?.CoinBalance ?? 0m;

                            // Employees always get both rights. Other users get the rights stored
                            // on their account. UserEmail falls back to the user name when the
                            // account has no email.
                            CheckoutInfo = new CheckoutInfoDto(
                                IsEmployee: isEmp,
                                IsCustWtEmpBnfts: custWtEmpBnfts,
                                DiscountCode: discountCode,
                                CoinBalance: coinBalance,
                                RightToApplyCoin: isEmp || appUser.RightToApplyCoin,
                                RightToGetFullDisc: isEmp || appUser.RightToGetFullDisc,
                                UserEmail: appUser.Email ?? appUser.UserName,
                                IsAdmin: isAdmin
                            );
                        }
                    }
                }
                catch { }
            }

            // A CheckoutInfo from either source supplies the coin balance and the email prefill.
            if (CheckoutInfo != null)
            {
                UserCoinBalance = CheckoutInfo.CoinBalance;
                if (!string.IsNullOrWhiteSpace(CheckoutInfo.UserEmail))
                {
                    EndUserEmail = CheckoutInfo.UserEmail;
                }
            }

            // If no email came from checkout info, the identity name is used, which may be a user
            // name rather than an email address and would then fail the "@" check at payment time.
            if ((authUser.Identity?.IsAuthenticated ?? false) && string.IsNullOrWhiteSpace(EndUserEmail))
            {
                EndUserEmail = authUser.Identity.Name ?? "";
            }

            // Auto-apply employee discount
            if (IsEmployee && Product != null)
            {
                if (!string.IsNullOrWhiteSpace(CheckoutInfo?.DiscountCode))
                {
                    DiscountCodeInput = CheckoutInfo.DiscountCode;
                }
                // Employees skip server validation entirely. The code shown is their career or
                // referral code, or "EMPLOYEE" when neither exists.
                AppliedDiscountCode = !string.IsNullOrWhiteSpace(DiscountCodeInput) ? DiscountCodeInput : "EMPLOYEE";
                // For example, a product discount of 100 and a commission of 50 gives 150 off.
                AppliedDiscountAmount = Product.DiscountAmount + Product.Commission;
                DiscountMessage = $"Employee discount applied automatically (Discount Amount + Commission).";
            }
            else
            {
                // For other buyers, a code from checkout info is tried first, then the user's own
                // referral code, and whichever is found goes through the same validation as a
                // typed code.
                if (string.IsNullOrWhiteSpace(DiscountCodeInput) && !string.IsNullOrWhiteSpace(CheckoutInfo?.DiscountCode))
                {
                    DiscountCodeInput = CheckoutInfo.DiscountCode;
                }

                if (string.IsNullOrWhiteSpace(DiscountCodeInput) && (authUser.Identity?.IsAuthenticated ?? false))
                {
                    try
                    {
                        var userManager = ServiceProvider.GetService(typeof(UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;
                        if (userManager != null && !string.IsNullOrEmpty(authUser.Identity.Name))
                        {
                            var appUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                            if (appUser == null)
                            {
                                appUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                            }

                            if (appUser != null && !string.IsNullOrWhiteSpace(appUser.ReferralCode))
                            {
                                // The referral code is trimmed and upper-cased before validation.
                                DiscountCodeInput = appUser.ReferralCode.Trim().ToUpperInvariant();
                            }
                        }
                    }
                    catch { }
                }

                // A prefilled code that fails validation leaves only a red message. The input
                // stays unlocked so the user can enter another code.
                if (!string.IsNullOrWhiteSpace(DiscountCodeInput))
                {
                    await ApplyDiscountCodeInternal(DiscountCodeInput);
                }
            }

            // A coin discount is pre-applied at the largest allowed amount, so the buyer starts
            // with the lowest price.
            if (CanApplyCoinDiscount && Product != null && !CoinDiscountApplied)
            {
                // For example, a balance of 300 against a product cap of 200 gives 200, and a
                // balance of 80 gives 80. ApplyCoinDiscount then checks the amount as if it had
                // been typed.
                CoinDiscountInput = Math.Min(UserCoinBalance, Product.CoinDiscount);
                ApplyCoinDiscount();
            }

            IsLoading = false;
        }

        // --- Discount Code Actions ---
        private async Task ApplyDiscountCode()
        {
            // A blank input does nothing and leaves any earlier message in place.
            if (string.IsNullOrWhiteSpace(DiscountCodeInput)) return;
            await ApplyDiscountCodeInternal(DiscountCodeInput.Trim());
        }

        /// <summary>
        /// Asks the API to validate the code for this product. If the API rejects it or is
        /// unreachable, the code is matched against active career discount codes. An employee whose
        /// code matches neither still gets the employee amount. Only for other buyers does a
        /// failure leave the discount unchanged and just set a message.
        /// </summary>
        private async Task ApplyDiscountCodeInternal(string code)
        {
            if (Product == null) return;

            var response = await ApiService.ValidateDiscountCodeAsync(code, Product.Id);

            // This wider set, which adds benefit holders and the full-discount right to employees,
            // decides whether the commission is added on top of the discount.
            bool isEmp = IsEmployee || IsCustWtEmpBnfts || CheckoutInfo?.RightToGetFullDisc == true;

            if (response != null && response.IsValid)
            {
                // The server's canonical code is preferred; otherwise the input is upper-cased.
                AppliedDiscountCode = response.Code ?? code.ToUpperInvariant();
                AppliedDiscountAmount = isEmp ? response.DiscountAmount + response.Commission : response.DiscountAmount;
                DiscountMessage = response.Message ?? $"Discount code '{AppliedDiscountCode}' applied successfully!";
            }
            else
            {
                bool applied = false;
                // Fallback: Check if input code is an employee Career code
                try
                {
                    var repo = ServiceProvider.GetService(typeof(LorvaNo.Application.Interfaces.IRepository<LorvaNo.Domain.Entities.Career>)) as LorvaNo.Application.Interfaces.IRepository<LorvaNo.Domain.Entities.Career>;
                    if (repo != null)
                    {
                        var normalizedCode = code.Trim().ToUpperInvariant();
                        // The match trims and upper-cases both sides, so " ab12 " matches a stored
                        // "AB12".
                        var matchingCareers = await repo.FindAsync(c => c.IsActive && c.DiscountCode != null && c.DiscountCode.Trim().ToUpper() == normalizedCode);
                        if (matchingCareers.FirstOrDefault() != null)
                        {
                            AppliedDiscountCode = normalizedCode;
                            AppliedDiscountAmount = isEmp ? Product.DiscountAmount + Product.Commission : Product.DiscountAmount;
                            DiscountMessage = $"Discount code '{AppliedDiscountCode}' applied successfully!";
                            applied = true;
                        }
                    }
                }
                catch { }

                if (!applied)
                {
                    // Employees keep a discount even for an unknown code: the amount is the
                    // product's discount plus commission, not anything the server returned.
                    if (IsEmployee)
                    {
                        AppliedDiscountCode = code.ToUpperInvariant();
                        AppliedDiscountAmount = Product.DiscountAmount + Product.Commission;
                        DiscountMessage = $"Employee discount code '{AppliedDiscountCode}' applied.";
                    }
                    else
                    {
                        DiscountMessage = response?.Message ?? "Invalid discount code.";
                    }
                }
            }
        }

        /// <summary>
        /// Clears the input as well, so the field unlocks empty and the Apply button returns.
        /// </summary>
        private void RemoveDiscountCode()
        {
            DiscountCodeInput = "";
            AppliedDiscountCode = "";
            AppliedDiscountAmount = 0;
            DiscountMessage = null;
        }

        // --- Coin Discount Actions ---
        private void ApplyCoinDiscount()
        {
            // Clears the previous message first, so a failed check shows only its own reason.
            CoinDiscountMessage = null;
            if (Product == null) return;

            // Checks run in this order: positive amount, product cap, balance. For example, 250
            // against a cap of 200 reports the cap even if the balance is also short.
            if (CoinDiscountInput <= 0)
            {
                CoinDiscountMessage = "Please enter an amount greater than zero.";
                return;
            }

            if (CoinDiscountInput > Product.CoinDiscount)
            {
                CoinDiscountMessage = $"Coin discount cannot exceed max allowed amount of ₹{Product.CoinDiscount:N2} for this product.";
                return;
            }

            if (UserCoinBalance < CoinDiscountInput)
            {
                CoinDiscountMessage = $"Insufficient coin balance. Your balance is {UserCoinBalance:N0} coins.";
                return;
            }

            // On success the amount is copied into AppliedCoinDiscount, which PayableAmount
            // subtracts.
            AppliedCoinDiscount = CoinDiscountInput;
            CoinDiscountApplied = true;
            CoinDiscountMessage = $"Coin discount of ₹{AppliedCoinDiscount:N2} applied!";
        }

        private void RemoveCoinDiscount()
        {
            // Resets every coin field, returning the section to its Apply state with an empty
            // message.
            CoinDiscountInput = 0;
            AppliedCoinDiscount = 0;
            CoinDiscountApplied = false;
            CoinDiscountMessage = null;
        }

        /// <summary>
        /// Asks the API to pay the whole discounted price with coins. If the API gives no answer
        /// and server services resolve, it instead debits the buyer's career balance, writes a
        /// completed order, a device entry and ledger logs itself, and saves them in one
        /// SaveChangesAsync.
        /// </summary>
        private async Task ProcessFullCoinPayment()
        {
            if (Product == null) return;

            // Requires a non-blank email containing "@"; that is the only format check.
            if (string.IsNullOrWhiteSpace(EndUserEmail) || !EndUserEmail.Contains("@"))
            {
                ErrorMessage = "Please enter a valid end user email address.";
                return;
            }

            IsProcessing = true;
            ErrorMessage = null;

            // Any partial coin discount is ignored: coins cover the full price minus the code
            // discount, for example 1000 − 150 = 850.
            decimal fullCoinAmount = Product.Price - AppliedDiscountAmount;
            var req = new FullCoinPaymentRequest(Product.Id, AppliedDiscountCode, fullCoinAmount, EndUserEmail, PlanType);

            // A successful response with no key still shows the success screen with a fixed key
            // text.
            var res = await ApiService.ProcessFullCoinPaymentAsync(req);
            if (res != null && res.Succeeded)
            {
                IsSuccess = true;
                SuccessActivationKey = res.ActivationKey ?? "KEY-ACTIVATED";
            }
            else
            {
                // Set only when the local write saves. A failed save or any exception leaves it
                // false, and the message is then taken from the exception or the server.
                bool fallbackSuccess = false;
                try
                {
                    var dbContext = ServiceProvider.GetService(typeof(LorvaNo.Infrastructure.Data.ApplicationDbContext)) as LorvaNo.Infrastructure.Data.ApplicationDbContext;
                    var userManager = ServiceProvider.GetService(typeof(Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;
                    var authState = await AuthStateProvider.GetAuthenticationStateAsync();
                    var authUser = authState.User;

                    // Only when the server gave no answer: a refusal from it stands.
                    if (res == null && dbContext != null && userManager != null && (authUser.Identity?.IsAuthenticated ?? false) && !string.IsNullOrEmpty(authUser.Identity.Name))
                    {
                        var appUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                        if (appUser == null)
                        {
                            appUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                        }

                        if (appUser != null)
                        {
                            var career = await dbContext.Career
                                .FirstOrDefaultAsync(c => c.IsActive && (c.ApplicationUserId == appUser.Id || (c.Email != null && c.Email.ToLower() == appUser.Email.ToLower())));

                            if (career == null && !string.IsNullOrWhiteSpace(appUser.ReferralCode))
                            {
                                var refCode = appUser.ReferralCode.Trim().ToUpper();
                                career = await dbContext.Career
                                    .FirstOrDefaultAsync(c => c.IsActive && c.DiscountCode != null && c.DiscountCode.Trim().ToUpper() == refCode);
                            }

                            // The balance must cover the whole amount. For example, with a balance
                            // of 800 against 850 nothing is written, and the message comes from
                            // the server response or the default text.
                            if (career != null && career.CoinBalance >= fullCoinAmount)
                            {
                                // The 32-digit N form of the Guid is cut to 15 hex characters and
                                // upper-cased, giving a 19-character key such as KEY- followed by
                                // 15 characters. The order number uses 11 characters.
                                string activationKey = "KEY-" + Guid.NewGuid().ToString("N").Substring(0, 15).ToUpper();
                                string orderNumber = "ORD-" + Guid.NewGuid().ToString("N").Substring(0, 11).ToUpper();

                                string targetUserId = appUser.Id;
                                // The order belongs to the end user when that email has an
                                // account, and otherwise to the paying user.
                                if (!string.IsNullOrWhiteSpace(EndUserEmail))
                                {
                                    var endUser = await userManager.FindByEmailAsync(EndUserEmail.Trim());
                                    if (endUser != null) targetUserId = endUser.Id;
                                }

                                // PayableAmount is 0 because coins cover it all, and CoinSpent
                                // equals the full coin amount. The trimmed end-user email is
                                // stored on both the order and the device entry.
                                var order = new LorvaNo.Domain.Entities.Order
                                {
                                    OrderNumber = orderNumber,
                                    UserId = targetUserId,
                                    EndUserEmail = EndUserEmail.Trim(),
                                    TotalAmount = Product.Price,
                                    PayableAmount = 0,
                                    Price = Product.Price,
                                    DiscountCode = string.IsNullOrWhiteSpace(AppliedDiscountCode) ? null : AppliedDiscountCode.Trim().ToUpperInvariant(),
                                    DiscountAmount = AppliedDiscountAmount,
                                    CoinDiscount = fullCoinAmount,
                                    CoinSpent = fullCoinAmount,
                                    CommissionAmount = 0,
                                    Status = LorvaNo.Domain.Enums.OrderStatus.Completed,
                                    ProductId = Product.Id,
                                    ProductCode = Product.Code,
                                    ActivationKey = activationKey,
                                    LicenseType = PlanType ?? "Lifetime",
                                    IsActive = true,
                                    CreatedAt = DateTime.UtcNow
                                };
                                dbContext.Orders.Add(order);

                                // Create device detail entry
                                dbContext.DeviceDetails.Add(new LorvaNo.Domain.Entities.DeviceDetails
                                {
                                    DeviceId = Guid.NewGuid().ToString("N"),
                                    DeviceIdName = "Web-Device",
                                    ActivationKey = activationKey,
                                    Email = order.EndUserEmail,
                                    ProductCode = Product.Code
                                });

                                // The tracked career entity is updated in memory, and the change
                                // is written together with the order by the SaveChangesAsync
                                // below.
                                career.CoinBalance -= fullCoinAmount;
                                dbContext.Career.Update(career);

                                bool grantCoinLogs = false;
                                // The commission ledger entry is written only for buyers who are
                                // not employees and may apply coins.
                                if (!IsEmployee && CanApplyCoinDiscount) grantCoinLogs = true;

                                dbContext.LedgerLogs.Add(new LorvaNo.Domain.Entities.LedgerLog
                                {
                                    TranCode = order.OrderNumber,
                                    TranType = "CoinDiscount",
                                    TranDate = DateTime.UtcNow,
                                    Amount = -fullCoinAmount,
                                    Narration = $"Full payment with coins for order {order.OrderNumber}",
                                    ApplicationUserId = appUser.Id,
                                    DiscCode = AppliedDiscountCode
                                });

                                if (!IsEmployee && grantCoinLogs && appUser != null)
                                {
                                    // The commission portion is the applied discount beyond the
                                    // product's own discount, for example 150 − 100 = 50, which is
                                    // logged as −50. When no commission was included the portion
                                    // is 0 or less and no entry is written.
                                    decimal commissionPortion = order.DiscountAmount - (Product?.DiscountAmount ?? 0m);
                                    if (commissionPortion > 0)
                                    {
                                        dbContext.LedgerLogs.Add(new LorvaNo.Domain.Entities.LedgerLog
                                        {
                                            TranCode = order.OrderNumber,
                                            TranType = "CommissionDiscount",
                                            TranDate = DateTime.UtcNow,
                                            Amount = -commissionPortion,
                                            Narration = $"Individual commission discount applied for order {order.OrderNumber}",
                                            ApplicationUserId = appUser.Id,
                                            DiscCode = order.DiscountCode ?? appUser.ReferralCode
                                        });
                                    }
                                }

                                // Order, device entry, career balance and ledger logs are all
                                // saved by this one call, so a failure saves none of them.
                                await dbContext.SaveChangesAsync();
                                IsSuccess = true;
                                SuccessActivationKey = activationKey;
                                fallbackSuccess = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception message takes the place of the server's message in the error
                    // shown.
                    ErrorMessage = "Coin payment error: " + ex.Message;
                }

                if (!fallbackSuccess && string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = res?.Message ?? "Failed to process full coin payment.";
                }
            }

            // Reached on every path after validation passes, so the buttons unlock whatever the
            // outcome.
            IsProcessing = false;
            StateHasChanged();
        }

        /// <summary>
        /// Writes a completed order at the current PayableAmount, with the applied code and coin
        /// amounts, directly through the database context without any payment. The coin balance is
        /// not touched, and no ledger entry is written.
        /// </summary>
        private async Task AdminDirectPurchase()
        {
            if (Product == null) return;

            if (string.IsNullOrWhiteSpace(EndUserEmail) || !EndUserEmail.Contains("@"))
            {
                ErrorMessage = "Please enter a valid end user email address.";
                return;
            }

            IsProcessing = true;
            ErrorMessage = null;

            try
            {
                var authState = await AuthStateProvider.GetAuthenticationStateAsync();
                var authUser = authState.User;

                string activationKey = "KEY-" + Guid.NewGuid().ToString("N").Substring(0, 15).ToUpper();
                string orderNumber = "ORD-" + Guid.NewGuid().ToString("N").Substring(0, 11).ToUpper();

                var dbContext = ServiceProvider.GetService(typeof(LorvaNo.Infrastructure.Data.ApplicationDbContext)) as LorvaNo.Infrastructure.Data.ApplicationDbContext;
                var userManager = ServiceProvider.GetService(typeof(Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;

                // The owner starts as the identity name, or "admin" when there is none. It then
                // becomes the admin's user id when that account is found, and finally the end
                // user's id when that email has an account.
                string appUserId = authUser.Identity?.Name ?? "admin";
                if (userManager != null && (authUser.Identity?.IsAuthenticated ?? false) && !string.IsNullOrEmpty(authUser.Identity.Name))
                {
                    var adminUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                    if (adminUser == null)
                    {
                        adminUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                    }
                    if (adminUser != null)
                    {
                        appUserId = adminUser.Id;
                    }
                }

                if (!string.IsNullOrWhiteSpace(EndUserEmail) && userManager != null)
                {
                    var endUser = await userManager.FindByEmailAsync(EndUserEmail.Trim());
                    if (endUser != null)
                    {
                        appUserId = endUser.Id;
                    }
                }

                if (dbContext != null)
                {
                    // PayableAmount is stored as computed at click time, and CommissionAmount is
                    // fixed at 0.
                    var order = new LorvaNo.Domain.Entities.Order
                    {
                        OrderNumber = orderNumber,
                        UserId = appUserId,
                        EndUserEmail = EndUserEmail.Trim(),
                        TotalAmount = Product.Price,
                        PayableAmount = PayableAmount,
                        Price = Product.Price,
                        DiscountCode = string.IsNullOrWhiteSpace(AppliedDiscountCode) ? null : AppliedDiscountCode.Trim().ToUpperInvariant(),
                        DiscountAmount = AppliedDiscountAmount,
                        CoinDiscount = AppliedCoinDiscount,
                        CoinSpent = AppliedCoinDiscount,
                        CommissionAmount = 0,
                        Status = LorvaNo.Domain.Enums.OrderStatus.Completed,
                        ProductId = Product.Id,
                        ProductCode = Product.Code,
                        ActivationKey = activationKey,
                        LicenseType = PlanType ?? "Lifetime",
                        IsActive = true,
                        CreatedAt = DateTime.UtcNow
                    };
                    dbContext.Orders.Add(order);

                    dbContext.DeviceDetails.Add(new LorvaNo.Domain.Entities.DeviceDetails
                    {
                        DeviceId = Guid.NewGuid().ToString("N"),
                        DeviceIdName = "Admin-Direct",
                        ActivationKey = activationKey,
                        Email = order.EndUserEmail,
                        ProductCode = Product.Code
                    });

                    await dbContext.SaveChangesAsync();

                    IsSuccess = true;
                    SuccessActivationKey = activationKey;
                }
                else
                {
                    ErrorMessage = "Database context unavailable.";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to create direct purchase order: " + ex.Message;
            }

            IsProcessing = false;
            StateHasChanged();
        }

        /// <summary>
        /// Same flow as a direct purchase, but all money fields are zero, the license type is
        /// "Demo" instead of PlanType, and no discount code is recorded.
        /// </summary>
        private async Task AdminDemoPurchase()
        {
            if (Product == null) return;

            if (string.IsNullOrWhiteSpace(EndUserEmail) || !EndUserEmail.Contains("@"))
            {
                ErrorMessage = "Please enter a valid end user email address.";
                return;
            }

            IsProcessing = true;
            ErrorMessage = null;

            try
            {
                var authState = await AuthStateProvider.GetAuthenticationStateAsync();
                var authUser = authState.User;

                string activationKey = "KEY-" + Guid.NewGuid().ToString("N").Substring(0, 15).ToUpper();
                // A 5-character prefix with 10 hex characters keeps demo order numbers at 15
                // characters, the same length as ORD- numbers.
                string orderNumber = "DEMO-" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();

                var dbContext = ServiceProvider.GetService(typeof(LorvaNo.Infrastructure.Data.ApplicationDbContext)) as LorvaNo.Infrastructure.Data.ApplicationDbContext;
                var userManager = ServiceProvider.GetService(typeof(Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;

                string appUserId = authUser.Identity?.Name ?? "admin";
                if (userManager != null && (authUser.Identity?.IsAuthenticated ?? false) && !string.IsNullOrEmpty(authUser.Identity.Name))
                {
                    var adminUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                    if (adminUser == null)
                    {
                        adminUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                    }
                    if (adminUser != null)
                    {
                        appUserId = adminUser.Id;
                    }
                }

                if (!string.IsNullOrWhiteSpace(EndUserEmail) && userManager != null)
                {
                    var endUser = await userManager.FindByEmailAsync(EndUserEmail.Trim());
                    if (endUser != null)
                    {
                        appUserId = endUser.Id;
                    }
                }

                if (dbContext != null)
                {
                    var order = new LorvaNo.Domain.Entities.Order
                    {
                        OrderNumber = orderNumber,
                        UserId = appUserId,
                        EndUserEmail = EndUserEmail.Trim(),
                        TotalAmount = 0,
                        PayableAmount = 0,
                        Price = 0,
                        DiscountCode = null,
                        DiscountAmount = 0,
                        CoinDiscount = 0,
                        CommissionAmount = 0,
                        Status = LorvaNo.Domain.Enums.OrderStatus.Completed,
                        ProductId = Product.Id,
                        ProductCode = Product.Code,
                        ActivationKey = activationKey,
                        LicenseType = "Demo",
                        IsActive = true,
                        CreatedAt = DateTime.UtcNow
                    };
                    dbContext.Orders.Add(order);

                    dbContext.DeviceDetails.Add(new LorvaNo.Domain.Entities.DeviceDetails
                    {
                        DeviceId = Guid.NewGuid().ToString("N"),
                        DeviceIdName = "Admin-Demo",
                        ActivationKey = activationKey,
                        Email = order.EndUserEmail,
                        ProductCode = Product.Code
                    });

                    await dbContext.SaveChangesAsync();

                    IsSuccess = true;
                    SuccessActivationKey = activationKey;
                }
                else
                {
                    ErrorMessage = "Database context unavailable.";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to create demo order: " + ex.Message;
            }

            IsProcessing = false;
            StateHasChanged();
        }


        // --- Success state ---
        private string? SuccessActivationKey;
        private bool KeyCopied = false;

        /// <summary>
        /// Writes the key to the browser clipboard through JS, shows "Copied!" and restores the
        /// label after about two seconds. The explicit StateHasChanged calls render both changes
        /// within the one handler.
        /// </summary>
        private async Task CopyActivationKey()
        {
            if (string.IsNullOrEmpty(SuccessActivationKey)) return;
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", SuccessActivationKey);
            KeyCopied = true;
            StateHasChanged();
            await Task.Delay(2000);
            KeyCopied = false;
            StateHasChanged();
        }

        // --- Checkout / Razorpay State ---
        private DotNetObjectReference<Checkout>? DotNetRef;
        /// <summary>
        /// Set either by the API order, by the local payment-service order, or from the MAUI
        /// session. Its value is carried into the next ProcessPayment call, where it can stand in
        /// as the order id.
        /// </summary>
        private string? CurrentRazorpayOrderId;
        private string? CurrentSessionId;
        private string? CurrentCheckoutUrl;
        /// <summary>
        /// Switches the form into the waiting panel. A Paid result, a Failed manual check or a
        /// cancel clears it.
        /// </summary>
        private bool IsAwaitingMobilePayment;
        private bool IsCheckingStatus;

        /// <summary>
        /// Validates the email, then branches. On MAUI it opens a hosted session and polls it.
        /// Otherwise it finds a Razorpay key id and order id, each with fallbacks, and either opens
        /// the gateway through JS or takes the fixed-response path. Success and failure then arrive
        /// through PaymentSuccess or PaymentFailed.
        /// </summary>
        private async Task ProcessPayment()
        {
            if (Product == null) return;

            if (string.IsNullOrWhiteSpace(EndUserEmail) || !EndUserEmail.Contains("@"))
            {
                ErrorMessage = "Please enter a valid end user email address.";
                StateHasChanged();
                return;
            }

            IsProcessing = true;
            ErrorMessage = null;
            // Renders the spinner before the slower API calls begin.
            StateHasChanged();

            // Mobile App / MAUI Specific Flow
            if (AppEnvironment.IsMaui)
            {
                // The session carries the amount, code, coin discount and email, so the hosted
                // page charges what this form showed.
                try
                {
                    var createSessionReq = new CreateCheckoutSessionRequest(
                        Product.Id,
                        PayableAmount,
                        PlanType,
                        AppliedDiscountCode,
                        AppliedCoinDiscount,
                        EndUserEmail
                    );

                    var sessionRes = await ApiService.CreateCheckoutSessionAsync(createSessionReq);
                    if (sessionRes != null && sessionRes.Succeeded && !string.IsNullOrEmpty(sessionRes.CheckoutUrl) && !string.IsNullOrEmpty(sessionRes.SessionId))
                    {
                        CurrentSessionId = sessionRes.SessionId;
                        CurrentCheckoutUrl = sessionRes.CheckoutUrl;
                        CurrentRazorpayOrderId = sessionRes.RazorpayOrderId;

                        // IsProcessing is cleared here because the waiting panel, not the spinner,
                        // shows progress from this point on.
                        IsAwaitingMobilePayment = true;
                        IsProcessing = false;
                        StateHasChanged();

                        // The URL is opened after the render, so the waiting panel is already
                        // showing when control returns to the app.
                        await AppEnvironment.OpenUrlAsync(sessionRes.CheckoutUrl);

                        // Polling starts only after the external window has been opened.
                        StartSessionStatusPolling(sessionRes.SessionId);
                    }
                    else
                    {
                        ErrorMessage = sessionRes?.Message ?? "Failed to initialize payment session.";
                        IsProcessing = false;
                        StateHasChanged();
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = "Error launching payment: " + ex.Message;
                    IsProcessing = false;
                    StateHasChanged();
                }
                return;
            }

            // Desktop / Web Flow
            var config = await ApiService.GetRazorpayConfigAsync();
            // The API config is asked first; the server configuration key Razorpay:KeyId is used
            // only when the API gives no key.
            string? keyId = config?.KeyId;

            if (string.IsNullOrEmpty(keyId))
            {
                try
                {
                    var serverConfig = ServiceProvider.GetService(typeof(Microsoft.Extensions.Configuration.IConfiguration)) as Microsoft.Extensions.Configuration.IConfiguration;
                    if (serverConfig != null)
                    {
                        keyId = serverConfig["Razorpay:KeyId"];
                    }
                }
                catch { }
            }

            // The order is created for PayableAmount; discount and coin details are not sent at
            // this step and are passed later during verification.
            var orderResult = await ApiService.CreateRazorpayOrderAsync(Product.Id, PayableAmount, PlanType);
            if (orderResult != null && orderResult.Succeeded && !string.IsNullOrEmpty(orderResult.RazorpayOrderId))
            {
                CurrentRazorpayOrderId = orderResult.RazorpayOrderId;
                // A key id returned with the order replaces a missing key or the fixed key id set
                // below, but not a real key already found.
                if (!string.IsNullOrEmpty(orderResult.KeyId) && (string.IsNullOrEmpty(keyId) || keyId == "rzp_test_demo"))
                {
                    keyId = orderResult.KeyId;
                }
            }
            else
            {
                // If the API order fails, a local IPaymentService creates the order with a receipt
                // id of rcpt_ followed by 15 hex characters. An exception is recorded, but it is
                // overwritten below if no order id results.
                try
                {
                    var paymentService = ServiceProvider.GetService(typeof(LorvaNo.Application.Interfaces.IPaymentService)) as LorvaNo.Application.Interfaces.IPaymentService;
                    if (paymentService != null)
                    {
                        var receiptId = $"rcpt_{Guid.NewGuid().ToString("N").Substring(0, 15)}";
                        CurrentRazorpayOrderId = await paymentService.CreateOrderAsync(PayableAmount, receiptId);
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = "Order creation error: " + ex.Message;
                }

                // Stops only when no order id is present at all. The server's ErrorMessage is
                // preferred, then its Message, then a default.
                if (string.IsNullOrEmpty(CurrentRazorpayOrderId))
                {
                    ErrorMessage = orderResult?.ErrorMessage ?? orderResult?.Message ?? "Failed to create order on server.";
                    IsProcessing = false;
                    StateHasChanged();
                    return;
                }
            }

            // With no key from any source, the fixed key id is used, which leads into the branch
            // below.
            if (string.IsNullOrEmpty(keyId))
            {
                keyId = "rzp_test_demo";
            }

            // For that fixed key id, or an order id with the order_demo_ prefix, no gateway window
            // opens. A response holding a generated payment id, the current order id and a fixed
            // signature is built and passed through PaymentSuccess, so it still goes to
            // VerifyRazorpayPaymentAsync.
            if (keyId == "rzp_test_demo" || (CurrentRazorpayOrderId != null && CurrentRazorpayOrderId.StartsWith("order_demo_")))
            {
                var demoResponse = $"{{\"razorpay_payment_id\":\"pay_demo_{Guid.NewGuid():N}\",\"razorpay_order_id\":\"{CurrentRazorpayOrderId}\",\"razorpay_signature\":\"demo_signature\"}}";
                using var doc = System.Text.Json.JsonDocument.Parse(demoResponse);
                await PaymentSuccess(doc.RootElement);
                return;
            }

            try
            {
                // Razorpay takes the amount in the smallest currency unit, so rupees are
                // multiplied by 100. Decimal Math.Round rounds halves to even, for example 650.50
                // gives 65050 and 12.345 gives 1234.5, which rounds to 1234. The order id and
                // prefilled email tie the window to this order.
                var options = new
                {
                    key = keyId,
                    amount = Convert.ToInt64(Math.Round(PayableAmount * 100m)),
                    currency = "INR",
                    name = "LorvaNo",
                    description = "Purchase of " + Product.Name,
                    order_id = CurrentRazorpayOrderId,
                    prefill = new { email = EndUserEmail }
                };

                // The script receives DotNetRef so that it can later invoke PaymentSuccess or
                // PaymentFailed. IsProcessing stays true until one of them runs.
                await JS.InvokeVoidAsync("razorpayInterop.checkout", options, DotNetRef);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to launch Razorpay payment gateway: " + ex.Message;
                IsProcessing = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Called by the Razorpay script on success, and directly by the fixed-response path.
        /// </summary>
        [JSInvokable]
        public async Task PaymentSuccess(JsonElement response)
        {
            try
            {
                var razorpayPaymentId = response.TryGetProperty("razorpay_payment_id", out var payId) ? (payId.GetString() ?? "") : "";
                // A missing property becomes an empty string, except the order id, which falls
                // back to the current order id.
                var razorpayOrderId = response.TryGetProperty("razorpay_order_id", out var ordId) ? (ordId.GetString() ?? "") : (CurrentRazorpayOrderId ?? "");
                var razorpaySignature = response.TryGetProperty("razorpay_signature", out var sig) ? (sig.GetString() ?? "") : "";

                await CompletePaymentVerification(razorpayPaymentId, razorpayOrderId, razorpaySignature);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Payment completion error: " + ex.Message;
                IsProcessing = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// A blank message from the script becomes a generic cancellation text. In every case the
        /// buttons unlock.
        /// </summary>
        [JSInvokable]
        public void PaymentFailed(string message)
        {
            ErrorMessage = string.IsNullOrWhiteSpace(message) ? "Payment was cancelled or failed." : message;
            IsProcessing = false;
            StateHasChanged();
        }

        /// <summary>
        /// Polls the session status every 2.5 seconds for up to 60 attempts, about 150 seconds in
        /// all, on a thread pool task. Only a Paid status ends the loop early with success. Failed
        /// or pending results, and any exception, simply count as an attempt.
        /// </summary>
        private void StartSessionStatusPolling(string sessionId)
        {
            // Any earlier poll is cancelled first, so only one loop updates the page at a time.
            _pollingCts?.Cancel();
            _pollingCts = new CancellationTokenSource();
            var token = _pollingCts.Token;

            // The task is not awaited: the handler returns at once, and the loop ends through
            // cancellation or when its attempts run out.
            _ = Task.Run(async () =>
            {
                int attempts = 0;
                while (attempts < 60)
                {
                    if (token.IsCancellationRequested) break;
                    try
                    {
                        // On cancellation the delay throws; the empty catch absorbs it, the
                        // attempt is counted, and the cancellation check at the top of the loop
                        // then exits.
                        await Task.Delay(2500, token);
                        var statusRes = await ApiService.GetSessionStatusAsync(sessionId);
                        if (statusRes != null && statusRes.Succeeded && statusRes.Status == "Paid")
                        {
                            // The loop runs off the renderer's context, so state changes and
                            // StateHasChanged are marshalled through InvokeAsync.
                            await InvokeAsync(() =>
                            {
                                IsAwaitingMobilePayment = false;
                                IsSuccess = true;
                                SuccessActivationKey = statusRes.ActivationKey ?? "KEY-ACTIVATED";
                                StateHasChanged();
                            });
                            break;
                        }
                    }
                    catch { }
                    attempts++;
                }
            }, token);
        }

        /// <summary>
        /// A manual check that the user can run alongside the background poll. Paid ends in success
        /// and stops polling. Failed shows the message and returns to the pay button while polling
        /// continues. Any other status shows a wait message.
        /// </summary>
        private async Task CheckCurrentSessionStatusAsync()
        {
            if (string.IsNullOrEmpty(CurrentSessionId)) return;
            IsCheckingStatus = true;
            StateHasChanged();

            try
            {
                var statusRes = await ApiService.GetSessionStatusAsync(CurrentSessionId);
                if (statusRes != null && statusRes.Succeeded && statusRes.Status == "Paid")
                {
                    _pollingCts?.Cancel();
                    IsAwaitingMobilePayment = false;
                    IsSuccess = true;
                    SuccessActivationKey = statusRes.ActivationKey ?? "KEY-ACTIVATED";
                }
                else if (statusRes != null && statusRes.Status == "Failed")
                {
                    // Leaving the waiting panel brings back the pay button, so the user can start
                    // over.
                    ErrorMessage = statusRes.Message ?? "Payment failed or was declined.";
                    IsAwaitingMobilePayment = false;
                }
                else
                {
                    // Covers both a pending status and a null response.
                    ErrorMessage = "Payment is still being processed. Please complete payment in the browser window and try again.";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "Error checking payment status: " + ex.Message;
            }
            finally
            {
                IsCheckingStatus = false;
                StateHasChanged();
            }
        }

        private async Task ReopenCheckoutUrlAsync()
        {
            if (!string.IsNullOrEmpty(CurrentCheckoutUrl))
            {
                await AppEnvironment.OpenUrlAsync(CurrentCheckoutUrl);
            }
        }

        /// <summary>
        /// Stops polling and returns to the form. The hosted session itself is left as it was.
        /// </summary>
        private void CancelMobilePayment()
        {
            _pollingCts?.Cancel();
            IsAwaitingMobilePayment = false;
            IsCheckingStatus = false;
            StateHasChanged();
        }

        /// <summary>
        /// Cancels polling before disposing its source, and releases the .NET reference so that the
        /// script can no longer call back into this disposed instance.
        /// </summary>
        public void Dispose()
        {
            _pollingCts?.Cancel();
            _pollingCts?.Dispose();
            DotNetRef?.Dispose();
        }

        /// <summary>
        /// Sends the payment ids, signature, amount, code, coin discount and email to server
        /// verification. When the server gives no answer and the local signature check passes, it
        /// writes the completed order, device entry, coin debit and ledger logs itself in one save.
        /// </summary>
        private async Task CompletePaymentVerification(string paymentId, string orderId, string signature)
        {
            if (Product == null) return;

            var verifyResult = await ApiService.VerifyRazorpayPaymentAsync(
                new VerifyPaymentRequest(
                    Product.Id,
                    paymentId,
                    orderId,
                    signature,
                    PayableAmount,
                    AppliedDiscountCode,
                    AppliedCoinDiscount,
                    null,
                    EndUserEmail,
                    null,
                    null
                )
            );

            // A success with no key still shows the success screen with a fixed key text.
            if (verifyResult != null && verifyResult.Succeeded)
            {
                IsSuccess = true;
                SuccessActivationKey = verifyResult.ActivationKey ?? "KEY-ACTIVATED";
            }
            else
            {
                // Set only once the local write has saved. Otherwise the message comes from the
                // exception, the server response or a default, in that order.
                bool fallbackSuccess = false;
                try
                {
                    var dbContext = ServiceProvider.GetService(typeof(LorvaNo.Infrastructure.Data.ApplicationDbContext)) as LorvaNo.Infrastructure.Data.ApplicationDbContext;
                    var userManager = ServiceProvider.GetService(typeof(Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>)) as Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser>;
                    var paymentService = ServiceProvider.GetService(typeof(LorvaNo.Application.Interfaces.IPaymentService)) as LorvaNo.Application.Interfaces.IPaymentService;
                    var authState = await AuthStateProvider.GetAuthenticationStateAsync();
                    var authUser = authState.User;

                    // The order is written only when the server gave no answer (a refusal from it
                    // stands), and for a payment whose Razorpay signature checks out.
                    if (verifyResult == null && dbContext != null && userManager != null && paymentService != null && paymentService.VerifyPaymentSignature(orderId, paymentId, signature) && (authUser.Identity?.IsAuthenticated ?? false) && !string.IsNullOrEmpty(authUser.Identity.Name))
                    {
                        var appUser = await userManager.FindByEmailAsync(authUser.Identity.Name);
                        if (appUser == null)
                        {
                            appUser = await userManager.FindByNameAsync(authUser.Identity.Name);
                        }

                        if (appUser != null)
                        {
                            var roles = await userManager.IsInRoleAsync(appUser, "Employee");
                            // Employee status here comes from the Identity role and CustomerType,
                            // not from the flags loaded into the page.
                            var isEmp = roles || appUser.CustomerType == "Employee" || appUser.CustomerType == "Salesman";

                            var custWtEmpBnfts = appUser.RightToApplyCoin || appUser.RightToGetFullDisc;

                            string activationKey = "KEY-" + Guid.NewGuid().ToString("N").Substring(0, 15).ToUpper();

                            // The order belongs to the end user's account when one exists for that
                            // email, and otherwise to the payer.
                            string targetUserId = appUser.Id;
                            if (!string.IsNullOrWhiteSpace(EndUserEmail))
                            {
                                var endUser = await userManager.FindByEmailAsync(EndUserEmail.Trim());
                                if (endUser != null) targetUserId = endUser.Id;
                            }

                            // CommissionAmount is 0 for employees and for benefit holders, and
                            // otherwise equals Product.Commission. The Razorpay ids and signature
                            // are stored with the order.
                            var order = new LorvaNo.Domain.Entities.Order
                            {
                                OrderNumber = "ORD-" + Guid.NewGuid().ToString("N").Substring(0, 11).ToUpper(),
                                UserId = targetUserId,
                                EndUserEmail = !string.IsNullOrWhiteSpace(EndUserEmail) ? EndUserEmail.Trim() : (appUser.Email ?? appUser.UserName ?? ""),
                                ProductId = Product.Id,
                                ProductCode = Product.Code,
                                CreatedAt = DateTime.UtcNow,

                                TotalAmount = Product.Price,
                                PayableAmount = PayableAmount,
                                Price = Product.Price,
                                DiscountCode = string.IsNullOrWhiteSpace(AppliedDiscountCode) ? null : AppliedDiscountCode.Trim().ToUpperInvariant(),
                                DiscountAmount = AppliedDiscountAmount,
                                CoinDiscount = AppliedCoinDiscount,
                                CoinSpent = AppliedCoinDiscount,
                                CommissionAmount = (isEmp || custWtEmpBnfts) ? 0m : Product.Commission,
                                Status = LorvaNo.Domain.Enums.OrderStatus.Completed,

                                RazorpayOrderId = orderId,
                                RazorpayPaymentId = paymentId,
                                RazorpaySignature = signature,
                                ActivationKey = activationKey,
                                LicenseType = PlanType ?? "Lifetime",
                                IsActive = true
                            };
                            dbContext.Orders.Add(order);

                            dbContext.DeviceDetails.Add(new LorvaNo.Domain.Entities.DeviceDetails
                            {
                                DeviceId = Guid.NewGuid().ToString("N"),
                                DeviceIdName = "Web-Device",
                                ActivationKey = activationKey,
                                Email = order.EndUserEmail,
                                ProductCode = Product.Code
                            });

                            // Coins are debited and logged only when a coin discount was applied.
                            // A matching career record is needed for the debit, but the ledger
                            // entry is written either way.
                            if (AppliedCoinDiscount > 0)
                            {
                                var career = await dbContext.Career
                                    .FirstOrDefaultAsync(c => c.IsActive && (c.ApplicationUserId == appUser.Id || (c.Email != null && c.Email.ToLower() == appUser.Email.ToLower())));

                                // Falls back to the order's discount code, or else the referral
                                // code, to find the career whose balance to debit.
                                if (career == null && !string.IsNullOrWhiteSpace(order.DiscountCode ?? appUser.ReferralCode))
                                {
                                    var refCode = (order.DiscountCode ?? appUser.ReferralCode).Trim().ToUpper();
                                    career = await dbContext.Career
                                        .FirstOrDefaultAsync(c => c.IsActive && c.DiscountCode != null && c.DiscountCode.Trim().ToUpper() == refCode);
                                }

                                if (career != null)
                                {
                                    // For example, a balance of 500 with 200 applied leaves 300.
                                    // This step does not check that the balance covers the amount.
                                    career.CoinBalance -= AppliedCoinDiscount;
                                    dbContext.Career.Update(career);
                                }

                                // A buyer who is not an employee and used coins with the coin
                                // right is treated as a benefit holder, which enables the
                                // commission entry below.
                                if (!isEmp && CanApplyCoinDiscount)
                                {
                                    custWtEmpBnfts = true;
                                }

                                dbContext.LedgerLogs.Add(new LorvaNo.Domain.Entities.LedgerLog
                                {
                                    TranCode = order.OrderNumber,
                                    TranType = "CoinDiscount",
                                    TranDate = DateTime.UtcNow,
                                    Amount = -AppliedCoinDiscount,
                                    Narration = $"Coin discount redeemed for order {order.OrderNumber}",
                                    ApplicationUserId = appUser.Id,
                                    DiscCode = order.DiscountCode
                                });
                            }

                            if (!isEmp && custWtEmpBnfts && appUser != null)
                            {
                                // The commission portion is the applied discount minus the
                                // product's own discount, for example 150 − 100 = 50, logged as
                                // −50. Discounts without commission give 0 or less and no entry.
                                decimal commissionPortion = order.DiscountAmount - (Product?.DiscountAmount ?? 0m);
                                if (commissionPortion > 0)
                                {
                                    dbContext.LedgerLogs.Add(new LorvaNo.Domain.Entities.LedgerLog
                                    {
                                        TranCode = order.OrderNumber,
                                        TranType = "CommissionDiscount",
                                        TranDate = DateTime.UtcNow,
                                        Amount = -commissionPortion,
                                        Narration = $"Individual commission discount applied for order {order.OrderNumber}",
                                        ApplicationUserId = appUser.Id,
                                        DiscCode = order.DiscountCode ?? appUser.ReferralCode
                                    });
                                }
                            }

                            await dbContext.SaveChangesAsync();
                            IsSuccess = true;
                            SuccessActivationKey = activationKey;
                            fallbackSuccess = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = "Payment completion error: " + ex.Message;
                }

                // An exception message already set takes priority over the server's message.
                if (!fallbackSuccess && string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = verifyResult?.Message ?? "Payment verification failed.";
                }
            }

            // Reached on every path, so the pay button unlocks after verification whatever the
            // outcome.
            IsProcessing = false;
            StateHasChanged();
        }

        // --- Role Fields ---
        private bool _isRoleEmployee;
        /// <summary>
        /// Both flags are set from role claims on load, and the admin flag is updated again from
        /// the database role query. They widen IsEmployee and IsAdmin beyond what the checkout info
        /// reports.
        /// </summary>
        private bool _isRoleAdmin;
    }
}
