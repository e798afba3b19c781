/*
 * Renders an edit form for one deviation record and its list of action plans. OnInitializedAsync
 * loads the record by the route Id, then loads the actions that share its deviation number. The
 * form is built by hand in BuildRenderTree from small helpers. Each editor writes straight into
 * the loaded record through a value, ValueChanged and ValueExpression triple, so that object holds
 * all pending edits until FormSubmit sends it to AOL_DeviationService. Dropdown Change handlers
 * stamp review and closure times on the record. The action grid opens add and edit dialogs and
 * deletes after confirmation, and each of these reloads the action list afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BriviTro.Models.AOL_Deviation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can reach the page; the int route constraint means a URL whose last
    /// segment is not an integer does not match this page, and a matching value is bound to Id.
    /// </summary>
    [Authorize]
    [Route("/edit-deviation-master-table/{id:int}")]
    public class EditDeviationMasterTable : ComponentBase
    {
        /// <summary>
        /// Inline style strings shared by labels, cards and fields so that sections rendered by
        /// different builders look the same.
        /// </summary>
        private const string LabelStyle = "font-size:11px";
        private const string SpacedLabelStyle = "font-size:11px; margin-top:10px";
        private const string LightLabelStyle = "font-weight: 300; font-size: 11px; margin-top: 10px";
        private const string CardStyle = "padding:20px; margin-top:15px;";
        private const string SpacedFieldStyle = "width:100%; margin-top:10px";

        /// <summary>
        /// Gives the current user's name, which OnWorkflowStatusChanged stores as ClosureBy.
        /// </summary>
        [Inject] protected SecurityService Security { get; set; }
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
        public AOL_DeviationService AOL_DeviationService { get; set; }
        
        /// <summary>
        /// Set to true when saving throws, alongside the error notification.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Rows shown in the CAPA action grid; the whole list is replaced after every add, edit or
        /// delete, so the grid never shows a locally patched copy.
        /// </summary>
        protected List<DeviationAction> actionPlans;
        /// <summary>
        /// Null until OnInitializedAsync has loaded it; every bound editor writes into this one
        /// instance, and FormSubmit passes the whole object to the update call.
        /// </summary>
        protected DeviationMasterTable deviationMasterTable;

        [Parameter] 
        public int Id { get; set; }
        /// <summary>
        /// The two loads run in sequence because the action query needs DeviationNumber from the
        /// loaded record. LastUpdatedDate is stamped when the page loads, not when it is saved: a
        /// record opened at 10:00 and saved at 10:20 is sent with the 10:00 time.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            deviationMasterTable = await AOL_DeviationService.GetDeviationMasterTableById(Id);
            deviationMasterTable.LastUpdatedDate = DateTime.Now;
            
            actionPlans = await AOL_DeviationService.GetDeviationActionsByDeviationNumber(deviationMasterTable.DeviationNumber);
        }

        
        /// <summary>
        /// Option lists for the dropdowns; each list is created once per component instance.
        /// </summary>
        private List<string> WorkTypes = new() { "Major", "Minor" };
        

        /// <summary>
        /// Options for the DQA initial categorization dropdown.
        /// </summary>
        private List<string> cate = new() { "Critical", "Major", "Minor" };

        /// <summary>
        /// Yes/No options used by the "similar deviation" and "investigation" dropdowns.
        /// </summary>
        private List<string> req = new() { "Yes", "No" };
        
        private List<string> Categories = new() { "Calibration", "PM", "R&M", "QMS", "Project", "Others" };
        /// <summary>
        /// Shared by the preliminary, HOD and DQA review status dropdowns and the workflow status
        /// dropdown; choosing "Closed" in the workflow dropdown is the only choice that stamps
        /// closure fields.
        /// </summary>
        private List<string> status = new() { "Rejected", "Reviewed", "Closed" };

        /// <summary>
        /// Runs when the template form submits. On success it leaves the page; on failure it stays
        /// put, so the user's edits remain in deviationMasterTable and can be resubmitted.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_DeviationService.UpdateDeviationMasterTable(Id, deviationMasterTable);
                // The two false arguments mean no full page reload and no replacement of the
                // browser history entry.
                NavigationManager.NavigateTo("/deviation-master-tables", false, false);
            }
            catch (Exception ex)
            {
                errorVisible = true;
                // The exception message is shown to the user inside the notification text.
                NotificationService.Notify(NotificationSeverity.Error, "Error", $"Unable to save changes: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Reads the selected value from the Change argument rather than from WorkflowStatus, so it
        /// does not depend on whether ValueChanged has already updated the property. Only "Closed"
        /// stamps the closure date and user; picking another status afterwards leaves both values
        /// as they were.
        /// </summary>
        void OnWorkflowStatusChanged(object value)
        {
            if (value?.ToString() == "Closed")
            {
                deviationMasterTable.ClosureDate = DateTime.Now;
                // Becomes null when Security.User is null.
                deviationMasterTable.ClosureBy = Security.User?.Name;
            }
        }

        /// <summary>
        /// Leaves without calling the service, so edits held in the in-memory record are not sent
        /// anywhere.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            NavigationManager.NavigateTo("/deviation-master-tables");
        }

        /// <summary>
        /// Opens the add dialog in a 700px by 80% window and passes it the current deviation
        /// number. The dialog's close value decides whether the grid is refreshed.
        /// </summary>
        protected async Task AddActionClick()
        {
            dynamic result = await DialogService.OpenAsync<AddDeviationAction>("Add Action Plan",
                new Dictionary<string, object>
                {
                    {"DeviationNumber", deviationMasterTable.DeviationNumber}
                }, new DialogOptions() { Width = "700px", Height = "80%"});
            // A null result, which is what closing the dialog without a value gives, skips the
            // reload.
            if (result != null)
            {
                // update the grid
                actionPlans = await AOL_DeviationService.GetDeviationActionsByDeviationNumber(deviationMasterTable.DeviationNumber);
            }
        }
        
        /// <summary>
        /// Bound to the grid's RowSelect; passes only the action's Id, so the edit dialog works
        /// from that key rather than the row object.
        /// </summary>
        protected async Task OnRowSelect(DeviationAction action)
        {
            // The edit dialog uses the same size as the add dialog.
            dynamic result = await DialogService.OpenAsync<EditDeviationAction>("Edit Action Plan",
                new Dictionary<string, object> { { "Id", action.Id } }, new DialogOptions() { Width = "700px", Height = "80%" });
            if (result != null)
            {
                // update the grid
                actionPlans = await AOL_DeviationService.GetDeviationActionsByDeviationNumber(deviationMasterTable.DeviationNumber);
            }
        }

        /// <summary>
        /// Bound to the delete button in each grid row. Deletes by Id, then reloads the list and
        /// confirms with a success notification.
        /// </summary>
        protected async Task DeleteAction(DeviationAction action)
        {
            bool? confirm = await DialogService.Confirm("Are you sure you want to delete this action?",
                "Delete Confirmation", new ConfirmOptions { OkButtonText = "Yes", CancelButtonText = "No" });
            // Confirm returns a nullable bool; both "No" and dismissing the dialog (null) skip the
            // delete.
            if (confirm == true)
            {
                await AOL_DeviationService.DeleteDeviationAction(action.Id);
                actionPlans = await AOL_DeviationService.GetDeviationActionsByDeviationNumber(deviationMasterTable.DeviationNumber);
                NotificationService.Notify(NotificationSeverity.Success, "Deleted", "Action deleted successfully");
            }
        }
        
        /// <summary>
        /// Ignores the selected value: any change to the preliminary review status, including
        /// picking the same status again, stamps the current time.
        /// </summary>
        void PreliminaryReviewDateTimeChanged(object value)
        {
            deviationMasterTable.PreliminaryReviewDateTime = DateTime.Now;
        }
        
        /// <summary>
        /// Same rule for the HOD review status: every change stamps the current time.
        /// </summary>
        void HodReviewDateTimeChanged(object value)
        {
            deviationMasterTable.HodReviewDateTime = DateTime.Now;
        }
        
        /// <summary>
        /// Same rule for the DQA review status: every change stamps the current time.
        /// </summary>
        void DqaReviewDateTimeChanged(object value)
        {
            deviationMasterTable.DqaReviewDateTime = DateTime.Now;
        }

        /// <summary>
        /// Builds the page layout by hand. Sequence numbers are constants per call site so Blazor's
        /// diff can match frames between renders; each helper below wraps its output in a region,
        /// so the numbers restart at 0 inside every helper and nested fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The browser tab title reads "View Deviation" even though the page edits and saves
            // the record.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "View Deviation")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<DeviationMasterTable>>(2);
            builder.AddComponentParameter(3, "Data", deviationMasterTable);
            // The first render can happen while OnInitializedAsync is still awaiting, when
            // deviationMasterTable is null; Visible stays false until the record has loaded.
            builder.AddComponentParameter(4, "Visible", deviationMasterTable != null);
            // Fires when the submit-type "Update Deviation" button in the status panel is pressed.
            builder.AddComponentParameter(5, "Submit", EventCallback.Factory.Create<DeviationMasterTable>(this, FormSubmit));
            // The form passes its EditContext to this fragment; the body ignores it and reads
            // deviationMasterTable directly.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<RadzenRow>(0);
                form.AddComponentParameter(1, "Gap", "20px");
                form.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(0);
                    // The main column takes 9 of the 12 grid units at medium width and above; the
                    // status column below takes the remaining 3.
                    row.AddComponentParameter(1, "SizeMD", (int?)9);
                    row.AddAttribute(2, "ChildContent", (RenderFragment)BuildMainColumn);
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(3);
                    row.AddComponentParameter(4, "SizeMD", (int?)3);
                    row.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
                        AddCard(column, 0, "padding:20px; position:sticky; top:80px;", BuildStatusPanel)));
                    row.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Stacks the section cards in workflow order: initiation, the three reviews, root causes,
        /// action plans, extensions, then closure.
        /// </summary>
        private void BuildMainColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenText>(0);
            builder.AddComponentParameter(1, "Text", "View Deviation");
            builder.AddComponentParameter(2, "TextStyle", TextStyle.H5);
            builder.AddComponentParameter(3, "Style", "margin-bottom:20px;");
            builder.CloseComponent();

            // The first card has no top margin; the rest use CardStyle, which adds 15px above each
            // card.
            AddCard(builder, 4, "padding:20px;", BuildInitiationDetails);
            AddCard(builder, 5, CardStyle, BuildPreliminaryReview);
            AddCard(builder, 6, CardStyle, BuildHodReview);
            AddCard(builder, 7, CardStyle, BuildDqaReview);
            AddCard(builder, 8, CardStyle, BuildRootCauses);
            AddCard(builder, 9, CardStyle, BuildActionPlans);
            AddCard(builder, 10, CardStyle, BuildExtensions);
            AddCard(builder, 11, CardStyle, BuildClosure);
        }

        /// <summary>
        /// Three text boxes share one row, followed by the two dates and two free-text areas of the
        /// initiation section.
        /// </summary>
        private void BuildInitiationDetails(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Initiation Details");

            builder.OpenComponent<RadzenRow>(1);
            builder.AddComponentParameter(2, "Gap", "15px");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
            {
                // Each AddTextBoxColumn spans 4 of 12 units, so these three fill one row at medium
                // width.
                AddTextBoxColumn(row, 0, "Site", LabelStyle,
                    deviationMasterTable.Site, value => deviationMasterTable.Site = value, () => deviationMasterTable.Site);
                AddTextBoxColumn(row, 1, "Initiator Department", LabelStyle,
                    deviationMasterTable.InitiatorDepartment, value => deviationMasterTable.InitiatorDepartment = value, () => deviationMasterTable.InitiatorDepartment);
                AddTextBoxColumn(row, 2, "Change Related To", "font-weight:300; font-size:11px;",
                    deviationMasterTable.ChangeRelatedTo, value => deviationMasterTable.ChangeRelatedTo = value, () => deviationMasterTable.ChangeRelatedTo);
            }));
            builder.CloseComponent();

            // The date pickers are generic, so these properties may be DateTime or DateTime?
            // without a separate helper.
            AddLabel(builder, 4, "Deviation Occurred Date", SpacedLabelStyle);
            AddDatePicker(builder, 5, deviationMasterTable.DeviationOccurredDate,
                value => deviationMasterTable.DeviationOccurredDate = value, () => deviationMasterTable.DeviationOccurredDate);

            AddLabel(builder, 6, "Deviation Identified Date", SpacedLabelStyle);
            AddDatePicker(builder, 7, deviationMasterTable.DeviationIdentifiedDate,
                value => deviationMasterTable.DeviationIdentifiedDate = value, () => deviationMasterTable.DeviationIdentifiedDate);

            AddLabel(builder, 8, "Deviation Description", SpacedLabelStyle);
            AddTextArea(builder, 9, deviationMasterTable.DeviationDescription,
                value => deviationMasterTable.DeviationDescription = value, () => deviationMasterTable.DeviationDescription, rows: 3);

            AddLabel(builder, 10, "Immediate Action Taken", SpacedLabelStyle);
            AddTextArea(builder, 11, deviationMasterTable.ImmediateActionTaken,
                value => deviationMasterTable.ImmediateActionTaken = value, () => deviationMasterTable.ImmediateActionTaken, rows: 3);
        }

        /// <summary>
        /// Preliminary review questions are free-text boxes, one per answer field. The section ends
        /// with a status dropdown whose change handler stamps the review time.
        /// </summary>
        private void BuildPreliminaryReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Preliminary Review");

            AddLabel(builder, 1, "Assigned To", LabelStyle);
            AddTextBox(builder, 2, deviationMasterTable.PreliminaryAssignedTo,
                value => deviationMasterTable.PreliminaryAssignedTo = value, () => deviationMasterTable.PreliminaryAssignedTo);

            AddLabel(builder, 3, "Review of RAW data, RDS, LNB, Log-book and other relevant documents ?", SpacedLabelStyle);
            AddTextBox(builder, 4, deviationMasterTable.ReviewDocumentDetails,
                value => deviationMasterTable.ReviewDocumentDetails = value, () => deviationMasterTable.ReviewDocumentDetails);

            AddLabel(builder, 5, "Whether any equipment/Instrument impacted by deviation ?", SpacedLabelStyle);
            AddTextBox(builder, 6, deviationMasterTable.EquipmentImpactRemark,
                value => deviationMasterTable.EquipmentImpactRemark = value, () => deviationMasterTable.EquipmentImpactRemark);

            AddLabel(builder, 7, "Check calibration / maintenance records of impacted equipment/instrument ?", SpacedLabelStyle);
            AddTextBox(builder, 8, deviationMasterTable.CalibrationRemark,
                value => deviationMasterTable.CalibrationRemark = value, () => deviationMasterTable.CalibrationRemark);

            AddLabel(builder, 9, "Has deviation affeted documents ?", SpacedLabelStyle);
            AddTextBox(builder, 10, deviationMasterTable.DocumentImpactRemark,
                value => deviationMasterTable.DocumentImpactRemark = value, () => deviationMasterTable.DocumentImpactRemark);

            AddLabel(builder, 11, "Whether any additional testing/study required ?", SpacedLabelStyle);
            AddTextBox(builder, 12, deviationMasterTable.AdditionalTestingRemark,
                value => deviationMasterTable.AdditionalTestingRemark = value, () => deviationMasterTable.AdditionalTestingRemark);

            AddLabel(builder, 13, "Impact on validation/qualification/stability requirement ?", SpacedLabelStyle);
            AddTextBox(builder, 14, deviationMasterTable.ValidationImpactDetails,
                value => deviationMasterTable.ValidationImpactDetails = value, () => deviationMasterTable.ValidationImpactDetails);

            AddLabel(builder, 15, "Others if anything", SpacedLabelStyle);
            AddTextBox(builder, 16, deviationMasterTable.OthersRemark,
                value => deviationMasterTable.OthersRemark = value, () => deviationMasterTable.OthersRemark);

            AddLabel(builder, 17, "Root causes", SpacedLabelStyle);
            AddTextBox(builder, 18, deviationMasterTable.RootCauseInitial,
                value => deviationMasterTable.RootCauseInitial = value, () => deviationMasterTable.RootCauseInitial);

            AddLabel(builder, 19, "Review Status", SpacedLabelStyle);
            // The change handler stamps PreliminaryReviewDateTime; ValueChanged separately stores
            // the chosen status.
            AddDropDown(builder, 20, status, deviationMasterTable.PreliminaryReviewStatus,
                value => deviationMasterTable.PreliminaryReviewStatus = value, () => deviationMasterTable.PreliminaryReviewStatus,
                change: PreliminaryReviewDateTimeChanged);
        }

        /// <summary>
        /// HOD section: assignee, comments, and a status dropdown that stamps HodReviewDateTime on
        /// change.
        /// </summary>
        private void BuildHodReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "HOD Review");

            AddLabel(builder, 1, "Assigned To", LabelStyle);
            AddTextBox(builder, 2, deviationMasterTable.HodAssignedTo,
                value => deviationMasterTable.HodAssignedTo = value, () => deviationMasterTable.HodAssignedTo);

            AddLabel(builder, 3, "HOD Comments", SpacedLabelStyle);
            AddTextArea(builder, 4, deviationMasterTable.HodComments,
                value => deviationMasterTable.HodComments = value, () => deviationMasterTable.HodComments, rows: 3);

            AddLabel(builder, 5, "HOD Review Status", SpacedLabelStyle);
            AddDropDown(builder, 6, status, deviationMasterTable.HodReviewStatus,
                value => deviationMasterTable.HodReviewStatus = value, () => deviationMasterTable.HodReviewStatus,
                change: HodReviewDateTimeChanged);
        }

        /// <summary>
        /// DQA section. Two dropdowns use the Yes/No list and one uses the three-level
        /// categorization list; only the status dropdown has a change handler, which stamps
        /// DqaReviewDateTime.
        /// </summary>
        private void BuildDqaReview(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "DQA Review");

            AddLabel(builder, 1, "Assigned To", LabelStyle);
            AddTextBox(builder, 2, deviationMasterTable.DqaAssignedTo,
                value => deviationMasterTable.DqaAssignedTo = value, () => deviationMasterTable.DqaAssignedTo);

            AddLabel(builder, 3, "Is the similar deviation occurred preciously ?", SpacedLabelStyle);
            AddDropDown(builder, 4, req, deviationMasterTable.SimilarDeviation,
                value => deviationMasterTable.SimilarDeviation = value, () => deviationMasterTable.SimilarDeviation);

            AddLabel(builder, 5, "Comments", SpacedLabelStyle);
            AddTextArea(builder, 6, deviationMasterTable.DqaComments,
                value => deviationMasterTable.DqaComments = value, () => deviationMasterTable.DqaComments, rows: 3);

            AddLabel(builder, 7, "Deviation Initial categorization", LabelStyle);
            AddDropDown(builder, 8, cate, deviationMasterTable.InitialCategorization,
                value => deviationMasterTable.InitialCategorization = value, () => deviationMasterTable.InitialCategorization);

            AddLabel(builder, 9, "Investigation of deviation", LabelStyle);
            AddDropDown(builder, 10, req, deviationMasterTable.InvestigationRequired,
                value => deviationMasterTable.InvestigationRequired = value, () => deviationMasterTable.InvestigationRequired);

            AddLabel(builder, 11, "DQA Review Status", SpacedLabelStyle);
            AddDropDown(builder, 12, status, deviationMasterTable.DqaReviewStatus,
                value => deviationMasterTable.DqaReviewStatus = value, () => deviationMasterTable.DqaReviewStatus,
                change: DqaReviewDateTimeChanged);
        }

        /// <summary>
        /// Two text areas without a rows setting, so the text area's own default height applies.
        /// </summary>
        private void BuildRootCauses(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Identification of root causes");

            AddLabel(builder, 1, "Identification of root causes", LightLabelStyle);
            AddTextArea(builder, 2, deviationMasterTable.RootCauseFinal,
                value => deviationMasterTable.RootCauseFinal = value, () => deviationMasterTable.RootCauseFinal,
                placeholder: "Root causes");

            AddLabel(builder, 3, "Risl Assesment & Impact Assessment", LightLabelStyle);
            AddTextArea(builder, 4, deviationMasterTable.RiskImpactAssessment,
                value => deviationMasterTable.RiskImpactAssessment = value, () => deviationMasterTable.RiskImpactAssessment,
                style: SpacedFieldStyle, placeholder: "Assessment");
        }

        /// <summary>
        /// A header row holding the title and the add button, then a paged grid of actionPlans. Row
        /// clicks open the edit dialog, and each row's delete button removes that action.
        /// </summary>
        private void BuildActionPlans(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenText>(0);
                row.AddComponentParameter(1, "Text", "CAPA Action Plan");
                row.AddComponentParameter(2, "TextStyle", TextStyle.Subtitle1);
                row.AddComponentParameter(3, "Style", "font-weight:600; color:#0332ff");
                row.CloseComponent();

                row.OpenComponent<RadzenButton>(4);
                row.AddComponentParameter(5, "Text", "Add Action");
                row.AddComponentParameter(6, "Icon", "add_circle");
                row.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Primary);
                // The handler takes no mouse arguments; the factory overload for a parameterless
                // async method is used.
                row.AddComponentParameter(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddActionClick));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGrid<DeviationAction>>(4);
            // While actionPlans is still null the grid has no data; it fills in on the render
            // after the action query returns.
            builder.AddComponentParameter(5, "Data", actionPlans);
            builder.AddComponentParameter(6, "Style", "margin-top:15px");
            builder.AddComponentParameter(7, "AllowPaging", true);
            // Five rows per page: twelve actions give three pages.
            builder.AddComponentParameter(8, "PageSize", 5);
            builder.AddComponentParameter(9, "RowSelect", EventCallback.Factory.Create<DeviationAction>(this, OnRowSelect));
            builder.AddAttribute(10, "Columns", (RenderFragment)(columns =>
            {
                AddActionColumn(columns, 0, "ActionDescription", "Action");
                AddActionColumn(columns, 1, "ResponsiblePerson", "Responsible");
                // Formats a date as two-digit day, abbreviated month name in the current culture,
                // and four-digit year. A null TargetDate yields null, which renders an empty cell.
                AddActionColumn(columns, 2, "TargetDate", "Target Date",
                    template: data => cell => cell.AddContent(0, data.TargetDate?.ToString("dd-MMM-yyyy")));
                AddActionColumn(columns, 3, "ActionStatus", "Status");
                AddActionColumn(columns, 4, "AttachmentFileName", "File");
                // The delete column has no bound property, so it only shows its template; its
                // width is fixed at 90px.
                AddActionColumn(columns, 5, null, "Delete", "90px", data => cell =>
                {
                    cell.OpenComponent<RadzenButton>(0);
                    cell.AddComponentParameter(1, "Icon", "delete");
                    cell.AddComponentParameter(2, "ButtonStyle", ButtonStyle.Danger);
                    cell.AddComponentParameter(3, "Size", ButtonSize.Small);
                    // The lambda captures the row's action so each button deletes its own row.
                    cell.AddComponentParameter(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => DeleteAction(data)));
                    // Stops the button's click from bubbling to the grid row, so deleting does not
                    // also fire RowSelect and open the edit dialog.
                    cell.AddEventStopPropagationAttribute(5, "onclick", true);
                    cell.CloseComponent();
                });
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Three extension blocks, each with a Yes/No dropdown. The block's detail fields render
        /// only while that dropdown holds exactly "Yes". Switching back to "No" hides them but
        /// leaves their values on the record object sent by FormSubmit.
        /// </summary>
        private void BuildExtensions(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Extensions");

            AddLabel(builder, 1, "Extension1 Required", LabelStyle);
            // A new option array is created on every render of this section.
            AddDropDown(builder, 2, new[] { "Yes", "No" }, deviationMasterTable.Extension1Required,
                value => deviationMasterTable.Extension1Required = value, () => deviationMasterTable.Extension1Required);
            // A null or "No" value hides the detail fields. Their sequence numbers (3 to 10) stay
            // fixed whether or not they render, so the diff still lines up with the later blocks.
            if (deviationMasterTable.Extension1Required == "Yes")
            {
                AddLabel(builder, 3, "Extension1 Justification", LightLabelStyle);
                AddTextArea(builder, 4, deviationMasterTable.Extension1Justification,
                    value => deviationMasterTable.Extension1Justification = value, () => deviationMasterTable.Extension1Justification,
                    style: SpacedFieldStyle, rows: 2);
                AddLabel(builder, 5, "Extension1 Target Date", LightLabelStyle);
                AddDatePicker(builder, 6, deviationMasterTable.Extension1TargetDate,
                    value => deviationMasterTable.Extension1TargetDate = value, () => deviationMasterTable.Extension1TargetDate, SpacedFieldStyle);
                AddLabel(builder, 7, "Extension1 Approved By", LightLabelStyle);
                AddTextBox(builder, 8, deviationMasterTable.Extension1ApprovedBy,
                    value => deviationMasterTable.Extension1ApprovedBy = value, () => deviationMasterTable.Extension1ApprovedBy, SpacedFieldStyle);
                AddLabel(builder, 9, "Extension1 Approval Date", LightLabelStyle);
                AddDatePicker(builder, 10, deviationMasterTable.Extension1ApprovalDateTime,
                    value => deviationMasterTable.Extension1ApprovalDateTime = value, () => deviationMasterTable.Extension1ApprovalDateTime, SpacedFieldStyle);
            }

            // From the second block on, the dropdown label uses the lighter style, and the
            // dropdown gets a 15px top margin instead of the default width-only style.
            AddLabel(builder, 11, "Extension2 Required", LightLabelStyle);
            AddDropDown(builder, 12, new[] { "Yes", "No" }, deviationMasterTable.Extension2Required,
                value => deviationMasterTable.Extension2Required = value, () => deviationMasterTable.Extension2Required,
                "width:100%; margin-top:15px");
            // Same rule as the first block, using sequence numbers 13 to 20.
            if (deviationMasterTable.Extension2Required == "Yes")
            {
                AddLabel(builder, 13, "Extension2 Justification", LightLabelStyle);
                AddTextArea(builder, 14, deviationMasterTable.Extension2Justification,
                    value => deviationMasterTable.Extension2Justification = value, () => deviationMasterTable.Extension2Justification,
                    style: SpacedFieldStyle, rows: 2);
                AddLabel(builder, 15, "Extension2 Target Date", LightLabelStyle);
                AddDatePicker(builder, 16, deviationMasterTable.Extension2TargetDate,
                    value => deviationMasterTable.Extension2TargetDate = value, () => deviationMasterTable.Extension2TargetDate, SpacedFieldStyle);
                AddLabel(builder, 17, "Extension2 Approved By", LightLabelStyle);
                AddTextBox(builder, 18, deviationMasterTable.Extension2ApprovedBy,
                    value => deviationMasterTable.Extension2ApprovedBy = value, () => deviationMasterTable.Extension2ApprovedBy, SpacedFieldStyle);
                AddLabel(builder, 19, "Extension2 Approval Date", LightLabelStyle);
                AddDatePicker(builder, 20, deviationMasterTable.Extension2ApprovalDateTime,
                    value => deviationMasterTable.Extension2ApprovalDateTime = value, () => deviationMasterTable.Extension2ApprovalDateTime, SpacedFieldStyle);
            }

            AddLabel(builder, 21, "Extension3 Required", LightLabelStyle);
            AddDropDown(builder, 22, new[] { "Yes", "No" }, deviationMasterTable.Extension3Required,
                value => deviationMasterTable.Extension3Required = value, () => deviationMasterTable.Extension3Required,
                "width:100%; margin-top:15px");
            // Same rule as the first block, using sequence numbers 23 to 30.
            if (deviationMasterTable.Extension3Required == "Yes")
            {
                AddLabel(builder, 23, "Extension3 Justification", LightLabelStyle);
                AddTextArea(builder, 24, deviationMasterTable.Extension3Justification,
                    value => deviationMasterTable.Extension3Justification = value, () => deviationMasterTable.Extension3Justification,
                    style: SpacedFieldStyle, rows: 2);
                AddLabel(builder, 25, "Extension3 Target Date", LightLabelStyle);
                AddDatePicker(builder, 26, deviationMasterTable.Extension3TargetDate,
                    value => deviationMasterTable.Extension3TargetDate = value, () => deviationMasterTable.Extension3TargetDate, SpacedFieldStyle);
                AddLabel(builder, 27, "Extension3 Approved By", LightLabelStyle);
                AddTextBox(builder, 28, deviationMasterTable.Extension3ApprovedBy,
                    value => deviationMasterTable.Extension3ApprovedBy = value, () => deviationMasterTable.Extension3ApprovedBy, SpacedFieldStyle);
                AddLabel(builder, 29, "Extension3 Approval Date", LightLabelStyle);
                AddDatePicker(builder, 30, deviationMasterTable.Extension3ApprovalDateTime,
                    value => deviationMasterTable.Extension3ApprovalDateTime = value, () => deviationMasterTable.Extension3ApprovalDateTime, SpacedFieldStyle);
            }
        }

        /// <summary>
        /// A single text area holding the final closure remark, with no section title.
        /// </summary>
        private void BuildClosure(RenderTreeBuilder builder)
        {
            AddLabel(builder, 0, "Closer Review & Commands", LightLabelStyle);
            AddTextArea(builder, 1, deviationMasterTable.FinalClosureRemark,
                value => deviationMasterTable.FinalClosureRemark = value, () => deviationMasterTable.FinalClosureRemark,
                style: SpacedFieldStyle, placeholder: "Review & Commands");
        }

        /// <summary>
        /// Side panel with the identifying number, the workflow status and dates, and the save and
        /// cancel buttons.
        /// </summary>
        private void BuildStatusPanel(RenderTreeBuilder builder)
        {
            AddSectionTitle(builder, 0, "Status");

            AddLabel(builder, 1, "Deviation Number", LabelStyle);
            // The deviation number is editable here. Adding an action or reloading the grid uses
            // the current value of this property, so an edited number is what the add dialog and
            // the reloads receive.
            AddTextBox(builder, 2, deviationMasterTable.DeviationNumber,
                value => deviationMasterTable.DeviationNumber = value, () => deviationMasterTable.DeviationNumber);

            AddLabel(builder, 3, "Workflow Status", SpacedLabelStyle);
            // Uses the same three-value status list as the reviews; its change handler stamps
            // closure fields only for "Closed".
            AddDropDown(builder, 4, status, deviationMasterTable.WorkflowStatus,
                value => deviationMasterTable.WorkflowStatus = value, () => deviationMasterTable.WorkflowStatus,
                change: OnWorkflowStatusChanged);

            AddLabel(builder, 5, "Created Date", SpacedLabelStyle);
            AddDatePicker(builder, 6, deviationMasterTable.CreatedDate,
                value => deviationMasterTable.CreatedDate = value, () => deviationMasterTable.CreatedDate);

            AddLabel(builder, 7, "Last Updated Date", SpacedLabelStyle);
            // Read-only because OnInitializedAsync sets this value to the load time, and the user
            // is not meant to change it here.
            AddDatePicker(builder, 8, deviationMasterTable.LastUpdatedDate,
                value => deviationMasterTable.LastUpdatedDate = value, () => deviationMasterTable.LastUpdatedDate, readOnly: true);

            AddLabel(builder, 9, "Closure Date", SpacedLabelStyle);
            // Still editable by hand even though choosing "Closed" overwrites it with the current
            // time.
            AddDatePicker(builder, 10, deviationMasterTable.ClosureDate,
                value => deviationMasterTable.ClosureDate = value, () => deviationMasterTable.ClosureDate);

            builder.OpenComponent<RadzenButton>(11);
            builder.AddComponentParameter(12, "Text", "Update Deviation");
            builder.AddComponentParameter(13, "Icon", "save");
            builder.AddComponentParameter(14, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(15, "Style", "width:100%; margin-top:20px");
            // A submit-type button, so it triggers the form's Submit callback rather than a Click
            // handler.
            builder.AddComponentParameter(16, "ButtonType", ButtonType.Submit);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(17);
            builder.AddComponentParameter(18, "Text", "Cancel");
            builder.AddComponentParameter(19, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(20, "Style", "width:100%; margin-top:8px");
            // A plain click handler that is not tied to form submission, so it leaves without
            // saving.
            builder.AddComponentParameter(21, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one content fragment in a styled card. The region gives the card's internal frames
        /// their own sequence space, so one call site's numbers cannot clash with another card's.
        /// </summary>
        private static void AddCard(RenderTreeBuilder builder, int sequence, string style, RenderFragment content)
        {
            // The sequence passed in marks the whole region in the parent's numbering, so callers
            // only need distinct numbers per call, not per frame.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "Style", style);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Section heading in the shared bold blue subtitle style, inside its own region.
        /// </summary>
        private static void AddSectionTitle(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "TextStyle", TextStyle.Subtitle1);
            builder.AddComponentParameter(3, "Style", "font-weight:600; margin-bottom:15px; color:#0332ff");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Plain text label with a caller-chosen style, inside its own region.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Style", style);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Places a label and text box in a column 4 of 12 units wide. The value, setter and
        /// expression are passed straight to AddTextBox inside the nested fragment.
        /// </summary>
        private void AddTextBoxColumn(RenderTreeBuilder builder, int sequence, string label, string labelStyle,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "SizeMD", (int?)4);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(column =>
            {
                AddLabel(column, 0, label, labelStyle);
                AddTextBox(column, 1, value, setValue, valueExpression);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds a text box through a value, ValueChanged and ValueExpression triple: the setter
        /// writes into the record, and the expression identifies the field to the form's
        /// EditContext. Creating the callback with this as receiver makes the component re-render
        /// after each change.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue,
            Expression<Func<string>> valueExpression, string style = "width:100%")
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", style);
            builder.AddComponentParameter(2, "Value", value);
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Rows and Placeholder are added only when supplied, so otherwise the text area's own
        /// defaults apply. Their fixed sequence numbers 1 and 2 may be skipped without breaking the
        /// diff.
        /// </summary>
        private void AddTextArea(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue,
            Expression<Func<string>> valueExpression, string style = "width:100%", int? rows = null, string placeholder = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTextArea>(0);
            if (rows.HasValue)
            {
                builder.AddComponentParameter(1, "Rows", rows.Value);
            }
            if (placeholder != null)
            {
                builder.AddComponentParameter(2, "Placeholder", placeholder);
            }
            builder.AddComponentParameter(3, "Style", style);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic over the bound type so nullable and non-nullable date properties share one
        /// helper. Dates display as day/month/four-digit year. ReadOnly is passed only when true,
        /// otherwise the picker's default applies.
        /// </summary>
        private void AddDatePicker<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue,
            Expression<Func<TValue>> valueExpression, string style = "width:100%", bool readOnly = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
            builder.AddComponentParameter(2, "Style", style);
            if (readOnly)
            {
                builder.AddComponentParameter(3, "ReadOnly", true);
            }
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The dropdown lists the given strings and binds the selected string into the record. The
        /// optional Change handler is added only when supplied and receives the selected value as
        /// object. Both it and ValueChanged fire on a user selection, which is why the handlers
        /// read their argument rather than the property.
        /// </summary>
        private void AddDropDown(RenderTreeBuilder builder, int sequence, IEnumerable<string> data, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression, string style = "width:100%", Action<object> change = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Style", style);
            if (change != null)
            {
                builder.AddComponentParameter(3, "Change", EventCallback.Factory.Create<object>(this, change));
            }
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one grid column. Property, Width and Template are each set only when non-null, so a
        /// column can be bound by property name, drawn by template, or both.
        /// </summary>
        private static void AddActionColumn(RenderTreeBuilder builder, int sequence, string property, string title,
            string width = null, RenderFragment<DeviationAction> template = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<DeviationAction>>(0);
            if (property != null)
            {
                builder.AddComponentParameter(1, "Property", property);
            }
            builder.AddComponentParameter(2, "Title", title);
            if (width != null)
            {
                builder.AddComponentParameter(3, "Width", width);
            }
            if (template != null)
            {
                builder.AddComponentParameter(4, "Template", template);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
