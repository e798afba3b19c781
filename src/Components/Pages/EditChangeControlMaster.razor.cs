/*
 * Loads one change-control record by the route id, then loads its action plans by that record's
 * CCF number, and renders both as an editable form built with RenderTreeBuilder calls instead of
 * markup. The loaded record is the shared state: every field helper binds to one of its properties
 * through a value, a setter callback and a value expression, and some drop-down change handlers
 * stamp dates on it. The action-plan grid opens add and edit dialogs and a delete confirmation,
 * and each of these reloads the list from the service afterwards. Submitting stamps the
 * last-updated time, saves the record under the route id and returns to the list page; if the save
 * throws, the page stays open and shows an error notification.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BriviTro.Models.AOLCCF;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authorized users reach this page. The int route constraint means a URL whose last
    /// segment is not an integer does not match this route, so Id is always a parsed integer.
    /// </summary>
    [Authorize]
    [Route("/edit-change-control-master/{id:int}")]
    public class EditChangeControlMaster : ComponentBase
    {
        /// <summary>
        /// Shared inline styles. The helpers apply LabelStyle and SectionTitleStyle themselves,
        /// text areas always use FieldStyle, and CardStyle is passed per card by the callers.
        /// </summary>
        private const string LabelStyle = "font-weight: 300; font-size: 11px; margin-top: 10px";
        private const string SectionTitleStyle = "font-weight:600; margin-bottom:15px; color:#0332ff";
        private const string CardStyle = "padding:20px; margin-top:15px;";
        private const string FieldStyle = "width:100%; margin-top:10px";

        /// <summary>
        /// Action rows for the loaded record, fetched by CCF number. The list is null until
        /// initialization finishes and is replaced wholesale after every add, edit or delete.
        /// </summary>
        protected List<ChangeControlAction> actionPlans;

        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Data service behind every read and write on this page: loading the record and its
        /// actions, updating the record and deleting actions.
        /// </summary>
        [Inject]
        public AOLCCFService AOLCCFService { get; set; }

        /// <summary>
        /// Bound from the {id:int} route segment. It selects the record to load and is also the key
        /// passed to the update call on submit.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        protected bool errorVisible;
        /// <summary>
        /// The record being edited. It is null until OnInitializedAsync completes, which is why the
        /// form's Visible attribute is tied to it being non-null.
        /// </summary>
        protected ChangeControlMaster changeControlMaster;

        /// <summary>
        /// Drop-downs store the chosen string directly in the record, so the exact spellings in
        /// these lists are what gets saved and what any comparison must match, for example "1
        /// Months".
        /// </summary>
        private List<string> yesNo = new List<string>{ "Yes", "No" };
        private List<string> level = new List<string>{ "Major", "Minor" };
        private List<string> timeline = new List<string> { "1 Months", "2 Months", "3 Months" };

        private List<string> Categories = new List<string> { "Calibration", "PM", "R&M", "QMS", "Project", "Others" };
        /// <summary>
        /// reviewstatus feeds the department head, DQA and CFT review drop-downs. status feeds the
        /// workflow drop-down, where "Closed" is the value OnWorkflowStatusChanged reacts to.
        /// </summary>
        private List<string> reviewstatus = new List<string> { "Rejected", "Reviewed" };
        private List<string> WorkTypes = new List<string> { "Major", "Minor" };
        private List<string> cate = new List<string> { "Critical", "Major", "Minor" };
        private List<string> req = new List<string> { "Yes", "No" };
        private List<string> status = new List<string> { "Rejected", "Reviewed", "Closed" };

        /// <summary>
        /// The two loads must run in this order because the action query is keyed by the CCF
        /// number, which is known only once the master record has arrived. The component can render
        /// while these awaits are pending, with both fields still null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
           
            changeControlMaster = await AOLCCFService.GetChangeControlMasterById(Id);
            actionPlans = await AOLCCFService.GetActionsByCcfNumber(changeControlMaster.CcfNumber);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Opens the add dialog with the record's CCF number as its only parameter, so the new
        /// action is created against this record. A non-null dialog result is treated as a saved
        /// change and triggers a full reload of actionPlans; closing the dialog without a result
        /// leaves the list as it was.
        /// </summary>
        protected async Task AddActionClick()
        {
            var result = await DialogService.OpenAsync<AddChangeControlAction>("Add Action Plan",
              new Dictionary<string, object> { { "CcfNumber", changeControlMaster.CcfNumber } },
              new DialogOptions
              {
                  Width = "700px",
                  Height = "80%"
              });
            if (result != null)
            {
                actionPlans = await AOLCCFService.GetActionsByCcfNumber(changeControlMaster.CcfNumber);
            }
        }

        /// <summary>
        /// Row-select handler from the grid. It opens the edit dialog for the clicked action by its
        /// Id and, as with adding, reloads the whole list only when the dialog returns a non-null
        /// result.
        /// </summary>
        protected async Task OnRowSelect(ChangeControlAction action)
        {
            var result = await DialogService.OpenAsync<EditChangeControlAction>(
                "Edit Action Plan",
                new Dictionary<string, object> { { "Id", action.Id } },
                new DialogOptions
                {
                    Width = "700px",
                    Height = "80%"
                });
            if (result != null)
            {
                actionPlans = await AOLCCFService.GetActionsByCcfNumber(changeControlMaster.CcfNumber);
            }
        }

        /// <summary>
        /// Deletes one action after a Yes/No confirmation, then refetches the list instead of
        /// removing the row locally, so the grid shows what the store now holds.
        /// </summary>
        protected async Task DeleteAction(ChangeControlAction action)
        {
            var confirm = await DialogService.Confirm(
                "Are you sure you want to delete this action?",
                "Delete Confirmation",
                new ConfirmOptions
                {
                    OkButtonText = "Yes",
                    CancelButtonText = "No"
                });

            // Confirm yields a nullable bool. Comparing with true treats No and a dismissed dialog
            // (null) the same way, so only an explicit Yes deletes.
            if (confirm == true)
            {
                await AOLCCFService.DeleteChangeControlAction(action.Id);

                actionPlans = await AOLCCFService.GetActionsByCcfNumber(
                    changeControlMaster.CcfNumber);

                // The notification shows for 3000 milliseconds. It appears only after both the
                // delete and the reload have completed without throwing.
                NotificationService.Notify(
                    NotificationSeverity.Success,
                    "Deleted",
                    "Action deleted successfully",
                    3000);
            }
        }

        /// <summary>
        /// Runs from the form's Submit callback. The form's Data is changeControlMaster itself, and
        /// the fields write into that object as the user edits, so the instance sent to the service
        /// already holds every edit.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // Stamped just before saving, so the stored value is the submit time. This
                // overwrites whatever the Last Updated Date picker held; DateTime.Now gives the
                // local time of the process running the component.
                changeControlMaster.LastUpdatedDate = DateTime.Now;    
                // Navigation happens only after the update returns. If the update throws, control
                // jumps to the catch below, which keeps the user on the page with the edits still
                // in memory.
                await AOLCCFService.UpdateChangeControlMaster(Id, changeControlMaster);
                NavigationManager.NavigateTo("/change-control-masters");
            }
            catch (Exception)
            {
                // Every exception type lands here. The message shown is generic, and the exception
                // details are not displayed.
                errorVisible = true;
                NotificationService.Notify(
                    NotificationSeverity.Error,
                    "Error",
                    "Unable to save Change Control Master");
            }
        }

        /// <summary>
        /// Leaves without calling the service, so edits made on this page are not persisted.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            NavigationManager.NavigateTo("/change-control-masters");
        }

        /// <summary>
        /// Change handler for the workflow drop-down. Choosing "Closed" sets ClosureDate to now,
        /// and choosing it again later restamps it. Choosing another status does not clear an
        /// existing closure date. The comparison is exact and case-sensitive, and a null value
        /// becomes null through ?. and never matches.
        /// </summary>
        void OnWorkflowStatusChanged(object value)
        {
            if (value?.ToString() == "Closed")
            {
                changeControlMaster.ClosureDate = DateTime.Now;
            }
        }


        /// <summary>
        /// This handler and the two below stamp their timestamp on every change of their drop-down,
        /// whatever value was chosen, so selecting Rejected records the time just as Reviewed does.
        /// </summary>
        private void CftReviewStatusDateTimeChanged(object value)
        {
           
            changeControlMaster.CftReviewDatetime = DateTime.Now ;
        }
        
        /// <summary>
        /// Department head status change: records the moment of the change in
        /// DeptHeadReviewDatetime.
        /// </summary>
        private void HodReviewDateTimeChanged(object value)
        {
            changeControlMaster.DeptHeadReviewDatetime = DateTime.Now;
        }
        /// <summary>
        /// DQA status change: records the moment of the change in DqaReviewDatetime.
        /// </summary>
        private void DqaReviewDateTimeChanged(object value)
        {
            changeControlMaster.DqaReviewDatetime = DateTime.Now;
        }

        /// <summary>
        /// Builds the page without markup. The sequence number at each Open/AddAttribute call site
        /// must stay fixed between renders, because Blazor's diff uses these numbers to match
        /// frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The title fragment gets its own builder, so its numbering starts again at 0.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "View Change Control")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<ChangeControlMaster>>(2);
            builder.AddAttribute(3, "Data", changeControlMaster);
            // Hides the form until the record is loaded. Without this, the field builders below,
            // which read changeControlMaster properties directly, would run while it is still
            // null.
            builder.AddAttribute(4, "Visible", changeControlMaster != null);
            // FormSubmit takes no parameter, so this uses the EventCallback overload that discards
            // the submitted model. Radzen raises Submit only when the form's validation passes.
            builder.AddAttribute(5, "Submit", EventCallback.Factory.Create<ChangeControlMaster>(this, FormSubmit));
            // The EditContext argument is unused; the method group BuildFormContent is returned as
            // the fragment for whatever context the form supplies.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Two-column layout. A main column 9 of 12 grid units wide on medium screens holds the
        /// section cards, and a 3-unit status column holds the save and cancel buttons.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "Gap", "20px");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(0);
                row.AddAttribute(1, "SizeMD", 9);
                row.AddAttribute(2, "ChildContent", (RenderFragment)BuildMainColumn);
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(3);
                row.AddAttribute(4, "SizeMD", 3);
                row.AddAttribute(5, "ChildContent", (RenderFragment)BuildStatusColumn);
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The heading uses sequences 0 to 3, so the cards start at 4. Each card goes through
        /// AddCard, which opens a region so that the card's internal numbering can restart at 0
        /// without colliding with the caller's numbers.
        /// </summary>
        private void BuildMainColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "Text", "View Change Control");
            builder.AddAttribute(2, "TextStyle", TextStyle.H5);
            builder.AddAttribute(3, "Style", "margin-bottom:20px;");
            builder.CloseComponent();

            // The first card gets padding only, with no top margin, unlike the later cards that
            // use CardStyle.
            AddCard(builder, 4, "padding:20px;", BuildInitiationDetails);
            AddCard(builder, 5, CardStyle, BuildDepartmentHeadReview);
            AddCard(builder, 6, CardStyle, BuildDqaReview);
            AddCard(builder, 7, CardStyle, BuildCftReview);
            AddCard(builder, 8, CardStyle, BuildActionPlan);
            AddCard(builder, 9, CardStyle, BuildClassificationAndExtensions);
            AddCard(builder, 10, CardStyle, BuildFinalApproval);
        }

        /// <summary>
        /// Initiation section: two side-by-side text boxes, then full-width fields, each preceded
        /// by a label. The row takes sequences 1 to 3, so the label and field pairs that follow
        /// continue from 4 upward in pairs.
        /// </summary>
        private void BuildInitiationDetails(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Initiation Details");

            builder.OpenComponent<RadzenRow>(1);
            builder.AddAttribute(2, "Gap", "15px");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
            {
                // Each of the two columns is SizeMD 4, so together they take 8 of the 12 grid
                // units on medium screens.
                row.OpenComponent<RadzenColumn>(0);
                row.AddAttribute(1, "SizeMD", 4);
                row.AddAttribute(2, "ChildContent", (RenderFragment)(column =>
                {
                    AddLabel(column, 0, "Site");
                    // Every field helper receives the current value, a setter lambda and an
                    // expression, all for the same property. If these named different properties,
                    // the displayed value, the stored value and validation would refer to
                    // different fields.
                    AddTextBox(column, 1, "Site", "width:100%", changeControlMaster.Site,
                        value => changeControlMaster.Site = value, () => changeControlMaster.Site);
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(3);
                row.AddAttribute(4, "SizeMD", 4);
                row.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
                {
                    AddLabel(column, 0, "Initiation Department");
                    AddTextBox(column, 1, "Initiation Department", "width:100%", changeControlMaster.InitiationDepartment,
                        value => changeControlMaster.InitiationDepartment = value, () => changeControlMaster.InitiationDepartment);
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            AddLabel(builder, 4, "Project Name");
            AddTextBox(builder, 5, "Project Name", FieldStyle, changeControlMaster.ProjectName,
                value => changeControlMaster.ProjectName = value, () => changeControlMaster.ProjectName);

            AddLabel(builder, 6, "Reference Number");
            AddTextBox(builder, 7, "Reference Number", FieldStyle, changeControlMaster.ReferenceNumber,
                value => changeControlMaster.ReferenceNumber = value, () => changeControlMaster.ReferenceNumber);

            AddLabel(builder, 8, "Document Title");
            AddTextBox(builder, 9, "Document Title", FieldStyle, changeControlMaster.DocumentTitle,
                value => changeControlMaster.DocumentTitle = value, () => changeControlMaster.DocumentTitle);

            AddLabel(builder, 10, "Change Related To");
            AddTextBox(builder, 11, "Change Related To", FieldStyle, changeControlMaster.ChangeRelatedTo,
                value => changeControlMaster.ChangeRelatedTo = value, () => changeControlMaster.ChangeRelatedTo);

            AddLabel(builder, 12, "Change Category");
            AddTextBox(builder, 13, "Change Category", FieldStyle, changeControlMaster.ChangeCategory,
                value => changeControlMaster.ChangeCategory = value, () => changeControlMaster.ChangeCategory);

            AddLabel(builder, 14, "Existing Procedure");
            AddTextArea(builder, 15, 3, "Existing Procedure", changeControlMaster.ExistingProcedure,
                value => changeControlMaster.ExistingProcedure = value, () => changeControlMaster.ExistingProcedure);

            AddLabel(builder, 16, "Proposed Change");
            AddTextArea(builder, 17, 3, "Proposed Change", changeControlMaster.ProposedChange,
                value => changeControlMaster.ProposedChange = value, () => changeControlMaster.ProposedChange);

            AddLabel(builder, 18, "Change Reason");
            AddTextArea(builder, 19, 3, "Change Reason", changeControlMaster.ChangeReason,
                value => changeControlMaster.ChangeReason = value, () => changeControlMaster.ChangeReason);

            AddLabel(builder, 20, "Linked Deviation CAPA");
            AddTextBox(builder, 21, "Linked Deviation CAPA", FieldStyle, changeControlMaster.LinkedDeviationCapa,
                value => changeControlMaster.LinkedDeviationCapa = value, () => changeControlMaster.LinkedDeviationCapa);

            AddLabel(builder, 22, "Initiator Name");
            AddTextBox(builder, 23, "Initiator Name", FieldStyle, changeControlMaster.InitiatorName,
                value => changeControlMaster.InitiatorName = value, () => changeControlMaster.InitiatorName);

            AddLabel(builder, 24, "Initiator Sign Date");
            AddDatePicker(builder, 25, "Initiator Sign Date", FieldStyle, changeControlMaster.InitiatorSignDate,
                value => changeControlMaster.InitiatorSignDate = value, () => changeControlMaster.InitiatorSignDate);
        }

        /// <summary>
        /// Department head section. Its status drop-down's change handler stamps
        /// DeptHeadReviewDatetime.
        /// </summary>
        private void BuildDepartmentHeadReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Department Head Review");

            AddLabel(builder, 1, "Initiator Impact Assessment");
            AddTextArea(builder, 2, 3, "Initiator Impact Assessment", changeControlMaster.InitiatorImpactAssessment,
                value => changeControlMaster.InitiatorImpactAssessment = value, () => changeControlMaster.InitiatorImpactAssessment);

            AddLabel(builder, 3, "Assigned To");
            AddTextBox(builder, 4, "Assigned To", "width:100%", changeControlMaster.DeptHeadAssignedTo,
                value => changeControlMaster.DeptHeadAssignedTo = value, () => changeControlMaster.DeptHeadAssignedTo);

            AddLabel(builder, 5, "Review Status");
            // AddDropDown takes its arguments in this order: options, placeholder, style, change
            // handler, then value, setter and expression. Passing null for the handler leaves out
            // the Change attribute entirely.
            AddDropDown(builder, 6, reviewstatus, "Review Status", FieldStyle, HodReviewDateTimeChanged,
                changeControlMaster.DeptHeadReviewStatus,
                value => changeControlMaster.DeptHeadReviewStatus = value, () => changeControlMaster.DeptHeadReviewStatus);
        }

        private void BuildDqaReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "DQA Review");

            AddLabel(builder, 1, "Assigned To DQA");
            AddTextBox(builder, 2, "Assigned To DQA", "width:100%", changeControlMaster.DqaAssignedTo,
                value => changeControlMaster.DqaAssignedTo = value, () => changeControlMaster.DqaAssignedTo);

            AddLabel(builder, 3, "Review Comments");
            AddTextArea(builder, 4, 3, "Review Comments", changeControlMaster.DqaReviewComments,
                value => changeControlMaster.DqaReviewComments = value, () => changeControlMaster.DqaReviewComments);

            AddLabel(builder, 5, "Change Implementable");
            // No change handler here, so picking Yes or No only updates the property and records
            // no timestamp.
            AddDropDown(builder, 6, yesNo, "Change Implementable", FieldStyle, null,
                changeControlMaster.ChangeImplementable,
                value => changeControlMaster.ChangeImplementable = value, () => changeControlMaster.ChangeImplementable);

            AddLabel(builder, 7, "Review Status");
            AddDropDown(builder, 8, reviewstatus, "Review Status", FieldStyle, DqaReviewDateTimeChanged,
                changeControlMaster.DqaReviewStatus,
                value => changeControlMaster.DqaReviewStatus = value, () => changeControlMaster.DqaReviewStatus);
        }

        /// <summary>
        /// CFT section. Only the status drop-down stamps a time (CftReviewDatetime); the required,
        /// level and timeline drop-downs just store the chosen string.
        /// </summary>
        private void BuildCftReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "CFT Review");

            AddLabel(builder, 1, "CFT Required");
            AddDropDown(builder, 2, yesNo, "CFT Required", "width:100%", null,
                changeControlMaster.CftRequired,
                value => changeControlMaster.CftRequired = value, () => changeControlMaster.CftRequired);

            AddLabel(builder, 3, "CFT Assigned To");
            AddTextBox(builder, 4, "CFT Assigned To", FieldStyle, changeControlMaster.CftAssignedTo,
                value => changeControlMaster.CftAssignedTo = value, () => changeControlMaster.CftAssignedTo);

            AddLabel(builder, 5, "CFT Review Status");
            AddDropDown(builder, 6, reviewstatus, "CFT Review Status", FieldStyle, CftReviewStatusDateTimeChanged,
                changeControlMaster.CftReviewStatus,
                value => changeControlMaster.CftReviewStatus = value, () => changeControlMaster.CftReviewStatus);

            AddLabel(builder, 7, "Change Level");
            AddDropDown(builder, 8, level, "Change Level", "width:100%", null,
                changeControlMaster.ChangeLevel,
                value => changeControlMaster.ChangeLevel = value, () => changeControlMaster.ChangeLevel);

            AddLabel(builder, 9, "Closure Timeline");
            AddDropDown(builder, 10, timeline, "Closure Timeline", FieldStyle, null,
                changeControlMaster.ClosureTimeline,
                value => changeControlMaster.ClosureTimeline = value, () => changeControlMaster.ClosureTimeline);

            AddLabel(builder, 11, "CFT Remarks");
            AddTextArea(builder, 12, 3, "CFT Remarks", changeControlMaster.CftRemarks,
                value => changeControlMaster.CftRemarks = value, () => changeControlMaster.CftRemarks);
        }

        /// <summary>
        /// Builds a header row with the section title and an Add Action button, then the paged grid
        /// of actionPlans. The grid reads the list field at render time, so when the dialog and
        /// delete handlers reassign actionPlans, the change shows on the next render.
        /// </summary>
        private void BuildActionPlan(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenText>(0);
                row.AddAttribute(1, "Text", "Action Plan");
                row.AddAttribute(2, "TextStyle", TextStyle.Subtitle1);
                row.AddAttribute(3, "Style", "font-weight:600; color:#0332ff");
                row.CloseComponent();

                row.OpenComponent<RadzenButton>(4);
                row.AddAttribute(5, "Text", "Add Action");
                row.AddAttribute(6, "Icon", "add_circle");
                row.AddAttribute(7, "ButtonStyle", ButtonStyle.Primary);
                row.AddAttribute(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddActionClick));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // Sequences 0 to 3 belong to the header row, so the grid starts at 4. PageSize shows
            // five actions per page.
            builder.OpenComponent<RadzenDataGrid<ChangeControlAction>>(4);
            builder.AddAttribute(5, "Data", actionPlans);
            builder.AddAttribute(6, "Style", "margin-top:15px");
            builder.AddAttribute(7, "AllowPaging", true);
            builder.AddAttribute(8, "PageSize", 5);
            builder.AddAttribute(9, "RowSelect", EventCallback.Factory.Create<ChangeControlAction>(this, OnRowSelect));
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildActionColumns);
            builder.CloseComponent();
        }

        /// <summary>
        /// Plain columns go through AddColumn; the date and delete columns need custom templates
        /// and are built inline.
        /// </summary>
        private void BuildActionColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "ActionDescription", "Action");
            AddColumn(builder, 1, "ResponsiblePerson", "Responsible");

            builder.OpenComponent<RadzenDataGridColumn<ChangeControlAction>>(2);
            builder.AddAttribute(3, "Property", "TargetDate");
            builder.AddAttribute(4, "Title", "Target Date");
            // Target dates render as two-digit day, three-letter month and four-digit year,
            // separated by hyphens. A null date yields null through ?., which leaves the cell
            // empty.
            builder.AddAttribute(5, "Template", (RenderFragment<ChangeControlAction>)(data => cell =>
                cell.AddContent(0, data.TargetDate?.ToString("dd-MMM-yyyy"))));
            builder.CloseComponent();

            AddColumn(builder, 6, "ActionStatus", "Status");
            AddColumn(builder, 7, "AttachmentFileName", "File");

            builder.OpenComponent<RadzenDataGridColumn<ChangeControlAction>>(8);
            builder.AddAttribute(9, "Title", "Delete");
            builder.AddAttribute(10, "Width", "90px");
            builder.AddAttribute(11, "Template", (RenderFragment<ChangeControlAction>)(data => cell =>
            {
                cell.OpenComponent<RadzenButton>(0);
                cell.AddAttribute(1, "Icon", "delete");
                cell.AddAttribute(2, "ButtonStyle", ButtonStyle.Danger);
                cell.AddAttribute(3, "Size", ButtonSize.Small);
                // The lambda captures the row's action, so each button deletes its own row.
                cell.AddAttribute(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => DeleteAction(data)));
                // Adds onclick:stopPropagation so the delete click does not also reach the grid
                // row, whose click raises RowSelect and would open the edit dialog for the same
                // action.
                cell.AddEventStopPropagationAttribute(5, "onclick", true);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Three extension blocks with the same layout. Each has a Yes/No drop-down, and its
        /// dependent fields render only while the property equals "Yes" exactly. Switching back to
        /// No hides the fields but does not clear their values, so those values are still saved
        /// with the record.
        /// </summary>
        private void BuildClassificationAndExtensions(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Classification & Extensions");

            AddLabel(builder, 1, "Post Implementation Review");
            AddTextArea(builder, 2, 3, "Post Implementation Review", changeControlMaster.PostImplementationReview,
                value => changeControlMaster.PostImplementationReview = value, () => changeControlMaster.PostImplementationReview);

            AddLabel(builder, 3, "Extension1 Required");
            // A new array is built on each render, and the null placeholder means no Placeholder
            // attribute is added. There is no change handler: the block appears on the re-render
            // that follows ValueChanged, because EventCallbacks created with this as receiver
            // re-render the component.
            AddDropDown(builder, 4, new[] { "Yes", "No" }, null, "width:100%; margin-top:15px", null,
                changeControlMaster.Extension1Required,
                value => changeControlMaster.Extension1Required = value, () => changeControlMaster.Extension1Required);
            // The sequence numbers inside the conditional block (5 to 12) are fixed whether or not
            // the block renders. The Extension2 label therefore keeps sequence 13, and the diff
            // stays aligned when the block appears or disappears.
            if (changeControlMaster.Extension1Required == "Yes")
            {
                AddLabel(builder, 5, "Extension1 Justification");
                AddTextArea(builder, 6, 2, null, changeControlMaster.Extension1Justification,
                    value => changeControlMaster.Extension1Justification = value, () => changeControlMaster.Extension1Justification);
                AddLabel(builder, 7, "Extension1 Target Date");
                AddDatePicker(builder, 8, null, FieldStyle, changeControlMaster.Extension1TargetDate,
                    value => changeControlMaster.Extension1TargetDate = value, () => changeControlMaster.Extension1TargetDate);
                AddLabel(builder, 9, "Extension1 Approved By");
                AddTextBox(builder, 10, null, FieldStyle, changeControlMaster.Extension1ApprovedBy,
                    value => changeControlMaster.Extension1ApprovedBy = value, () => changeControlMaster.Extension1ApprovedBy);
                AddLabel(builder, 11, "Extension1 Approval Date");
                AddDatePicker(builder, 12, null, FieldStyle, changeControlMaster.Extension1ApprovalDatetime,
                    value => changeControlMaster.Extension1ApprovalDatetime = value, () => changeControlMaster.Extension1ApprovalDatetime);
            }

            AddLabel(builder, 13, "Extension2 Required");
            AddDropDown(builder, 14, new[] { "Yes", "No" }, null, "width:100%; margin-top:15px", null,
                changeControlMaster.Extension2Required,
                value => changeControlMaster.Extension2Required = value, () => changeControlMaster.Extension2Required);
            // Same pattern as Extension1, using sequences 15 to 22 inside the block.
            if (changeControlMaster.Extension2Required == "Yes")
            {
                AddLabel(builder, 15, "Extension2 Justification");
                AddTextArea(builder, 16, 2, null, changeControlMaster.Extension2Justification,
                    value => changeControlMaster.Extension2Justification = value, () => changeControlMaster.Extension2Justification);
                AddLabel(builder, 17, "Extension2 Target Date");
                AddDatePicker(builder, 18, null, FieldStyle, changeControlMaster.Extension2TargetDate,
                    value => changeControlMaster.Extension2TargetDate = value, () => changeControlMaster.Extension2TargetDate);
                AddLabel(builder, 19, "Extension2 Approved By");
                AddTextBox(builder, 20, null, FieldStyle, changeControlMaster.Extension2ApprovedBy,
                    value => changeControlMaster.Extension2ApprovedBy = value, () => changeControlMaster.Extension2ApprovedBy);
                AddLabel(builder, 21, "Extension2 Approval Date");
                AddDatePicker(builder, 22, null, FieldStyle, changeControlMaster.Extension2ApprovalDatetime,
                    value => changeControlMaster.Extension2ApprovalDatetime = value, () => changeControlMaster.Extension2ApprovalDatetime);
            }

            AddLabel(builder, 23, "Extension3 Required");
            AddDropDown(builder, 24, new[] { "Yes", "No" }, null, "width:100%; margin-top:15px", null,
                changeControlMaster.Extension3Required,
                value => changeControlMaster.Extension3Required = value, () => changeControlMaster.Extension3Required);
            // Same pattern again, using sequences 25 to 32 inside the block.
            if (changeControlMaster.Extension3Required == "Yes")
            {
                AddLabel(builder, 25, "Extension3 Justification");
                AddTextArea(builder, 26, 2, null, changeControlMaster.Extension3Justification,
                    value => changeControlMaster.Extension3Justification = value, () => changeControlMaster.Extension3Justification);
                AddLabel(builder, 27, "Extension3 Target Date");
                AddDatePicker(builder, 28, null, FieldStyle, changeControlMaster.Extension3TargetDate,
                    value => changeControlMaster.Extension3TargetDate = value, () => changeControlMaster.Extension3TargetDate);
                AddLabel(builder, 29, "Extension3 Approved By");
                AddTextBox(builder, 30, null, FieldStyle, changeControlMaster.Extension3ApprovedBy,
                    value => changeControlMaster.Extension3ApprovedBy = value, () => changeControlMaster.Extension3ApprovedBy);
                AddLabel(builder, 31, "Extension3 Approval Date");
                AddDatePicker(builder, 32, null, FieldStyle, changeControlMaster.Extension3ApprovalDatetime,
                    value => changeControlMaster.Extension3ApprovalDatetime = value, () => changeControlMaster.Extension3ApprovalDatetime);
            }
        }

        /// <summary>
        /// Closure section: three Yes/No drop-downs without handlers and two free-text fields. None
        /// of these values changes which other fields this page shows.
        /// </summary>
        private void BuildFinalApproval(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Final Approval & Closure");

            AddLabel(builder, 1, "Documents Updated");
            AddDropDown(builder, 2, yesNo, "Documents Updated", FieldStyle, null,
                changeControlMaster.DocumentsUpdated,
                value => changeControlMaster.DocumentsUpdated = value, () => changeControlMaster.DocumentsUpdated);

            AddLabel(builder, 3, "Training Completed");
            AddDropDown(builder, 4, yesNo, "Training Completed", FieldStyle, null,
                changeControlMaster.TrainingCompleted,
                value => changeControlMaster.TrainingCompleted = value, () => changeControlMaster.TrainingCompleted);

            AddLabel(builder, 5, "Closed Within Timeline");
            AddDropDown(builder, 6, yesNo, "Closed Within Timeline", FieldStyle, null,
                changeControlMaster.ClosedWithinTimeline,
                value => changeControlMaster.ClosedWithinTimeline = value, () => changeControlMaster.ClosedWithinTimeline);

            AddLabel(builder, 7, "Delay Justification");
            AddTextArea(builder, 8, 2, "Delay Justification", changeControlMaster.DelayJustification,
                value => changeControlMaster.DelayJustification = value, () => changeControlMaster.DelayJustification);

            AddLabel(builder, 9, "Final Conclusion");
            AddTextBox(builder, 10, "Final Conclusion", FieldStyle, changeControlMaster.FinalConclusion,
                value => changeControlMaster.FinalConclusion = value, () => changeControlMaster.FinalConclusion);
        }

        /// <summary>
        /// Status card, positioned sticky 80px from the top so it stays in view while the main
        /// column scrolls. It holds the read-only CCF number, the workflow status, three dates, and
        /// the save and cancel buttons.
        /// </summary>
        private void BuildStatusColumn(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, "padding:20px; position:sticky; top:80px;", card =>
            {
                AddSectionTitle(card, 0, "Status");

                AddLabel(card, 1, "CCF Number");
                // ReadOnly is set, so the CCF number that keys the action-plan queries and the add
                // dialog cannot be changed from this page.
                AddTextBox(card, 2, "CCF Number", "width:100%", changeControlMaster.CcfNumber,
                    value => changeControlMaster.CcfNumber = value, () => changeControlMaster.CcfNumber, readOnly: true);

                AddLabel(card, 3, "Workflow Status");
                // OnWorkflowStatusChanged stamps ClosureDate when Closed is picked, and the
                // Closure Date picker below shows that value on the next render.
                AddDropDown(card, 4, status, "Workflow Status", "width:100%; margin-bottom:10px", OnWorkflowStatusChanged,
                    changeControlMaster.WorkflowStatus,
                    value => changeControlMaster.WorkflowStatus = value, () => changeControlMaster.WorkflowStatus);

                AddLabel(card, 5, "Created Date");
                AddDatePicker(card, 6, "Created Date", "width:100%; margin-bottom:10px", changeControlMaster.CreatedDate,
                    value => changeControlMaster.CreatedDate = value, () => changeControlMaster.CreatedDate);

                AddLabel(card, 7, "Last Updated Date");
                // This picker is editable, but FormSubmit overwrites LastUpdatedDate with the
                // current time before saving, so a date picked here is not what gets stored.
                AddDatePicker(card, 8, "Last Updated Date", "width:100%; margin-bottom:10px", changeControlMaster.LastUpdatedDate,
                    value => changeControlMaster.LastUpdatedDate = value, () => changeControlMaster.LastUpdatedDate);

                AddLabel(card, 9, "Closure Date");
                AddDatePicker(card, 10, "Closure Date", "width:100%; margin-bottom:10px", changeControlMaster.ClosureDate,
                    value => changeControlMaster.ClosureDate = value, () => changeControlMaster.ClosureDate);

                card.OpenComponent<RadzenButton>(11);
                card.AddAttribute(12, "Text", "Update Change Control");
                card.AddAttribute(13, "Icon", "save");
                card.AddAttribute(14, "ButtonStyle", ButtonStyle.Primary);
                card.AddAttribute(15, "Style", "width:100%; margin-top:20px");
                // A submit-type button inside the form, so it triggers the form's Submit callback
                // (FormSubmit) rather than a Click handler.
                card.AddAttribute(16, "ButtonType", ButtonType.Submit);
                card.CloseComponent();

                card.OpenComponent<RadzenButton>(17);
                card.AddAttribute(18, "Text", "Cancel");
                card.AddAttribute(19, "ButtonStyle", ButtonStyle.Light);
                card.AddAttribute(20, "Style", "width:100%; margin-top:8px");
                // A plain click rather than a submit, so Cancel skips validation and saving.
                card.AddAttribute(21, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                card.CloseComponent();
            });
        }

        /// <summary>
        /// Every helper wraps its output in a region. The sequence passed in is the region's slot
        /// in the caller, and numbering inside the region starts again at 0, so the helpers can be
        /// called many times from one builder without sequence clashes.
        /// </summary>
        private static void AddCard(RenderTreeBuilder builder, int sequence, string style, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "Style", style);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Section heading styled with SectionTitleStyle, in its own region like the other helpers.
        /// </summary>
        private static void AddSectionTitle(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "TextStyle", TextStyle.Subtitle1);
            builder.AddAttribute(3, "Style", SectionTitleStyle);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Small field caption styled with LabelStyle, in its own region.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Style", LabelStyle);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Plain grid column bound by a property name string, which the grid resolves against
        /// ChangeControlAction at runtime.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string property, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<ChangeControlAction>>(0);
            builder.AddAttribute(1, "Property", property);
            builder.AddAttribute(2, "Title", title);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Two-way binding built by hand. Value shows the property, and ValueChanged calls the
        /// setter through an EventCallback owned by this component, so the page re-renders after
        /// each edit. ValueExpression identifies the property to the form's validation. Optional
        /// attributes keep fixed sequence numbers, so omitting Placeholder (null) or ReadOnly
        /// (false) just leaves a gap in the numbering.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string placeholder, string style, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTextBox>(0);
            if (placeholder != null)
            {
                builder.AddAttribute(1, "Placeholder", placeholder);
            }
            builder.AddAttribute(2, "Style", style);
            if (readOnly)
            {
                builder.AddAttribute(3, "ReadOnly", true);
            }
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same binding scheme as AddTextBox. The style is always FieldStyle, and rows sets the
        /// visible height in text lines.
        /// </summary>
        private void AddTextArea(RenderTreeBuilder builder, int sequence, int rows, string placeholder, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTextArea>(0);
            builder.AddAttribute(1, "Rows", rows);
            if (placeholder != null)
            {
                builder.AddAttribute(2, "Placeholder", placeholder);
            }
            builder.AddAttribute(3, "Style", FieldStyle);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same binding scheme as AddTextBox. The Change callback is added only when a handler is
        /// given, and it receives the selected value as an object, which the handlers above either
        /// compare through ToString or ignore.
        /// </summary>
        private void AddDropDown(RenderTreeBuilder builder, int sequence, IEnumerable<string> data, string placeholder, string style,
            Action<object> change, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", data);
            if (placeholder != null)
            {
                builder.AddAttribute(2, "Placeholder", placeholder);
            }
            builder.AddAttribute(3, "Style", style);
            if (change != null)
            {
                builder.AddAttribute(4, "Change", EventCallback.Factory.Create<object>(this, change));
            }
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds a nullable DateTime, so an empty picker stores null. Dates display as
        /// day/month/year with slashes, unlike the grid's hyphenated format with a month name.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, int sequence, string placeholder, string style, DateTime? value,
            Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            if (placeholder != null)
            {
                builder.AddAttribute(1, "Placeholder", placeholder);
            }
            builder.AddAttribute(2, "Style", style);
            builder.AddAttribute(3, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
