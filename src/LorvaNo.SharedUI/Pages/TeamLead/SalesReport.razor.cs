/*
 * Builds a team-lead sales report page by writing the render tree by hand. The page has a header
 * with print, CSV and back actions, four total cards, date presets and filter inputs, a paged
 * table of per-employee rows with a totals footer, and a pager. On first load it fetches products,
 * then location options, then the report. Every filter change writes its field and calls
 * LoadReport, which fetches rows and totals from the portal service, fills empty option lists from
 * the rows, and returns to page 1. Paging and page-size changes only re-slice the rows already
 * held, through RefreshPage, without a new request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Services;
using LorvaNo.SharedUI.Layout;

namespace LorvaNo.SharedUI.Pages.TeamLead
{
    /// <summary>
    /// Users in either the TeamLead or the Admin role may open this page, which routes under the
    /// team-lead layout.
    /// </summary>
    [Authorize(Roles = "TeamLead,Admin")]
    [Layout(typeof(TeamLeadLayout))]
    [Route("/teamlead/sales-report")]
    public class SalesReport : ComponentBase
    {
        /// <summary>
        /// Starts true so the first render shows the spinner. LoadReport sets it false and nothing
        /// sets it back, so later reloads keep the cards, filters and table on screen.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Request counter for LoadReport. Each call takes the next number before awaiting and
        /// drops its result if a newer call has started since. For example, typing two characters
        /// starts loads 1 and 2; when load 1 finishes, the counter reads 2, so load 1 returns
        /// without touching any state.
        /// </summary>
        private int _latestLoad;
        private List<Product> _products = new();
        
        /// <summary>
        /// District and constituency dropdown contents. They are filled from the constituency
        /// details when that call returns data, otherwise from the first report rows.
        /// </summary>
        private List<DistrictOption> _districtOptions = new();
        private List<ConstituencyOption> _constituencyOptions = new();
        /// <summary>
        /// Full constituency list with district ids, kept so UpdateConstituencyOptions can narrow
        /// the constituency dropdown to one district without another request.
        /// </summary>
        private List<TeamLeadConstituencyDetailDto> _allConstituencyDetails = new();
        
        /// <summary>
        /// Every row for the current filters. Totals text, the pager range and CSV export use this
        /// list, while the table body shows only _pagedRows, the slice for _currentPage.
        /// </summary>
        private List<TeamLeadSalesReportRowDto> _allRows = new();
        private List<TeamLeadSalesReportRowDto> _pagedRows = new();

        /// <summary>
        /// Preset key sent to the service. It starts as "all" and is set to null once a date is
        /// typed in by hand, so the explicit From and To dates apply.
        /// </summary>
        private string? _selectedPreset = "all";
        private DateTime? _fromDate;
        private DateTime? _toDate;
        
        /// <summary>
        /// Null means no filter on that field. The "All" option posts "0", and the change handlers
        /// turn it into null.
        /// </summary>
        private int? _selectedProductId;
        private int? _selectedDistrictId;
        private int? _selectedConstituencyId;
        private string? _searchText = string.Empty;

        /// <summary>
        /// Totals are copied from the service report rather than summed from the rows here, and
        /// they cover all rows, not just the visible page.
        /// </summary>
        private int _totalQuantity;
        private decimal _totalEarnedCoins;
        private decimal _totalSpendCoins;
        private decimal _totalBalanceCoins;

        /// <summary>
        /// One-based page number. LoadReport resets it to 1 and RefreshPage keeps _totalPages at
        /// least 1.
        /// </summary>
        private int _currentPage = 1;
        private int _pageSize = 25;
        private int _totalPages = 1;

        /// <summary>
        /// Used as the container element id and, with a "#" prefix, as the CSS selector handed to
        /// the print script, so the two must stay equal.
        /// </summary>
        private const string ReportContainerId = "teamlead-sales-report-container";

        private const string ThStyle = "padding: 0.85rem 0.85rem; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.75rem; letter-spacing: 0.6px; white-space: nowrap;";
        /// <summary>
        /// These style strings are concatenated with extra declarations at the call sites, which is
        /// why they end with a semicolon.
        /// </summary>
        private const string TdStyle = "padding: 0.75rem 0.85rem; font-size: 0.85rem;";

        private const string LabelStyle = "font-size: 0.75rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 0.5px; font-weight: 600;";
        private const string InputStyle = "padding: 0.45rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";

        /// <summary>
        /// Column order must match the cell order in RenderTable and the CSV header in
        /// BuildCsvRows. The six left columns are also what the footer label spans with colspan 6.
        /// </summary>
        private static readonly string[] LeftHeaders = { "SL", "State", "District", "Assembly", "Allotted Employee Name", "Phone number" };
        private static readonly string[] RightHeaders = { "Quantity", "Earned Total Coin Discount", "Spend coin discount", "Balance Coin Discount" };
        /// <summary>
        /// Choices for the rows-per-page select. The default of 25 is among them, so the select
        /// shows it as selected on first render.
        /// </summary>
        private static readonly int[] PageSizes = { 10, 25, 50, 100 };

        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private IRepository<Product> ProductRepository { get; set; } = default!;
        [Inject] private ITeamLeadPortalService PortalService { get; set; } = default!;

        /// <summary>
        /// Each render helper is wrapped in its own region, so helpers can restart their sequence
        /// numbers at 0 without clashing with the caller's numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TeamLead - Sales Report")));
            builder.CloseComponent();

            // The print action targets this element by id, so everything inside it, header
            // included, forms the printable section.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", ReportContainerId);
            builder.AddAttribute(5, "class", "animate-fade-in");
            builder.AddAttribute(6, "style", "max-width: 1400px; margin: 0 auto;");

            builder.OpenRegion(7);
            RenderHeader(builder);
            builder.CloseRegion();

            // While the first load runs, the summary cards, filters and table are all replaced by the
            // spinner. Only the header stays rendered.
            if (_isLoading)
            {
                builder.AddMarkupContent(8, "<div style=\"padding: 3rem; text-align: center; color: var(--text-muted);\"><div class=\"spinner-border text-primary mb-2\" role=\"status\"></div>\n            <div>Loading sales report data...</div></div>");
            }
            else
            {
                builder.OpenRegion(9);
                RenderSummaryCards(builder);
                builder.CloseRegion();

                builder.OpenRegion(10);
                RenderFilters(builder);
                builder.CloseRegion();

                // LoadReport and page-size changes always go back to page 1, and page buttons only
                // reach existing pages, so an empty slice here means no rows matched at all. The
                // pager is therefore shown only when there is data.
                if (!_pagedRows.Any())
                {
                    builder.AddMarkupContent(11, "<div style=\"background: rgba(255,255,255,0.03); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 3rem; text-align: center; color: var(--text-muted);\">\n                No sales records found matching the selected filters for your allotted constituencies.\n            </div>");
                }
                else
                {
                    builder.OpenRegion(12);
                    RenderTable(builder);
                    builder.CloseRegion();

                    builder.OpenRegion(13);
                    RenderPager(builder);
                    builder.CloseRegion();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Header with the title text and the Print, Export CSV and back-to-dashboard actions.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1rem; margin-bottom: 2rem;");
            builder.AddMarkupContent(2, "<div><h2 style=\"margin: 0; margin-bottom: 0.25rem; font-weight: 700;\">Sales Report</h2>\n            <p style=\"color: var(--text-muted, #9ca3af); margin: 0; font-size: 0.9rem;\">\n                Sales performance, coin discounts earned, spend, and balances for allotted employees across your constituencies.\n            </p></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "report-actions");
            builder.AddAttribute(5, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");

            builder.OpenElement(6, "button");
            // Print hands the report container to the browser-side print helper; see
            // PrintReportAsync.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
            builder.AddAttribute(8, "class", "btn");
            builder.AddAttribute(9, "style", "padding: 0.5rem 1rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px;");
            builder.AddMarkupContent(10, "<i class=\"bi bi-printer me-1\"></i> Print");
            builder.CloseElement();

            builder.OpenElement(11, "button");
            // Export builds the CSV from every filtered row, not only the visible page; see
            // ExportToCsv.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToCsv));
            builder.AddAttribute(13, "class", "btn btn-success");
            builder.AddAttribute(14, "style", "padding: 0.5rem 1rem; border-radius: 8px; font-weight: 600;");
            builder.AddMarkupContent(15, "<i class=\"bi bi-file-earmark-spreadsheet me-1\"></i> Export CSV");
            builder.CloseElement();

            builder.AddMarkupContent(16, "<a href=\"teamlead/dashboard\" class=\"btn btn-secondary\" style=\"padding: 0.5rem 1rem; border-radius: 8px;\">\n                Back to Dashboard\n            </a>");

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Four total cards. The quantity card's note counts _allRows, so it reports employees
        /// across all pages.
        /// </summary>
        private void RenderSummaryCards(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(220px, 1fr)); gap: 1.25rem; margin-bottom: 1.75rem;");

            RenderSummaryCard(builder, 2, "59, 130, 246", "#60a5fa", "📦 Total Quantity", "white",
                _totalQuantity.ToString(), $"Orders sold across {_allRows.Count} employee(s)");
            // "N2" formats with two decimals and the current culture's group separator, for
            // example 1234.5 becomes "1,234.50" under an English culture, then the rupee sign is
            // prefixed.
            RenderSummaryCard(builder, 3, "16, 185, 129", "#34d399", "💰 Earned Total Coin Discount", "#6ee7b7",
                "₹" + _totalEarnedCoins.ToString("N2"), "Total commission / coins earned");
            RenderSummaryCard(builder, 4, "245, 158, 11", "#fbbf24", "🏷\uFE0F Spend Coin Discount", "#fde68a",
                "₹" + _totalSpendCoins.ToString("N2"), "Coins redeemed by customers");
            RenderSummaryCard(builder, 5, "139, 92, 246", "#a78bfa", "🪙 Balance Coin Discount", "#ddd6fe",
                "₹" + _totalBalanceCoins.ToString("N2"), "Current aggregate coin balance");

            builder.CloseElement();
        }

        /// <summary>
        /// The rgb argument is a bare "r, g, b" triplet, placed into rgba() with different alphas
        /// for the gradient and the border. The whole card sits in a region opened at the given
        /// sequence.
        /// </summary>
        private static void RenderSummaryCard(RenderTreeBuilder builder, int sequence, string rgb, string labelColor, string label, string valueColor, string value, string note)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", $"background: linear-gradient(135deg, rgba({rgb}, 0.15), rgba({rgb}, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba({rgb}, 0.3);");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", $"font-size: 0.75rem; color: {labelColor}; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem; font-weight: 700;");
            builder.AddContent(4, label);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", $"font-size: 1.8rem; font-weight: 700; color: {valueColor};");
            builder.AddContent(7, value);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "font-size: 0.75rem; color: var(--text-muted); margin-top: 0.25rem;");
            builder.AddContent(10, note);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Filter panel. Every control here triggers a fresh LoadReport except Reset, which clears
        /// all filters first and then loads.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "background: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: flex; gap: 0.5rem; flex-wrap: wrap; margin-bottom: 1rem; align-items: center; border-bottom: 1px solid rgba(255, 255, 255, 0.05); padding-bottom: 0.75rem;");
            builder.AddMarkupContent(4, "<span style=\"color: var(--text-muted, #9ca3af); font-size: 0.82rem; font-weight: 600; margin-right: 0.5rem;\"><i class=\"bi bi-funnel-fill me-1\" style=\"color: #60a5fa;\"></i> Date Quick Filters:\n                </span>");
            RenderPresetButton(builder, 5, "today", "Today", _selectedPreset == "today");
            RenderPresetButton(builder, 6, "week", "This Week", _selectedPreset == "week");
            RenderPresetButton(builder, 7, "month", "This Month", _selectedPreset == "month");
            RenderPresetButton(builder, 8, "year", "This Year", _selectedPreset == "year");
            // The All Time button shows as active both for "all" and for a null or empty preset,
            // which is the state after a date is typed in by hand.
            RenderPresetButton(builder, 9, "all", "All Time", string.IsNullOrEmpty(_selectedPreset) || _selectedPreset == "all");
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

            // The lambda writes the parsed date back into the matching field, so one helper serves
            // both the From and To inputs.
            RenderDateInput(builder, 12, "From Date", _fromDate, value => _fromDate = value);
            RenderDateInput(builder, 13, "To Date", _toDate, value => _toDate = value);

            // GetValueOrDefault turns a null selection into 0, which matches the value of the "All
            // Products" option, so the select shows "All" when no filter is set.
            RenderSelect(builder, 14, "Product", "170px", _selectedProductId.GetValueOrDefault(), "All Products",
                _products.Select(p => (p.Id, p.Name)).ToList(),
                EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
                {
                    // Text that is not a number, or that parses to 0 or less, becomes null,
                    // meaning no product filter. For example "0" gives null and "12" gives 12.
                    _selectedProductId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
                    await LoadReport();
                }));

            // District changes go through OnDistrictChanged so the constituency list is narrowed
            // before the reload.
            RenderSelect(builder, 15, "District", "170px", _selectedDistrictId.GetValueOrDefault(), "All Districts",
                _districtOptions.Select(d => (d.Id, d.Name)).ToList(),
                EventCallback.Factory.Create<ChangeEventArgs>(this, OnDistrictChanged));

            RenderSelect(builder, 16, "Assembly Constituency", "190px", _selectedConstituencyId.GetValueOrDefault(), "All Constituencies",
                _constituencyOptions.Select(c => (c.Id, c.Name)).ToList(),
                EventCallback.Factory.Create<ChangeEventArgs>(this, OnConstituencyChanged));

            // Built inline rather than through a helper. OpenField uses sequences 0 to 4 and
            // leaves its wrapper open, so the input continues at 5 and the extra CloseElement
            // closes that wrapper.
            builder.OpenRegion(17);
            OpenField(builder, "Search");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "placeholder", "Employee, Phone, Constituency...");
            builder.AddAttribute(8, "value", _searchText);
            // Every keystroke sends a full report request; the filter panel stays while it runs.
            builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                _searchText = e.Value?.ToString() ?? string.Empty;
                await LoadReport();
            }));
            builder.AddAttribute(10, "style", InputStyle + " min-width: 200px;");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "btn");
            // Reset also restores the page size to 25; see ResetFilters.
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
            builder.AddAttribute(21, "style", "padding: 0.45rem 1.25rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px; align-self: flex-end;");
            builder.AddContent(22, "Reset");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Each call captures its own preset string in the click lambda, so every button sets only
        /// its own range.
        /// </summary>
        private void RenderPresetButton(RenderTreeBuilder builder, int sequence, string preset, string text, bool active)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-sm " + (active ? "btn-warning" : "btn-outline-secondary"));
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDatePreset(preset)));
            builder.AddAttribute(4, "style", "border-radius: 6px; font-size: 0.78rem; padding: 0.25rem 0.75rem;");
            builder.AddContent(5, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens the field wrapper and label but leaves the wrapper div open. The caller must add
        /// its input from sequence 5 on and then close the wrapper itself.
        /// </summary>
        private static void OpenField(RenderTreeBuilder builder, string label)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; flex-direction: column; gap: 0.4rem;");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "style", LabelStyle);
            builder.AddContent(4, label);
            builder.CloseElement();
        }

        /// <summary>
        /// Date field helper. It shows the value in the yyyy-MM-dd form that an HTML date input
        /// expects.
        /// </summary>
        private void RenderDateInput(RenderTreeBuilder builder, int sequence, string label, DateTime? value, Action<DateTime?> assign)
        {
            builder.OpenRegion(sequence);
            OpenField(builder, label);
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "date");
            builder.AddAttribute(7, "value", value?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
            {
                // A cleared input sends an empty string, which fails to parse and sets the bound
                // to null. Clearing the preset then makes the service use the explicit dates.
                assign(DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null);
                _selectedPreset = null;
                await LoadReport();
            }));
            builder.AddAttribute(9, "style", InputStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared dropdown builder. The first option always has value "0" and shows the option
        /// count, for example "All Districts (5)". The select's value attribute picks the matching
        /// option.
        /// </summary>
        private static void RenderSelect(RenderTreeBuilder builder, int sequence, string label, string minWidth, int selectedId, string allText,
            List<(int Id, string Name)> options, EventCallback<ChangeEventArgs> onChange)
        {
            builder.OpenRegion(sequence);
            OpenField(builder, label);
            builder.OpenElement(5, "select");
            builder.AddAttribute(6, "value", selectedId);
            builder.AddAttribute(7, "onchange", onChange);
            builder.AddAttribute(8, "style", InputStyle + " min-width: " + minWidth + ";");

            builder.OpenElement(9, "option");
            builder.AddAttribute(10, "value", "0");
            builder.AddContent(11, $"{allText} ({options.Count})");
            builder.CloseElement();

            // The loop reuses the same sequence numbers for each option, which the diff accepts
            // for repeated content produced by a loop.
            foreach (var option in options)
            {
                builder.OpenElement(12, "option");
                builder.AddAttribute(13, "value", option.Id);
                builder.AddContent(14, option.Name);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Table of the current page's rows, with the footer showing report-wide totals.
        /// </summary>
        private void RenderTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1); background: rgba(0,0,0,0.2);");
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "style", "width: 100%; border-collapse: collapse; text-align: left; font-size: 0.875rem;");

            builder.OpenElement(4, "thead");
            builder.AddAttribute(5, "style", "background: rgba(255,255,255,0.05); border-bottom: 1px solid rgba(255,255,255,0.1);");
            builder.OpenElement(6, "tr");
            foreach (var header in LeftHeaders)
            {
                AddCell(builder, 7, "th", ThStyle, header);
            }
            foreach (var header in RightHeaders)
            {
                AddCell(builder, 8, "th", ThStyle + "; text-align: right;", header);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "tbody");
            // The SL value comes from each row DTO, not from the row's position, so numbering
            // follows whatever the service assigned, across pages too.
            foreach (var row in _pagedRows)
            {
                builder.OpenElement(10, "tr");
                builder.AddAttribute(11, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");
                builder.AddAttribute(12, "onmouseover", "this.style.background='rgba(255,255,255,0.03)'");
                builder.AddAttribute(13, "onmouseout", "this.style.background='transparent'");
                AddCell(builder, 14, "td", TdStyle + " color: var(--text-muted); font-weight: 500;", row.Sl.ToString());
                AddCell(builder, 15, "td", TdStyle + " color: #e5e7eb;", row.StateName);
                AddCell(builder, 16, "td", TdStyle + " color: #e5e7eb;", row.DistrictName);
                AddCell(builder, 17, "td", TdStyle + " color: #60a5fa; font-weight: 500;", row.AssemblyConstituencyName);
                AddCell(builder, 18, "td", TdStyle + " font-weight: 600; color: white;", row.EmployeeName);
                AddCell(builder, 19, "td", TdStyle + " color: #a78bfa; font-family: monospace;", row.PhoneNumber);
                // A zero quantity is drawn in the muted color to set idle employees apart.
                AddCell(builder, 20, "td", TdStyle + " text-align: right; font-weight: 700; color: " + (row.Quantity > 0 ? "white" : "var(--text-muted)") + ";", row.Quantity.ToString());
                AddCell(builder, 21, "td", TdStyle + " text-align: right; color: #6ee7b7; font-weight: 600;", "₹" + row.EarnedTotalCoinDiscount.ToString("N2"));
                // Zero or negative spend shows "-" here, while the CSV always writes the number.
                AddCell(builder, 22, "td", TdStyle + " text-align: right; color: #fde68a;", row.SpendCoinDiscount > 0 ? $"₹{row.SpendCoinDiscount:N2}" : "-");
                AddCell(builder, 23, "td", TdStyle + " text-align: right; color: #ddd6fe; font-weight: 600;", "₹" + row.BalanceCoinDiscount.ToString("N2"));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(24, "tfoot");
            builder.AddAttribute(25, "style", "background: rgba(255,255,255,0.06); border-top: 2px solid rgba(255,255,255,0.15); font-weight: 700;");
            builder.OpenElement(26, "tr");
            builder.OpenElement(27, "td");
            // Spans the six left header columns, so the four totals line up under the numeric
            // headers.
            builder.AddAttribute(28, "colspan", "6");
            builder.AddAttribute(29, "style", TdStyle + " color: white; text-transform: uppercase; letter-spacing: 0.5px;");
            builder.AddContent(30, $"Total ({_allRows.Count} Employees)");
            builder.CloseElement();
            AddCell(builder, 31, "td", TdStyle + " text-align: right; color: white; font-size: 0.95rem;", _totalQuantity.ToString());
            AddCell(builder, 32, "td", TdStyle + " text-align: right; color: #34d399; font-size: 0.95rem;", "₹" + _totalEarnedCoins.ToString("N2"));
            AddCell(builder, 33, "td", TdStyle + " text-align: right; color: #fde68a; font-size: 0.95rem;", "₹" + _totalSpendCoins.ToString("N2"));
            AddCell(builder, 34, "td", TdStyle + " text-align: right; color: #ddd6fe; font-size: 0.95rem;", "₹" + _totalBalanceCoins.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one th or td cell in its own region. A null content adds an empty cell.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, string tag, string style, string? content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, tag);
            builder.AddAttribute(1, "style", style);
            builder.AddContent(2, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Pager with a range summary, Prev and Next buttons, up to five numbered buttons and a
        /// rows-per-page select.
        /// </summary>
        private void RenderPager(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; align-items: center; justify-content: space-between; margin-top: 1.25rem; flex-wrap: wrap; gap: 0.75rem;");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "font-size: 0.85rem; color: var(--text-muted);");
            // Range text worked through for page 3, size 25 and 60 rows: start is (3-1)*25+1 = 51
            // and end is min(75, 60) = 60, giving "Showing 51–60 of 60".
            builder.AddContent(4, $"Showing {(_currentPage - 1) * _pageSize + 1}–{Math.Min(_currentPage * _pageSize, _allRows.Count)} of {_allRows.Count} employee(s)");
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "display: flex; gap: 0.4rem; align-items: center;");

            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "btn");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
            builder.AddAttribute(10, "disabled", _currentPage <= 1);
            builder.AddAttribute(11, "style", "padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: " + (_currentPage <= 1 ? "var(--text-muted)" : "white") + ";");
            builder.AddContent(12, "‹ Prev");
            builder.CloseElement();

            // Shows the current page and up to two pages on each side, clipped to 1 and
            // _totalPages. For example page 1 of 10 shows 1 to 3, and page 5 shows 3 to 7.
            for (int page = Math.Max(1, _currentPage - 2); page <= Math.Min(_totalPages, _currentPage + 2); page++)
            {
                // The loop variable is shared across iterations, so the click lambda captures this
                // copy; otherwise every button would use the final value of page.
                var pg = page;
                var isCurrent = _currentPage == pg;
                builder.OpenElement(13, "button");
                builder.AddAttribute(14, "class", "btn");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pg)));
                builder.AddAttribute(16, "style", "padding: 0.4rem 0.75rem; border-radius: 8px; background: " + (isCurrent ? "rgba(59,130,246,0.35)" : "rgba(255,255,255,0.07)") + "; border: 1px solid " + (isCurrent ? "rgba(59,130,246,0.6)" : "rgba(255,255,255,0.12)") + "; color: " + (isCurrent ? "#93c5fd" : "white") + ";");
                builder.AddContent(17, pg);
                builder.CloseElement();
            }

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "btn");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddAttribute(21, "disabled", _currentPage >= _totalPages);
            builder.AddAttribute(22, "style", "padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: " + (_currentPage >= _totalPages ? "var(--text-muted)" : "white") + ";");
            builder.AddContent(23, "Next ›");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "display: flex; align-items: center; gap: 0.5rem; font-size: 0.85rem; color: var(--text-muted);");
            builder.AddContent(26, "Rows per page:");
            builder.OpenElement(27, "select");
            // A value that does not parse keeps the old size. Either way the view returns to page
            // 1 and RefreshPage recomputes the page count from the held rows, with no server
            // request.
            builder.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
            {
                if (int.TryParse(e.Value?.ToString(), out var size))
                {
                    _pageSize = size;
                }
                _currentPage = 1;
                RefreshPage();
            }));
            builder.AddAttribute(29, "style", "padding: 0.3rem 0.5rem; border-radius: 6px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.12); color: white; font-size: 0.85rem;");
            foreach (var size in PageSizes)
            {
                builder.OpenElement(30, "option");
                builder.AddAttribute(31, "value", size.ToString());
                builder.AddAttribute(32, "selected", _pageSize == size);
                builder.AddContent(33, size.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The order matters: products and locations are loaded before the first report, so
        /// LoadReport only falls back to building options from rows when the location calls
        /// returned nothing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var products = await ProductRepository.GetAllAsync();
            _products = products.OrderBy(p => p.Name).ToList();

            await LoadLocationsAsync();
            await LoadReport();
        }

        /// <summary>
        /// Prefers the detailed constituency call with the "all" preset and no filters, deriving
        /// districts from it. If that returns nothing, it falls back to a plain constituency list
        /// that has no district data, so the district dropdown stays empty until LoadReport fills
        /// it. An exception leaves the lists as they were.
        /// </summary>
        private async Task LoadLocationsAsync()
        {
            try
            {
                var detailedReport = await PortalService.GetDetailedConstituenciesAsync("all", null, null, null, null);
                if (detailedReport?.Constituencies != null && detailedReport.Constituencies.Any())
                {
                    _allConstituencyDetails = detailedReport.Constituencies;
                    // Drops entries with no district id or name, keeps the first name seen for
                    // each id, and sorts by name.
                    _districtOptions = _allConstituencyDetails
                        .Where(c => c.DistrictId > 0 && !string.IsNullOrEmpty(c.DistrictName))
                        .Select(c => new DistrictOption(c.DistrictId, c.DistrictName))
                        .DistinctBy(d => d.Id)
                        .OrderBy(d => d.Name)
                        .ToList();
                    UpdateConstituencyOptions();
                }
                else
                {
                    var allocatedConstituencies = await PortalService.GetConstituenciesAsync(null, null, null);
                    if (allocatedConstituencies != null && allocatedConstituencies.Any())
                    {
                        _constituencyOptions = allocatedConstituencies
                            .Select(c => new ConstituencyOption(c.Id, c.ConstituencyName))
                            .DistinctBy(c => c.Id)
                            .OrderBy(c => c.Name)
                            .ToList();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the constituency dropdown for the selected district, or for all districts when
        /// none is selected, and drops a selected constituency that is no longer listed.
        /// </summary>
        private void UpdateConstituencyOptions()
        {
            if (_selectedDistrictId.HasValue && _selectedDistrictId.Value > 0)
            {
                _constituencyOptions = _allConstituencyDetails
                    .Where(c => c.DistrictId == _selectedDistrictId.Value)
                    .Select(c => new ConstituencyOption(c.Id, c.Name))
                    .DistinctBy(c => c.Id)
                    .OrderBy(c => c.Name)
                    .ToList();
            }
            else
            {
                // The list is built from _allConstituencyDetails. When that is empty because the
                // fallback path in LoadLocationsAsync ran, the list ends up empty and LoadReport
                // refills it from the returned rows.
                _constituencyOptions = _allConstituencyDetails
                    .Select(c => new ConstituencyOption(c.Id, c.Name))
                    .DistinctBy(c => c.Id)
                    .OrderBy(c => c.Name)
                    .ToList();
            }

            // For example, with constituency 7 from district B selected, choosing district A
            // removes 7 from the list, so the selection is cleared before LoadReport sends the
            // filters.
            if (_selectedConstituencyId.HasValue)
            {
                var exists = _constituencyOptions.Any(c => c.Id == _selectedConstituencyId.Value);
                if (!exists)
                {
                    _selectedConstituencyId = null;
                }
            }
        }

        /// <summary>
        /// Sets the From and To dates for a quick preset, then reloads. Dates come from UtcNow, so
        /// "today" follows the UTC calendar day, and To is today's date at midnight.
        /// </summary>
        private async Task SetDatePreset(string preset)
        {
            _selectedPreset = preset;
            var now = DateTime.UtcNow;
            
            switch (preset.ToLower())
            {
                case "today":
                    _fromDate = now.Date;
                    _toDate = now.Date;
                    break;
                case "week":
                    // Days since Monday. For Sunday (0) this is (7 + 0 - 1) % 7 = 6, so the range
                    // starts six days earlier; for Wednesday (3) it is 2.
                    int diff = (7 + (now.DayOfWeek - DayOfWeek.Monday)) % 7;
                    _fromDate = now.Date.AddDays(-diff);
                    _toDate = now.Date;
                    break;
                case "month":
                    _fromDate = new DateTime(now.Year, now.Month, 1);
                    _toDate = now.Date;
                    break;
                case "year":
                    _fromDate = new DateTime(now.Year, 1, 1);
                    _toDate = now.Date;
                    break;
                // "all" and any unknown key clear both dates.
                case "all":
                default:
                    _fromDate = null;
                    _toDate = null;
                    break;
            }

            await LoadReport();
        }

        /// <summary>
        /// Fetches the report for the current filters and replaces the rows, totals and paging
        /// state.
        /// </summary>
        private async Task LoadReport()
        {
            // Reloads keep the filter panel on screen. Only the latest request's report is shown.
            var load = ++_latestLoad;

            var report = await PortalService.GetSalesReportAsync(
                _selectedPreset,
                _fromDate,
                _toDate,
                _selectedProductId,
                _selectedDistrictId,
                _selectedConstituencyId,
                _searchText);
            // A newer LoadReport started while this one waited, so its result wins and this one is
            // discarded.
            if (load != _latestLoad) return;

            if (report != null)
            {
                _totalQuantity = report.TotalQuantity;
                _totalEarnedCoins = report.TotalEarnedCoins;
                _totalSpendCoins = report.TotalSpendCoins;
                _totalBalanceCoins = report.TotalBalanceCoins;
                // A missing row list is treated as empty, so the counts and paging below never see
                // null.
                _allRows = report.Rows ?? new List<TeamLeadSalesReportRowDto>();

                // Fallback district list, built only while the list is empty, so it reflects the
                // first report that returned rows, with whatever filters applied then.
                if (!_districtOptions.Any() && _allRows.Any())
                {
                    _districtOptions = _allRows
                        .Where(r => r.DistrictId.HasValue && r.DistrictId.Value > 0 && !string.IsNullOrEmpty(r.DistrictName))
                        .Select(r => new DistrictOption(r.DistrictId!.Value, r.DistrictName))
                        .DistinctBy(d => d.Id)
                        .OrderBy(d => d.Name)
                        .ToList();
                }

                // Same fallback for constituencies, which covers the case where the detailed call
                // returned nothing and UpdateConstituencyOptions left the list empty.
                if (!_constituencyOptions.Any() && _allRows.Any())
                {
                    _constituencyOptions = _allRows
                        .Where(r => r.AssemblyConstituencyId.HasValue && r.AssemblyConstituencyId.Value > 0 && !string.IsNullOrEmpty(r.AssemblyConstituencyName))
                        .Select(r => new ConstituencyOption(r.AssemblyConstituencyId!.Value, r.AssemblyConstituencyName))
                        .DistinctBy(c => c.Id)
                        .OrderBy(c => c.Name)
                        .ToList();
                }
            }
            else
            {
                // A null report shows an empty table with zero totals.
                _allRows = new List<TeamLeadSalesReportRowDto>();
                _totalQuantity = 0;
                _totalEarnedCoins = 0;
                _totalSpendCoins = 0;
                _totalBalanceCoins = 0;
            }

            // For example, 60 rows at 25 per page gives ceil(2.4) = 3 pages, and 0 rows still
            // gives 1 page.
            _totalPages = Math.Max(1, (int)Math.Ceiling((double)_allRows.Count / _pageSize));
            // Every reload returns to the first page, since the previous page number may not exist
            // in the new result.
            _currentPage = 1;
            RefreshPage();

            _isLoading = false;
        }

        /// <summary>
        /// Narrows the constituency list before the reload, so a constituency outside the new
        /// district is cleared and not sent as a filter.
        /// </summary>
        private async Task OnDistrictChanged(ChangeEventArgs e)
        {
            _selectedDistrictId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
            UpdateConstituencyOptions();
            await LoadReport();
        }

        private async Task OnConstituencyChanged(ChangeEventArgs e)
        {
            _selectedConstituencyId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
            await LoadReport();
        }

        /// <summary>
        /// Slices the held rows for the current page. For example, page 3 at size 25 skips 50 and
        /// takes the next 25, or fewer on the last page.
        /// </summary>
        private void RefreshPage()
        {
            _totalPages = Math.Max(1, (int)Math.Ceiling((double)_allRows.Count / _pageSize));
            _pagedRows = _allRows.Skip((_currentPage - 1) * _pageSize).Take(_pageSize).ToList();
        }

        /// <summary>
        /// Clears every filter and restores the default page size. UpdateConstituencyOptions runs
        /// before the reload so the constituency list is back to every district.
        /// </summary>
        private async Task ResetFilters()
        {
            _selectedPreset = "all";
            _fromDate = null;
            _toDate = null;
            _selectedProductId = null;
            _selectedDistrictId = null;
            _selectedConstituencyId = null;
            _searchText = string.Empty;
            _pageSize = 25;
            UpdateConstituencyOptions();
            await LoadReport();
        }

        /// <summary>
        /// Prev and Next only move within 1 to _totalPages and re-slice locally.
        /// </summary>
        private void PrevPage()
        {
            if (_currentPage > 1)
            {
                _currentPage--;
                RefreshPage();
            }
        }

        private void NextPage()
        {
            if (_currentPage < _totalPages)
            {
                _currentPage++;
                RefreshPage();
            }
        }

        /// <summary>
        /// Called from the numbered pager buttons, which only offer pages 1 to _totalPages.
        /// </summary>
        private void GoToPage(int p)
        {
            _currentPage = p;
            RefreshPage();
        }

        /// <summary>
        /// Calls the browser function reportInterop.printSection with a title and the container's
        /// CSS selector.
        /// </summary>
        private async Task PrintReportAsync()
        {
            await JS.InvokeVoidAsync("reportInterop.printSection",
                "TeamLead Sales Report",
                $"#{ReportContainerId}");
        }

        /// <summary>
        /// Sends the CSV rows to reportInterop.downloadCsv under a fixed file name. Any exception
        /// from building or sending them is shown to the user as an alert with its message.
        /// </summary>
        private async Task ExportToCsv()
        {
            try
            {
                var csvRows = BuildCsvRows();
                await JS.InvokeVoidAsync("reportInterop.downloadCsv",
                    "TeamLead_Sales_Report.csv",
                    csvRows);
            }
            catch (Exception ex)
            {
                await ServiceHelper.ShowAlert(ex.Message, JS);
            }
        }

        /// <summary>
        /// Header row first, then one string array per filtered row across all pages, in the same
        /// column order as the table. Amounts use "N2" with the culture's group separators, and
        /// spend is always written as a number.
        /// </summary>
        private List<string[]> BuildCsvRows()
        {
            var rows = new List<string[]>
            {
                new[] 
                { 
                    "SL", 
                    "State", 
                    "District", 
                    "Assembly", 
                    "Allotted Employee Name", 
                    "Phone number",
                    "Quantity",
                    "Earned Total Coin Discount",
                    "Spend coin discount",
                    "Balance Coin Discount"
                }
            };

            foreach (var row in _allRows)
            {
                rows.Add(new[]
                {
                    row.Sl.ToString(),
                    row.StateName,
                    row.DistrictName,
                    row.AssemblyConstituencyName,
                    row.EmployeeName,
                    row.PhoneNumber,
                    row.Quantity.ToString(),
                    row.EarnedTotalCoinDiscount.ToString("N2"),
                    row.SpendCoinDiscount.ToString("N2"),
                    row.BalanceCoinDiscount.ToString("N2")
                });
            }

            return rows;
        }

        /// <summary>
        /// Option records for the dropdowns. The lists are deduplicated with DistinctBy on Id, so a
        /// repeated id with a different name keeps its first name.
        /// </summary>
        public record DistrictOption(int Id, string Name);
        public record ConstituencyOption(int Id, string Name);
    }
}
