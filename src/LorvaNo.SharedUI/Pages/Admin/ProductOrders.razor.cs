/*
 * Builds an admin report of paid, non-Demo orders, with the page rendered directly through a
 * RenderTreeBuilder rather than a markup template. OnInitializedAsync loads products, states,
 * districts, constituencies, active employees and users. It then turns each order into a
 * ProductOrderRowDto, finding the customer by email or user id and the employee by the order's
 * discount code. Each filter control writes a private field and calls ApplyFilters, which rebuilds
 * the filtered list, serial numbers, totals and page count from the full row list and goes back to
 * page one. RefreshPage then cuts out the visible page. Print and CSV export send the report
 * container selector or the filtered rows to browser-side functions through JS interop.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Services;
using LorvaNo.SharedUI.Layout;
using System.Linq.Expressions;
using ExcelDataReader;
using Microsoft.AspNetCore.Components.Forms;
using System.Data;

namespace LorvaNo.SharedUI.Pages.Admin
{
    /// <summary>
    /// Only users in the Admin role can open it. The second route's int constraint means a
    /// non-numeric segment does not match, and a numeric one binds to ProductIdParam.
    /// </summary>
    [Authorize(Roles = "Admin")]
    [Layout(typeof(AdminLayout))]
    [Route("/admin/product-orders")]
    [Route("/admin/product-orders/{ProductIdParam:int}")]
    public class ProductOrders : ComponentBase
    {
        /// <summary>
        /// Starts true because the component renders as soon as OnInitializedAsync first awaits.
        /// That render shows the loading spinner instead of an empty summary and table.
        /// </summary>
        private bool _isLoading = true;

        // Master Data for dropdowns
        private List<Product> _products = new();
        private List<State> _states = new();
        private List<District> _districts = new();
        /// <summary>
        /// Narrowed copy of _districts that feeds the District dropdown. OnStateChanged limits it
        /// to districts whose StateId equals the chosen state, and ResetFilters restores the full
        /// list.
        /// </summary>
        private List<District> _filteredDistricts = new();
        private List<AssemblyConstituency> _constituencies = new();
        private List<Career> _employees = new();
        /// <summary>
        /// Employees for the Employee dropdown, narrowed the same way by StateId with
        /// SelectedStateId as fallback. _employees holds only active careers, so inactive ones
        /// never appear here or as a row's employee.
        /// </summary>
        private List<Career> _filteredEmployees = new();
        /// <summary>
        /// Filled in OnInitializedAsync and read there to build the email and id lookup maps.
        /// </summary>
        private List<ApplicationUser> _allUsers = new();

        // Row DTO
        public class ProductOrderRowDto
        {
            /// <summary>
            /// 1-based position in the current filtered list. ApplyFilters rewrites it on every
            /// filter change, so it is not a stable order number.
            /// </summary>
            public int Sl { get; set; }
            /// <summary>
            /// Database key of the order. OrderId below is the displayed value and falls back to
            /// this key as text when OrderNumber is empty.
            /// </summary>
            public int OrderIdInternal { get; set; }
            public string OrderId { get; set; } = string.Empty;
            /// <summary>
            /// Converted with ToLocalTime when the row is built, so date filters and displayed
            /// times use the local time zone of the process running the component.
            /// </summary>
            public DateTime OrderDate { get; set; }
            public string EndUserEmail { get; set; } = string.Empty;
            public int ProductId { get; set; }
            public string ProductName { get; set; } = string.Empty;
            /// <summary>
            /// Order price, or TotalAmount when the price is zero or less.
            /// </summary>
            public decimal Rate { get; set; }
            public decimal Discount { get; set; }
            public decimal CoinDiscount { get; set; }
            public decimal PayableAmount { get; set; }
            public string IndividualOrShopName { get; set; } = string.Empty;
            /// <summary>
            /// Null when the order's discount code matches no active employee. Such rows show
            /// "Direct" and drop out whenever a state, district or employee filter is set, because
            /// a null id never equals a selected value.
            /// </summary>
            public int? EmployeeId { get; set; }
            public string EmployeeName { get; set; } = string.Empty;
            /// <summary>
            /// The id properties drive the dropdown filters. The matching name strings, with "-"
            /// when unresolved, drive display and text search.
            /// </summary>
            public int? EmployeeStateId { get; set; }
            public string EmployeeState { get; set; } = string.Empty;
            public int? EmployeeDistrictId { get; set; }
            public string District { get; set; } = string.Empty;
            public int? EmployeeConstituencyId { get; set; }
            public string Constituency { get; set; } = string.Empty;
            public OrderStatus Status { get; set; }
            public string ActivationKey { get; set; } = string.Empty;
        }

        /// <summary>
        /// Built once in OnInitializedAsync and not replaced afterwards. Every filter pass starts
        /// again from this full list.
        /// </summary>
        private List<ProductOrderRowDto> _allRowDtos = new();
        /// <summary>
        /// Rows passing the current filters, newest first. Totals, the page count, the pager text
        /// and CSV export all read this list.
        /// </summary>
        private List<ProductOrderRowDto> _filteredRows = new();
        /// <summary>
        /// The slice of _filteredRows for _currentPage; the table body renders only these rows.
        /// </summary>
        private List<ProductOrderRowDto> _pagedRows = new();

        // Filters
        private DateTime? _fromDate;
        /// <summary>
        /// Compared by calendar date only, with both ends inclusive. Null means no bound on that
        /// side.
        /// </summary>
        private DateTime? _toDate;
        /// <summary>
        /// Zero and negative ids are never stored. ParsePositiveId and OnStateChanged turn them
        /// into null, which means "all".
        /// </summary>
        private int? _selectedStateId;
        private int? _selectedDistrictId;
        private int? _selectedEmployeeId;
        private int? _selectedProductId;
        private string _searchText = string.Empty;

        // Totals
        private int _totalCount;
        /// <summary>
        /// Totals over every filtered row, not only the visible page. ApplyFilters recomputes them
        /// together.
        /// </summary>
        private decimal _totalRateAmount;
        private decimal _totalDiscountAmount;
        private decimal _totalCoinDiscountAmount;
        private decimal _totalPayableAmount;

        // Pagination
        private int _currentPage = 1;
        /// <summary>
        /// Defaults to 25 and is restored by ResetFilters. Only the rows-per-page select changes
        /// it.
        /// </summary>
        private int _pageSize = 25;
        /// <summary>
        /// At least 1 even when nothing matches, which keeps the pager's upper bound and the Next
        /// check meaningful.
        /// </summary>
        private int _totalPages = 1;

        /// <summary>
        /// Used as the report wrapper's element id and, with a leading '#', as the selector passed
        /// to the print interop call. Keeping it in one constant keeps both places in step.
        /// </summary>
        private const string ReportContainerId = "admin-product-orders-report";

        /// <summary>
        /// Shared header-cell style. RenderTable appends right alignment to it for the three amount
        /// columns.
        /// </summary>
        private const string ThStyle =
            "padding: 0.85rem 0.85rem; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.75rem; letter-spacing: 0.6px; white-space: nowrap;";
        private const string TdStyle =
            "padding: 0.75rem 0.85rem; font-size: 0.85rem;";

        private const string FilterGroupStyle = "display: flex; flex-direction: column; gap: 0.4rem;";
        /// <summary>
        /// Base style for every filter input and select. Callers append a min-width after it, so it
        /// must keep ending with a semicolon.
        /// </summary>
        private const string FilterControlStyle =
            "padding: 0.45rem 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.15); color: white;";
        private const string FilterLabelStyle =
            "font-size: 0.75rem; color: var(--text-muted); text-transform: uppercase; letter-spacing: 0.5px; font-weight: 600;";

        [Inject] private IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// Used only to ask whether an ApplicationDbContext is registered when loading users.
        /// </summary>
        [Inject] private IServiceProvider ServiceProvider { get; set; } = default!;
        [Inject] private IRepository<ApplicationUser> UserRepo { get; set; } = default!;
        [Inject] private IRepository<AssemblyConstituency> ConstituencyRepository { get; set; } = default!;
        [Inject] private IRepository<District> DistrictRepository { get; set; } = default!;
        [Inject] private IRepository<State> StateRepository { get; set; } = default!;
        [Inject] private IRepository<Career> CareerRepository { get; set; } = default!;
        [Inject] private IRepository<Product> ProductRepository { get; set; } = default!;
        [Inject] private IRepository<Order> OrderRepository { get; set; } = default!;

        /// <summary>
        /// Bound from the {ProductIdParam:int} segment of the second route and null on the plain
        /// route. It is read once, in OnInitializedAsync.
        /// </summary>
        [Parameter] public int? ProductIdParam { get; set; }

        /// <summary>
        /// Loads all lookup data one call after another, then builds the complete row list in
        /// memory. Filtering, totals and paging after this point never query again; they only
        /// reshape _allRowDtos.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _isLoading = true;

            // Load products for dropdown
            var pRes = await ProductRepository.GetAllAsync();
            // Sorted by name for the dropdown. Each row also looks up its product name in this
            // list by Id.
            _products = pRes.OrderBy(p => p.Name).ToList();

            // Load states for dropdown
            var sRes = await StateRepository.GetAllAsync();
            _states = sRes.OrderBy(s => s.Name).ToList();

            // Load districts for dropdown
            var dRes = await DistrictRepository.GetAllAsync();
            _districts = dRes.OrderBy(d => d.Name).ToList();
            // ToList makes a separate copy, so later narrowing of _filteredDistricts never changes
            // the master list.
            _filteredDistricts = _districts.ToList();

            // Load constituencies
            var cRes = await ConstituencyRepository.GetAllAsync();
            _constituencies = cRes.OrderBy(c => c.Name).ToList();

            // Load employees for dropdown
            var eRes = await CareerRepository.GetAllAsync();
            // Only active careers are kept. This list also feeds the discount-code map below, so
            // an order whose code belongs to an inactive employee shows as "Direct".
            _employees = eRes.Where(c => c.IsActive).OrderBy(c => c.Name).ToList();
            _filteredEmployees = _employees.ToList();

            // Load users (shops/agents/individuals)
            try
            {
                // If the service provider can supply an ApplicationDbContext, users are read
                // straight from its Users set; otherwise the generic repository supplies them.
                if (ServiceProvider.GetService(typeof(ApplicationDbContext)) is ApplicationDbContext dbContext)
                {
                    _allUsers = await dbContext.Users.ToListAsync();
                }
                else
                {
                    var uRes = await UserRepo.GetAllAsync();
                    _allUsers = uRes.ToList();
                }
            }
            catch
            {
                // A failure in either path leaves an empty user list and the page continues. Rows
                // then take their names from the order's own EndUserEmail or fall back to "-".
                _allUsers = new List<ApplicationUser>();
            }

            // Load paid orders (exclude Demo only; other license types stay visible)
            var orders = await OrderRepository.FindAsync(o => o.Status == OrderStatus.Paid && o.LicenseType != "Demo");
            // Newest first. Filtering keeps this order, so serial number 1 is always the most
            // recent matching order.
            var orderList = orders.OrderByDescending(o => o.CreatedAt).ToList();

            // Build lookup maps
            var stateMap = _states.ToDictionary(s => s.Id, s => s.Name);
            var districtMap = _districts.ToDictionary(d => d.Id, d => d.Name);
            var constituencyMap = _constituencies.ToDictionary(c => c.Id, c => c.Name);

            // Both user maps ignore case. The ContainsKey checks skip later duplicates, so the
            // first user seen for a given email or id is the one kept.
            var userMapByEmail = new Dictionary<string, ApplicationUser>(StringComparer.OrdinalIgnoreCase);
            var userMapById = new Dictionary<string, ApplicationUser>(StringComparer.OrdinalIgnoreCase);
            foreach (var u in _allUsers)
            {
                if (!string.IsNullOrEmpty(u.Email) && !userMapByEmail.ContainsKey(u.Email))
                    userMapByEmail[u.Email] = u;
                if (!string.IsNullOrEmpty(u.Id) && !userMapById.ContainsKey(u.Id))
                    userMapById[u.Id] = u;
            }

            // Maps each active employee's discount code, ignoring case, to that employee. With
            // duplicate codes, the employee earliest in name order keeps the code, because
            // _employees is sorted by name.
            var careerMapByCode = new Dictionary<string, Career>(StringComparer.OrdinalIgnoreCase);
            foreach (var e in _employees)
            {
                if (!string.IsNullOrEmpty(e.DiscountCode) && !careerMapByCode.ContainsKey(e.DiscountCode))
                    careerMapByCode[e.DiscountCode] = e;
            }

            _allRowDtos = orderList.Select(o =>
            {
                ApplicationUser? customer = null;
                if (!string.IsNullOrEmpty(o.EndUserEmail) && userMapByEmail.TryGetValue(o.EndUserEmail.Trim(), out var eUsr))
                {
                    customer = eUsr;
                }
                else if (!string.IsNullOrEmpty(o.UserId))
                {
                    if (userMapById.TryGetValue(o.UserId.Trim(), out var idUsr))
                        customer = idUsr;
                    else if (userMapByEmail.TryGetValue(o.UserId.Trim(), out var emailUsr))
                        customer = emailUsr;
                }

                // The display name falls back from CustomerName to UserName, then to the order's
                // EndUserEmail, then to "-". Whitespace-only values count as missing at the first
                // two steps.
                var individualOrShopName = customer?.CustomerName;
                if (string.IsNullOrWhiteSpace(individualOrShopName))
                    individualOrShopName = customer?.UserName;
                if (string.IsNullOrWhiteSpace(individualOrShopName))
                    individualOrShopName = !string.IsNullOrEmpty(o.EndUserEmail) ? o.EndUserEmail : "-";

                Career? activeEmployee = null;
                // The employee comes only from the order's trimmed discount code. Orders with no
                // code or an unknown one get null here and show "Direct".
                if (!string.IsNullOrEmpty(o.DiscountCode) && careerMapByCode.TryGetValue(o.DiscountCode.Trim(), out var empByCode))
                {
                    activeEmployee = empByCode;
                }

                // Each location id takes the employee's own field and uses the Selected* field
                // only when the first is null. The three ids are resolved independently, so a
                // state could come from one field and a district from the other.
                var employeeStateId = activeEmployee?.StateId ?? activeEmployee?.SelectedStateId;
                var employeeDistrictId = activeEmployee?.DistrictId ?? activeEmployee?.SelectedDistrictId;
                var employeeConstituencyId = activeEmployee?.AssemblyConstituencyId ?? activeEmployee?.SelectedAssemblyConstituencyId;

                // An id that is null or missing from its lookup map shows as "-". The id itself is
                // still kept on the row for filtering.
                var stateName = employeeStateId.HasValue && stateMap.TryGetValue(employeeStateId.Value, out var stName) ? stName : "-";
                var districtName = employeeDistrictId.HasValue && districtMap.TryGetValue(employeeDistrictId.Value, out var dtName) ? dtName : "-";
                var constituencyName = employeeConstituencyId.HasValue && constituencyMap.TryGetValue(employeeConstituencyId.Value, out var cnName) ? cnName : "-";

                // The product name comes from the loaded product list, then from the order's
                // Product navigation, then from a "Product #id" placeholder. For example, id 8
                // with neither source gives "Product #8".
                var productName = _products.FirstOrDefault(p => p.Id == o.ProductId)?.Name ?? o.Product?.Name ?? $"Product #{o.ProductId}";
                var rate = o.Price > 0 ? o.Price : o.TotalAmount;
                // Uses CoinDiscount when it is positive, otherwise CoinSpent, in the same way Rate
                // falls back to TotalAmount.
                var coinDisc = o.CoinDiscount > 0 ? o.CoinDiscount : o.CoinSpent;

                // PayableAmount keeps the stored value when it is positive. Otherwise it is rate
                // minus discount minus coin discount, floored at zero. For example, rate 500,
                // discount 50 and coin 20 give 430, while rate 100 with discount 150 gives 0
                // rather than -50. EndUserEmail falls back to the customer's email, then the raw
                // UserId, then "-".
                return new ProductOrderRowDto
                {
                    OrderIdInternal = o.Id,
                    OrderId = !string.IsNullOrEmpty(o.OrderNumber) ? o.OrderNumber : o.Id.ToString(),
                    OrderDate = o.CreatedAt.ToLocalTime(),
                    EndUserEmail = !string.IsNullOrEmpty(o.EndUserEmail) ? o.EndUserEmail : customer?.Email ?? o.UserId ?? "-",
                    ProductId = o.ProductId,
                    ProductName = productName,
                    Rate = rate,
                    Discount = o.DiscountAmount,
                    CoinDiscount = coinDisc,
                    PayableAmount = o.PayableAmount > 0 ? o.PayableAmount : Math.Max(0m, rate - o.DiscountAmount - coinDisc),
                    IndividualOrShopName = individualOrShopName,
                    EmployeeId = activeEmployee?.Id,
                    EmployeeName = activeEmployee?.Name ?? "Direct",
                    EmployeeStateId = employeeStateId,
                    EmployeeState = stateName,
                    EmployeeDistrictId = employeeDistrictId,
                    District = districtName,
                    EmployeeConstituencyId = employeeConstituencyId,
                    Constituency = constituencyName,
                    Status = o.Status,
                    ActivationKey = o.ActivationKey ?? "-"
                };
            }).ToList();

            // Apply optional route parameter ProductId filter (e.g. /admin/product-orders/8)
            if (ProductIdParam.HasValue && ProductIdParam.Value > 0)
            {
                // Only preselects the product filter. The dropdown shows it as chosen because
                // RenderSelectFilter binds this field, and the user can still change or reset it.
                _selectedProductId = ProductIdParam.Value;
            }

            // Builds the filtered rows, totals and first page before the loading flag clears, so
            // the first full render already has data.
            ApplyFilters();
            _isLoading = false;
        }

        /// <summary>
        /// Handles the State dropdown. Besides setting the state filter, it narrows the District
        /// and Employee option lists to that state, then refilters.
        /// </summary>
        private void OnStateChanged(ChangeEventArgs e)
        {
            // An empty value, a non-numeric value or the "0" All option all become null.
            _selectedStateId = int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
            // The district is cleared because the district list is about to change, and the old
            // choice may not belong to the new state.
            _selectedDistrictId = null;

            if (_selectedStateId.HasValue)
            {
                _filteredDistricts = _districts.Where(d => d.StateId == _selectedStateId.Value).ToList();
                // Employees are matched on StateId, falling back to SelectedStateId, the same
                // preference used when rows are built.
                _filteredEmployees = _employees.Where(o => (o.StateId ?? o.SelectedStateId) == _selectedStateId.Value).ToList();
            }
            else
            {
                _filteredDistricts = _districts.ToList();
                _filteredEmployees = _employees.ToList();
            }

            ApplyFilters();
        }

        /// <summary>
        /// Shared parser for the select filters. "0" (the All option), empty and non-numeric values
        /// become null; any positive integer becomes the id.
        /// </summary>
        private static int? ParsePositiveId(ChangeEventArgs e)
        {
            return int.TryParse(e.Value?.ToString(), out var id) && id > 0 ? id : null;
        }

        /// <summary>
        /// Recomputes everything that depends on the filters, in a fixed order: filter, number,
        /// total, count pages, go to page one, slice. Every filter handler, Reset and the page-size
        /// select call it, so any new derived value has to be computed here too.
        /// </summary>
        private void ApplyFilters()
        {
            // Each Where below is deferred and adds to the previous one. Nothing runs until
            // ToList, and all active filters combine as AND.
            var query = _allRowDtos.AsEnumerable();

            // 1. From & To Dates
            if (_fromDate.HasValue)
            {
                // Both bounds drop the time of day. Setting From and To to the same day keeps
                // every order placed that day, whatever its time.
                query = query.Where(r => r.OrderDate.Date >= _fromDate.Value.Date);
            }
            if (_toDate.HasValue)
            {
                query = query.Where(r => r.OrderDate.Date <= _toDate.Value.Date);
            }

            // 2. Product
            if (_selectedProductId.HasValue && _selectedProductId.Value > 0)
            {
                query = query.Where(r => r.ProductId == _selectedProductId.Value);
            }

            // 3. State
            if (_selectedStateId.HasValue && _selectedStateId.Value > 0)
            {
                // Rows without an employee state, including every Direct row, never match, so
                // choosing a state hides them.
                query = query.Where(r => r.EmployeeStateId == _selectedStateId.Value);
            }

            // 4. District
            if (_selectedDistrictId.HasValue && _selectedDistrictId.Value > 0)
            {
                query = query.Where(r => r.EmployeeDistrictId == _selectedDistrictId.Value);
            }

            // 5. Employee
            if (_selectedEmployeeId.HasValue && _selectedEmployeeId.Value > 0)
            {
                query = query.Where(r => r.EmployeeId == _selectedEmployeeId.Value);
            }

            // 6. Search Text
            if (!string.IsNullOrWhiteSpace(_searchText))
            {
                // The term is trimmed and lower-cased once, and each field is lower-cased per row,
                // which makes this a case-insensitive substring match across eight display fields.
                var term = _searchText.Trim().ToLowerInvariant();
                query = query.Where(r =>
                    r.OrderId.ToLowerInvariant().Contains(term) ||
                    r.EndUserEmail.ToLowerInvariant().Contains(term) ||
                    r.ProductName.ToLowerInvariant().Contains(term) ||
                    r.IndividualOrShopName.ToLowerInvariant().Contains(term) ||
                    r.EmployeeName.ToLowerInvariant().Contains(term) ||
                    r.EmployeeState.ToLowerInvariant().Contains(term) ||
                    r.District.ToLowerInvariant().Contains(term) ||
                    r.Constituency.ToLowerInvariant().Contains(term));
            }

            // Materialising here makes the numbering, totals and paging below all work on one
            // fixed list.
            _filteredRows = query.ToList();

            // Recalculate Serial Numbers (Sl)
            for (int i = 0; i < _filteredRows.Count; i++)
            {
                // Sl is written onto the same DTO objects held in _allRowDtos, so a row's number
                // always reflects the latest filter pass. For example, a search that leaves three
                // orders numbers them 1, 2 and 3, newest first.
                _filteredRows[i].Sl = i + 1;
            }

            _totalCount = _filteredRows.Count;
            // Summed over all filtered rows. An empty list gives 0 for every total.
            _totalRateAmount = _filteredRows.Sum(r => r.Rate);
            _totalDiscountAmount = _filteredRows.Sum(r => r.Discount);
            _totalCoinDiscountAmount = _filteredRows.Sum(r => r.CoinDiscount);
            _totalPayableAmount = _filteredRows.Sum(r => r.PayableAmount);

            // For example, 53 rows at 25 per page gives 53 / 25 = 2.12, rounded up to 3 pages. 0
            // rows still gives 1 page. The double cast avoids integer division, which would give
            // 2.
            _totalPages = Math.Max(1, (int)Math.Ceiling((double)_filteredRows.Count / _pageSize));
            // Back to page one, so a filter that shrinks the list cannot leave the current page
            // past the end.
            _currentPage = 1;
            RefreshPage();
        }

        private void RefreshPage()
        {
            // Page p starts at (p - 1) * pageSize. Page 3 at 25 per page skips 50 and takes up to
            // 25, so with 53 rows it shows rows 51 to 53.
            _pagedRows = _filteredRows.Skip((_currentPage - 1) * _pageSize).Take(_pageSize).ToList();
        }

        /// <summary>
        /// Clears every filter field, restores both narrowed dropdown lists and the default page
        /// size, then refilters. A product preselected from the route is cleared as well.
        /// </summary>
        private void ResetFilters()
        {
            _fromDate = null;
            _toDate = null;
            _selectedStateId = null;
            _selectedDistrictId = null;
            _selectedEmployeeId = null;
            _selectedProductId = null;
            _searchText = string.Empty;

            _filteredDistricts = _districts.ToList();
            _filteredEmployees = _employees.ToList();
            _pageSize = 25;

            ApplyFilters();
        }

        // Pagination
        private void PrevPage() { if (_currentPage > 1) { _currentPage--; RefreshPage(); } }
        /// <summary>
        /// Together with PrevPage, keeps the page within 1 to _totalPages. GoToPage applies
        /// whatever it receives; the pager only passes numbers from its own window inside that
        /// range.
        /// </summary>
        private void NextPage() { if (_currentPage < _totalPages) { _currentPage++; RefreshPage(); } }
        private void GoToPage(int p) { _currentPage = p; RefreshPage(); }

        private async Task PrintReportAsync()
        {
            // Passes a report title and the '#'-prefixed container id to the browser-side
            // reportInterop.printSection function.
            await JS.InvokeVoidAsync("reportInterop.printSection", "Product Orders Report", $"#{ReportContainerId}");
        }

        /// <summary>
        /// Any exception from building the rows or from the interop call is caught, and its message
        /// goes to ServiceHelper.ShowAlert instead of propagating out of the click handler.
        /// </summary>
        private async Task ExportToCsv()
        {
            try
            {
                var csvRows = BuildCsvRows();
                await JS.InvokeVoidAsync("reportInterop.downloadCsv", "Product_Orders_Export.csv", csvRows);
            }
            catch (Exception ex)
            {
                await ServiceHelper.ShowAlert(ex.Message, JS);
            }
        }

        /// <summary>
        /// One header row plus one array per filtered row, in the same thirteen-column order as the
        /// table. It reads _filteredRows, so the export covers every page of the current filter,
        /// not just the visible one.
        /// </summary>
        private List<string[]> BuildCsvRows()
        {
            var rows = new List<string[]>();
            rows.Add(new[] { "SL", "Order Date", "Order Id", "Enduser Email", "Product Name", "Rate", "Discount", "Coin Discount", "Individual/Shop Name", "Employee Name", "Employee State", "Distric", "Constituancy" });

            foreach (var r in _filteredRows)
            {
                // Amounts use N2, which follows the current culture; 1234.5 becomes 1,234.50 under
                // an English culture. The date uses the same pattern as the table cell.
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
                    r.EmployeeState,
                    r.District,
                    r.Constituency
                });
            }

            return rows;
        }

        // Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers here are fixed literals, so the renderer can match frames
            // between renders. Each helper below opens its own region, which gives its inner
            // numbers a separate space starting again at 0.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Admin - Product Orders")));
            builder.CloseComponent();

            // This id is what PrintReportAsync targets, so the header, summary, filters and table
            // all sit inside it.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", ReportContainerId);
            builder.AddAttribute(4, "class", "animate-fade-in");
            builder.AddAttribute(5, "style", "max-width: 1400px; margin: 0 auto;");

            RenderHeader(builder, 6);

            // While loading, only the header and spinner render. The summary and filters wait
            // because they read lists and totals that are not built yet.
            if (_isLoading)
            {
                builder.AddMarkupContent(7,
                    "<div style=\"padding: 3rem; text-align: center; color: var(--text-muted);\">" +
                    "<div class=\"spinner-border text-primary mb-2\" role=\"status\"></div>" +
                    "<div>Loading product orders...</div></div>");
            }
            else
            {
                RenderSummary(builder, 8);
                RenderFilters(builder, 9);

                // With ApplyFilters always resetting to page one, the current page is empty only
                // when no row passes the filters.
                if (!_pagedRows.Any())
                {
                    builder.AddMarkupContent(10,
                        "<div style=\"background: rgba(255,255,255,0.03); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 3rem; text-align: center; color: var(--text-muted);\">" +
                        "No product orders found matching the selected criteria.</div>");
                }
                else
                {
                    // The pager is drawn only when at least one row exists, so its "Showing" range
                    // never has to handle zero rows.
                    RenderTable(builder, 11);
                    RenderPager(builder, 12);
                }
            }

            builder.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            // The region gives this helper its own sequence space, so its numbers 0 to 16 cannot
            // clash with the caller's.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1rem; margin-bottom: 2rem;");
            builder.AddMarkupContent(2,
                "<div><h2 style=\"margin: 0; margin-bottom: 0.25rem;\">Product Orders</h2>" +
                "<p style=\"color: var(--text-muted, #9ca3af); margin: 0; font-size: 0.9rem;\">" +
                "Detailed product order records, customer details, employee locations, and discount breakdowns.</p></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "report-actions");
            builder.AddAttribute(5, "style", "display: flex; gap: 0.75rem; flex-wrap: wrap;");

            builder.OpenElement(6, "button");
            // The Print and Export buttons run the async interop methods through EventCallback,
            // which re-renders the component after each handler finishes.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
            builder.AddAttribute(8, "class", "btn");
            builder.AddAttribute(9, "style", "padding: 0.5rem 1rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px;");
            builder.AddMarkupContent(10, "<i class=\"bi bi-printer me-1\"></i> Print");
            builder.CloseElement();

            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToCsv));
            builder.AddAttribute(13, "class", "btn btn-success");
            builder.AddAttribute(14, "style", "padding: 0.5rem 1rem; border-radius: 8px; font-weight: 600;");
            builder.AddMarkupContent(15, "<i class=\"bi bi-file-earmark-spreadsheet me-1\"></i> Export CSV");
            builder.CloseElement();

            builder.AddMarkupContent(16, "<a href=\"/admin\" class=\"btn btn-secondary\" style=\"padding: 0.5rem 1rem; border-radius: 8px;\">Back to Dashboard</a>");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSummary(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1.25rem; margin-bottom: 1.75rem;");

            // accentRgb is a comma-separated RGB triple placed inside rgba() calls. The discount
            // card shows coupon and coin discounts added together, while the table footer lists
            // them separately.
            RenderSummaryCard(builder, 2, "59, 130, 246", "#60a5fa", "📦 Total Orders", "white", _totalCount.ToString());
            RenderSummaryCard(builder, 3, "16, 185, 129", "#34d399", "💰 Total Rate Amount", "#6ee7b7", "₹" + _totalRateAmount.ToString("N2"));
            RenderSummaryCard(builder, 4, "245, 158, 11", "#fbbf24", "🏷\uFE0F Total Discounts", "#fde68a", "₹" + (_totalDiscountAmount + _totalCoinDiscountAmount).ToString("N2"));
            RenderSummaryCard(builder, 5, "139, 92, 246", "#a78bfa", "💳 Total Payable", "#ddd6fe", "₹" + _totalPayableAmount.ToString("N2"));

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws one summary tile. The same accent is used at three opacities for the gradient ends
        /// and the border.
        /// </summary>
        private static void RenderSummaryCard(RenderTreeBuilder builder, int sequence, string accentRgb, string labelColor, string label, string valueColor, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style",
                $"background: linear-gradient(135deg, rgba({accentRgb}, 0.15), rgba({accentRgb}, 0.05)); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba({accentRgb}, 0.3);");
            builder.AddMarkupContent(2,
                $"<div style=\"font-size: 0.75rem; color: {labelColor}; text-transform: uppercase; letter-spacing: 1px; margin-bottom: 0.4rem; font-weight: 700;\">{label}</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", $"font-size: 1.8rem; font-weight: 700; color: {valueColor};");
            // The value goes in as text content, while the label above is placed as markup.
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderFilters(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "background: rgba(255, 255, 255, 0.03); border: 1px solid rgba(255, 255, 255, 0.1); border-radius: 12px; padding: 1.25rem; margin-bottom: 1.5rem;");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: flex; flex-wrap: wrap; gap: 1rem; align-items: flex-end;");

            // Each date filter gets a setter lambda, so one helper can write to either field.
            RenderDateFilter(builder, 4, "From Date", _fromDate, value => _fromDate = value);
            RenderDateFilter(builder, 5, "To Date", _toDate, value => _toDate = value);

            // State uses OnStateChanged rather than the plain parser because it must also narrow
            // the district and employee lists.
            RenderSelectFilter(builder, 6, "State", _selectedStateId, "150px", "All States",
                _states.Select(s => (s.Id, s.Name)), OnStateChanged);

            // Options come from the narrowed district list, so after a state is picked only its
            // districts are offered.
            RenderSelectFilter(builder, 7, "District", _selectedDistrictId, "150px", "All Districts",
                _filteredDistricts.Select(d => (d.Id, d.Name)),
                e => { _selectedDistrictId = ParsePositiveId(e); ApplyFilters(); });

            RenderSelectFilter(builder, 8, "Employee", _selectedEmployeeId, "160px", "All Employees",
                _filteredEmployees.Select(c => (c.Id, c.Name)),
                e => { _selectedEmployeeId = ParsePositiveId(e); ApplyFilters(); });

            RenderSelectFilter(builder, 9, "Product", _selectedProductId, "160px", "All Products",
                _products.Select(p => (p.Id, p.Name)),
                e => { _selectedProductId = ParsePositiveId(e); ApplyFilters(); });

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", FilterGroupStyle);
            builder.AddMarkupContent(12, $"<label style=\"{FilterLabelStyle}\">Search</label>");
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "text");
            builder.AddAttribute(15, "placeholder", "Order ID, Email, Customer, Employee...");
            builder.AddAttribute(16, "value", _searchText);
            // oninput fires on every keystroke, so filtering, totals and paging all run again as
            // the user types.
            builder.AddAttribute(17, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                _searchText = e.Value?.ToString() ?? string.Empty;
                ApplyFilters();
            }));
            builder.AddAttribute(18, "style", FilterControlStyle + " min-width: 200px;");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
            builder.AddAttribute(22, "style", "padding: 0.45rem 1.25rem; background: rgba(255,255,255,0.08); border: 1px solid rgba(255,255,255,0.15); color: white; border-radius: 8px; align-self: flex-end;");
            builder.AddContent(23, "Reset");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled date input. The value is written back through the given setter, then
        /// ApplyFilters runs.
        /// </summary>
        private void RenderDateFilter(RenderTreeBuilder builder, int sequence, string label, DateTime? value, Action<DateTime?> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", FilterGroupStyle);
            builder.AddMarkupContent(2, $"<label style=\"{FilterLabelStyle}\">{label}</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "date");
            // A date input expects yyyy-MM-dd; a null value renders an empty field.
            builder.AddAttribute(5, "value", value?.ToString("yyyy-MM-dd"));
            builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // Clearing the field sends an empty string, which fails TryParse and sets the
                // filter back to null.
                setValue(DateTime.TryParse(e.Value?.ToString(), out var date) ? date : null);
                ApplyFilters();
            }));
            builder.AddAttribute(7, "style", FilterControlStyle);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled select with an "All" option valued 0, followed by the given id and
        /// name pairs. Changes go to the supplied handler, which is expected to parse the value and
        /// refilter.
        /// </summary>
        private void RenderSelectFilter(RenderTreeBuilder builder, int sequence, string label, int? selectedId, string minWidth,
            string allText, IEnumerable<(int Id, string Name)> options, Action<ChangeEventArgs> onChange)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", FilterGroupStyle);
            builder.AddMarkupContent(2, $"<label style=\"{FilterLabelStyle}\">{label}</label>");
            builder.OpenElement(3, "select");
            // A null selection becomes 0, matching the "All" option's value below, so that option
            // shows as selected when no filter is set.
            builder.AddAttribute(4, "value", selectedId.GetValueOrDefault());
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
            builder.AddAttribute(6, "style", $"{FilterControlStyle} min-width: {minWidth};");

            builder.OpenElement(7, "option");
            builder.AddAttribute(8, "value", "0");
            builder.AddContent(9, allText);
            builder.CloseElement();

            // Every option reuses sequence numbers 10 to 12, which is how repeated content inside
            // a loop is expected to be numbered.
            foreach (var option in options)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", option.Id);
                builder.AddContent(12, option.Name);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the bordered, horizontally scrollable table with a header, the current page's
        /// rows and a totals footer.
        /// </summary>
        private void RenderTable(RenderTreeBuilder builder, int sequence)
        {
            // These constants are string concatenations of other constants, so they are built once
            // at compile time rather than on each render.
            const string rightAlignedTh = ThStyle + "; text-align: right;";
            const string mutedTd = TdStyle + " color: var(--text-muted);";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1); background: rgba(0,0,0,0.2);");
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "style", "width: 100%; border-collapse: collapse; text-align: left; font-size: 0.875rem;");

            // Header
            builder.OpenElement(4, "thead");
            builder.AddAttribute(5, "style", "background: rgba(255,255,255,0.05); border-bottom: 1px solid rgba(255,255,255,0.1);");
            builder.OpenElement(6, "tr");
            AddCell(builder, 7, "th", ThStyle, "SL");
            AddCell(builder, 8, "th", ThStyle, "Order Date");
            AddCell(builder, 9, "th", ThStyle, "Order Id");
            AddCell(builder, 10, "th", ThStyle, "Enduser Email");
            AddCell(builder, 11, "th", ThStyle, "Product Name");
            AddCell(builder, 12, "th", rightAlignedTh, "Rate");
            AddCell(builder, 13, "th", rightAlignedTh, "Discount");
            AddCell(builder, 14, "th", rightAlignedTh, "Coin Discount");
            AddCell(builder, 15, "th", ThStyle, "Individual/Shop Name");
            AddCell(builder, 16, "th", ThStyle, "Employee Name");
            AddCell(builder, 17, "th", ThStyle, "Employee State");
            AddCell(builder, 18, "th", ThStyle, "Distric");
            AddCell(builder, 19, "th", ThStyle, "Constituancy");
            builder.CloseElement();
            builder.CloseElement();

            // Body
            builder.OpenElement(20, "tbody");
            // Only the current page's rows are drawn. Each pass reuses sequence numbers 21 to 37.
            foreach (var row in _pagedRows)
            {
                builder.OpenElement(21, "tr");
                builder.AddAttribute(22, "style", "border-bottom: 1px solid rgba(255,255,255,0.05);");
                // Hover shading is plain inline JavaScript in the attribute strings and runs in
                // the browser without a round trip.
                builder.AddAttribute(23, "onmouseover", "this.style.background='rgba(255,255,255,0.03)'");
                builder.AddAttribute(24, "onmouseout", "this.style.background='transparent'");

                AddCell(builder, 25, "td", TdStyle + " color: var(--text-muted); font-weight: 500;", row.Sl.ToString());
                AddCell(builder, 26, "td", TdStyle + " color: #e5e7eb; white-space: nowrap;", row.OrderDate.ToString("dd MMM yyyy HH:mm"));
                AddCell(builder, 27, "td", TdStyle + " font-family: monospace; color: #60a5fa; font-weight: 600;", row.OrderId);
                AddCell(builder, 28, "td", TdStyle + " color: #e5e7eb; word-break: break-all;", row.EndUserEmail);
                AddCell(builder, 29, "td", TdStyle + " font-weight: 500; color: white;", row.ProductName);
                AddCell(builder, 30, "td", TdStyle + " text-align: right; color: #6ee7b7; font-weight: 600;", "₹" + row.Rate.ToString("N2"));
                // Zero discounts show "-" instead of ₹0.00, while Rate always shows an amount.
                AddCell(builder, 31, "td", TdStyle + " text-align: right; color: #fde68a;", row.Discount > 0 ? $"₹{row.Discount:N2}" : "-");
                AddCell(builder, 32, "td", TdStyle + " text-align: right; color: #fbbf24;", row.CoinDiscount > 0 ? $"₹{row.CoinDiscount:N2}" : "-");
                AddCell(builder, 33, "td", TdStyle + " font-weight: 500;", row.IndividualOrShopName);
                AddCell(builder, 34, "td", TdStyle + " color: #a78bfa;", row.EmployeeName);
                AddCell(builder, 35, "td", mutedTd, row.EmployeeState);
                AddCell(builder, 36, "td", mutedTd, row.District);
                AddCell(builder, 37, "td", mutedTd, row.Constituency);

                builder.CloseElement();
            }
            builder.CloseElement();

            // Footer totals
            builder.OpenElement(38, "tfoot");
            // The footer matches the thirteen header columns. A five-column label cell sits under
            // SL to Product Name, three amount cells sit under Rate, Discount and Coin Discount,
            // and a five-column cell under the rest holds the payable total. The totals cover all
            // filtered rows, not just this page.
            builder.AddAttribute(39, "style", "background: rgba(255,255,255,0.06); border-top: 2px solid rgba(255,255,255,0.15); font-weight: 700;");
            builder.OpenElement(40, "tr");

            builder.OpenElement(41, "td");
            builder.AddAttribute(42, "colspan", "5");
            builder.AddAttribute(43, "style", TdStyle + " color: white; text-transform: uppercase; letter-spacing: 0.5px;");
            builder.AddContent(44, $"Total (Count: {_totalCount} Orders)");
            builder.CloseElement();

            AddCell(builder, 45, "td", TdStyle + " text-align: right; color: #34d399; font-size: 0.95rem;", "₹" + _totalRateAmount.ToString("N2"));
            AddCell(builder, 46, "td", TdStyle + " text-align: right; color: #fde68a; font-size: 0.95rem;", "₹" + _totalDiscountAmount.ToString("N2"));
            AddCell(builder, 47, "td", TdStyle + " text-align: right; color: #fbbf24; font-size: 0.95rem;", "₹" + _totalCoinDiscountAmount.ToString("N2"));

            builder.OpenElement(48, "td");
            builder.AddAttribute(49, "colspan", "5");
            builder.AddAttribute(50, "style", TdStyle + " text-align: right; color: #ddd6fe; font-size: 0.95rem;");
            builder.AddContent(51, "Payable Total: ₹" + _totalPayableAmount.ToString("N2"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each cell gets its own region, so callers use one sequence number per cell while the
        /// inner numbers 0 to 2 stay the same for th and td.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, string elementName, string style, string content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, elementName);
            builder.AddAttribute(1, "style", style);
            builder.AddContent(2, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPager(RenderTreeBuilder builder, int sequence)
        {
            // Ends with "color: " so each button appends its own colour and closing semicolon.
            const string navButtonStyle = "padding: 0.4rem 0.9rem; border-radius: 8px; background: rgba(255,255,255,0.07); border: 1px solid rgba(255,255,255,0.12); color: ";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; align-items: center; justify-content: space-between; margin-top: 1.25rem; flex-wrap: wrap; gap: 0.75rem;");

            // For example, page 3 at 25 per page with 53 rows gives first 51 and last min(75, 53)
            // = 53, shown as "Showing 51–53 of 53".
            var firstShown = (_currentPage - 1) * _pageSize + 1;
            var lastShown = Math.Min(_currentPage * _pageSize, _filteredRows.Count);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "font-size: 0.85rem; color: var(--text-muted);");
            builder.AddContent(4, $"Showing {firstShown}–{lastShown} of {_filteredRows.Count} order(s)");
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "display: flex; gap: 0.4rem; align-items: center;");

            // Prev is disabled on page one and drawn in the muted colour. NextPage and PrevPage
            // also check the bounds themselves.
            var onFirstPage = _currentPage <= 1;
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "btn");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
            builder.AddAttribute(10, "disabled", onFirstPage);
            builder.AddAttribute(11, "style", navButtonStyle + (onFirstPage ? "var(--text-muted)" : "white") + ";");
            builder.AddContent(12, "‹ Prev");
            builder.CloseElement();

            // Shows up to five page buttons, centred on the current page and clipped to 1 and
            // _totalPages. For example, current 5 of 6 shows pages 3 to 6, and current 1 of 10
            // shows pages 1 to 3.
            for (var page = Math.Max(1, _currentPage - 2); page <= Math.Min(_totalPages, _currentPage + 2); page++)
            {
                // A for-loop variable is shared by every iteration. Without this copy, each
                // button's lambda would see the value after the loop ends, one past the last page.
                var pageNumber = page;
                var isCurrent = _currentPage == pageNumber;
                builder.OpenElement(13, "button");
                builder.AddAttribute(14, "class", "btn");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(pageNumber)));
                builder.AddAttribute(16, "style",
                    "padding: 0.4rem 0.75rem; border-radius: 8px; background: " + (isCurrent ? "rgba(59,130,246,0.35)" : "rgba(255,255,255,0.07)") +
                    "; border: 1px solid " + (isCurrent ? "rgba(59,130,246,0.6)" : "rgba(255,255,255,0.12)") +
                    "; color: " + (isCurrent ? "#93c5fd" : "white") + ";");
                builder.AddContent(17, pageNumber.ToString());
                builder.CloseElement();
            }

            // On a single-page result, Prev and Next are both disabled.
            var onLastPage = _currentPage >= _totalPages;
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "btn");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddAttribute(21, "disabled", onLastPage);
            builder.AddAttribute(22, "style", navButtonStyle + (onLastPage ? "var(--text-muted)" : "white") + ";");
            builder.AddContent(23, "Next ›");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "display: flex; align-items: center; gap: 0.5rem; font-size: 0.85rem; color: var(--text-muted);");
            builder.AddContent(26, "Rows per page:");
            builder.OpenElement(27, "select");
            // A parsable size replaces _pageSize. ApplyFilters then recomputes the page count and
            // returns to page one. An unparsable value keeps the old size but still refilters.
            builder.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                if (int.TryParse(e.Value?.ToString(), out var size))
                    _pageSize = size;
                ApplyFilters();
            }));
            builder.AddAttribute(29, "style", "padding: 0.3rem 0.5rem; border-radius: 6px; background: rgba(0,0,0,0.25); border: 1px solid rgba(255,255,255,0.12); color: white; font-size: 0.85rem;");
            // The selected option is set from _pageSize on each render, so the select follows both
            // this handler and the reset to 25 in ResetFilters.
            foreach (var size in new[] { 10, 25, 50, 100 })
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
            builder.CloseRegion();
        }
    }
}
