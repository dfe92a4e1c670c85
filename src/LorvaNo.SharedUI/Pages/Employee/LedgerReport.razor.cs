/*
 * Renders an employee ledger page as a hand-built Blazor render tree: summary cards for total
 * credit, total debit and coin balance, a filter bar, and a numbered transaction table. All data
 * comes from one call, IEmployeePortalService.GetFullLedgerReportAsync, which LoadData makes with
 * the current from-date, to-date and type filter. LoadData runs once at initialization and again
 * after every filter change or reset, so the filter fields are the state that each fetch and each
 * render read. While a fetch is pending, or after one returns null, a status message replaces the
 * cards, filters and table. A Print button opens the browser's print dialog through JS interop.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Employee
{
    [Authorize(Roles = "Employee,Admin")]
    [Layout(typeof(EmployeeLayout))]
    [Route("/employee/ledger")]
    public class LedgerReport : ComponentBase
    {
        /// <summary>
        /// Shared by both date inputs and the type select so the three filter controls look alike.
        /// </summary>
        private const string InputStyle = "padding: 0.5rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";
        /// <summary>
        /// Stacks each filter's label above its control; all three filter groups use it.
        /// </summary>
        private const string FilterGroupStyle = "display: flex; flex-direction: column; gap: 0.4rem;";

        /// <summary>
        /// Dependency injection fills both properties before OnInitializedAsync runs; default! only
        /// quiets the nullable warning.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

        /// <summary>
        /// Once a fetch has finished, null here means the service returned no report, and the page
        /// shows the no career record notice instead of any ledger content.
        /// </summary>
        private LedgerReportDto? _report;
        /// <summary>
        /// Starts true because ComponentBase renders once before the first fetch in
        /// OnInitializedAsync finishes, and that render must show the loading text, not the
        /// no-record notice.
        /// </summary>
        private bool _isLoading = true;

        // Filters
        private string _filterType = string.Empty;
        /// <summary>
        /// Null means no bound on that side; together with _filterType these dates are the only
        /// inputs LoadData sends to the service.
        /// </summary>
        private DateTime? _fromDate;
        private DateTime? _toDate;

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position and Blazor diffs by
        /// them, so a new element needs its own numbers. Rows in the loop reuse 98 to 128 on every
        /// pass, which is how repeated content is matched.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text as a RenderFragment, so the title string is written through
            // a nested builder rather than as an attribute.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Ledger Report")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\n\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "animate-fade-in");
            builder.AddAttribute(6, "style", "max-width: 1100px;");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "id", "ledgerReportContainer");

            // Header
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "display: flex; justify-content: space-between; gap: 1rem; align-items: flex-start; flex-wrap: wrap; margin-bottom: 2rem;");
            builder.AddMarkupContent(11, "<div><h2 style=\"margin-bottom: 0.5rem;\">Ledger Report</h2>\n                <p style=\"color: var(--text-muted, #9ca3af); margin-bottom: 0;\">Transaction history for your account</p></div>\n            ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "report-actions");
            builder.AddAttribute(14, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");
            builder.OpenElement(15, "button");
            // Creating the callback with this as receiver makes the component re-render after the
            // handler finishes.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
            builder.AddAttribute(17, "class", "btn btn-outline-light");
            builder.AddMarkupContent(18, "<i class=\"bi bi-printer me-1\"></i>Print\n                ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The three branches exclude each other: while a fetch is pending only the header and
            // loading text render, so the filter bar disappears and cannot be used again until
            // LoadData completes.
            if (_isLoading)
            {
                builder.AddMarkupContent(19, "<p style=\"color: var(--text-muted);\">Loading ledger data...</p>");
            }
            else if (_report == null)
            {
                builder.AddMarkupContent(20, "<div style=\"background: rgba(245,158,11,0.1); color: #f59e0b; border: 1px solid rgba(245,158,11,0.3); border-radius: 8px; padding: 0.75rem 1rem;\">\n                No career record found linked to your account. Please contact your administrator.\n            </div>");
            }
            else
            {
                // Summary cards
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1.25rem; margin-bottom: 2rem;");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "style", "background: linear-gradient(135deg, rgba(16,185,129,0.15), rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
                builder.AddMarkupContent(25, "<div style=\"font-size: 0.8rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">Total Credit</div>\n                    ");
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "style", "font-size: 1.75rem; font-weight: 700; color: #6ee7b7;");
                builder.AddMarkupContent(28, "₹");
                // N2 gives two decimals with group separators, so under an English culture a
                // TotalCredit of 1234.5 shows as ₹1,234.50.
                builder.AddContent(29, _report.TotalCredit.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(30, "\n                ");

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "style", "background: linear-gradient(135deg, rgba(239,68,68,0.15), rgba(239,68,68,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(239,68,68,0.3);");
                builder.AddMarkupContent(33, "<div style=\"font-size: 0.8rem; color: #ef4444; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">Total Debit</div>\n                    ");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "style", "font-size: 1.75rem; font-weight: 700; color: #fca5a5;");
                builder.AddMarkupContent(36, "₹");
                builder.AddContent(37, _report.TotalDebit.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(38, "\n                ");

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "style", "background: linear-gradient(135deg, rgba(250,204,21,0.15), rgba(250,204,21,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(250,204,21,0.3);");
                builder.AddMarkupContent(41, "<div style=\"font-size: 0.8rem; color: #fbbf24; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">🪙 Coin Balance</div>\n                    ");
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "style", "font-size: 1.75rem; font-weight: 700; color: #fde68a;");
                // N0 drops decimals and groups digits, so a balance of 1234 shows as 1,234 with no
                // currency sign.
                builder.AddContent(44, _report.CoinBalance.ToString("N0"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Filter bar
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "style", "background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "style", FilterGroupStyle);
                builder.AddMarkupContent(51, "<label style=\"font-size: 0.8rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;\">From Date</label>\n                        ");
                builder.OpenElement(52, "input");
                builder.AddAttribute(53, "type", "date");
                // Date inputs expect yyyy-MM-dd; a null date gives a null value, which Blazor
                // omits, leaving the input blank.
                builder.AddAttribute(54, "value", _fromDate?.ToString("yyyy-MM-dd"));
                // Each change stores the parsed date and then refetches, so totals and rows
                // reflect the new range once LoadData returns.
                builder.AddAttribute(55, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
                {
                    _fromDate = ParseDate(e);
                    await LoadData();
                }));
                builder.AddAttribute(56, "style", InputStyle);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(57, "\n                    ");

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "style", FilterGroupStyle);
                builder.AddMarkupContent(60, "<label style=\"font-size: 0.8rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;\">To Date</label>\n                        ");
                builder.OpenElement(61, "input");
                builder.AddAttribute(62, "type", "date");
                builder.AddAttribute(63, "value", _toDate?.ToString("yyyy-MM-dd"));
                builder.AddAttribute(64, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
                {
                    _toDate = ParseDate(e);
                    await LoadData();
                }));
                builder.AddAttribute(65, "style", InputStyle);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(66, "\n                    ");

                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "style", FilterGroupStyle);
                builder.AddMarkupContent(69, "<label style=\"font-size: 0.8rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;\">Type</label>\n                        ");
                builder.OpenElement(70, "select");
                // An empty _filterType matches the All option, so both the initial state and a
                // reset show All.
                builder.AddAttribute(71, "value", _filterType);
                builder.AddAttribute(72, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
                {
                    // A null value falls back to string.Empty, the same value the initial state
                    // and ResetFilters use for All.
                    _filterType = e.Value?.ToString() ?? string.Empty;
                    await LoadData();
                }));
                builder.AddAttribute(73, "style", InputStyle);
                builder.OpenElement(74, "option");
                builder.AddAttribute(75, "value");
                builder.AddContent(76, "All");
                builder.CloseElement();
                builder.AddMarkupContent(77, "\n                            ");
                builder.OpenElement(78, "option");
                // These lowercase values go unchanged to the service as the type filter.
                builder.AddAttribute(79, "value", "credit");
                builder.AddContent(80, "Credit");
                builder.CloseElement();
                builder.AddMarkupContent(81, "\n                            ");
                builder.OpenElement(82, "option");
                builder.AddAttribute(83, "value", "debit");
                builder.AddContent(84, "Debit");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(85, "\n                    ");

                builder.OpenElement(86, "button");
                builder.AddAttribute(87, "class", "btn btn-outline-secondary");
                // Clears all three filters and refetches in one step.
                builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
                builder.AddAttribute(89, "style", "align-self: flex-end;");
                builder.AddMarkupContent(90, "\n                        Reset\n                    ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // A report whose transaction list is null or empty still shows its totals and
                // filter bar; only the table is replaced by this notice.
                if (_report.Transactions == null || !_report.Transactions.Any())
                {
                    builder.AddMarkupContent(91, "<div style=\"background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 2rem; text-align: center; color: var(--text-muted);\">\n                    No transactions found for the selected filters.\n                </div>");
                }
                else
                {
                    builder.OpenElement(92, "div");
                    builder.AddAttribute(93, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");
                    builder.OpenElement(94, "table");
                    builder.AddAttribute(95, "style", "width: 100%; border-collapse: collapse; font-size: 0.92rem;");
                    builder.AddMarkupContent(96, "<thead><tr style=\"background: rgba(255,255,255,0.06); border-bottom: 1px solid rgba(255,255,255,0.1);\"><th style=\"padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">#</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Date</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Party</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Particulars</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Type</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: right; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Credit (₹)</th>\n                                <th style=\"padding: 0.85rem 1rem; text-align: right; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.78rem; letter-spacing: 0.8px;\">Debit (₹)</th></tr></thead>\n                        ");
                    builder.OpenElement(97, "tbody");

                    // Row numbers are positional, counting from 1 in the order the service
                    // returned the entries, so the same transaction can get a different number
                    // after a filter change.
                    int index = 1;
                    foreach (var entry in _report.Transactions)
                    {
                        // Either test marks the row as credit: CreditAmount 0 with TranType
                        // "Credit Reversal" is still green, while CreditAmount 0 with TranType
                        // "Withdrawal" is red. TranType is assumed non-null here, since Contains
                        // is called on it directly.
                        bool isCredit = entry.CreditAmount > 0 || entry.TranType.Contains("Credit", StringComparison.OrdinalIgnoreCase);

                        builder.OpenElement(98, "tr");
                        builder.AddAttribute(99, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");

                        builder.OpenElement(100, "td");
                        builder.AddAttribute(101, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                        builder.AddContent(102, index);
                        builder.CloseElement();
                        builder.AddMarkupContent(103, "\n                                    ");

                        builder.OpenElement(104, "td");
                        builder.AddAttribute(105, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                        // hh with tt gives a 12-hour clock, so a 14:05 entry shows its time as
                        // 02:05 PM.
                        builder.AddContent(106, entry.TranDate.ToString("dd MMM yyyy, hh:mm tt"));
                        builder.CloseElement();
                        builder.AddMarkupContent(107, "\n                                    ");

                        builder.OpenElement(108, "td");
                        builder.AddAttribute(109, "style", "padding: 0.75rem 1rem;");
                        // Under the Party header this cell shows entry.Particulars; the next cell,
                        // under the Particulars header, shows entry.Narration.
                        builder.AddContent(110, entry.Particulars);
                        builder.CloseElement();
                        builder.AddMarkupContent(111, "\n                                    ");

                        builder.OpenElement(112, "td");
                        builder.AddAttribute(113, "style", "padding: 0.75rem 1rem;");
                        builder.AddContent(114, entry.Narration);
                        builder.CloseElement();
                        builder.AddMarkupContent(115, "\n                                    ");

                        builder.OpenElement(116, "td");
                        builder.AddAttribute(117, "style", "padding: 0.75rem 1rem;");
                        builder.OpenElement(118, "span");
                        // The badge colours come from isCredit alone, so the pill can be green
                        // even when the row's amount sits in the debit column.
                        builder.AddAttribute(119, "style", "padding: 0.25rem 0.6rem; border-radius: 20px; font-size: 0.75rem; font-weight: 600;\n                                                     background: " + (isCredit ? "rgba(16,185,129,0.15)" : "rgba(239,68,68,0.15)") + ";\n                                                     color: " + (isCredit ? "#10b981" : "#ef4444") + ";\n                                                     border: 1px solid " + (isCredit ? "rgba(16,185,129,0.4)" : "rgba(239,68,68,0.4)") + ";");
                        builder.AddContent(120, entry.TranType);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(121, "\n                                    ");

                        builder.OpenElement(122, "td");
                        builder.AddAttribute(123, "style", "padding: 0.75rem 1rem; text-align: right; font-weight: 600; color: #6ee7b7;");
                        // Zero or negative amounts print as a dash; CreditAmount 0 with
                        // DebitAmount 250 gives "-" here and ₹250.00 in the next cell.
                        builder.AddContent(124, entry.CreditAmount > 0 ? $"₹{entry.CreditAmount:N2}" : "-");
                        builder.CloseElement();
                        builder.AddMarkupContent(125, "\n                                    ");

                        builder.OpenElement(126, "td");
                        builder.AddAttribute(127, "style", "padding: 0.75rem 1rem; text-align: right; font-weight: 600; color: #fca5a5;");
                        builder.AddContent(128, entry.DebitAmount > 0 ? $"₹{entry.DebitAmount:N2}" : "-");
                        builder.CloseElement();

                        builder.CloseElement();
                        // Incremented after the row is closed so the next row gets the following
                        // number.
                        index++;
                    }

                    // Closes tbody, table and the scrolling wrapper opened at 188, in that order.
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // Closes the ledgerReportContainer div and the outer animated div opened at the top of
            // the method.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture, which reads the input's yyyy-MM-dd value;
        /// anything that fails to parse, such as an emptied field, becomes null and so removes that
        /// bound.
        /// </summary>
        private static DateTime? ParseDate(ChangeEventArgs e)
        {
            return DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null;
        }

        /// <summary>
        /// The first fetch runs with every filter unset: two null dates and an empty type.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // Set before the await so the render Blazor does while the service call is pending
            // shows the loading text.
            _isLoading = true;
            // No exception handling here: if the service call throws, the exception reaches the
            // caller, either initialization or the filter event handler, and _isLoading stays
            // true.
            _report = await PortalService.GetFullLedgerReportAsync(_fromDate, _toDate, _filterType);
            _isLoading = false;
        }

        private async Task ResetFilters()
        {
            // Returning to the same values the fields start with makes a reset identical to the
            // first load.
            _fromDate = null;
            _toDate = null;
            _filterType = string.Empty;
            // One fetch covers all three cleared filters, rather than one per field.
            await LoadData();
        }

        private async Task PrintReportAsync()
        {
            try
            {
                // window.print returns nothing, hence InvokeVoidAsync; it prints whatever the page
                // currently shows, including the applied filters.
                await JS.InvokeVoidAsync("window.print");
            }
            catch
            {
                // JS not available in tests/server - ignore
            }
        }
    }
}
