#pragma warning disable 1591

namespace LorvaNo.SharedUI.Pages.Admin
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using static Microsoft.AspNetCore.Components.Web.RenderMode;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using LorvaNo.SharedUI;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Components;
using LorvaNo.SharedUI.Services;
    /// <summary>
    /// Only users in the Admin role reach this page; it renders inside AdminLayout at
    /// /admin/products/add.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute(Roles = "Admin")]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::LorvaNo.SharedUI.Layout.AdminLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/admin/products/add")]
    public class AddProduct : global::Microsoft.AspNetCore.Components.ComponentBase
    {
    /// <summary>
    /// Each upload has its own flag, so each tracks its own busy state; the submit button stays
    /// disabled while either one is true.
    /// </summary>
    private bool _isUploading = false;
    private bool _isFileUploading = false;

        #pragma warning disable 1998
        /// <summary>
        /// Every integer handed to the builder is a sequence number the renderer diffs by. Each
        /// must stay a fixed literal tied to its place in the markup and rise in source order.
        /// Computing them, or reusing one across branches, makes updates patch the wrong nodes.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Add Product - Admin");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\n\n");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
            __builder.AddAttribute(6, "style", "max-width: 600px;");
            __builder.AddMarkupContent(7, "<h2 style=\"margin-top: 0; margin-bottom: 2rem;\">Add New Application</h2>\n\n    ");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(8);
            // Inputs write straight into this same Product instance, which SaveProduct later
            // stores.
            __builder.AddComponentParameter(9, "Model", (
                 Model
            ));
            // SaveProduct runs only after DataAnnotationsValidator reports the model valid; an
            // invalid submit stays on the page.
            __builder.AddComponentParameter(10, "OnValidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, 
                                       SaveProduct
            ));
            // The form name lets a post to this route be matched to this form, so Model can be
            // filled from the posted fields.
            __builder.AddComponentParameter(11, "FormName", "AddProductForm");
            __builder.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(13);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(14, "\n        \n        ");
                __builder2.OpenElement(15, "div");
                __builder2.AddAttribute(16, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(17, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Title</label>\n            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(18);
                // required reaches the rendered input as a plain attribute, so the browser refuses
                // an empty field before any server validation runs.
                __builder2.AddComponentParameter(19, "required", true);
                __builder2.AddComponentParameter(20, "style", "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;");
                __builder2.AddComponentParameter(21, "Value", (
                                                                        Model.Name
                ));
                __builder2.AddComponentParameter(22, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.Name = __value, Model.Name)));
                __builder2.AddComponentParameter(23, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => Model.Name));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(24, "\n\n        ");
                __builder2.OpenElement(25, "div");
                __builder2.AddAttribute(26, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(27, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Product Code</label>\n            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(28);
                __builder2.AddComponentParameter(29, "required", true);
                __builder2.AddComponentParameter(30, "style", "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;");
                __builder2.AddComponentParameter(31, "placeholder", "Unique product code used for license generation");
                __builder2.AddComponentParameter(32, "Value", (
                                                                        Model.Code
                ));
                __builder2.AddComponentParameter(33, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.Code = __value, Model.Code)));
                __builder2.AddComponentParameter(34, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => Model.Code));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(35, "\n\n        ");
                __builder2.OpenElement(36, "div");
                __builder2.AddAttribute(37, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(38, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Description</label>\n            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputTextArea>(39);
                __builder2.AddComponentParameter(40, "required", true);
                __builder2.AddComponentParameter(41, "rows", "3");
                __builder2.AddComponentParameter(42, "style", "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;");
                __builder2.AddComponentParameter(43, "Value", (
                                                    Model.Description
                ));
                __builder2.AddComponentParameter(44, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.Description = __value, Model.Description)));
                __builder2.AddComponentParameter(45, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => Model.Description));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(46, "\n\n        ");
                __builder2.OpenElement(47, "div");
                __builder2.AddAttribute(48, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(49, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Rate (Price INR)</label>\n            ");
                // Only Price carries required; the helper that builds it takes an extra parameter
                // pair for that attribute.
                global::__Blazor.LorvaNo.SharedUI.Pages.Admin.AddProduct.TypeInference.CreateInputNumber_0<decimal>(__builder2, 50, 51, 
                         true
                , 52, "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;", 53, 
                                                                                                                                                                                                                                           Model.Price
                , 54, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.Price = __value, Model.Price)), 55, () => Model.Price);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(56, "\n\n        ");
                __builder2.OpenElement(57, "div");
                __builder2.AddAttribute(58, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(59, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Discount Amount (INR)</label>\n            ");
                // Discount, commission and coin discount are optional; leaving one untouched keeps
                // whatever value the Product already holds.
                global::__Blazor.LorvaNo.SharedUI.Pages.Admin.AddProduct.TypeInference.CreateInputNumber_1<decimal>(__builder2, 60, 61, "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;", 62, 
                                                                                                                                                                                             Model.DiscountAmount
                , 63, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.DiscountAmount = __value, Model.DiscountAmount)), 64, () => Model.DiscountAmount);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(65, "\n\n        ");
                __builder2.OpenElement(66, "div");
                __builder2.AddAttribute(67, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(68, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Commission (INR)</label>\n            ");
                global::__Blazor.LorvaNo.SharedUI.Pages.Admin.AddProduct.TypeInference.CreateInputNumber_2<decimal>(__builder2, 69, 70, "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;", 71, 
                                                                                                                                                                                             Model.Commission
                , 72, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.Commission = __value, Model.Commission)), 73, () => Model.Commission);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(74, "\n\n        ");
                __builder2.OpenElement(75, "div");
                __builder2.AddAttribute(76, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(77, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Coin Discount</label>\n            ");
                global::__Blazor.LorvaNo.SharedUI.Pages.Admin.AddProduct.TypeInference.CreateInputNumber_3<decimal>(__builder2, 78, 79, "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;", 80, 
                                                                                                                                                                                                 Model.CoinDiscount
                , 81, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.CoinDiscount = __value, Model.CoinDiscount)), 82, () => Model.CoinDiscount);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(83, "\n\n        ");
                __builder2.OpenElement(84, "div");
                __builder2.AddAttribute(85, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(86, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Product Image</label>\n            ");
                // Picking a file starts the upload at once, before submit; the stored URL, not the
                // file, is what the form later saves.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputFile>(87);
                __builder2.AddComponentParameter(88, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, 
                                                 HandleImageUpload
                ));
                __builder2.AddComponentParameter(89, "style", "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;");
                __builder2.AddComponentParameter(90, "accept", "image/*");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(91, "\n            ");
                // This hidden, bound field lets an ImageUrl set by the upload handler travel back
                // with a form post instead of being lost.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(92);
                __builder2.AddComponentParameter(93, "type", "hidden");
                __builder2.AddComponentParameter(94, "Value", (
                                                                             Model.ImageUrl
                ));
                __builder2.AddComponentParameter(95, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.ImageUrl = __value, Model.ImageUrl)));
                __builder2.AddComponentParameter(96, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => Model.ImageUrl));
                __builder2.CloseComponent();
                 // The preview appears only after an upload has stored a URL.
                 if (!string.IsNullOrEmpty(Model.ImageUrl))
                {
                    __builder2.OpenElement(97, "div");
                    __builder2.AddAttribute(98, "style", "margin-top: 0.5rem;");
                    __builder2.OpenElement(99, "img");
                    __builder2.AddAttribute(100, "src", 
                         ApiService.FormatImageUrl(Model.ImageUrl)
                    );
                    __builder2.AddAttribute(101, "style", "height: 60px; border-radius: 8px;");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(102, "\n\n        ");
                __builder2.OpenElement(103, "div");
                __builder2.AddAttribute(104, "style", "margin-bottom: 1rem;");
                __builder2.AddMarkupContent(105, "<label style=\"display: block; margin-bottom: 0.5rem; color: var(--text-muted);\">Executable File (MSI/APK/EXE)</label>\n            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputFile>(106);
                __builder2.AddComponentParameter(107, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, 
                                                 HandleExecutableUpload
                ));
                __builder2.AddComponentParameter(108, "style", "width: 100%; padding: 0.75rem; border-radius: 8px; background: rgba(0,0,0,0.2); border: 1px solid rgba(255,255,255,0.1); color: white; box-sizing: border-box;");
                __builder2.AddComponentParameter(109, "accept", ".exe,.msi,.apk,.zip");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(110, "\n            ");
                // This is a plain hidden input rather than a bound component, so its name must
                // match the binding path of Model.FileUrl by hand. Renaming Model or FileUrl
                // without changing this string drops the value on post.
                __builder2.OpenElement(111, "input");
                __builder2.AddAttribute(112, "type", "hidden");
                __builder2.AddAttribute(113, "name", "Model.FileUrl");
                __builder2.AddAttribute(114, "value", 
                                                 Model.FileUrl
                );
                __builder2.CloseElement();
                 if (!string.IsNullOrEmpty(Model.FileUrl))
                {
                    __builder2.OpenElement(115, "div");
                    __builder2.AddAttribute(116, "style", "margin-top: 0.5rem; font-size: 0.85rem; color: #10b981;");
                    __builder2.AddMarkupContent(117, "\n                    File uploaded: ");
                    // Shows only the last path segment: "/Uploads/<folder>/setup.msi" displays as
                    // "setup.msi". A URL ending in '/' shows nothing.
                    __builder2.AddContent(118, 
                                                        Model.FileUrl.Split('/').Last()
                    );
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(119, "\n\n        ");
                __builder2.OpenElement(120, "div");
                __builder2.AddAttribute(121, "style", "margin-bottom: 2rem; display: flex; align-items: center; gap: 0.5rem;");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(122);
                __builder2.AddComponentParameter(123, "id", "isMobile");
                __builder2.AddComponentParameter(124, "Value", (
                                                  Model.IsMobileApp
                ));
                __builder2.AddComponentParameter(125, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Model.IsMobileApp = __value, Model.IsMobileApp)));
                __builder2.AddComponentParameter(126, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => Model.IsMobileApp));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(127, "\n            ");
                __builder2.AddMarkupContent(128, "<label for=\"isMobile\" style=\"color: var(--text-muted);\">This is a Mobile App (Uncheck for Desktop)</label>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(129, "\n\n        ");
                __builder2.OpenElement(130, "button");
                __builder2.AddAttribute(131, "type", "submit");
                __builder2.AddAttribute(132, "class", "btn btn-primary");
                __builder2.AddAttribute(133, "style", "width: 100%;");
                // Blocks saving while either upload is in flight, since the URL it would save is
                // not set until the copy finishes.
                __builder2.AddAttribute(134, "disabled", 
                                         _isUploading || _isFileUploading
                );
                 // The button text follows the same two flags as disabled.
                 if (_isUploading || _isFileUploading)
                {
                    __builder2.AddMarkupContent(135, "<span>Uploading...</span>");
                }
                else
                {
                    __builder2.AddMarkupContent(136, "<span>Save Application</span>");
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(137, "\n        ");
                __builder2.AddMarkupContent(138, "<a href=\"/admin/products\" class=\"btn\" style=\"width: 100%; margin-top: 0.5rem; display: block; text-align: center; border: 1px solid rgba(255,255,255,0.1);\">Cancel</a>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
            
    /// <summary>
    /// Stores an executable and sets Model.FileUrl. Under MAUI the file goes to the API; otherwise
    /// it is written below the web root. Reads are capped at 52428800 bytes (50 × 1024 × 1024, 50
    /// MiB). A larger file makes the read stream throw, and the exception leaves the handler after
    /// the flag is reset.
    /// </summary>
    private async Task HandleExecutableUpload(InputFileChangeEventArgs e)
    {
        var file = e.File;
        // A change event with no file does nothing, not even a re-render.
        if(file != null)
        {
             _isFileUploading = true;
             // Re-render now so the button shows Uploading before the first await.
             StateHasChanged();
             try
             {
                 // Keeps only the final segment of the browser-supplied name: "dir/setup.exe"
                 // becomes "setup.exe".
                 var fileName = Path.GetFileName(file.Name);

                // MAUI has no web root to write into. An empty URL from the API leaves FileUrl as
                // it was, and the return still passes through finally.
                if (Environment.IsMaui)
                {
                    using var stream = file.OpenReadStream(52428800, CancellationToken.None);
                    var url = await ApiService.UploadProductFileAsync(stream, fileName);
                    if (!string.IsNullOrEmpty(url))
                        Model.FileUrl = url;
                    return;
                }

                var webRootPath = Environment.WebRootPath;

                // Each upload gets a folder of its own, so no other product's file of the same name
                // is replaced or truncated.
                var folder = Guid.NewGuid().ToString("N");
                var uploadPath = Path.Combine(webRootPath, "Uploads", folder);
                // CreateDirectory also makes the Uploads parent on first use.
                if (!Directory.Exists(uploadPath)) Directory.CreateDirectory(uploadPath);
                // null means an empty name or one that resolves outside the new folder; the
                // handler then ends without setting FileUrl.
                var path = ResolveUploadPath(uploadPath, fileName);
                if (path == null) return;
                using (var stream = new FileStream(path, FileMode.Create))
                using (var upload = file.OpenReadStream(52428800))
                {
                    // The URL is assigned only after CopyToAsync finishes, so a failed copy leaves
                    // FileUrl unchanged.
                    await upload.CopyToAsync(stream);
                    // This is the web-relative form of the saved path, e.g. "/Uploads/" + 32 hex
                    // digits + "/setup.exe", since "N" formats the Guid without hyphens.
                    Model.FileUrl = $"/Uploads/{folder}/{fileName}";
                }
             }
             finally
             {
                 // This runs on success, early return and exception alike, so the button cannot
                 // stay stuck on Uploading.
                 _isFileUploading = false;
                 StateHasChanged();
             }
        }
    }

    /// <summary>
    /// Same flow as the executable handler, but for the image: it has its own flag and a cap of
    /// 10485760 bytes (10 × 1024 × 1024, 10 MiB), and it sets Model.ImageUrl.
    /// </summary>
    private async Task HandleImageUpload(InputFileChangeEventArgs e)
    {
        var file = e.File;
        if(file != null)
        {
            _isUploading = true;
            StateHasChanged();
            try
            {
                var fileName = Path.GetFileName(file.Name);

                if (Environment.IsMaui)
                {
                    using var stream = file.OpenReadStream(10485760, CancellationToken.None);
                    var url = await ApiService.UploadProductFileAsync(stream, fileName);
                    if (!string.IsNullOrEmpty(url))
                        Model.ImageUrl = url;
                    return;
                }

                var webRootPath = Environment.WebRootPath;

                // Same rule as above: one fresh folder per upload, so equal file names do not
                // collide.
                var folder = Guid.NewGuid().ToString("N");
                var uploadPath = Path.Combine(webRootPath, "Uploads", folder);
                if (!Directory.Exists(uploadPath)) Directory.CreateDirectory(uploadPath);
                var path = ResolveUploadPath(uploadPath, fileName);
                if (path == null) return;
                using (var stream = new FileStream(path, FileMode.Create))
                using (var upload = file.OpenReadStream(10485760))
                {
                    await upload.CopyToAsync(stream);
                    Model.ImageUrl = $"/Uploads/{folder}/{fileName}";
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
    /// Returns the full path for fileName inside uploadPath. Returns null when the name is null or
    /// empty, or when the combined path resolves outside uploadPath.
    /// </summary>
    private static string ResolveUploadPath(string uploadPath, string fileName)
    {
        if (string.IsNullOrEmpty(fileName)) return null;
        var root = Path.GetFullPath(uploadPath);
        // Compare against root plus a separator so a sibling folder that merely shares the prefix
        // fails: with root "/w/Uploads/ab", "/w/Uploads/abc/x" must not pass.
        var prefix = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
        // GetFullPath collapses "." and ".." segments, and Combine drops root entirely when
        // fileName is rooted; both cases fall to the prefix test.
        var full = Path.GetFullPath(Path.Combine(root, fileName));
        return full.StartsWith(prefix, StringComparison.Ordinal) ? full : null;
    }

    private async Task SaveProduct()
    {
        // Creation time is stamped in UTC at save, overriding anything bound from the form;
        // IsActive is forced true the same way.
        Model.CreatedAt = DateTime.UtcNow;
        Model.IsActive = true;

        // Navigation happens only after the add completes; if AddAsync throws, the admin stays on
        // the form.
        await ProductRepo.AddAsync(Model);
        NavigationManager.NavigateTo("/admin/products");
    }

        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ApiService ApiService { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private LorvaNo.SharedUI.Services.IAppEnvironment Environment { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager NavigationManager { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private LorvaNo.Application.Interfaces.IProductRepository ProductRepo { get; set; }
        /// <summary>
        /// Starts as an empty Product so the first render has a model; on a matching form post it
        /// is filled from the posted fields.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.SupplyParameterFromForm] public LorvaNo.Domain.Entities.Product Model { get; set; } = new LorvaNo.Domain.Entities.Product();
    }
}
namespace __Blazor.LorvaNo.SharedUI.Pages.Admin.AddProduct
{
    #line hidden
    /// <summary>
    /// These build InputNumber&lt;TValue&gt;; each argument is preceded by the sequence number it
    /// is added under.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// This variant adds the required attribute and is used only for Price.
        /// </summary>
        public static void CreateInputNumber_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Object __arg0, int __seq1, global::System.String __arg1, int __seq2, global::System.Decimal __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<global::System.Decimal> __arg3, int __seq4, global::System.Linq.Expressions.Expression<global::System.Func<global::System.Decimal>> __arg4)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputNumber<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "required", __arg0);
        __builder.AddComponentParameter(__seq1, "style", __arg1);
        __builder.AddComponentParameter(__seq2, "Value", __arg2);
        __builder.AddComponentParameter(__seq3, "ValueChanged", __arg3);
        __builder.AddComponentParameter(__seq4, "ValueExpression", __arg4);
        __builder.CloseComponent();
        }
        public static void CreateInputNumber_1<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Decimal __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<global::System.Decimal> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<global::System.Decimal>> __arg3)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputNumber<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "style", __arg0);
        __builder.AddComponentParameter(__seq1, "Value", __arg1);
        __builder.AddComponentParameter(__seq2, "ValueChanged", __arg2);
        __builder.AddComponentParameter(__seq3, "ValueExpression", __arg3);
        __builder.CloseComponent();
        }
        public static void CreateInputNumber_2<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Decimal __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<global::System.Decimal> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<global::System.Decimal>> __arg3)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputNumber<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "style", __arg0);
        __builder.AddComponentParameter(__seq1, "Value", __arg1);
        __builder.AddComponentParameter(__seq2, "ValueChanged", __arg2);
        __builder.AddComponentParameter(__seq3, "ValueExpression", __arg3);
        __builder.CloseComponent();
        }
        public static void CreateInputNumber_3<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Decimal __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<global::System.Decimal> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<global::System.Decimal>> __arg3)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputNumber<TValue>>(seq);
        __builder.AddComponentParameter(__seq0, "style", __arg0);
        __builder.AddComponentParameter(__seq1, "Value", __arg1);
        __builder.AddComponentParameter(__seq2, "ValueChanged", __arg2);
        __builder.AddComponentParameter(__seq3, "ValueExpression", __arg3);
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
