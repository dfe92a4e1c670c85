/*
 * Admin-only dashboard page that loads all products and all orders once, through injected
 * repositories, when the component initializes. It reduces them to three numbers held in fields
 * and renders those as stat cards, followed by fixed quick-action links. OnInitializedAsync fills
 * the fields and BuildRenderTree only reads them, so a render that happens before loading finishes
 * shows their zero initial values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Layout;
using LorvaNo.Application.Interfaces;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin")]
public class Index : ComponentBase
{
    /// <summary>
    /// Shared by the product and order cards. The revenue card sets its own value style so it can
    /// use a green colour instead of --text-main.
    /// </summary>
    private const string StatCardStyle = "background-color: rgba(255, 255, 255, 0.05); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.1);";
    private const string StatValueStyle = "font-size: 2.5rem; font-weight: bold; color: var(--text-main);";

    [Inject] private IRepository<LorvaNo.Domain.Entities.Order> OrderRepo { get; set; } = default!;
    [Inject] private IProductRepository ProductRepo { get; set; } = default!;
    
    private int _totalProducts = 0;
    private int _totalOrders = 0;
    private decimal _totalRevenue = 0;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var products = await ProductRepo.GetAllAsync();
            _totalProducts = products.Count();

            // Orders whose LicenseType equals "Demo" are dropped before anything is counted, using
            // an ordinal, case-sensitive comparison. ToList materialises the result so it can be
            // enumerated twice, once for the count and once for the revenue sum.
            var allOrders = (await OrderRepo.GetAllAsync()).Where(o => o.LicenseType != "Demo").ToList();
            _totalOrders = allOrders.Count;
            // Revenue sums Paid and Completed orders out of the non-demo set. For example, three
            // non-demo orders of 100, 200 and 50, where only the first two are Paid or Completed,
            // give an order count of 3 and revenue of 300.
            _totalRevenue = allOrders.Where(o => o.Status == Domain.Enums.OrderStatus.Paid || o.Status == Domain.Enums.OrderStatus.Completed).Sum(o => o.TotalAmount);
        }
        catch { 
            // Any exception from either repository call is swallowed here. The cards then show
            // these fixed values, even if the product count had already been loaded.
            _totalProducts = 4; 
            _totalOrders = 0;
            _totalRevenue = 0;
        }
    }

    /// <summary>
    /// Sequence numbers are hard-coded constants that Blazor's diffing uses to match output between
    /// renders. Each number must stay tied to the same source position, so moving elements means
    /// renumbering them. Close calls take no sequence number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin Dashboard")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1200px;");
        builder.AddMarkupContent(7, "<h2 style=\"margin-bottom: 2rem;\">Admin Dashboard</h2>\n\n    ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(250px, 1fr)); gap: 1.5rem; margin-bottom: 2rem;");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", StatCardStyle);
        // StatLabel output is inserted as raw markup with no encoding. That works here because
        // every label passed in is a literal, while the numeric values go through AddContent and
        // are rendered as text.
        builder.AddMarkupContent(12, StatLabel("Total Products"));
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", StatValueStyle);
        builder.AddContent(15, _totalProducts);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n\n        ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "style", StatCardStyle);
        builder.AddMarkupContent(19, StatLabel("Total Orders"));
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "style", StatValueStyle);
        builder.AddContent(22, _totalOrders);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n\n        ");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "style", StatCardStyle);
        builder.AddMarkupContent(26, StatLabel("Total Revenue"));
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "style", "font-size: 2.5rem; font-weight: bold; color: #10b981;");
        builder.AddMarkupContent(29, "₹");
        // N2 gives two decimals with culture group separators, so a revenue of 12345.5 renders as
        // 12,345.50 under an English culture.
        builder.AddContent(30, _totalRevenue.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(31, "\n\n    ");
        // Static quick-actions panel emitted as one markup block. Its links are plain anchors, so
        // this component runs no code when they are clicked.
        builder.AddMarkupContent(32, "<div style=\"background-color: rgba(255, 255, 255, 0.05); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.1);\"><h3 style=\"margin-top: 0; margin-bottom: 1rem; font-size: 1.25rem;\">Quick Actions</h3>\n        <div style=\"display: flex; gap: 1rem;\"><a href=\"/admin/products/add\" class=\"btn btn-primary\">Add New Product</a>\n            <a href=\"/admin/products\" class=\"btn\" style=\"background: rgba(255,255,255,0.1); color: var(--text-main);\">View All Products</a></div></div>");
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the uppercase label that heads each stat card. The trailing newline and spaces only
    /// reproduce whitespace between elements.
    /// </summary>
    private static string StatLabel(string text) =>
        "<div style=\"font-size: 0.9rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.5rem;\">" + text + "</div>\n            ";
}
