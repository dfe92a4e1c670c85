/*
 * An admin-only Blazor page loads one product by its route id, builds an edit form for it by hand
 * with a RenderTreeBuilder, and saves the changes through the product repository.
 * OnInitializedAsync fills Model; until then the page shows a loading message, and if no product
 * is found it sends the user back to the product list. Every input writes straight into Model
 * through its ValueChanged callback. Two file pickers upload an image and an executable, either
 * through ApiService under MAUI or into a new folder under the web root, and store the resulting
 * path on Model. While an upload runs, its flag disables the submit button; a valid submit saves
 * the product and returns to the list.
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
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Admin;

/// <summary>
/// The :int route constraint means a non-numeric id never matches this page.
/// </summary>
[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin/products/edit/{Id:int}")]
public class EditProduct : ComponentBase
{
    /// <summary>
    /// One inline style is shared by the text, number and file inputs so they render alike.
    /// </summary>
    private const string InputStyle = "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;";

    [Inject]
    private ApiService ApiService { get; set; } = null!;

    [Inject]
    private IAppEnvironment Environment { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IProductRepository ProductRepo { get; set; } = null!;

    [Parameter]
    public int Id { get; set; }
    /// <summary>
    /// Model is null until OnInitializedAsync finishes, and stays null when no product has the
    /// route id; the render code checks it before building the form.
    /// </summary>
    public Product? Model { get; set; }
    /// <summary>
    /// This flag is true while an image upload runs; the executable upload has its own flag, so one
    /// upload finishing cannot re-enable the button while the other still runs.
    /// </summary>
    private bool _isUploading;
    private bool _isFileUploading;

    /// <summary>
    /// The sequence numbers given to the builder are fixed per call site so Blazor's diff can match
    /// frames between renders; they must stay constant and must not come from runtime data.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit Product - Admin")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 600px;");
        builder.AddMarkupContent(6, "<h2 style=\"margin-top: 0; margin-bottom: 2rem;\">Edit Application</h2>");

        // Blazor renders once while OnInitializedAsync is still awaiting the repository, so on
        // that first render Model is null and this placeholder is shown.
        if (Model == null)
        {
            builder.AddMarkupContent(7, "<p>Loading...</p>");
        }
        else
        {
            builder.OpenComponent<EditForm>(8);
            builder.AddComponentParameter(9, "Model", Model);
            // The EditForm raises OnValidSubmit only after validation of the EditContext passes,
            // so UpdateProduct never runs for a model that fails its data-annotation rules.
            builder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpdateProduct));
            // The fragment ignores the EditContext it receives and returns RenderFormFields, which
            // reads Model directly.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormFields));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The text goes into raw markup without HTML encoding; every caller here passes a fixed label.
    /// </summary>
    private static string LabelMarkup(string text) =>
        $"<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">{text}</label>";

    private void RenderFormFields(RenderTreeBuilder builder)
    {
        // The null-forgiving operator holds because this fragment is only rendered from the branch
        // where Model is not null; the local also gives the lambdas below a fixed instance to bind
        // to.
        var product = Model!;

        // The validator reads the validation attributes on Product and reports errors into the
        // form's EditContext.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(3, LabelMarkup("Title"));
        builder.OpenComponent<InputText>(4);
        // required is passed through as a plain HTML attribute, so the browser refuses an empty
        // field before Blazor validation runs.
        builder.AddComponentParameter(5, "required", true);
        builder.AddComponentParameter(6, "style", InputStyle);
        builder.AddComponentParameter(7, "Value", product.Name);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => product.Name = value));
        // Value, ValueChanged and ValueExpression together do what @bind-Value does;
        // ValueExpression tells the input which property it edits, so validation messages and
        // field CSS classes attach to product.Name.
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => product.Name));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(12, LabelMarkup("Product Code"));
        builder.OpenComponent<InputText>(13);
        builder.AddComponentParameter(14, "required", true);
        builder.AddComponentParameter(15, "style", InputStyle);
        builder.AddComponentParameter(16, "placeholder", "Unique product code used for license generation");
        builder.AddComponentParameter(17, "Value", product.Code);
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => product.Code = value));
        builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => product.Code));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(22, LabelMarkup("Description"));
        builder.OpenComponent<InputTextArea>(23);
        builder.AddComponentParameter(24, "required", true);
        builder.AddComponentParameter(25, "rows", "3");
        builder.AddComponentParameter(26, "style", InputStyle);
        builder.AddComponentParameter(27, "Value", product.Description);
        builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => product.Description = value));
        builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => product.Description));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(32, LabelMarkup("Rate (Price INR)"));
        // InputNumber<decimal> parses the typed text; text that cannot be parsed is reported as a
        // validation error and leaves Price unchanged.
        builder.OpenComponent<InputNumber<decimal>>(33);
        builder.AddComponentParameter(34, "required", true);
        builder.AddComponentParameter(35, "style", InputStyle);
        builder.AddComponentParameter(36, "Value", product.Price);
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => product.Price = value));
        builder.AddComponentParameter(38, "ValueExpression", (Expression<Func<decimal>>)(() => product.Price));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(41, LabelMarkup("Discount Amount (INR)"));
        // Unlike the price, this field and the next two carry no required attribute.
        builder.OpenComponent<InputNumber<decimal>>(42);
        builder.AddComponentParameter(43, "style", InputStyle);
        builder.AddComponentParameter(44, "Value", product.DiscountAmount);
        builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => product.DiscountAmount = value));
        builder.AddComponentParameter(46, "ValueExpression", (Expression<Func<decimal>>)(() => product.DiscountAmount));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(49, LabelMarkup("Commission (INR)"));
        builder.OpenComponent<InputNumber<decimal>>(50);
        builder.AddComponentParameter(51, "style", InputStyle);
        builder.AddComponentParameter(52, "Value", product.Commission);
        builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => product.Commission = value));
        builder.AddComponentParameter(54, "ValueExpression", (Expression<Func<decimal>>)(() => product.Commission));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(57, LabelMarkup("Coin Discount"));
        builder.OpenComponent<InputNumber<decimal>>(58);
        builder.AddComponentParameter(59, "style", InputStyle);
        builder.AddComponentParameter(60, "Value", product.CoinDiscount);
        builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => product.CoinDiscount = value));
        builder.AddComponentParameter(62, "ValueExpression", (Expression<Func<decimal>>)(() => product.CoinDiscount));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(65, LabelMarkup("Product Image"));
        builder.OpenComponent<InputFile>(66);
        // Picking a file starts HandleImageUpload at once, before any submit; the new path only
        // reaches the database when the form is saved.
        builder.AddComponentParameter(67, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleImageUpload));
        builder.AddComponentParameter(68, "style", InputStyle);
        builder.AddComponentParameter(69, "accept", "image/*");
        builder.CloseComponent();
        builder.OpenComponent<InputText>(70);
        // A hidden InputText keeps ImageUrl as a bound field of the form; the upload handler sets
        // Model.ImageUrl directly, and this field then reflects the new value.
        builder.AddComponentParameter(71, "type", "hidden");
        builder.AddComponentParameter(72, "Value", product.ImageUrl);
        builder.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<string>(this, value => product.ImageUrl = value));
        builder.AddComponentParameter(74, "ValueExpression", (Expression<Func<string>>)(() => product.ImageUrl));
        builder.CloseComponent();
        // The preview appears only once a URL exists, and ApiService.FormatImageUrl turns the
        // stored path into the img src.
        if (!string.IsNullOrEmpty(product.ImageUrl))
        {
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "style", "margin-top: 0.5rem;");
            builder.OpenElement(77, "img");
            builder.AddAttribute(78, "src", ApiService.FormatImageUrl(product.ImageUrl));
            builder.AddAttribute(79, "style", "height: 60px; border-radius: 8px;");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "style", "margin-bottom: 1rem;");
        builder.AddMarkupContent(82, LabelMarkup("Executable File (MSI/APK/EXE)"));
        builder.OpenComponent<InputFile>(83);
        builder.AddComponentParameter(84, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleExecutableUpload));
        builder.AddComponentParameter(85, "style", InputStyle);
        builder.AddComponentParameter(86, "accept", ".exe,.msi,.apk,.zip");
        builder.CloseComponent();
        builder.OpenComponent<InputText>(87);
        builder.AddComponentParameter(88, "type", "hidden");
        builder.AddComponentParameter(89, "Value", product.FileUrl);
        builder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<string>(this, value => product.FileUrl = value));
        builder.AddComponentParameter(91, "ValueExpression", (Expression<Func<string>>)(() => product.FileUrl));
        builder.CloseComponent();
        if (!string.IsNullOrEmpty(product.FileUrl))
        {
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "style", "margin-top: 0.5rem; font-size: 0.85rem; color: #10b981;");
            builder.AddMarkupContent(94, "\n                        File uploaded: ");
            // Only the part after the last '/' is shown, so "/Uploads/3f9c…/setup.msi" displays as
            // "setup.msi".
            builder.AddContent(95, product.FileUrl.Split('/').Last());
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "style", "margin-bottom: 1.5rem; display: flex; align-items: center; gap: 0.5rem;");
        builder.OpenComponent<InputCheckbox>(98);
        builder.AddComponentParameter(99, "id", "isMobile");
        builder.AddComponentParameter(100, "Value", product.IsMobileApp);
        builder.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => product.IsMobileApp = value));
        builder.AddComponentParameter(102, "ValueExpression", (Expression<Func<bool>>)(() => product.IsMobileApp));
        builder.CloseComponent();
        builder.AddMarkupContent(103, "<label for=\"isMobile\" style=\"color: var(--text-muted);\">This is a Mobile App (Uncheck for Desktop)</label>");
        builder.CloseElement();

        builder.OpenElement(104, "div");
        builder.AddAttribute(105, "style", "margin-bottom: 2rem; display: flex; align-items: center; gap: 0.5rem;");
        builder.OpenComponent<InputCheckbox>(106);
        builder.AddComponentParameter(107, "id", "isActive");
        builder.AddComponentParameter(108, "Value", product.IsActive);
        builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => product.IsActive = value));
        builder.AddComponentParameter(110, "ValueExpression", (Expression<Func<bool>>)(() => product.IsActive));
        builder.CloseComponent();
        builder.AddMarkupContent(111, "<label for=\"isActive\" style=\"color: var(--text-muted);\">Product Active</label>");
        builder.CloseElement();

        builder.OpenElement(112, "button");
        builder.AddAttribute(113, "type", "submit");
        builder.AddAttribute(114, "class", "btn btn-primary");
        builder.AddAttribute(115, "style", "width: 100%;");
        // The button stays disabled while either upload runs, so a save cannot submit before the
        // new path has been stored on Model.
        builder.AddAttribute(116, "disabled", _isUploading || _isFileUploading);
        if (_isUploading || _isFileUploading)
        {
            builder.AddMarkupContent(117, "<span>Uploading...</span>");
        }
        else
        {
            builder.AddMarkupContent(118, "<span>Save Changes</span>");
        }
        builder.CloseElement();

        // Cancel is a plain link that leaves the page without calling UpdateAsync.
        builder.AddMarkupContent(119, "<a href=\"/admin/products\" class=\"btn\" style=\"width: 100%; margin-top: 0.5rem; display: block; text-align: center; border: 1px solid rgba(255,255,255,0.1);\">Cancel</a>");
    }

    /// <summary>
    /// Id is set from the route before this runs; if the repository returns null, the user is sent
    /// back to the list, so the form is never built for that id.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Model = await ProductRepo.GetByIdAsync(Id);
        if (Model == null) NavigationManager.NavigateTo("/admin/products");
    }

    private async Task HandleExecutableUpload(InputFileChangeEventArgs e)
    {
        var file = e.File;
        // With no file selected nothing happens and neither flag changes.
        if (file != null)
        {
            _isFileUploading = true;
            // Rendering right away makes the button show "Uploading..." before the first await
            // yields.
            StateHasChanged();
            try
            {
                // Path.GetFileName drops any directory part of the browser-supplied name, so
                // "dir/setup.exe" becomes "setup.exe" and the combined path stays inside the new
                // folder.
                var fileName = Path.GetFileName(file.Name);

                // Under MAUI the file goes to the server through ApiService, and the path the
                // server returns is stored; an empty or null result leaves FileUrl unchanged.
                if (Environment.IsMaui)
                {
                    using var stream = file.OpenReadStream(500 * 1024 * 1024); // 500MB for EXEs

                    // If OpenReadStream or the upload throws, for example because the file exceeds
                    // the cap, the exception propagates after the finally block has reset the
                    // flag.
                    var remotePath = await ApiService.UploadProductFileAsync(stream, fileName);

                    if (!string.IsNullOrEmpty(remotePath) && Model != null)
                    {
                        Model.FileUrl = remotePath;
                    }
                }
                else
                {
                    // Each upload gets a folder of its own, so a file of the same name (another
                    // product's, or this one's) is never replaced or truncated.
                    var folder = Guid.NewGuid().ToString("N");
                    // The folder sits under WebRootPath/Uploads; CreateDirectory also creates the
                    // Uploads folder itself if it is missing.
                    var uploadsFolder = Path.Combine(Environment.WebRootPath, "Uploads", folder);
                    if (!Directory.Exists(uploadsFolder)) Directory.CreateDirectory(uploadsFolder);
                    var filePath = Path.Combine(uploadsFolder, fileName);
                    // FileMode.Create creates the file or overwrites an existing one; inside a
                    // freshly named folder it always creates a new file.
                    using var stream = new FileStream(filePath, FileMode.Create);

                    using var upload = file.OpenReadStream(500 * 1024 * 1024);
                    await upload.CopyToAsync(stream);

                    if (Model != null)
                    {
                        // The stored URL mirrors the on-disk path relative to the web root, so the
                        // file can be served from there as a static file.
                        Model.FileUrl = $"/Uploads/{folder}/{fileName}";
                    }
                }
            }
            finally
            {
                // The flag is reset even when the copy fails, so the submit button is not left
                // disabled.
                _isFileUploading = false;
                StateHasChanged();
            }
        }
    }

    private async Task HandleImageUpload(InputFileChangeEventArgs e)
    {
        var file = e.File;
        if (file != null)
        {
            _isUploading = true;
            StateHasChanged();
            try
            {
                var fileName = Path.GetFileName(file.Name);

                if (Environment.IsMaui)
                {
                    // Images are capped at 10 MB, against 500 MB for executables.
                    using var stream = file.OpenReadStream(10 * 1024 * 1024);

                    var remotePath = await ApiService.UploadProductFileAsync(stream, fileName);

                    if (!string.IsNullOrEmpty(remotePath) && Model != null)
                    {
                        Model.ImageUrl = remotePath;
                    }
                }
                else
                {
                    // Images use the same folder-per-upload layout as executables, so two images
                    // with the same name do not overwrite each other.
                    var folder = Guid.NewGuid().ToString("N");
                    var uploadsFolder = Path.Combine(Environment.WebRootPath, "Uploads", folder);
                    if (!Directory.Exists(uploadsFolder)) Directory.CreateDirectory(uploadsFolder);
                    var filePath = Path.Combine(uploadsFolder, fileName);
                    using var stream = new FileStream(filePath, FileMode.Create);

                    using var upload = file.OpenReadStream(10 * 1024 * 1024);
                    await upload.CopyToAsync(stream);

                    if (Model != null)
                    {
                        // Only ImageUrl changes here; the previous image file stays on disk.
                        Model.ImageUrl = $"/Uploads/{folder}/{fileName}";
                    }
                }
            }
            finally
            {
                _isUploading = false;
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// UpdateProduct runs only through OnValidSubmit. The navigation comes after the await, so the
    /// page is left only once UpdateAsync completes; if UpdateAsync throws, the user stays on the
    /// page.
    /// </summary>
    private async Task UpdateProduct()
    {
        if (Model != null)
        {
            await ProductRepo.UpdateAsync(Model);
            NavigationManager.NavigateTo("/admin/products");
        }
    }
}
