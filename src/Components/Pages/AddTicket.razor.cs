/*
 * Collects a new ticket in a dialog whose UI is built in C# with RenderTreeBuilder.
 * OnInitializedAsync seeds a Ticket with the current user, timestamps and fixed defaults.
 * BuildRenderTree lays out titled sections through AddSection and AddField, whose controls come
 * from TextBox and DropDown and write straight into ticket. FormSubmit asks AOL_TICKETService for
 * the next ticket number, stores it on the ticket, creates the ticket and closes the dialog with
 * it; any exception shows the danger alert instead and keeps the dialog open.
 */
using BriviTro.Models.LANRAVEX_TICKET;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    // The dialog Tickets and the user's hub open: contact & location, equipment, work details, permit & CCF flags; status Open.
    [Authorize]
    [Route("/add-ticket")]
    public class AddTicket : ComponentBase
    {
        /// <summary>
        /// Set to true in FormSubmit's catch block and read by the alert's Visible parameter on the
        /// next render.
        /// </summary>
        protected bool errorVisible;
        protected Ticket ticket;

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        public AOL_TICKETService AOL_TICKETService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Option lists for the dropdowns. Each list is passed as Data, so a dropdown offers only
        /// these strings.
        /// </summary>
        private List<string> priorities = new() { "Low", "Medium", "High", "Critical" };

        private List<string> departments = new() { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Hydrogen Lab", "Lab Furniture", "Utility", "Safety", "Plumbing", "Others" };

        private List<string> workTypes = new() { "Break Down", "New Requirements", "New Installation", "Service", "Routine Activity", "Others" };

        /// <summary>
        /// Yes/No choices shared by both the work permit dropdown and the CCF dropdown; the No
        /// defaults set in OnInitializedAsync match one of these entries.
        /// </summary>
        private List<string> used = new() { "Yes", "No" };

        protected override async Task OnInitializedAsync()
        {
            // LoggedBy uses a null-conditional read, so with no current user it becomes null
            // instead of throwing. There is no await, so the ticket exists before the first render
            // and the form's Visible check passes at once.
            ticket = new Ticket
            {
                LoggedBy = Security.User?.Name,
                CreatedAt = DateTime.Now,
                UpdatedAt = DateTime.Now,
                TicketStatus = "Open",
                WorkPermitRequired = "No",
                Ccfrequired = "No"
            };
        }

        protected async Task FormSubmit()
        {
            try
            {
                // The number is fetched at submit time, after validation has passed, rather than
                // during initialisation. If CreateTicket then throws, the number stays on the
                // ticket; a retry fetches a fresh number and overwrites it.
                ticket.TicketNumber = await AOL_TICKETService.GenerateNextTicketNumberAsync();
                await AOL_TICKETService.CreateTicket(ticket);

                // Returning the ticket through Close gives the caller the created record,
                // including its generated number, whereas Cancel returns null.
                DialogService.Close(ticket);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// AddComponentParameter is used for component parameters and AddAttribute for the
        /// ChildContent fragments. Every sequence number here is a fixed literal tied to its source
        /// position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save Ticket")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<Ticket>>(8);
            builder.AddComponentParameter(9, "Data", ticket);
            builder.AddComponentParameter(10, "Visible", ticket != null);
            // The parameterless Func<Task> is adapted to the EventCallback<Ticket> that Submit
            // expects, and the submitted object is ignored because FormSubmit works on the field.
            builder.AddComponentParameter(11, "Submit", EventCallback.Factory.Create<Ticket>(this, new Func<Task>(FormSubmit)));
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // AddSection writes into the form builder at sequences 0 to 3, and the button
                // stack follows at 4. Each section lambda receives the row builder, so its
                // AddField calls count from 0 again.
                AddSection(form, 0, "Contact & Location", row =>
                {
                    // A non-null second-to-last argument gives the field a required validator. All
                    // four contact and location fields are required, while the equipment fields
                    // below pass null and stay optional.
                    AddField(row, 0, "Contact Person", "ContactPerson", TextBox("ContactPerson", ticket.ContactPerson, v => ticket.ContactPerson = v, () => ticket.ContactPerson));
                    AddField(row, 1, "Contact Number", "ContactNumber", TextBox("ContactNumber", ticket.ContactNumber, v => ticket.ContactNumber = v, () => ticket.ContactNumber));
                    AddField(row, 2, "Department Name", "DepartmentName", DropDown(departments, "DepartmentName", ticket.DepartmentName, v => ticket.DepartmentName = v, () => ticket.DepartmentName));
                    AddField(row, 3, "Work Location", "WorkLocation", TextBox("WorkLocation", ticket.WorkLocation, v => ticket.WorkLocation = v, () => ticket.WorkLocation));
                });
                AddSection(form, 1, "Equipment Details", row =>
                {
                    AddField(row, 0, "Equipment ID", null, TextBox("EquipmentId", ticket.EquipmentId, v => ticket.EquipmentId = v, () => ticket.EquipmentId));
                    AddField(row, 1, "Equipment Name", null, TextBox("EquipmentMake", ticket.EquipmentMake, v => ticket.EquipmentMake = v, () => ticket.EquipmentMake));
                    AddField(row, 2, "Other Details", null, TextBox("EquipmentModel", ticket.EquipmentModel, v => ticket.EquipmentModel = v, () => ticket.EquipmentModel));
                });
                AddSection(form, 2, "Work Details", row =>
                {
                    AddField(row, 0, "Work Type", "WorkType", DropDown(workTypes, "WorkType", ticket.WorkType, v => ticket.WorkType = v, () => ticket.WorkType));
                    AddField(row, 1, "Priority", "Priority", DropDown(priorities, "Priority", ticket.Priority, v => ticket.Priority = v, () => ticket.Priority));
                    // multiline switches this input to a text area but keeps the same Name, so the
                    // required validator still finds it.
                    AddField(row, 2, "Work Description", "WorkDescription", TextBox("WorkDescription", ticket.WorkDescription, v => ticket.WorkDescription = v, () => ticket.WorkDescription, multiline: true));
                });
                AddSection(form, 3, "Work Permit & CCF", row =>
                {
                    AddField(row, 0, "Work Permit Required", null, DropDown(used, "WorkPermitRequired", ticket.WorkPermitRequired, v => ticket.WorkPermitRequired = v, () => ticket.WorkPermitRequired));
                    AddField(row, 1, "Permit Reference Number", null, TextBox("WorkPermitReferenceNumber", ticket.WorkPermitReferenceNumber, v => ticket.WorkPermitReferenceNumber = v, () => ticket.WorkPermitReferenceNumber));
                    AddField(row, 2, "CCF Required", null, DropDown(used, "Ccfrequired", ticket.Ccfrequired, v => ticket.Ccfrequired = v, () => ticket.Ccfrequired));
                    AddField(row, 3, "CCF Reference Number", null, TextBox("CcfreferenceNumber", ticket.CcfreferenceNumber, v => ticket.CcfreferenceNumber = v, () => ticket.CcfreferenceNumber));
                    // disabled shows the Open status set at initialisation without letting it be
                    // edited.
                    AddField(row, 4, "Ticket Status", null, TextBox("TicketStatus", ticket.TicketStatus, v => ticket.TicketStatus = v, () => ticket.TicketStatus, disabled: true));
                });

                form.OpenComponent<RadzenStack>(4);
                form.AddComponentParameter(5, "Style", "margin-top:1rem;");
                form.AddComponentParameter(6, "Orientation", Orientation.Horizontal);
                form.AddComponentParameter(7, "JustifyContent", JustifyContent.End);
                form.AddComponentParameter(8, "Gap", "0.5rem");
                form.AddAttribute(9, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenButton>(10);
                    buttons.AddComponentParameter(11, "ButtonStyle", ButtonStyle.Primary);
                    buttons.AddComponentParameter(12, "ButtonType", ButtonType.Submit);
                    buttons.AddComponentParameter(13, "Icon", "save");
                    buttons.AddComponentParameter(14, "Text", "Save Ticket");
                    buttons.AddComponentParameter(15, "Variant", Variant.Flat);
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(16);
                    buttons.AddComponentParameter(17, "ButtonStyle", ButtonStyle.Light);
                    buttons.AddComponentParameter(18, "Text", "Cancel");
                    buttons.AddComponentParameter(19, "Variant", Variant.Flat);
                    buttons.AddComponentParameter(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(CancelButtonClick)));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void AddSection(RenderTreeBuilder builder, int sequence, string title, RenderFragment fields)
        {
            // OpenRegion gives the section its own sequence-number space, so the fixed numbers 0
            // to 6 inside can repeat on every call without confusing Blazor's diff. Only the
            // caller's sequence argument must differ between sections.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddComponentParameter(1, "Text", title);
            builder.AddComponentParameter(2, "TextStyle", TextStyle.Subtitle1);
            builder.AddComponentParameter(3, "Style", "font-weight:700; margin:12px 0 4px 0;");
            builder.CloseComponent();
            builder.OpenComponent<RadzenRow>(4);
            builder.AddComponentParameter(5, "Gap", "1rem");
            builder.AddAttribute(6, "ChildContent", fields);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // requiredComponent: the Name of the control that must not stay empty, or null.
        private static void AddField(RenderTreeBuilder builder, int sequence, string text, string requiredComponent, RenderFragment control)
        {
            // The region again isolates the inner numbering, so AddField can be called repeatedly
            // on one row builder with just the sequence argument changing.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenColumn>(0);
            // Size 12 with SizeMD 6 gives one field per line on small screens and two per row from
            // medium screens up. The five Work Permit & CCF fields therefore take two full rows
            // and half of a third.
            builder.AddComponentParameter(1, "Size", 12);
            builder.AddComponentParameter(2, "SizeMD", 6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenFormField>(0);
                column.AddComponentParameter(1, "Text", text);
                column.AddComponentParameter(2, "Variant", Variant.Text);
                column.AddComponentParameter(3, "Style", "width:100%");
                column.AddAttribute(4, "ChildContent", control);
                if (requiredComponent != null)
                {
                    // The message uses the visible label, while Component uses the control Name.
                    // For example, label Contact Person with Name ContactPerson gives the text
                    // Contact Person is required.
                    column.AddAttribute(5, "Helper", (RenderFragment)(helper =>
                    {
                        helper.OpenComponent<RadzenRequiredValidator>(0);
                        helper.AddComponentParameter(1, "Component", requiredComponent);
                        helper.AddComponentParameter(2, "Text", $"{text} is required");
                        helper.CloseComponent();
                    }));
                }
                column.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private RenderFragment TextBox(string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool disabled = false, bool multiline = false) => builder =>
        {
            // Both controls receive the same parameters below, so one method covers single-line
            // and multi-line text.
            if (multiline) builder.OpenComponent<RadzenTextArea>(0); else builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Name", name);
            builder.AddComponentParameter(2, "Style", "width:100%");
            // Disabled is passed on every call, as false by default, rather than only when set.
            builder.AddComponentParameter(3, "Disabled", disabled);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        private RenderFragment DropDown(IEnumerable<string> data, string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            // Data supplies the fixed option list, and Name lets a required validator in the same
            // form find this dropdown.
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "Style", "width:100%");
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
