/*
 * A Blazor page where employees and admins record customer receipts and browse past ones, with its
 * markup built by hand in BuildRenderTree from the component's fields. On first load, LoadData
 * fetches the receipt history and the _salesmen list through IEmployeePortalService, and that list
 * fills the customer dropdown. Picking a customer fetches that customer's pending balance and
 * pre-fills the received amount. Edit copies a history row into the shared _editingReceipt form.
 * Saving derives the total, posts the request, then resets the form and reloads the history on
 * success. The Print button opens the browser's print dialog through JS interop.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;
using ExcelDataReader;
using System.Globalization;

namespace LorvaNo.SharedUI.Pages.Employee;

/// <summary>
/// Only the Employee and Admin roles may open the page, and both route spellings lead to the same
/// component.
/// </summary>
[Authorize(Roles = "Employee,Admin")]
[Layout(typeof(LorvaNo.SharedUI.Layout.EmployeeLayout))]
[Route("/employee/customersreceipt")]
[Route("/employee/customer-receipt")]
public class CustomerReceiptView : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

    private const string FieldStyle = "display: flex; flex-direction: column; gap: 0.35rem;";
    private const string InputClass = "form-control bg-dark text-white border-secondary";

    /// <summary>
    /// Header titles with their text alignment. The order must match the eight cells
    /// AddReceiptTable writes per row: seven data cells, then the Edit button cell.
    /// </summary>
    private static readonly (string Title, string Align)[] HistoryColumns =
    {
        ("No", "left"),
        ("Date", "left"),
        ("Customer", "left"),
        ("Received", "right"),
        ("Discount", "right"),
        ("Total", "right"),
        ("Remarks", "left"),
        ("Action", "center")
    };

    /// <summary>
    /// Replaced as a whole by each LoadData call, and each entry becomes one table row in this
    /// order.
    /// </summary>
    private List<CustomerReceiptItemDto> _receipts = new();
    /// <summary>
    /// Serves twice: as the options of the customer select, and as the lookup that turns a
    /// receipt's CustomerId into a display name.
    /// </summary>
    private List<SalesmanDto> _salesmen = new();

    /// <summary>
    /// Starts true so the history area shows its loading text until the first LoadData finishes.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// While true, the save button is disabled and reads "Saving…".
    /// </summary>
    private bool _isBusy = false;
    /// <summary>
    /// A null or empty message hides the banner, and _alertSuccess picks its green or red colours.
    /// </summary>
    private string? _alertMsg;
    private bool _alertSuccess;

    /// <summary>
    /// Null hides the pending badge. Only OnCustomerSelected sets a value; EditReceipt and
    /// ResetForm clear it.
    /// </summary>
    private decimal? _pendingBalance;
    private bool _isFetchingBalance;

    /// <summary>
    /// An Id of 0 means a new receipt: the heading, the save button text and the Cancel button all
    /// branch on it. Arguments follow EditReceipt's order: Id, VoucherNo, VoucherDate, CustomerId,
    /// received, discount, total, remarks.
    /// </summary>
    private CustomerReceiptRequest _editingReceipt = new CustomerReceiptRequest(
        0, 0, DateTime.UtcNow, "", 0.0m, 0.0m, 0.0m, ""
    );

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, so the renderer can match
    /// frames between renders. The helper methods open regions, which lets each one restart its own
    /// numbering at zero without clashing with these.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Customer Receipt")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 1100px;");

        // Page heading with print button
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "margin-bottom: 1.75rem; display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1rem;");
        builder.AddMarkupContent(8, "<div><h2 style=\"margin-bottom: 0.3rem;\">Customer Receipt</h2><p style=\"color: var(--text-muted, #9ca3af); margin: 0;\">Create and manage receipts for your customers</p></div>");
        builder.OpenElement(9, "button");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
        builder.AddAttribute(11, "class", "btn btn-outline-light");
        builder.AddMarkupContent(12, "<i class=\"bi bi-printer me-1\"></i>Print");
        builder.CloseElement();
        builder.CloseElement();

        if (!string.IsNullOrEmpty(_alertMsg))
        {
            var background = _alertSuccess ? "rgba(16,185,129,0.12)" : "rgba(239,68,68,0.12)";
            var color = _alertSuccess ? "#10b981" : "#ef4444";
            var border = _alertSuccess ? "rgba(16,185,129,0.3)" : "rgba(239,68,68,0.3)";

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", $"margin-bottom: 1rem; padding: 0.75rem 1rem; border-radius: 8px; background: {background}; color: {color}; border: 1px solid {border};");
            builder.AddContent(15, _alertMsg);
            builder.CloseElement();
        }

        // Receipt entry card
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "style", "background: rgba(255,255,255,0.04); border: 1px solid rgba(255,255,255,0.1); border-radius: 14px; padding: 1.5rem; margin-bottom: 1.5rem;");
        builder.OpenElement(18, "h3");
        builder.AddAttribute(19, "style", "margin: 0 0 1.25rem; font-size: 1rem; color: var(--text-main);");
        builder.AddContent(20, _editingReceipt.Id == 0 ? "🧾 New Receipt" : $"✏️ Edit Receipt #{_editingReceipt.VoucherNo}");
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1rem;");

        // Customer
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "style", FieldStyle);
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "style", "display: flex; justify-content: space-between; align-items: center;");
        builder.AddMarkupContent(27, Label("Customer"));
        // The "checking" text takes precedence, so a stale balance is hidden while a new one is
        // being fetched.
        if (_isFetchingBalance)
        {
            builder.AddMarkupContent(28, "<span style=\"font-size: 0.75rem; color: #60a5fa;\">Checking balance...</span>");
        }
        else if (_pendingBalance.HasValue)
        {
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "style", "font-size: 0.75rem; color: #10b981; font-weight: 600; background: rgba(16,185,129,0.15); padding: 0.1rem 0.5rem; border-radius: 4px; border: 1px solid rgba(16,185,129,0.3);");
            builder.AddContent(31, "Pending: ₹");
            // N2 gives two decimals with the current culture's grouping, so 12345.5 shows as
            // 12,345.50 under en-US.
            builder.AddContent(32, _pendingBalance.Value.ToString("N2"));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(33, "select");
        // Wired with a plain onchange rather than a binder, so OnCustomerSelected can also fetch
        // the balance after storing the id.
        builder.AddAttribute(34, "value", _editingReceipt.CustomerId);
        builder.AddAttribute(35, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCustomerSelected));
        builder.AddAttribute(36, "class", "form-select bg-dark text-white border-secondary");
        builder.OpenElement(37, "option");
        // The placeholder's value is empty; choosing it sends an empty string, which takes the
        // clearing branch in OnCustomerSelected.
        builder.AddAttribute(38, "value");
        builder.AddContent(39, "-- Select Customer --");
        builder.CloseElement();
        foreach (var customer in _salesmen)
        {
            builder.OpenElement(40, "option");
            builder.AddAttribute(41, "value", customer.Id);
            // Customers with a blank Name are listed by Email.
            builder.AddContent(42, string.IsNullOrWhiteSpace(customer.Name) ? customer.Email : customer.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // Receipt date
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "style", FieldStyle);
        builder.AddMarkupContent(45, Label("Receipt Date"));
        builder.OpenElement(46, "input");
        builder.AddAttribute(47, "type", "date");
        // HTML date inputs accept only yyyy-MM-dd values, and a null VoucherDate leaves the input
        // blank.
        builder.AddAttribute(48, "value", _editingReceipt.VoucherDate?.ToString("yyyy-MM-dd"));
        builder.AddAttribute(49, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnReceiptDateChanged));
        builder.AddAttribute(50, "class", InputClass);
        builder.CloseElement();
        builder.CloseElement();

        // Amounts
        AddAmountField(builder, 51, "Received (₹)", _editingReceipt.ReceivedAmount, value => _editingReceipt.ReceivedAmount = value);
        AddAmountField(builder, 52, "Discount (₹)", _editingReceipt.DiscAmount, value => _editingReceipt.DiscAmount = value);

        // Remarks
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "style", "display: flex; flex-direction: column; gap: 0.35rem; grid-column: span 2;");
        builder.AddMarkupContent(55, Label("Remarks / Notes"));
        builder.OpenElement(56, "input");
        builder.AddAttribute(57, "type", "text");
        builder.AddAttribute(58, "placeholder", "Payment remarks...");
        builder.AddAttribute(59, "class", InputClass);
        // These three calls do by hand what @bind does: format the current value, bind changes
        // back through a setter, and mark value as updated by the browser.
        builder.AddAttribute(60, "value", BindConverter.FormatValue(_editingReceipt.Remarks));
        builder.AddAttribute(61, "onchange", EventCallback.Factory.CreateBinder(this, value => _editingReceipt.Remarks = value, _editingReceipt.Remarks));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Form actions
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "style", "display: flex; gap: 0.75rem; margin-top: 1.25rem;");
        builder.OpenElement(64, "button");
        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveReceiptAsync));
        // A disabled button fires no click, so a second press during a save does nothing.
        builder.AddAttribute(66, "disabled", _isBusy);
        builder.AddAttribute(67, "style", "padding:.5rem 1.4rem; background:linear-gradient(135deg,#3b82f6,#6366f1); border:none; color:white; border-radius:8px; font-weight:700; cursor:pointer;");
        builder.AddContent(68, _isBusy ? "Saving…" : _editingReceipt.Id == 0 ? "💾 Save Receipt" : "✏️ Update Receipt");
        builder.CloseElement();
        // Cancel appears only in edit mode; in new mode there is nothing to leave.
        if (_editingReceipt.Id != 0)
        {
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetForm));
            builder.AddAttribute(71, "class", "btn btn-secondary");
            builder.AddAttribute(72, "style", "padding:.5rem 1.1rem; border-radius:8px;");
            builder.AddContent(73, "Cancel");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        // Receipt history
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "style", "margin-top: 2rem;");
        builder.AddMarkupContent(76, "<h3 style=\"font-size: 1rem; margin-bottom: 1rem;\">🗂️ Receipt History</h3>");
        // Three states in order: loading text, an empty-state box when the list is empty, or the
        // table.
        if (_isLoading)
        {
            builder.AddMarkupContent(77, "<p style=\"color: var(--text-muted);\">Loading receipt history...</p>");
        }
        else if (!_receipts.Any())
        {
            builder.AddMarkupContent(78, "<div style=\"background: rgba(255,255,255,0.03); border: 1px solid rgba(255,255,255,0.08); border-radius: 12px; padding: 2rem; text-align: center; color: var(--text-muted);\">No receipts recorded yet.</div>");
        }
        else
        {
            AddReceiptTable(builder, 79);
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Returns raw label markup for AddMarkupContent; every caller here passes fixed text.
    /// </summary>
    private static string Label(string text) =>
        $"<label style=\"font-size: 0.8rem; color: var(--text-muted);\">{text}</label>";

    /// <summary>
    /// Wrapped in a region so its internal sequence numbers start from 0 under the caller's single
    /// number. InvariantCulture is used both to format and to parse the value, so a number input
    /// always sees a dot decimal, e.g. 1500.5 renders as "1500.5" whatever the UI culture.
    /// </summary>
    private void AddAmountField(RenderTreeBuilder builder, int sequence, string label, decimal value, Action<decimal> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", FieldStyle);
        builder.AddMarkupContent(2, Label(label));
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "number");
        builder.AddAttribute(5, "step", "0.01");
        builder.AddAttribute(6, "min", "0");
        builder.AddAttribute(7, "class", InputClass);
        builder.AddAttribute(8, "value", BindConverter.FormatValue(value, CultureInfo.InvariantCulture));
        // The binder parses the browser's string back to decimal with the same culture and passes
        // it to setValue; value is given as the current value it falls back to.
        builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Writes one header row from HistoryColumns and one body row per receipt, all inside a region
    /// that starts at the caller's sequence number.
    /// </summary>
    private void AddReceiptTable(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");
        builder.OpenElement(2, "table");
        builder.AddAttribute(3, "style", "width: 100%; border-collapse: collapse; font-size: 0.9rem;");

        builder.OpenElement(4, "thead");
        builder.OpenElement(5, "tr");
        builder.AddAttribute(6, "style", "background: rgba(255,255,255,0.06); border-bottom: 1px solid rgba(255,255,255,0.1);");
        foreach (var (title, align) in HistoryColumns)
        {
            builder.OpenElement(7, "th");
            builder.AddAttribute(8, "style", $"padding: 0.75rem 1rem; text-align: {align}; color: var(--text-muted); font-weight: 600; text-transform: uppercase; font-size: 0.77rem; letter-spacing: 0.8px;");
            builder.AddContent(9, title);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "tbody");
        foreach (var receipt in _receipts)
        {
            // A receipt whose customer is not in _salesmen, or whose match has no Name, shows
            // the raw CustomerId instead.
            var customerName = _salesmen.FirstOrDefault(c => c.Id == receipt.CustomerId)?.Name ?? receipt.CustomerId;

            builder.OpenElement(11, "tr");
            builder.AddAttribute(12, "style", "border-bottom: 1px solid rgba(255,255,255,0.06); transition: background 0.15s;");
            // The hover highlight runs as inline browser script rather than a Blazor event, so
            // hovering triggers no server round trip or re-render.
            builder.AddAttribute(13, "onmouseover", "this.style.background='rgba(255,255,255,0.04)'");
            builder.AddAttribute(14, "onmouseout", "this.style.background='transparent'");
            AddCell(builder, 15, "padding: 0.7rem 1rem; font-family: monospace; color: #60a5fa;", $"#{receipt.VoucherNo}");
            AddCell(builder, 16, "padding: 0.7rem 1rem;", receipt.VoucherDate?.ToString("dd MMM yyyy"));
            AddCell(builder, 17, "padding: 0.7rem 1rem;", customerName);
            // Amounts come from the stored receipt; the total column is not recomputed here.
            AddCell(builder, 18, "padding: 0.7rem 1rem; text-align: right; color: #6ee7b7; font-weight: 600;", $"₹{receipt.ReceivedAmount:N2}");
            AddCell(builder, 19, "padding: 0.7rem 1rem; text-align: right; color: #fde68a; font-weight: 600;", $"₹{receipt.DiscAmount:N2}");
            AddCell(builder, 20, "padding: 0.7rem 1rem; text-align: right; font-weight: 700;", $"₹{receipt.TotalAmount:N2}");
            AddCell(builder, 21, "padding: 0.7rem 1rem; color: var(--text-muted);", receipt.Remarks ?? "—");

            builder.OpenElement(22, "td");
            builder.AddAttribute(23, "style", "padding: 0.7rem 1rem; text-align: center;");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "style", "padding:.3rem .75rem; background:rgba(59,130,246,.15); border:1px solid rgba(59,130,246,.35); color:#60a5fa; border-radius:6px; font-size:.8rem; cursor:pointer;");
            // Each foreach iteration has its own receipt variable, so every row's button passes
            // its own receipt to EditReceipt.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditReceipt(receipt)));
            builder.AddContent(27, "Edit");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each cell gets its own region, so the fixed 0–2 numbers inside stay unique across the
    /// several cells of one row. Null text renders an empty cell.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string style, string? text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "style", style);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadData();
    }

    /// <summary>
    /// The two service calls run one after the other, and the loading flag clears only after both
    /// return.
    /// </summary>
    private async Task LoadData()
    {
        _isLoading = true;
        _receipts = await PortalService.GetCustomerReceiptsAsync();
        _salesmen = await PortalService.GetSalesmenAsync(null);
        _isLoading = false;
    }

    /// <summary>
    /// The first StateHasChanged shows "Checking balance..." before the await. The fetched balance
    /// then pre-fills the received amount, e.g. a balance of 2500 puts 2500.00 in the field, which
    /// the user can lower. An empty selection clears the badge and resets the received amount to 0.
    /// </summary>
    private async Task OnCustomerSelected(ChangeEventArgs e)
    {
        var selectedCustomerId = e.Value?.ToString();
        _editingReceipt.CustomerId = selectedCustomerId ?? "";

        if (!string.IsNullOrEmpty(selectedCustomerId))
        {
            _isFetchingBalance = true;
            StateHasChanged();

            decimal balance = await PortalService.GetCustomerPendingBalanceAsync(selectedCustomerId);
            _pendingBalance = balance;
            _editingReceipt.ReceivedAmount = balance;

            _isFetchingBalance = false;
        }
        else
        {
            _pendingBalance = null;
            _editingReceipt.ReceivedAmount = 0.0m;
        }

        // Force Blazor to re-render the view details
        StateHasChanged();
    }

    private void OnReceiptDateChanged(ChangeEventArgs e)
    {
        // Any text that does not parse falls back to the current UTC time. For example, clearing
        // the date input sends an empty string, which fails TryParse and becomes UtcNow.
        _editingReceipt.VoucherDate = DateTime.TryParse(e.Value?.ToString(), out var date) ? date : DateTime.UtcNow;
    }

    /// <summary>
    /// Copies the row into a new request object, so edits in the form do not touch the entry in
    /// _receipts until a save and reload. Keeping the original Id switches the form into update
    /// mode.
    /// </summary>
    private void EditReceipt(CustomerReceiptItemDto r)
    {
        _editingReceipt = new CustomerReceiptRequest(
            r.Id,
            r.VoucherNo,
            r.VoucherDate,
            r.CustomerId,
            r.ReceivedAmount,
            r.DiscAmount,
            r.TotalAmount,
            r.Remarks
        );
        _pendingBalance = null; // Clear balance hint for manual history updates
    }

    private void ResetForm()
    {
        // A fresh request with Id 0 puts the form back into new-receipt mode and drops any edit in
        // progress.
        _editingReceipt = new CustomerReceiptRequest(
            0, 0, DateTime.UtcNow, "", 0.0m, 0.0m, 0.0m, ""
        );
        _pendingBalance = null;
    }

    /// <summary>
    /// Refuses to save without a customer and sets an error alert instead. Otherwise it derives the
    /// total as received plus discount, e.g. 900 received with 100 discount saves 1000. On success
    /// it resets the form and reloads the history so the new row appears; on failure the form keeps
    /// its values for correction. The service's message wins over the default text in either case.
    /// </summary>
    private async Task SaveReceiptAsync()
    {
        if (string.IsNullOrEmpty(_editingReceipt.CustomerId))
        {
            _alertMsg = "Please select a customer.";
            _alertSuccess = false;
            return;
        }

        _isBusy = true;
        _alertMsg = null;

        _editingReceipt.TotalAmount = _editingReceipt.ReceivedAmount + _editingReceipt.DiscAmount;

        var resp = await PortalService.SaveCustomerReceiptAsync(_editingReceipt);
        if (resp.Succeeded)
        {
            _alertSuccess = true;
            _alertMsg = resp.Message ?? "Receipt saved successfully.";
            ResetForm();
            await LoadData();
        }
        else
        {
            _alertSuccess = false;
            _alertMsg = resp.Message ?? "Failed to save receipt.";
        }

        _isBusy = false;
    }

    private async Task PrintReportAsync()
    {
        // Any interop failure is caught and ignored, so a failed print attempt shows nothing to
        // the user.
        try { await JS.InvokeVoidAsync("window.print"); } catch { }
    }
}
