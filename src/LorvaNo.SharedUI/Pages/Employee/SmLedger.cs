/*
 * Renders a salesman ledger page for employees and admins. Once the component starts, it loads the
 * salesman list. After that, any change to the salesman dropdown or either date input, and the
 * Reset button, call LoadLedger. LoadLedger fetches a report for the current selection and date
 * range and stores it in _report. BuildRenderTree reads the loading flags, the selection and
 * _report to choose one view: salesmen loading, a pick-a-salesman prompt, ledger loading, an
 * empty-result message, or summary cards with a transaction table. A counter shared by all loads
 * makes sure a slow, earlier reply never overwrites a newer one.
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
using LorvaNo.Domain;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Employee
{
    [Authorize(Roles = "Employee,Admin")]
    [Layout(typeof(EmployeeLayout))]
    [Route("/employee/sm-ledger")]
    public class SmLedger : ComponentBase
    {
        /// <summary>
        /// These styles are joined into raw markup strings passed to AddMarkupContent, so a double
        /// quote inside them would end the style attribute early.
        /// </summary>
        private const string FilterLabelStyle = "font-size: 0.78rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;";
        private const string FilterInputStyle = "padding: 0.5rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";
        private const string HeaderCellLeftStyle = "padding: 0.85rem 1rem; text-align: left; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.76rem; letter-spacing: 0.8px;";
        private const string HeaderCellRightStyle = "padding: 0.85rem 1rem; text-align: right; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.76rem; letter-spacing: 0.8px;";

        /// <summary>
        /// Starts as an empty list so the option loop has something to enumerate on any render that
        /// runs before the salesman list arrives.
        /// </summary>
        private List<SalesmanDto> _salesmen = new();
        /// <summary>
        /// Starts true so the first render, which can happen while GetSalesmenAsync is still
        /// pending, shows loading text instead of a dropdown with only the placeholder.
        /// </summary>
        private bool _isLoadingSalesmen = true;
        /// <summary>
        /// An empty string means no salesman is chosen. The render path and LoadLedger both test
        /// for that with IsNullOrEmpty.
        /// </summary>
        private string _selectedSalesmanId = string.Empty;
        private bool _isLoadingLedger;
        /// <summary>
        /// Each LoadLedger call takes the next number as its ticket, and a reply is kept only if
        /// its ticket is still the latest. Example: choose A (ticket 1), then B (ticket 2) before
        /// A's report returns. When A's reply arrives, 1 ≠ 2, so it is dropped, and B's report
        /// fills _report.
        /// </summary>
        private int _latestLoad;
        /// <summary>
        /// A null date leaves that end of the range open. The value goes to the service unchanged.
        /// </summary>
        private DateTime? _fromDate;
        private DateTime? _toDate;
        /// <summary>
        /// Stays null until a load for a selected salesman finishes, and is set back to null when
        /// the selection is cleared.
        /// </summary>
        private SmLedgerReportDto? _report;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private IEmployeePortalService PortalService { get; set; } = default!;

        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed per code position, and Blazor's
        /// diff relies on that: loop bodies such as the options and rows reuse the same numbers on
        /// every pass, and any new frame needs a number not used elsewhere.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text as a ChildContent fragment, which sets the browser tab
            // title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "SM Ledger")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "animate-fade-in");
            builder.AddAttribute(5, "style", "max-width: 1200px;");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "id", "smLedgerContainer");

            // Page header with print button
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "display: flex; justify-content: space-between; gap: 1rem; align-items: flex-start; flex-wrap: wrap; margin-bottom: 2rem;");
            builder.AddMarkupContent(10,
                "<div><h2 style=\"margin-bottom: 0.5rem;\">SM Ledger</h2>" +
                "<p style=\"color: var(--text-muted, #9ca3af); margin-bottom: 0;\">Salesman ledger transaction log</p></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");
            builder.OpenElement(13, "button");
            // Printing runs through PrintAsync, which hands off to the browser's own print dialog.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintAsync));
            builder.AddAttribute(15, "class", "btn btn-outline-light");
            builder.AddMarkupContent(16, "<i class=\"bi bi-printer me-1\"></i>Print");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Until the salesman list has loaded, the filters and the ledger area are not rendered
            // at all.
            if (_isLoadingSalesmen)
            {
                builder.AddMarkupContent(17, "<p style=\"color: var(--text-muted);\">Loading salesmen...</p>");
            }
            else
            {
                // Filters panel
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "style", "background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

                // Salesman Selector
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "style", "display: flex; flex-direction: column; gap: 0.4rem; min-width: 220px;");
                builder.AddMarkupContent(24, "<label style=\"" + FilterLabelStyle + "\">Select Salesman</label>");
                builder.OpenElement(25, "select");
                // The select has no bound value, so the browser keeps the shown choice itself.
                // Only the change event feeds _selectedSalesmanId.
                builder.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSalesmanChange));
                builder.AddAttribute(27, "style", FilterInputStyle);
                builder.OpenElement(28, "option");
                builder.AddAttribute(29, "value");
                builder.AddContent(30, "-- Choose a Salesman --");
                builder.CloseElement();
                // One option per salesman. The value is the Id, and the label shows the discount
                // code in brackets, or "No Code" when it is null, as in "Name (No Code)".
                foreach (var c in _salesmen)
                {
                    builder.OpenElement(31, "option");
                    builder.AddAttribute(32, "value", c.Id);
                    builder.AddContent(33, $"{c.Name} ({c.DiscountCode ?? "No Code"})");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                // From Date
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "style", "display: flex; flex-direction: column; gap: 0.4rem;");
                builder.AddMarkupContent(36, "<label style=\"" + FilterLabelStyle + "\">From Date</label>");
                builder.OpenElement(37, "input");
                builder.AddAttribute(38, "type", "date");
                // yyyy-MM-dd is the form a date input accepts. A null date renders no value, so
                // the input shows empty, which is how Reset clears it on screen.
                builder.AddAttribute(39, "value", _fromDate?.ToString("yyyy-MM-dd"));
                builder.AddAttribute(40, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
                {
                    // Input that is cleared or can't be parsed becomes null, which removes that
                    // bound. Each change reloads the ledger at once; there is no separate apply
                    // step.
                    _fromDate = DateTime.TryParse(e.Value?.ToString(), out var d) ? d : null;
                    await LoadLedger();
                }));
                builder.AddAttribute(41, "style", FilterInputStyle);
                builder.CloseElement();
                builder.CloseElement();

                // To Date
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "style", "display: flex; flex-direction: column; gap: 0.4rem;");
                builder.AddMarkupContent(44, "<label style=\"" + FilterLabelStyle + "\">To Date</label>");
                builder.OpenElement(45, "input");
                builder.AddAttribute(46, "type", "date");
                builder.AddAttribute(47, "value", _toDate?.ToString("yyyy-MM-dd"));
                builder.AddAttribute(48, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async (ChangeEventArgs e) =>
                {
                    // Same handling as the From date: unparseable input clears the upper bound,
                    // and the ledger reloads immediately.
                    _toDate = DateTime.TryParse(e.Value?.ToString(), out var d) ? d : null;
                    await LoadLedger();
                }));
                builder.AddAttribute(49, "style", FilterInputStyle);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(50, "button");
                builder.AddAttribute(51, "class", "btn btn-outline-secondary");
                // Reset clears only the dates. The chosen salesman stays and is reloaded with an
                // open range.
                builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
                builder.AddContent(53, "Reset");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                // The checks run in this order, so with no salesman chosen the prompt shows
                // whatever the loading flag or report hold.
                if (string.IsNullOrEmpty(_selectedSalesmanId))
                {
                    builder.AddMarkupContent(54,
                        "<div style=\"background: rgba(255,255,255,0.03); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 3rem; text-align: center; color: var(--text-muted);\">\n" +
                        "                    👈 Please select a salesman from the dropdown above to view their ledger log.\n" +
                        "                </div>");
                }
                else if (_isLoadingLedger)
                {
                    builder.AddMarkupContent(55, "<p style=\"color: var(--text-muted);\">Loading ledger entries...</p>");
                }
                else if (_report == null || _report.Transactions == null || !_report.Transactions.Any())
                {
                    builder.AddMarkupContent(56,
                        "<div style=\"background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 2.5rem; text-align: center; color: var(--text-muted);\">\n" +
                        "                    No ledger transactions found for this salesman in the selected date range.\n" +
                        "                </div>");
                }
                else
                {
                    // Summary Cards
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1.25rem; margin-bottom: 1.5rem;");

                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "style", "background: linear-gradient(135deg, rgba(16,185,129,0.15), rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
                    builder.AddMarkupContent(61, "<div style=\"font-size: 0.78rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">Total Credit</div>");
                    builder.OpenElement(62, "div");
                    builder.AddAttribute(63, "style", "font-size: 1.75rem; font-weight: 700; color: #6ee7b7;");
                    builder.AddMarkupContent(64, "₹");
                    // N2 gives two decimals with group separators in the current culture. For
                    // example, 12345.6 shows as 12,345.60 under an en-US culture.
                    builder.AddContent(65, _report.TotalCredit.ToString("N2"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "style", "background: linear-gradient(135deg, rgba(239,68,68,0.15), rgba(239,68,68,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(239,68,68,0.3);");
                    builder.AddMarkupContent(68, "<div style=\"font-size: 0.78rem; color: #ef4444; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">Total Debit</div>");
                    builder.OpenElement(69, "div");
                    builder.AddAttribute(70, "style", "font-size: 1.75rem; font-weight: 700; color: #fca5a5;");
                    builder.AddMarkupContent(71, "₹");
                    builder.AddContent(72, _report.TotalDebit.ToString("N2"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "style", "background: linear-gradient(135deg, rgba(96,165,250,0.15), rgba(96,165,250,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(96,165,250,0.3);");
                    builder.AddMarkupContent(75, "<div style=\"font-size: 0.78rem; color: #60a5fa; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">Net Balance</div>");
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "style", "font-size: 1.75rem; font-weight: 700; color: #bfdbfe;");
                    builder.AddMarkupContent(78, "₹");
                    // Net balance is computed here as credit minus debit, not read from the
                    // report. Credit 1,500.00 and debit 2,000.00 show as -500.00.
                    builder.AddContent(79, (_report.TotalCredit - _report.TotalDebit).ToString("N2"));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();

                    // Ledger Log Table
                    builder.OpenElement(80, "div");
                    builder.AddAttribute(81, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");
                    builder.OpenElement(82, "table");
                    builder.AddAttribute(83, "style", "width: 100%; border-collapse: collapse; font-size: 0.91rem;");
                    builder.AddMarkupContent(84,
                        "<thead><tr style=\"background: rgba(255,255,255,0.06); border-bottom: 1px solid rgba(255,255,255,0.1);\">" +
                        "<th style=\"" + HeaderCellLeftStyle + "\">SL</th>" +
                        "<th style=\"" + HeaderCellLeftStyle + "\">Date</th>" +
                        "<th style=\"" + HeaderCellLeftStyle + "\">Particulars</th>" +
                        "<th style=\"" + HeaderCellLeftStyle + "\">Type</th>" +
                        "<th style=\"" + HeaderCellRightStyle + "\">Credit (₹)</th>" +
                        "<th style=\"" + HeaderCellRightStyle + "\">Debit (₹)</th></tr></thead>");

                    builder.OpenElement(85, "tbody");
                    // The serial number counts rows as shown, starting at 1, and does not depend
                    // on any identifier in the data.
                    int sl = 1;
                    foreach (var log in _report.Transactions)
                    {
                        // A row gets the green credit badge if it has a positive credit amount or
                        // if its type text contains "Credit" in any letter case. A row with
                        // CreditAmount 0 and type "CREDIT NOTE" is still shown green; all other
                        // rows get the red styling.
                        var isCredit = log.CreditAmount > 0 || log.TranType.Contains("Credit", StringComparison.OrdinalIgnoreCase);

                        builder.OpenElement(86, "tr");
                        builder.AddAttribute(87, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");

                        builder.OpenElement(88, "td");
                        builder.AddAttribute(89, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                        builder.AddContent(90, sl);
                        builder.CloseElement();

                        builder.OpenElement(91, "td");
                        builder.AddAttribute(92, "style", "padding: 0.75rem 1rem; color: var(--text-muted);");
                        // Shows the day, short month name and year, then a 12-hour time with an
                        // AM/PM marker, formatted in the current culture.
                        builder.AddContent(93, log.TranDate.ToString("dd MMM yyyy, hh:mm tt"));
                        builder.CloseElement();

                        builder.OpenElement(94, "td");
                        builder.AddAttribute(95, "style", "padding: 0.75rem 1rem;");
                        builder.AddContent(96, log.Particulars);
                        builder.CloseElement();

                        builder.OpenElement(97, "td");
                        builder.AddAttribute(98, "style", "padding: 0.75rem 1rem;");
                        builder.OpenElement(99, "span");
                        // The newlines and indentation inside this style string are whitespace
                        // between CSS declarations, so they do not change how the badge looks.
                        builder.AddAttribute(100, "style",
                            "padding: 0.25rem 0.6rem; border-radius: 20px; font-size: 0.75rem; font-weight: 600;\n" +
                            "                                                     background: " + (isCredit ? "rgba(16,185,129,0.15)" : "rgba(239,68,68,0.15)") + ";\n" +
                            "                                                     color: " + (isCredit ? "#10b981" : "#ef4444") + ";\n" +
                            "                                                     border: 1px solid " + (isCredit ? "rgba(16,185,129,0.4)" : "rgba(239,68,68,0.4)") + ";");
                        builder.AddContent(101, log.TranType);
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(102, "td");
                        builder.AddAttribute(103, "style", "padding: 0.75rem 1rem; text-align: right; font-weight: 600; color: #6ee7b7;");
                        // A zero or negative amount shows a dash instead of a number. The Debit
                        // column below follows the same rule.
                        builder.AddContent(104, log.CreditAmount > 0 ? $"₹{log.CreditAmount:N2}" : "-");
                        builder.CloseElement();

                        builder.OpenElement(105, "td");
                        builder.AddAttribute(106, "style", "padding: 0.75rem 1rem; text-align: right; font-weight: 600; color: #fca5a5;");
                        builder.AddContent(107, log.DebitAmount > 0 ? $"₹{log.DebitAmount:N2}" : "-");
                        builder.CloseElement();

                        builder.CloseElement();
                        sl++;
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Passes null to GetSalesmenAsync. While that call is awaited, Blazor renders with the
        /// loading flag set; the render after it completes shows the filter panel.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _isLoadingSalesmen = true;
            _salesmen = await PortalService.GetSalesmenAsync(null);
            _isLoadingSalesmen = false;
        }

        private async Task OnSalesmanChange(ChangeEventArgs e)
        {
            // A null value becomes an empty string, which counts as no selection. LoadLedger then
            // drops the current report.
            _selectedSalesmanId = e.Value?.ToString() ?? string.Empty;
            await LoadLedger();
        }

        /// <summary>
        /// Without a selected salesman, the report is cleared and no service call is made.
        /// Otherwise the loading flag is raised before the await, so the render that Blazor runs
        /// when the event handler first yields shows the loading text. The flag is lowered only
        /// after the report comes back, before the final re-render. Only the latest call's report
        /// is kept.
        /// </summary>
        private async Task LoadLedger()
        {
            // The ticket is taken before the empty-selection check, so clearing the salesman also
            // cancels any load still in progress. Example: choose A, then the placeholder before A
            // returns. A's reply is dropped and the report stays null.
            var load = ++_latestLoad;
            if (string.IsNullOrEmpty(_selectedSalesmanId))
            {
                _report = null;
                return;
            }

            _isLoadingLedger = true;
            var report = await PortalService.GetSmLedgerReportAsync(_selectedSalesmanId, _fromDate, _toDate);
            // A stale reply returns here without touching the report or the loading flag. The
            // newer call that replaced it sets both when it finishes.
            if (load != _latestLoad) return;
            _report = report;
            _isLoadingLedger = false;
        }

        private async Task ResetFilters()
        {
            // Clearing both dates and then reloading shows the selected salesman's ledger with no
            // date limits. With no salesman chosen, the reload only clears the report.
            _fromDate = null;
            _toDate = null;
            await LoadLedger();
        }

        private async Task PrintAsync()
        {
            // Calls the browser's window.print through JS interop. Any exception from the call is
            // caught and ignored, so a failed print leaves the page as it was and shows no error.
            try
            {
                await JS.InvokeVoidAsync("window.print");
            }
            catch
            {
            }
        }
    }
}
