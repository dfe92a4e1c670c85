/*
 * Lists the signed-in user's purchased apps, each with its license key, amount paid and download
 * link. OnInitializedAsync loads the list once, from ApiService under MAUI or from AppEnvironment
 * otherwise, and a failure or an empty result leaves Apps as an empty list. IsLoading starts true,
 * so the renders made during the load show the spinner. BuildRenderTree then picks the loading,
 * empty or list markup and calls BuildAppCard for each item. Each card's copy button and download
 * link call CopyToClipboard and HandleDownloadClick, which work through JS interop and
 * IDownloadService.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages
{
    /// <summary>
    /// Both routes serve the same page, and it requires a signed-in user.
    /// </summary>
    [Authorize]
    [Route("/orders")]
    [Route("/myapps")]
    public class Orders : ComponentBase
    {
        /// <summary>
        /// Markup constants go out through AddMarkupContent without encoding, so they must hold
        /// only fixed text. Values from the items go through AddContent instead.
        /// </summary>
        private const string CardStyle = "background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);";
        private const string MainTextStyle = "color: var(--text-main, #f8fafc);";
        private const string DarkBadgeClass = "badge bg-dark text-light border border-secondary";
        private const string PlaceholderImageUrl = "https://picsum.photos/400/300";
        private const string HeaderMarkup = "<div class=\"d-flex flex-column flex-md-row justify-content-between align-items-md-center mb-4 pb-3\" style=\"border-bottom: 1px solid rgba(255, 255, 255, 0.1);\"><div><h2 class=\"fw-bold mb-1\" style=\"color: var(--text-main, #f8fafc);\"><i class=\"bi bi-grid-3x3-gap-fill text-primary me-2\"></i> My Apps & Orders\n            </h2>\n            <p class=\"mb-0\" style=\"color: var(--text-muted, #94a3b8);\">View your active software licenses, activation keys, and software installers.</p></div>\n        <div class=\"mt-3 mt-md-0\"><a href=\"/\" class=\"btn btn-outline-primary fw-semibold\"><i class=\"bi bi-shop me-1\"></i> Browse Product Store\n            </a></div></div>";
        private const string SuccessMarkup = "<div class=\"alert alert-success alert-dismissible fade show p-3 rounded-3 mb-4 shadow-sm\" role=\"alert\"><i class=\"bi bi-check-circle-fill me-2\"></i> Payment successful! Your order has been placed and activated.\n        </div>";
        private const string LoadingMarkup = "<div class=\"text-center py-5\"><div class=\"spinner-border text-primary\" role=\"status\"></div>\n            <p class=\"mt-2\" style=\"color: var(--text-muted, #94a3b8);\">Fetching your applications...</p></div>";
        private const string EmptyMarkup = "<div class=\"card p-5 text-center shadow-sm rounded-4 border-0\" style=\"background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);\"><i class=\"bi bi-app-indicator display-1 mb-3 opacity-50\" style=\"color: var(--text-muted, #94a3b8);\"></i>\n            <h4 class=\"fw-bold\" style=\"color: var(--text-main, #f8fafc);\">No Orders Found</h4>\n            <p class=\"mb-4\" style=\"color: var(--text-muted, #94a3b8);\">Explore our product store to purchase desktop software or mobile apps.</p>\n            <div><a href=\"/\" class=\"btn btn-primary px-4 py-2 fw-bold\"><i class=\"bi bi-bag-plus me-2\"></i> Go to Store\n                </a></div></div>";

        [Inject] private IDownloadService DownloadService { get; set; } = default!;
        [Inject] private IAppEnvironment AppEnvironment { get; set; } = default!;
        [Inject] private ApiService ApiService { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private NavigationManager Navigation { get; set; } = default!;
        [Inject] private IOrderRepository OrderRepository { get; set; } = default!;

        /// <summary>
        /// Only a true Success query value shows the banner; null or false hides it.
        /// </summary>
        [SupplyParameterFromQuery]
        public bool? Success { get; set; }

        /// <summary>
        /// OnInitializedAsync replaces this list rather than changing it, and leaves it non-null on
        /// every path. The render still guards against null.
        /// </summary>
        private List<MyAppItemDto> Apps = new();
        /// <summary>
        /// The activation key copied most recently. A card whose key equals it shows a check icon
        /// until CopyToClipboard clears it.
        /// </summary>
        private string CopiedKey;
        /// <summary>
        /// Starts true so that the render made while OnInitializedAsync awaits shows the spinner
        /// rather than the empty state.
        /// </summary>
        private bool IsLoading = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(2, "My Orders & Apps - LorvaNo")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\n\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "container py-4");
            builder.AddAttribute(6, "style", "max-width: 900px; min-height: 70vh;");
            builder.AddMarkupContent(7, HeaderMarkup);

            if (Success == true)
            {
                builder.AddMarkupContent(8, SuccessMarkup);
            }

            // Loading is checked before emptiness, so the still-empty list does not show the No
            // Orders card during the fetch.
            if (IsLoading)
            {
                builder.AddMarkupContent(9, LoadingMarkup);
            }
            else if (Apps == null || !Apps.Any())
            {
                builder.AddMarkupContent(10, EmptyMarkup);
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "row g-4");
                // Every card reuses the same sequence numbers and no key is set, so on re-render
                // the diff matches cards by their position in Apps.
                foreach (var appItem in Apps)
                {
                    BuildAppCard(builder, appItem);
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Builds one card. Item text goes through AddContent, which encodes it, while the fixed
        /// labels are raw markup.
        /// </summary>
        private void BuildAppCard(RenderTreeBuilder builder, MyAppItemDto appItem)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-12");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card shadow-sm rounded-4 p-4 border-0");
            builder.AddAttribute(17, "style", CardStyle);

            // Product header: image, name, badges and purchase date
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex flex-column flex-md-row align-items-md-center justify-content-between gap-3 mb-3");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex align-items-center gap-3");
            builder.OpenElement(22, "img");
            // A blank image URL falls back to the fixed placeholder image; otherwise
            // ApiService.FormatImageUrl builds the source.
            builder.AddAttribute(23, "src", string.IsNullOrWhiteSpace(appItem.ImageUrl) ? PlaceholderImageUrl : ApiService.FormatImageUrl(appItem.ImageUrl));
            builder.AddAttribute(24, "class", "rounded-3 shadow-sm");
            builder.AddAttribute(25, "width", "70");
            builder.AddAttribute(26, "height", "70");
            builder.AddAttribute(27, "style", "object-fit: cover;");
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n                                ");
            builder.OpenElement(29, "div");
            builder.OpenElement(30, "h5");
            builder.AddAttribute(31, "class", "fw-bold mb-1");
            builder.AddAttribute(32, "style", MainTextStyle);
            builder.AddContent(33, appItem.ProductName);
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n                                    ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "d-flex flex-wrap align-items-center gap-2");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", DarkBadgeClass);
            builder.AddContent(39, "Code: ");
            builder.AddContent(40, appItem.ProductCode);
            builder.CloseElement();
            if (!string.IsNullOrEmpty(appItem.OrderNumber))
            {
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "class", DarkBadgeClass);
                builder.AddContent(43, "Order #");
                builder.AddContent(44, appItem.OrderNumber);
                builder.CloseElement();
            }
            // Paid in any letter case, or a null or empty status, shows the green Paid / Active
            // badge. Any other status, for example Pending, appears as its own text in a warning
            // badge.
            if (string.Equals(appItem.Status, "Paid", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(appItem.Status))
            {
                builder.AddMarkupContent(45, "<span class=\"badge bg-success bg-opacity-25 text-success border border-success border-opacity-50 px-2 py-1\">Paid / Active</span>");
            }
            else
            {
                builder.OpenElement(46, "span");
                builder.AddAttribute(47, "class", "badge bg-warning bg-opacity-25 text-warning border border-warning border-opacity-50 px-2 py-1");
                builder.AddContent(48, appItem.Status);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(49, "\n                            ");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "text-md-end");
            builder.AddMarkupContent(52, "<span class=\"fs-7 d-block\" style=\"color: var(--text-muted, #94a3b8);\">Purchased Date</span>\n                                ");
            builder.OpenElement(53, "strong");
            builder.AddAttribute(54, "class", "fs-6");
            builder.AddAttribute(55, "style", MainTextStyle);
            // Formatted in the current culture as a three-letter month, a two-digit day and a
            // four-digit year.
            builder.AddContent(56, appItem.CreatedAt.ToString("MMM dd, yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n\n                        ");

            // License key with copy button
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "p-3 rounded-3 mb-3 border");
            builder.AddAttribute(60, "style", "background-color: rgba(15, 23, 42, 0.6); border-color: rgba(255, 255, 255, 0.15) !important;");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "d-flex justify-content-between align-items-center mb-1");
            builder.AddMarkupContent(63, "<span class=\"fs-7 fw-semibold\" style=\"color: var(--text-muted, #94a3b8);\">License Activation Key:</span>\n                                ");
            builder.OpenElement(64, "span");
            builder.AddAttribute(65, "class", "badge bg-primary bg-opacity-25 text-primary");
            // A null license type is displayed as Lifetime.
            builder.AddContent(66, appItem.LicenseType ?? "Lifetime");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(67, "\n                            ");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "d-flex align-items-center justify-content-center gap-2 my-2 p-2 rounded border");
            builder.AddAttribute(70, "style", "background-color: rgba(15, 23, 42, 0.9); border-color: rgba(255, 255, 255, 0.15) !important;");
            builder.OpenElement(71, "code");
            builder.AddAttribute(72, "class", "fs-5 text-primary fw-bold font-monospace");
            builder.AddContent(73, appItem.ActivationKey);
            builder.CloseElement();
            builder.AddMarkupContent(74, "\n                                ");
            // Uses ordinal string equality, so several cards that hold the same key all show the
            // check after one copy.
            bool isCopied = CopiedKey == appItem.ActivationKey;
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "class", "btn btn-sm btn-outline-secondary ms-2");
            builder.AddAttribute(77, "title", isCopied ? "Copied!" : "Copy to clipboard");
            // The lambda captures this card's item, so each button copies its own card's key.
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(appItem.ActivationKey)));
            if (isCopied)
            {
                builder.AddMarkupContent(79, "<i class=\"bi bi-check2 text-success\"></i>");
            }
            else
            {
                builder.AddMarkupContent(80, "<i class=\"bi bi-clipboard\"></i>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n\n                        ");

            // Amount paid and download button
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "d-flex align-items-center justify-content-between pt-2 mt-auto");
            builder.AddAttribute(84, "style", "border-top: 1px solid rgba(255, 255, 255, 0.1);");
            builder.OpenElement(85, "div");
            builder.AddMarkupContent(86, "<span class=\"fs-7\" style=\"color: var(--text-muted, #94a3b8);\">Amount Paid:</span>\n                                ");
            builder.OpenElement(87, "strong");
            builder.AddAttribute(88, "class", "d-block fs-5");
            builder.AddAttribute(89, "style", MainTextStyle);
            builder.AddMarkupContent(90, "₹");
            // N2 gives two decimals with culture-specific grouping; for example, 1499.5 becomes
            // 1,499.50 in an English culture.
            builder.AddContent(91, appItem.TotalAmount.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(92, "\n                            ");
            builder.OpenElement(93, "div");
            builder.OpenElement(94, "a");
            // The href and the click handler both call FormatDownloadUrl with the same URL and
            // product id, so both work from the same resolved address.
            builder.AddAttribute(95, "href", ApiService.FormatDownloadUrl(appItem.DownloadUrl, appItem.ProductId));
            builder.AddAttribute(96, "target", "_blank");
            builder.AddAttribute(97, "download");
            builder.AddAttribute(98, "class", "btn btn-success fw-bold px-4 py-2");
            builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleDownloadClick(appItem.DownloadUrl, appItem.ProductId)));
            builder.AddMarkupContent(100, "<i class=\"bi bi-download me-2\"></i> Download App\n                                ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Blazor renders once while this method awaits and again after it completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;

            try
            {
                var appsFromDb = new List<MyAppItemDto>();

                // The source depends on the host, but both return a list of MyAppItemDto, so the
                // rest of the page is shared.
                if (AppEnvironment.IsMaui)
                {
                    appsFromDb = await ApiService.GetMyAppsAsync();
                }
                else
                {
                    appsFromDb = await AppEnvironment.GetMyAppsAsync();
                }
                // A null or empty result becomes a new empty list. The early return still runs the
                // finally block, so IsLoading is cleared on all three paths.
                if (appsFromDb != null && appsFromDb.Any())
                {
                    Apps = appsFromDb;
                    return;
                }
                Apps = new List<MyAppItemDto>();
            }
            catch
            {
                // Any load error is swallowed and shows as the empty state, with no message to the
                // user.
                Apps = new List<MyAppItemDto>();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// productId defaults to 0; the card passes its ProductId. A blank resolved URL or "#"
        /// means there is nothing to fetch, and the click is ignored. Otherwise IDownloadService
        /// performs the download.
        /// </summary>
        private async Task HandleDownloadClick(string url, int productId = 0)
        {
            try
            {
                var resolvedUrl = ApiService.FormatDownloadUrl(url, productId);

                if (string.IsNullOrWhiteSpace(resolvedUrl) || resolvedUrl == "#")
                {
                    return;
                }

                await DownloadService.DownloadFileAsync(resolvedUrl);
            }
            catch (Exception ex)
            {
                // Errors are shown in a browser alert. The inner catch keeps a failing alert call
                // from leaving the handler.
                try { await JS.InvokeVoidAsync("alert", $"Download error: {ex.Message}"); } catch {}
            }
        }

        /// <summary>
        /// Writes the key through the browser's navigator.clipboard API, then marks it copied and
        /// re-renders to show the check icon. After 2000 ms it clears CopiedKey and re-renders to
        /// restore the clipboard icon. CopiedKey is set only after the write completes, and a null
        /// or empty key does nothing.
        /// </summary>
        private async Task CopyToClipboard(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            await JS.InvokeVoidAsync("navigator.clipboard.writeText", key);
            CopiedKey = key;
            // This explicit render is needed because the handler keeps awaiting the delay. Without
            // it, the check would appear only once the handler ended, after CopiedKey had been
            // cleared.
            StateHasChanged();

            // Reset copy status after 2 seconds
            await Task.Delay(2000);
            CopiedKey = null;
            StateHasChanged();
        }
    }
}
