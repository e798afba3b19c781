/*
 * Shows a small dialog with two date pickers and a dropdown of export kinds, drawn by hand in
 * BuildRenderTree, and hands the choices back through DialogService. Each picker and the dropdown
 * write straight into From, To or ExportType through ValueChanged callbacks. Export closes the
 * dialog with an anonymous object of those three values, and Cancel closes it with null so the
 * opener can tell the two apart. From and To start null, so an export result can carry empty
 * dates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // Date range and kind ("Due" or "Completed") of EquipmentMasters' "Custom Date" export: closes with From, To, ExportType.
    public class ExportCustomDate : ComponentBase
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        protected DateTime? From { get; set; }
        protected DateTime? To { get; set; }
        /// <summary>
        /// Starts as "Due", the first entry of exportTypes, so the dropdown shows a selection
        /// before the user picks one.
        /// </summary>
        protected string ExportType { get; set; } = "Due";

        /// <summary>
        /// Static and shared by every instance; these two strings are the only values the dropdown
        /// offers.
        /// </summary>
        private static readonly List<string> exportTypes = new List<string> { "Due", "Completed" };

        protected void ExportClick(MouseEventArgs args)
        {
            // The member names of this anonymous result come from the property names, so renaming
            // From, To or ExportType changes what the opener receives.
            DialogService.Close(new { From, To, ExportType });
        }

        protected void CancelButtonClick(MouseEventArgs args)
        {
            // A null result marks a cancelled dialog.
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(stack =>
            {
                // AddFormField uses sequence, sequence+1 and sequence+2, so each call takes three
                // numbers: From uses 2–4, To 6–8 and Export 10–12, and the button stack starts at
                // 14; the numbers must stay fixed per position for Blazor's diffing.
                AddFormField(stack, 2, "From Date", DatePicker(From, v => From = v));
                AddFormField(stack, 6, "To Date", DatePicker(To, v => To = v));
                AddFormField(stack, 10, "Export", field =>
                {
                    // This fragment is rendered as its own region, so its sequence numbers start
                    // again at 0.
                    field.OpenComponent<RadzenDropDown<string>>(0);
                    field.AddAttribute(1, "Data", exportTypes);
                    field.AddAttribute(2, "Value", ExportType);
                    // Creating the callback with this as receiver makes the component re-render
                    // after ExportType is set.
                    field.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ExportType = v));
                    field.AddAttribute(4, "Style", "width:100%");
                    field.CloseComponent();
                });

                stack.OpenComponent<RadzenStack>(14);
                stack.AddAttribute(15, "Orientation", Orientation.Horizontal);
                stack.AddAttribute(16, "JustifyContent", JustifyContent.End);
                stack.AddAttribute(17, "Gap", "0.5rem");
                stack.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenButton>(19);
                    buttons.AddAttribute(20, "ButtonStyle", ButtonStyle.Primary);
                    buttons.AddAttribute(21, "Icon", "get_app");
                    buttons.AddAttribute(22, "Text", "Export");
                    buttons.AddAttribute(23, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ExportClick));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(24);
                    buttons.AddAttribute(25, "ButtonStyle", ButtonStyle.Light);
                    buttons.AddAttribute(26, "Text", "Cancel");
                    buttons.AddAttribute(27, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                    buttons.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a labelled RadzenFormField and consumes the three sequence numbers
        /// starting at sequence.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Captures value when BuildRenderTree runs, so every render makes a fresh fragment holding
        /// the current date; setValue writes the picked date back into From or To.
        /// </summary>
        private RenderFragment DatePicker(DateTime? value, Action<DateTime?> setValue) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddAttribute(1, "Value", value);
            builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(3, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(4, "Style", "width:100%");
            builder.CloseComponent();
        };
    }
}
