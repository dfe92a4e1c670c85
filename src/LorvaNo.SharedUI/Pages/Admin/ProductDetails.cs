/*
 * Admin-only, read-only page that loads one product by the integer Id from the route. It renders
 * the product as a card with an image, a table of its fields, and links to edit it or go back to
 * the list. OnInitializedAsync fetches the product into _product and redirects to the product list
 * when the repository returns null. BuildRenderTree always shows a back link and heading. It shows
 * a loading message while _product is null and builds the card only once it is set. Blank or
 * unusable values fall back to a placeholder image, a dash or an N/A label instead of empty
 * output.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;
using LorvaNo.Application.Interfaces;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin/products/details/{Id:int}")]
public class ProductDetails : ComponentBase
{
    /// <summary>
    /// Used both when ImageUrl is blank and by the browser-side onerror fallback, so changing it
    /// affects both paths.
    /// </summary>
    private const string PlaceholderImage = "https://picsum.photos/400/300";
    /// <summary>
    /// Whitespace emitted between table rows. It only shapes the HTML text and has no effect on
    /// logic.
    /// </summary>
    private const string RowSeparator = "\n                            ";

    [Inject] private IProductRepository ProductRepo { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Bound from the {Id:int} route segment; the route constraint keeps non-integer segments from
    /// matching this page.
    /// </summary>
    [Parameter] public int Id { get; set; }

    private Product? _product;

    /// <summary>
    /// Runs once per component instance and fetches with the Id bound before initialization.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _product = await ProductRepo.GetByIdAsync(Id);
        // A missing product leaves _product null. NavigateTo does not end rendering, so the
        // loading branch is shown until the redirect takes effect.
        if (_product == null)
        {
            NavigationManager.NavigateTo("/admin/products"); // Send them to product lists if not found
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Product Details")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.AddMarkupContent(4, "<div class=\"d-flex align-items-center mb-3 gap-2\"><a href=\"/admin/products\" class=\"btn btn-outline-secondary btn-sm\"><i class=\"bi bi-arrow-left\"></i> Back to List\n    </a>\n    <h1 class=\"mb-0\">Product Details</h1></div>");

        // Null covers both the wait before the fetch completes and a missing product before the
        // redirect. Returning early leaves nothing unclosed because no element has been opened at
        // this point.
        if (_product == null)
        {
            builder.AddMarkupContent(5, "<p><em>Loading...</em></p>");
            return;
        }

        // Nesting is row, then column, then card, with card-body inside the card. These four
        // elements are closed by the four CloseElement calls at the end of the method.
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-md-7 col-lg-6");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card shadow-sm");

        builder.OpenElement(12, "img");
        // A null, empty or whitespace-only ImageUrl uses the placeholder. A non-blank URL that
        // fails to load is handled by the onerror handler below.
        builder.AddAttribute(13, "src", string.IsNullOrWhiteSpace(_product.ImageUrl) ? PlaceholderImage : _product.ImageUrl);
        builder.AddAttribute(14, "class", "card-img-top");
        builder.AddAttribute(15, "alt", _product.Name);
        builder.AddAttribute(16, "style", "max-height:220px; object-fit:cover;");
        // Inline browser handler that clears itself before swapping in the placeholder. If the
        // placeholder also fails to load, the handler does not fire again.
        builder.AddAttribute(17, "onerror", "this.onerror=null; this.src='" + PlaceholderImage + "';");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n                ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "card-body");
        builder.OpenElement(21, "h4");
        builder.AddAttribute(22, "class", "card-title");
        // Name and Description go through AddContent, so they are HTML-encoded as text. The name
        // is also used as the image's alt attribute.
        builder.AddContent(23, _product.Name);
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n                    ");
        builder.OpenElement(25, "p");
        builder.AddAttribute(26, "class", "text-muted");
        builder.AddContent(27, _product.Description);
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n\n                    ");

        builder.OpenElement(29, "table");
        builder.AddAttribute(30, "class", "table table-bordered table-sm");
        builder.OpenElement(31, "tbody");

        builder.OpenElement(32, "tr");
        builder.AddMarkupContent(33, "<th class=\"table-light\" style=\"width:140px;\">ID</th>\n                                ");
        builder.OpenElement(34, "td");
        builder.AddAttribute(35, "class", "table-light");
        builder.AddContent(36, _product.Id);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, RowSeparator);

        builder.OpenElement(38, "tr");
        builder.AddMarkupContent(39, "<th class=\"table-light\">Product Code</th>\n                                ");
        builder.OpenElement(40, "td");
        builder.AddAttribute(41, "class", "table-light");
        builder.OpenElement(42, "code");
        builder.AddAttribute(43, "style", "font-size:0.95rem;");
        // A blank or whitespace-only code shows an em dash so the cell is never empty.
        builder.AddContent(44, string.IsNullOrWhiteSpace(_product.Code) ? "—" : _product.Code);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(45, RowSeparator);

        builder.OpenElement(46, "tr");
        builder.AddMarkupContent(47, "<th class=\"table-light\">Price</th>\n                                ");
        builder.OpenElement(48, "td");
        builder.AddAttribute(49, "class", "table-light");
        builder.AddMarkupContent(50, "₹ ");
        // N2 gives two decimals with culture group separators, so a price of 1499 renders as
        // 1,499.00 under an English culture.
        builder.AddContent(51, _product.Price.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(52, RowSeparator);

        builder.OpenElement(53, "tr");
        builder.AddMarkupContent(54, "<th class=\"table-light\">Type</th>\n                                ");
        builder.OpenElement(55, "td");
        builder.AddAttribute(56, "class", "table-light");
        builder.OpenElement(57, "span");
        // The badge colour and its label are chosen from the same flag, so the two conditionals
        // need to change together.
        builder.AddAttribute(58, "class", "badge " + (_product.IsMobileApp ? "bg-info" : "bg-secondary"));
        builder.AddContent(59, _product.IsMobileApp ? "Mobile App" : "Desktop / Web");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(60, RowSeparator);

        builder.OpenElement(61, "tr");
        builder.AddMarkupContent(62, "<th class=\"table-light\">Status</th>\n                                ");
        builder.OpenElement(63, "td");
        builder.AddAttribute(64, "class", "table-light");
        builder.OpenElement(65, "span");
        builder.AddAttribute(66, "class", "badge " + (_product.IsActive ? "bg-success" : "bg-danger"));
        builder.AddContent(67, _product.IsActive ? "Active" : "Inactive");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(68, RowSeparator);

        builder.OpenElement(69, "tr");
        builder.AddMarkupContent(70, "<th class=\"table-light\">Downloads</th>\n                                ");
        builder.OpenElement(71, "td");
        builder.AddAttribute(72, "class", "table-light");
        builder.AddContent(73, _product.Downloads);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(74, RowSeparator);

        builder.OpenElement(75, "tr");
        builder.AddMarkupContent(76, "<th class=\"table-light\">File URL</th>\n                                ");
        builder.OpenElement(77, "td");
        builder.AddAttribute(78, "class", "table-light");
        // Only a non-blank FileUrl other than the literal "#" becomes a link. A value of "#" is
        // treated like a missing URL and shows N/A.
        if (!string.IsNullOrWhiteSpace(_product.FileUrl) && _product.FileUrl != "#")
        {
            builder.OpenElement(79, "a");
            builder.AddAttribute(80, "href", _product.FileUrl);
            // target _blank opens the file in a new browsing context and leaves this page in
            // place.
            builder.AddAttribute(81, "target", "_blank");
            builder.AddContent(82, "Download Link");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(83, "<span class=\"text-muted\">N/A</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(84, RowSeparator);

        builder.OpenElement(85, "tr");
        builder.AddMarkupContent(86, "<th class=\"table-light\">Created</th>\n                                ");
        builder.OpenElement(87, "td");
        builder.AddAttribute(88, "class", "table-light");
        // Formats as a two-digit day, an abbreviated month name from the current culture, a
        // four-digit year and 24-hour time. No time-zone conversion is applied here.
        builder.AddContent(89, _product.CreatedAt.ToString("dd MMM yyyy HH:mm"));
        builder.CloseElement();
        builder.CloseElement();

        // Closes tbody, then the table.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(90, "\n\n                    ");

        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "d-flex gap-2 mt-3");
        builder.OpenElement(93, "a");
        // Edit link built from the loaded product's Id rather than the route parameter, though
        // both name the same product here.
        builder.AddAttribute(94, "href", "/admin/products/edit/" + _product.Id);
        builder.AddAttribute(95, "class", "btn btn-primary");
        builder.AddMarkupContent(96, "<i class=\"bi bi-pencil-fill me-1\"></i> Edit\n                        ");
        builder.CloseElement();
        builder.AddMarkupContent(97, "\n                        ");
        builder.AddMarkupContent(98, "<a href=\"/admin/products\" class=\"btn btn-outline-secondary\">Back to List</a>");
        builder.CloseElement();

        // Closes card-body, card, column and row, in that order, matching the opens at the top of
        // the card.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
