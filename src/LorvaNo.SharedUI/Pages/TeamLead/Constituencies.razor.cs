/*
 * Renders a team lead's page of allotted constituencies, each row showing its district, its first
 * assigned employee with a phone link, and that employee's sales count, commission and sales
 * total. On initialization it loads the report, then a separate unfiltered list from which the
 * district dropdown is built. Every filter change (date preset, from/to date, district, search
 * text, reset) updates a field and calls LoadData again, which passes all filters to the portal
 * service in one call. The render methods then read the shared fields to draw the header counters,
 * the filter bar, the summary totals and the table. A load counter makes sure only the newest
 * report replaces the shown data when several requests overlap.
 */
#pragma warning disable 1591
namespace LorvaNo.SharedUI.Pages.TeamLead
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.Extensions.Configuration;
    using Microsoft.JSInterop;
    using System.ComponentModel.DataAnnotations;
    using LorvaNo.Domain.Entities;
    using LorvaNo.Domain;
    using LorvaNo.SharedUI.Services;
    using LorvaNo.SharedUI.Layout;


    /// <summary>
    /// Only users in the TeamLead or Admin role can reach the page, and both the singular and
    /// plural routes open the same component.
    /// </summary>
    [Authorize(Roles = "TeamLead,Admin")]
    [Layout(typeof(TeamLeadLayout))]
    [Route("/teamlead/constituency")]
    [Route("/teamlead/constituencies")]
    public class Constituencies : ComponentBase
    {
        /// <summary>
        /// Used only by PrintReportAsync to open the browser's print dialog.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// Supplies both the filtered report in LoadData and the unfiltered list used for the
        /// district dropdown.
        /// </summary>
        [Inject]
        private ITeamLeadPortalService PortalService { get; set; } = default!;

        /// <summary>
        /// Rows of the latest accepted report; the table, the empty-state checks and the three
        /// summary totals all read this list.
        /// </summary>
        private List<TeamLeadConstituencyDetailDto> _constituencies = new();
        
        /// <summary>
        /// Header counters copied from the report as reported by the service, not counted from the
        /// filtered rows, so they can differ from the "Showing" count.
        /// </summary>
        private int _allocatedCount;
        private int _assignedEmployeesCount;

        /// <summary>
        /// Dropdown entries, one per district Id and sorted by name; built once at initialization
        /// and not rebuilt when filters change.
        /// </summary>
        private List<DistrictOption> _districtOptions = new();

        /// <summary>
        /// Starts true so the first render shows the loading text; LoadData is the only place that
        /// clears it.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Incremented on every LoadData call; a response is applied only if its number still
        /// matches this value.
        /// </summary>
        private int _latestLoad;
        /// <summary>
        /// One of today, week, month, year, all, or "custom" after a date is typed; it is sent to
        /// the service and decides which preset button is highlighted.
        /// </summary>
        private string _selectedPreset = "all";
        
        /// <summary>
        /// Null means no bound on that side; the presets set both, and the date inputs set one at a
        /// time.
        /// </summary>
        private DateTime? _fromDate;
        private DateTime? _toDate;
        
        /// <summary>
        /// Zero means all districts and matches the value of the first dropdown option.
        /// </summary>
        private int _filterDistrictId = 0;
        private string _searchText = string.Empty;


        /// <summary>
        /// Id is what the select carries as its value; Name is the visible text.
        /// </summary>
        public record DistrictOption(int Id, string Name);

        /// <summary>
        /// Shared inline styles spliced into the markup strings of the labels, inputs and table
        /// header cells.
        /// </summary>
        private const string LabelStyle = "display: block; color: var(--text-muted, #9ca3af); font-size: 0.8rem; font-weight: 600; margin-bottom: 0.4rem;";
        private const string FieldStyle = "border: 1px solid rgba(255,255,255,0.15); border-radius: 8px;";
        private const string HeaderCellStyle = "padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase;";

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder; each call's sequence number marks its
        /// place in the source for the diff and must stay the same for that call site across
        /// renders, including inside loops.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The page title is given as a child-content fragment of the PageTitle component.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(2, "Allotted Constituencies & Employees")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\n\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "animate-fade-in");
            builder.AddAttribute(6, "style", "max-width: 1250px;");

            // Page header with counters and print button
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1rem;");
            builder.AddMarkupContent(9,
                "<div><h2 style=\"margin: 0; font-weight: 700;\">Allotted Constituencies & Employees</h2>\n            " +
                "<p style=\"color: var(--text-muted, #9ca3af); margin: 0.25rem 0 0 0;\">View your assigned constituencies, employee contact details, and sales performance</p></div>\n        ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "display: flex; gap: 0.75rem; align-items: center; flex-wrap: wrap;");

            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "badge");
            builder.AddAttribute(14, "style", "background: rgba(245, 158, 11, 0.2); color: #f59e0b; border: 1px solid rgba(245, 158, 11, 0.4); padding: 0.5rem 1rem; font-size: 0.9rem;");
            builder.AddMarkupContent(15, "\n                🏛\uFE0F ");
            // Shows the report's allocated count, which stays at zero until the first report
            // arrives.
            builder.AddContent(16, _allocatedCount);
            builder.AddMarkupContent(17, " Constituencies Allotted\n            ");
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n            ");

            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "badge");
            builder.AddAttribute(21, "style", "background: rgba(16, 185, 129, 0.2); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.4); padding: 0.5rem 1rem; font-size: 0.9rem;");
            builder.AddMarkupContent(22, "\n                👥 ");
            builder.AddContent(23, _assignedEmployeesCount);
            builder.AddMarkupContent(24, " Assigned Employees\n            ");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n            ");

            builder.OpenElement(26, "button");
            // The handler is an async method; the event callback awaits it and re-renders
            // afterwards.
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
            builder.AddAttribute(28, "class", "btn btn-sm btn-outline-light");
            builder.AddAttribute(29, "style", "border-radius: 8px;");
            builder.AddMarkupContent(30, "<i class=\"bi bi-printer me-1\"></i> Print\n            ");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The loading text appears only for the first load, because _isLoading is never set
            // back to true.
            if (_isLoading)
            {
                builder.AddMarkupContent(31, "<p style=\"color: var(--text-muted);\">Loading constituency data...</p>");
            }
            else if (!_constituencies.Any() && string.IsNullOrEmpty(_searchText) && _filterDistrictId == 0)
            {
                // Chosen only when the list is empty with no search text and no district filter;
                // the date range is not part of this test, so a date filter that matches nothing
                // also lands here and the filter bar is not drawn.
                builder.AddMarkupContent(32,
                    "<div style=\"text-align: center; padding: 4rem 2rem; background: rgba(255, 255, 255, 0.02); border-radius: 16px; border: 1px dashed rgba(255, 255, 255, 0.1);\">" +
                    "<div style=\"font-size: 3rem; margin-bottom: 1rem;\">🏛\uFE0F</div>\n            " +
                    "<h3 style=\"margin: 0 0 0.5rem 0; font-weight: 700;\">No Constituencies Allotted Yet</h3>\n            " +
                    "<p style=\"color: var(--text-muted); margin: 0;\">Please contact your administrator to allocate assembly constituencies to your account.</p></div>");
            }
            else
            {
                // Filters and summary are drawn both for a non-empty result and for an empty
                // result under a search or district filter, so the user can change the filters.
                RenderFilters(builder);
                RenderSummary(builder);

                // An empty list here means the current search or district filter matched nothing.
                if (!_constituencies.Any())
                {
                    builder.AddMarkupContent(164,
                        "<div style=\"padding: 3rem 2rem; text-align: center; background: rgba(255, 255, 255, 0.02); border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);\">" +
                        "<p style=\"color: var(--text-muted); margin: 0;\">No constituencies match the selected filters.</p></div>");
                }
                else
                {
                    RenderTable(builder);
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Draws the preset buttons, the district select, both date inputs, the search box and,
        /// when any filter is set, a reset button.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "style", "background: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.08); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");

            // Date preset buttons
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "style", "display: flex; gap: 0.5rem; flex-wrap: wrap; margin-bottom: 1rem; align-items: center; border-bottom: 1px solid rgba(255, 255, 255, 0.05); padding-bottom: 0.75rem;");
            builder.AddMarkupContent(37,
                "<span style=\"color: var(--text-muted, #9ca3af); font-size: 0.82rem; font-weight: 600; margin-right: 0.5rem;\">" +
                "<i class=\"bi bi-funnel-fill me-1\" style=\"color: #60a5fa;\"></i> Date Quick Filters:\n                </span>\n                ");

            // Each pair is the preset key sent to SetDatePreset and the button's label.
            var presets = new[]
            {
                ("today", "Today"),
                ("week", "This Week"),
                ("month", "This Month"),
                ("year", "This Year"),
                ("all", "All Time")
            };
            foreach (var (preset, label) in presets)
            {
                // The All Time button is also highlighted when the preset is empty; after a date
                // is typed the preset is "custom", so no button is highlighted.
                var isActive = preset == "all"
                    ? string.IsNullOrEmpty(_selectedPreset) || _selectedPreset == "all"
                    : _selectedPreset == preset;

                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "type", "button");
                builder.AddAttribute(40, "class", "btn btn-sm " + (isActive ? "btn-warning" : "btn-outline-secondary"));
                // The loop variable is captured per iteration, so each button passes its own
                // preset key.
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDatePreset(preset)));
                builder.AddAttribute(42, "style", "border-radius: 6px; font-size: 0.78rem; padding: 0.25rem 0.75rem;");
                builder.AddContent(43, label);
                builder.CloseElement();
                builder.AddMarkupContent(44, "\n                ");
            }
            builder.CloseElement();
            builder.AddMarkupContent(72, "\n\n            \n            ");

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(180px, 1fr)); gap: 1rem; align-items: end;");

            // District filter
            builder.OpenElement(75, "div");
            builder.AddMarkupContent(76,
                "<label style=\"" + LabelStyle + "\"><i class=\"bi bi-geo-alt-fill me-1\" style=\"color: #60a5fa;\"></i> Filter by District\n                    </label>\n                    ");
            builder.OpenElement(77, "select");
            // The select's value follows _filterDistrictId, so after a reset it shows the "All
            // Districts" option with value 0.
            builder.AddAttribute(78, "value", _filterDistrictId);
            builder.AddAttribute(79, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnDistrictChanged));
            builder.AddAttribute(80, "class", "form-select bg-dark text-light");
            builder.AddAttribute(81, "style", FieldStyle);
            builder.OpenElement(82, "option");
            builder.AddAttribute(83, "value", "0");
            builder.AddAttribute(84, "class", "text-white");
            builder.AddContent(85, "All Districts (");
            // The count is of distinct districts in the dropdown, not of districts in the current
            // result.
            builder.AddContent(86, _districtOptions.Count);
            builder.AddContent(87, ")");
            builder.CloseElement();
            foreach (var district in _districtOptions)
            {
                builder.OpenElement(88, "option");
                builder.AddAttribute(89, "value", district.Id);
                builder.AddAttribute(90, "class", "text-white");
                builder.AddContent(91, district.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(92, "\n\n                \n                ");

            // From date
            builder.OpenElement(93, "div");
            builder.AddMarkupContent(94,
                "<label style=\"" + LabelStyle + "\"><i class=\"bi bi-calendar-event me-1\" style=\"color: #10b981;\"></i> From Date\n                    </label>\n                    ");
            builder.OpenElement(95, "input");
            builder.AddAttribute(96, "type", "date");
            // The date input needs the yyyy-MM-dd form; a null date gives a null value and an
            // empty field.
            builder.AddAttribute(97, "value", _fromDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(98, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnFromDateChanged));
            builder.AddAttribute(99, "class", "form-control bg-dark text-light");
            builder.AddAttribute(100, "style", FieldStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(101, "\n\n                \n                ");

            // To date
            builder.OpenElement(102, "div");
            builder.AddMarkupContent(103,
                "<label style=\"" + LabelStyle + "\"><i class=\"bi bi-calendar-event-fill me-1\" style=\"color: #10b981;\"></i> To Date\n                    </label>\n                    ");
            builder.OpenElement(104, "input");
            builder.AddAttribute(105, "type", "date");
            builder.AddAttribute(106, "value", _toDate?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(107, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnToDateChanged));
            builder.AddAttribute(108, "class", "form-control bg-dark text-light");
            builder.AddAttribute(109, "style", FieldStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(110, "\n\n                \n                ");

            // Search
            builder.OpenElement(111, "div");
            builder.AddMarkupContent(112,
                "<label style=\"" + LabelStyle + "\"><i class=\"bi bi-search me-1\" style=\"color: #f59e0b;\"></i> Search\n                    </label>\n                    ");
            builder.OpenElement(113, "input");
            builder.AddAttribute(114, "type", "text");
            builder.AddAttribute(115, "placeholder", "Search constituency...");
            builder.AddAttribute(116, "value", _searchText);
            // Bound to oninput, so every keystroke stores the text and starts a new LoadData; the
            // load counter discards any slower, older reply.
            builder.AddAttribute(117, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchInput));
            builder.AddAttribute(118, "class", "form-control bg-dark text-light");
            builder.AddAttribute(119, "style", FieldStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(120, "\n\n                \n                ");

            // Reset
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "style", "display: flex; align-items: center;");
            // The reset button appears only while a district, a date or search text is set; a
            // preset other than All Time always sets dates, so it also shows the button.
            if (_filterDistrictId > 0 || _fromDate.HasValue || _toDate.HasValue || !string.IsNullOrEmpty(_searchText))
            {
                builder.OpenElement(123, "button");
                builder.AddAttribute(124, "class", "btn btn-sm btn-outline-danger");
                builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
                builder.AddAttribute(126, "style", "border-radius: 8px; padding: 0.45rem 0.9rem; font-size: 0.85rem; height: 38px; width: 100%;");
                builder.AddMarkupContent(127, "<i class=\"bi bi-x-circle me-1\"></i> Reset Filters\n                        ");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shows the row count, the active date range if any, and order, sales and commission
        /// totals over the current rows.
        /// </summary>
        private void RenderSummary(RenderTreeBuilder builder)
        {
            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 1.25rem; flex-wrap: wrap; gap: 1rem; color: var(--text-muted); font-size: 0.85rem;");

            builder.OpenElement(130, "div");
            builder.AddMarkupContent(131, "\n                Showing ");
            builder.OpenElement(132, "strong");
            builder.AddContent(133, _constituencies.Count);
            builder.CloseElement();
            builder.AddMarkupContent(134, " constituency/constituencies\n");
            if (_fromDate.HasValue || _toDate.HasValue)
            {
                builder.OpenElement(135, "span");
                builder.AddAttribute(136, "class", "ms-2 badge");
                builder.AddAttribute(137, "style", "background: rgba(16, 185, 129, 0.15); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.3);");
                builder.AddMarkupContent(138, "\n                        📅 Date Filter: ");
                // A missing bound is shown as "Start" or "End"; for example, only a From date of 2
                // March gives "02/03/yyyy to End" with the current year.
                builder.AddContent(139, _fromDate?.ToString("dd/MM/yyyy") ?? "Start");
                builder.AddContent(140, " to ");
                builder.AddContent(141, _toDate?.ToString("dd/MM/yyyy") ?? "End");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(142, "\n            ");

            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "style", "display: flex; gap: 1rem; flex-wrap: wrap;");

            builder.OpenElement(145, "span");
            builder.AddContent(146, "Total Orders: ");
            builder.OpenElement(147, "strong");
            builder.AddAttribute(148, "style", "color: #818cf8;");
            builder.AddContent(149, TotalFilteredSalesCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(150, "\n                ");

            builder.OpenElement(151, "span");
            builder.AddContent(152, "Total Sales: ");
            builder.OpenElement(153, "strong");
            builder.AddAttribute(154, "style", "color: #6ee7b7;");
            builder.AddMarkupContent(155, "₹");
            builder.AddContent(156, TotalFilteredSales.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(157, "\n                ");

            builder.OpenElement(158, "span");
            builder.AddContent(159, "Total Commission: ");
            builder.OpenElement(160, "strong");
            builder.AddAttribute(161, "style", "color: #fde68a;");
            builder.AddMarkupContent(162, "₹");
            builder.AddContent(163, TotalFilteredCommission.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws one table row per constituency in the order the service returned them, with serial
        /// numbers counting from 1 on each render.
        /// </summary>
        private void RenderTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.08);");
            builder.OpenElement(167, "table");
            builder.AddAttribute(168, "style", "width: 100%; border-collapse: collapse; background-color: #1a1d23; color: #f3f4f6;");
            builder.AddMarkupContent(169,
                "<thead><tr style=\"background-color: #111318; border-bottom: 2px solid rgba(255, 255, 255, 0.12);\">" +
                "<th style=\"" + HeaderCellStyle + " text-align: center; width: 80px;\">Serial No</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: left;\">District</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: left;\">Constituancy</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: left;\">Employee</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: left;\">Phone Number</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: center;\">Sales Count</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: right;\">Commission</th>\n                            " +
                "<th style=\"" + HeaderCellStyle + " text-align: right;\">Total Sales</th></tr></thead>\n                    ");

            builder.OpenElement(170, "tbody");
            int serialNo = 1;
            foreach (var constituency in _constituencies)
            {
                // Only the first assigned employee is shown; a null or empty employee list yields
                // null, and the row shows "Not Allotted", a dash and zero values.
                var employee = constituency.AssignedEmployees?.FirstOrDefault();

                builder.OpenElement(171, "tr");
                builder.AddAttribute(172, "style", "border-bottom: 1px solid rgba(255, 255, 255, 0.05);");

                builder.OpenElement(173, "td");
                builder.AddAttribute(174, "style", "padding: 12px 16px; text-align: center; color: #94a3b8; font-weight: 600;");
                builder.AddContent(175, serialNo++);
                builder.CloseElement();
                builder.AddMarkupContent(176, "\n                                ");

                builder.OpenElement(177, "td");
                builder.AddAttribute(178, "style", "padding: 12px 16px; font-weight: 600; color: #e2e8f0;");
                builder.AddContent(179, constituency.DistrictName);
                builder.CloseElement();
                builder.AddMarkupContent(180, "\n                                ");

                builder.OpenElement(181, "td");
                builder.AddAttribute(182, "style", "padding: 12px 16px;");
                builder.OpenElement(183, "span");
                builder.AddAttribute(184, "class", "badge");
                builder.AddAttribute(185, "style", "background: rgba(245, 158, 11, 0.15); color: #f59e0b; border: 1px solid rgba(245, 158, 11, 0.3);");
                builder.AddMarkupContent(186, "\n                                        🏛\uFE0F ");
                builder.AddContent(187, constituency.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(188, "\n                                ");

                builder.OpenElement(189, "td");
                builder.AddAttribute(190, "style", "padding: 12px 16px; font-weight: 600;");
                if (employee != null)
                {
                    builder.OpenElement(191, "span");
                    builder.AddAttribute(192, "style", "color: #ffffff;");
                    builder.AddContent(193, employee.Name);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(194, "<span style=\"color: #94a3b8; font-style: italic; font-weight: normal;\">Not Allotted</span>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(195, "\n                                ");

                builder.OpenElement(196, "td");
                builder.AddAttribute(197, "style", "padding: 12px 16px; color: #60a5fa; font-weight: 600;");
                // A tel: link is built only when a phone number exists, so there is never a bare
                // "tel:" href.
                if (employee != null && !string.IsNullOrEmpty(employee.Phone))
                {
                    builder.OpenElement(198, "a");
                    builder.AddAttribute(199, "href", "tel:" + employee.Phone);
                    builder.AddAttribute(200, "style", "color: #60a5fa; text-decoration: none;");
                    builder.AddMarkupContent(201, "<i class=\"bi bi-telephone-fill me-1\" style=\"font-size: 0.8rem;\"></i> ");
                    builder.AddContent(202, employee.Phone);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(203, "<span style=\"color: #64748b;\">—</span>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(204, "\n                                ");

                builder.OpenElement(205, "td");
                builder.AddAttribute(206, "style", "padding: 12px 16px; text-align: center;");
                builder.OpenElement(207, "span");
                builder.AddAttribute(208, "class", "badge");
                builder.AddAttribute(209, "style", "background: rgba(99, 102, 241, 0.2); color: #818cf8; font-size: 0.85rem; font-weight: bold;");
                // The null fallbacks turn a missing employee into 0 orders and ₹0.00 for
                // commission and sales.
                builder.AddContent(210, employee?.SalesCount ?? 0);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(211, "\n                                ");

                builder.OpenElement(212, "td");
                builder.AddAttribute(213, "style", "padding: 12px 16px; text-align: right; font-weight: 700; color: #fde68a;");
                builder.AddMarkupContent(214, "\n                                    ₹");
                builder.AddContent(215, (employee?.TotalCommission ?? 0m).ToString("N2"));
                builder.CloseElement();
                builder.AddMarkupContent(216, "\n                                ");

                builder.OpenElement(217, "td");
                builder.AddAttribute(218, "style", "padding: 12px 16px; text-align: right; font-weight: 700; color: #6ee7b7;");
                builder.AddMarkupContent(219, "\n                                    ₹");
                builder.AddContent(220, (employee?.TotalSales ?? 0m).ToString("N2"));
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The report is loaded first and the district list after it, each awaited in turn.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
            await LoadDistrictOptions();
        }

        /// <summary>
        /// Fetches every constituency with the "all" preset and no dates, so the dropdown lists
        /// every district that has any constituency, not only those in the current result.
        /// </summary>
        private async Task LoadDistrictOptions()
        {
            var allData = await PortalService.GetDetailedConstituenciesAsync("all", null, null);
            if (allData?.Constituencies != null)
            {
                // Rows with no district Id or name are skipped; DistinctBy keeps the first row for
                // each Id, so a district shown under two names appears once, with the name from
                // its first row.
                _districtOptions = allData.Constituencies
                    .Where(c => c.DistrictId > 0 && !string.IsNullOrEmpty(c.DistrictName))
                    .Select(c => new DistrictOption(c.DistrictId, c.DistrictName))
                    .DistinctBy(d => d.Id)
                    .OrderBy(d => d.Name)
                    .ToList();
            }
        }

        /// <summary>
        /// Sets both date bounds from the chosen preset using the UTC date and then reloads; the
        /// district and search filters are left as they are.
        /// </summary>
        private async Task SetDatePreset(string preset)
        {
            _selectedPreset = preset;
            var now = DateTime.UtcNow;

            // Any key that is not listed, including "all", clears both dates.
            switch (preset.ToLower())
            {
                case "today":
                    _fromDate = now.Date;
                    _toDate = now.Date;
                    break;
                case "week":
                    // DayOfWeek counts Sunday as 0, so subtracting 1 makes Monday 0; on a Sunday
                    // diff is -1, becomes 6, and the range starts six days earlier, on Monday; on
                    // a Wednesday diff is 2.
                    int diff = (int)now.DayOfWeek - 1; // Monday start
                    if (diff < 0) diff += 7;
                    _fromDate = now.Date.AddDays(-diff);
                    _toDate = now.Date;
                    break;
                case "month":
                    // Month and year starts are built from the UTC year and month at midnight, and
                    // the end is today's UTC date.
                    _fromDate = new DateTime(now.Year, now.Month, 1);
                    _toDate = now.Date;
                    break;
                case "year":
                    _fromDate = new DateTime(now.Year, 1, 1);
                    _toDate = now.Date;
                    break;
                case "all":
                default:
                    _fromDate = null;
                    _toDate = null;
                    break;
            }

            await LoadData();
        }

        /// <summary>
        /// Sends the preset, both dates, the district Id and the search text together, so the
        /// service gets the full filter state on every reload.
        /// </summary>
        private async Task LoadData()
        {
            // The loading text shows only until the first load ends, so reloads keep the filters on
            // screen. Only the latest request's report is shown.
            var load = ++_latestLoad;
            var report = await PortalService.GetDetailedConstituenciesAsync(
                _selectedPreset, 
                _fromDate, 
                _toDate, 
                _filterDistrictId, 
                _searchText);
            // For example, typing "ab" then "abc" starts loads 1 and 2; if load 1 returns last, 1
            // no longer equals 2 and its report is dropped.
            if (load != _latestLoad) return;
                
            // A null report leaves the previous rows and counters in place, but the loading flag
            // is still cleared.
            if (report != null)
            {
                _allocatedCount = report.AllocatedConstituenciesCount;
                _assignedEmployeesCount = report.AssignedEmployeesCount;
                // A null row list becomes an empty list, so the render methods can call Any and
                // Count without null checks.
                _constituencies = report.Constituencies ?? new();
            }
            _isLoading = false;
        }

        /// <summary>
        /// An option value that does not parse as an integer is ignored, and nothing reloads.
        /// </summary>
        private async Task OnDistrictChanged(ChangeEventArgs e)
        {
            if (int.TryParse(e.Value?.ToString(), out int districtId))
            {
                _filterDistrictId = districtId;
                await LoadData();
            }
        }

        /// <summary>
        /// A parsable date sets the bound and switches the preset to "custom"; an empty value
        /// clears the bound but keeps the current preset, so a cleared "This Month" start still
        /// highlights This Month; any other value is ignored.
        /// </summary>
        private async Task OnFromDateChanged(ChangeEventArgs e)
        {
            if (DateTime.TryParse(e.Value?.ToString(), out DateTime d))
            {
                _fromDate = d;
                _selectedPreset = "custom";
                await LoadData();
            }
            else if (string.IsNullOrEmpty(e.Value?.ToString()))
            {
                _fromDate = null;
                await LoadData();
            }
        }

        /// <summary>
        /// Same rules as the From date, applied to the upper bound.
        /// </summary>
        private async Task OnToDateChanged(ChangeEventArgs e)
        {
            if (DateTime.TryParse(e.Value?.ToString(), out DateTime d))
            {
                _toDate = d;
                _selectedPreset = "custom";
                await LoadData();
            }
            else if (string.IsNullOrEmpty(e.Value?.ToString()))
            {
                _toDate = null;
                await LoadData();
            }
        }

        private async Task OnSearchInput(ChangeEventArgs e)
        {
            // A null value becomes an empty string, which the empty-state checks and the reset
            // button treat as no search.
            _searchText = e.Value?.ToString() ?? string.Empty;
            await LoadData();
        }

        /// <summary>
        /// Sums every assigned employee of each row, while the table shows only the first one, so
        /// with two employees on a constituency these totals can exceed the sum of the visible
        /// rows; a null employee list counts as zero.
        /// </summary>
        private int TotalFilteredSalesCount => _constituencies.Sum(c => c.AssignedEmployees?.Sum(e => e.SalesCount) ?? 0);
        private decimal TotalFilteredSales => _constituencies.Sum(c => c.AssignedEmployees?.Sum(e => e.TotalSales) ?? 0);
        private decimal TotalFilteredCommission => _constituencies.Sum(c => c.AssignedEmployees?.Sum(e => e.TotalCommission) ?? 0);


        /// <summary>
        /// Puts every filter back to its starting state, matching the initial field values, and
        /// reloads once.
        /// </summary>
        private async Task ResetFilters()
        {
            _filterDistrictId = 0;
            _searchText = string.Empty;
            _selectedPreset = "all";
            _fromDate = null;
            _toDate = null;
            await LoadData();
        }

        /// <summary>
        /// Opens the browser's print dialog for the page as rendered; any failure from the JS call
        /// is caught and ignored, so the button never throws.
        /// </summary>
        private async Task PrintReportAsync()
        {
            try
            {
                await JS.InvokeVoidAsync("window.print");
            }
            catch { }
        }
    }
}
