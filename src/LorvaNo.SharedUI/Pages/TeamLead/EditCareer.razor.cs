/*
 * Renders a page where a team lead or admin reviews one career application loaded by the route id,
 * switches it active or inactive and, while it is active, picks a state, district and assembly
 * constituency and edits its discount code and login username and password. OnInitializedAsync
 * loads the application and all states. It copies any missing selected location ids from the
 * application's own location and then loads the dependent district and constituency lists in that
 * order. A blank discount code triggers generation of the code and credentials. The render tree is
 * written by hand: BuildRenderTree draws the header and either a status message or the EditForm,
 * BuildFormContent draws the form body, and BuildLocationSelect draws each dropdown from the
 * shared list fields that OnStateChanged and OnDistrictChanged rebuild. A valid submit runs
 * UpdateCareer, which saves, marks the chosen constituency and returns to the details page.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.TeamLead;

/// <summary>
/// Only users in the TeamLead or Admin role reach the page, and the int route constraint means a
/// non-numeric id segment never matches this route.
/// </summary>
[Authorize(Roles = "TeamLead,Admin")]
[Layout(typeof(TeamLeadLayout))]
[Route("/teamlead/careers/edit/{Id:int}")]
public class EditCareer : ComponentBase
{
    /// <summary>
    /// CSS class and inline style handed to every location dropdown by BuildLocationSelect.
    /// </summary>
    private const string SelectClass = "form-select bg-dark border-secondary text-light rounded-3 py-3";
    private const string SelectStyle = "background: var(--surface-container-lowest) !important; border-color: var(--outline-variant) !important; color: var(--on-surface) !important;";
    /// <summary>
    /// Shared inline style for the username and password inputs.
    /// </summary>
    private const string CredentialInputStyle = "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(255, 255, 255, 0.05); border: 1px solid rgba(255, 255, 255, 0.1); color: var(--text-main);";

    /// <summary>
    /// Bound from the route segment; it selects the application to load and builds the back link
    /// and the post-save redirect.
    /// </summary>
    [Parameter] public int Id { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = default!;
    [Inject] private IRepository<District> DistrictRepo { get; set; } = default!;
    [Inject] private IRepository<State> StateRepo { get; set; } = default!;
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = default!;

    /// <summary>
    /// Starts true so the first render, made before OnInitializedAsync finishes awaiting, shows the
    /// loading text instead of the not-found message.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Reassigned on every submit from the save result, so a later successful save clears the error
    /// banner.
    /// </summary>
    private bool _saveFailed;
    /// <summary>
    /// Null both while loading and when the service returns nothing; _isLoading tells the two apart
    /// in BuildRenderTree.
    /// </summary>
    private Career? _career;
    /// <summary>
    /// Empty arrays rather than null let the dropdowns render just their placeholder before any
    /// data arrives.
    /// </summary>
    private IEnumerable<State> _states = Array.Empty<State>();
    private IEnumerable<District> _districts = Array.Empty<District>();
    private IEnumerable<AssemblyConstituency> _constituencies = Array.Empty<AssemblyConstituency>();

    /// <summary>
    /// Each frame gets a fixed sequence number so the renderer can match frames between renders;
    /// the loading, not-found and form branches use distinct numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TeamLead - Manage Career Application")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 900px; margin-bottom: 2rem;");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "display: flex; align-items: center; gap: 1rem; margin-bottom: 2rem;");
        builder.OpenElement(8, "a");
        builder.AddAttribute(9, "href", $"/teamlead/careers/details/{Id}");
        builder.AddAttribute(10, "class", "btn");
        builder.AddAttribute(11, "style", "background: rgba(255, 255, 255, 0.1); color: var(--text-main); text-decoration: none; padding: 0.5rem 1rem; border-radius: 8px;");
        builder.AddContent(12, "← Back to Details");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<h2 style=\"margin: 0;\">Manage Application Status</h2>");
        builder.CloseElement();

        // The loading check comes first because _career is also null during loading.
        if (_isLoading)
        {
            builder.AddMarkupContent(14, "<p style=\"color: var(--text-muted);\">Loading application details...</p>");
        }
        else if (_career == null)
        {
            builder.AddMarkupContent(15, "<p style=\"color: #ef4444;\">Career application not found or not in your allocated constituencies.</p>");
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "background: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05); margin-bottom: 2rem;");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", "display: flex; align-items: center; gap: 1rem;");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "width: 50px; height: 50px; background: rgba(59, 130, 246, 0.1); border-radius: 50%; display: flex; align-items: center; justify-content: center; font-size: 1.5rem; color: #3b82f6; font-weight: bold;");
            // Avatar letter: the first character of the name upper-cased, for example "xyz" gives
            // "X". A null or empty name shows "?".
            builder.AddContent(22, _career.Name?.Length > 0 ? _career.Name[0].ToString().ToUpper() : "?");
            builder.CloseElement();
            builder.OpenElement(23, "div");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "font-weight: 600; font-size: 1.1rem;");
            builder.AddContent(26, _career.Name);
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "style", "color: var(--text-muted); font-size: 0.85rem;");
            builder.AddContent(29, _career.AppliedFor);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The form model is the loaded entity itself, so every input writes straight into
            // _career and unsaved edits live only in that object.
            builder.OpenComponent<EditForm>(30);
            builder.AddComponentParameter(31, "Model", _career);
            // EditForm calls UpdateCareer only after the validator below reports no errors for the
            // model.
            builder.AddComponentParameter(32, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateCareer));
            builder.AddComponentParameter(33, "FormName", "teamleadEditStatusForm");
            // The EditContext argument is not used; the method group converts to the
            // RenderFragment that draws the body.
            builder.AddAttribute(34, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Attaches the data annotation rules on Career to the form's EditContext; both the
        // ValidationMessage components and the OnValidSubmit gate depend on it.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "style", "margin-bottom: 1.5rem; display: flex; align-items: center; gap: 1rem; background: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "flex: 1;");
        builder.AddMarkupContent(5, "<label style=\"display: block; margin-bottom: 0.25rem; color: var(--text-main); font-weight: bold; font-size: 1.1rem;\">Application Status</label>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "font-size: 0.9rem; color: var(--text-muted);");
        // This method is only reached from the branch where _career is non-null, which is why it
        // uses the ! operator throughout.
        builder.AddContent(8, _career!.IsActive ? "Currently Active - This candidate can now use their discount code and log in." : "Currently Inactive - Application is pending review and approval.");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "style", "display: flex; flex-direction: column; align-items: flex-end; gap: 0.5rem;");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "style", "display: flex; align-items: center; gap: 0.75rem; background: rgba(255, 255, 255, 0.05); padding: 0.5rem 1rem; border-radius: 50px;");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "style", "font-size: 0.85rem; font-weight: 600; color: " + (_career!.IsActive ? "#10b981" : "#f59e0b"));
        builder.AddContent(15, _career!.IsActive ? "ACTIVE" : "INACTIVE");
        builder.CloseElement();
        builder.OpenComponent<InputCheckbox>(16);
        builder.AddComponentParameter(17, "style", "width: 1.5rem; height: 1.5rem; cursor: pointer; accent-color: #3b82f6;");
        // Value, ValueChanged and ValueExpression together form a two-way binding; the expression
        // names the field that validation messages are keyed to.
        builder.AddComponentParameter(18, "Value", _career!.IsActive);
        builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _career!.IsActive = value));
        builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<bool>>)(() => _career!.IsActive));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // When inactive, the location, discount and credential inputs are hidden, but their
        // current values remain on the object and go out with the save.
        if (_career!.IsActive)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row");
            // Sequences 23 to 25 are separate regions, so each dropdown's inner frame numbers can
            // repeat without clashing.
            BuildLocationSelect(builder, 23, "Selected State *", _career!.SelectedStateId,
                async value =>
                {
                    // Assigning the state and clearing its dependents before reloading means the
                    // district list is never paired with a district from another state.
                    _career!.SelectedStateId = value;
                    // A new state's districts and constituencies are chosen again.
                    (_career.SelectedDistrictId, _career.SelectedAssemblyConstituencyId) = (null, null);
                    await OnStateChanged();
                },
                () => _career!.SelectedStateId, "Select State", _states, s => s.Id, s => s.Name);
            BuildLocationSelect(builder, 24, "Selected District *", _career!.SelectedDistrictId,
                async value =>
                {
                    _career!.SelectedDistrictId = value;
                    _career.SelectedAssemblyConstituencyId = null;
                    await OnDistrictChanged();
                },
                () => _career!.SelectedDistrictId, "Select District", _districts, d => d.Id, d => d.Name);
            // The constituency is the last level, so its handler only stores the value and loads
            // nothing.
            BuildLocationSelect(builder, 25, "Selected Assembly Constituency *", _career!.SelectedAssemblyConstituencyId,
                value =>
                {
                    _career!.SelectedAssemblyConstituencyId = value;
                    return Task.CompletedTask;
                },
                () => _career!.SelectedAssemblyConstituencyId, "Select Constituency", _constituencies, c => c.Id, c => c.Name);
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "style", "margin-bottom: 1.5rem; background: rgba(59, 130, 246, 0.05); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(59, 130, 246, 0.1);");
            builder.AddMarkupContent(28, "<div style=\"display: flex; justify-content: space-between; align-items: center; margin-bottom: 1rem;\"><label style=\"color: var(--text-main); font-weight: bold; margin: 0;\">DISCOUNT CODE</label></div>");
            builder.OpenComponent<InputText>(29);
            builder.AddComponentParameter(30, "class", "form-control");
            builder.AddComponentParameter(31, "placeholder", "Enter code");
            builder.AddComponentParameter(32, "style", "width: 100%; padding: 1rem; border-radius: 8px; background: rgba(255, 255, 255, 0.05); border: 1px solid rgba(255, 255, 255, 0.1); color: var(--text-main); font-family: 'Courier New', Courier, monospace; font-size: 1.5rem; letter-spacing: 4px; text-align: center; font-weight: bold; text-transform: uppercase;");
            builder.AddComponentParameter(33, "Value", _career!.DiscountCode);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _career!.DiscountCode = value));
            builder.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => _career!.DiscountCode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "style", "margin-bottom: 1.5rem; background: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "style", "display: grid; grid-template-columns: 1fr 1fr; gap: 1rem; margin-top: 1rem;");
            builder.AddAttribute(40, "class", "animate-fade-in");

            builder.OpenElement(41, "div");
            builder.AddMarkupContent(42, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted); font-size: 0.85rem;\">Username (Email)</label>");
            builder.OpenComponent<InputText>(43);
            builder.AddComponentParameter(44, "class", "form-control");
            builder.AddComponentParameter(45, "style", CredentialInputStyle);
            builder.AddComponentParameter(46, "Value", _career!.EmployeeUserName);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _career!.EmployeeUserName = value));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<string>>)(() => _career!.EmployeeUserName));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddMarkupContent(50, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted); font-size: 0.85rem;\">Password (Discount Code)</label>");
            builder.OpenComponent<InputText>(51);
            builder.AddComponentParameter(52, "class", "form-control");
            builder.AddComponentParameter(53, "style", CredentialInputStyle);
            builder.AddComponentParameter(54, "Value", _career!.EmployeePassword);
            builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _career!.EmployeePassword = value));
            builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<string>>)(() => _career!.EmployeePassword));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        if (_saveFailed)
        {
            builder.AddMarkupContent(58, "<div class=\"alert alert-danger\">The application could not be saved. Check the username and password.</div>");
        }

        builder.AddMarkupContent(57, "<button type=\"submit\" class=\"btn btn-primary\" style=\"padding: 1rem 2rem; border-radius: 8px; font-weight: bold; background: rgba(59, 130, 246, 0.2); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.4); width: 100%;\">\r\n                Update Status & Save\r\n            </button>");
    }

    /// <summary>
    /// Generic dropdown builder. The caller supplies the current value, the change handler, the
    /// binding expression, the items, and functions that read each item's id and display name.
    /// </summary>
    private void BuildLocationSelect<TItem>(RenderTreeBuilder builder, int sequence, string label, int? value,
        Func<int?, Task> onChanged, Expression<Func<int?>> valueExpression, string placeholder,
        IEnumerable<TItem> items, Func<TItem, int> getId, Func<TItem, string> getName)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group mb-3");
        builder.AddMarkupContent(4, $"<label class=\"form-label text-light small fw-bold mb-2\">{label}</label>");
        // Binding through int? lets the placeholder option map to null, which reads as "nothing
        // selected".
        builder.OpenComponent<InputSelect<int?>>(5);
        builder.AddComponentParameter(6, "class", SelectClass);
        builder.AddComponentParameter(7, "style", SelectStyle);
        builder.AddComponentParameter(8, "Value", value);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, onChanged));
        builder.AddComponentParameter(10, "ValueExpression", valueExpression);
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(options =>
        {
            // An option with an empty value attribute converts to null, so picking the placeholder
            // clears the selection.
            options.AddMarkupContent(12, $"<option value>{placeholder}</option>");
            // The items are enumerated again on every render; every option reuses sequences 13 to
            // 15 inside the loop.
            foreach (var item in items)
            {
                options.OpenElement(13, "option");
                options.AddAttribute(14, "value", getId(item));
                options.AddContent(15, getName(item));
                options.CloseElement();
            }
        }));
        builder.CloseComponent();
        // Uses the same expression as the select, so it shows only that field's validation
        // messages.
        builder.OpenComponent<ValidationMessage<int?>>(16);
        builder.AddComponentParameter(17, "For", valueExpression);
        builder.AddComponentParameter(18, "class", "text-danger small mt-1");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The steps run in order: application, then states, then districts, then constituencies,
    /// because each list is filtered by the selection made before it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        _career = await PortalService.GetTeamLeadCareerByIdAsync(Id);
        _states = await StateRepo.GetAllAsync();

        if (_career != null)
        {
            // An application without a saved selection starts from its own StateId; the district
            // and constituency fallbacks below work the same way.
            if (!_career.SelectedStateId.HasValue) _career.SelectedStateId = _career.StateId;
            // OnStateChanged also empties the constituency list, so OnDistrictChanged has to run
            // after it to refill that list.
            await OnStateChanged();

            if (!_career.SelectedDistrictId.HasValue) _career.SelectedDistrictId = _career.DistrictId;
            await OnDistrictChanged();

            // No list needs loading after the constituency, so only the fallback id is copied.
            if (!_career.SelectedAssemblyConstituencyId.HasValue) _career.SelectedAssemblyConstituencyId = _career.AssemblyConstituencyId;

            // Generation runs only for a blank or whitespace code, so a code that is already
            // stored survives reloads.
            if (string.IsNullOrWhiteSpace(_career.DiscountCode))
            {
                GenerateDiscountCode();
            }
        }

        _isLoading = false;
    }

    private void GenerateDiscountCode()
    {
        if (_career == null) return;
        // Code is name prefix, id and phone suffix. For example, Name "Blue Sky Traders", Id 42
        // and PhoneNo "+91 98765-43210" give "BLUE", then "42", then "210" from digits
        // "919876543210", so the code is "BLUE42210".
        var companyPart = _career.Name.Replace(" ", "");
        // Names shorter than four characters, after spaces are removed, are used whole, for
        // example "Al" becomes "AL".
        companyPart = companyPart.Length >= 4 ? companyPart.Substring(0, 4).ToUpper() : companyPart.ToUpper();
        var digits = new string(_career.PhoneNo.Where(char.IsDigit).ToArray());
        // A phone number with fewer than three digits contributes all of its digits, or none.
        var last3 = digits.Length >= 3 ? digits.Substring(digits.Length - 3) : digits;
        _career.DiscountCode = $"{companyPart}{_career.Id}{last3}";
        // This also overwrites the username and password. It only runs while the discount code is
        // blank, so a saved username is kept once a code exists (the password until the login is
        // made with it).
        _career.EmployeeUserName = _career.Email;
        // GetString draws each character independently and uniformly from the given set using the
        // cryptographic random generator.
        var passwordDigits = RandomNumberGenerator.GetString("0123456789", 4);
        var passwordLetters = RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyz", 8);
        // The password follows the shape "dddd@llllllll#42": four digits, '@', eight lowercase
        // letters, '#' and the application id.
        _career.EmployeePassword = $"{passwordDigits}@{passwordLetters}#{_career.Id}";
    }

    /// <summary>
    /// Any state change makes both lists stale, so both are emptied before the district list for
    /// the new state is queried; with no state selected they stay empty.
    /// </summary>
    private async Task OnStateChanged()
    {
        _districts = Array.Empty<District>();
        _constituencies = Array.Empty<AssemblyConstituency>();
        if (_career?.SelectedStateId is not null)
        {
            // The predicate is passed to the repository; it reads the selected state id through
            // _career.
            _districts = await DistrictRepo.FindAsync(d => d.StateId == _career.SelectedStateId.Value);
        }
    }

    /// <summary>
    /// Clears the constituency list and reloads it for the selected district, leaving it empty when
    /// no district is selected.
    /// </summary>
    private async Task OnDistrictChanged()
    {
        _constituencies = Array.Empty<AssemblyConstituency>();
        if (_career?.SelectedDistrictId is not null)
        {
            _constituencies = await ConstituencyRepo.FindAsync(c => c.DistrictId == _career.SelectedDistrictId.Value);
        }
    }

    /// <summary>
    /// Runs from EditForm's OnValidSubmit once data annotation validation passes.
    /// </summary>
    private async Task UpdateCareer()
    {
        if (_career != null)
        {
            // The career is saved first. The constituency is flagged only after that save succeeds,
            // and nothing is flagged when no constituency is selected.
            if (_saveFailed = !await PortalService.UpdateTeamLeadCareerAsync(_career)) return;
            
            // Mark constituency as occupaid if a constituency is assigned to an active career
            if (_career.IsActive && _career.SelectedAssemblyConstituencyId.HasValue)
            {
                // The constituency is fetched fresh from the repository, so only its flag changes
                // here and the career's own object is left untouched.
                var constituency = await ConstituencyRepo.GetByIdAsync(_career.SelectedAssemblyConstituencyId.Value);
                if (constituency != null)
                {
                    constituency.IsOccupaid = true;
                    await ConstituencyRepo.UpdateAsync(constituency);
                }
            }

            // Reached only after a successful career save. When the save fails, the method returns
            // early and the page stays on screen with the error banner.
            NavigationManager.NavigateTo($"/teamlead/careers/details/{Id}");
        }
    }
}
