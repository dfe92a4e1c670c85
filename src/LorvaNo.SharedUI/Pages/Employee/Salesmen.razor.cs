/*
 * Shows the salesman directory to employees and admins, with a form for adding or editing a
 * salesman's name, email, phone, password and two discount rights. On first load the component
 * pulls the list from the portal service into _salesmen, and the render method draws it as a
 * table. Clicking a row or its Edit button copies that salesman into _salesmanModel and opens the
 * form. The form's inputs write straight into _salesmanModel, and a valid submit sends that object
 * to the service, then reloads the list on success. The flags _isLoading, _showEditForm, _isSaving
 * and _alertMessage decide which parts the render method draws.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;
using Microsoft.JSInterop;

namespace LorvaNo.SharedUI.Pages.Employee;

/// <summary>
/// Only signed-in users in the Employee or Admin role reach this page; both routes below open the
/// same component inside EmployeeLayout.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize(Roles = "Employee,Admin")]
[Microsoft.AspNetCore.Components.Route("/employee/salesman")]
[Microsoft.AspNetCore.Components.Route("/employee/salesmen")]
[Layout(typeof(EmployeeLayout))]
public class Salesmen : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

    /// <summary>
    /// Replaced wholesale by each LoadSalesmen call; it starts empty so any render before the first
    /// load still has a list to read.
    /// </summary>
    private List<SalesmanDto> _salesmen = new();
    /// <summary>
    /// Starts true so the first render, which happens before the awaited load finishes, shows the
    /// loading text instead of an empty table.
    /// </summary>
    private bool _isLoading = true;
    private bool _showEditForm = false;
    private bool _isSaving = false;
    /// <summary>
    /// Null hides the alert box; HandleSaveSalesman clears it at the start of each save and then
    /// sets it to the outcome.
    /// </summary>
    private string? _alertMessage;

    /// <summary>
    /// The single object the form edits; the inputs assign its properties in place, and
    /// ToggleEditForm or EditSalesman swap in a fresh instance before each use of the form.
    /// </summary>
    private SaveSalesmanRequest _salesmanModel = new("", "", "", "", false, false);

    /// <summary>
    /// Builds the page from the state fields in this order: the header bar with Add and Print
    /// buttons while the form is closed, the alert, the form when open, then either the loading
    /// text or the table, which stays visible under an open form. Each sequence number is a
    /// constant tied to its place in this method, and the renderer uses it to match elements
    /// between renders, so new elements should get numbers not already used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Salesman Directory")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1200px;");

        if (!_showEditForm)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display:flex; justify-content:space-between; align-items:center; margin-bottom:1.5rem;");
            builder.AddMarkupContent(9, "<div><h2 style=\"margin-bottom: 0.5rem;\">Salesman List</h2>\n                <p style=\"color: var(--text-muted, #9ca3af); margin-bottom: 0;\">Manage sales team accounts and discount permissions</p></div>\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "display: flex; gap: 0.75rem;");

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "class", "btn btn-primary rounded-pill px-4 py-2 fw-bold shadow-lg");
            // Opens the form with blank fields; this button is drawn only while the form is
            // closed, so ToggleEditForm always takes its opening branch from here.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEditForm));
            builder.AddMarkupContent(15, "<i class=\"bi bi-plus-circle me-1\"></i> Add New Salesman\n                ");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n                ");

            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintReportAsync));
            builder.AddAttribute(19, "class", "btn btn-outline-light rounded-pill px-3");
            builder.AddMarkupContent(20, "<i class=\"bi bi-printer me-1\"></i>Print\n                ");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        if (_alertMessage != null)
        {
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "alert alert-info");
            builder.AddContent(153, _alertMessage);
            builder.CloseElement();
        }

        if (_showEditForm)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "style", "background: rgba(255,255,255,0.05); padding: 1.5rem; border-radius: 16px; border: 1px solid rgba(255,255,255,0.1); margin-bottom: 2rem;");
            builder.AddMarkupContent(23, "<h4 style=\"margin-top: 0; margin-bottom: 1.25rem;\">Add / Edit Salesman</h4>\n            ");

            builder.OpenComponent<EditForm>(24);
            builder.AddComponentParameter(25, "Model", _salesmanModel);
            // Runs only after the EditForm finds the model valid; the HTML required attributes on
            // the first three inputs also make the browser refuse to submit while any of them is
            // empty.
            builder.AddComponentParameter(26, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSaveSalesman));
            // The child content receives the EditContext but binds its inputs to _salesmanModel
            // directly, the same object passed as Model above.
            builder.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenElement(28, "div");
                form.AddAttribute(29, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(220px, 1fr)); gap: 1rem; margin-bottom: 1.25rem;");

                form.OpenElement(30, "div");
                form.AddMarkupContent(31, "<label style=\"display: block; font-size: 0.8rem; color: var(--text-muted); margin-bottom: 0.3rem;\">Full Name</label>\n                        ");
                form.OpenComponent<InputText>(32);
                form.AddComponentParameter(33, "class", "form-control bg-transparent text-white");
                form.AddComponentParameter(34, "placeholder", "John Doe");
                form.AddComponentParameter(35, "required", true);
                // Value, ValueChanged and ValueExpression together form a two-way binding: the
                // input shows the current property, writes each change back through the lambda,
                // and the expression tells the form which field this is for validation state. The
                // Full Name box is bound to the CustomerName property.
                form.AddComponentParameter(36, "Value", _salesmanModel.CustomerName);
                form.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _salesmanModel.CustomerName = value));
                form.AddComponentParameter(38, "ValueExpression", (Expression<Func<string>>)(() => _salesmanModel.CustomerName));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(39, "\n                    ");

                form.OpenElement(40, "div");
                form.AddMarkupContent(41, "<label style=\"display: block; font-size: 0.8rem; color: var(--text-muted); margin-bottom: 0.3rem;\">Email Address</label>\n                        ");
                form.OpenComponent<InputText>(42);
                form.AddComponentParameter(43, "class", "form-control bg-transparent text-white");
                form.AddComponentParameter(44, "placeholder", "salesman@company.com");
                form.AddComponentParameter(45, "required", true);
                form.AddComponentParameter(46, "Value", _salesmanModel.Email);
                form.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _salesmanModel.Email = value));
                form.AddComponentParameter(48, "ValueExpression", (Expression<Func<string>>)(() => _salesmanModel.Email));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(49, "\n                    ");

                form.OpenElement(50, "div");
                form.AddMarkupContent(51, "<label style=\"display: block; font-size: 0.8rem; color: var(--text-muted); margin-bottom: 0.3rem;\">Phone Number</label>\n                        ");
                form.OpenComponent<InputText>(52);
                form.AddComponentParameter(53, "class", "form-control bg-transparent text-white");
                form.AddComponentParameter(54, "placeholder", "+91 9876543210");
                form.AddComponentParameter(55, "required", true);
                form.AddComponentParameter(56, "Value", _salesmanModel.PhoneNumber);
                form.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _salesmanModel.PhoneNumber = value));
                form.AddComponentParameter(58, "ValueExpression", (Expression<Func<string>>)(() => _salesmanModel.PhoneNumber));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(59, "\n                    ");

                form.OpenElement(60, "div");
                form.AddMarkupContent(61, "<label style=\"display: block; font-size: 0.8rem; color: var(--text-muted); margin-bottom: 0.3rem;\">Password</label>\n                        ");
                form.OpenComponent<InputText>(62);
                // Renders as a masked password box; unlike the three fields above it carries no
                // required attribute, so it can be submitted empty.
                form.AddComponentParameter(63, "type", "password");
                form.AddComponentParameter(64, "class", "form-control bg-transparent text-white");
                form.AddComponentParameter(65, "placeholder", "••••••••");
                form.AddComponentParameter(66, "Value", _salesmanModel.PWord);
                form.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _salesmanModel.PWord = value));
                form.AddComponentParameter(68, "ValueExpression", (Expression<Func<string>>)(() => _salesmanModel.PWord));
                form.CloseComponent();
                form.CloseElement();

                form.CloseElement();
                form.AddMarkupContent(69, "\n\n                ");

                form.OpenElement(70, "div");
                form.AddAttribute(71, "style", "display: flex; align-items: center; gap: 1.5rem; margin-bottom: 1.5rem; flex-wrap: wrap;");

                form.OpenElement(72, "div");
                form.AddAttribute(73, "style", "display: flex; align-items: center; gap: 0.5rem;");
                form.OpenComponent<InputCheckbox>(74);
                form.AddComponentParameter(75, "id", "applyCoin");
                form.AddComponentParameter(76, "style", "width: 1.2rem; height: 1.2rem; cursor: pointer;");
                // The checkbox ids match the for attributes of the labels after them, so clicking
                // the label text toggles the box.
                form.AddComponentParameter(77, "Value", _salesmanModel.RightToApplyCoin);
                form.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _salesmanModel.RightToApplyCoin = value));
                form.AddComponentParameter(79, "ValueExpression", (Expression<Func<bool>>)(() => _salesmanModel.RightToApplyCoin));
                form.CloseComponent();
                form.AddMarkupContent(80, "\n                        ");
                form.AddMarkupContent(81, "<label for=\"applyCoin\" style=\"color: var(--text-main); font-weight: 600; cursor: pointer;\">Apply Coin Discount</label>");
                form.CloseElement();
                form.AddMarkupContent(82, "\n                    ");

                form.OpenElement(83, "div");
                form.AddAttribute(84, "style", "display: flex; align-items: center; gap: 0.5rem;");
                form.OpenComponent<InputCheckbox>(85);
                form.AddComponentParameter(86, "id", "applyFullDisc");
                form.AddComponentParameter(87, "style", "width: 1.2rem; height: 1.2rem; cursor: pointer;");
                form.AddComponentParameter(88, "Value", _salesmanModel.RightToGetFullDisc);
                form.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _salesmanModel.RightToGetFullDisc = value));
                form.AddComponentParameter(90, "ValueExpression", (Expression<Func<bool>>)(() => _salesmanModel.RightToGetFullDisc));
                form.CloseComponent();
                form.AddMarkupContent(91, "\n                        ");
                form.AddMarkupContent(92, "<label for=\"applyFullDisc\" style=\"color: var(--text-main); font-weight: 600; cursor: pointer;\">Apply Full Discount</label>");
                form.CloseElement();

                form.CloseElement();
                form.AddMarkupContent(93, "\n\n                ");

                form.OpenElement(94, "div");
                form.AddAttribute(95, "style", "display: flex; gap: 0.75rem;");

                form.OpenElement(96, "button");
                form.AddAttribute(97, "type", "submit");
                form.AddAttribute(98, "class", "btn btn-primary");
                // While a save is in flight the submit button is disabled and relabelled, which
                // keeps a second click from sending the model again before the first call returns.
                form.AddAttribute(99, "disabled", _isSaving);
                form.AddContent(100, _isSaving ? "Saving…" : "Save Salesman");
                form.CloseElement();
                form.AddMarkupContent(101, "\n                    ");

                form.OpenElement(102, "button");
                form.AddAttribute(103, "type", "button");
                form.AddAttribute(104, "class", "btn btn-secondary");
                // Closes the form; ToggleEditForm resets the model only when opening, so the
                // closed form keeps its last values until the next open replaces them.
                form.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEditForm));
                form.AddContent(106, "Cancel");
                form.CloseElement();

                form.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // Drawn during the initial load and during each reload after a save, since LoadSalesmen
        // sets the flag around the service call.
        if (_isLoading)
        {
            builder.AddMarkupContent(107, "<p style=\"color: var(--text-muted);\">Loading salesmen...</p>");
        }
        else
        {
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "id", "salesmanTableContainer");
            builder.AddAttribute(110, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255,255,255,0.1);");

            builder.OpenElement(111, "table");
            builder.AddAttribute(112, "style", "width: 100%; border-collapse: collapse; background-color: #1a1d23; color: #f3f4f6;");
            builder.AddMarkupContent(113, "<thead><tr style=\"background-color: #111318; border-bottom: 2px solid rgba(255,255,255,0.12);\"><th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">#</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">Name</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">Email</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">Phone</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">Apply Coin Discount</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: left;\">Apply Full Discount</th>\n                        <th style=\"padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; letter-spacing: 0.06em; text-align: center;\">Actions</th></tr></thead>\n                ");

            builder.OpenElement(114, "tbody");
            // Covers both a null and an empty list; either case falls through to the single No
            // salesmen found row.
            if (_salesmen != null && _salesmen.Any())
            {
                // Row numbers come from list position, not from any field of the salesman. Three
                // salesmen show 1, 2 and 3 in the order the service returned them, restarting at 1
                // on every render.
                int rowNumber = 1;
                foreach (var sm in _salesmen)
                {
                    builder.OpenElement(115, "tr");
                    builder.AddAttribute(116, "style", "border-bottom: 1px solid rgba(255,255,255,0.06); cursor: pointer;");
                    builder.AddAttribute(117, "onmouseover", "this.style.backgroundColor='rgba(59,130,246,0.08)'");
                    builder.AddAttribute(118, "onmouseout", "this.style.backgroundColor='transparent'");
                    // Each row's lambda captures its own sm from the foreach, so clicking any row
                    // opens the form with that row's data.
                    builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditSalesman(sm)));

                    builder.OpenElement(120, "td");
                    builder.AddAttribute(121, "style", "padding: 12px 16px; color: #94a3b8; font-size: 0.88rem;");
                    builder.AddContent(122, rowNumber++);
                    builder.CloseElement();
                    builder.AddMarkupContent(123, "\n                                ");

                    builder.OpenElement(124, "td");
                    builder.AddAttribute(125, "style", "padding: 12px 16px; color: #f3f4f6; font-weight: 500;");
                    builder.AddContent(126, sm.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(127, "\n                                ");

                    builder.OpenElement(128, "td");
                    builder.AddAttribute(129, "style", "padding: 12px 16px; font-family: monospace; font-size: 0.85rem; color: #22d3ee;");
                    builder.AddContent(130, sm.Email);
                    builder.CloseElement();
                    builder.AddMarkupContent(131, "\n                                ");

                    builder.OpenElement(132, "td");
                    builder.AddAttribute(133, "style", "padding: 12px 16px; color: var(--text-muted);");
                    // A missing phone shows as a dash here, while EditSalesman turns it into an
                    // empty string for the form.
                    builder.AddContent(134, sm.Phone ?? "-");
                    builder.CloseElement();
                    builder.AddMarkupContent(135, "\n                                ");

                    builder.OpenElement(136, "td");
                    // Text and color switch together on the same flag: true gives Yes in one
                    // color, false gives No in the other. The next cell does the same for the full
                    // discount right.
                    builder.AddAttribute(137, "style", "padding: 12px 16px; font-family: monospace; font-size: 0.85rem; color: " + (sm.RightToApplyCoin ? "#6ee7b7" : "#ef4444") + ";");
                    builder.AddContent(138, sm.RightToApplyCoin ? "Yes" : "No");
                    builder.CloseElement();
                    builder.AddMarkupContent(139, "\n                                ");

                    builder.OpenElement(140, "td");
                    builder.AddAttribute(141, "style", "padding: 12px 16px; font-family: monospace; font-size: 0.85rem; color: " + (sm.RightToGetFullDisc ? "#6ee7b7" : "#ef4444") + ";");
                    builder.AddContent(142, sm.RightToGetFullDisc ? "Yes" : "No");
                    builder.CloseElement();
                    builder.AddMarkupContent(143, "\n                                ");

                    builder.OpenElement(144, "td");
                    builder.AddAttribute(145, "style", "padding: 12px 16px; text-align: center;");
                    builder.OpenElement(146, "button");
                    builder.AddAttribute(147, "class", "btn btn-sm btn-outline-info");
                    // The button sits inside the clickable row, so one click reaches both
                    // handlers. Both call EditSalesman with the same salesman, which leaves the
                    // same state either way.
                    builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditSalesman(sm)));
                    builder.AddContent(149, "Edit");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            else
            {
                // The colspan of 7 matches the seven header columns, so the message spans the full
                // table width.
                builder.AddMarkupContent(150, "<tr><td colspan=\"7\" style=\"padding: 2rem; text-align: center; color: var(--text-muted);\">No salesmen found.</td></tr>");
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Blazor renders once while this awaits, showing the loading text, and again when it
        // finishes with the list.
        await LoadSalesmen();
    }

    private async Task LoadSalesmen()
    {
        _isLoading = true;
        // The null argument is passed straight to the service; whatever it returns becomes the
        // list the table draws.
        _salesmen = await PortalService.GetSalesmenAsync(null);
        _isLoading = false;
    }

    /// <summary>
    /// Flips the form open or closed; on opening it always starts from a blank model, so a previous
    /// edit never carries into a new salesman.
    /// </summary>
    private void ToggleEditForm()
    {
        _showEditForm = !_showEditForm;
        if (_showEditForm)
        {
            _salesmanModel = new SaveSalesmanRequest("", "", "", "", false, false);
        }
    }

    /// <summary>
    /// Builds a new model rather than binding to the row's DTO, so typing in the form does not
    /// change the table until a save reloads the list. If the form is already open, this only swaps
    /// its contents.
    /// </summary>
    private void EditSalesman(SalesmanDto sm)
    {
        _salesmanModel = new SaveSalesmanRequest(
            sm.Name,
            sm.Email,
            sm.Phone ?? "",
            "", // Password left blank
            sm.RightToApplyCoin,
            sm.RightToGetFullDisc
        );
        // Set directly instead of through ToggleEditForm, which would close an already open form
        // and would also blank the model just built.
        _showEditForm = true;
    }

    private async Task HandleSaveSalesman()
    {
        // The event callback awaits this handler and re-renders at its first await below, so the
        // button shows Saving while the service call runs.
        _isSaving = true;
        _alertMessage = null;

        var result = await PortalService.SaveSalesmanAsync(_salesmanModel);
        if (result.Succeeded)
        {
            // The service message wins when present; a null message falls back to the default text
            // for success or failure.
            _alertMessage = result.Message ?? "Salesman saved successfully.";
            // On success the form closes and the list reloads, so the table reflects the saved
            // record; on failure the form stays open with the entered values.
            _showEditForm = false;
            await LoadSalesmen();
        }
        else
        {
            _alertMessage = result.Message ?? "Failed to save salesman.";
        }

        // Cleared last, after the reload, so the button stays disabled until the whole save
        // sequence is done; the render after the handler returns shows the final state.
        _isSaving = false;
    }

    private async Task PrintReportAsync()
    {
        try
        {
            // Opens the browser's print dialog for the whole page through JS interop; any
            // exception from the call is caught and ignored, leaving the page as it was.
            await JS.InvokeVoidAsync("window.print");
        }
        catch { }
    }
}
