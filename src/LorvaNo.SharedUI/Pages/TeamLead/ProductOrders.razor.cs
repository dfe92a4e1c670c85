/*
 * Renders a team lead's product order report as a Blazor component whose markup is built by hand
 * in BuildRenderTree: summary totals, filter controls, a paged table, and print and CSV export. On
 * initialization it loads the product list, the constituencies and the active careers, then the
 * report itself. Every filter change writes its field and calls LoadReport, which fetches the
 * filtered result set from the portal service and keeps it whole in _allRows. Paging is done
 * locally: RefreshPage slices _allRows into _pagedRows from _currentPage and _pageSize, so page
 * and page-size changes never call the service. The totals shown come from the service response
 * rather than from summing rows, and printing, CSV download and alerts go through JavaScript
 * interop.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.TeamLead;

/// <summary>
/// Only the TeamLead and Admin roles may open the page, and both routes lead to this same
/// component.
/// </summary>
[Authorize(Roles = "TeamLead,Admin")]
[Layout(typeof(TeamLeadLayout))]
[Route("/teamlead/product-orders")]
[Route("/teamlead/orders")]
public class ProductOrders : ComponentBase
{
    /// <summary>
    /// Used for printing, for the CSV download and for error alerts; every call goes to a function
    /// under reportInterop or through ServiceHelper.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = null!;
    /// <summary>
    /// Read once during initialization, only to fill the product filter.
    /// </summary>
    [Inject] private IRepository<Product> ProductRepository { get; set; } = null!;
    /// <summary>
    /// Supplies the constituency list, the careers that feed the employee filter, and the report
    /// data with its totals.
    /// </summary>
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = null!;

    /// <summary>
    /// True until the first LoadReport finishes and never set back to true, so later reloads keep
    /// the current content and filters on screen while they fetch.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Incremented at the start of each LoadReport and compared after its await. If a user types
    /// "ab" quickly, loads 1 and 2 both start; when load 1 returns after load 2, 1 no longer equals
    /// 2 and its result is dropped.
    /// </summary>
    private int _latestLoad;
    private List<Product> _products = new();
    /// <summary>
    /// Filled from the service when it returns any constituencies, otherwise derived from the
    /// report rows on the first successful load.
    /// </summary>
    private List<ConstituencyOption> _constituencyOptions = new();
    /// <summary>
    /// Active careers from the service; the employee filter is built from these and narrowed by the
    /// selected constituency.
    /// </summary>
    private List<Career> _allCareers = new();
    private List<EmployeeOption> _employeeOptions = new();

    /// <summary>
    /// Filter state sent with each load. A null date or id means the filter is not applied, and the
    /// select elements show a null id as 0, the "All" option.
    /// </summary>
    private DateTime? _fromDate;
    private DateTime? _toDate;
    private int? _selectedConstituencyId;
    private int? _selectedEmployeeId;
    private int? _selectedProductId;
    private string _searchText = string.Empty;

    /// <summary>
    /// _allRows holds every row of the last accepted load, and _pagedRows holds only the slice for
    /// the current page. The table renders _pagedRows while the CSV export uses _allRows, so an
    /// export covers all pages.
    /// </summary>
    private List<TeamLeadProductOrderDto> _allRows = new();
    private List<TeamLeadProductOrderDto> _pagedRows = new();

    /// <summary>
    /// Copied from the service response, so they describe the whole filtered set and not the
    /// visible page.
    /// </summary>
    private int _totalCount = 0;
    private decimal _totalRateAmount = 0m;
    private decimal _totalDiscountAmount = 0m;
    private decimal _totalCoinDiscountAmount = 0m;
    private decimal _totalPayableAmount = 0m;

    /// <summary>
    /// _currentPage is 1-based, and _totalPages is kept at least 1 even when there are no rows.
    /// </summary>
    private int _currentPage = 1;
    private int _pageSize = 25;
    private int _totalPages = 1;

    /// <summary>
    /// Serves both as the id of the outer div and, prefixed with "#", as the selector handed to the
    /// print function, so both must stay the same value.
    /// </summary>
    private const string ReportContainerId = "teamlead-product-orders-report";
    private const string ThStyle = "padding: 0.85rem 0.85rem; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.75rem; letter-spacing: 0.6px; white-space: nowrap;";
    private const string TdStyle = "padding: 0.75rem 0.85rem; font-size: 0.85rem;";

    private const string FilterGroupStyle = "display: flex; flex-direction: column; gap: 0.4rem;";
    private const string FilterLabelStyle = "font-size: 0.75rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 0.5px; font-weight: 600;";
    private const string FilterInputStyle = "padding: 0.45rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";
    /// <summary>
    /// Carries no color. Each summary card inserts its own color by replacing "text-transform" with
    /// "color: ...; text-transform", so that text must stay in this string.
    /// </summary>
    private const string CardLabelStyle = "font-size: 0.75rem; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem; font-weight: 700;";
    /// <summary>
    /// The footer cells add their color by replacing the trailing "font-size: 0.95rem;" text. If
    /// that tail changes, Replace finds nothing and the footer cells lose their colors.
    /// </summary>
    private const string FooterCellStyle = "padding: 0.75rem 0.85rem; font-size: 0.85rem; text-align: right; font-size: 0.95rem;";

    /// <summary>
    /// Sequence numbers are fixed per source position, and Blazor diffs the tree by them. Elements
    /// emitted inside a loop reuse the same numbers for every item. When editing, a new element
    /// needs its own number that is not used elsewhere, and existing numbers should not be
    /// reshuffled.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the browser tab title through the PageTitle component.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TeamLead - Product Orders")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        // The print action uses this id as its selector.
        builder.AddAttribute(5, "id", ReportContainerId);
        builder.AddAttribute(6, "class", "animate-fade-in");
        builder.AddAttribute(7, "style", "max-width: 1400px; margin: 0 auto;");

        // Header with title and actions
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "style", "display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1rem; margin-bottom: 2rem;");
        builder.AddMarkupContent(10,
            "<div><h2 style=\"margin: 0; margin-bottom: 0.25rem; font-weight: 700;\">Product Orders Report</h2>\n" +
            "<p style=\"color: var(--text-muted, #9ca3af); margin: 0; font-size: 0.9rem;\">\n" +
            "Detailed product order records and sales performance for employees under your allotted constituencies.\n" +
            "</p></div>\n");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "report-actions");
        builder.AddAttribute(13, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");

        builder.OpenElement(14, "button");
        // The two action buttons stay usable even while the spinner is shown, since they are
        // outside the loading branch.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
        builder.AddAttribute(16, "class", "btn");
        builder.AddAttribute(17, "style", "padding: 0.5rem 1rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px;");
        builder.AddMarkupContent(18, "<i class=\"bi bi-printer me-1\"></i> Print\n");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n");

        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToCsv));
        builder.AddAttribute(22, "class", "btn btn-success");
        builder.AddAttribute(23, "style", "padding: 0.5rem 1rem; border-radius: 8px; font-weight: 600;");
        builder.AddMarkupContent(24, "<i class=\"bi bi-file-earmark-spreadsheet me-1\"></i> Export CSV\n");
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n");
        // The relative href resolves against the app's base path.
        builder.AddMarkupContent(26, "<a href=\"teamlead/dashboard\" class=\"btn btn-secondary\" style=\"padding: 0.5rem 1rem; border-radius: 8px;\">\nBack to Dashboard\n</a>");
        builder.CloseElement();
        builder.CloseElement();

        // While the first load runs, the spinner takes the place of the summary, filters and table;
        // only the header actions stay.
        if (_isLoading)
        {
            builder.AddMarkupContent(27,
                "<div style=\"padding: 3rem; text-align: center; color: var(--text-muted);\"><div class=\"spinner-border text-primary mb-2\" role=\"status\"></div>\n" +
                "<div>Loading product orders data...</div></div>");
        }
        else
        {
            // Summary cards
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1.25rem; margin-bottom: 1.75rem;");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "style", "background: linear-gradient(135deg, rgba(59, 130, 246, 0.15), rgba(59, 130, 246, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(59, 130, 246, 0.3);");
            // Produces, for example, "...; color: #60a5fa; text-transform: ..." inside the label's
            // style attribute.
            builder.AddMarkupContent(32, $"<div style=\"{CardLabelStyle.Replace("text-transform", "color: #60a5fa; text-transform")}\">📦 Total Orders</div>\n");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "style", "font-size: 1.8rem; font-weight: 700; color: white;");
            // Taken from the service total, not from _allRows.Count.
            builder.AddContent(35, _totalCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\n");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "style", "background: linear-gradient(135deg, rgba(16, 185, 129, 0.15), rgba(16, 185, 129, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16, 185, 129, 0.3);");
            builder.AddMarkupContent(39, $"<div style=\"{CardLabelStyle.Replace("text-transform", "color: #34d399; text-transform")}\">💰 Total Rate Amount</div>\n");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "font-size: 1.8rem; font-weight: 700; color: #6ee7b7;");
            // The currency sign is emitted separately from the number. "N2" formats with two
            // decimals and the current culture's group separator, so 12345.5 shows as "12,345.50"
            // under a culture that groups with commas.
            builder.AddMarkupContent(42, "₹");
            builder.AddContent(43, _totalRateAmount.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(44, "\n");

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "style", "background: linear-gradient(135deg, rgba(245, 158, 11, 0.15), rgba(245, 158, 11, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(245, 158, 11, 0.3);");
            builder.AddMarkupContent(47, $"<div style=\"{CardLabelStyle.Replace("text-transform", "color: #fbbf24; text-transform")}\">🏷\uFE0F Total Discounts</div>\n");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "style", "font-size: 1.8rem; font-weight: 700; color: #fde68a;");
            builder.AddMarkupContent(50, "₹");
            // This card adds both discount kinds: a discount of 150.00 and a coin discount of
            // 50.00 show as 200.00, while the table footer shows them in separate cells.
            builder.AddContent(51, (_totalDiscountAmount + _totalCoinDiscountAmount).ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(52, "\n");

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "style", "background: linear-gradient(135deg, rgba(139, 92, 246, 0.15), rgba(139, 92, 246, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(139, 92, 246, 0.3);");
            builder.AddMarkupContent(55, $"<div style=\"{CardLabelStyle.Replace("text-transform", "color: #a78bfa; text-transform")}\">💳 Total Payable</div>\n");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "style", "font-size: 1.8rem; font-weight: 700; color: #ddd6fe;");
            builder.AddMarkupContent(58, "₹");
            // The payable total is read from the service and is not computed from rate minus
            // discounts here.
            builder.AddContent(59, _totalPayableAmount.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Filters
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "style", "background: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "style", FilterGroupStyle);
            builder.AddMarkupContent(66, $"<label style=\"{FilterLabelStyle}\">From Date</label>\n");
            builder.OpenElement(67, "input");
            builder.AddAttribute(68, "type", "date");
            // HTML date inputs expect yyyy-MM-dd, and a null date leaves the input empty.
            builder.AddAttribute(69, "value", _fromDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(70, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                // Clearing the input sends an empty value that fails to parse, which sets the date
                // back to null and removes that bound on the reload.
                _fromDate = DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null;
                await LoadReport();
            }));
            builder.AddAttribute(71, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(72, "\n");

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "style", FilterGroupStyle);
            builder.AddMarkupContent(75, $"<label style=\"{FilterLabelStyle}\">To Date</label>\n");
            builder.OpenElement(76, "input");
            builder.AddAttribute(77, "type", "date");
            builder.AddAttribute(78, "value", _toDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(79, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                _toDate = DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null;
                await LoadReport();
            }));
            builder.AddAttribute(80, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n");

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "style", FilterGroupStyle);
            builder.AddMarkupContent(84, $"<label style=\"{FilterLabelStyle}\">Constituency</label>\n");
            builder.OpenElement(85, "select");
            // GetValueOrDefault turns "no constituency" into 0 so the "All" option is shown as
            // selected.
            builder.AddAttribute(86, "value", _selectedConstituencyId.GetValueOrDefault());
            // Uses a named handler rather than an inline lambda, because the employee list must be
            // narrowed before the reload.
            builder.AddAttribute(87, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnConstituencyChanged));
            builder.AddAttribute(88, "style", FilterInputStyle + " min-width: 180px;");
            builder.OpenElement(89, "option");
            builder.AddAttribute(90, "value", "0");
            builder.AddContent(91, "All Constituencies (");
            // The count in the label is the number of options, not the number of orders.
            builder.AddContent(92, _constituencyOptions.Count);
            builder.AddContent(93, ")");
            builder.CloseElement();
            foreach (var option in _constituencyOptions)
            {
                builder.OpenElement(94, "option");
                // Option values are ids, and the change handlers parse them back to int.
                builder.AddAttribute(95, "value", option.Id);
                builder.AddContent(96, option.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n");

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "style", FilterGroupStyle);
            builder.AddMarkupContent(100, $"<label style=\"{FilterLabelStyle}\">Employee</label>\n");
            builder.OpenElement(101, "select");
            builder.AddAttribute(102, "value", _selectedEmployeeId.GetValueOrDefault());
            builder.AddAttribute(103, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                // The "All" option sends "0". Requiring id > 0 maps it to null so no employee
                // filter is sent.
                _selectedEmployeeId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
                await LoadReport();
            }));
            builder.AddAttribute(104, "style", FilterInputStyle + " min-width: 160px;");
            builder.OpenElement(105, "option");
            builder.AddAttribute(106, "value", "0");
            builder.AddContent(107, "All Employees (");
            builder.AddContent(108, _employeeOptions.Count);
            builder.AddContent(109, ")");
            builder.CloseElement();
            foreach (var option in _employeeOptions)
            {
                builder.OpenElement(110, "option");
                builder.AddAttribute(111, "value", option.Id);
                builder.AddContent(112, option.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(113, "\n");

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "style", FilterGroupStyle);
            builder.AddMarkupContent(116, $"<label style=\"{FilterLabelStyle}\">Product</label>\n");
            builder.OpenElement(117, "select");
            builder.AddAttribute(118, "value", _selectedProductId.GetValueOrDefault());
            builder.AddAttribute(119, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                // Same rule as the employee filter: "0" or an unparseable value clears the product
                // filter.
                _selectedProductId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
                await LoadReport();
            }));
            builder.AddAttribute(120, "style", FilterInputStyle + " min-width: 160px;");
            builder.OpenElement(121, "option");
            builder.AddAttribute(122, "value", "0");
            builder.AddContent(123, "All Products (");
            builder.AddContent(124, _products.Count);
            builder.AddContent(125, ")");
            builder.CloseElement();
            foreach (var product in _products)
            {
                builder.OpenElement(126, "option");
                builder.AddAttribute(127, "value", product.Id);
                builder.AddContent(128, product.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(129, "\n");

            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "style", FilterGroupStyle);
            builder.AddMarkupContent(132, $"<label style=\"{FilterLabelStyle}\">Search</label>\n");
            builder.OpenElement(133, "input");
            builder.AddAttribute(134, "type", "text");
            builder.AddAttribute(135, "placeholder", "Order ID, Email, Customer, Employee...");
            builder.AddAttribute(136, "value", _searchText);
            // oninput fires on every keystroke, so each character starts a server load;
            // _latestLoad keeps only the newest result.
            builder.AddAttribute(137, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                _searchText = e.Value?.ToString() ?? string.Empty;
                await LoadReport();
            }));
            builder.AddAttribute(138, "style", FilterInputStyle + " min-width: 200px;");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(139, "\n");

            builder.OpenElement(140, "button");
            builder.AddAttribute(141, "class", "btn");
            // Clears every filter, restores the default page size and reloads.
            builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
            builder.AddAttribute(143, "style", "padding: 0.45rem 1.25rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px; align-self: flex-end;");
            builder.AddMarkupContent(144, "\nReset\n");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Every load and every page-size change resets to page 1, and the pager only moves
            // within 1.._totalPages, so an empty slice here means the last load returned no rows
            // at all.
            if (!_pagedRows.Any())
            {
                builder.AddMarkupContent(145,
                    "<div style=\"background: rgba(255,255,255,0.03); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 3rem; text-align: center; color: var(--text-muted);\">\n" +
                    "No product orders found matching the selected filters for your assigned employees.\n" +
                    "</div>");
            }
            else
            {
                // The pager is only rendered together with a non-empty table.
                BuildTable(builder);
                BuildPager(builder);
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Renders the current page's rows. The footer shows the totals of the whole filtered set taken
    /// from the service, not sums of the visible rows.
    /// </summary>
    private void BuildTable(RenderTreeBuilder builder)
    {
        // ThStyle already ends with a semicolon, so appending "; text-align: right;" still yields
        // a valid style declaration list.
        const string rightHeaderStyle = ThStyle + "; text-align: right;";

        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1); background: rgba(0,0,0,0.2);");
        builder.OpenElement(148, "table");
        builder.AddAttribute(149, "style", "width: 100%; border-collapse: collapse; text-align: left; font-size: 0.875rem;");

        builder.OpenElement(150, "thead");
        builder.AddAttribute(151, "style", "background: rgba(255,255,255,0.05); border-bottom: 1px solid rgba(255,255,255,0.1);");
        builder.OpenElement(152, "tr");
        // The twelve header columns match, in order, the header row written by BuildCsvRows, so a
        // column change should be made in both places.
        builder.OpenElement(153, "th"); builder.AddAttribute(154, "style", ThStyle); builder.AddContent(155, "SL"); builder.CloseElement();
        builder.AddMarkupContent(156, "\n");
        builder.OpenElement(157, "th"); builder.AddAttribute(158, "style", ThStyle); builder.AddContent(159, "Order Date"); builder.CloseElement();
        builder.AddMarkupContent(160, "\n");
        builder.OpenElement(161, "th"); builder.AddAttribute(162, "style", ThStyle); builder.AddContent(163, "Order Id"); builder.CloseElement();
        builder.AddMarkupContent(164, "\n");
        builder.OpenElement(165, "th"); builder.AddAttribute(166, "style", ThStyle); builder.AddContent(167, "Enduser Email"); builder.CloseElement();
        builder.AddMarkupContent(168, "\n");
        builder.OpenElement(169, "th"); builder.AddAttribute(170, "style", ThStyle); builder.AddContent(171, "Product Name"); builder.CloseElement();
        builder.AddMarkupContent(172, "\n");
        builder.OpenElement(173, "th"); builder.AddAttribute(174, "style", rightHeaderStyle); builder.AddContent(175, "Rate"); builder.CloseElement();
        builder.AddMarkupContent(176, "\n");
        builder.OpenElement(177, "th"); builder.AddAttribute(178, "style", rightHeaderStyle); builder.AddContent(179, "Discount"); builder.CloseElement();
        builder.AddMarkupContent(180, "\n");
        builder.OpenElement(181, "th"); builder.AddAttribute(182, "style", rightHeaderStyle); builder.AddContent(183, "Coin Discount"); builder.CloseElement();
        builder.AddMarkupContent(184, "\n");
        builder.OpenElement(185, "th"); builder.AddAttribute(186, "style", ThStyle); builder.AddContent(187, "Individual/Shop Name"); builder.CloseElement();
        builder.AddMarkupContent(188, "\n");
        builder.OpenElement(189, "th"); builder.AddAttribute(190, "style", ThStyle); builder.AddContent(191, "Employee Name"); builder.CloseElement();
        builder.AddMarkupContent(192, "\n");
        builder.OpenElement(193, "th"); builder.AddAttribute(194, "style", ThStyle); builder.AddContent(195, "District"); builder.CloseElement();
        builder.AddMarkupContent(196, "\n");
        builder.OpenElement(197, "th"); builder.AddAttribute(198, "style", ThStyle); builder.AddContent(199, "Constituancy"); builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(200, "\n");

        builder.OpenElement(201, "tbody");
        // Each row reuses sequence numbers 202 to 253, which Blazor accepts inside a loop.
        foreach (var row in _pagedRows)
        {
            builder.OpenElement(202, "tr");
            builder.AddAttribute(203, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");
            // These are plain JavaScript attribute strings that run in the browser. They do not go
            // through Blazor's event system and do not trigger a re-render.
            builder.AddAttribute(204, "onmouseover", "this.style.background='rgba(255,255,255,0.03)'");
            builder.AddAttribute(205, "onmouseout", "this.style.background='transparent'");

            builder.OpenElement(206, "td");
            builder.AddAttribute(207, "style", TdStyle + " color: var(--text-muted); font-weight: 500;");
            // Sl comes from the row data, so it is not recomputed from the row's position on the
            // page.
            builder.AddContent(208, row.Sl);
            builder.CloseElement();
            builder.AddMarkupContent(209, "\n");

            builder.OpenElement(210, "td");
            builder.AddAttribute(211, "style", TdStyle + " color: #e5e7eb; white-space: nowrap;");
            // The order date is shown as, for example, "05 Mar 2024 14:30", in the same format as
            // the CSV export.
            builder.AddContent(212, row.OrderDate.ToString("dd MMM yyyy HH:mm"));
            builder.CloseElement();
            builder.AddMarkupContent(213, "\n");

            builder.OpenElement(214, "td");
            builder.AddAttribute(215, "style", TdStyle + " font-family: monospace; color: #60a5fa; font-weight: 600;");
            builder.AddContent(216, row.OrderId);
            builder.CloseElement();
            builder.AddMarkupContent(217, "\n");

            builder.OpenElement(218, "td");
            builder.AddAttribute(219, "style", TdStyle + " color: #e5e7eb; word-break: break-all;");
            builder.AddContent(220, row.EndUserEmail);
            builder.CloseElement();
            builder.AddMarkupContent(221, "\n");

            builder.OpenElement(222, "td");
            builder.AddAttribute(223, "style", TdStyle + " font-weight: 500; color: white;");
            builder.AddContent(224, row.ProductName);
            builder.CloseElement();
            builder.AddMarkupContent(225, "\n");

            builder.OpenElement(226, "td");
            builder.AddAttribute(227, "style", TdStyle + " text-align: right; color: #6ee7b7; font-weight: 600;");
            builder.AddMarkupContent(228, "₹");
            builder.AddContent(229, row.Rate.ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(230, "\n");

            builder.OpenElement(231, "td");
            builder.AddAttribute(232, "style", TdStyle + " text-align: right; color: #fde68a;");
            // A discount of zero or less shows "-", while 12.5 shows "₹12.50". The CSV export
            // writes "0.00" instead of "-".
            builder.AddContent(233, row.Discount > 0m ? $"₹{row.Discount:N2}" : "-");
            builder.CloseElement();
            builder.AddMarkupContent(234, "\n");

            builder.OpenElement(235, "td");
            builder.AddAttribute(236, "style", TdStyle + " text-align: right; color: #fbbf24;");
            builder.AddContent(237, row.CoinDiscount > 0m ? $"₹{row.CoinDiscount:N2}" : "-");
            builder.CloseElement();
            builder.AddMarkupContent(238, "\n");

            builder.OpenElement(239, "td");
            builder.AddAttribute(240, "style", TdStyle + " font-weight: 500;");
            builder.AddContent(241, row.IndividualOrShopName);
            builder.CloseElement();
            builder.AddMarkupContent(242, "\n");

            builder.OpenElement(243, "td");
            builder.AddAttribute(244, "style", TdStyle + " color: #a78bfa;");
            builder.AddContent(245, row.EmployeeName);
            builder.CloseElement();
            builder.AddMarkupContent(246, "\n");

            builder.OpenElement(247, "td");
            builder.AddAttribute(248, "style", TdStyle + " color: var(--text-muted);");
            builder.AddContent(249, row.District);
            builder.CloseElement();
            builder.AddMarkupContent(250, "\n");

            builder.OpenElement(251, "td");
            builder.AddAttribute(252, "style", TdStyle + " color: var(--text-muted);");
            builder.AddContent(253, row.Constituency);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(254, "\n");

        builder.OpenElement(255, "tfoot");
        builder.AddAttribute(256, "style", "background: rgba(255,255,255,0.06); border-top: 2px solid rgba(255,255,255,0.15); font-weight: 700;");
        builder.OpenElement(257, "tr");

        builder.OpenElement(258, "td");
        // Spans SL through Product Name (5 columns), so the next three cells fall under Rate,
        // Discount and Coin Discount. The last cell spans the remaining 4 columns, giving 5 + 3 +
        // 4 = 12, the number of header cells.
        builder.AddAttribute(259, "colspan", "5");
        builder.AddAttribute(260, "style", TdStyle + " color: white; text-transform: uppercase; letter-spacing: 0.5px;");
        builder.AddMarkupContent(261, "\nTotal (Count: ");
        builder.AddContent(262, _totalCount);
        builder.AddMarkupContent(263, " Orders)\n");
        builder.CloseElement();
        builder.AddMarkupContent(264, "\n");

        builder.OpenElement(265, "td");
        // Turns the tail "font-size: 0.95rem;" into "color: #34d399; font-size: 0.95rem;".
        builder.AddAttribute(266, "style", FooterCellStyle.Replace("font-size: 0.95rem;", "color: #34d399; font-size: 0.95rem;"));
        builder.AddMarkupContent(267, "\n₹");
        builder.AddContent(268, _totalRateAmount.ToString("N2"));
        builder.CloseElement();
        builder.AddMarkupContent(269, "\n");

        builder.OpenElement(270, "td");
        builder.AddAttribute(271, "style", FooterCellStyle.Replace("font-size: 0.95rem;", "color: #fde68a; font-size: 0.95rem;"));
        builder.AddMarkupContent(272, "\n₹");
        builder.AddContent(273, _totalDiscountAmount.ToString("N2"));
        builder.CloseElement();
        builder.AddMarkupContent(274, "\n");

        builder.OpenElement(275, "td");
        builder.AddAttribute(276, "style", FooterCellStyle.Replace("font-size: 0.95rem;", "color: #fbbf24; font-size: 0.95rem;"));
        builder.AddMarkupContent(277, "\n₹");
        builder.AddContent(278, _totalCoinDiscountAmount.ToString("N2"));
        builder.CloseElement();
        builder.AddMarkupContent(279, "\n");

        builder.OpenElement(280, "td");
        // Covers Individual/Shop Name, Employee Name, District and Constituency, so the payable
        // total has no column of its own.
        builder.AddAttribute(281, "colspan", "4");
        builder.AddAttribute(282, "style", FooterCellStyle.Replace("font-size: 0.95rem;", "color: #ddd6fe; font-size: 0.95rem;"));
        builder.AddMarkupContent(283, "\nPayable Total: ₹");
        builder.AddContent(284, _totalPayableAmount.ToString("N2"));
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the range text, Prev/Next buttons with a window of page numbers, and the
    /// rows-per-page selector. All of them act only on the rows already loaded.
    /// </summary>
    private void BuildPager(RenderTreeBuilder builder)
    {
        builder.OpenElement(285, "div");
        builder.AddAttribute(286, "style", "display: flex; align-items: center; justify-content: space-between; margin-top: 1.25rem; flex-wrap: wrap; gap: 0.75rem;");

        builder.OpenElement(287, "div");
        builder.AddAttribute(288, "style", "font-size: 0.85rem; color: var(--text-muted);");
        builder.AddMarkupContent(289, "\nShowing ");
        // With 60 rows and a page size of 25, page 2 shows "26–50", and page 3 shows "51–60"
        // because Math.Min caps the end at the row count.
        builder.AddContent(290, (_currentPage - 1) * _pageSize + 1);
        builder.AddMarkupContent(291, "–");
        builder.AddContent(292, Math.Min(_currentPage * _pageSize, _allRows.Count));
        builder.AddContent(293, " of ");
        builder.AddContent(294, _allRows.Count);
        builder.AddMarkupContent(295, " order(s)\n");
        builder.CloseElement();
        builder.AddMarkupContent(296, "\n");

        builder.OpenElement(297, "div");
        builder.AddAttribute(298, "style", "display: flex; gap: 0.4rem; align-items: center;");

        // The button is disabled on the first page, and PrevPage also checks the bound itself.
        var onFirstPage = _currentPage <= 1;
        builder.OpenElement(299, "button");
        builder.AddAttribute(300, "class", "btn");
        builder.AddAttribute(301, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
        builder.AddAttribute(302, "disabled", onFirstPage);
        builder.AddAttribute(303, "style", $"padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: {(onFirstPage ? "var(--text-muted)" : "white")};");
        builder.AddMarkupContent(304, "\n‹ Prev\n");
        builder.CloseElement();

        // Shows up to five page numbers centred on the current page, clipped to 1.._totalPages.
        // For 10 pages, page 1 shows 1..3, page 5 shows 3..7, and page 10 shows 8..10.
        for (var page = Math.Max(1, _currentPage - 2); page <= Math.Min(_totalPages, _currentPage + 2); page++)
        {
            // The copy gives each click lambda its own value. A for-loop variable is a single
            // variable shared by all iterations, so capturing page directly would send every
            // button to the value left after the loop.
            var pageNumber = page;
            var isCurrent = _currentPage == pageNumber;
            builder.OpenElement(305, "button");
            builder.AddAttribute(306, "class", "btn");
            builder.AddAttribute(307, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pageNumber)));
            builder.AddAttribute(308, "style",
                $"padding: 0.4rem 0.75rem; border-radius: 8px; background: {(isCurrent ? "rgba(59,130,246,0.35)" : "rgba(255,255,255,0.07)")}; " +
                $"border: 1px solid {(isCurrent ? "rgba(59,130,246,0.6)" : "rgba(255,255,255,0.12)")}; " +
                $"color: {(isCurrent ? "#93c5fd" : "white")};");
            builder.AddContent(309, pageNumber);
            builder.CloseElement();
        }

        var onLastPage = _currentPage >= _totalPages;
        builder.OpenElement(310, "button");
        builder.AddAttribute(311, "class", "btn");
        builder.AddAttribute(312, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
        builder.AddAttribute(313, "disabled", onLastPage);
        builder.AddAttribute(314, "style", $"padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: {(onLastPage ? "var(--text-muted)" : "white")};");
        builder.AddMarkupContent(315, "\nNext ›\n");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(316, "\n");

        builder.OpenElement(317, "div");
        builder.AddAttribute(318, "style", "display: flex; align-items: center; gap: 0.5rem; font-size: 0.85rem; color: var(--text-muted);");
        builder.AddMarkupContent(319, "\nRows per page:\n");
        builder.OpenElement(320, "select");
        // Changing the page size stays local. An unparseable value keeps the old size, the view
        // goes back to page 1, and RefreshPage recomputes _totalPages and the slice without
        // reloading from the service.
        builder.AddAttribute(321, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
        {
            if (int.TryParse(e.Value?.ToString(), out var size))
            {
                _pageSize = size;
            }
            _currentPage = 1;
            RefreshPage();
        }));
        builder.AddAttribute(322, "style", "padding: 0.3rem 0.5rem; border-radius: 6px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.12); color: white; font-size: 0.85rem;");

        builder.OpenElement(323, "option");
        builder.AddAttribute(324, "value", "10");
        // The select has no value attribute, so the selected flag on each option is what shows the
        // current page size.
        builder.AddAttribute(325, "selected", _pageSize == 10);
        builder.AddContent(326, "10");
        builder.CloseElement();
        builder.AddMarkupContent(327, "\n");

        builder.OpenElement(328, "option");
        builder.AddAttribute(329, "value", "25");
        builder.AddAttribute(330, "selected", _pageSize == 25);
        builder.AddContent(331, "25");
        builder.CloseElement();
        builder.AddMarkupContent(332, "\n");

        builder.OpenElement(333, "option");
        builder.AddAttribute(334, "value", "50");
        builder.AddAttribute(335, "selected", _pageSize == 50);
        builder.AddContent(336, "50");
        builder.CloseElement();
        builder.AddMarkupContent(337, "\n");

        builder.OpenElement(338, "option");
        builder.AddAttribute(339, "value", "100");
        builder.AddAttribute(340, "selected", _pageSize == 100);
        builder.AddContent(341, "100");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Products, constituencies and careers are loaded before the report. LoadReport checks whether
    /// the constituency and career lists came back empty to decide whether to derive the filter
    /// options from the report rows.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var prods = await ProductRepository.GetAllAsync();
        // Sorted by name so the product filter lists products alphabetically.
        _products = prods.OrderBy(p => p.Name).ToList();

        await LoadConstituencyOptions();
        await LoadCareers();
        await LoadReport();
    }

    /// <summary>
    /// On failure or an empty result the list stays empty, and LoadReport then derives the
    /// constituencies from the rows it receives.
    /// </summary>
    private async Task LoadConstituencyOptions()
    {
        try
        {
            var res = await PortalService.GetConstituenciesAsync();
            if (res != null && res.Any())
            {
                // Maps each constituency to an id and name pair sorted by name, which is the shape
                // the select renders.
                _constituencyOptions = res
                    .Select(c => new ConstituencyOption(c.Id, c.ConstituencyName))
                    .OrderBy(c => c.Name)
                    .ToList();
            }
        }
        catch
        {
            // Gracefully handle endpoint fallback if backend fetching fails or is empty
        }
    }

    /// <summary>
    /// Requests careers with the "active" status. If the call throws, the catch leaves _allCareers
    /// as it was, so the employee list then comes from the report rows.
    /// </summary>
    private async Task LoadCareers()
    {
        try
        {
            _allCareers = await PortalService.GetTeamLeadCareersAsync("active");
            UpdateEmployeeOptions();
        }
        catch
        {
            // Gracefully handle
        }
    }

    /// <summary>
    /// Rebuilds the employee options from the careers. When there are no careers it changes
    /// nothing, which keeps any list built from report rows.
    /// </summary>
    private void UpdateEmployeeOptions()
    {
        if (_allCareers.Any())
        {
            var filtered = _allCareers.AsEnumerable();
            // A career matches the selected constituency through either of its two constituency
            // ids. A null or 0 selection keeps all careers.
            if (_selectedConstituencyId.HasValue && _selectedConstituencyId.Value > 0)
            {
                filtered = filtered.Where(c =>
                    (c.AssemblyConstituencyId.HasValue && c.AssemblyConstituencyId.Value == _selectedConstituencyId.Value) ||
                    (c.SelectedAssemblyConstituencyId.HasValue && c.SelectedAssemblyConstituencyId.Value == _selectedConstituencyId.Value));
            }

            // Drops careers without a name, keeps one option per id, and sorts the options by
            // name.
            _employeeOptions = filtered
                .Where(c => !string.IsNullOrEmpty(c.Name))
                .Select(c => new EmployeeOption(c.Id, c.Name))
                .DistinctBy(e => e.Id)
                .OrderBy(e => e.Name)
                .ToList();

            // Clears an employee selection that is not in the new list. For example, choosing
            // constituency 7 while employee 42 belongs only to constituency 3 drops the employee
            // filter before the reload.
            if (_selectedEmployeeId.HasValue && !_employeeOptions.Any(e => e.Id == _selectedEmployeeId.Value))
            {
                _selectedEmployeeId = null;
            }
        }
    }

    private async Task LoadReport()
    {
        // Reloads keep the filters on screen (and the search box its focus). Only the latest
        // request's result is shown.
        var load = ++_latestLoad;

        // The filter fields are passed as they are, with null meaning no filter. The two other
        // arguments are fixed.
        var res = await PortalService.GetProductOrdersAsync(
            "all",
            _fromDate,
            _toDate,
            null,
            _selectedEmployeeId,
            _selectedProductId,
            _searchText,
            _selectedConstituencyId);
        // A newer load started while this one awaited, so this result is discarded and none of the
        // page state is touched.
        if (load != _latestLoad) return;

        // A null response clears the rows and zeroes every total, so the empty-state message is
        // shown.
        if (res != null)
        {
            _totalCount = res.TotalOrdersCount;
            _totalRateAmount = res.TotalRateAmount;
            _totalDiscountAmount = res.TotalDiscountAmount;
            _totalCoinDiscountAmount = res.TotalCoinDiscountAmount;
            _totalPayableAmount = res.TotalPayableAmount;

            // A null Orders list is treated as no rows.
            _allRows = res.Orders ?? new List<TeamLeadProductOrderDto>();

            // Only runs while no constituency options exist, so the list is derived from the first
            // successful load and is not rebuilt when later, narrower results come back.
            if (!_constituencyOptions.Any())
            {
                _constituencyOptions = _allRows
                    .Where(r => r.EmployeeConstituencyId.HasValue && r.EmployeeConstituencyId.Value > 0 && !string.IsNullOrEmpty(r.Constituency))
                    .Select(r => new ConstituencyOption(r.EmployeeConstituencyId!.Value, r.Constituency!))
                    .DistinctBy(c => c.Id)
                    .OrderBy(c => c.Name)
                    .ToList();
            }

            // The row-derived employee list is used only when no careers were loaded. Once filled,
            // it is kept, so narrower reloads do not shrink it.
            if (!_employeeOptions.Any() && !_allCareers.Any())
            {
                _employeeOptions = _allRows
                    .Where(r => r.EmployeeId.HasValue && r.EmployeeId.Value > 0 && !string.IsNullOrEmpty(r.EmployeeName))
                    .Select(r => new EmployeeOption(r.EmployeeId!.Value, r.EmployeeName!))
                    .DistinctBy(e => e.Id)
                    .OrderBy(e => e.Name)
                    .ToList();
            }
        }
        else
        {
            _allRows = new List<TeamLeadProductOrderDto>();
            _totalCount = 0;
            _totalRateAmount = 0m;
            _totalDiscountAmount = 0m;
            _totalCoinDiscountAmount = 0m;
            _totalPayableAmount = 0m;
        }

        // For example, 60 rows with a page size of 25 give Math.Ceiling(2.4) = 3 pages, and 0 rows
        // still give 1.
        _totalPages = Math.Max(1, (int)Math.Ceiling((double)_allRows.Count / _pageSize));
        // A reload can shrink the result set, so the view returns to page 1 rather than staying on
        // a page that may no longer exist.
        _currentPage = 1;
        RefreshPage();
        // Runs only for the newest load, since stale loads return earlier. The first load to reach
        // this line replaces the spinner with the report.
        _isLoading = false;
    }

    /// <summary>
    /// Narrows the employee options before reloading, so a now-invalid employee selection is
    /// already cleared when the request is built.
    /// </summary>
    private async Task OnConstituencyChanged(ChangeEventArgs e)
    {
        _selectedConstituencyId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
        UpdateEmployeeOptions();
        await LoadReport();
    }

    /// <summary>
    /// Recomputes _totalPages and takes the current slice. Page 3 with a size of 25 skips 50 rows
    /// and takes up to 25, so 60 rows give rows 51 to 60.
    /// </summary>
    private void RefreshPage()
    {
        _totalPages = Math.Max(1, (int)Math.Ceiling((double)_allRows.Count / _pageSize));
        _pagedRows = _allRows.Skip((_currentPage - 1) * _pageSize).Take(_pageSize).ToList();
    }

    /// <summary>
    /// Resets every filter and the page size of 25. UpdateEmployeeOptions then restores the full
    /// employee list before the reload, and LoadReport sets the page back to 1.
    /// </summary>
    private async Task ResetFilters()
    {
        _fromDate = null;
        _toDate = null;
        _selectedConstituencyId = null;
        _selectedEmployeeId = null;
        _selectedProductId = null;
        _searchText = string.Empty;
        // The page size is reset here too, so the reload computes pages with 25 rows per page.
        _pageSize = 25;

        UpdateEmployeeOptions();
        await LoadReport();
    }

    /// <summary>
    /// Both handlers do nothing at the boundaries, which matches the disabled state of the buttons.
    /// </summary>
    private void PrevPage() { if (_currentPage > 1) { _currentPage--; RefreshPage(); } }
    private void NextPage() { if (_currentPage < _totalPages) { _currentPage++; RefreshPage(); } }
    /// <summary>
    /// Expects p to be between 1 and _totalPages. The pager only renders buttons for pages in that
    /// range.
    /// </summary>
    private void GoToPage(int p) { _currentPage = p; RefreshPage(); }

    /// <summary>
    /// Passes a title and the "#" selector of the outer report div to the browser function, which
    /// decides how that section is printed.
    /// </summary>
    private async Task PrintReportAsync()
    {
        await JS.InvokeVoidAsync("reportInterop.printSection",
            "TeamLead Product Orders Report",
            $"#{ReportContainerId}");
    }

    /// <summary>
    /// Builds the rows from every loaded order, not just the visible page, and hands them to the
    /// browser for download. Any exception from building or the interop call is shown to the user
    /// as an alert with its message.
    /// </summary>
    private async Task ExportToCsv()
    {
        try
        {
            var rows = BuildCsvRows();
            await JS.InvokeVoidAsync("reportInterop.downloadCsv",
                "TeamLead_Product_Orders_Export.csv",
                rows);
        }
        catch (Exception ex)
        {
            await ServiceHelper.ShowAlert(ex.Message, JS);
        }
    }

    /// <summary>
    /// Writes one header row and then one row per order in _allRows, in the table's column order.
    /// Amounts use "N2" like the table, so they carry culture group separators, and zero discounts
    /// are written as "0.00" rather than "-".
    /// </summary>
    private List<string[]> BuildCsvRows()
    {
        var rows = new List<string[]>
        {
            new[] { "SL", "Order Date", "Order Id", "Enduser Email", "Product Name", "Rate", "Discount", "Coin Discount", "Individual/Shop Name", "Employee Name", "District", "Constituancy" }
        };

        foreach (var r in _allRows)
        {
            rows.Add(new[]
            {
                r.Sl.ToString(),
                r.OrderDate.ToString("dd MMM yyyy HH:mm"),
                r.OrderId,
                r.EndUserEmail,
                r.ProductName,
                r.Rate.ToString("N2"),
                r.Discount.ToString("N2"),
                r.CoinDiscount.ToString("N2"),
                r.IndividualOrShopName,
                r.EmployeeName,
                r.District,
                r.Constituency
            });
        }

        return rows;
    }

    /// <summary>
    /// Id and Name pairs used by the filter selects. Id is the option value and the key for
    /// DistinctBy, and Name is the displayed text and the sort key.
    /// </summary>
    public record ConstituencyOption(int Id, string Name);
    public record EmployeeOption(int Id, string Name);
}
