/*
 * Shows the signed-in employee's profile page, built by hand as a render tree, and lets the
 * employee edit their bank details. On initialization the component loads the profile through the
 * injected portal service and copies its bank fields into an editable request model.
 * BuildRenderTree then shows one of three views: loading text, a missing-application notice, or a
 * grid of five section cards. The bank card switches between read-only fields and an EditForm
 * bound to that model. A valid submit sends the model to the service, reloads the profile and
 * shows a success line for three seconds. Every fragment reads the component's fields when it
 * runs, so each render reflects the current state.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Domain;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Employee;

[Authorize(Roles = "Employee,Admin")]
[Layout(typeof(EmployeeLayout))]
[Route("/employee/profile")]
public class Profile : ComponentBase
{
    /// <summary>
    /// Inline style strings shared by the section helpers, so cards, labels and value rows look the
    /// same across sections.
    /// </summary>
    private const string LabelStyle = "color: var(--text-muted); font-size: 0.8rem; text-transform: uppercase; letter-spacing: 1px;";
    private const string FormLabelStyle = "display: block; color: var(--text-muted); font-size: 0.8rem; margin-bottom: 0.25rem;";
    private const string CardStyle = "background: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);";
    private const string FieldListStyle = "display: grid; gap: 1rem; margin-top: 1rem;";
    private const string BankGridStyle = "display: grid; grid-template-columns: repeat(auto-fit, minmax(200px, 1fr)); gap: 1rem;";
    private const string DefaultValueStyle = "word-break: break-word;";
    private const string BankValueStyle = "font-weight: 500; word-break: break-word;";

    /// <summary>
    /// Stays null after loading when the service returns no profile, which selects the notice view
    /// instead of the cards.
    /// </summary>
    private EmployeeProfileDto? _profile;
    /// <summary>
    /// Starts true so the first render, which happens before the profile load completes, shows the
    /// loading text rather than the missing-application notice.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Selects between the read-only bank grid and the EditForm in BankSection; it also hides the
    /// Edit button.
    /// </summary>
    private bool _isEditingBankDetails;
    /// <summary>
    /// Starts as an all-null request so EditForm always receives a non-null Model. LoadProfileAsync
    /// and EditBankDetails replace it, and the input callbacks in BankForm assign its properties.
    /// </summary>
    private UpdateBankDetailsRequest _bankModel = new(null, null, null, null);
    /// <summary>
    /// When non-null, a green line is shown under the bank card; SaveBankDetails sets it and clears
    /// it again.
    /// </summary>
    private string? _saveMessage;

    [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

    /// <summary>
    /// Each section is added as its own RenderFragment, which gets its own sequence-number region,
    /// so the helpers can restart their numbering at 0 without clashing with the numbers used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "My Profile")));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "animate-fade-in");
        builder.AddAttribute(4, "style", "max-width: 900px; width: 100%;");
        builder.AddMarkupContent(5, "<h2 style=\"margin-bottom: 2rem;\">My Profile</h2>");

        // The loading check comes first because _profile is also null before the load finishes.
        if (_isLoading)
        {
            builder.AddMarkupContent(6, "<p style=\"color: var(--text-muted);\">Loading profile...</p>");
        }
        else if (_profile == null)
        {
            builder.AddMarkupContent(7, "<div style=\"background: rgba(245, 158, 11, 0.1); color: #f59e0b; border: 1px solid rgba(245, 158, 11, 0.3); border-radius: 8px; padding: 0.75rem 1rem; margin-bottom: 1.5rem;\">No career application found linked to your account email. Please contact your administrator.</div>");
        }
        else
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(280px, 1fr)); gap: 1.5rem;");
            // The five fragments run in this order inside the grid div, so the cards appear in
            // this order on screen.
            builder.AddContent(10, PersonalSection(_profile));
            builder.AddContent(11, ProfessionalSection(_profile));
            builder.AddContent(12, LocationSection(_profile));
            builder.AddContent(13, SystemSection(_profile));
            builder.AddContent(14, BankSection(_profile));
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Not static because it calls the instance method CalculateAge. OpenCard uses sequences 0 to 2
    /// and leaves the card div open, so numbering continues at 3, and the second CloseElement at
    /// the end closes the card.
    /// </summary>
    private RenderFragment PersonalSection(EmployeeProfileDto profile) => builder =>
    {
        OpenCard(builder, "Personal Information", "#3b82f6", "rgba(59, 130, 246, 0.2)");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", FieldListStyle);
        builder.AddContent(5, DetailField("Full Name", profile.Name, "font-size: 1.1rem; font-weight: 600; word-break: break-word;"));
        builder.AddContent(6, DetailField("Email Address", profile.Email, "word-break: break-all;"));
        builder.AddContent(7, DetailField("Phone Number", profile.PhoneNo));
        builder.AddContent(8, DetailField("DOB / Age / Gender",
            $"{FormatDate(profile.DateOfBirth)} ({CalculateAge(profile.DateOfBirth)} Years) | {profile.Gender}"));
        builder.CloseElement();
        builder.CloseElement();
    };

    private static RenderFragment ProfessionalSection(EmployeeProfileDto profile) => builder =>
    {
        OpenCard(builder, "Professional Summary", "#10b981", "rgba(16, 185, 129, 0.2)");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", FieldListStyle);
        builder.AddContent(5, DetailField("Educational Qualification", profile.EducationalQualification));
        // The property name is used exactly as the DTO spells it.
        builder.AddContent(6, DetailField("Professional Qualification", profile.ProfossionalQualification));
        builder.AddContent(7, DetailField("Experience", profile.Experience));
        builder.AddContent(8, DetailField("Applied For Position", profile.AppliedFor));
        builder.CloseElement();
        builder.CloseElement();
    };

    private static RenderFragment LocationSection(EmployeeProfileDto profile) => builder =>
    {
        OpenCard(builder, "Assigned Location", "#3b82f6", "rgba(59, 130, 246, 0.2)");
        builder.OpenElement(3, "div");
        // A narrower 140px column minimum than the outer grid, so the three short location fields
        // can share one row.
        builder.AddAttribute(4, "style", "display: grid; grid-template-columns: repeat(auto-fit, minmax(140px, 1fr)); gap: 1rem; margin-top: 1rem;");
        builder.AddContent(5, DetailField("State", profile.StateName));
        builder.AddContent(6, DetailField("District", profile.DistrictName));
        builder.AddContent(7, DetailField("Assembly Constituency", profile.ConstituencyName));
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "style", "margin-top: 1rem;");
        // Label inserts its text as raw markup, so it should only receive fixed text like this and
        // not user data.
        builder.AddMarkupContent(10, Label("Full Address"));
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "style", DefaultValueStyle);
        builder.AddContent(13, profile.Address);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    private static RenderFragment SystemSection(EmployeeProfileDto profile) => builder =>
    {
        OpenCard(builder, "System Details", "#f59e0b", "rgba(245, 158, 11, 0.2)");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "display: flex; justify-content: space-between; align-items: flex-start; flex-wrap: wrap; gap: 1.5rem; margin-top: 1rem;");

        builder.OpenElement(5, "div");
        builder.AddMarkupContent(6, Label("Account Status"));
        builder.OpenElement(7, "div");
        // Only IsActive picks the badge; any profile that is not active is shown as pending
        // approval.
        if (profile.IsActive)
        {
            builder.AddMarkupContent(8, "<span style=\"background: rgba(16, 185, 129, 0.2); color: #10b981; padding: 0.25rem 0.75rem; border-radius: 50px; font-size: 0.8rem; font-weight: bold; border: 1px solid rgba(16, 185, 129, 0.4); display: inline-block;\">ACTIVE EMPLOYEE</span>");
        }
        else
        {
            builder.AddMarkupContent(9, "<span style=\"background: rgba(245, 158, 11, 0.2); color: #f59e0b; padding: 0.25rem 0.75rem; border-radius: 50px; font-size: 0.8rem; font-weight: bold; border: 1px solid rgba(245, 158, 11, 0.4); display: inline-block;\">PENDING APPROVAL</span>");
        }
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "margin-top: 0.75rem;");
        builder.AddMarkupContent(12, Label("Joining Date"));
        builder.OpenElement(13, "div");
        builder.AddContent(14, FormatDate(profile.JoiningDate));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The discount code is shown only when both conditions hold; an inactive employee's code
        // stays hidden even if it is set.
        if (profile.IsActive && !string.IsNullOrEmpty(profile.DiscountCode))
        {
            builder.AddContent(15, DetailField("Assigned Discount Code", profile.DiscountCode,
                "font-family: monospace; font-size: 1.5rem; color: #60a5fa; font-weight: bold; letter-spacing: 2px; word-break: break-all;"));
        }

        // The first close ends the flex row and the second ends the card div that OpenCard opened.
        builder.CloseElement();
        builder.CloseElement();
    };

    private RenderFragment BankSection(EmployeeProfileDto profile) => builder =>
    {
        builder.OpenElement(0, "div");
        // grid-column 1 / -1 makes this card span every column of the outer grid, whatever the
        // column count.
        builder.AddAttribute(1, "style", "grid-column: 1 / -1; " + CardStyle);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "display: flex; justify-content: space-between; align-items: center; border-bottom: 1px solid rgba(139, 92, 246, 0.2); padding-bottom: 0.5rem; margin-bottom: 1rem;");
        builder.AddMarkupContent(4, "<h4 style=\"margin: 0; color: #8b5cf6;\">Bank Details</h4>");
        // Hiding Edit while the form is open prevents EditBankDetails from running again and
        // replacing the model, which would discard the typed input.
        if (!_isEditingBankDetails)
        {
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            // Passing this as the receiver makes the component re-render after the handler runs,
            // which swaps the grid for the form.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditBankDetails));
            builder.AddAttribute(8, "style", "background: transparent; border: 1px solid #8b5cf6; color: #8b5cf6; padding: 0.25rem 0.75rem; border-radius: 4px; cursor: pointer; font-size: 0.8rem;");
            builder.AddContent(9, "Edit");
            builder.CloseElement();
        }
        builder.CloseElement();

        if (_isEditingBankDetails)
        {
            builder.OpenComponent<EditForm>(10);
            builder.AddComponentParameter(11, "Model", _bankModel);
            builder.AddComponentParameter(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveBankDetails));
            // The EditContext argument is ignored; BankForm reads and writes _bankModel directly,
            // which is the same object passed as Model.
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment<EditContext>)(context => BankForm()));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "style", BankGridStyle);
            // The ?? fallback covers only null, so an empty string renders as a blank value rather
            // than "Not provided".
            builder.AddContent(16, DetailField("Bank Name", profile.BankName ?? "Not provided", BankValueStyle));
            builder.AddContent(17, DetailField("Branch Name", profile.BranchName ?? "Not provided", BankValueStyle));
            builder.AddContent(18, DetailField("IFSC Code", profile.IfscCode ?? "Not provided", BankValueStyle));
            builder.AddContent(19, DetailField("Account Number", profile.BankAccountNumber ?? "Not provided", BankValueStyle));
            builder.CloseElement();
        }

        if (_saveMessage != null)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "margin-top: 0.5rem; color: #10b981; font-size: 0.9rem;");
            builder.AddContent(22, _saveMessage);
            builder.CloseElement();
        }

        builder.CloseElement();
    };

    private RenderFragment BankForm() => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", BankGridStyle);
        // Each input receives the current value, a setter that writes back into _bankModel, and an
        // expression that lets EditContext identify the field for validation.
        builder.AddContent(2, BankInput("Bank Name", _bankModel.BankName, value => _bankModel.BankName = value, () => _bankModel.BankName));
        builder.AddContent(3, BankInput("Branch Name", _bankModel.BranchName, value => _bankModel.BranchName = value, () => _bankModel.BranchName));
        builder.AddContent(4, BankInput("IFSC Code", _bankModel.IfscCode, value => _bankModel.IfscCode = value, () => _bankModel.IfscCode));
        builder.AddContent(5, BankInput("Bank Account Number", _bankModel.BankAccountNumber, value => _bankModel.BankAccountNumber = value, () => _bankModel.BankAccountNumber));
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "margin-top: 1rem; display: flex; gap: 0.5rem; justify-content: flex-end; flex-wrap: wrap;");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "type", "button");
        // This button is type button so Cancel does not submit the form; only the Save button
        // below triggers validation and then OnValidSubmit.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditBankDetails));
        builder.AddAttribute(11, "class", "btn btn-secondary");
        builder.AddContent(12, "Cancel");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<button type=\"submit\" class=\"btn btn-primary\">Save</button>");
        builder.CloseElement();
    };

    private RenderFragment BankInput(string label, string? value, Action<string?> setValue, Expression<Func<string?>> expression) => builder =>
    {
        builder.OpenElement(0, "div");
        // The label is written into markup as-is; every caller passes fixed text.
        builder.AddMarkupContent(1, $"<label style=\"{FormLabelStyle}\">{label}</label>");
        builder.OpenComponent<InputText>(2);
        builder.AddComponentParameter(3, "class", "form-control bg-transparent text-white");
        builder.AddComponentParameter(4, "Value", value);
        // Uses this as the receiver so each change re-renders the component, and the next Value
        // parameter carries the updated model property.
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
        builder.AddComponentParameter(6, "ValueExpression", expression);
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Opens the card div and writes its heading using sequences 0 to 2, then leaves the div open.
    /// Every caller must add its content and call CloseElement once more for the card.
    /// </summary>
    private static void OpenCard(RenderTreeBuilder builder, string title, string color, string borderColor)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", CardStyle);
        builder.AddMarkupContent(2, $"<h4 style=\"margin-top: 0; color: {color}; border-bottom: 1px solid {borderColor}; padding-bottom: 0.5rem;\">{title}</h4>");
    }

    /// <summary>
    /// The value is typed as object so any type can be shown; AddContent renders it as text, and a
    /// null value renders nothing.
    /// </summary>
    private static RenderFragment DetailField(string label, object? value, string valueStyle = DefaultValueStyle) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, Label(label));
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", valueStyle);
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
    };

    private static string Label(string text) => $"<label style=\"{LabelStyle}\">{text}</label>";

    /// <summary>
    /// For example, a date-time in the afternoon of some day renders as just its year-month-day;
    /// null renders as N/A.
    /// </summary>
    private static string FormatDate(DateTime? date) => date?.ToString("yyyy-MM-dd") ?? "N/A";

    protected override async Task OnInitializedAsync()
    {
        await LoadProfileAsync();
    }

    /// <summary>
    /// Copying the loaded bank fields means the edit form starts from the stored values. No
    /// exception handling is done here, so a failing service call propagates to the caller.
    /// </summary>
    private async Task LoadProfileAsync()
    {
        _isLoading = true;
        // Whatever the service returns replaces the previous profile, including null, which
        // switches the page to the notice view.
        _profile = await PortalService.GetProfileAsync();
        if (_profile != null)
        {
            _bankModel = new UpdateBankDetailsRequest(
                _profile.BankName,
                _profile.BranchName,
                _profile.IfscCode,
                _profile.BankAccountNumber
            );
        }
        _isLoading = false;
    }

    /// <summary>
    /// Subtracts birth year from current year, then takes one away if this year's birthday is still
    /// ahead. For example, with a birthday tomorrow and a year difference of 24, today minus 24
    /// years falls one day before the birth date, so the age becomes 23. A null date gives 0.
    /// </summary>
    private int CalculateAge(DateTime? dob)
    {
        if (!dob.HasValue) return 0;
        var today = DateTime.Today;
        var age = today.Year - dob.Value.Year;
        if (dob.Value.Date > today.AddYears(-age))
        {
            age--;
        }
        return age;
    }

    private void EditBankDetails()
    {
        if (_profile == null) return;
        // Copying from the stored profile again discards any unsaved edits left by an earlier
        // Cancel.
        _bankModel = new UpdateBankDetailsRequest(
            _profile.BankName,
            _profile.BranchName,
            _profile.IfscCode,
            _profile.BankAccountNumber
        );
        _isEditingBankDetails = true;
        // Clears a leftover success message so it does not show under the open form.
        _saveMessage = null;
    }

    private void CancelEditBankDetails()
    {
        // The model is left as typed; the next Edit click overwrites it from the profile.
        _isEditingBankDetails = false;
    }

    private async Task SaveBankDetails()
    {
        // On failure nothing changes: the form stays open with the typed values and no message is
        // shown.
        var success = await PortalService.UpdateBankDetailsAsync(_bankModel);
        if (success)
        {
            _saveMessage = "Bank details updated successfully!";
            _isEditingBankDetails = false;
            // Reloads before the delay so the updated values and the message appear together, in
            // the render asked for here (Blazor renders a handler only at its first await and end).
            await LoadProfileAsync();
            StateHasChanged();
            await Task.Delay(3000);
            // Once this handler returns, the EventCallback triggers another render, which removes
            // the message line.
            _saveMessage = null;
        }
    }
}
