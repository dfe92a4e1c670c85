/*
 * Renders a customer report page for employees and admins, built by hand with RenderTreeBuilder,
 * showing summary cards, filter controls and a customer table. All data comes from
 * IEmployeePortalService.GetDetailedCustomersAsync. That call runs once on initialisation and
 * again after every filter change or reset, and all five filter fields are passed each time. Each
 * handler first writes its own filter field and then calls LoadCustomers, which replaces
 * _customers. BuildRenderTree derives every card, count and row from that one list, so the totals
 * always follow the current filters. A counter shared by overlapping loads makes sure only the
 * newest result is kept, and printing goes through JS interop.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages.Employee;

/// <summary>
/// Either role grants access, and both routes below resolve to this same component, so links to
/// either path show identical content.
/// </summary>
[Authorize(Roles = "Employee,Admin")]
[Layout(typeof(EmployeeLayout))]
[Route("/employee/customers")]
[Route("/employee/customer-list")]
public class Customers : ComponentBase
{
    /// <summary>
    /// Used only by PrintReportAsync to call the browser's print function.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = default!;
    /// <summary>
    /// Source of the customer list; the service does the filtering and this page filters nothing
    /// itself.
    /// </summary>
    [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

    /// <summary>
    /// Holds the rows of the newest completed fetch and feeds every summary card and table row; it
    /// starts empty so a render before the first load never meets null.
    /// </summary>
    private List<DetailedCustomerDto> _customers = new();
    /// <summary>
    /// Starts true so the first render, which happens while OnInitializedAsync is still awaiting,
    /// shows the loading text rather than zero totals; nothing sets it back to true.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Incremented by each LoadCustomers call; a fetch compares its own number with this value to
    /// decide whether its result is still the newest.
    /// </summary>
    private int _latestLoad;

    // Filter state
    private DateTime? _fromDate;
    /// <summary>
    /// Both dates are null when their input is empty or unparsable, and null is what the service
    /// receives for an unset bound.
    /// </summary>
    private DateTime? _toDate;
    /// <summary>
    /// Empty means All; otherwise "sold" or "unsold", the exact values of the status options
    /// rendered below.
    /// </summary>
    private string _filterStatus = string.Empty;
    /// <summary>
    /// Empty means All; otherwise "Shop" or "Individual", passed to the service unchanged.
    /// </summary>
    private string _filterCustomerType = string.Empty;
    /// <summary>
    /// Rewritten on every keystroke through OnSearchInput.
    /// </summary>
    private string _searchText = string.Empty;

    /// <summary>
    /// Interpolated into raw label markup inside double quotes, so it must not contain a double
    /// quote of its own.
    /// </summary>
    private const string FilterLabelStyle = "font-size: 0.78rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 1px;";
    private const string FilterFieldStyle = "display: flex; flex-direction: column; gap: 0.4rem;";
    /// <summary>
    /// The search box appends a min-width after this string, which works only because the string
    /// ends with a semicolon.
    /// </summary>
    private const string FilterInputStyle = "padding: 0.5rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";
    /// <summary>
    /// A format string whose {0} is the text-align value filled in by BuildTableHeader through
    /// string.Format, so any literal brace added here would make that call throw a FormatException.
    /// </summary>
    private const string HeaderCellStyle = "padding: 0.85rem 1rem; text-align: {0}; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.76rem; letter-spacing: 0.8px;";

    /// <summary>
    /// The numeric first arguments are Blazor sequence numbers that identify each source position
    /// for diffing; they must stay fixed for a given position, so a new element should take an
    /// unused number rather than renumbering existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the browser tab title through PageTitle, whose content is passed as a render
        // fragment.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Customer Report")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1200px;");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", "customerReportContainer");

        // Header with title and print action
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "style", "display: flex; justify-content: space-between; gap: 1rem; align-items: flex-start; flex-wrap: wrap; margin-bottom: 2rem;");
        builder.AddMarkupContent(11, "<div><h2 style=\"margin-bottom: 0.5rem;\">Customer Report</h2>\n                <p style=\"color: var(--text-muted, #9ca3af); margin-bottom: 0;\">Customers registered with your referral code</p></div>\n            ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "report-actions");
        builder.AddAttribute(14, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");
        builder.OpenElement(15, "button");
        // Creating the callback with this as receiver makes Blazor re-render the component after
        // the handler's task completes.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
        builder.AddAttribute(17, "class", "btn btn-outline-light");
        builder.AddMarkupContent(18, "<i class=\"bi bi-printer me-1\"></i>Print\n                ");
        // Closes the button, the action group and the header row; the header renders in every
        // state, so Print is available during loading too.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While true, no cards, filters or table are rendered at all; only the header and this
        // text appear.
        if (_isLoading)
        {
            builder.AddMarkupContent(19, "<p style=\"color: var(--text-muted);\">Loading customers...</p>");
        }
        else
        {
            // Summary cards
            builder.OpenElement(20, "div");
            // The auto-fit grid with a 170px minimum lets the five cards wrap into fewer columns
            // on narrow screens.
            builder.AddAttribute(21, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(170px, 1fr)); gap: 1.25rem; margin-bottom: 2rem;");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "background: linear-gradient(135deg,rgba(139,92,246,0.15),rgba(139,92,246,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(139,92,246,0.3);");
            builder.AddMarkupContent(24, "<div style=\"font-size: 0.78rem; color: #a78bfa; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">👥 Total Customers</div>\n                    ");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "style", "font-size: 1.9rem; font-weight: 700; color: #ddd6fe;");
            // Every card reads _customers, which already reflects the filters, so the totals
            // change whenever a filter does.
            builder.AddContent(27, _customers.Count);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n                ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "style", "background: linear-gradient(135deg,rgba(16,185,129,0.15),rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
            builder.AddMarkupContent(31, "<div style=\"font-size: 0.78rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">✅ Sold</div>\n                    ");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "style", "font-size: 1.9rem; font-weight: 700; color: #6ee7b7;");
            // IsSold splits the list in two, so Sold plus Not Sold always equals Total Customers;
            // seven customers with four sold show 4 and 3.
            builder.AddContent(34, _customers.Count(c => c.IsSold));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\n                ");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "style", "background: linear-gradient(135deg,rgba(245,158,11,0.15),rgba(245,158,11,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(245,158,11,0.3);");
            builder.AddMarkupContent(38, "<div style=\"font-size: 0.78rem; color: #f59e0b; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">⏳ Not Sold</div>\n                    ");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "style", "font-size: 1.9rem; font-weight: 700; color: #fcd34d;");
            builder.AddContent(41, _customers.Count(c => !c.IsSold));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(42, "\n                ");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "style", "background: linear-gradient(135deg,rgba(96,165,250,0.15),rgba(96,165,250,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(96,165,250,0.3);");
            builder.AddMarkupContent(45, "<div style=\"font-size: 0.78rem; color: #60a5fa; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">📅 This Month Sales</div>\n                    ");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "style", "font-size: 1.9rem; font-weight: 700; color: #bfdbfe;");
            // Adds up each customer's ThisMonthCount rather than counting customers, so two
            // customers with 3 and 2 show 5.
            builder.AddContent(48, _customers.Sum(c => c.ThisMonthCount));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(49, "\n                ");

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "style", "background: linear-gradient(135deg,rgba(16,185,129,0.15),rgba(16,185,129,0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(16,185,129,0.3);");
            builder.AddMarkupContent(52, "<div style=\"font-size: 0.78rem; color: #10b981; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem;\">💰 Total Commission</div>\n                    ");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "style", "font-size: 1.9rem; font-weight: 700; color: #6ee7b7;");
            // The rupee sign is emitted as separate markup, so the formatted number beside it
            // stays a plain encoded string.
            builder.AddMarkupContent(55, "₹");
            // N2 uses the current culture's group separator and always two decimals, so 12345.5
            // shows as 12,345.50 under an en-US style culture.
            builder.AddContent(56, _customers.Sum(c => c.TotalCommission).ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Filters
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "style", "background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "style", FilterFieldStyle);
            builder.AddMarkupContent(63, $"<label style=\"{FilterLabelStyle}\">From Date</label>\n                        ");
            builder.OpenElement(64, "input");
            builder.AddAttribute(65, "type", "date");
            // Date inputs take their value only in yyyy-MM-dd form; a null date gives a null
            // attribute, which Blazor omits, leaving the input blank.
            builder.AddAttribute(66, "value", _fromDate?.ToString("yyyy-MM-dd"));
            // onchange fires when a date is picked and also when the input is cleared.
            builder.AddAttribute(67, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnFromDateChanged));
            builder.AddAttribute(68, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(69, "\n\n                    ");

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "style", FilterFieldStyle);
            builder.AddMarkupContent(72, $"<label style=\"{FilterLabelStyle}\">To Date</label>\n                        ");
            builder.OpenElement(73, "input");
            builder.AddAttribute(74, "type", "date");
            builder.AddAttribute(75, "value", _toDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(76, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnToDateChanged));
            builder.AddAttribute(77, "style", FilterInputStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(78, "\n\n                    ");

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "style", FilterFieldStyle);
            builder.AddMarkupContent(81, $"<label style=\"{FilterLabelStyle}\">Status</label>\n                        ");
            builder.OpenElement(82, "select");
            // Setting value on the select picks the option whose value matches _filterStatus; an
            // empty string matches All.
            builder.AddAttribute(83, "value", _filterStatus);
            builder.AddAttribute(84, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStatusChanged));
            builder.AddAttribute(85, "style", FilterInputStyle);
            builder.OpenElement(86, "option");
            // Called with no value, this renders the attribute with no content, so choosing All
            // sends an empty string that matches the default of _filterStatus.
            builder.AddAttribute(87, "value");
            builder.AddContent(88, "All");
            builder.CloseElement();
            builder.AddMarkupContent(89, "\n                            ");
            builder.OpenElement(90, "option");
            builder.AddAttribute(91, "value", "sold");
            builder.AddContent(92, "Sold");
            builder.CloseElement();
            builder.AddMarkupContent(93, "\n                            ");
            builder.OpenElement(94, "option");
            builder.AddAttribute(95, "value", "unsold");
            builder.AddContent(96, "Not Sold");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n\n                    ");

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "style", FilterFieldStyle);
            builder.AddMarkupContent(100, $"<label style=\"{FilterLabelStyle}\">Type</label>\n                        ");
            builder.OpenElement(101, "select");
            // Same pattern as the status select; the option values below are the exact strings the
            // service receives.
            builder.AddAttribute(102, "value", _filterCustomerType);
            builder.AddAttribute(103, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCustomerTypeChanged));
            builder.AddAttribute(104, "style", FilterInputStyle);
            builder.OpenElement(105, "option");
            builder.AddAttribute(106, "value");
            builder.AddContent(107, "All");
            builder.CloseElement();
            builder.AddMarkupContent(108, "\n                            ");
            builder.OpenElement(109, "option");
            builder.AddAttribute(110, "value", "Shop");
            builder.AddContent(111, "Shop");
            builder.CloseElement();
            builder.AddMarkupContent(112, "\n                            ");
            builder.OpenElement(113, "option");
            builder.AddAttribute(114, "value", "Individual");
            builder.AddContent(115, "Individual");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(116, "\n\n                    ");

            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "style", FilterFieldStyle);
            builder.AddMarkupContent(119, $"<label style=\"{FilterLabelStyle}\">Search</label>\n                        ");
            builder.OpenElement(120, "input");
            builder.AddAttribute(121, "type", "text");
            builder.AddAttribute(122, "placeholder", "Name, email or phone…");
            builder.AddAttribute(123, "value", _searchText);
            // Fires on every keystroke, not on blur, and each keystroke starts a new fetch.
            builder.AddAttribute(124, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchInput));
            builder.AddAttribute(125, "style", FilterInputStyle + " min-width: 200px;");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(126, "\n\n                    ");

            builder.OpenElement(127, "button");
            builder.AddAttribute(128, "class", "btn btn-outline-secondary");
            // Clears all five filters and then refetches once.
            builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
            builder.AddAttribute(130, "style", "align-self: flex-end;");
            builder.AddMarkupContent(131, "\n                        Reset\n                    ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // An empty result still leaves the filter panel above visible, so the user can widen
            // or reset the filters.
            if (!_customers.Any())
            {
                builder.AddMarkupContent(132, "<div style=\"background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 2.5rem; text-align: center; color: var(--text-muted);\">\n                    No customers found.\n                </div>");
            }
            else
            {
                builder.OpenElement(133, "div");
                // Horizontal scrolling keeps the eleven-column table usable on narrow screens.
                builder.AddAttribute(134, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");
                builder.OpenElement(135, "table");
                builder.AddAttribute(136, "style", "width: 100%; border-collapse: collapse; font-size: 0.91rem;");
                // The header cells never change, so they are emitted as one raw markup string
                // instead of separate elements.
                builder.AddMarkupContent(137, BuildTableHeader());
                builder.OpenElement(138, "tbody");

                // A display index starting at 1 that counts rows of the current list; it is not an
                // identifier and renumbers after each filter change.
                int rowNumber = 1;
                // Every row reuses the same sequence numbers, because they mark positions in this
                // code and not individual rows; no key is set, so rows are matched by position
                // when the list changes.
                foreach (var customer in _customers)
                {
                    builder.OpenElement(139, "tr");
                    builder.AddAttribute(140, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");

                    builder.OpenElement(141, "td");
                    builder.AddAttribute(142, "style", "padding: 0.85rem 1rem; color: var(--text-muted);");
                    builder.AddContent(143, rowNumber);
                    builder.CloseElement();
                    builder.AddMarkupContent(144, "\n                                    ");

                    builder.OpenElement(145, "td");
                    builder.AddAttribute(146, "style", "padding: 0.85rem 1rem; font-weight: 600;");
                    // Name and phone fall back to "-" when null, while email is written as is.
                    builder.AddContent(147, customer.CustomerName ?? "-");
                    builder.CloseElement();
                    builder.AddMarkupContent(148, "\n                                    ");

                    builder.OpenElement(149, "td");
                    builder.AddAttribute(150, "style", "padding: 0.85rem 1rem; color: var(--text-muted);");
                    builder.AddContent(151, customer.Email);
                    builder.CloseElement();
                    builder.AddMarkupContent(152, "\n                                    ");

                    builder.OpenElement(153, "td");
                    builder.AddAttribute(154, "style", "padding: 0.85rem 1rem;");
                    builder.AddContent(155, customer.PhoneNumber ?? "-");
                    builder.CloseElement();
                    builder.AddMarkupContent(156, "\n                                    ");

                    builder.OpenElement(157, "td");
                    builder.AddAttribute(158, "style", "padding: 0.85rem 1rem;");
                    // A null type and an empty type both render the same muted dash.
                    if (!string.IsNullOrEmpty(customer.CustomerType))
                    {
                        builder.OpenElement(159, "span");
                        builder.AddAttribute(160, "style", "padding: 0.2rem 0.5rem; border-radius: 4px; font-size: 0.75rem; background: rgba(255,255,255,0.1);");
                        builder.AddContent(161, customer.CustomerType);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(162, "<span style=\"color: var(--text-muted);\">-</span>");
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(163, "\n                                    ");

                    builder.OpenElement(164, "td");
                    builder.AddAttribute(165, "style", "padding: 0.85rem 1rem; color: var(--text-muted);");
                    // RegisteredOn is a non-nullable value here; the format puts the day first,
                    // then the abbreviated month name from the current culture, then the year.
                    builder.AddContent(166, customer.RegisteredOn.ToString("dd MMM yyyy"));
                    builder.CloseElement();
                    builder.AddMarkupContent(167, "\n                                    ");

                    builder.OpenElement(168, "td");
                    builder.AddAttribute(169, "style", "padding: 0.85rem 1rem;");
                    builder.OpenElement(170, "span");
                    // Each of the three ternaries picks green for sold and amber for not sold; the
                    // newlines inside the string are whitespace that CSS ignores.
                    builder.AddAttribute(171, "style",
                        "padding: 0.25rem 0.65rem; border-radius: 20px; font-size: 0.75rem; font-weight: 600;\n                                                     background: "
                        + (customer.IsSold ? "rgba(16,185,129,0.15)" : "rgba(245,158,11,0.12)")
                        + ";\n                                                     color: "
                        + (customer.IsSold ? "#10b981" : "#f59e0b")
                        + ";\n                                                     border: 1px solid "
                        + (customer.IsSold ? "rgba(16,185,129,0.4)" : "rgba(245,158,11,0.35)")
                        + ";");
                    builder.AddContent(172, customer.IsSold ? "Sold" : "Not Sold");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(173, "\n                                    ");

                    builder.OpenElement(174, "td");
                    builder.AddAttribute(175, "style", "padding: 0.85rem 1rem; text-align: right; font-weight: 600; color: #bfdbfe;");
                    // The numeric columns are right-aligned to match the "right" alignment their
                    // headers get in BuildTableHeader.
                    builder.AddContent(176, customer.TotalSoldCount);
                    builder.CloseElement();
                    builder.AddMarkupContent(177, "\n                                    ");

                    builder.OpenElement(178, "td");
                    builder.AddAttribute(179, "style", "padding: 0.85rem 1rem; text-align: right; font-weight: 600; color: #6ee7b7;");
                    builder.AddContent(180, customer.ThisMonthCount);
                    builder.CloseElement();
                    builder.AddMarkupContent(181, "\n                                    ");

                    builder.OpenElement(182, "td");
                    builder.AddAttribute(183, "style", "padding: 0.85rem 1rem; text-align: right; font-weight: 600; color: #a7f3d0;");
                    builder.AddContent(184, customer.TotalCommission.ToString("N2"));
                    builder.CloseElement();
                    builder.AddMarkupContent(185, "\n                                    ");

                    builder.OpenElement(186, "td");
                    builder.AddAttribute(187, "style", "padding: 0.85rem 1rem; color: var(--text-muted);");
                    // A customer with no purchase yet shows a dash.
                    builder.AddContent(188, customer.LastPurchaseDate.HasValue ? customer.LastPurchaseDate.Value.ToString("dd MMM yyyy") : "-");
                    builder.CloseElement();

                    builder.CloseElement();
                    // Incremented after the row is written, so the first row shows 1.
                    rowNumber++;
                }

                // Closes tbody, table and the scrolling wrapper, in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // Closes the report container and the outer animated div; these run in every state,
        // loading included.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the whole header row as one string; the cell order must match the td order written in
    /// BuildRenderTree, or columns end up with the wrong labels.
    /// </summary>
    private static string BuildTableHeader()
    {
        // Local helper: Header("right", "Total Sold") yields a th whose style contains text-align:
        // right.
        string Header(string align, string text) =>
            $"<th style=\"{string.Format(HeaderCellStyle, align)}\">{text}</th>";

        // Whitespace placed between cells only, with no visual effect.
        const string separator = "\n                                ";
        // Eleven headers, one for each td written per row.
        var cells = new[]
        {
            Header("left", "#"),
            Header("left", "Name"),
            Header("left", "Email"),
            Header("left", "Phone"),
            Header("left", "Type"),
            Header("left", "Registered On"),
            Header("left", "Status"),
            Header("right", "Total Sold"),
            Header("right", "This Month"),
            Header("right", "Commission (₹)"),
            Header("left", "Last Purchase")
        };

        return "<thead><tr style=\"background: rgba(255,255,255,0.06); border-bottom: 1px solid rgba(255,255,255,0.1);\">"
            + string.Join(separator, cells)
            + "</tr></thead>\n                        ";
    }

    /// <summary>
    /// Blazor renders once before this await completes, and that first render is the one showing
    /// the loading text.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadCustomers();
    }

    /// <summary>
    /// Every filter change goes through here. The server applies all five filters together, so each
    /// change refetches the whole list rather than filtering _customers locally. The loading text
    /// shows only until the first load ends, so the filters keep their focus while a fetch runs,
    /// and only the latest fetch's list is kept.
    /// </summary>
    private async Task LoadCustomers()
    {
        // Claims a number before awaiting; any later call increments the counter again, so this
        // fetch's number no longer matches. If typing "a" then "ab" starts loads 1 and 2 and load
        // 1 returns last, 1 differs from 2 and its list is dropped.
        var load = ++_latestLoad;
        try
        {
            // All five filter fields are read at call time, so a handler must update its own field
            // before calling this method.
            var customers = await PortalService.GetDetailedCustomersAsync(_fromDate, _toDate, _filterStatus, _filterCustomerType, _searchText);
            // A stale result is discarded, but it still clears the loading flag below.
            if (load == _latestLoad) _customers = customers;
        }
        finally
        {
            // Runs even when the service throws, so a failed first load ends on the empty-state
            // message rather than the loading text; the exception is not caught here and
            // propagates to the caller.
            _isLoading = false;
        }
    }

    private async Task OnFromDateChanged(ChangeEventArgs e)
    {
        // A cleared date input sends an empty string, which fails TryParse and turns this bound
        // off; a picked date parses to midnight of that day.
        _fromDate = DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null;
        await LoadCustomers();
    }

    private async Task OnToDateChanged(ChangeEventArgs e)
    {
        // Parsed the same way as the from date; the two dates are not compared with each other
        // here.
        _toDate = DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null;
        await LoadCustomers();
    }

    private async Task OnStatusChanged(ChangeEventArgs e)
    {
        // A null event value becomes an empty string, which means All.
        _filterStatus = e.Value?.ToString() ?? string.Empty;
        await LoadCustomers();
    }

    private async Task OnCustomerTypeChanged(ChangeEventArgs e)
    {
        // Stores the chosen option's value as it stands before refetching.
        _filterCustomerType = e.Value?.ToString() ?? string.Empty;
        await LoadCustomers();
    }

    /// <summary>
    /// Bound to oninput, not onchange, so every keystroke starts its own fetch. Overlapping fetches
    /// can finish out of order; only the latest one sets _customers.
    /// </summary>
    private async Task OnSearchInput(ChangeEventArgs e)
    {
        // Stored before the fetch, so the service sees the text including this keystroke.
        _searchText = e.Value?.ToString() ?? string.Empty;
        await LoadCustomers();
    }

    /// <summary>
    /// All five fields are cleared before a single fetch, so the service gets one unfiltered
    /// request rather than one per field.
    /// </summary>
    private async Task ResetFilters()
    {
        _fromDate = null;
        _toDate = null;
        _filterStatus = string.Empty;
        _filterCustomerType = string.Empty;
        _searchText = string.Empty;
        await LoadCustomers();
    }

    private async Task PrintReportAsync()
    {
        // Catches every exception type, so the click handler always completes without raising an
        // error.
        try
        {
            // window.print opens the browser's print dialog for the whole page, not just the
            // report container.
            await JS.InvokeVoidAsync("window.print");
        }
        catch
        {
            // JS runtime may be unavailable in some render modes; safe to ignore.
        }
    }
}
