/*
 * Serves an Admin-only Blazor page at /admin/geo. The page is built by hand in BuildRenderTree and
 * has three tabs: a States list with an edit panel, a District import from Excel, and an Assembly
 * Constituency import from Excel. States are loaded once at start, sorted by name, and the
 * district import matches state names against that in-memory list, while the constituency import
 * fetches every district from its repository on each run. An import is two steps: picking a file
 * only stores it and clears the old preview, and the Upload button then buffers the file, parses
 * its first sheet with ExcelDataReader, inserts each valid row and builds a per-row status
 * preview. The shared _busy flag and the Alert banner tie the save and import actions to the UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ExcelDataReader;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Pages.Admin
{
    /// <summary>
    /// Only users in the Admin role reach this route, and it renders inside AdminLayout.
    /// </summary>
    [Authorize(Roles = "Admin")]
    [Microsoft.AspNetCore.Components.Layout(typeof(LorvaNo.SharedUI.Layout.AdminLayout))]
    [Route("/admin/geo")]
    public class GeoManage : ComponentBase
    {
        // ── Styles ────────────────────────────────────────────────────────────────
        private const string Th = "padding:.65rem .9rem;text-align:left;color:var(--text-muted);font-size:.76rem;text-transform:uppercase;letter-spacing:.7px;font-weight:600;";
        /// <summary>
        /// Base cell padding; callers append extra declarations such as a colour after it.
        /// </summary>
        private const string Td = "padding:.6rem .9rem;";
        private const string Lbl = "display:block;font-size:.78rem;color:var(--text-muted);text-transform:uppercase;letter-spacing:.7px;margin-bottom:.35rem;";
        private const string Inp = "width:100%;padding:.5rem .75rem;border-radius:8px;background:rgba(0,0,0,.25);border:1px solid rgba(255,255,255,.15);color:white;box-sizing:border-box;";
        private const string PrimaryBtn = "padding:.5rem 1.3rem;background:linear-gradient(135deg,#3b82f6,#6366f1);border:none;color:white;border-radius:8px;font-weight:700;cursor:pointer;";

        // ── Inject ────────────────────────────────────────────────────────────────
        [Inject] private IRepository<AssemblyConstituency> ACRepo { get; set; } = null!;
        [Inject] private IRepository<District> DistrictRepo { get; set; } = null!;
        [Inject] private IRepository<State> StateRepo { get; set; } = null!;

        // ── State ─────────────────────────────────────────────────────────────────
        private int _tab = 0;
        /// <summary>
        /// Stays true until OnInitializedAsync finishes, whether the load succeeds or throws.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Shared by SaveState and both imports: while true, Save and Upload are disabled and their
        /// captions change; each action clears it in finally.
        /// </summary>
        private bool _busy = false;
        /// <summary>
        /// An empty string hides the banner; _alertOk picks green (true) or red (false) styling.
        /// </summary>
        private string _alert = string.Empty;
        private bool _alertOk = false;

        /// <summary>
        /// Sorted by name at load and also used as the lookup table for district import, so a state
        /// only matches if it was present when the page loaded.
        /// </summary>
        private List<State> _states = new();
        /// <summary>
        /// Holds a copy made by SelectState, not a list entry, so typing leaves the table untouched
        /// until a save succeeds.
        /// </summary>
        private State? _editState;

        // District upload
        private IBrowserFile? _distFile;
        /// <summary>
        /// Filled only after ProcessDistricts completes its loop; an empty list hides the preview
        /// table.
        /// </summary>
        private List<DistrictRow> _distPreview = new();

        // AC upload
        private IBrowserFile? _acFile;
        private List<ACRow> _acPreview = new();

        // ── Rendering ─────────────────────────────────────────────────────────────
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title through the PageTitle component.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Geo Management - Admin")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "animate-fade-in");
            builder.AddAttribute(5, "style", "max-width:1050px;");
            builder.AddMarkupContent(6,
                "<div style=\"margin-bottom:1.75rem;\"><h2 style=\"margin-bottom:.3rem;\">🗺️ Geo Management</h2>" +
                "<p style=\"color:var(--text-muted,#9ca3af);margin:0;\">Manage States, Districts &amp; Assembly Constituencies</p></div>");

            // ── Tabs ──
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display:flex;gap:.5rem;margin-bottom:1.5rem;border-bottom:1px solid rgba(255,255,255,.1);padding-bottom:0;");
            // Each tuple pairs a caption with the _tab value that its button selects.
            foreach (var (label, idx) in new[] { ("States", 0), ("Upload Districts", 1), ("Upload Constituencies", 2) })
            {
                // The click lambda captures tabIdx, so each button sets its own index, and the
                // EventCallback re-renders the component after the handler runs.
                var tabIdx = idx;
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _tab = tabIdx));
                // The active tab (where _tab equals tabIdx) gets a blue underline, blue text and
                // bold weight; the others stay muted.
                builder.AddAttribute(11, "style",
                    $"padding:.6rem 1.25rem;border:none;border-bottom:2px solid {(_tab == tabIdx ? "#3b82f6" : "transparent")};" +
                    $"background:transparent;color:{(_tab == tabIdx ? "#60a5fa" : "var(--text-muted)")};" +
                    $"font-weight:{(_tab == tabIdx ? "700" : "400")};cursor:pointer;font-size:.92rem;transition:color .2s;");
                builder.AddContent(12, label);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The banner appears above every tab while a message is set, and switching tabs does
            // not clear it.
            if (!string.IsNullOrEmpty(_alert))
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "style",
                    "padding:.75rem 1rem;border-radius:8px;margin-bottom:1rem;" +
                    $"background:{(_alertOk ? "rgba(16,185,129,.12)" : "rgba(239,68,68,.12)")};" +
                    $"color:{(_alertOk ? "#10b981" : "#ef4444")};" +
                    $"border:1px solid {(_alertOk ? "rgba(16,185,129,.3)" : "rgba(239,68,68,.3)")};");
                builder.AddContent(15, _alert);
                builder.CloseElement();
            }

            // ── Tab 0: States ──
            if (_tab == 0)
            {
                // Each region gives its helper a separate sequence-number scope, so
                // RenderStatesTab and RenderUploadTab can number from 0 without clashing with the
                // numbers used here.
                builder.OpenRegion(16);
                RenderStatesTab(builder);
                builder.CloseRegion();
            }

            // ── Tab 1: Districts ──
            if (_tab == 1)
            {
                builder.OpenRegion(17);
                // The district tab supplies its column captions, handlers and file flag, and
                // projects DistrictRow into the generic (Sl, Parent, Name, Status) tuple that the
                // helper renders.
                RenderUploadTab(builder, "Upload Districts from Excel", "State Name", "District Name",
                    OnDistrictFileChanged, ProcessDistricts, _distFile != null,
                    _distPreview.Select(r => (r.Sl, r.StateName, r.Name, r.Status)).ToList());
                builder.CloseRegion();
            }

            // ── Tab 2: Assembly Constituencies ──
            if (_tab == 2)
            {
                builder.OpenRegion(18);
                // Same helper as the district tab, with constituency captions, handlers and ACRow
                // mapped into the same tuple shape.
                RenderUploadTab(builder, "Upload Assembly Constituencies from Excel", "District Name", "Constituency Name",
                    OnACFileChanged, ProcessACs, _acFile != null,
                    _acPreview.Select(r => (r.Sl, r.DistrictName, r.Name, r.Status)).ToList());
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Renders a two-column grid with the state table on the left and the edit panel on the
        /// right.
        /// </summary>
        private void RenderStatesTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display:grid;grid-template-columns:1fr 1fr;gap:1.5rem;align-items:start;");

            // List
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "background:rgba(255,255,255,.04);border:1px solid rgba(255,255,255,.1);border-radius:14px;padding:1.25rem;");
            builder.AddMarkupContent(4, "<h3 style=\"margin:0 0 1rem;font-size:.95rem;\">States</h3>");
            // Shows "Loading…" first, then "No states found." for an empty list (also the case
            // after a failed load), otherwise the table.
            if (_isLoading)
            {
                builder.AddMarkupContent(5, "<p style=\"color:var(--text-muted);\">Loading…</p>");
            }
            else if (!_states.Any())
            {
                builder.AddMarkupContent(6, "<p style=\"color:var(--text-muted);\">No states found.</p>");
            }
            else
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "style", "overflow-y:auto;max-height:450px;");
                builder.OpenElement(9, "table");
                builder.AddAttribute(10, "style", "width:100%;border-collapse:collapse;font-size:.88rem;");
                builder.OpenRegion(11);
                // The fourth header is an empty string, so RenderHeadRow emits a blank th above
                // the Edit buttons.
                RenderHeadRow(builder, "rgba(255,255,255,.05)", "Id", "Name", "YouTube ID", "");
                builder.CloseRegion();
                builder.OpenElement(12, "tbody");
                foreach (var s in _states)
                {
                    builder.OpenElement(13, "tr");
                    builder.AddAttribute(14, "style", "border-bottom:1px solid rgba(255,255,255,.05);");
                    // Row hover is done with inline browser script attributes, so it causes no
                    // server round trip or re-render.
                    builder.AddAttribute(15, "onmouseover", "this.style.background='rgba(255,255,255,.03)'");
                    builder.AddAttribute(16, "onmouseout", "this.style.background='transparent'");

                    builder.OpenElement(17, "td");
                    builder.AddAttribute(18, "style", Td + ";color:var(--text-muted);");
                    builder.AddContent(19, s.Id);
                    builder.CloseElement();

                    builder.OpenElement(20, "td");
                    builder.AddAttribute(21, "style", Td);
                    builder.AddContent(22, s.Name);
                    builder.CloseElement();

                    builder.OpenElement(23, "td");
                    builder.AddAttribute(24, "style", Td + ";color:#60a5fa;font-family:monospace;");
                    // A null video code is shown as a dash.
                    builder.AddContent(25, s.YoutubeVideoCode ?? "—");
                    builder.CloseElement();

                    builder.OpenElement(26, "td");
                    builder.AddAttribute(27, "style", Td);
                    builder.OpenElement(28, "button");
                    // Passes the row's State to SelectState, which copies it before editing.
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectState(s)));
                    builder.AddAttribute(30, "style", "padding:.25rem .65rem;background:rgba(59,130,246,.15);border:1px solid rgba(59,130,246,.3);color:#60a5fa;border-radius:6px;font-size:.78rem;cursor:pointer;");
                    builder.AddContent(31, "Edit");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Edit panel
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "style", "background:rgba(255,255,255,.04);border:1px solid rgba(255,255,255,.1);border-radius:14px;padding:1.25rem;");
            builder.OpenElement(34, "h3");
            builder.AddAttribute(35, "style", "margin:0 0 1rem;font-size:.95rem;");
            // The heading shows the copy's Name, so it follows the name input after each change
            // event.
            builder.AddContent(36, _editState == null ? "Select a state to edit" : $"Editing: {_editState.Name}");
            builder.CloseElement();

            if (_editState != null)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "style", "display:flex;flex-direction:column;gap:1rem;");

                builder.OpenElement(39, "div");
                builder.OpenElement(40, "label");
                builder.AddAttribute(41, "style", Lbl);
                builder.AddContent(42, "State Name");
                builder.CloseElement();
                builder.OpenElement(43, "input");
                builder.AddAttribute(44, "type", "text");
                builder.AddAttribute(45, "style", Inp);
                // This is a hand-written two-way binding: the value comes from the copy and the
                // change binder writes the typed text back into _editState.Name.
                builder.AddAttribute(46, "value", BindConverter.FormatValue(_editState.Name));
                builder.AddAttribute(47, "onchange", EventCallback.Factory.CreateBinder(this, (string v) => _editState!.Name = v, _editState.Name));
                // Tells the renderer that the browser may change value itself, so the diff keeps
                // the attribute in step with what the user typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(48, "div");
                builder.OpenElement(49, "label");
                builder.AddAttribute(50, "style", Lbl);
                builder.AddContent(51, "YouTube Video ID");
                builder.CloseElement();
                builder.OpenElement(52, "input");
                builder.AddAttribute(53, "type", "text");
                builder.AddAttribute(54, "placeholder", "e.g. dQw4w9WgXcQ");
                builder.AddAttribute(55, "style", Inp);
                builder.AddAttribute(56, "value", BindConverter.FormatValue(_editState.YoutubeVideoCode));
                builder.AddAttribute(57, "onchange", EventCallback.Factory.CreateBinder(this, (string v) => _editState!.YoutubeVideoCode = v, _editState.YoutubeVideoCode));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                // The embed preview appears only for a non-blank code, which is appended directly
                // to the YouTube embed URL.
                if (!string.IsNullOrWhiteSpace(_editState.YoutubeVideoCode))
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "style", "margin-top:.6rem;border-radius:8px;overflow:hidden;");
                    builder.OpenElement(60, "iframe");
                    builder.AddAttribute(61, "width", "100%");
                    builder.AddAttribute(62, "height", "180");
                    builder.AddAttribute(63, "src", "https://www.youtube.com/embed/" + _editState.YoutubeVideoCode);
                    builder.AddAttribute(64, "frameborder", "0");
                    builder.AddAttribute(65, "allowfullscreen");
                    builder.AddAttribute(66, "style", "display:block;");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "style", "display:flex;gap:.75rem;");
                builder.OpenElement(69, "button");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveState));
                // Disabled while a save or import is running, which blocks a second concurrent
                // UpdateAsync.
                builder.AddAttribute(71, "disabled", _busy);
                builder.AddAttribute(72, "style", PrimaryBtn);
                builder.AddContent(73, _busy ? "Saving…" : "💾 Save");
                builder.CloseElement();
                builder.OpenElement(74, "button");
                // Cancel just drops the copy; because edits never touched the list entry, nothing
                // needs undoing.
                builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editState = null));
                builder.AddAttribute(76, "style", "padding:.5rem 1rem;background:rgba(255,255,255,.07);border:1px solid rgba(255,255,255,.12);color:var(--text-main);border-radius:8px;cursor:pointer;");
                builder.AddContent(77, "Cancel");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Shared by both import tabs. The caller supplies the captions, the file and process
        /// handlers, whether a file is selected, and the preview rows already mapped to tuples.
        /// </summary>
        private void RenderUploadTab(RenderTreeBuilder builder, string title, string parentColumn, string nameColumn,
            Action<InputFileChangeEventArgs> onFileChanged, Func<Task> process, bool hasFile,
            List<(string Sl, string Parent, string Name, string Status)> preview)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "background:rgba(255,255,255,.04);border:1px solid rgba(255,255,255,.1);border-radius:14px;padding:1.5rem;");
            // Title and column captions are inserted as raw markup; the callers pass only fixed
            // literals.
            builder.AddMarkupContent(2, $"<h3 style=\"margin:0 0 .5rem;font-size:.95rem;\">{title}</h3>");
            builder.AddMarkupContent(3,
                "<p style=\"color:var(--text-muted);font-size:.85rem;margin:0 0 1.25rem;\">" +
                $"Excel must have 3 columns: <strong>SL</strong> &nbsp;|&nbsp; <strong>{parentColumn}</strong> &nbsp;|&nbsp; <strong>{nameColumn}</strong> " +
                "(header row is skipped automatically)</p>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "display:flex;align-items:center;gap:1rem;margin-bottom:1rem;flex-wrap:wrap;");
            builder.OpenComponent<InputFile>(6);
            // The picker only passes the selected file to the handler; importing waits for the
            // separate Upload button.
            builder.AddComponentParameter(7, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, onFileChanged));
            builder.AddComponentParameter(8, "accept", ".xlsx,.xls");
            builder.AddComponentParameter(9, "style", "color:white;font-size:.88rem;");
            builder.CloseComponent();
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, process));
            // Stays disabled until a file is chosen, and also while _busy is set.
            builder.AddAttribute(12, "disabled", !hasFile || _busy);
            builder.AddAttribute(13, "style", PrimaryBtn);
            builder.AddContent(14, _busy ? "Processing…" : "⬆️ Upload & Import");
            builder.CloseElement();
            builder.CloseElement();

            // The preview block renders only when the last import produced at least one row.
            if (preview.Any())
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "style", "margin-top:1rem;");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "style", "font-size:.85rem;color:var(--text-muted);margin-bottom:.5rem;");
                builder.AddContent(19, $"Preview — {preview.Count} row(s) parsed");
                builder.CloseElement();

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style", "overflow-x:auto;border-radius:10px;border:1px solid rgba(255,255,255,.08);max-height:360px;overflow-y:auto;");
                builder.OpenElement(22, "table");
                builder.AddAttribute(23, "style", "width:100%;border-collapse:collapse;font-size:.85rem;");
                builder.OpenRegion(24);
                RenderHeadRow(builder, "rgba(255,255,255,.06)", "SL", parentColumn, nameColumn, "Status");
                builder.CloseRegion();
                builder.OpenElement(25, "tbody");
                foreach (var r in preview)
                {
                    builder.OpenElement(26, "tr");
                    builder.AddAttribute(27, "style", "border-bottom:1px solid rgba(255,255,255,.05);");
                    // The serial, parent and name cells share plain styling; the status cell
                    // follows with its own colour.
                    foreach (var cell in new[] { r.Sl, r.Parent, r.Name })
                    {
                        builder.OpenElement(28, "td");
                        builder.AddAttribute(29, "style", Td);
                        builder.AddContent(30, cell);
                        builder.CloseElement();
                    }
                    builder.OpenElement(31, "td");
                    builder.AddAttribute(32, "style", Td + ";color:" + StatusColor(r.Status) + ";");
                    builder.AddContent(33, r.Status);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Emits a thead with one th per column, all using the Th style and the given row
        /// background.
        /// </summary>
        private static void RenderHeadRow(RenderTreeBuilder builder, string background, params string[] columns)
        {
            builder.OpenElement(0, "thead");
            builder.OpenElement(1, "tr");
            builder.AddAttribute(2, "style", $"background:{background};");
            foreach (var column in columns)
            {
                builder.OpenElement(3, "th");
                builder.AddAttribute(4, "style", Th);
                // An empty caption still produces a th, only without text, which keeps the column
                // count aligned with the body rows.
                if (column.Length > 0) builder.AddContent(5, column);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// "OK" is green, any status starting with "Skip" is amber (for example "Skip (state not
        /// found)"), and anything else is red.
        /// </summary>
        private static string StatusColor(string status) =>
            status == "OK" ? "#10b981" : status.StartsWith("Skip") ? "#f59e0b" : "#f87171";

        // ── Data load ─────────────────────────────────────────────────────────────
        protected override async Task OnInitializedAsync()
        {
            // A failed load shows a red banner, and finally still clears _isLoading so the tab
            // leaves its loading state.
            try
            {
                var all = await StateRepo.GetAllAsync();
                _states = all.OrderBy(s => s.Name).ToList();
            }
            catch (Exception ex) { Alert($"Load error: {ex.Message}", false); }
            finally { _isLoading = false; }
        }

        // ── State editing ─────────────────────────────────────────────────────────
        private void SelectState(State s)
        {
            // Copies only Id, Name and YoutubeVideoCode into a fresh State, so the bound inputs
            // edit the copy, not the list entry. It also clears any banner.
            _editState = new State { Id = s.Id, Name = s.Name, YoutubeVideoCode = s.YoutubeVideoCode };
            _alert = string.Empty;
        }

        /// <summary>
        /// Sends the edited copy to the repository, then swaps it into _states by Id. The list is
        /// not re-sorted, so a renamed state keeps its position. On failure the copy is kept so the
        /// user can retry.
        /// </summary>
        private async Task SaveState()
        {
            if (_editState == null) return;
            _busy = true;
            try
            {
                await StateRepo.UpdateAsync(_editState);
                var idx = _states.FindIndex(s => s.Id == _editState.Id);
                if (idx >= 0) _states[idx] = _editState;
                // Clearing _editState after the banner returns the panel to "Select a state to
                // edit".
                Alert("State updated successfully.", true);
                _editState = null;
            }
            catch (Exception ex) { Alert($"Error: {ex.Message}", false); }
            finally { _busy = false; }
        }

        // ── District upload ───────────────────────────────────────────────────────
        private void OnDistrictFileChanged(InputFileChangeEventArgs e)
        {
            // Choosing a new file clears the old preview and banner but imports nothing yet.
            _distFile = e.File;
            _distPreview = new();
            _alert = string.Empty;
        }

        /// <summary>
        /// Runs the whole district import: buffer the file, parse the first sheet, validate each
        /// row, insert the valid ones, then publish the preview and a summary.
        /// </summary>
        private async Task ProcessDistricts()
        {
            if (_distFile == null) return;
            _busy = true;
            // Cleared before parsing, so a previous result disappears even if this run throws.
            _distPreview = new();

            try
            {
                // Registers the code-page encodings that ExcelDataReader needs for older .xls
                // files on .NET.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

                using var ms = new MemoryStream();
                // Reads at most 10 × 1024 × 1024 = 10,485,760 bytes; a larger file throws and ends
                // in the catch. Buffering gives the reader a complete, seekable stream.
                using (var upload = _distFile.OpenReadStream(10 * 1024 * 1024)) await upload.CopyToAsync(ms);
                // Rewinds to the start after the copy so the reader parses from byte 0.
                ms.Position = 0;
                using var reader = ExcelReaderFactory.CreateReader(ms);
                // UseHeaderRow consumes the first row as column names, which is why the page text
                // says the header row is skipped; table.Rows starts at the first data row.
                var ds = reader.AsDataSet(new ExcelDataSetConfiguration
                {
                    ConfigureDataTable = _ => new ExcelDataTableConfiguration { UseHeaderRow = true }
                });

                // Only the first worksheet is read; any other sheets are ignored.
                var table = ds.Tables[0];
                var rows = new List<DistrictRow>();
                int saved = 0, skipped = 0;

                foreach (System.Data.DataRow r in table.Rows)
                {
                    // Columns are read by position (0 = SL, 1 = state, 2 = district), not by
                    // header text. Cells are trimmed, and a null cell becomes "".
                    var sl = r[0]?.ToString()?.Trim() ?? "";
                    var stateName = r[1]?.ToString()?.Trim() ?? "";
                    var distName = r[2]?.ToString()?.Trim() ?? "";

                    // A row with a blank state or district is recorded as "Skip (empty)" and
                    // counted, with no insert.
                    if (string.IsNullOrEmpty(stateName) || string.IsNullOrEmpty(distName))
                    {
                        rows.Add(new DistrictRow(sl, stateName, distName, "Skip (empty)"));
                        skipped++;
                        continue;
                    }

                    // Matches case-insensitively against the states loaded at startup, so "kerala
                    // " after trimming matches "Kerala"; the first match wins.
                    var state = _states.FirstOrDefault(s =>
                        string.Equals(s.Name, stateName, StringComparison.OrdinalIgnoreCase));

                    if (state == null)
                    {
                        rows.Add(new DistrictRow(sl, stateName, distName, "Skip (state not found)"));
                        skipped++;
                        continue;
                    }

                    // Each valid row is inserted with its own awaited call, with no lookup for an
                    // existing district of that name. If a call throws, earlier rows stay saved,
                    // but the preview is not shown because it is assigned only after the loop.
                    await DistrictRepo.AddAsync(new District { Name = distName, StateId = state.Id });
                    rows.Add(new DistrictRow(sl, stateName, distName, "OK"));
                    saved++;
                }

                _distPreview = rows;
                // The banner is green only when saved > 0; for example, 0 saved and 3 skipped
                // shows red, despite the checkmark in the text.
                Alert($"✅ Districts imported: {saved} saved, {skipped} skipped.", saved > 0);
            }
            catch (Exception ex) { Alert($"Error: {ex.Message}", false); }
            finally { _busy = false; }
        }

        // ── AC upload ─────────────────────────────────────────────────────────────
        private void OnACFileChanged(InputFileChangeEventArgs e)
        {
            _acFile = e.File;
            _acPreview = new();
            _alert = string.Empty;
        }

        /// <summary>
        /// Mirrors ProcessDistricts for constituencies, except that parents come from a fresh read
        /// of all districts rather than from the page's state list.
        /// </summary>
        private async Task ProcessACs()
        {
            if (_acFile == null) return;
            _busy = true;
            _acPreview = new();

            try
            {
                // Load all districts; constituencies are matched by district name
                var allDistricts = (await DistrictRepo.GetAllAsync()).ToList();

                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

                using var ms = new MemoryStream();
                using (var upload = _acFile.OpenReadStream(10 * 1024 * 1024)) await upload.CopyToAsync(ms);
                ms.Position = 0;
                using var reader = ExcelReaderFactory.CreateReader(ms);
                var ds = reader.AsDataSet(new ExcelDataSetConfiguration
                {
                    ConfigureDataTable = _ => new ExcelDataTableConfiguration { UseHeaderRow = true }
                });

                var table = ds.Tables[0];
                var rows = new List<ACRow>();
                int saved = 0, skipped = 0;

                foreach (System.Data.DataRow r in table.Rows)
                {
                    var sl = r[0]?.ToString()?.Trim() ?? "";
                    var districtName = r[1]?.ToString()?.Trim() ?? "";
                    var acName = r[2]?.ToString()?.Trim() ?? "";

                    if (string.IsNullOrEmpty(districtName) || string.IsNullOrEmpty(acName))
                    {
                        rows.Add(new ACRow(sl, districtName, acName, "Skip (empty)"));
                        skipped++;
                        continue;
                    }

                    // Matches the district name case-insensitively across all states, and
                    // FirstOrDefault takes the first district with that name whatever its state.
                    var district = allDistricts.FirstOrDefault(d =>
                        string.Equals(d.Name, districtName, StringComparison.OrdinalIgnoreCase));

                    if (district == null)
                    {
                        rows.Add(new ACRow(sl, districtName, acName, "Skip (district not found)"));
                        skipped++;
                        continue;
                    }

                    // Inserted one row at a time, like districts, with no check for an existing
                    // constituency of that name.
                    await ACRepo.AddAsync(new AssemblyConstituency { Name = acName, DistrictId = district.Id });
                    rows.Add(new ACRow(sl, districtName, acName, "OK"));
                    saved++;
                }

                _acPreview = rows;
                Alert($"✅ Constituencies imported: {saved} saved, {skipped} skipped.", saved > 0);
            }
            catch (Exception ex) { Alert($"Error: {ex.Message}", false); }
            finally { _busy = false; }
        }

        /// <summary>
        /// Sets the text and its colour flag, then calls StateHasChanged so the banner shows at
        /// once, even from inside an async handler.
        /// </summary>
        private void Alert(string msg, bool ok) { _alert = msg; _alertOk = ok; StateHasChanged(); }

        /// <summary>
        /// A per-row import result for the preview; Sl stays text because it is only displayed,
        /// never parsed.
        /// </summary>
        private record DistrictRow(string Sl, string StateName, string Name, string Status);
        private record ACRow(string Sl, string DistrictName, string Name, string Status);
    }
}
