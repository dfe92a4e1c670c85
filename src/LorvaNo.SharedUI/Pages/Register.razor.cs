/*
 * A registration page that builds its markup by hand in BuildRenderTree and picks one of two forms
 * depending on the host. Outside MAUI it renders a native HTML form that posts to
 * /api/account/register, so submission leaves the component and failures come back as the Error
 * and Message query parameters read in OnInitialized. Inside MAUI it renders an EditForm bound to
 * RegisterModel and CustomerTypeInput, and a valid submit runs HandleRegister. HandleRegister
 * calls IAuthService.RegisterAsync and then either navigates home or shows the returned message.
 * Both forms share AddFormField for the labelled wrapper and use the same style constants.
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

namespace LorvaNo.SharedUI.Pages;

/// <summary>
/// Registration page component.
/// </summary>
[Route("/register")]
[Layout(typeof(PublicLayout))]
[AllowAnonymous]
public class Register : ComponentBase
{
    /// <summary>
    /// Inline style applied to every input and select in both forms.
    /// </summary>
    private const string FieldStyle = "background-color: rgba(15, 23, 42, 0.6); border: 1px solid rgba(255, 255, 255, 0.15); color: #f8fafc;";
    private const string LabelStyle = "color: var(--text-muted, #94a3b8);";
    /// <summary>
    /// Raw option markup shared by the plain select and the InputSelect. "Shop" and "Individual"
    /// are the values posted as customerType or bound to CustomerTypeInput, and the "Shop" default
    /// of CustomerTypeInput matches the first option.
    /// </summary>
    private const string CustomerTypeOptions =
        "<option value=\"Shop\" style=\"background-color: #1e293b; color: #f8fafc;\">Shop</option>\n" +
        "<option value=\"Individual\" style=\"background-color: #1e293b; color: #f8fafc;\">Individual</option>";

    [Inject]
    private IAppEnvironment AppEnvironment { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private IAuthService AuthService { get; set; } = default!;

    /// <summary>
    /// Set by the redirect after a failed server post, and read only once, in OnInitialized.
    /// </summary>
    [SupplyParameterFromQuery]
    public bool Error { get; set; }

    [SupplyParameterFromQuery]
    public string? Message { get; set; }

    /// <summary>
    /// HandleRegister overwrites CustomerType and UserType from CustomerTypeInput before sending,
    /// so the select's value replaces whatever the model starts with.
    /// </summary>
    private RegisterModel RegisterModel = new("", "", "", "", "", "Customer");
    /// <summary>
    /// Kept apart from the model because the select binds here, and it is copied into the model
    /// only at submit time.
    /// </summary>
    private string CustomerTypeInput = "Shop";
    private string? ErrorMessage;
    private bool IsLoading;

    protected override void OnInitialized()
    {
        // With ?error=true&message=Taken the alert shows "Taken". With ?error=true and no message,
        // or only whitespace, it shows the generic text. Without the flag, Message is ignored.
        if (Error)
        {
            ErrorMessage = !string.IsNullOrWhiteSpace(Message) ? Message : "Registration failed. Please try again.";
        }
    }

    private async Task HandleRegister()
    {
        // This check runs after OnValidSubmit and adds to whatever the model's annotations
        // enforce. ReferralCode is optional, so it is left out. Because it returns before
        // IsLoading is set, the button stays enabled.
        if (string.IsNullOrWhiteSpace(RegisterModel.Name) ||
            string.IsNullOrWhiteSpace(RegisterModel.Email) ||
            string.IsNullOrWhiteSpace(RegisterModel.PhoneNumber) ||
            string.IsNullOrWhiteSpace(RegisterModel.Password))
        {
            ErrorMessage = "Please fill in all required fields.";
            return;
        }

        // Set before the await so the render that happens while RegisterAsync is pending shows the
        // disabled spinner button.
        IsLoading = true;
        ErrorMessage = null;

        // Re-bind customer type input
        RegisterModel.CustomerType = CustomerTypeInput;
        // Both properties get the same selected value.
        RegisterModel.UserType = CustomerTypeInput;

        var result = await AuthService.RegisterAsync(RegisterModel);

        if (result.Succeeded)
        {
            // forceLoad is !IsMaui. This handler is wired up only in the MAUI form, so it
            // navigates without a full reload there.
            Navigation.NavigateTo("/", !AppEnvironment.IsMaui);
        }
        else
        {
            // Falls back to the generic text when the service gives no message.
            ErrorMessage = result.Message ?? "Registration failed. Please try again.";
        }

        IsLoading = false;
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the diff can match frames between renders. The
    /// conditional branches use their own numbers (12–15, 16 and 17) rather than sharing them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Create Account - LantezaERP")));
        builder.CloseComponent();

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "register-section py-5 position-relative overflow-hidden");
        builder.AddAttribute(4, "style", "min-height: 75vh; display: flex; align-items: center;");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "container position-relative");
        builder.AddAttribute(7, "style", "max-width: 520px; z-index: 1;");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card border-0 shadow-lg p-4 p-md-5 rounded-4");
        builder.AddAttribute(10, "style", "background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);");
        builder.AddMarkupContent(11,
            "<div class=\"text-center mb-4\"><div class=\"d-inline-flex align-items-center justify-content-center bg-primary bg-opacity-25 text-primary rounded-circle mb-3\" style=\"width: 64px; height: 64px;\"><i class=\"bi bi-person-plus-fill fs-2\"></i></div>\n" +
            "<h3 class=\"fw-bold\" style=\"color: var(--text-main, #f8fafc);\">Create Account</h3>\n" +
            "<p class=\"fs-7\" style=\"color: var(--text-muted, #94a3b8);\">Register as a customer to purchase software and manage your licenses.</p></div>");

        // AddContent renders ErrorMessage as encoded text, so a message taken from the query
        // string cannot inject markup.
        if (!string.IsNullOrEmpty(ErrorMessage))
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "alert alert-danger fs-7 p-3 rounded-3 mb-3");
            builder.AddMarkupContent(14, "<i class=\"bi bi-exclamation-triangle-fill me-2\"></i> ");
            builder.AddContent(15, ErrorMessage);
            builder.CloseElement();
        }

        if (!AppEnvironment.IsMaui)
        {
            // The method group becomes a child RenderFragment, so its sequence numbers start again
            // at 0 without clashing with this method's numbers.
            builder.AddContent(16, (RenderFragment)BuildServerForm);
        }
        else
        {
            builder.AddContent(17, (RenderFragment)BuildEditForm);
        }

        builder.AddMarkupContent(18,
            "<div class=\"text-center mt-4 pt-3\" style=\"border-top: 1px solid rgba(255, 255, 255, 0.1);\"><span class=\"fs-7\" style=\"color: var(--text-muted, #94a3b8);\">Already have an account?</span>\n" +
            "<a href=\"/login\" class=\"fw-bold text-primary text-decoration-none ms-1\">Login Here</a></div>");

        // The three closes match, in order, the card div, the container div and the section.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildServerForm(RenderTreeBuilder builder)
    {
        // A native post: the name attributes below are the keys the endpoint receives.
        builder.OpenElement(0, "form");
        builder.AddAttribute(1, "method", "post");
        builder.AddAttribute(2, "action", "/api/account/register");

        // Each field gets its own outer sequence number, and AddFormField opens a region at that
        // number.
        AddFormField(builder, 3, "mb-3", "Full Name",
            PlainInput("text", "name", true, "form-control py-2.5", "John Doe", RegisterModel.Name));
        AddFormField(builder, 4, "mb-3", "Email Address",
            PlainInput("email", "email", true, "form-control py-2.5", "user@example.com", RegisterModel.Email));
        AddFormField(builder, 5, "mb-3", "Phone Number",
            PlainInput("tel", "phoneNumber", true, "form-control py-2.5", "e.g. 9876543210", RegisterModel.PhoneNumber));
        AddFormField(builder, 6, "mb-3", "Customer Type", PlainCustomerTypeSelect);
        AddFormField(builder, 7, "mb-3", "Password",
            PlainInput("password", "password", true, "form-control py-2.5", "••••••••", RegisterModel.Password));
        AddFormField(builder, 8, "mb-4", "Referral / Discount Code (Optional)",
            PlainInput("text", "referralCode", false, "form-control py-2.5 text-uppercase", "Enter referral code", RegisterModel.ReferralCode));

        // There is no loading state here because the browser performs the submit and IsLoading
        // never changes on this path.
        builder.AddMarkupContent(9,
            "<button type=\"submit\" class=\"btn btn-primary w-100 py-2.5 fw-bold shadow\"><i class=\"bi bi-person-check-fill me-2\"></i>\n" +
            "<span>Create Account</span></button>");
        builder.CloseElement();
    }

    private void BuildEditForm(RenderTreeBuilder builder)
    {
        // OnValidSubmit is created with this component as receiver, so Register re-renders after
        // HandleRegister finishes.
        builder.OpenComponent<EditForm>(0);
        builder.AddComponentParameter(1, "Model", RegisterModel);
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleRegister));
        // The EditContext argument is ignored, and the fields read this component's state
        // directly.
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildEditFormFields));
        builder.CloseComponent();
    }

    private void BuildEditFormFields(RenderTreeBuilder builder)
    {
        // Validates against whatever data annotations RegisterModel declares, and gates
        // OnValidSubmit on them.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        // A null type leaves InputText at its default text input. Only the password field passes a
        // type, so email and phone render as plain text inputs here.
        AddFormField(builder, 1, "mb-3", "Full Name",
            BoundInput(null, "form-control py-2.5", "John Doe", RegisterModel.Name,
                value => RegisterModel.Name = value, () => RegisterModel.Name));
        AddFormField(builder, 2, "mb-3", "Email Address",
            BoundInput(null, "form-control py-2.5", "user@example.com", RegisterModel.Email,
                value => RegisterModel.Email = value, () => RegisterModel.Email));
        AddFormField(builder, 3, "mb-3", "Phone Number",
            BoundInput(null, "form-control py-2.5", "e.g. 9876543210", RegisterModel.PhoneNumber,
                value => RegisterModel.PhoneNumber = value, () => RegisterModel.PhoneNumber));
        AddFormField(builder, 4, "mb-3", "Customer Type", BoundCustomerTypeSelect);
        AddFormField(builder, 5, "mb-3", "Password",
            BoundInput("password", "form-control py-2.5", "••••••••", RegisterModel.Password,
                value => RegisterModel.Password = value, () => RegisterModel.Password));
        AddFormField(builder, 6, "mb-4", "Referral / Discount Code (Optional)",
            BoundInput(null, "form-control py-2.5 text-uppercase", "Enter referral code", RegisterModel.ReferralCode,
                value => RegisterModel.ReferralCode = value, () => RegisterModel.ReferralCode));

        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "type", "submit");
        builder.AddAttribute(9, "class", "btn btn-primary w-100 py-2.5 fw-bold shadow");
        // When IsLoading is false, Blazor omits the disabled attribute, which re-enables the
        // button.
        builder.AddAttribute(10, "disabled", IsLoading);
        if (IsLoading)
        {
            builder.AddMarkupContent(11, "<span class=\"spinner-border spinner-border-sm me-2\"></span>\n<span>Registering Account...</span>");
        }
        else
        {
            builder.AddMarkupContent(12, "<i class=\"bi bi-person-check-fill me-2\"></i>\n<span>Create Account</span>");
        }
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives each field its own sequence scope, so the inner 0–3 numbers can repeat
    /// safely across fields. Each caller's sequence must be distinct within its parent.
    /// </summary>
    private static void AddFormField(RenderTreeBuilder builder, int sequence, string wrapperClass, string label, RenderFragment input)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", wrapperClass);
        // The label is inserted as raw markup without encoding, so pass only fixed text.
        builder.AddMarkupContent(2, $"<label class=\"form-label fs-7 fw-semibold\" style=\"{LabelStyle}\">{label}</label>\n");
        builder.AddContent(3, input);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns a closure that captures its arguments at call time. A new one is built on every
    /// render, so it shows the model's values as of that render.
    /// </summary>
    private static RenderFragment PlainInput(string type, string name, bool required, string cssClass, string placeholder, string? value) => builder =>
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", type);
        builder.AddAttribute(2, "name", name);
        // When required is false, Blazor drops the attribute, which leaves the referral field
        // optional in the browser.
        builder.AddAttribute(3, "required", required);
        builder.AddAttribute(4, "class", cssClass);
        builder.AddAttribute(5, "style", FieldStyle);
        builder.AddAttribute(6, "placeholder", placeholder);
        builder.AddAttribute(7, "value", value);
        builder.CloseElement();
    };

    private static void PlainCustomerTypeSelect(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "name", "customerType");
        builder.AddAttribute(2, "class", "form-select py-2.5");
        builder.AddAttribute(3, "style", FieldStyle);
        builder.AddMarkupContent(4, CustomerTypeOptions);
        builder.CloseElement();
    }

    private RenderFragment BoundInput(string? type, string cssClass, string placeholder, string? value,
        Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
    {
        builder.OpenComponent<InputText>(0);
        if (type is not null)
        {
            builder.AddComponentParameter(1, "type", type);
        }
        builder.AddComponentParameter(2, "class", cssClass);
        builder.AddComponentParameter(3, "style", FieldStyle);
        builder.AddComponentParameter(4, "placeholder", placeholder);
        builder.AddComponentParameter(5, "Value", value);
        // Creating the callback with this as receiver makes Register re-render after each value
        // change.
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(7, "ValueExpression", valueExpression);
        builder.CloseComponent();
    };

    private void BoundCustomerTypeSelect(RenderTreeBuilder builder)
    {
        // Bound to CustomerTypeInput rather than the model, and HandleRegister copies it over on
        // submit.
        builder.OpenComponent<InputSelect<string>>(0);
        builder.AddComponentParameter(1, "class", "form-select py-2.5");
        builder.AddComponentParameter(2, "style", FieldStyle);
        builder.AddComponentParameter(3, "Value", CustomerTypeInput);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CustomerTypeInput = value));
        builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => CustomerTypeInput));
        // Reuses the same option markup as the server form, so both hosts offer identical values.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(options => options.AddMarkupContent(0, CustomerTypeOptions)));
        builder.CloseComponent();
    }
}
