/*
 * Renders an admin-only page that lists paid, non-demo orders with date, state, district and
 * employee filters, summary totals, client-side paging, printing and CSV export.
 * OnInitializedAsync loads the lookup lists and builds _careerMap, which links an order to an
 * employee by its normalized discount code, and then calls LoadData. LoadData fetches every order,
 * filters and sorts them in memory into _allFilteredOrders, and computes the totals and page
 * count. RefreshPagedData then slices the current page into _pagedOrders, which the table renders.
 * Changing a filter control only updates a field: the list is recomputed when Apply or Reset runs
 * LoadData, while paging just re-slices the cached list.
 */
using System.Globalization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.SharedUI.Layout;
using Microsoft.JSInterop;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin/sales-report")]
public class SalesReport : ComponentBase
{
    /// <summary>
    /// The root div carries this id, and PrintReportAsync passes it as a "#"-prefixed selector, so
    /// both uses depend on the same value.
    /// </summary>
    private const string ReportContainerId = "admin-sales-report";
    /// <summary>
    /// File name handed to the browser-side downloadCsv call by ExportCsvAsync.
    /// </summary>
    private const string ReportFileName = "admin-sales-report.csv";
    /// <summary>
    /// Shared inline styles for the filter inputs, summary amounts and table cells; changing one
    /// restyles every element that uses it.
    /// </summary>
    private const string FieldStyle = "width: 100%; background: rgba(255,255,255,0.05); border: 1px solid rgba(255,255,255,0.1); color: white; padding: 0.5rem; border-radius: 8px;";
    private const string AmountStyle = "font-size: 1.5rem; font-weight: 700; color: white;";
    private const string CellStyle = "padding: 1rem; color: #e5e7eb; font-size: 0.875rem;";
    /// <summary>
    /// Whitespace text placed between adjacent td elements of each row; it carries no data.
    /// </summary>
    private const string Separator = "\n                                ";

    /// <summary>
    /// Every order that passed the last LoadData filters, newest first. The totals, the page count
    /// and the CSV export all read this full list, not just the visible page.
    /// </summary>
    private List<Order> _allFilteredOrders = new();
    /// <summary>
    /// The slice of _allFilteredOrders for _currentPage that the table renders; RefreshPagedData
    /// rebuilds it after each page change or reload.
    /// </summary>
    private List<Order> _pagedOrders = new();
    private List<State> _states = new();
    private List<District> _districts = new();
    /// <summary>
    /// Options for the District select: all districts, or only those of the chosen state after
    /// OnStateChanged.
    /// </summary>
    private List<District> _filteredDistricts = new();
    /// <summary>
    /// Active careers sorted by name, used as the Employee select options and as the source of
    /// _careerMap.
    /// </summary>
    private List<Career> _employees = new();
    /// <summary>
    /// Maps a trimmed, upper-cased discount code to its active career, so " ab12 " and "AB12" on an
    /// order find the same employee; orders with no match display as "Direct".
    /// </summary>
    private Dictionary<string, Career> _careerMap = new();
    
    /// <summary>
    /// Filter values bound to the controls, where null means that filter is off. They are read only
    /// when LoadData runs, so editing a control alone does not change the list.
    /// </summary>
    private DateTime? _startDate;
    private DateTime? _endDate;
    private int? _selectedStateId;
    private int? _selectedDistrictId;
    private int? _selectedEmployeeId;
    
    /// <summary>
    /// Totals over all of _allFilteredOrders, set by LoadData and shown in the summary cards.
    /// </summary>
    private int _totalOrderCount;
    private decimal _totalSalesAmount;
    private decimal _totalPayableAmount;
    private decimal _totalCommissionAmount;
    
    /// <summary>
    /// One-based page number; with _pageSize 10, page 3 covers items 21 to 30 of
    /// _allFilteredOrders. LoadData never leaves _totalPages below 1, even when there are no
    /// orders.
    /// </summary>
    private int _currentPage = 1;
    private int _pageSize = 10;
    private int _totalPages = 1;

    /// <summary>
    /// Every list is read in full with GetAllAsync and filtered in memory in this component.
    /// </summary>
    [Inject] private IRepository<District> DistrictRepository { get; set; } = null!;
    [Inject] private IRepository<State> StateRepository { get; set; } = null!;
    [Inject] private IRepository<Career> CareerRepository { get; set; } = null!;
    [Inject] private IRepository<Order> OrderRepository { get; set; } = null!;
    /// <summary>
    /// Used to call the browser functions reportInterop.printSection and reportInterop.downloadCsv,
    /// which must exist on the page.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = null!;

