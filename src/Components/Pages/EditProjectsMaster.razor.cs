/*
 * Renders a routed Radzen edit form for one project record and saves the user's changes through
 * the project service. The record is fetched by the route Id when the component initialises and
 * held in a single field. Every input reads from that field and writes back into it through its
 * change callback. On submit the whole object is sent for update, and the dialog is closed with
 * the saved record as its result. Cancel closes the dialog with null. Small private helpers build
 * each piece of the UI as a RenderFragment, and BuildRenderTree nests them into fieldsets, rows,
 * columns and fields.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BriviTro.Data;
using BriviTro.Models;
using BriviTro.Models.AOL_Project;
using Task = System.Threading.Tasks.Task;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this page, and the int constraint means a non-numeric last
    /// segment does not match this route at all.
    /// </summary>
    [Authorize]
    [Route("/edit-projects-master/{Id:int}")]
    public class EditProjectsMaster : ComponentBase
    {
        /// <summary>
        /// Set to true when an update throws; a later successful submit does not reset it.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until OnInitializedAsync finishes loading. Every field binding reads and writes
        /// this one instance, so it carries all unsaved edits until FormSubmit sends it.
        /// </summary>
        protected BriviTro.Models.AOL_Project.ProjectsMaster projectsMaster;

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Runs once, after the injected services and the Id parameter are set. The first render
        /// may happen before the await completes, which is why the form's visibility depends on
        /// this field being non-null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            projectsMaster = await AOL_ProjectService.GetProjectsMasterById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Wired to the form's Submit event. It sends the edited object under the route Id rather
        /// than any key read from the object.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // If this throws, control skips the Close call below, so the dialog stays open
                // with the user's edits intact and can be submitted again.
                await AOL_ProjectService.UpdateProjectsMaster(Id, projectsMaster);
                // Passing the updated entity lets whoever opened the dialog tell a save apart from
                // a cancel, which closes with null.
                DialogService.Close(projectsMaster);
            }
            catch (Exception)
            {
                // Any exception type lands here, and the same fixed message is shown whatever the
                // cause.
                errorVisible = true;
                NotificationService.Notify(NotificationSeverity.Error, "Error", "Unable to update Project");
            }
        }

        List<string> projectTypes = new List<string>() { "New Project", "Enhancement", "Expansion", "Upgrade", "Replacement", "Maintenance", "Automation", "Compliance", "Research & Development", "Others" };
        List<string> priorities = new List<string>() { "Low", "Medium", "High", "Critical" };
        List<string> departments = new List<string>() { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Production", "Quality", "Utility", "Safety", "IT", "Others" };
        List<string> projectCategories = new List<string>() { "Capex", "Opex", "Infrastructure", "Process Improvement", "Compliance", "Automation", "Maintenance", "Others" };
        /// <summary>
        /// Closing with null is how a caller that awaits the dialog result recognises that nothing
        /// was saved.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds by hand the tree that Razor markup would produce. Sequence numbers only need to
        /// be unique and stable within each builder or lambda, which is why each nested fragment
        /// starts again at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit Project")));
            builder.CloseComponent();

            // The card wraps both the header row and the form, so all of the page's content shares
            // its padding and shadow.
            builder.OpenComponent<RadzenCard>(2);
            builder.AddAttribute(3, "Style", "padding:25px; border-radius:12px; box-shadow:0 4px 20px rgba(0,0,0,0.08)");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenRow>(0);
                card.AddAttribute(1, "AlignItems", AlignItems.Center);
                card.AddAttribute(2, "Style", "margin-bottom:20px");
                card.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(0);
                    header.AddAttribute(1, "SizeMD", (int?)6);
                    header.AddAttribute(2, "ChildContent", (RenderFragment)(heading =>
                    {
                        // Raw markup is emitted as-is, without encoding, so it must stay a literal
                        // string and never take user data.
                        heading.AddMarkupContent(0, "<h3 style=\"margin:0; font-weight:600\">Update Project</h3>\r\n            ");
                        heading.AddMarkupContent(1, "<small style=\"color:#6c757d\">Project Master Setup</small>");
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(3);
                    header.AddAttribute(4, "SizeMD", (int?)6);
                    header.AddAttribute(5, "Style", "text-align:right");
                    header.AddAttribute(6, "ChildContent", (RenderFragment)(badge =>
                    {
                        badge.OpenComponent<RadzenBadge>(0);
                        badge.AddAttribute(1, "Text", "UPDATE");
                        badge.AddAttribute(2, "Style", "background:#ffc107; color:black");
                        badge.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                // The form is typed to the entity so that its EditContext tracks this exact
                // object.
                card.OpenComponent<RadzenTemplateForm<BriviTro.Models.AOL_Project.ProjectsMaster>>(4);
                card.AddAttribute(5, "Data", projectsMaster);
                // While the record is loading, or if the lookup yields null, the form is hidden
                // instead of rendering inputs against a missing object.
                card.AddAttribute(6, "Visible", projectsMaster != null);
                // The Submit callback carries the model as its argument, but FormSubmit takes none
                // and reads the field directly, so the parameterless Func overload is used.
                card.AddAttribute(7, "Submit", EventCallback.Factory.Create<BriviTro.Models.AOL_Project.ProjectsMaster>(this, new Func<Task>(FormSubmit)));
                // This lambda runs on every render of the form. It rebuilds all field fragments
                // with the current values of projectsMaster, which keeps the displayed values in
                // step with the edits.
                card.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Column sizes in each row add up to 12 at medium width, 4 + 8 here and 4 + 4
                    // + 4 below, so every row fills one line. The Project ID box gets true for
                    // disabled: it shows the key but cannot be edited.
                    form.AddContent(0, RenderFieldset("Basic Information",
                        RenderRow(
                            RenderColumn(4, RenderFormField("Project ID", RenderTextBox(projectsMaster.ProjectId, value => projectsMaster.ProjectId = value, () => projectsMaster.ProjectId, true))),
                            RenderColumn(8, RenderFormField("Project Title", RenderTextArea(2, projectsMaster.ProjectTitle, value => projectsMaster.ProjectTitle = value, () => projectsMaster.ProjectTitle)))),
                        RenderRow(
                            RenderColumn(4, RenderFormField("Category", RenderTextBox(projectsMaster.ProjectCategory, value => projectsMaster.ProjectCategory = value, () => projectsMaster.ProjectCategory))),
                            RenderColumn(4, RenderFormField("Project Type", RenderTextBox(projectsMaster.ProjectType, value => projectsMaster.ProjectType = value, () => projectsMaster.ProjectType))),
                            RenderColumn(4, RenderFormField("Priority", RenderTextBox(projectsMaster.Priority, value => projectsMaster.Priority = value, () => projectsMaster.Priority))))));

                    form.AddContent(1, RenderFieldset("Location & Ownership",
                        RenderRow(
                            RenderColumn(4, RenderFormField("Location", RenderTextBox(projectsMaster.Location, value => projectsMaster.Location = value, () => projectsMaster.Location))),
                            RenderColumn(4, RenderFormField("Department", RenderTextBox(projectsMaster.RequestingDepartment, value => projectsMaster.RequestingDepartment = value, () => projectsMaster.RequestingDepartment))),
                            RenderColumn(4, RenderFormField("Project Owner", RenderTextBox(projectsMaster.ProjectOwner, value => projectsMaster.ProjectOwner = value, () => projectsMaster.ProjectOwner))))));

                    // Four date columns of 3 each again make 12 at medium width.
                    form.AddContent(2, RenderFieldset("Timeline",
                        RenderRow(
                            RenderColumn(3, RenderFormField("Baseline Start", RenderDatePicker(projectsMaster.BaselineStartDate, value => projectsMaster.BaselineStartDate = value, () => projectsMaster.BaselineStartDate))),
                            RenderColumn(3, RenderFormField("Baseline End", RenderDatePicker(projectsMaster.BaselineEndDate, value => projectsMaster.BaselineEndDate = value, () => projectsMaster.BaselineEndDate))),
                            RenderColumn(3, RenderFormField("Expected Start", RenderDatePicker(projectsMaster.ExpectedStartDate, value => projectsMaster.ExpectedStartDate = value, () => projectsMaster.ExpectedStartDate))),
                            RenderColumn(3, RenderFormField("Expected Completion", RenderDatePicker(projectsMaster.ExpectedCompletion, value => projectsMaster.ExpectedCompletion = value, () => projectsMaster.ExpectedCompletion))))));

                    // All three amounts use the same numeric helper, so they share one display
                    // format.
                    form.AddContent(3, RenderFieldset("Budget Details",
                        RenderRow(
                            RenderColumn(4, RenderFormField("Estimated Budget", RenderNumeric(projectsMaster.EstimatedBudget, value => projectsMaster.EstimatedBudget = value, () => projectsMaster.EstimatedBudget))),
                            RenderColumn(4, RenderFormField("Approved Budget", RenderNumeric(projectsMaster.ApprovedBudget, value => projectsMaster.ApprovedBudget = value, () => projectsMaster.ApprovedBudget))),
                            RenderColumn(4, RenderFormField("Actual Budget", RenderNumeric(projectsMaster.ActualBudget, value => projectsMaster.ActualBudget = value, () => projectsMaster.ActualBudget))))));

                    // Fields are passed straight to the fieldset without a row or column, so each
                    // one stacks at full width.
                    form.AddContent(4, RenderFieldset("Description & Risk",
                        RenderFormField("Description", RenderTextArea(3, projectsMaster.Description, value => projectsMaster.Description = value, () => projectsMaster.Description)),
                        RenderFormField("Justification", RenderTextArea(2, projectsMaster.Justification, value => projectsMaster.Justification = value, () => projectsMaster.Justification)),
                        RenderFormField("Risk Summary", RenderTextArea(2, projectsMaster.RiskSummary, value => projectsMaster.RiskSummary = value, () => projectsMaster.RiskSummary))));

                    // Buttons are placed inside the form so that the submit-type button triggers
                    // the form's Submit event.
                    form.OpenComponent<RadzenStack>(5);
                    form.AddAttribute(6, "Orientation", Orientation.Horizontal);
                    form.AddAttribute(7, "JustifyContent", JustifyContent.End);
                    form.AddAttribute(8, "Gap", "10");
                    form.AddAttribute(9, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(0);
                        buttons.AddAttribute(1, "Text", "Cancel");
                        buttons.AddAttribute(2, "ButtonStyle", ButtonStyle.Light);
                        // Cancel is a plain click handler, not a submit, so it closes the dialog
                        // without going through FormSubmit.
                        buttons.AddAttribute(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(CancelButtonClick)));
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(4);
                        buttons.AddAttribute(5, "Text", "Update Project");
                        buttons.AddAttribute(6, "Icon", "save");
                        buttons.AddAttribute(7, "ButtonStyle", ButtonStyle.Primary);
                        // With ButtonType.Submit and no Click handler, saving happens only through
                        // the form's Submit callback.
                        buttons.AddAttribute(8, "ButtonType", ButtonType.Submit);
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a deferred fragment; nothing is rendered until the framework invokes it. The
        /// params array lets callers pass any number of rows or fields, which are emitted in the
        /// order given.
        /// </summary>
        private RenderFragment RenderFieldset(string text, params RenderFragment[] content) => builder =>
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Style", "margin-bottom:20px");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldset =>
            {
                foreach (var part in content)
                {
                    fieldset.AddContent(0, part);
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// A Gap of "20" spaces the columns passed in, which are emitted in argument order.
        /// </summary>
        private RenderFragment RenderRow(params RenderFragment[] columns) => builder =>
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "Gap", "20");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
            {
                foreach (var column in columns)
                {
                    row.AddContent(0, column);
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Size 12 stacks every column at full width on narrow screens, and sizeMD takes over from
        /// medium width up. For example, sizeMD 4 gives three columns side by side.
        /// </summary>
        private RenderFragment RenderColumn(int sizeMD, RenderFragment content) => builder =>
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddAttribute(1, "Size", (int?)12);
            builder.AddAttribute(2, "SizeMD", (int?)sizeMD);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps one input with a floating label and stretches it to the column width.
        /// </summary>
        private RenderFragment RenderFormField(string text, RenderFragment content) => builder =>
        {
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Value, ValueChanged and ValueExpression together form two-way binding. The setter
        /// updates projectsMaster, and the expression tells the EditContext which field the input
        /// belongs to, for validation and modified tracking.
        /// </summary>
        private RenderFragment RenderTextBox(string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool disabled = false) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "width:100%");
            // Disabled is left off entirely when false, so the component keeps its own default.
            if (disabled)
            {
                builder.AddAttribute(2, "Disabled", true);
            }
            builder.AddAttribute(3, "Value", value);
            // Created with this as receiver, so after the setter runs the page re-renders and the
            // new value flows back in through Value.
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Same binding pattern as the text box. The row count only sets the initial visible
        /// height: 3 for Description and 2 for the other text areas.
        /// </summary>
        private RenderFragment RenderTextArea(int rows, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextArea>(0);
            builder.AddAttribute(1, "Rows", rows);
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Shows day before month. The format affects only display and parsing of typed input, and
        /// the bound value stays a nullable DateTime.
        /// </summary>
        private RenderFragment RenderDatePicker(DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(2, "Style", "width:100%");
            // The cast selects the object overload of AddAttribute, so a null date passes through
            // as null and the picker shows empty.
            builder.AddAttribute(3, "Value", (object)value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Null amounts are allowed and render as an empty box.
        /// </summary>
        private RenderFragment RenderNumeric(decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            // The rupee sign and grouping are for display only; the bound value stays a nullable
            // decimal.
            builder.AddAttribute(1, "Format", "₹#,##,##0");
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "Value", (object)value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
