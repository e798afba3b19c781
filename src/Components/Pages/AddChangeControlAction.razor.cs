/*
 * Creates one change-control action record through an authorized page that is shown and closed as
 * a dialog. OnInitializedAsync prepares a new model with status "Pending", copies in any CcfNumber
 * parameter and loads Azure AD users from one department to fill the Responsible Person list.
 * BuildRenderTree builds the alert, form and buttons by hand with RenderTreeBuilder. BuildFields
 * adds each field through AddFormField, using the TextBox and DatePicker fragment factories, and
 * every input reads and writes the shared changeControlAction. Save runs FormSubmit, which stores
 * the record and closes the dialog with it, while Cancel closes the dialog with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using BriviTro.Data;
using BriviTro.Models.AOLCCF;
using BriviTro.Models.LANRAVEX_Azure_User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;


namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-change-control-action")]
    public class AddChangeControlAction : ComponentBase
    {


        List<AzureAdUser> azureUsersForDropdown;
        /// <summary>
        /// Wrapper that gives the Responsible Person dropdown a property called Name, which it uses
        /// as both its text and its value.
        /// </summary>
        public class UserDropdownItem
        {
            public string Name { get; set; }
        }
        /// <summary>
        /// Starts as an empty list so the dropdown has data on the first render, before the user
        /// load in OnInitializedAsync finishes.
        /// </summary>
        List<UserDropdownItem> userList = new List<UserDropdownItem>();


        List<string> level = new List<string>
    {
        "Major",
        "Minor"
    };



        /// <summary>
        /// Options for the Responsible Department dropdown; the chosen string is stored as it is on
        /// the model.
        /// </summary>
        List<string> dept = new List<string>
    {
        "Civil",

        "Mechanical",
        "Electrical",
        "Instrumentation",
        "HVAC",
        "Lab Furniture",
        "Utility",
        "Safety",
        "Others"
    };

        List<string> related = new List<string>
    {
          "SOP",
          "Farmet",
          "Process",
          "BMR/MFR",
          "Specification",
          "STP",
          "Equipment/Instrument",
          "Validation",
          "Qualification",
          "CSV",
          "Software",
          "Utility",
          "Facility/Layout",
          "Vendor",
          "RDS",
          "Others"
    };


        List<string> status = new List<string>
    {
        "Rejected",
        "In Progress",
        "Hold",
        "Completed"
    };

        List<string> cate = new List<string>
    {
        "Permenent",
        "Temporary"
    };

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
        public AOLCCFService AOLCCFService { get; set; }

        [Inject]
        public AOL_Azure_UserService LANRAVEX_Azure_UserService { get; set; }

        /// <summary>
        /// Read only in OnInitializedAsync, which runs once, so a later change to this parameter
        /// does not update the model.
        /// </summary>
        [Parameter]
        public string CcfNumber { get; set; }

        /// <summary>
        /// Set only when saving fails and read as the alert's Visible flag; nothing in this class
        /// sets it back to false.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.AOLCCF.ChangeControlAction changeControlAction;

        protected override async Task OnInitializedAsync()
        {
            // Created before the first await, because Blazor can render while the user query is
            // pending and BuildFields dereferences this model without a null check.
            changeControlAction = new BriviTro.Models.AOLCCF.ChangeControlAction();
            // Action Status is one of the hidden fields in BuildFields, so the form does not show
            // this default.
            changeControlAction.ActionStatus = "Pending";



            // A missing or empty parameter leaves CcfNumber for the user to type, and the required
            // validator on that field blocks an empty submit.
            if (!string.IsNullOrEmpty(CcfNumber))
            {
                changeControlAction.CcfNumber = CcfNumber;
            }

            // The filter string's @0 placeholder is matched to the single entry in
            // FilterParameters, so only users in that department are returned, sorted by display
            // name.
            azureUsersForDropdown = (await LANRAVEX_Azure_UserService
      .GetAzureAdUsers(new Query
      {
          Filter = @"i => i.Department == @0",
          FilterParameters = new object[] { "Engineering & Maintenance" },
          OrderBy = "DisplayName"
      })).ToList();

            // Keeps only each user's display name, so two users with the same display name give
            // two identical entries.
            userList = azureUsersForDropdown
            .Select(x => new UserDropdownItem
            {
                Name = x.DisplayName
            })
            .ToList();

        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Runs only after the form passes validation, because it is wired to the form's Submit
        /// callback.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The dialog is closed only after this call returns; if it throws, the dialog
                // stays open and the error alert is shown.
                await AOLCCFService.CreateChangeControlAction(changeControlAction);
                // Hands the saved model back to whoever opened the dialog as its result.
                DialogService.Close(changeControlAction);
            }
            catch (Exception ex)
            {
                // Blazor re-renders after an event handler finishes, so the alert appears as soon
                // as this handler returns.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the caller the dialog was cancelled and nothing was saved.
            DialogService.Close(null);
        }

        /// <summary>
        /// The sequence numbers are fixed literals for each source position, which lets Blazor's
        /// diffing match the same element from one render to the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add ChangeControlAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(0);
                column.AddAttribute(1, "Shade", Shade.Lighter);
                column.AddAttribute(2, "Variant", Variant.Flat);
                column.AddAttribute(3, "Size", AlertSize.Small);
                column.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
                column.AddAttribute(5, "Visible", errorVisible);
                column.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save ChangeControlAction")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.AOLCCF.ChangeControlAction>>(7);
                column.AddAttribute(8, "Data", changeControlAction);
                // The form is shown only when a model exists; OnInitializedAsync sets one before
                // the first render.
                column.AddAttribute(9, "Visible", changeControlAction != null);
                // The callback is created with this component as its receiver, so the component
                // re-renders after FormSubmit finishes.
                column.AddAttribute(10, "Submit", EventCallback.Factory.Create<BriviTro.Models.AOLCCF.ChangeControlAction>(this, FormSubmit));
                column.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(0);
                    // Passes BuildFields as a method group, so the fields are rebuilt from the
                    // current model on every render.
                    form.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(2);
                    form.AddAttribute(3, "Style", "margin-top:1rem;");
                    form.AddAttribute(4, "Orientation", Orientation.Horizontal);
                    form.AddAttribute(5, "AlignItems", AlignItems.Center);
                    form.AddAttribute(6, "JustifyContent", JustifyContent.End);
                    form.AddAttribute(7, "Gap", "0.5rem");
                    form.AddAttribute(8, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(0);
                        buttons.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
                        // A submit-type button makes the form validate and then raise Submit,
                        // which calls FormSubmit; Cancel below is a plain button with a click
                        // handler.
                        buttons.AddAttribute(2, "ButtonType", ButtonType.Submit);
                        buttons.AddAttribute(3, "Icon", "save");
                        buttons.AddAttribute(4, "Text", "Save");
                        buttons.AddAttribute(5, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(6);
                        buttons.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddAttribute(8, "Text", "Cancel");
                        buttons.AddAttribute(9, "Variant", Variant.Flat);
                        buttons.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder fields)
        {
            // The bool argument controls only whether the field is visible, not whether it is
            // required; this is the only field with a validator.
            AddFormField(fields, 0, "Ccf Number", true,
                TextBox("CcfNumber", changeControlAction.CcfNumber, value => changeControlAction.CcfNumber = value, () => changeControlAction.CcfNumber),
                helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(0);
                    // This must equal the Name given to the TextBox above, because the validator
                    // locates the input it checks by that name.
                    helper.AddAttribute(1, "Component", "CcfNumber");
                    helper.AddAttribute(2, "Text", "CcfNumber is required");
                    helper.CloseComponent();
                });

            AddFormField(fields, 1, "Action Description", true,
                TextBox("ActionDescription", changeControlAction.ActionDescription, value => changeControlAction.ActionDescription = value, () => changeControlAction.ActionDescription));

            // A dropdown cannot be made with TextBox or DatePicker, so this field builds its own
            // fragment inline and binds it to the model the same way.
            AddFormField(fields, 2, "Responsible Department", true, dropDown =>
            {
                dropDown.OpenComponent<RadzenDropDown<string>>(0);
                dropDown.AddAttribute(1, "Data", dept);
                dropDown.AddAttribute(2, "Style", "display: block; width: 100%");
                dropDown.AddAttribute(3, "Name", "ResponsibleDepartment");
                dropDown.AddAttribute(4, "Value", changeControlAction.ResponsibleDepartment);
                dropDown.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => changeControlAction.ResponsibleDepartment = value));
                dropDown.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => changeControlAction.ResponsibleDepartment));
                dropDown.CloseComponent();
            });

            AddFormField(fields, 3, "Responsible Person", true, dropDown =>
            {
                dropDown.OpenComponent<RadzenDropDown<string>>(0);
                // Both TextProperty and ValueProperty are Name, so the model stores the chosen
                // user's display name, not an id; AllowFiltering lets typing narrow the list.
                dropDown.AddAttribute(1, "Data", userList);
                dropDown.AddAttribute(2, "TextProperty", "Name");
                dropDown.AddAttribute(3, "ValueProperty", "Name");
                dropDown.AddAttribute(4, "AllowFiltering", true);
                dropDown.AddAttribute(5, "Style", "display:block;width:100%;");
                dropDown.AddAttribute(6, "Name", "ResponsiblePerson");
                dropDown.AddAttribute(7, "Value", changeControlAction.ResponsiblePerson);
                dropDown.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => changeControlAction.ResponsiblePerson = value));
                dropDown.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => changeControlAction.ResponsiblePerson));
                dropDown.CloseComponent();
            });

            AddFormField(fields, 4, "Target Date", true,
                DatePicker("TargetDate", changeControlAction.TargetDate, value => changeControlAction.TargetDate = value, () => changeControlAction.TargetDate));

            // Fields from here to the end pass false, so they are rendered hidden and only the
            // first five fields are shown.
            AddFormField(fields, 5, "Completion Date", false,
                DatePicker("CompletionDate", changeControlAction.CompletionDate, value => changeControlAction.CompletionDate = value, () => changeControlAction.CompletionDate));

            AddFormField(fields, 6, "Attachment File Name", false,
                TextBox("AttachmentFileName", changeControlAction.AttachmentFileName, value => changeControlAction.AttachmentFileName = value, () => changeControlAction.AttachmentFileName));

            AddFormField(fields, 7, "Action Status", false,
                TextBox("ActionStatus", changeControlAction.ActionStatus, value => changeControlAction.ActionStatus = value, () => changeControlAction.ActionStatus));

            AddFormField(fields, 8, "Accepted By", false,
                TextBox("AcceptedBy", changeControlAction.AcceptedBy, value => changeControlAction.AcceptedBy = value, () => changeControlAction.AcceptedBy));

            AddFormField(fields, 9, "Acceptance Status", false,
                TextBox("AcceptanceStatus", changeControlAction.AcceptanceStatus, value => changeControlAction.AcceptanceStatus = value, () => changeControlAction.AcceptanceStatus));

            AddFormField(fields, 10, "Acceptance Date", false,
                DatePicker("AcceptanceDate", changeControlAction.AcceptanceDate, value => changeControlAction.AcceptanceDate = value, () => changeControlAction.AcceptanceDate));

            AddFormField(fields, 11, "Acceptance Remarks", false,
                TextBox("AcceptanceRemarks", changeControlAction.AcceptanceRemarks, value => changeControlAction.AcceptanceRemarks = value, () => changeControlAction.AcceptanceRemarks));

            AddFormField(fields, 12, "Approver Name", false,
                TextBox("ApproverName", changeControlAction.ApproverName, value => changeControlAction.ApproverName = value, () => changeControlAction.ApproverName));

            AddFormField(fields, 13, "Approval Role", false,
                TextBox("ApprovalRole", changeControlAction.ApprovalRole, value => changeControlAction.ApprovalRole = value, () => changeControlAction.ApprovalRole));

            AddFormField(fields, 14, "Approval Status", false,
                TextBox("ApprovalStatus", changeControlAction.ApprovalStatus, value => changeControlAction.ApprovalStatus = value, () => changeControlAction.ApprovalStatus));

            AddFormField(fields, 15, "Approval Comments", false,
                TextBox("ApprovalComments", changeControlAction.ApprovalComments, value => changeControlAction.ApprovalComments = value, () => changeControlAction.ApprovalComments));

            AddFormField(fields, 16, "Approval Date", false,
                DatePicker("ApprovalDate", changeControlAction.ApprovalDate, value => changeControlAction.ApprovalDate = value, () => changeControlAction.ApprovalDate));

            AddFormField(fields, 17, "Created Date", false,
                DatePicker("CreatedDate", changeControlAction.CreatedDate, value => changeControlAction.CreatedDate = value, () => changeControlAction.CreatedDate));

            AddFormField(fields, 18, "Last Updated Date", false,
                DatePicker("LastUpdatedDate", changeControlAction.LastUpdatedDate, value => changeControlAction.LastUpdatedDate = value, () => changeControlAction.LastUpdatedDate));
        }

        /// <summary>
        /// Wraps one input in an outlined RadzenFormField with a label and an optional helper
        /// fragment below it.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string label, bool visible, RenderFragment input, RenderFragment helper = null)
        {
            // A region gives each call its own sequence-number space, so the fixed numbers 0 to 5
            // below can repeat across the nineteen calls without confusing the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            // Visible is added only when false; visible fields leave the attribute out and keep
            // the component's default, and skipping sequence 3 is allowed because sequence numbers
            // only need to increase.
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", input);
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that captures the value read when BuildFields ran; since BuildFields
        /// runs on every render, the box always shows the current model value.
        /// </summary>
        private RenderFragment TextBox(string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "display: block; width: 100%");
            builder.AddAttribute(2, "Name", name);
            builder.AddAttribute(3, "Value", value);
            // Each field's setter lambda writes straight into changeControlAction, and using this
            // as the receiver makes the page re-render after every edit.
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // The expression tells the form's EditContext which model property this input stands
            // for, which validation needs.
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Same pattern as TextBox, for nullable dates, so a field can be left with no date.
        /// </summary>
        private RenderFragment DatePicker(string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            // Day first, then month, then a four-digit year, with two-digit day and month.
            builder.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(2, "Style", "display: block; width: 100%");
            builder.AddAttribute(3, "Name", name);
            builder.AddAttribute(4, "Value", (object)value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
