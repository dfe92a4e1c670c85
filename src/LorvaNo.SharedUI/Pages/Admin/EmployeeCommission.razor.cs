/*
 * Renders an admin report of commission earned by each active employee, drawn by hand with
 * RenderTreeBuilder, and pays out outstanding coin balances. OnInitializedAsync loads states,
 * districts, all paid orders and active careers once, then turns the careers into CommissionRow
 * objects. Every filter, search, page-size or reset event calls ApplyFilters, which recomputes
 * order counts and commission from the cached orders, filters and sorts the rows, and returns to
 * page one before RefreshPage slices the visible page. Paging buttons only move _currentPage and
 * call RefreshPage, while Print and CSV export hand the container id or the filtered rows to
 * browser functions through JS interop. InitiatePayout re-reads eligible careers from the
 * repository and pays up to five at a time, then copies balances back into the cached rows and
 * reruns ApplyFilters.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;
using LorvaNo.SharedUI.Layout;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Application.Interfaces;

namespace LorvaNo.SharedUI.Pages.Admin;

/// <summary>
/// Only users in the Admin role can reach this route, and the page renders inside AdminLayout.
/// </summary>
[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin/employee-commission")]
public class EmployeeCommission : ComponentBase, IDisposable
{
    /// <summary>
    /// Element id used both by the markup wrapper and by PrintReportAsync, which passes it as a "#"
    /// selector so the browser prints only this section.
    /// </summary>
    private const string ReportContainerId = "admin-employee-commission-report";
    /// <summary>
    /// File name the browser download receives in ExportCsvAsync.
    /// </summary>
    private const string ReportFileName = "admin-employee-commission.csv";
    /// <summary>
    /// Base header-cell style; the Orders and Commission headers append a right alignment to it.
    /// </summary>
    private const string Th = "padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.76rem; letter-spacing: 0.8px; white-space: nowrap;";
    /// <summary>
    /// Padding-only cell style for the State, District and Discount Code columns.
    /// </summary>
    private const string Td = "padding: 0.75rem 1rem;";

    /// <summary>
    /// Stacks each filter's label above its input.
    /// </summary>
    private const string FilterFieldStyle = "display: flex; flex-direction: column; gap: 0.4rem;";
    private const string FilterLabelStyle = "font-size: 0.78rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;";
    private const string FilterInputStyle = "padding: 0.5rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";

    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    /// <summary>
    /// Creates contacts, fund accounts and payouts for each employee during InitiatePayout.
    /// </summary>
    [Inject] private IRazorpayPayoutService PaymentService { get; set; } = null!;
    /// <summary>
    /// Receives one negative-amount entry for each successful payout.
    /// </summary>
    [Inject] private IRepository<LedgerLog> LedgerLogRepository { get; set; } = null!;
    [Inject] private IRepository<District> DistrictRepo { get; set; } = null!;
    [Inject] private IRepository<State> StateRepo { get; set; } = null!;
    /// <summary>
    /// Queried once at startup for paid orders; all date filtering then runs on the cached list.
    /// </summary>
    [Inject] private IRepository<Order> OrderRepo { get; set; } = null!;
    /// <summary>
    /// Source of the listed employees, and re-queried and updated record by record during payouts.
    /// </summary>
    [Inject] private IRepository<Career> CareerRepo { get; set; } = null!;

    // ── State ────────────────────────────────────────────────────────────────
    private bool _isLoading = true;
    /// <summary>
    /// Shown in a red pre-wrap box above the filters. It holds payout failures one per line, or the
    /// success summary after a run with no failures.
    /// </summary>
    private string _errorMessage = string.Empty;
    private string _currentPayoutOrderId = string.Empty;
    /// <summary>
    /// True while InitiatePayout runs; it disables the pay button and swaps its label.
    /// </summary>
    private bool _isProcessing;

    // ── Reference data ───────────────────────────────────────────────────────
    private List<State>    _states          = new();
    private List<District> _districts       = new();
    /// <summary>
    /// Districts offered in the District dropdown: the full list, or only the selected state's
    /// districts after OnStateChanged.
    /// </summary>
    private List<District> _filteredDistricts = new();

    // ── Data (full pool from DB) ─────────────────────────────────────────────
    private List<CommissionRow> _allRows       = new();
    /// <summary>
    /// Every order with Paid status, loaded once; ApplyFilters narrows it by date on each call
    /// instead of querying again.
    /// </summary>
    private List<Order>         _allPaidOrders = new();

    // ── Filtered view (client-side) ──────────────────────────────────────────
    private List<CommissionRow> _filteredRows = new();

    // ── Pagination ───────────────────────────────────────────────────────────
    private List<CommissionRow> _pagedRows   = new();
    /// <summary>
    /// Bound to the search box and updated on every keystroke.
    /// </summary>
    private string _searchText     = string.Empty;
    private int    _currentPage    = 1;
    /// <summary>
    /// Rows per page. RenderPageSizeOption offers 10, 25 or 50, and ResetFilters restores 10.
    /// </summary>
    private int    _pageSize       = 10;
    /// <summary>
    /// Kept at least 1, so an empty result still counts as one page and Next stays disabled.
    /// </summary>
    private int    _totalPages     = 1;
    /// <summary>
    /// Created in OnInitializedAsync and disposed with the component.
    /// </summary>
    private DotNetObjectReference<EmployeeCommission>? _dotNetRef;
    /// <summary>
    /// Inclusive bounds compared on calendar day only; null means no bound on that side.
    /// </summary>
    private DateTime? _fromDate;
    private DateTime? _toDate;
    /// <summary>
    /// 0 means all states; _filterDistrictId uses 0 for all districts in the same way.
    /// </summary>
    private int       _filterStateId;
    private int       _filterDistrictId;
    // ── View-model ───────────────────────────────────────────────────────────
    private sealed class CommissionRow
    {
        /// <summary>
        /// Identity and location fields are fixed from the career at load. OrderCount and
        /// TotalCommission are rewritten by every ApplyFilters call, and CoinBalance is refreshed
        /// after a payout.
        /// </summary>
        public int CareerId { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
        public string PhoneNo { get; init; } = string.Empty;
        public string? StateName { get; init; }
        public string? DistrictName { get; init; }
        public int? StateId { get; init; }
        public int? DistrictId { get; init; }
        /// <summary>
        /// Join key to orders, compared after trimming and upper-casing, so "abc " on a career
        /// matches "ABC" on an order.
        /// </summary>
        public string? DiscountCode { get; init; }
        public DateTime JoiningDate { get; init; }
        public int OrderCount { get; set; }
        public decimal TotalCommission { get; set; }
        /// <summary>
        /// Outstanding balance copied from the career. It is summed over all rows, not only the
        /// filtered ones, for the Unpaid Balance card and the pay button.
        /// </summary>
        public decimal CoinBalance { get; set; }
    }

    // ── Markup ────────────────────────────────────────────────────────────────

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here are fixed literals so Blazor can diff the tree between renders;
        // helpers wrap their output in regions so their own numbering can restart at 0.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Employee Commission")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1300px;");
        builder.OpenElement(7, "div");
        // Everything inside this element is what the Print button sends to the browser print
        // function, including only the page of table rows currently shown.
        builder.AddAttribute(8, "id", ReportContainerId);

        // Header with report actions
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "style", "display: flex; justify-content: space-between; gap: 1rem; align-items: flex-start; flex-wrap: wrap; margin-bottom: 2rem;");
        builder.AddMarkupContent(11, "<div><h2 style=\"margin-bottom: 0.5rem;\">Employee Commission</h2><p style=\"color: var(--text-muted, #9ca3af); margin-bottom: 0;\">Commission earned by each active employee</p></div>");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "report-actions");
        builder.AddAttribute(14, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");
        builder.OpenElement(15, "button");
        // EventCallback.Factory ties the handler to this component, so Blazor re-renders after the
        // async handler completes.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
        builder.AddAttribute(17, "class", "btn");
        builder.AddAttribute(18, "style", "padding: 0.5rem 1rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px;");
        builder.AddMarkupContent(19, "<i class=\"bi bi-printer\" style=\"margin-right: 0.4rem;\"></i>Print");
        builder.CloseElement();
        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportCsvAsync));
        builder.AddAttribute(23, "class", "btn btn-primary");
        builder.AddAttribute(24, "style", "padding: 0.5rem 1rem; border-radius: 8px; background: #3b82f6; color: white; border: none; font-weight: 600;");
        builder.AddMarkupContent(25, "<i class=\"bi bi-download\" style=\"margin-right: 0.4rem;\"></i>Export CSV");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Until OnInitializedAsync finishes, only the header and a loading line render; summaries,
        // filters and the table wait for the data.
        if (_isLoading)
        {
            builder.AddMarkupContent(26, "<p style=\"color: var(--text-muted);\">Loading...</p>");
        }
        else
        {
            // Summed over every cached row regardless of filters. The card and the pay button
            // therefore reflect all employees, in line with InitiatePayout, which ignores the
            // filters too.
            var unpaidBalance = _allRows.Sum(r => r.CoinBalance);

            // Summary cards
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(190px, 1fr)); gap: 1.25rem; margin-bottom: 2rem;");
            // The first three cards describe the filtered rows, so they change with the date,
            // location and search filters; the fourth uses unpaidBalance.
            RenderStatCard(builder, 29, "background: linear-gradient(135deg,rgba(139,92,246,0.15),rgba(139,92,246,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(139,92,246,0.3);",
                "#a78bfa", "👥 Total Employees", "#ddd6fe", _filteredRows.Count.ToString());
            RenderStatCard(builder, 30, "background: linear-gradient(135deg,rgba(16,185,129,0.15),rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);",
                "#10b981", "📦 Total Orders", "#6ee7b7", _filteredRows.Sum(r => r.OrderCount).ToString());
            RenderStatCard(builder, 31, "background: linear-gradient(135deg,rgba(16,185,129,0.15),rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);",
                "#10b981", "💰 Total Commission", "#6ee7b7", $"₹{_filteredRows.Sum(r => r.TotalCommission):N2}");
            RenderStatCard(builder, 32, "background: linear-gradient(135deg,rgba(239,68,68,0.15),rgba(239,68,68,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(239,68,68,0.3); position: relative;",
                "#ef4444", "🪙 Unpaid Balance", "#fca5a5", $"₹{unpaidBalance:N2}");
            builder.CloseElement();

            if (!string.IsNullOrEmpty(_errorMessage))
            {
                builder.OpenElement(58, "div");
                // pre-wrap keeps the newline after each per-employee payout message, so every
                // failure shows on its own line.
                builder.AddAttribute(59, "style", "background-color: rgba(239, 68, 68, 0.1); color: #ef4444; padding: 1rem; border-radius: 8px; margin-bottom: 1.5rem; white-space: pre-wrap;");
                builder.AddContent(60, _errorMessage);
                builder.CloseElement();
            }

            // Filters
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "style", "background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "style", FilterFieldStyle);
            RenderFilterLabel(builder, 67, "From Date");
            builder.OpenElement(68, "input");
            builder.AddAttribute(69, "type", "date");
            // A date input expects yyyy-MM-dd for its value; null leaves the input blank.
            builder.AddAttribute(70, "value", _fromDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(71, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // Clearing the input sends an empty string, which fails TryParse and removes this
                // bound.
                _fromDate = DateTime.TryParse(e.Value?.ToString(), out var from) ? from : null;
                ApplyFilters();
            }));
            builder.AddAttribute(72, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "style", FilterFieldStyle);
            RenderFilterLabel(builder, 76, "To Date");
            builder.OpenElement(77, "input");
            builder.AddAttribute(78, "type", "date");
            builder.AddAttribute(79, "value", _toDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(80, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                _toDate = DateTime.TryParse(e.Value?.ToString(), out var to) ? to : null;
                ApplyFilters();
            }));
            builder.AddAttribute(81, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "style", FilterFieldStyle);
            RenderFilterLabel(builder, 85, "State");
            builder.OpenElement(86, "select");
            builder.AddAttribute(87, "value", _filterStateId);
            // OnStateChanged also clears the district choice and narrows the district list before
            // refiltering.
            builder.AddAttribute(88, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStateChanged));
            builder.AddAttribute(89, "style", FilterInputStyle + " min-width: 160px;");
            builder.OpenElement(90, "option");
            builder.AddAttribute(91, "value", "0");
            builder.AddContent(92, "All States");
            builder.CloseElement();
            // The entity id is each option's value, and OnStateChanged parses it back to an int.
            foreach (var state in _states)
            {
                builder.OpenElement(93, "option");
                builder.AddAttribute(94, "value", state.Id);
                builder.AddContent(95, state.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "style", FilterFieldStyle);
            RenderFilterLabel(builder, 99, "District");
            builder.OpenElement(100, "select");
            builder.AddAttribute(101, "value", _filterDistrictId);
            builder.AddAttribute(102, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // A value that doesn't parse falls back to 0, meaning all districts.
                _filterDistrictId = int.TryParse(e.Value?.ToString(), out var id) ? id : 0;
                ApplyFilters();
            }));
            builder.AddAttribute(103, "style", FilterInputStyle + " min-width: 160px;");
            builder.OpenElement(104, "option");
            builder.AddAttribute(105, "value", "0");
            builder.AddContent(106, "All Districts");
            builder.CloseElement();
            // Lists _filteredDistricts, so after a state is picked only that state's districts are
            // offered.
            foreach (var district in _filteredDistricts)
            {
                builder.OpenElement(107, "option");
                builder.AddAttribute(108, "value", district.Id);
                builder.AddContent(109, district.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "style", FilterFieldStyle);
            RenderFilterLabel(builder, 113, "Search");
            builder.OpenElement(114, "input");
            builder.AddAttribute(115, "type", "text");
            builder.AddAttribute(116, "placeholder", "Name, email or code…");
            builder.AddAttribute(117, "value", _searchText);
            // oninput refilters on each keystroke, and because ApplyFilters returns to page 1,
            // typing always shows the first page.
            builder.AddAttribute(118, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                _searchText = e.Value?.ToString() ?? string.Empty;
                ApplyFilters();
            }));
            builder.AddAttribute(119, "style", FilterInputStyle + " min-width: 190px;");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(121, "button");
            builder.AddAttribute(122, "class", "btn");
            builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
            builder.AddAttribute(124, "style", "padding: 0.5rem 1.25rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: var(--text-main); border-radius: 8px; align-self: flex-end;");
            builder.AddContent(125, "Reset");
            builder.CloseElement();

            // Shown only when some cached row has a positive balance, whatever the filters are.
            if (unpaidBalance > 0)
            {
                builder.OpenElement(126, "button");
                builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InitiatePayout));
                builder.AddAttribute(128, "class", "btn");
                // Blocks a second click while InitiatePayout is running.
                builder.AddAttribute(129, "disabled", _isProcessing);
                builder.AddAttribute(130, "style",
                    "padding: 0.5rem 1.25rem; border-radius: 8px; background: #ef4444; color: white; border: none; font-weight: 600; " +
                    $"cursor: {(_isProcessing ? "not-allowed" : "pointer")}; opacity: {(_isProcessing ? "0.7" : "1")}; align-self: flex-end;");
                builder.AddContent(131, _isProcessing ? "Processing..." : "Pay All via Razorpay");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // Tests the current page; since ApplyFilters always returns to page 1, this is empty
            // only when no row passes the filters.
            if (!_pagedRows.Any())
            {
                builder.AddMarkupContent(132, "<div style=\"background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 2.5rem; text-align: center; color: var(--text-muted);\">No employees found for the selected filters.</div>");
            }
            else
            {
                // Table
                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");
                builder.OpenElement(135, "table");
                builder.AddAttribute(136, "style", "width: 100%; border-collapse: collapse; font-size: 0.91rem;");
                builder.OpenElement(137, "thead");
                builder.OpenElement(138, "tr");
                builder.AddAttribute(139, "style", "background: rgba(255,255,255,0.06); border-bottom: 1px solid rgba(255,255,255,0.1);");
                RenderHeaderCell(builder, 140, "#", Th);
                RenderHeaderCell(builder, 141, "Name", Th);
                RenderHeaderCell(builder, 142, "Email", Th);
                RenderHeaderCell(builder, 143, "Phone", Th);
                RenderHeaderCell(builder, 144, "State", Th);
                RenderHeaderCell(builder, 145, "District", Th);
                RenderHeaderCell(builder, 146, "Discount Code", Th);
                RenderHeaderCell(builder, 147, "Orders", Th + "; text-align:right;");
                RenderHeaderCell(builder, 148, "Commission (₹)", Th + "; text-align:right;");
                RenderHeaderCell(builder, 149, "Joined", Th);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(180, "tbody");
                // Numbering runs on across pages: page 2 at 25 rows per page starts at 26.
                var rowNumber = (_currentPage - 1) * _pageSize + 1;
                foreach (var row in _pagedRows)
                {
                    builder.OpenElement(181, "tr");
                    builder.AddAttribute(182, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");
                    builder.AddAttribute(183, "onmouseover", "this.style.background='rgba(255,255,255,0.04)'");
                    builder.AddAttribute(184, "onmouseout", "this.style.background='transparent'");

                    builder.OpenElement(185, "td");
                    builder.AddAttribute(186, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                    builder.AddContent(187, rowNumber);
                    builder.CloseElement();

                    builder.OpenElement(189, "td");
                    builder.AddAttribute(190, "style", "padding: 0.75rem 1rem; font-weight:600;");
                    builder.AddContent(191, row.Name);
                    builder.CloseElement();

                    builder.OpenElement(193, "td");
                    builder.AddAttribute(194, "style", "padding: 0.75rem 1rem; color: var(--text-muted); word-break:break-all;");
                    builder.AddContent(195, row.Email);
                    builder.CloseElement();

                    builder.OpenElement(197, "td");
                    builder.AddAttribute(198, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                    builder.AddContent(199, row.PhoneNo);
                    builder.CloseElement();

                    builder.OpenElement(201, "td");
                    builder.AddAttribute(202, "style", Td);
                    builder.AddContent(203, row.StateName ?? "-");
                    builder.CloseElement();

                    builder.OpenElement(205, "td");
                    builder.AddAttribute(206, "style", Td);
                    builder.AddContent(207, row.DistrictName ?? "-");
                    builder.CloseElement();

                    builder.OpenElement(209, "td");
                    builder.AddAttribute(210, "style", Td);
                    if (!string.IsNullOrEmpty(row.DiscountCode))
                    {
                        builder.OpenElement(211, "span");
                        builder.AddAttribute(212, "style", "padding: 0.2rem 0.55rem; border-radius: 4px; font-size: 0.78rem; font-weight: 600; background: rgba(99,102,241,0.15); color: #818cf8; border: 1px solid rgba(99,102,241,0.3); letter-spacing: 1px;");
                        builder.AddContent(213, row.DiscountCode);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(214, "<span style=\"color: var(--text-muted);\">-</span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(216, "td");
                    builder.AddAttribute(217, "style", "padding: 0.75rem 1rem; text-align:right; font-weight:600; color:#bfdbfe;");
                    builder.AddContent(218, row.OrderCount);
                    builder.CloseElement();

                    builder.OpenElement(220, "td");
                    builder.AddAttribute(221, "style", "padding: 0.75rem 1rem; text-align:right; font-weight:700; color:#6ee7b7;");
                    builder.AddContent(222, $"₹{row.TotalCommission:N2}");
                    builder.CloseElement();

                    builder.OpenElement(225, "td");
                    builder.AddAttribute(226, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                    // Only the date part is shown; the time of joining is dropped.
                    builder.AddContent(227, row.JoiningDate.ToString("dd MMM yyyy"));
                    builder.CloseElement();

                    builder.CloseElement();
                    rowNumber++;
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Pagination
                builder.OpenElement(228, "div");
                builder.AddAttribute(229, "style", "display: flex; align-items: center; justify-content: space-between; margin-top: 1.25rem; flex-wrap: wrap; gap: 0.75rem;");

                builder.OpenElement(230, "div");
                builder.AddAttribute(231, "style", "font-size: 0.85rem; color: var(--text-muted);");
                // The end of the range is clamped to the total, so page 3 of 23 rows at 10 per
                // page reads "Showing 21–23 of 23".
                builder.AddContent(232, $"Showing {(_currentPage - 1) * _pageSize + 1}–{Math.Min(_currentPage * _pageSize, _filteredRows.Count)} of {_filteredRows.Count} employee(s)");
                builder.CloseElement();

                builder.OpenElement(240, "div");
                builder.AddAttribute(241, "style", "display: flex; gap: 0.4rem; align-items: center;");
                // Disabling the button matches the guard in PrevPage; the colour change marks it
                // as inactive.
                var onFirstPage = _currentPage <= 1;
                builder.OpenElement(242, "button");
                builder.AddAttribute(243, "class", "btn");
                builder.AddAttribute(244, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
                builder.AddAttribute(245, "disabled", onFirstPage);
                builder.AddAttribute(246, "style", $"padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: {(onFirstPage ? "var(--text-muted)" : "var(--text-main)")};");
                builder.AddContent(247, "‹ Prev");
                builder.CloseElement();
                // Draws a window of up to five page buttons around the current page, clipped to 1
                // and _totalPages; current page 5 of 6 gives buttons 3 to 6.
                for (var i = Math.Max(1, _currentPage - 2); i <= Math.Min(_totalPages, _currentPage + 2); i++)
                {
                    // Copies the loop variable so each click lambda captures its own page number
                    // rather than the value i ends with.
                    var page = i;
                    var isCurrent = _currentPage == page;
                    builder.OpenElement(248, "button");
                    builder.AddAttribute(249, "class", "btn");
                    builder.AddAttribute(250, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(page)));
                    builder.AddAttribute(251, "style",
                        $"padding: 0.4rem 0.75rem; border-radius: 8px; background: {(isCurrent ? "rgba(59,130,246,0.3)" : "rgba(255,255,255,0.07)")}; " +
                        $"border: 1px solid {(isCurrent ? "rgba(59,130,246,0.6)" : "rgba(255,255,255,0.12)")}; color: {(isCurrent ? "#93c5fd" : "var(--text-main)")};");
                    builder.AddContent(252, page);
                    builder.CloseElement();
                }
                var onLastPage = _currentPage >= _totalPages;
                builder.OpenElement(253, "button");
                builder.AddAttribute(254, "class", "btn");
                builder.AddAttribute(255, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
                builder.AddAttribute(256, "disabled", onLastPage);
                builder.AddAttribute(257, "style", $"padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: {(onLastPage ? "var(--text-muted)" : "var(--text-main)")};");
                builder.AddContent(258, "Next ›");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "style", "display: flex; align-items: center; gap: 0.5rem; font-size: 0.85rem; color: var(--text-muted);");
                builder.AddContent(262, "Rows per page:");
                builder.OpenElement(263, "select");
                builder.AddAttribute(264, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    // A value that doesn't parse keeps the old size. ApplyFilters still runs,
                    // which recounts _totalPages for the size and returns to page 1.
                    if (int.TryParse(e.Value?.ToString(), out var size)) _pageSize = size;
                    ApplyFilters();
                }));
                builder.AddAttribute(265, "style", "padding: 0.3rem 0.5rem; border-radius: 6px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.12); color: white; font-size: 0.85rem;");
                RenderPageSizeOption(builder, 266, 10);
                RenderPageSizeOption(builder, 267, 25);
                RenderPageSizeOption(builder, 268, 50);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Draws one summary card: a small uppercase label in labelColor above a large value in
    /// valueColor, inside a box styled by cardStyle.
    /// </summary>
    private static void RenderStatCard(RenderTreeBuilder builder, int sequence, string cardStyle, string labelColor, string label, string valueColor, string value)
    {
        // The region gives the helper its own numbering space, so its numbers 0 to 7 don't clash
        // with the caller's sequence numbers.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", cardStyle);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", $"font-size: 0.78rem; color: {labelColor}; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;");
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", $"font-size: 1.9rem; font-weight: 700; color: {valueColor};");
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderFilterLabel(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "style", FilterLabelStyle);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string text, string style)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "th");
        builder.AddAttribute(1, "style", style);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Not static because it reads _pageSize to mark the current size as selected.
    /// </summary>
    private void RenderPageSizeOption(RenderTreeBuilder builder, int sequence, int size)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "option");
        builder.AddAttribute(1, "value", size.ToString());
        builder.AddAttribute(2, "selected", _pageSize == size);
        builder.AddContent(3, size.ToString());
        builder.CloseElement();
        builder.CloseRegion();
    }

    // ── Lifecycle ─────────────────────────────────────────────────────────────

    protected override async Task OnInitializedAsync()
    {
        _dotNetRef = DotNetObjectReference.Create(this);

        // Sorted by name so both dropdowns list alphabetically.
        _states = (await StateRepo.GetAllAsync()).OrderBy(s => s.Name).ToList();
        _districts = (await DistrictRepo.GetAllAsync()).OrderBy(d => d.Name).ToList();
        // Starts with every district because no state is selected yet.
        _filteredDistricts = _districts;

        // Load full order pool — filter by date runs client-side
        _allPaidOrders = (await OrderRepo.FindAsync(o => o.Status == OrderStatus.Paid)).ToList();

        // Id-to-name lookups that turn career state and district ids into display names;
        // ToDictionary throws if two entities share an id.
        var stateMap    = _states.ToDictionary(s => s.Id, s => s.Name);
        var districtMap = _districts.ToDictionary(d => d.Id, d => d.Name);

        // Only active careers become rows; inactive ones never appear in the report.
        var careers = (await CareerRepo.FindAsync(c => c.IsActive)).ToList();

        // StateName and DistrictName stay null when the career has no id or the id isn't in the
        // lookup, and the table and CSV then show "-".
        _allRows = careers.Select(c => new CommissionRow
        {
            CareerId     = c.Id,
            Name         = c.Name,
            Email        = c.Email,
            PhoneNo      = c.PhoneNo,
            StateName    = c.StateId    != null && stateMap.TryGetValue(c.StateId.Value, out var sn) ? sn : null,
            DistrictName = c.DistrictId != null && districtMap.TryGetValue(c.DistrictId.Value, out var dn) ? dn : null,
            StateId      = c.StateId,
            DistrictId   = c.DistrictId,
            DiscountCode = c.DiscountCode,
            JoiningDate  = c.JoiningDate,
            CoinBalance  = c.CoinBalance
        }).ToList();

        // Initial computation
        ApplyFilters();
        // Set after ApplyFilters, so the first render past the loading state already has rows and
        // a page count.
        _isLoading = false;
    }

    // ── Client-side filter + compute ──────────────────────────────────────────

    private void OnStateChanged(ChangeEventArgs e)
    {
        // The "All States" option sends "0", and that or an unparsable value clears the state
        // filter.
        _filterStateId = int.TryParse(e.Value?.ToString(), out var v) ? v : 0;
        // Cleared because the previously chosen district may not belong to the new state.
        _filterDistrictId = 0;
        _filteredDistricts = _filterStateId == 0
            ? _districts
            : _districts.Where(d => d.StateId == _filterStateId).ToList();
        ApplyFilters();
    }

    /// <summary>
    /// Rebuilds the view from cached data only. It date-filters the orders, totals them by discount
    /// code, writes the totals onto the rows, applies the location and search filters, sorts,
    /// recounts pages and returns to page 1.
    /// </summary>
    private void ApplyFilters()
    {
        // 1. Filter orders by date range
        var filteredOrders = _allPaidOrders.AsEnumerable();
        // Each bound applies only when set, and both compare .Date values, so an order created on
        // the To Date still counts.
        if (_fromDate.HasValue) filteredOrders = filteredOrders.Where(o => o.CreatedAt.Date >= _fromDate.Value.Date);
        if (_toDate.HasValue)   filteredOrders = filteredOrders.Where(o => o.CreatedAt.Date <= _toDate.Value.Date);

        // 2. Aggregate by discount code
        var ordersByCode = filteredOrders
            .Where(o => !string.IsNullOrEmpty(o.DiscountCode))
            .GroupBy(o => o.DiscountCode!.Trim().ToUpperInvariant())
            .ToDictionary(
                g => g.Key,
                g => (Count: g.Count(), Commission: g.Sum(o => o.CommissionAmount)));

        // 3. Recompute all rows
        var filtered = _allRows.Select(r =>
        {
            // Normalised the same way as the order grouping key, so case and surrounding spaces
            // don't affect the match.
            var key = r.DiscountCode?.Trim().ToUpperInvariant() ?? string.Empty;
            // When no group matches, stats stays the default tuple, so the row shows 0 orders and
            // 0.00 commission.
            ordersByCode.TryGetValue(key, out var stats);
            // Writes into the shared CommissionRow objects held in _allRows. This Select runs
            // before the location and search filters, so every row is updated on each call,
            // including rows that get filtered out.
            r.OrderCount       = stats.Count;
            r.TotalCommission  = stats.Commission;
            return r;
        });

        // 4. Location filters
        if (_filterStateId != 0) filtered = filtered.Where(r => r.StateId == _filterStateId);
        // Compares the row's DistrictId, so rows with no district drop out whenever a district is
        // chosen; the state filter just above works the same way.
        if (_filterDistrictId != 0) filtered = filtered.Where(r => r.DistrictId == _filterDistrictId);

        // 5. Search filter
        if (!string.IsNullOrWhiteSpace(_searchText))
        {
            // Case-insensitive substring match on name, email and discount code; phone and
            // location are not searched.
            var term = _searchText.Trim().ToLowerInvariant();
            filtered = filtered.Where(r =>
                r.Name.ToLowerInvariant().Contains(term) ||
                r.Email.ToLowerInvariant().Contains(term) ||
                (r.DiscountCode != null && r.DiscountCode.ToLowerInvariant().Contains(term)));
        }

        // Highest commission first, ties ordered by name. ToList runs the deferred pipeline here,
        // which is also when the row updates in step 3 happen.
        _filteredRows = filtered.OrderByDescending(r => r.TotalCommission).ThenBy(r => r.Name).ToList();

        // 23 rows at 10 per page gives ceil(2.3) = 3 pages; 0 rows gives Max(1, 0) = 1.
        _totalPages  = Math.Max(1, (int)Math.Ceiling(_filteredRows.Count / (double)_pageSize));
        // Any filter change lands on page 1, so the current page can't exceed the new page count.
        _currentPage = 1;
        RefreshPage();
    }

    /// <summary>
    /// Page 3 at size 10 skips 20 rows and takes 10; the last page may return fewer.
    /// </summary>
    private void RefreshPage() =>
        _pagedRows = _filteredRows.Skip((_currentPage - 1) * _pageSize).Take(_pageSize).ToList();

    /// <summary>
    /// Returns every filter and the page size to their defaults and restores the full district
    /// list, then rebuilds through ApplyFilters.
    /// </summary>
    private void ResetFilters()
    {
        _fromDate          = null;
        _toDate            = null;
        _filterStateId     = 0;
        _filterDistrictId  = 0;
        _filteredDistricts = _districts;
        _searchText        = string.Empty;
        _pageSize          = 10;
        ApplyFilters();
    }

    /// <summary>
    /// The guards keep _currentPage within 1 to _totalPages, matching the disabled state of the
    /// Prev and Next buttons.
    /// </summary>
    private void PrevPage() { if (_currentPage > 1)          { _currentPage--; RefreshPage(); } }
    private void NextPage() { if (_currentPage < _totalPages) { _currentPage++; RefreshPage(); } }
    /// <summary>
    /// Doesn't clamp; it is only called from the rendered window of page buttons, which lies within
    /// 1 to _totalPages.
    /// </summary>
    private void GoToPage(int p) { _currentPage = p; RefreshPage(); }

    // ── Report actions ────────────────────────────────────────────────────────

    private async Task PrintReportAsync() =>
        await JS.InvokeVoidAsync("reportInterop.printSection", "Employee Commission", $"#{ReportContainerId}");

    /// <summary>
    /// Sends the filtered rows of every page, not just the visible one, to the browser download
    /// function under ReportFileName.
    /// </summary>
    private async Task ExportCsvAsync() =>
        await JS.InvokeVoidAsync("reportInterop.downloadCsv", ReportFileName, BuildCsvRows());

    /// <summary>
    /// Builds a header row, then one string array per filtered row in the same column order. Coin
    /// Balance, which the table doesn't show, is included, nulls become "-" and amounts use N2.
    /// </summary>
    private List<string[]> BuildCsvRows()
    {
        var rows = new List<string[]> { new[] { "Name", "Email", "Phone", "State", "District", "Discount Code", "Orders", "Commission", "Coin Balance", "Joined" } };
        foreach (var r in _filteredRows)
            rows.Add(new[]
            {
                r.Name, r.Email, r.PhoneNo,
                r.StateName    ?? "-",
                r.DistrictName ?? "-",
                r.DiscountCode ?? "-",
                r.OrderCount.ToString(),
                r.TotalCommission.ToString("N2"),
                r.CoinBalance.ToString("N2"),
                r.JoiningDate.ToString("dd MMM yyyy")
            });
        return rows;
    }

    // ── Payout ────────────────────────────────────────────────────────────────

    private async Task InitiatePayout()
    {
        // Eligibility is read fresh from the repository rather than from the cached rows: active,
        // positive balance and not flagged as processing. No page filter applies, so every
        // eligible employee is paid.
        var careers = (await CareerRepo.FindAsync(c => c.IsActive && c.CoinBalance > 0 && !c.IsPayoutProcessing)).ToList();
        // With nothing to pay, returns before touching the processing flag or the message.
        if (!careers.Any()) return;

        _isProcessing = true;
        _errorMessage = string.Empty;
        int successCount = 0;
        int failCount = 0;
        // Renders right away so the button shows disabled and "Processing..." before the awaits
        // begin.
        StateHasChanged();

        // Use SemaphoreSlim to process 5 employees simultaneously
        using var semaphore = new SemaphoreSlim(5);

        // One task per career. Select is deferred, so the tasks start when Task.WhenAll enumerates
        // them, and the semaphore lets at most five past WaitAsync at once.
        var tasks = careers.Select(async career =>
        {
            await semaphore.WaitAsync();
            try
            {
                // Lock the record
                career.IsPayoutProcessing = true;
                // Persisting the flag first means a later InitiatePayout query excludes this
                // career while its payout is in flight.
                await CareerRepo.UpdateAsync(career);

                // Captured before any external call; this amount is both paid and logged.
                var amountToPay = career.CoinBalance;

                // The contact and fund account are created once and saved, so later payouts reuse
                // the stored ids and skip these calls.
                if (string.IsNullOrEmpty(career.RazorpayContactId))
                {
                    career.RazorpayContactId = await PaymentService.CreateContactAsync(career);
                    await CareerRepo.UpdateAsync(career);
                }
                if (string.IsNullOrEmpty(career.RazorpayFundAccountId))
                {
                    career.RazorpayFundAccountId = await PaymentService.EnsureFundAccountAsync(career, career.RazorpayContactId);
                    await CareerRepo.UpdateAsync(career);
                }

                // Reference built from the career id and the UTC time to the second; career 42
                // gives "COMM-42-" followed by the timestamp digits.
                string transactionId = $"COMM-{career.Id}-{DateTime.UtcNow:yyyyMMddHHmmss}";
                string razorpayPayoutId = await PaymentService.ProcessPayoutAsync(career, amountToPay, transactionId);

                // The balance is zeroed and the flag cleared only after the payout call returns;
                // if that call throws, control moves to catch and the balance is kept.
                career.CoinBalance = 0;
                career.IsPayoutProcessing = false;
                await CareerRepo.UpdateAsync(career);

                // The amount is negative to record money leaving the balance, and TranCode holds
                // the id returned by the payout service.
                await LedgerLogRepository.AddAsync(new LedgerLog
                {
                    TranCode = razorpayPayoutId,
                    TranType = "Payout",
                    TranDate = DateTime.UtcNow,
                    Amount = -amountToPay,
                    Narration = "Commission payout via RazorpayX",
                    ApplicationUserId = career.ApplicationUserId
                });

                // Interlocked keeps the counter increments atomic while several tasks are in
                // flight.
                Interlocked.Increment(ref successCount);
            }
            catch (Exception ex)
            {
                // Release lock on failure; a release that fails too is reported, not thrown
                career.IsPayoutProcessing = false;
                // The inner try stops a failed release from escaping the catch block, so the task
                // still completes and finally returns its semaphore slot.
                try { await CareerRepo.UpdateAsync(career); }
                catch (Exception releaseError) { _errorMessage += $"Lock not released for {career.Name}: {releaseError.Message}\n"; }
                // Ends with a newline so several failures list one per line in the pre-wrap
                // message box.
                _errorMessage += $"Failed for {career.Name}: {ex.Message}\n";
                Interlocked.Increment(ref failCount);
            }
            finally
            {
                // In finally so a slot is returned on success and failure alike; a slot never
                // returned would leave the remaining tasks waiting.
                semaphore.Release();
            }
        });

        // Wait for all parallel batch tasks to complete
        await Task.WhenAll(tasks);

        // Refresh rows and state
        foreach (var r in _allRows)
        {
            // Copies balances from the career objects just processed into the cached rows; rows
            // for careers outside this run keep their values.
            var c = careers.FirstOrDefault(x => x.Id == r.CareerId);
            if (c != null) r.CoinBalance = c.CoinBalance;
        }
        // Rebuilds filtered rows and totals so the cards and the pay button reflect the new
        // balances; this also returns to page 1.
        ApplyFilters();
        _isProcessing = false;

        // The success text replaces the message only when nothing failed; after any failure the
        // accumulated lines stay.
        if (failCount == 0 && successCount > 0)
        {
            _errorMessage = $"Successfully processed payouts for {successCount} employees.";
        }

        // Renders the final state after the last change to the flag and message.
        StateHasChanged();
    }

    /// <summary>
    /// Releases the object reference created in OnInitializedAsync.
    /// </summary>
    public void Dispose() => _dotNetRef?.Dispose();
}
