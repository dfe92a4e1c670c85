/*
 * Backs a team-lead page where the user changes their password. The form model holds the three
 * fields with data-annotation rules. HandleChangePassword checks that the new password and its
 * confirmation match before passing the current and new passwords to the portal service. The
 * outcome is shown through the success and error message fields, while the saving flag stays set
 * for the duration of the call.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using LorvaNo.SharedUI.Services;
using LorvaNo.SharedUI.Layout;

namespace LorvaNo.SharedUI.Pages.TeamLead;

public partial class ChangePassword : ComponentBase
{
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = default!;

    private bool _isSaving;
    /// <summary>
    /// Replaced with a fresh instance after a successful change, which empties every field.
    /// </summary>
    private ChangePasswordFormModel _model = new();
    private string _successMessage = string.Empty;
    private string _errorMessage = string.Empty;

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

    private async Task HandleChangePassword()
    {
        _isSaving = true;
        _successMessage = string.Empty;
        _errorMessage = string.Empty;

        // Compared case-sensitively. For example, "abc123" against "abc124" stops here, and the
        // service is not called.
        if (_model.NewPassword != _model.ConfirmPassword)
        {
            _errorMessage = "New password and confirmation do not match.";
            _isSaving = false;
            return;
        }

        var result = await PortalService.ChangePasswordAsync(_model.CurrentPassword, _model.NewPassword);

        if (result)
        {
            _successMessage = "Password changed successfully.";
            _model = new ChangePasswordFormModel();
        }
        else
        {
            // A false result keeps the entered values, so the user can correct the current
            // password and resubmit.
            _errorMessage = "Failed to change password. Please check your current password.";
        }

        _isSaving = false;
    }
}
