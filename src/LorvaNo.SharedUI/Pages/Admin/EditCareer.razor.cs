/*
 * Lets an admin edit one career application chosen by the route Id: make it active, pick a state,
 * district and assembly constituency through cascading selects, and set its discount code and
 * login credentials. OnInitializedAsync loads the career and all states, then replays the stored
 * location through OnStateChanged and OnDistrictChanged so each dependent list is filled, and
 * generates a code and credentials while none is stored. The render tree shows a loading message,
 * a not-found message or an EditForm whose valid submit runs UpdateCareer. For an active career
 * that has credentials, UpdateCareer creates or reuses an Identity user in the Employee role. It
 * then saves the career, marks the chosen constituency occupied and returns to the details page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System;

namespace LorvaNo.SharedUI.Pages.Admin
{
    /// <summary>
    /// Only users in the Admin role reach this page, and the int route constraint means a
    /// non-numeric id never matches this route.
    /// </summary>
    [Authorize(Roles = "Admin")]
    [Layout(typeof(AdminLayout))]
    [Route("/admin/careers/edit/{Id:int}")]
    public class EditCareer : ComponentBase
    {
        /// <summary>
        /// Bound from the route segment; it is used for the career lookup, the back link and the
        /// redirect after saving.
        /// </summary>
        [Parameter] public int Id { get; set; }
        /// <summary>
        /// Null both before loading finishes and when no career has this Id; _isLoading tells the
        /// two cases apart in the render.
        /// </summary>
        private Career? _career;
        private bool _isLoading = true;
        /// <summary>
        /// Set only when an Identity call reports errors, and shown under the form fields; the page
        /// stays open when it is set.
        /// </summary>
        private string? _error;

        [Inject] private IRepository<State> StateRepo { get; set; } = default!;
        [Inject] private IRepository<District> DistrictRepo { get; set; } = default!;
        [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = default!;
        [Inject] private Microsoft.AspNetCore.Identity.UserManager<LorvaNo.Infrastructure.Data.ApplicationUser> _userManager { get; set; } = default!;
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        [Inject] private IRepository<Career> CareerRepo { get; set; } = default!;

        /// <summary>
        /// These start empty, so each select renders with only its placeholder option until a
        /// parent level is chosen.
        /// </summary>
        private System.Collections.Generic.IEnumerable<State> _states = Array.Empty<State>();
        private System.Collections.Generic.IEnumerable<District> _districts = Array.Empty<District>();
        private System.Collections.Generic.IEnumerable<AssemblyConstituency> _constituencies = Array.Empty<AssemblyConstituency>();

        /// <summary>
        /// These are shared by the three location selects and the two credential inputs so they
        /// look alike.
        /// </summary>
        private const string SelectClass = "form-select bg-dark border-secondary text-light rounded-3 py-3";
        private const string SelectStyle = "background: var(--surface-container-lowest) !important; border-color: var(--outline-variant) !important; color: var(--on-surface) !important;";
        private const string CredentialInputStyle = "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(255, 255, 255, 0.05); border: 1px solid rgba(255, 255, 255, 0.1); color: var(--text-main);";

        protected override async Task OnInitializedAsync()
        {
            // An unknown Id gives null here, and the render then shows the not-found message; the
            // states are loaded in every case.
            _career = await CareerRepo.GetByIdAsync(Id);
            _states = await StateRepo.GetAllAsync();

            if (_career != null)
            {
                // Each Changed handler clears the selections below its level, so each stored id is
                // copied in only after the handler for the level above has run. For example,
                // StateId 3 loads the districts of state 3, DistrictId 12 then loads the
                // constituencies of district 12, and only then is the constituency id restored.
                // Assigning all three first would leave district and constituency null.
                _career.SelectedStateId = _career.StateId;
                await OnStateChanged();
                _career.SelectedDistrictId = _career.DistrictId;
                await OnDistrictChanged();
                _career.SelectedAssemblyConstituencyId = _career.AssemblyConstituencyId;
                // Generated only while no code is stored, so a saved code and username are kept.
                if (string.IsNullOrWhiteSpace(_career.DiscountCode)) GenerateDiscountCode();
            }
            // Cleared only after the lists are filled, so the form first renders with its selects
            // already populated.
            _isLoading = false;
        }

        /// <summary>
        /// The code is built from the name without spaces (up to four characters, upper-cased), the
        /// career Id and the last three phone digits. For example, "Blue Sky Traders" with Id 42
        /// and phone "98765-43210" gives "BLUE" + "42" + "210" = "BLUE42210".
        /// </summary>
        private void GenerateDiscountCode()
        {
            if (_career == null) return;

            // Logic: Name (first 4 chars, no spaces) + ID + Phone (last 3 digits)
            string companyPart = _career.Name.Replace(" ", "");
            // A name shorter than four characters after spaces are removed is used whole, so "Al
            // B" becomes "ALB".
            string firstPart = companyPart.Length >= 4 ? companyPart.Substring(0, 4).ToUpper() : companyPart.ToUpper();
            
            // Only digits are kept, so spaces, dashes and a leading "+" drop out before the last
            // three are taken; fewer than three digits are used whole, and none gives an empty
            // part.
            string phone = new string(_career.PhoneNo.Where(char.IsDigit).ToArray());
            string lastPart = phone.Length >= 3 ? phone.Substring(phone.Length - 3) : phone;

            // The Id sits in the middle, so codes of careers with the same name prefix and phone
            // ending still differ.
            _career.DiscountCode = $"{firstPart}{_career.Id}{lastPart}";
            
            // Auto-fill credentials
            _career.EmployeeUserName = _career.Email;
            // Each random part is drawn from the given character set by a cryptographic random
            // source: four digits, "@", eight lowercase letters, "#" and then the career Id.
            _career.EmployeePassword = $"{RandomNumberGenerator.GetString("0123456789", 4)}@{RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyz", 8)}#{_career.Id}";
        }

        /// <summary>
        /// _career must be non-null here. Both lower levels are cleared before the new districts
        /// load, so a constituency from the old state can never stay selected.
        /// </summary>
        private async Task OnStateChanged()
        {
            _career!.SelectedDistrictId = null;
            _career.SelectedAssemblyConstituencyId = null;
            _districts = Array.Empty<District>();
            _constituencies = Array.Empty<AssemblyConstituency>();

            // Choosing the "Select State" option gives null, which leaves both dependent lists
            // empty.
            if (_career.SelectedStateId.HasValue)
            {
                // The repository runs this filter with ToListAsync, so the result is a list
                // already read from the database, not a deferred query.
                _districts = await DistrictRepo.FindAsync(d => d.StateId == _career.SelectedStateId.Value);
            }
        }

        /// <summary>
        /// This works the same as OnStateChanged one level down. Only the constituency selection
        /// and list are reset; the district list is kept.
        /// </summary>
        private async Task OnDistrictChanged()
        {
            _career!.SelectedAssemblyConstituencyId = null;
            _constituencies = Array.Empty<AssemblyConstituency>();

            if (_career.SelectedDistrictId.HasValue)
            {
                _constituencies = await ConstituencyRepo.FindAsync(c => c.DistrictId == _career.SelectedDistrictId.Value);
            }
        }

        /// <summary>
        /// This runs only from the form's OnValidSubmit, so data-annotation validation has passed
        /// first. Identity is updated before the career is saved, so the new user's Id can be
        /// stored on the career.
        /// </summary>
        private async Task UpdateCareer()
        {
            if (_career != null)
            {
                // 1. Create or Update User for the Career (Status-Based Activation)
                if (_career.IsActive && !string.IsNullOrWhiteSpace(_career.EmployeeUserName) && !string.IsNullOrWhiteSpace(_career.EmployeePassword))
                {
                    // The lookup falls back to the email, so a user found by email is linked even
                    // when its user name differs from EmployeeUserName.
                    var existingUser = await _userManager.FindByNameAsync(_career.EmployeeUserName);
                    if (existingUser == null && !string.IsNullOrWhiteSpace(_career.Email))
                    {
                        existingUser = await _userManager.FindByEmailAsync(_career.Email);
                    }

                    if (existingUser == null)
                    {
                        try
                        {
                            var user = new LorvaNo.Infrastructure.Data.ApplicationUser 
                            { 
                                UserName = _career.EmployeeUserName, 
                                Email = _career.Email,
                                EmailConfirmed = true,
                                PhoneNumber = _career.PhoneNo,
                                CustomerName = _career.Name
                            };

                            // CreateAsync checks Identity's password and user-name rules, and any
                            // failure comes back in result.Errors rather than as an exception.
                            var result = await _userManager.CreateAsync(user, _career.EmployeePassword);
                            if (result.Succeeded)
                            {
                                // The role is added after the user exists, and the career is
                                // linked through the new user's Id.
                                await _userManager.AddToRoleAsync(user, "Employee");
                                _career.ApplicationUserId = user.Id;
                            }
                            else
                            {
                                // Returning here skips CareerRepo.UpdateAsync, so none of the
                                // career's edits are saved; the page re-renders with the joined
                                // error text.
                                _error = string.Join(" ", result.Errors.Select(e => e.Description));
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Check if role is already added
                        if (!await _userManager.IsInRoleAsync(existingUser, "Employee"))
                        {
                            // The role is added only when missing, so saving again does not add a
                            // duplicate.
                            await _userManager.AddToRoleAsync(existingUser, "Employee");
                        }

                        // The link is set before the password reset, so it stays on the in-memory
                        // career even if the reset fails below.
                        _career.ApplicationUserId = existingUser.Id;
                        
                        // Force-update the password in Identity
                        string token = await _userManager.GeneratePasswordResetTokenAsync(existingUser);
                        // A reset token is generated and used at once, which replaces the user's
                        // password without needing the old one.
                        var reset = await _userManager.ResetPasswordAsync(existingUser, token, _career.EmployeePassword);
                        if (!reset.Succeeded)
                        {
                            // As with a failed create, the career save is skipped. A role added
                            // just above is already stored by Identity at this point.
                            _error = string.Join(" ", reset.Errors.Select(e => e.Description));
                            return;
                        }
                        
                        // This is called after the reset has already succeeded.
                        await _userManager.UpdateAsync(existingUser);
                    }
                    // The login keeps the password, as a hash; the career keeps no copy of it.
                    _career.EmployeePassword = null;
                }

                // The Repository in this document updates an already-tracked entity with the same
                // key when this one is detached; otherwise it calls Update. It then saves.
                await CareerRepo.UpdateAsync(_career);
                
                // Mark constituency as occupied, for an active career
                if (_career.IsActive && _career.SelectedAssemblyConstituencyId.HasValue)
                {
                    // Only an active career with a chosen constituency reaches this point, and the
                    // constituency is reloaded by that id.
                    var constituency = await ConstituencyRepo.GetByIdAsync(_career.SelectedAssemblyConstituencyId.Value);
                    constituency.IsOccupaid = true;
                    await ConstituencyRepo.UpdateAsync(constituency);
                }

                // The two false arguments mean client-side navigation without a forced reload, and
                // a new history entry instead of replacing the current one.
                NavigationManager.NavigateTo($"/admin/careers/details/{Id}", false, false);
            }
        }

        /// <summary>
        /// Sequence numbers are constant literals so that Blazor's diff can match elements between
        /// renders. The header and back link render in every state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Manage Career Status")));
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
            builder.AddAttribute(6, "style", "max-width: 900px; margin-bottom: 2rem;");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display: flex; align-items: center; gap: 1rem; margin-bottom: 2rem;");
            builder.OpenElement(9, "a");
            // The back link uses the route Id, so it works even when no career was found.
            builder.AddAttribute(10, "href", "/admin/careers/details/" + Id.ToString());
            builder.AddAttribute(11, "class", "btn");
            builder.AddAttribute(12, "style", "background: rgba(255, 255, 255, 0.1); color: var(--text-main); text-decoration: none; padding: 0.5rem 1rem; border-radius: 8px;");
            builder.AddContent(13, "← Back to Details");
            builder.CloseElement();
            builder.AddMarkupContent(15, "<h2 style=\"margin: 0;\">Manage Application Status</h2>");
            builder.CloseElement();

            // Loading is checked first, so the not-found message cannot appear before
            // OnInitializedAsync has finished.
            if (_isLoading)
            {
                builder.AddMarkupContent(16, "<p>Loading...</p>");
            }
            else if (_career == null)
            {
                builder.AddMarkupContent(17, "<p style=\"color: #ef4444;\">Career application not found.</p>");
            }
            else
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "style", "background: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05); margin-bottom: 2rem;");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style", "display: flex; align-items: center; gap: 1rem;");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "style", "width: 50px; height: 50px; background: rgba(59, 130, 246, 0.1); border-radius: 50%; display: flex; align-items: center; justify-content: center; font-size: 1.5rem; color: #3b82f6; font-weight: bold;");
                // The first letter of the name, upper-cased, is shown; a null or empty name shows
                // "?".
                builder.AddContent(24, _career.Name?.Length > 0 ? _career.Name[0].ToString().ToUpper() : "?");
                builder.CloseElement();
                builder.OpenElement(26, "div");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "style", "font-weight: 600; font-size: 1.1rem;");
                builder.AddContent(29, _career.Name);
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "style", "color: var(--text-muted); font-size: 0.85rem;");
                builder.AddContent(33, _career.AppliedFor);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The EditForm validates _career as its model. OnValidSubmit calls UpdateCareer
                // only when the DataAnnotationsValidator in the form content reports no errors.
                builder.OpenComponent<EditForm>(34);
                builder.AddAttribute(35, "Model", _career);
                builder.AddAttribute(36, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateCareer));
                builder.AddAttribute(37, "FormName", "editStatusForm");
                // The EditContext argument is ignored; the method group BuildFormContent serves as
                // the fragment.
                builder.AddAttribute(38, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// This is reached only from the branch where _career is non-null, which is why the
        /// null-forgiving operator is used.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // Without this component, the data-annotation attributes on Career would not be
            // checked, and the ValidationMessage components would stay empty.
            builder.OpenComponent<DataAnnotationsValidator>(39);
            builder.CloseComponent();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "style", "margin-bottom: 1.5rem; display: flex; align-items: center; gap: 1rem; background: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "style", "flex: 1;");
            builder.AddMarkupContent(45, "<label style=\"display: block; margin-bottom: 0.25rem; color: var(--text-main); font-weight: bold; font-size: 1.1rem;\">Application Status</label>");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "style", "font-size: 0.9rem; color: var(--text-muted);");
            // The text follows the checkbox at once, because changing IsActive re-renders the
            // form.
            builder.AddContent(48, _career!.IsActive ? "Currently Active - This candidate can now use their discount code and log in." : "Currently Inactive - Application is pending review and approval.");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "style", "display: flex; flex-direction: column; align-items: flex-end; gap: 0.5rem;");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "style", "display: flex; align-items: center; gap: 0.75rem; background: rgba(255, 255, 255, 0.05); padding: 0.5rem 1rem; border-radius: 50px;");
            builder.OpenElement(54, "span");
            builder.AddAttribute(55, "style", "font-size: 0.85rem; font-weight: 600; color: " + (_career.IsActive ? "#10b981" : "#f59e0b"));
            builder.AddContent(56, _career.IsActive ? "ACTIVE" : "INACTIVE");
            builder.CloseElement();
            builder.OpenComponent<InputCheckbox>(58);
            builder.AddAttribute(59, "style", "width: 1.5rem; height: 1.5rem; cursor: pointer; accent-color: #3b82f6;");
            builder.AddAttribute(60, "Value", _career.IsActive);
            // ValueExpression tells the EditContext which model field this input edits, so
            // validation and field state attach to IsActive.
            builder.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _career!.IsActive = value));
            builder.AddAttribute(62, "ValueExpression", (Expression<Func<bool>>)(() => _career!.IsActive));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The location, code and credential fields are shown only while the career is active.
            // Their values stay on the model when hidden and are saved with the career, but an
            // inactive career skips the Identity and constituency steps.
            if (_career.IsActive)
            {
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "row");

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "col-md-4");
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "form-group mb-3");
                builder.AddMarkupContent(69, "<label class=\"form-label text-light small fw-bold mb-2\">Selected State *</label>");
                builder.OpenComponent<InputSelect<int?>>(70);
                builder.AddAttribute(71, "class", SelectClass);
                builder.AddAttribute(72, "style", SelectStyle);
                builder.AddAttribute(73, "Value", _career.SelectedStateId);
                // The handler awaits OnStateChanged, so the district list is reloaded before the
                // component renders again.
                builder.AddAttribute(74, "ValueChanged", EventCallback.Factory.Create<int?>(this, async (int? value) =>
                {
                    _career!.SelectedStateId = value;
                    await OnStateChanged();
                }));
                builder.AddAttribute(75, "ValueExpression", (Expression<Func<int?>>)(() => _career!.SelectedStateId));
                builder.AddAttribute(76, "ChildContent", (RenderFragment)(options =>
                {
                    // An option with an empty value binds to null on an int? select, which clears
                    // the selection.
                    options.AddMarkupContent(77, "<option value>Select State</option>");
                    foreach (var state in _states)
                    {
                        options.OpenElement(78, "option");
                        options.AddAttribute(79, "value", state.Id);
                        options.AddContent(80, state.Name);
                        options.CloseElement();
                    }
                }));
                builder.CloseComponent();
                // This shows any validation error for SelectedStateId under the select.
                builder.OpenComponent<ValidationMessage<int?>>(82);
                builder.AddAttribute(83, "For", (Expression<Func<int?>>)(() => _career!.SelectedStateId));
                builder.AddAttribute(84, "class", "text-danger small mt-1");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "col-md-4");
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "form-group mb-3");
                builder.AddMarkupContent(90, "<label class=\"form-label text-light small fw-bold mb-2\">Selected District *</label>");
                builder.OpenComponent<InputSelect<int?>>(91);
                builder.AddAttribute(92, "class", SelectClass);
                builder.AddAttribute(93, "style", SelectStyle);
                builder.AddAttribute(94, "Value", _career.SelectedDistrictId);
                // Picking a district reloads only the constituency list through OnDistrictChanged.
                builder.AddAttribute(95, "ValueChanged", EventCallback.Factory.Create<int?>(this, async (int? value) =>
                {
                    _career!.SelectedDistrictId = value;
                    await OnDistrictChanged();
                }));
                builder.AddAttribute(96, "ValueExpression", (Expression<Func<int?>>)(() => _career!.SelectedDistrictId));
                builder.AddAttribute(97, "ChildContent", (RenderFragment)(options =>
                {
                    options.AddMarkupContent(98, "<option value>Select District</option>");
                    foreach (var district in _districts)
                    {
                        options.OpenElement(99, "option");
                        options.AddAttribute(100, "value", district.Id);
                        options.AddContent(101, district.Name);
                        options.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.OpenComponent<ValidationMessage<int?>>(103);
                builder.AddAttribute(104, "For", (Expression<Func<int?>>)(() => _career!.SelectedDistrictId));
                builder.AddAttribute(105, "class", "text-danger small mt-1");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "col-md-4");
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "form-group mb-3");
                builder.AddMarkupContent(111, "<label class=\"form-label text-light small fw-bold mb-2\">Selected Assembly Constituency *</label>");
                builder.OpenComponent<InputSelect<int?>>(112);
                builder.AddAttribute(113, "class", SelectClass);
                builder.AddAttribute(114, "style", SelectStyle);
                builder.AddAttribute(115, "Value", _career.SelectedAssemblyConstituencyId);
                // The constituency is the last level, so choosing one only stores the id.
                builder.AddAttribute(116, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => _career!.SelectedAssemblyConstituencyId = value));
                builder.AddAttribute(117, "ValueExpression", (Expression<Func<int?>>)(() => _career!.SelectedAssemblyConstituencyId));
                builder.AddAttribute(118, "ChildContent", (RenderFragment)(options =>
                {
                    options.AddMarkupContent(119, "<option value>Select Constituency</option>");
                    foreach (var constituency in _constituencies)
                    {
                        options.OpenElement(120, "option");
                        options.AddAttribute(121, "value", constituency.Id);
                        options.AddContent(122, constituency.Name);
                        options.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.OpenComponent<ValidationMessage<int?>>(124);
                builder.AddAttribute(125, "For", (Expression<Func<int?>>)(() => _career!.SelectedAssemblyConstituencyId));
                builder.AddAttribute(126, "class", "text-danger small mt-1");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(128, "div");
                builder.AddAttribute(129, "style", "margin-bottom: 1.5rem; background: rgba(59, 130, 246, 0.05); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(59, 130, 246, 0.1);");
                builder.AddMarkupContent(130, "<div style=\"display: flex; justify-content: space-between; align-items: center; margin-bottom: 1rem;\"><label style=\"color: var(--text-main); font-weight: bold; margin: 0;\">DISCOUNT CODE</label></div>");
                builder.OpenComponent<InputText>(131);
                builder.AddAttribute(132, "class", "form-control");
                builder.AddAttribute(133, "placeholder", "Enter or generate code");
                // Upper-casing is done only by the CSS text-transform. The stored code keeps the
                // case the admin typed, and the sales report upper-cases codes on both sides
                // before matching.
                builder.AddAttribute(134, "style", "width: 100%; padding: 1rem; border-radius: 8px; background: rgba(255, 255, 255, 0.05); border: 1px solid rgba(255, 255, 255, 0.1); color: var(--text-main); font-family: 'Courier New', Courier, monospace; font-size: 1.5rem; letter-spacing: 4px; text-align: center; font-weight: bold; text-transform: uppercase;");
                builder.AddAttribute(135, "Value", _career.DiscountCode);
                builder.AddAttribute(136, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _career!.DiscountCode = value));
                builder.AddAttribute(137, "ValueExpression", (Expression<Func<string>>)(() => _career!.DiscountCode));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "style", "margin-bottom: 1.5rem; background: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);");
                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "style", "display: grid; grid-template-columns: 1fr 1fr; gap: 1rem; margin-top: 1rem;");
                builder.AddAttribute(142, "class", "animate-fade-in");

                builder.OpenElement(143, "div");
                builder.AddMarkupContent(144, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted); font-size: 0.85rem;\">Username (Email)</label>");
                builder.OpenComponent<InputText>(145);
                builder.AddAttribute(146, "class", "form-control");
                builder.AddAttribute(147, "style", CredentialInputStyle);
                // This is prefilled with the email when a code is generated. UpdateCareer looks
                // the user up by this name first.
                builder.AddAttribute(148, "Value", _career.EmployeeUserName);
                builder.AddAttribute(149, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _career!.EmployeeUserName = value));
                builder.AddAttribute(150, "ValueExpression", (Expression<Func<string>>)(() => _career!.EmployeeUserName));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(152, "div");
                builder.AddMarkupContent(153, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted); font-size: 0.85rem;\">Password (Discount Code)</label>");
                builder.OpenComponent<InputText>(154);
                builder.AddAttribute(155, "class", "form-control");
                builder.AddAttribute(156, "style", CredentialInputStyle);
                // This field is filled only by a freshly generated password or by what the admin
                // types. It is empty after any successful save, because UpdateCareer clears the
                // password.
                builder.AddAttribute(157, "Value", _career.EmployeePassword);
                builder.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _career!.EmployeePassword = value));
                builder.AddAttribute(159, "ValueExpression", (Expression<Func<string>>)(() => _career!.EmployeePassword));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // The error from a failed create or reset is shown just above the submit button.
            if (_error != null)
            {
                builder.OpenElement(161, "div");
                builder.AddAttribute(162, "class", "alert alert-danger");
                builder.AddContent(163, _error);
                builder.CloseElement();
            }

            // The button is a plain submit button, so clicking it triggers the EditForm's
            // validation and then OnValidSubmit.
            builder.AddMarkupContent(160, "<button type=\"submit\" class=\"btn btn-primary\" style=\"padding: 1rem 2rem; border-radius: 8px; font-weight: bold; background: rgba(59, 130, 246, 0.2); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.4); width: 100%;\">\r\n                Update Status & Save\r\n            </button>");
        }
    }
}
