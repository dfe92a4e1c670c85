/*
 * Renders the public careers application page as a hand-built render tree: a hero header, then
 * either a job application form bound to a single Career instance or a confirmation view once that
 * instance has been saved. Form fields come from shared helpers that wrap each input in a labelled
 * column and attach a validation message tied to the same property expression. The State, District
 * and Assembly Constituency selects cascade: choosing a state reloads districts and clears the
 * lower choices, and choosing a district reloads constituencies. States load once at
 * initialization. A valid submit stores the Career through its repository and switches to the
 * confirmation, whose reset callback starts a fresh blank application.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;

namespace LorvaNo.SharedUI.Pages
{
    [AllowAnonymous]
    [Layout(typeof(PublicLayout))]
    [Route("/careers")]
    [Route("/career")]
    public class Careers : ComponentBase
    {
        /// <summary>
        /// Shared by every text input and textarea; SelectClass below is the equivalent for
        /// InputSelect.
        /// </summary>
        private const string FieldClass = "form-control bg-dark border-secondary text-light rounded-3 py-3";
        private const string SelectClass = "form-select bg-dark border-secondary text-light rounded-3 py-3";
        /// <summary>
        /// Inline style applied to both inputs and selects; the !important declarations let the
        /// theme's CSS variables win over the background and border colours set by the utility
        /// classes above.
        /// </summary>
        private const string FieldStyle = "background: var(--surface-container-lowest) !important; border-color: var(--outline-variant) !important; color: var(--on-surface) !important;";
        private const string ValidationClass = "text-danger small mt-1";

        /// <summary>
        /// Decorative layer emitted as raw markup at the top of the section, behind the content
        /// container, which sits at z-index 1.
        /// </summary>
        private const string HeroBackgroundMarkup =
            "<div class=\"position-absolute top-0 start-0 w-100 h-100 opacity-25\" style=\"z-index: 0;\"><div class=\"position-absolute top-0 start-50 translate-middle-x\" style=\"width: 600px; height: 600px; background: var(--gradient-glow); border-radius: 50%; filter: blur(80px);\"></div></div>\n\n    ";

        private const string HeaderMarkup =
            "<div class=\"text-center mb-5\"><div class=\"section-label\" style=\"display: inline-block; padding: 0.5rem 1rem; background: rgba(108, 92, 231, 0.1); color: var(--primary); border-radius: 50px; font-size: 0.875rem; font-weight: 600; text-transform: uppercase; letter-spacing: 0.05em; margin-bottom: 1rem;\">Join Our Team</div>\n            <h1 class=\"display-4 fw-bold mb-3\" style=\"color: var(--on-surface);\">Build the Future of <span class=\"gradient-text\">Business Tech</span></h1>\n            <p class=\"lead text-secondary mx-auto\" style=\"max-width: 600px; color: var(--on-surface-variant) !important;\">We're looking for passionate individuals to help us redefine how Indian businesses operate. Explore our open positions or send a general application.</p></div>\n\n        ";

        private const string SubmitButtonMarkup =
            "<div class=\"mt-2\"><button type=\"submit\" class=\"btn btn-aether-primary w-100 rounded-pill py-3 fw-bold fs-5 shadow-lg\">\n                                        Submit Application\n                                    </button></div>";

        [Inject] private NavigationManager navManager { get; set; } = default!;
        /// <summary>
        /// Each of these three repositories serves one level of the cascading location picker;
        /// CareerRepo persists the submitted application.
        /// </summary>
        [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = default!;
        [Inject] private IRepository<District> DistrictRepo { get; set; } = default!;
        [Inject] private IRepository<State> StateRepo { get; set; } = default!;
        [Inject] private IRepository<Career> CareerRepo { get; set; } = default!;

        /// <summary>
        /// The single model the EditForm binds to and that every field writes into; date of birth
        /// starts twenty years before today, and ResetForm restores the same default.
        /// </summary>
        private Career _career = new() { DateOfBirth = DateTime.Today.AddYears(-20) };
        /// <summary>
        /// Option sources for the three location selects, empty until loaded; districts and
        /// constituencies are refilled only by the change handlers below.
        /// </summary>
        private IEnumerable<State> _states = [];
        private IEnumerable<District> _districts = [];
        private IEnumerable<AssemblyConstituency> _constituencies = [];
        /// <summary>
        /// Switches the card body between the form and the confirmation view.
        /// </summary>
        private bool _isSubmitted;

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames between renders; the
        /// six CloseElement calls at the end pair with the six elements opened before the branch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Careers - Join LantezaERP")));
            builder.CloseComponent();

            builder.OpenElement(2, "section");
            builder.AddAttribute(3, "class", "careers-hero py-5 position-relative overflow-hidden");
            builder.AddAttribute(4, "style", "background: var(--surface); min-height: 80vh;");
            builder.AddMarkupContent(5, HeroBackgroundMarkup);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container position-relative");
            builder.AddAttribute(8, "style", "z-index: 1;");
            builder.AddMarkupContent(9, HeaderMarkup);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row justify-content-center");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-lg-8");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "card border-0 shadow-lg overflow-hidden");
            builder.AddAttribute(16, "style", "background: var(--surface-container); backdrop-filter: blur(20px); border: 1px solid var(--outline-variant) !important; border-radius: 24px;");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-body p-4 p-md-5");

            // The two branches use disjoint sequence numbers, so switching after submit replaces
            // the form with the confirmation instead of trying to reuse its frames.
            if (_isSubmitted)
            {
                builder.OpenComponent<ConfirmationView>(19);
                builder.AddComponentParameter(20, "_career", _career);
                // The callback is created with this component as receiver, so the page rerenders
                // after ResetForm runs.
                builder.AddComponentParameter(21, "OnReset", EventCallback.Factory.Create(this, ResetForm));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditForm>(22);
                builder.AddComponentParameter(23, "Model", _career);
                // SubmitApplication runs only when the DataAnnotationsValidator registered inside
                // the form reports no errors.
                builder.AddComponentParameter(24, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitApplication));
                builder.AddComponentParameter(25, "FormName", "careerForm");
                // The EditContext argument is not used; the fragment always renders the same field
                // layout against _career.
                builder.AddComponentParameter(26, "ChildContent", (RenderFragment<EditContext>)(context => RenderApplicationForm));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Each field group gets its own region sequence (5 to 17) through RenderFormGroup;
        /// numbering restarts at zero inside each region, which lets the same helpers be reused for
        /// every field without clashes.
        /// </summary>
        private void RenderApplicationForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.AddComponentParameter(2, "class", "alert alert-danger mb-4");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row g-4");

            // Each field passes its current value, a setter, and an expression naming the same
            // property; the expression is what links the input and its validation message to one
            // field in the EditContext.
            RenderFormGroup(builder, 5, "col-md-6", "form-group mb-3", "Full Name *",
                b => RenderTextInput<InputText>(b, _career.Name, v => _career.Name = v, () => _career.Name, placeholder: "John Doe"));

            RenderFormGroup(builder, 6, "col-md-6", "form-group mb-3", "Email Address *",
                b => RenderTextInput<InputText>(b, _career.Email, v => _career.Email = v, () => _career.Email, placeholder: "john@example.com", type: "email"));

            RenderFormGroup(builder, 7, "col-md-6", "form-group mb-3", "Phone Number *",
                b => RenderTextInput<InputText>(b, _career.PhoneNo, v => _career.PhoneNo = v, () => _career.PhoneNo, placeholder: "+91 98765 43210"));

            RenderFormGroup(builder, 8, "col-md-6", "form-group mb-3", "Role Applied For *",
                b => RenderTextInput<InputText>(b, _career.AppliedFor, v => _career.AppliedFor = v, () => _career.AppliedFor, placeholder: "e.g., Sales Exicutive"));

            // The setter returns a completed task because RenderSelect expects an asynchronous
            // handler; only the state and district selects actually await work.
            RenderFormGroup(builder, 9, "col-md-4", "form-group mb-3", "Gender *",
                b => RenderSelect(b, _career.Gender, v => { _career.Gender = v; return Task.CompletedTask; }, () => _career.Gender, GenderOptions));

            RenderFormGroup(builder, 10, "col-md-8", "form-group mb-3", "Experience (Years) *",
                b => RenderTextInput<InputText>(b, _career.Experience, v => _career.Experience = v, () => _career.Experience, placeholder: "e.g., 3+ years"));

            RenderFormGroup(builder, 11, "col-md-6", "form-group mb-3", "Educational Qualification *",
                b => RenderTextInput<InputText>(b, _career.EducationalQualification, v => _career.EducationalQualification = v, () => _career.EducationalQualification, placeholder: "e.g., Plus Two"));

            RenderFormGroup(builder, 12, "col-md-6", "form-group mb-3", "Professional Qualification *",
                b => RenderTextInput<InputText>(b, _career.ProfossionalQualification, v => _career.ProfossionalQualification = v, () => _career.ProfossionalQualification));

            RenderFormGroup(builder, 13, "col-12", "form-group mb-3", "Address *",
                b => RenderTextInput<InputTextArea>(b, _career.Address, v => _career.Address = v, () => _career.Address, placeholder: "Your current city or address", rows: "2"));

            // StateId is written before awaiting OnStateChanged because the handler reads the new
            // value to decide whether to query districts and which ones.
            RenderFormGroup(builder, 14, "col-md-4", "form-group mb-3", "State *",
                b => RenderSelect(b, _career.StateId, async v => { _career.StateId = v; await OnStateChanged(); }, () => _career.StateId,
                    RenderOptions("Select State", _states, s => s.Id, s => s.Name)));

            RenderFormGroup(builder, 15, "col-md-4", "form-group mb-3", "District *",
                b => RenderSelect(b, _career.DistrictId, async v => { _career.DistrictId = v; await OnDistrictChanged(); }, () => _career.DistrictId,
                    RenderOptions("Select District", _districts, d => d.Id, d => d.Name)));

            RenderFormGroup(builder, 16, "col-md-4", "form-group mb-3", "Assembly Constituency *",
                b => RenderSelect(b, _career.AssemblyConstituencyId, v => { _career.AssemblyConstituencyId = v; return Task.CompletedTask; }, () => _career.AssemblyConstituencyId,
                    RenderOptions("Select Constituency", _constituencies, c => c.Id, c => c.Name)));

            // The only field rendered without a ValidationMessage.
            RenderFormGroup(builder, 17, "col-12", "form-group mb-4", "Cover Letter / Message (Optional)",
                b => RenderTextInput<InputTextArea>(b, _career.Message, v => _career.Message = v, () => _career.Message, placeholder: "Tell us why you're a great fit...", rows: "4", showValidation: false));

            builder.CloseElement();

            builder.AddMarkupContent(18, "\n\n                                ");
            builder.AddMarkupContent(19, SubmitButtonMarkup);
        }

        /// <summary>
        /// Wraps one input in a column div and a group div with a label above it. Opening a region
        /// at the caller's sequence, and a nested one before the input, scopes the numbering so the
        /// input helpers can start from zero every time. The label text is inserted as raw markup,
        /// not as encoded content.
        /// </summary>
        private static void RenderFormGroup(RenderTreeBuilder builder, int sequence, string columnClass, string groupClass, string label, Action<RenderTreeBuilder> renderInput)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", groupClass);
            builder.AddMarkupContent(4, $"<label class=\"form-label text-light small fw-bold mb-2\">{label}</label>\n");
            builder.OpenRegion(5);
            renderInput(builder);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Optional parameters are emitted only when supplied, each under its own fixed sequence,
        /// so a field without a placeholder or rows simply skips that number. For example, the
        /// email field sets type, class, placeholder, style and the binding parameters, while the
        /// address textarea sets rows instead of type. ValueChanged is tied to this component, so
        /// each committed change rerenders the page.
        /// </summary>
        private void RenderTextInput<TInput>(RenderTreeBuilder builder, string value, Action<string> setValue, Expression<Func<string>> valueExpression,
            string? placeholder = null, string? type = null, string? rows = null, bool showValidation = true)
            where TInput : InputBase<string>
        {
            builder.OpenComponent<TInput>(0);
            if (type != null)
            {
                builder.AddComponentParameter(1, "type", type);
            }
            builder.AddComponentParameter(2, "class", FieldClass);
            if (rows != null)
            {
                builder.AddComponentParameter(3, "rows", rows);
            }
            if (placeholder != null)
            {
                builder.AddComponentParameter(4, "placeholder", placeholder);
            }
            builder.AddComponentParameter(5, "style", FieldStyle);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();

            // Validation takes sequences 10 to 12, above the input's 0 to 8, keeping them apart
            // within the field's region.
            if (showValidation)
            {
                builder.AddMarkupContent(9, "\n");
                RenderValidation(builder, 10, valueExpression);
            }
        }

        /// <summary>
        /// Generic over the bound value type, so the same helper serves gender and the location
        /// ids, with the option list passed in as a fragment. Because onValueChanged returns a
        /// task, the component rerenders again once a cascading handler's task completes, showing
        /// the list it just loaded.
        /// </summary>
        private void RenderSelect<TValue>(RenderTreeBuilder builder, TValue value, Func<TValue, Task> onValueChanged, Expression<Func<TValue>> valueExpression, RenderFragment options)
        {
            builder.OpenComponent<InputSelect<TValue>>(0);
            builder.AddComponentParameter(1, "class", SelectClass);
            builder.AddComponentParameter(2, "style", FieldStyle);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, onValueChanged));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.AddComponentParameter(6, "ChildContent", options);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\n");
            // Here validation takes sequences 8 to 10, after the select's 0 to 7.
            RenderValidation(builder, 8, valueExpression);
        }

        /// <summary>
        /// Uses the given sequence and the next two numbers, so callers must leave those three
        /// free.
        /// </summary>
        private static void RenderValidation<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenComponent<ValidationMessage<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "For", valueExpression);
            builder.AddComponentParameter(sequence + 2, "class", ValidationClass);
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because the list never changes; the first option has an empty value and serves as
        /// the unselected choice.
        /// </summary>
        private static readonly RenderFragment GenderOptions = options =>
        {
            options.AddMarkupContent(0, "<option value>Select</option>\n");
            options.AddMarkupContent(1, "<option value=\"Male\">Male</option>\n");
            options.AddMarkupContent(2, "<option value=\"Female\">Female</option>\n");
            options.AddMarkupContent(3, "<option value=\"Other\">Other</option>");
        };

        /// <summary>
        /// Builds a fragment that starts with an empty-valued placeholder option and adds one
        /// option per item, using getId for the value and getName for the text. The loop reuses
        /// sequences 1 to 3 for every item, the usual pattern for repeated frames. An empty items
        /// sequence yields only the placeholder.
        /// </summary>
        private static RenderFragment RenderOptions<TItem>(string placeholder, IEnumerable<TItem> items, Func<TItem, object?> getId, Func<TItem, object?> getName) => options =>
        {
            options.AddMarkupContent(0, $"<option value>{placeholder}</option>");
            foreach (var item in items)
            {
                options.OpenElement(1, "option");
                options.AddAttribute(2, "value", getId(item));
                options.AddContent(3, getName(item));
                options.CloseElement();
            }
        };

        /// <summary>
        /// Only states are loaded up front; the lower levels depend on a selection.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _states = await StateRepo.GetAllAsync();
        }

        /// <summary>
        /// Clears the district and constituency choices and their lists first, so a previous
        /// state's picks cannot survive a state change. If the placeholder was chosen and StateId
        /// has no value, the lists stay empty; otherwise districts are queried by the selected
        /// state id.
        /// </summary>
        private async Task OnStateChanged()
        {
            _career.DistrictId = null;
            _career.AssemblyConstituencyId = null;
            _districts = [];
            _constituencies = [];

            if (_career.StateId.HasValue)
            {
                _districts = await DistrictRepo.FindAsync(d => d.StateId == _career.StateId.Value);
            }
        }

        /// <summary>
        /// Same pattern one level down: clears the constituency, then loads constituencies for the
        /// chosen district when one is set.
        /// </summary>
        private async Task OnDistrictChanged()
        {
            _career.AssemblyConstituencyId = null;
            _constituencies = [];

            if (_career.DistrictId.HasValue)
            {
                _constituencies = await ConstituencyRepo.FindAsync(c => c.DistrictId == _career.DistrictId.Value);
            }
        }

        /// <summary>
        /// Reached only through OnValidSubmit. The entity returned by AddAsync replaces the bound
        /// model, so the confirmation view receives that returned instance.
        /// </summary>
        private async Task SubmitApplication()
        {
            _career = await CareerRepo.AddAsync(_career);
            _isSubmitted = true;
        }

        /// <summary>
        /// Gives the form a fresh Career instead of clearing fields one by one, and empties the
        /// dependent lists; _states is kept because it does not depend on any selection.
        /// </summary>
        private void ResetForm()
        {
            _career = new Career { DateOfBirth = DateTime.Today.AddYears(-20) };
            _isSubmitted = false;
            _districts = [];
            _constituencies = [];
        }
    }
}