    /// <summary>
    /// Builds the page by hand with RenderTreeBuilder. Sequence numbers must stay fixed per source
    /// position so the diff can match elements between renders. Elements emitted inside loops
    /// therefore reuse the same numbers on each pass, and a new element needs a new literal number,
    /// not a computed one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Sales Report - Admin")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", ReportContainerId);
        builder.AddAttribute(6, "class", "sales-report-page");

        // Header with print and export actions
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem;");
        builder.AddMarkupContent(9, "<h1 style=\"font-size: 1.875rem; font-weight: bold; margin: 0; color: white;\">Sales Report</h1>\n        ");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "report-actions");
        builder.AddAttribute(12, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");
        builder.OpenElement(13, "button");
        // Print acts on the rendered container, while Export CSV uses every filtered order, not
        // only the current page.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
        builder.AddAttribute(15, "class", "btn");
        builder.AddAttribute(16, "style", "padding: 0.5rem 1rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px;");
        builder.AddMarkupContent(17, "<i class=\"bi bi-printer\" style=\"margin-right: 0.4rem;\"></i>Print\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n            ");
        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportCsvAsync));
        builder.AddAttribute(21, "class", "btn btn-primary");
        builder.AddAttribute(22, "style", "padding: 0.5rem 1rem; border-radius: 8px; background: #3b82f6; color: white; border: none; font-weight: 600;");
        builder.AddMarkupContent(23, "<i class=\"bi bi-download\" style=\"margin-right: 0.4rem;\"></i>Export CSV\n            ");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n\n    \n    ");

        // Filters
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "card");
        builder.AddAttribute(27, "style", "background-color: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; padding: 1.5rem; margin-bottom: 2rem;");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1rem;");

        builder.OpenElement(30, "div");
        builder.AddMarkupContent(31, "<label style=\"display: block; margin-bottom: 0.5rem; font-size: 0.875rem; color: #9ca3af;\">Start Date</label>\n                ");
        builder.OpenElement(32, "input");
        builder.AddAttribute(33, "type", "date");
        builder.AddAttribute(34, "class", "form-control");
        builder.AddAttribute(35, "style", FieldStyle);
        // Uses the "yyyy-MM-dd" invariant format that an HTML date input reads and writes, so the
        // value round-trips whatever the server culture is.
        builder.AddAttribute(36, "value", BindConverter.FormatValue(_startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // The binder parses the input's string back into _startDate; clearing the field gives
        // null, which turns the start bound off.
        builder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => _startDate = value, _startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Tells the renderer that the onchange handler updates the value attribute, so it keeps
        // the element's value in step with the field.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\n            ");

        builder.OpenElement(39, "div");
        builder.AddMarkupContent(40, "<label style=\"display: block; margin-bottom: 0.5rem; font-size: 0.875rem; color: #9ca3af;\">End Date</label>\n                ");
        builder.OpenElement(41, "input");
        builder.AddAttribute(42, "type", "date");
        builder.AddAttribute(43, "class", "form-control");
        builder.AddAttribute(44, "style", FieldStyle);
        builder.AddAttribute(45, "value", BindConverter.FormatValue(_endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => _endDate = value, _endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(47, "\n            ");

        builder.OpenElement(48, "div");
        builder.AddMarkupContent(49, "<label style=\"display: block; margin-bottom: 0.5rem; font-size: 0.875rem; color: #9ca3af;\">State</label>\n                ");
        builder.OpenElement(50, "select");
        // The state select shows _selectedStateId, which OnStateChanged sets and Reset clears.
        builder.AddAttribute(256, "value", BindConverter.FormatValue(_selectedStateId));
        // Unlike the other selects, the state select uses a plain handler rather than a binder,
        // because a state change must also rebuild the district options and clear the district
        // choice.
        builder.AddAttribute(51, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStateChanged));
        builder.AddAttribute(52, "class", "form-control");
        builder.AddAttribute(53, "style", FieldStyle);
        builder.OpenElement(54, "option");
        // The "All ..." options have an empty value, which OnStateChanged and the int? binders
        // turn into null, disabling that filter.
        builder.AddAttribute(55, "value");
        builder.AddContent(56, "All States");
        builder.CloseElement();
        foreach (var state in _states)
        {
            builder.OpenElement(57, "option");
            builder.AddAttribute(58, "value", state.Id);
            builder.AddContent(59, state.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(60, "\n            ");

        builder.OpenElement(61, "div");
        builder.AddMarkupContent(62, "<label style=\"display: block; margin-bottom: 0.5rem; font-size: 0.875rem; color: #9ca3af;\">District</label>\n                ");
        builder.OpenElement(63, "select");
        builder.AddAttribute(64, "class", "form-control");
        builder.AddAttribute(65, "style", FieldStyle);
        builder.AddAttribute(66, "value", BindConverter.FormatValue(_selectedDistrictId));
        // Binds the District select to _selectedDistrictId; the empty "All Districts" value
        // converts to null.
        builder.AddAttribute(67, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => _selectedDistrictId = value, _selectedDistrictId));
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(68, "option");
        builder.AddAttribute(69, "value");
        builder.AddContent(70, "All Districts");
        builder.CloseElement();
        foreach (var district in _filteredDistricts)
        {
            builder.OpenElement(71, "option");
            builder.AddAttribute(72, "value", district.Id);
            builder.AddContent(73, district.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(74, "\n            ");

        builder.OpenElement(75, "div");
        builder.AddMarkupContent(76, "<label style=\"display: block; margin-bottom: 0.5rem; font-size: 0.875rem; color: #9ca3af;\">Employee</label>\n                ");
        builder.OpenElement(77, "select");
        builder.AddAttribute(78, "class", "form-control");
        builder.AddAttribute(79, "style", FieldStyle);
        builder.AddAttribute(80, "value", BindConverter.FormatValue(_selectedEmployeeId));
        // Employee ids come only from active careers, so an inactive employee cannot be chosen
        // here.
        builder.AddAttribute(81, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => _selectedEmployeeId = value, _selectedEmployeeId));
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(82, "option");
        builder.AddAttribute(83, "value");
        builder.AddContent(84, "All Employees");
        builder.CloseElement();
        foreach (var employee in _employees)
        {
            builder.OpenElement(85, "option");
            builder.AddAttribute(86, "value", employee.Id);
            builder.AddContent(87, employee.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(88, "\n            ");

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "style", "display: flex; align-items: flex-end; gap: 0.5rem;");
        builder.OpenElement(91, "button");
        // Filters take effect only here or through Reset: Apply returns to page 1 and reruns
        // LoadData.
        builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyFilters));
        builder.AddAttribute(93, "class", "btn btn-primary");
        builder.AddAttribute(94, "style", "padding: 0.5rem 1.25rem; border-radius: 8px; background: #3b82f6; color: white; border: none; font-weight: 600; cursor: pointer; flex-grow: 1;");
        builder.AddContent(95, "Apply");
        builder.CloseElement();
        builder.AddMarkupContent(96, "\n                ");
        builder.OpenElement(97, "button");
        builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
        builder.AddAttribute(99, "class", "btn");
        builder.AddAttribute(100, "style", "padding: 0.5rem 1.25rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px; cursor: pointer;");
        builder.AddContent(101, "Reset");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(102, "\n\n    \n    ");

        // Summary cards
        builder.OpenElement(103, "div");
        // The cards summarize all filtered orders across every page, not only the rows shown.
        builder.AddAttribute(104, "style", "margin-bottom: 2rem; display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1.5rem;");

        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "card");
        builder.AddAttribute(107, "style", "background: linear-gradient(135deg, rgba(59, 130, 246, 0.1), rgba(37, 99, 235, 0.1)); border: 1px solid rgba(59, 130, 246, 0.2); border-radius: 12px; padding: 1.25rem;");
        builder.AddMarkupContent(108, "<div style=\"color: #60a5fa; font-size: 0.75rem; font-weight: 700; text-transform: uppercase; margin-bottom: 0.5rem; letter-spacing: 0.05em;\">Total Sales</div>\n            ");
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "style", AmountStyle);
        builder.AddMarkupContent(111, "₹");
        // N2 uses the current culture's separators with two decimals, so 1234.5 shows as
        // "1,234.50" under an English culture.
        builder.AddContent(112, _totalSalesAmount.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(113, "\n        ");

        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "card");
        builder.AddAttribute(116, "style", "background: linear-gradient(135deg, rgba(16, 185, 129, 0.1), rgba(5, 150, 105, 0.1)); border: 1px solid rgba(16, 185, 129, 0.2); border-radius: 12px; padding: 1.25rem;");
        builder.AddMarkupContent(117, "<div style=\"color: #34d399; font-size: 0.75rem; font-weight: 700; text-transform: uppercase; margin-bottom: 0.5rem; letter-spacing: 0.05em;\">Total Collected</div>\n            ");
        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "style", AmountStyle);
        builder.AddMarkupContent(120, "₹");
        builder.AddContent(121, _totalPayableAmount.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(122, "\n        ");

        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "card");
        builder.AddAttribute(125, "style", "background: linear-gradient(135deg, rgba(139, 92, 246, 0.1), rgba(124, 58, 237, 0.1)); border: 1px solid rgba(139, 92, 246, 0.2); border-radius: 12px; padding: 1.25rem;");
        builder.AddMarkupContent(126, "<div style=\"color: #a78bfa; font-size: 0.75rem; font-weight: 700; text-transform: uppercase; margin-bottom: 0.5rem; letter-spacing: 0.05em;\">Commissions</div>\n            ");
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "style", AmountStyle);
        builder.AddMarkupContent(129, "₹");
        builder.AddContent(130, _totalCommissionAmount.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(131, "\n        ");

        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "card");
        builder.AddAttribute(134, "style", "background: linear-gradient(135deg, rgba(245, 158, 11, 0.1), rgba(217, 119, 6, 0.1)); border: 1px solid rgba(245, 158, 11, 0.2); border-radius: 12px; padding: 1.25rem;");
        builder.AddMarkupContent(135, "<div style=\"color: #fbbf24; font-size: 0.75rem; font-weight: 700; text-transform: uppercase; margin-bottom: 0.5rem; letter-spacing: 0.05em;\">Balance (Net)</div>\n            ");
        builder.OpenElement(136, "div");
        builder.AddAttribute(137, "style", AmountStyle);
        builder.AddMarkupContent(138, "₹");
        // Balance is collected minus commission: with 1,000.00 payable and 150.00 commission, the
        // card shows 850.00.
        builder.AddContent(139, (_totalPayableAmount - _totalCommissionAmount).ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(140, "\n        ");

        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "card");
        builder.AddAttribute(143, "style", "background: rgba(255, 255, 255, 0.05); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; padding: 1.25rem;");
        builder.AddMarkupContent(144, "<div style=\"color: #9ca3af; font-size: 0.75rem; font-weight: 700; text-transform: uppercase; margin-bottom: 0.5rem; letter-spacing: 0.05em;\">Order Count</div>\n            ");
        builder.OpenElement(145, "div");
        builder.AddAttribute(146, "style", AmountStyle);
        builder.AddContent(147, _totalOrderCount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(148, "\n\n    \n    ");

        // Orders table
        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "card");
        builder.AddAttribute(151, "style", "background-color: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; overflow: hidden;");
        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "style", "overflow-x: auto;");
        builder.OpenElement(154, "table");
        builder.AddAttribute(155, "style", "width: 100%; border-collapse: collapse; text-align: left;");
        builder.AddMarkupContent(156, "<thead><tr style=\"background-color: rgba(255, 255, 255, 0.05); border-bottom: 1px solid rgba(255, 255, 255, 0.1);\"><th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem;\">Order No</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem;\">Date</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem;\">Employee</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem;\">Location</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem; text-align: right;\">Amount</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem; text-align: right;\">Payable</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem; text-align: right;\">Comm.</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem; text-align: right;\">Balance</th>\n                        <th style=\"padding: 1rem; font-weight: 600; color: #9ca3af; font-size: 0.875rem; text-align: center;\">Status</th></tr></thead>\n                ");
        builder.OpenElement(157, "tbody");
        if (_pagedOrders == null)
        {
            builder.AddMarkupContent(158, "<tr><td colspan=\"9\" style=\"padding: 3rem; text-align: center; color: #9ca3af;\"><div class=\"spinner\" style=\"margin-bottom: 1rem;\"></div>\n                                Loading sales data...\n                            </td></tr>");
        }
        else if (!_pagedOrders.Any())
        {
            builder.AddMarkupContent(159, "<tr><td colspan=\"9\" style=\"padding: 3rem; text-align: center; color: #9ca3af;\">No sales found for the selected filters.</td></tr>");
        }
        else
        {
            foreach (var order in _pagedOrders)
            {
                // Looks up the employee with the same trim-and-upper-case normalization used to
                // build _careerMap. When nothing matches, career is null and the row shows
                // "Direct" with no location.
                var career = _careerMap.GetValueOrDefault(order.DiscountCode?.Trim().ToUpper() ?? "");
                builder.OpenElement(160, "tr");
                builder.AddAttribute(161, "style", "border-bottom: 1px solid rgba(255, 255, 255, 0.05); transition: background-color 0.2s;");

                builder.OpenElement(162, "td");
                builder.AddAttribute(163, "style", "padding: 1rem; font-family: monospace; color: #60a5fa; font-weight: 500;");
                builder.AddContent(164, order.OrderNumber);
                builder.CloseElement();
                builder.AddMarkupContent(165, Separator);

                builder.OpenElement(166, "td");
                builder.AddAttribute(167, "style", CellStyle);
                // CreatedAt is converted to local time for display, as the date filter compares it.
                builder.AddContent(168, order.CreatedAt.ToLocalTime().ToString("dd MMM yyyy"));
                builder.CloseElement();
                builder.AddMarkupContent(169, Separator);

                builder.OpenElement(170, "td");
                builder.AddAttribute(171, "style", CellStyle);
                builder.AddContent(172, career?.Name ?? "Direct");
                builder.CloseElement();
                builder.AddMarkupContent(173, Separator);

                builder.OpenElement(174, "td");
                builder.AddAttribute(175, "style", "padding: 1rem; font-size: 0.75rem; color: #9ca3af;");
                if (career != null)
                {
                    // State and district names come from the career's ids, not from the order; an
                    // id with no matching entry shows "-".
                    var stateName = _states.FirstOrDefault(s => s.Id == career.StateId)?.Name ?? "-";
                    var districtName = _districts.FirstOrDefault(d => d.Id == career.DistrictId)?.Name ?? "-";
                    builder.OpenElement(176, "span");
                    builder.AddContent(177, stateName);
                    builder.AddContent(178, ", ");
                    builder.AddContent(179, districtName);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(180, "<span>-</span>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(181, Separator);

                builder.OpenElement(182, "td");
                builder.AddAttribute(183, "style", "padding: 1rem; text-align: right; color: #e5e7eb; font-weight: 500;");
                builder.AddMarkupContent(184, "₹");
                builder.AddContent(185, order.TotalAmount.ToString("N2"));
                builder.CloseElement();
                builder.AddMarkupContent(186, Separator);

                builder.OpenElement(187, "td");
                builder.AddAttribute(188, "style", "padding: 1rem; text-align: right; color: #10b981; font-weight: 600;");
                builder.AddMarkupContent(189, "₹");
                builder.AddContent(190, order.PayableAmount.ToString("N2"));
                builder.CloseElement();
                builder.AddMarkupContent(191, Separator);

                builder.OpenElement(192, "td");
                builder.AddAttribute(193, "style", "padding: 1rem; text-align: right; color: #a78bfa; font-weight: 500;");
                builder.AddMarkupContent(194, "₹");
                builder.AddContent(195, order.CommissionAmount.ToString("N2"));
                builder.CloseElement();
                builder.AddMarkupContent(196, Separator);

                builder.OpenElement(197, "td");
                builder.AddAttribute(198, "style", "padding: 1rem; text-align: right; color: #fbbf24; font-weight: 600;");
                builder.AddMarkupContent(199, "₹");
                // The per-row balance uses the same payable-minus-commission rule as the summary
                // card.
                builder.AddContent(200, (order.PayableAmount - order.CommissionAmount).ToString("N2"));
                builder.CloseElement();
                builder.AddMarkupContent(201, Separator);

                // Only the Paid status gets the green pill; any other status is drawn in amber.
                var isPaid = order.Status == OrderStatus.Paid;
                builder.OpenElement(202, "td");
                builder.AddAttribute(203, "style", "padding: 1rem; text-align: center;");
                builder.OpenElement(204, "span");
                builder.AddAttribute(205, "style",
                    "padding: 0.25rem 0.625rem; border-radius: 9999px; font-size: 0.7rem; font-weight: 700; text-transform: uppercase;\n                                        background: "
                    + (isPaid ? "rgba(16, 185, 129, 0.15)" : "rgba(245, 158, 11, 0.15)")
                    + ";\n                                        color: "
                    + (isPaid ? "#10b981" : "#f59e0b")
                    + "; border: 1px solid "
                    + (isPaid ? "rgba(16, 185, 129, 0.2)" : "rgba(245, 158, 11, 0.2)")
                    + ";");
                builder.AddContent(206, order.Status);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Pagination
        if (_totalPages > 1)
        {
            // The pager appears only when there is more than one page.
            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "style", "padding: 1rem; display: flex; justify-content: space-between; align-items: center; background-color: rgba(255, 255, 255, 0.02); border-top: 1px solid rgba(255, 255, 255, 0.1);");
            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "style", "color: #9ca3af; font-size: 0.875rem;");
            builder.AddMarkupContent(211, "\n                    Showing ");
            // The range is one-based and clipped to the total: on page 3 of 23 orders at 10 per
            // page, it reads "Showing 21 to 23 of 23".
            builder.AddContent(212, (_currentPage - 1) * _pageSize + 1);
            builder.AddContent(213, " to ");
            builder.AddContent(214, Math.Min(_currentPage * _pageSize, _totalOrderCount));
            builder.AddContent(215, " of ");
            builder.AddContent(216, _totalOrderCount);
            builder.AddMarkupContent(217, " orders\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(218, "\n                ");
            builder.OpenElement(219, "div");
            builder.AddAttribute(220, "style", "display: flex; gap: 0.25rem;");
            builder.OpenElement(221, "button");
            builder.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
            // Previous is disabled on the first page and Next on the last, matching the guards in
            // PrevPage and NextPage.
            builder.AddAttribute(223, "disabled", _currentPage == 1);
            builder.AddAttribute(224, "class", "page-btn");
            builder.AddMarkupContent(225, "\n                        Previous\n                    ");
            builder.CloseElement();
            for (var i = 1; i <= _totalPages; i++)
            {
                // Copies the loop counter because every lambda would otherwise capture the same
                // variable i, and after the loop all buttons would go to _totalPages + 1.
                var pageNum = i;
                builder.OpenElement(226, "button");
                builder.AddAttribute(227, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pageNum)));
                // Marks the current page's button with the active class defined in the style block
                // below.
                builder.AddAttribute(228, "class", "page-btn " + (pageNum == _currentPage ? "active" : ""));
                builder.AddContent(229, pageNum);
                builder.CloseElement();
            }
            builder.OpenElement(230, "button");
            builder.AddAttribute(231, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddAttribute(232, "disabled", _currentPage == _totalPages);
            builder.AddAttribute(233, "class", "page-btn");
            builder.AddMarkupContent(234, "\n                        Next\n                    ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(235, "\n\n\n");
        // Styles for the pager buttons and the spinner are emitted inline with the page.
        builder.AddMarkupContent(236, "<style>\n    .page-btn {\n        padding: 0.375rem 0.75rem;\n        background: rgba(255, 255, 255, 0.05);\n        border: 1px solid rgba(255, 255, 255, 0.1);\n        color: #9ca3af;\n        border-radius: 6px;\n        font-size: 0.8125rem;\n        cursor: pointer;\n        transition: all 0.2s;\n    }\n    .page-btn:hover:not(:disabled) {\n        background: rgba(255, 255, 255, 0.1);\n        color: white;\n    }\n    .page-btn.active {\n        background: #3b82f6;\n        color: white;\n        border-color: #3b82f6;\n    }\n    .page-btn:disabled {\n        opacity: 0.5;\n        cursor: not-allowed;\n    }\n    .spinner {\n        width: 24px;\n        height: 24px;\n        border: 3px solid rgba(255,255,255,0.1);\n        border-top-color: #3b82f6;\n        border-radius: 50%;\n        animation: spin 1s linear infinite;\n        margin: 0 auto;\n    }\n    @keyframes spin { to { transform: rotate(360deg); } }\n</style>");
    }

    /// <summary>
    /// Loads the lookup lists once, then the first page of orders. States and districts are sorted
    /// by name for the selects, and only active careers are kept.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var states = await StateRepository.GetAllAsync();
        _states = states.OrderBy(s => s.Name).ToList();
        
        var districts = await DistrictRepository.GetAllAsync();
        _districts = districts.OrderBy(d => d.Name).ToList();
        _filteredDistricts = _districts.ToList();

        var careers = await CareerRepository.GetAllAsync();
        _employees = careers.Where(c => c.IsActive).OrderBy(c => c.Name).ToList();
        
        // If two active careers share a normalized discount code, the later one in name order
        // overwrites the earlier, so orders with that code show the later career. Careers with a
        // null or empty code are never added.
        foreach (var c in _employees)
        {
            if (!string.IsNullOrEmpty(c.DiscountCode))
            {
                _careerMap[c.DiscountCode.Trim().ToUpper()] = c;
            }
        }

        // Runs with every filter null and _currentPage 1, so the first view holds every paid,
        // non-demo order.
        await LoadData();
    }

    /// <summary>
    /// A numeric value narrows the district options to that state. Anything else, such as the empty
    /// "All States" value, clears the state and restores all districts. Orders are not reloaded
    /// here; Apply does that.
    /// </summary>
    private async Task OnStateChanged(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out var stateId))
        {
            _selectedStateId = stateId;
            _filteredDistricts = _districts.Where(d => d.StateId == stateId).ToList();
        }
        else
        {
            _selectedStateId = null;
            _filteredDistricts = _districts.ToList();
        }
        // The district choice is always cleared, since the previous district may not belong to the
        // new state.
        _selectedDistrictId = null;
    }

    /// <summary>
    /// Recomputes the filtered list, totals and page count from scratch, then refreshes the current
    /// page. It does not reset _currentPage, so callers that change filters set it to 1 first.
    /// </summary>
    private async Task LoadData()
    {
        // Both lists are fetched in full on every call and filtered in memory. The careers here
        // include inactive ones, unlike _employees and _careerMap.
        var orders = await OrderRepository.GetAllAsync();
        var careers = await CareerRepository.GetAllAsync();

        // Only Paid orders whose LicenseType is not "Demo" are ever counted or listed.
        var query = orders.Where(o => o.Status == OrderStatus.Paid && o.LicenseType != "Demo");

        // Both date bounds are inclusive whole days. Only the date part of CreatedAt, in local time
        // as the table shows it, is compared, so an order at 23:59 on the end date is kept.
        if (_startDate.HasValue) query = query.Where(o => o.CreatedAt.ToLocalTime().Date >= _startDate.Value.Date);
        if (_endDate.HasValue) query = query.Where(o => o.CreatedAt.ToLocalTime().Date <= _endDate.Value.Date);
        // Employee, state and district filters are resolved through careers: their conditions are
        // ANDed over each career, and the normalized discount codes of the careers that match
        // become the set an order's code must be in. For example, state 2 alone keeps orders whose
        // code belongs to any career in state 2.
        if (_selectedEmployeeId.HasValue || _selectedStateId.HasValue || _selectedDistrictId.HasValue)
        {
            // Null codes are dropped before ToHashSet, so each order's membership check is a hash
            // lookup.
            var matchingCareerDiscountCodes = careers
                .Where(c => (!_selectedEmployeeId.HasValue || c.Id == _selectedEmployeeId.Value) &&
                            (!_selectedStateId.HasValue || c.StateId == _selectedStateId.Value) &&
                            (!_selectedDistrictId.HasValue || c.DistrictId == _selectedDistrictId.Value))
                .Select(c => c.DiscountCode?.Trim().ToUpper())
                .Where(d => d != null)
                .ToHashSet();

            // Orders without a discount code are excluded whenever any of these three filters is
            // set, so "Direct" orders never appear in such a view.
            query = query.Where(o => !string.IsNullOrEmpty(o.DiscountCode) && matchingCareerDiscountCodes.Contains(o.DiscountCode.Trim().ToUpper()));
        }

        // Newest orders come first, so page 1 shows the most recent sales.
        _allFilteredOrders = query.OrderByDescending(o => o.CreatedAt).ToList();
        _totalOrderCount = _allFilteredOrders.Count;
        _totalSalesAmount = _allFilteredOrders.Sum(o => o.TotalAmount);
        _totalPayableAmount = _allFilteredOrders.Sum(o => o.PayableAmount);
        _totalCommissionAmount = _allFilteredOrders.Sum(o => o.CommissionAmount);
        
        // Rounds up so a partial last page counts: 23 orders at 10 per page gives 3 pages. Zero
        // orders gives 0, which the next line raises to 1 so the paging math stays valid.
        _totalPages = (int)Math.Ceiling((double)_totalOrderCount / _pageSize);
        if (_totalPages == 0) _totalPages = 1;

        RefreshPagedData();
    }

    /// <summary>
    /// Takes the _currentPage slice of the cached list without refetching; page 3 at 10 per page
    /// skips 20 and takes up to 10.
    /// </summary>
    private void RefreshPagedData()
    {
        _pagedOrders = _allFilteredOrders
            .Skip((_currentPage - 1) * _pageSize)
            .Take(_pageSize)
            .ToList();
    }

    /// <summary>
    /// Returns to page 1 before reloading, because the new result may have fewer pages than the
    /// current page number.
    /// </summary>
    private async Task ApplyFilters()
    {
        _currentPage = 1;
        await LoadData();
    }

    /// <summary>
    /// Clears every filter, restores the full district list and reloads from page 1, giving the
    /// same result as the initial load.
    /// </summary>
    private async Task ResetFilters()
    {
        _startDate = null;
        _endDate = null;
        _selectedStateId = null;
        _selectedDistrictId = null;
        _selectedEmployeeId = null;
        _filteredDistricts = _districts.ToList();
        _currentPage = 1;
        await LoadData();
    }

    private async Task PrintReportAsync()
    {
        // Passes the page title and the CSS selector of the report container to the browser-side
        // print function.
        await JS.InvokeVoidAsync("reportInterop.printSection", "Sales Report", "#" + ReportContainerId);
    }

    private async Task ExportCsvAsync()
    {
        // Sends every filtered order as rows of strings, together with the file name.
        await JS.InvokeVoidAsync("reportInterop.downloadCsv", ReportFileName, BuildCsvRows());
    }

    /// <summary>
    /// Builds the CSV content as string arrays: one header row, then one row per filtered order in
    /// the same newest-first order, with ten columns matching the header. Location is split into
    /// separate State and District columns, unlike the table.
    /// </summary>
    private List<string[]> BuildCsvRows()
    {
        var rows = new List<string[]>
        {
            new[] { "Order No", "Date", "Employee", "State", "District", "Amount", "Payable", "Commission", "Balance", "Status" }
        };

        foreach (var order in _allFilteredOrders)
        {
            // Uses the same normalized lookup as the table; orders without a matching active
            // career export as "Direct", with "-" for state and district.
            var career = _careerMap.GetValueOrDefault(order.DiscountCode?.Trim().ToUpper() ?? string.Empty);
            // Yields "-" when there is no career, when its StateId has no value, or when no state
            // has that id; the district follows the same rule.
            var state = career?.StateId is { } stateId
                ? _states.FirstOrDefault(s => s.Id == stateId)?.Name ?? "-"
                : "-";
            var district = career?.DistrictId is { } districtId
                ? _districts.FirstOrDefault(d => d.Id == districtId)?.Name ?? "-"
                : "-";

            // Dates and amounts use the same formats as the table, and the balance column repeats
            // the payable-minus-commission rule.
            rows.Add(new[]
            {
                order.OrderNumber,
                order.CreatedAt.ToLocalTime().ToString("dd MMM yyyy"),
                career?.Name ?? "Direct",
                state,
                district,
                order.TotalAmount.ToString("N2"),
                order.PayableAmount.ToString("N2"),
                order.CommissionAmount.ToString("N2"),
                (order.PayableAmount - order.CommissionAmount).ToString("N2"),
                order.Status.ToString()
            });
        }

        return rows;
    }

    /// <summary>
    /// Moves back one page and re-slices; does nothing on page 1.
    /// </summary>
    private void PrevPage()
    {
        if (_currentPage > 1)
        {
            _currentPage--;
            RefreshPagedData();
        }
    }

    /// <summary>
    /// Moves forward one page and re-slices; does nothing on the last page.
    /// </summary>
    private void NextPage()
    {
        if (_currentPage < _totalPages)
        {
            _currentPage++;
            RefreshPagedData();
        }
    }

    /// <summary>
    /// Sets the page without a range check; the pager only offers 1 to _totalPages.
    /// </summary>
    private void GoToPage(int p)
    {
        _currentPage = p;
        RefreshPagedData();
    }
}
