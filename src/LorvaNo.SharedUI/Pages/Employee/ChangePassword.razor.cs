/*
 * A Blazor page for employees and admins that builds a password-change form by hand through the
 * render tree builder and sends it to the portal service. BuildRenderTree draws optional success
 * and error banners above an EditForm bound to _model, and BuildPasswordField renders each of the
 * three inputs. A valid submit runs HandleChangePassword, which checks that the confirmation
 * matches before calling ChangePasswordAsync. It then sets one message and, on success, swaps in a
 * fresh model so the inputs clear. _isSaving disables the submit button while the call is pending.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Employee;

[Route("/employee/change-password")]
[Authorize(Roles = "Employee,Admin")]
[Layout(typeof(EmployeeLayout))]
public class ChangePassword : ComponentBase
{
    private const string LabelStyle = "display: block; font-size: 0.85rem; color: var(--text-muted); margin-bottom: 0.4rem;";
    private const string InputStyle = "background: rgba(255,255,255,0.05); border: 1px solid rgba(255,255,255,0.15); color: var(--text-main); border-radius: 8px;";
    private const string ValidationStyle = "color: #ef4444; font-size: 0.8rem;";

    [Inject] private IEmployeePortalService PortalService { get; set; } = null!;

    private bool _isSaving;
    /// <summary>
    /// Replaced wholesale after a successful change, so every read goes through the field rather
    /// than a cached reference.
    /// </summary>
    private ChangePasswordFormModel _model = new();
    private string _successMessage = string.Empty;
    private string _errorMessage = string.Empty;

    /// <summary>
    /// DataAnnotationsValidator checks these attributes before submit is accepted, so "abc12" fails
    /// MinLength while "abc123" passes. Whether the confirmation matches is not an attribute rule
    /// and is checked in HandleChangePassword instead.
    /// </summary>
    public class ChangePasswordFormModel
    {
        [Required]
        public string CurrentPassword { get; set; } = string.Empty;

        [Required]
        [MinLength(6, ErrorMessage = "Password must be at least 6 characters.")]
        public string NewPassword { get; set; } = string.Empty;

        [Required]
        public string ConfirmPassword { get; set; } = string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Change Password")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 480px;");
        builder.AddMarkupContent(6, "<h2 style=\"margin-bottom: 2rem;\">Change Password</h2>");

        // Both banners render only when their text is non-empty. HandleChangePassword clears both
        // and then sets at most one, so a finished submit shows a single banner.
        if (!string.IsNullOrEmpty(_successMessage))
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "background: rgba(16, 185, 129, 0.15); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.3); border-radius: 8px; padding: 0.75rem 1rem; margin-bottom: 1.5rem;");
            builder.AddContent(9, _successMessage);
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "background: rgba(239, 68, 68, 0.15); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.3); border-radius: 8px; padding: 0.75rem 1rem; margin-bottom: 1.5rem;");
            builder.AddContent(12, _errorMessage);
            builder.CloseElement();
        }

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "background-color: rgba(255, 255, 255, 0.05); padding: 2rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.1);");

        builder.OpenComponent<EditForm>(15);
        builder.AddAttribute(16, "Model", _model);
        // The callback fires only when validation finds no errors. HandleChangePassword can
        // therefore assume all three fields are filled and the new password has at least six
        // characters.
        builder.AddAttribute(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleChangePassword));
        builder.AddAttribute(18, "FormName", "EmployeeChangePasswordForm");
        builder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(20);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<ValidationSummary>(21);
            formBuilder.AddAttribute(22, "style", "color: #ef4444; font-size: 0.875rem; margin-bottom: 1rem;");
            formBuilder.CloseComponent();

            // The outer sequence numbers 23, 24 and 25 each open a separate region, so the
            // helper's inner numbering can repeat safely. The current value is read at render
            // time, and the lambdas write back into _model.
            BuildPasswordField(formBuilder, 23, "Current Password", "1.25rem",
                () => _model.CurrentPassword, _model.CurrentPassword, value => _model.CurrentPassword = value);

            BuildPasswordField(formBuilder, 24, "New Password", "1.25rem",
                () => _model.NewPassword, _model.NewPassword, value => _model.NewPassword = value);

            BuildPasswordField(formBuilder, 25, "Confirm New Password", "1.75rem",
                () => _model.ConfirmPassword, _model.ConfirmPassword, value => _model.ConfirmPassword = value);

            formBuilder.OpenElement(26, "button");
            formBuilder.AddAttribute(27, "type", "submit");
            formBuilder.AddAttribute(28, "class", "btn btn-primary");
            // When _isSaving is false, Blazor leaves the disabled attribute out entirely, so the
            // button is enabled.
            formBuilder.AddAttribute(29, "disabled", _isSaving);
            formBuilder.AddAttribute(30, "style", "min-width: 160px; background: #3b82f6; border: none;");
            formBuilder.AddContent(31, _isSaving ? "Updating…" : "Update Password");
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one labelled password input with its own validation message. The value, setter and
    /// expression must all point at the same model property so the binding and the error lookup
    /// agree.
    /// </summary>
    private void BuildPasswordField(RenderTreeBuilder builder, int sequence, string label, string marginBottom,
        Expression<Func<string>> valueExpression, string value, Action<string> setValue)
    {
        // The region gives sequences 0–15 their own scope. Without it, the three calls would reuse
        // the same numbers and confuse render diffing.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", $"margin-bottom: {marginBottom};");

        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "style", LabelStyle);
        builder.AddContent(4, label);
        builder.CloseElement();

        builder.OpenComponent<InputText>(5);
        builder.AddAttribute(6, "type", "password");
        builder.AddAttribute(7, "class", "form-control");
        builder.AddAttribute(8, "style", InputStyle);
        builder.AddAttribute(9, "placeholder", "••••••••");
        builder.AddAttribute(10, "Value", value);
        // Creating the callback with this as its receiver re-renders this page after each edit, so
        // the new value flows back in through value.
        builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        // InputText uses the expression to find its field in the edit context. The
        // ValidationMessage below receives the same expression, so it shows that field's errors.
        builder.AddAttribute(12, "ValueExpression", valueExpression);
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<string>>(13);
        builder.AddAttribute(14, "For", valueExpression);
        builder.AddAttribute(15, "style", ValidationStyle);
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseRegion();
    }

    private async Task HandleChangePassword()
    {
        // Set before the await, so the render that happens while the call is pending shows
        // "Updating…" on a disabled button.
        _isSaving = true;
        _successMessage = string.Empty;
        _errorMessage = string.Empty;

        // For example, "secret1" against "secret2" sets the error and returns without calling the
        // service.
        if (_model.NewPassword != _model.ConfirmPassword)
        {
            _errorMessage = "New password and confirmation do not match.";
            _isSaving = false;
            return;
        }

        // The service reports only true or false, so any failure produces the same generic
        // message.
        bool success = await PortalService.ChangePasswordAsync(_model.CurrentPassword, _model.NewPassword);
        
        if (success)
        {
            _successMessage = "Password changed successfully.";
            // A new model empties all three inputs. Because Model changes, EditForm also starts a
            // fresh edit context, which drops earlier validation state.
            _model = new ChangePasswordFormModel();
        }
        else
        {
            _errorMessage = "Failed to change password. Please check your current password.";
        }
        // Reached after either branch, which re-enables the button for another attempt.
        _isSaving = false;
    }
}
