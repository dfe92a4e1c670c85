/*
 * Renders the login page and signs the user in by one of two paths, chosen by
 * AppEnvironment.IsMaui. Outside MAUI it emits a plain HTML form that the browser posts to
 * /api/account/login, with the email, the password and a checked return URL; any failure comes
 * back as the Error and Message query values, which OnInitialized turns into ErrorMessage. Under
 * MAUI it renders an EditForm bound to LoginModel, and a valid submit runs HandleLogin, which
 * calls IAuthService, toggles IsLoading for the spinner and navigates by return URL or by role.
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

namespace LorvaNo.SharedUI.Pages
{
    [AllowAnonymous]
    [Route("/login")]
    [Layout(typeof(PublicLayout))]
    public class Login : ComponentBase
    {
        /// <summary>
        /// These strings are shared by both form builders so the two forms look alike. The markup
        /// constants go out raw through AddMarkupContent, so they must stay valid HTML and hold
        /// only fixed text.
        /// </summary>
        private const string CardStyle = "background: var(--bg-card, #1e293b); border: 1px solid rgba(255, 255, 255, 0.1) !important; color: var(--text-main, #f8fafc);";
        private const string InputClass = "form-control py-2.5";
        private const string InputStyle = "background-color: rgba(15, 23, 42, 0.6); border: 1px solid rgba(255, 255, 255, 0.15); color: #f8fafc;";
        private const string EmailPlaceholder = "e.g. user@example.com";
        private const string PasswordPlaceholder = "••••••••";
        private const string FieldSpacing = "\r\n\r\n                    ";
        private const string EmailLabel = "<label class=\"form-label fs-7 fw-semibold\" style=\"color: var(--text-muted, #94a3b8);\">Email / Username</label>\r\n                        ";
        private const string PasswordLabel = "<label class=\"form-label fs-7 fw-semibold\" style=\"color: var(--text-muted, #94a3b8);\">Password</label>\r\n                        ";
        private const string HeaderMarkup = "<div class=\"text-center mb-4\"><div class=\"d-inline-flex align-items-center justify-content-center bg-primary bg-opacity-25 text-primary rounded-circle mb-3\" style=\"width: 64px; height: 64px;\"><i class=\"bi bi-person-lock fs-2\"></i></div>\r\n                <h3 class=\"fw-bold\" style=\"color: var(--text-main, #f8fafc);\">Welcome Back</h3>\r\n                <p class=\"fs-7\" style=\"color: var(--text-muted, #94a3b8);\">Login using your email and password.</p></div>";
        private const string FooterMarkup = "<div class=\"text-center mt-4 pt-3\" style=\"border-top: 1px solid rgba(255, 255, 255, 0.1);\"><span class=\"fs-7\" style=\"color: var(--text-muted, #94a3b8);\">Don't have an account?</span>\r\n                <a href=\"register\" class=\"fw-bold text-primary text-decoration-none ms-1\">Register Now</a></div>";

        [Inject] private IAppEnvironment AppEnvironment { get; set; } = default!;
        [Inject] private NavigationManager Navigation { get; set; } = default!;
        [Inject] private IAuthService AuthService { get; set; } = default!;

        /// <summary>
        /// Both paths pass this through IsLocalReturnUrl: the posted form puts it in a hidden
        /// field, and HandleLogin uses it after a successful login.
        /// </summary>
        [SupplyParameterFromQuery]
        public string ReturnUrl { get; set; } = "/";
        /// <summary>
        /// Error and Message are read only in OnInitialized, so they affect only the first render
        /// of each page load.
        /// </summary>
        [SupplyParameterFromQuery]
        public bool Error { get; set; }
        [SupplyParameterFromQuery]
        public string Message { get; set; }

        /// <summary>
        /// Text for the red alert, which is hidden while this is null or empty. OnInitialized sets
        /// it from the query, HandleLogin sets it on each failure, and each new attempt clears it.
        /// </summary>
        private string ErrorMessage;

        /// <summary>
        /// True while HandleLogin awaits the service. It affects only the interactive form's submit
        /// button.
        /// </summary>
        private bool IsLoading = false;
        /// <summary>
        /// The interactive form's InputText components bind to this in both directions. In the
        /// posted form it only seeds the value attributes and is never read back.
        /// </summary>
        private LoginModel LoginModel = new LoginModel();

        /// <summary>
        /// Sequence numbers are fixed: the two form builders use the separate ranges 18-50 and
        /// 51-87, and the footer takes 88, so the render diff can tell the branches apart. Any new
        /// element needs an unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Login - LantezaERP")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "login-section py-5 position-relative overflow-hidden");
            builder.AddAttribute(6, "style", "min-height: 75vh; display: flex; align-items: center;");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "container position-relative");
            builder.AddAttribute(9, "style", "max-width: 480px; z-index: 1;");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card border-0 shadow-lg p-4 p-md-5 rounded-4");
            builder.AddAttribute(12, "style", CardStyle);
            builder.AddMarkupContent(13, HeaderMarkup);

            // The alert shows for any non-empty message, from the query or from HandleLogin.
            // AddContent HTML-encodes the text, so a Message taken from the query renders as plain
            // text.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "alert alert-danger fs-7 p-3 rounded-3 mb-3");
                builder.AddMarkupContent(16, "<i class=\"bi bi-exclamation-triangle-fill me-2\"></i> ");
                builder.AddContent(17, ErrorMessage);
                builder.CloseElement();
            }

            if (!AppEnvironment.IsMaui)
            {
                BuildPostForm(builder);
            }
            else
            {
                BuildInteractiveForm(builder);
            }

            builder.AddMarkupContent(88, FooterMarkup);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The form has no event handlers, so submitting it is a full browser POST of the fields
        /// returnUrl, email and password, and no code in this component runs.
        /// </summary>
        private void BuildPostForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(18, "form");
            builder.AddAttribute(19, "method", "post");
            builder.AddAttribute(20, "action", "/api/account/login");

            builder.OpenElement(21, "input");
            builder.AddAttribute(22, "type", "hidden");
            builder.AddAttribute(23, "name", "returnUrl");
            // Only a return URL that resolves inside the app's base URI is sent. Null, empty or
            // outside values become the root path.
            builder.AddAttribute(24, "value", IsLocalReturnUrl(ReturnUrl) ? ReturnUrl : "/");
            builder.CloseElement();
            builder.AddMarkupContent(25, FieldSpacing);

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "mb-3");
            builder.AddMarkupContent(28, EmailLabel);
            builder.OpenElement(29, "input");
            builder.AddAttribute(30, "type", "text");
            builder.AddAttribute(31, "name", "email");
            builder.AddAttribute(32, "required");
            builder.AddAttribute(33, "class", InputClass);
            builder.AddAttribute(34, "style", InputStyle);
            builder.AddAttribute(35, "placeholder", EmailPlaceholder);
            builder.AddAttribute(36, "value", LoginModel.Email);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, FieldSpacing);

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mb-4");
            builder.AddMarkupContent(40, PasswordLabel);
            builder.OpenElement(41, "input");
            builder.AddAttribute(42, "type", "password");
            builder.AddAttribute(43, "name", "password");
            builder.AddAttribute(44, "required");
            builder.AddAttribute(45, "class", InputClass);
            builder.AddAttribute(46, "style", InputStyle);
            builder.AddAttribute(47, "placeholder", PasswordPlaceholder);
            builder.AddAttribute(48, "value", LoginModel.Password);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(49, FieldSpacing);

            builder.AddMarkupContent(50, "<button type=\"submit\" class=\"btn btn-primary w-100 py-2.5 fw-bold shadow\"><i class=\"bi bi-box-arrow-in-right me-2\"></i>\r\n                        <span>Login</span></button>");
            builder.CloseElement();
        }

        /// <summary>
        /// DataAnnotationsValidator applies LoginModel's annotations, and OnValidSubmit calls
        /// HandleLogin only when they pass.
        /// </summary>
        private void BuildInteractiveForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(51);
            builder.AddComponentParameter(52, "Model", LoginModel);
            builder.AddComponentParameter(53, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleLogin));
            builder.AddAttribute(54, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(55);
                form.CloseComponent();
                form.AddMarkupContent(56, FieldSpacing);

                form.OpenElement(57, "div");
                form.AddAttribute(58, "class", "mb-3");
                form.AddMarkupContent(59, EmailLabel);
                form.OpenComponent<InputText>(60);
                form.AddComponentParameter(61, "class", InputClass);
                form.AddComponentParameter(62, "style", InputStyle);
                form.AddComponentParameter(63, "placeholder", EmailPlaceholder);
                // Value, ValueChanged and ValueExpression together make the two-way binding:
                // typing writes into LoginModel, and the expression tells validation which field a
                // message belongs to.
                form.AddComponentParameter(64, "Value", LoginModel.Email);
                form.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginModel.Email = value));
                form.AddComponentParameter(66, "ValueExpression", (Expression<Func<string>>)(() => LoginModel.Email));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(67, FieldSpacing);

                form.OpenElement(68, "div");
                form.AddAttribute(69, "class", "mb-4");
                form.AddMarkupContent(70, PasswordLabel);
                form.OpenComponent<InputText>(71);
                // type is not an InputText parameter, so it passes through as an HTML attribute
                // and masks the typed password.
                form.AddComponentParameter(72, "type", "password");
                form.AddComponentParameter(73, "class", InputClass);
                form.AddComponentParameter(74, "style", InputStyle);
                form.AddComponentParameter(75, "placeholder", PasswordPlaceholder);
                form.AddComponentParameter(76, "Value", LoginModel.Password);
                form.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginModel.Password = value));
                form.AddComponentParameter(78, "ValueExpression", (Expression<Func<string>>)(() => LoginModel.Password));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(79, FieldSpacing);

                form.OpenElement(80, "button");
                form.AddAttribute(81, "type", "submit");
                form.AddAttribute(82, "class", "btn btn-primary w-100 py-2.5 fw-bold shadow");
                // When IsLoading is false, Blazor omits the attribute entirely, which leaves the
                // button enabled.
                form.AddAttribute(83, "disabled", IsLoading);
                if (IsLoading)
                {
                    form.AddMarkupContent(84, "<span class=\"spinner-border spinner-border-sm me-2\"></span>\r\n                            ");
                    form.AddMarkupContent(85, "<span>Authenticating...</span>");
                }
                else
                {
                    form.AddMarkupContent(86, "<i class=\"bi bi-box-arrow-in-right me-2\"></i>\r\n                            ");
                    form.AddMarkupContent(87, "<span>Login</span>");
                }
                form.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Resolves returnUrl against Navigation.BaseUri and accepts it only if the absolute result
        /// starts with the base, ignoring case. A path such as /orders resolves under the base host
        /// and passes. A full URL, or one starting with two slashes, resolves to its own host and
        /// fails. Null or empty returns false.
        /// </summary>
        private bool IsLocalReturnUrl(string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl)) return false;
            var baseUri = new Uri(Navigation.BaseUri);
            return Uri.TryCreate(baseUri, returnUrl, out var target)
                && target.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// With Error true, this shows Message, or a default text when Message is null or
        /// whitespace. Without Error, Message is ignored.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Error)
            {
                ErrorMessage = !string.IsNullOrWhiteSpace(Message) 
                    ? Message 
                    : "Invalid email or password. Please try again.";
            }
        }

        /// <summary>
        /// Runs after annotation validation, then checks for blank fields itself. The EventCallback
        /// targets this component, so it re-renders when the handler finishes, and the blank-field
        /// message appears without calling StateHasChanged.
        /// </summary>
        private async Task HandleLogin()
        {
            if (string.IsNullOrWhiteSpace(LoginModel.Email) || 
                string.IsNullOrWhiteSpace(LoginModel.Password))
            {
                ErrorMessage = "Please enter both email and password.";
                return;
            }

            IsLoading = true;
            ErrorMessage = null;
            // Renders the spinner and the disabled button before the await, rather than only after
            // the call returns.
            StateHasChanged();

            try
            {
                // Call API via unified cross-platform service
                var response = await AuthService.LoginAsync(LoginModel.Email, LoginModel.Password);

                if (response.Succeeded)
                {
                    bool isMaui = AppEnvironment.IsMaui;
                    // Trimmed so that a role padded with spaces still matches below. A null role
                    // stays null and falls through to the root redirect.
                    var role = response.Role?.Trim();

                    // Small state sync delay before redirecting
                    await Task.Delay(150);

                    // Redirect check (avoid circular/logout loops)
                    if (ReturnUrl is { } returnUrl && !string.IsNullOrEmpty(returnUrl) && 
                        IsLocalReturnUrl(returnUrl) &&
                        returnUrl != "/" && 
                        !returnUrl.Equals("/login", StringComparison.OrdinalIgnoreCase) &&
                        !returnUrl.Contains("logout", StringComparison.OrdinalIgnoreCase))
                    {
                        // A local return URL wins unless it is "/", "/login" or contains "logout".
                        // For example, /orders is used, while /account/logout falls through to the
                        // role redirect. The second argument forces a full page load outside MAUI
                        // and uses in-app routing under MAUI.
                        Navigation.NavigateTo(returnUrl, !isMaui);
                        return;
                    }

                    // Role-Based Redirection Fallback
                    if (string.Equals(role, "Admin", StringComparison.OrdinalIgnoreCase))
                    {
                        // Role names compare ignoring case. TeamLead and TeamLeader share one
                        // dashboard, and unknown roles go to the root.
                        Navigation.NavigateTo("/admin", !isMaui);
                    }
                    else if (string.Equals(role, "TeamLead", StringComparison.OrdinalIgnoreCase) || 
                             string.Equals(role, "TeamLeader", StringComparison.OrdinalIgnoreCase))
                    {
                        Navigation.NavigateTo("/teamlead/dashboard", !isMaui);
                    }
                    else if (string.Equals(role, "Employee", StringComparison.OrdinalIgnoreCase))
                    {
                        Navigation.NavigateTo("/employee/dashboard", !isMaui);
                    }
                    else
                    {
                        Navigation.NavigateTo("/", !isMaui);
                    }
                }
                else
                {
                    // Stays on the page, showing the service's message or a default when it is
                    // null.
                    ErrorMessage = response.Message ?? "Invalid credentials. Please try again.";
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service shows as an alert message instead of leaving the
                // handler.
                ErrorMessage = $"An error occurred during login: {ex.Message}";
            }
            finally
            {
                // Runs on every outcome, including after NavigateTo, so the button is re-enabled
                // whenever the page stays visible.
                IsLoading = false;
                StateHasChanged();
            }
        }
    }
}
