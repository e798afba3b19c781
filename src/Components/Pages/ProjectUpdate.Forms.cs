/*
 * Builds the whole Project Update page in C# instead of markup: a page title, a header row, and a
 * Radzen tab strip with four forms for the general, approval, validation and closure records. Each
 * form is assembled from the same small helpers, nested as fieldset, row, sized column, labelled
 * form field and input. Every input binds two-way to one property of its tab's record through a
 * value, a setter lambda and a property expression. A tab's Save button submits its
 * RadzenTemplateForm, which calls that tab's handler. The record fields, the option lists and
 * selectedIndex are state shared with the rest of the component, and they are read again on every
 * render.
 */
using BriviTro;
using BriviTro.Data;
using BriviTro.Models.AOL_Project;
using BriviTro.Services;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using PdfSharpCore.Drawing;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
namespace BriviTro.Components.Pages
{
    public partial class ProjectUpdate : ComponentBase
    {
        /// <summary>
        /// Applied to the card that wraps each tab's form. It adds inner padding, rounded corners
        /// and a soft shadow.
        /// </summary>
        private const string CardStyle = "padding:25px; border-radius:12px; box-shadow:0 4px 20px rgba(0,0,0,0.08)";
        /// <summary>
        /// .NET custom numeric format with no decimal placeholder, so values are rounded to whole
        /// units for display, for example 1500.75 shows as ₹1,501. The group sizes come from the
        /// formatting culture's NumberGroupSizes, not from where the commas sit in the pattern. So
        /// 1234567 shows as ₹1,234,567 under a culture with three-digit groups and as ₹12,34,567
        /// under one with Indian grouping.
        /// </summary>
        private const string CurrencyFormat = "₹#,##,##0";
        /// <summary>
        /// Shared by every input and every form field so each control fills the column it is placed
        /// in.
        /// </summary>
        private const string FullWidth = "width:100%";
        /// <summary>
        /// Bottom margin that separates the fieldsets stacked inside each form.
        /// </summary>
        private const string FieldsetStyle = "margin-bottom:20px";

        /// <summary>
        /// Blazor calls this each time the component renders, so every record value and list is
        /// read fresh each time. Sequence numbers are literal constants per call site because the
        /// render-tree diff matches frames by them. They run 0 to 15 in source order across the
        /// nested fragments.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab's title. Its child content is a fragment that writes
            // the plain text.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Project Update")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(5);
                // Size 12 spans the full grid width, so the heading sits alone on its row.
                row.AddComponentParameter(6, "Size", 12);
                row.AddAttribute(7, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(8);
                    column.AddComponentParameter(9, "Text", "Project Update");
                    column.AddComponentParameter(10, "TextStyle", TextStyle.H5);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTabs>(11);
            builder.AddComponentParameter(12, "Style", "margin-top:1px");
            // The current tab index goes in as SelectedIndex, and the callback on the next line
            // writes user changes back. Without that write-back, any re-render would push the old
            // index back and snap the tabs to the previous selection.
            builder.AddComponentParameter(13, "SelectedIndex", selectedIndex);
            builder.AddComponentParameter(14, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, (Action<int>)(value => selectedIndex = value)));
            // The order of these calls fixes the tab indexes that selectedIndex refers to: General
            // is 0, Approval 1, Validation 2 and Closure 3.
            builder.AddAttribute(15, "Tabs", (RenderFragment)(tabs =>
            {
                // Null visibility means AddTab never sets the form's Visible parameter, so the
                // General form is always rendered. It reads projectsMaster directly, so that
                // record must exist whenever this tab renders.
                AddTab(tabs, "General", projectsMaster, null, FormSubmit, BuildGeneralForm);
                // The last three tabs pass whether their record exists, so a missing record sets
                // the form's Visible to false. The tab header itself is still added, whatever this
                // value is.
                AddTab(tabs, "Approval", projectApproval, projectApproval != null, FormSubmitApproval, BuildApprovalForm);
                AddTab(tabs, "Validation", projectValidation, projectValidation != null, FormSubmitValidation, BuildValidationForm);
                AddTab(tabs, "Closure", projectClosure, projectClosure != null, FormSubmitClosure, BuildClosureForm);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Passed to AddTab as a method group and turned into the form's child content, so it runs
        /// again on every render of the General form. Submitting goes to FormSubmit, which is wired
        /// in the tab call above.
        /// </summary>
        private void BuildGeneralForm(RenderTreeBuilder builder)
        {
            AddFieldset(builder, "Basic Information", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // Project ID stays editable on this tab. The other three tabs show their copy
                    // of the ID disabled.
                    AddField(row, 8, "Project ID", TextBox(projectsMaster.ProjectId, value => projectsMaster.ProjectId = value, () => projectsMaster.ProjectId, rows: "2"));
                    AddField(row, 8, "Project Title", TextArea(2, projectsMaster.ProjectTitle, value => projectsMaster.ProjectTitle = value, () => projectsMaster.ProjectTitle));
                });
                AddRow(fieldset, row =>
                {
                    // Passing a list through data switches the input to an autocomplete. The user
                    // can still type free text, and the list only offers suggestions.
                    AddField(row, 4, "Category", TextBox(projectsMaster.ProjectCategory, value => projectsMaster.ProjectCategory = value, () => projectsMaster.ProjectCategory, data: projectCategories));
                    AddField(row, 4, "Project Type", TextBox(projectsMaster.ProjectType, value => projectsMaster.ProjectType = value, () => projectsMaster.ProjectType, data: projectTypes));
                    AddField(row, 4, "Priority", TextBox(projectsMaster.Priority, value => projectsMaster.Priority = value, () => projectsMaster.Priority, data: priorities));
                });
            });

            AddFieldset(builder, "Location & Ownership", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 4, "Location", TextBox(projectsMaster.Location, value => projectsMaster.Location = value, () => projectsMaster.Location));
                    AddField(row, 4, "Department", TextBox(projectsMaster.RequestingDepartment, value => projectsMaster.RequestingDepartment = value, () => projectsMaster.RequestingDepartment, data: departments));
                    AddField(row, 4, "Project Owner", TextBox(projectsMaster.ProjectOwner, value => projectsMaster.ProjectOwner = value, () => projectsMaster.ProjectOwner));
                });
            });

            AddFieldset(builder, "Timeline", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // All four timeline dates use day-first dd/MM/yyyy. These are the only pickers
                    // given a format; the other tabs leave DateFormat unset and get the picker's
                    // default.
                    AddField(row, 3, "Baseline Start", DatePicker(projectsMaster.BaselineStartDate, value => projectsMaster.BaselineStartDate = value, () => projectsMaster.BaselineStartDate, "dd/MM/yyyy"));
                    AddField(row, 3, "Baseline End", DatePicker(projectsMaster.BaselineEndDate, value => projectsMaster.BaselineEndDate = value, () => projectsMaster.BaselineEndDate, "dd/MM/yyyy"));
                    AddField(row, 3, "Expected Start", DatePicker(projectsMaster.ExpectedStartDate, value => projectsMaster.ExpectedStartDate = value, () => projectsMaster.ExpectedStartDate, "dd/MM/yyyy"));
                    AddField(row, 3, "Expected Completion", DatePicker(projectsMaster.ExpectedCompletion, value => projectsMaster.ExpectedCompletion = value, () => projectsMaster.ExpectedCompletion, "dd/MM/yyyy"));
                });
            });

            AddFieldset(builder, "Budget Details", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // The budget amounts are nullable decimals, so clearing a field stores null
                    // rather than zero.
                    AddField(row, 4, "Estimated Budget", Currency(projectsMaster.EstimatedBudget, value => projectsMaster.EstimatedBudget = value, () => projectsMaster.EstimatedBudget));
                    AddField(row, 4, "Approved Budget", Currency(projectsMaster.ApprovedBudget, value => projectsMaster.ApprovedBudget = value, () => projectsMaster.ApprovedBudget));
                    AddField(row, 4, "Actual Budget", Currency(projectsMaster.ActualBudget, value => projectsMaster.ActualBudget = value, () => projectsMaster.ActualBudget));
                });
            });

            AddFieldset(builder, "Description & Risk", FieldsetStyle, fieldset =>
            {
                // AddFormField is called straight on the fieldset, with no row or column around
                // it. Each text area therefore spans the full fieldset width, one under another.
                AddFormField(fieldset, "Description", TextArea(3, projectsMaster.Description, value => projectsMaster.Description = value, () => projectsMaster.Description));
                AddFormField(fieldset, "Justification", TextArea(2, projectsMaster.Justification, value => projectsMaster.Justification = value, () => projectsMaster.Justification));
                AddFormField(fieldset, "Risk Summary", TextArea(2, projectsMaster.RiskSummary, value => projectsMaster.RiskSummary = value, () => projectsMaster.RiskSummary));
            });

            // Cancel runs CancelButtonClick. The save button has no click handler of its own; it
            // submits the form, which reaches FormSubmit.
            AddButtons(builder, CancelButtonClick, "UpdateProject", null);
        }

        /// <summary>
        /// Reads projectApproval on every access. It is only rendered as the form's child content,
        /// and AddTab hides that form when the record is null.
        /// </summary>
        private void BuildApprovalForm(RenderTreeBuilder builder)
        {
            AddFieldset(builder, "Project Info", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // The ID is shown read-only. The setter is still wired, but a disabled input
                    // never raises ValueChanged.
                    AddField(row, 6, "Project ID", TextBox(projectApproval.ProjectId, value => projectApproval.ProjectId = value, () => projectApproval.ProjectId, disabled: true));
                    AddField(row, 6, "Project Title", TextBox(projectApproval.ProjectTitle, value => projectApproval.ProjectTitle = value, () => projectApproval.ProjectTitle));
                });
            });

            AddFieldset(builder, "Feasibility Check", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // All three feasibility answers choose from the shared yesNo list. The overall
                    // status uses statusList.
                    AddField(row, 4, "Technical", DropDown(yesNo, projectApproval.TechnicalFeasibility, value => projectApproval.TechnicalFeasibility = value, () => projectApproval.TechnicalFeasibility));
                    AddField(row, 4, "Space", DropDown(yesNo, projectApproval.SpaceFeasibility, value => projectApproval.SpaceFeasibility = value, () => projectApproval.SpaceFeasibility));
                    AddField(row, 4, "Utility", DropDown(yesNo, projectApproval.UtilityFeasibility, value => projectApproval.UtilityFeasibility = value, () => projectApproval.UtilityFeasibility));
                    AddField(row, 4, "Feasibility Status", DropDown(statusList, projectApproval.FeasibilityStatus, value => projectApproval.FeasibilityStatus = value, () => projectApproval.FeasibilityStatus));
                });
                AddRow(fieldset, row =>
                {
                    // A null size leaves SizeMD unset, so the comment box spans all 12 columns at
                    // every breakpoint.
                    AddField(row, null, "Comments", TextArea(2, projectApproval.FeasibilityComments, value => projectApproval.FeasibilityComments = value, () => projectApproval.FeasibilityComments));
                });
            });

            AddFieldset(builder, "Department Approvals", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Dept Approved By", TextBox(projectApproval.DeptApprovedBy, value => projectApproval.DeptApprovedBy = value, () => projectApproval.DeptApprovedBy));
                    AddField(row, 6, "Dept Approved Date", DatePicker(projectApproval.DeptApprovedDate, value => projectApproval.DeptApprovedDate = value, () => projectApproval.DeptApprovedDate));
                });
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Engineering Approved By", TextBox(projectApproval.EngApprovedBy, value => projectApproval.EngApprovedBy = value, () => projectApproval.EngApprovedBy));
                    AddField(row, 6, "Engineering Approved Date", DatePicker(projectApproval.EngApprovedDate, value => projectApproval.EngApprovedDate = value, () => projectApproval.EngApprovedDate));
                });
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "QA Approved By", TextBox(projectApproval.QaApprovedBy, value => projectApproval.QaApprovedBy = value, () => projectApproval.QaApprovedBy));
                    AddField(row, 6, "QA Approved Date", DatePicker(projectApproval.QaApprovedDate, value => projectApproval.QaApprovedDate = value, () => projectApproval.QaApprovedDate));
                });
            });

            AddFieldset(builder, "Rejection", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Rejection Reason", TextBox(projectApproval.RejectionReason, value => projectApproval.RejectionReason = value, () => projectApproval.RejectionReason));
                });
            });

            // This is the only form that passes a button style. It adds a top margin above the
            // button row.
            AddButtons(builder, CancelApproval, "UpdateProject", "margin-top:20px");
        }

        /// <summary>
        /// Follows the same pattern as the approval form over projectValidation. Its save button
        /// reads "Save Validation" and submits to FormSubmitValidation.
        /// </summary>
        private void BuildValidationForm(RenderTreeBuilder builder)
        {
            AddFieldset(builder, "Project Info", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Project ID", TextBox(projectValidation.ProjectId, value => projectValidation.ProjectId = value, () => projectValidation.ProjectId, disabled: true));
                    AddField(row, 6, "Project Title", TextBox(projectValidation.ProjectTitle, value => projectValidation.ProjectTitle = value, () => projectValidation.ProjectTitle));
                });
            });

            AddFieldset(builder, "Installation", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // Installation has its own status list. The FAT, SAT, validation and
                    // commissioning statuses below all share statusList.
                    AddField(row, 6, "Installation Status", DropDown(installationStatuses, projectValidation.InstallationStatus, value => projectValidation.InstallationStatus = value, () => projectValidation.InstallationStatus));
                });
            });

            AddFieldset(builder, "Factory Acceptance Test (FAT)", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 4, "FAT Required", DropDown(yesNo, projectValidation.FatRequired, value => projectValidation.FatRequired = value, () => projectValidation.FatRequired));
                    AddField(row, 4, "FAT Status", DropDown(statusList, projectValidation.FatStatus, value => projectValidation.FatStatus = value, () => projectValidation.FatStatus));
                });
            });

            AddFieldset(builder, "Site Acceptance Test (SAT)", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 4, "SAT Required", DropDown(yesNo, projectValidation.SatRequired, value => projectValidation.SatRequired = value, () => projectValidation.SatRequired));
                    AddField(row, 4, "SAT Status", DropDown(statusList, projectValidation.SatStatus, value => projectValidation.SatStatus = value, () => projectValidation.SatStatus));
                });
            });

            AddFieldset(builder, "Validation Execution", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Validation Status", DropDown(statusList, projectValidation.ValidationStatus, value => projectValidation.ValidationStatus = value, () => projectValidation.ValidationStatus));
                });
            });

            AddFieldset(builder, "Commissioning", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Commissioning Status", DropDown(statusList, projectValidation.CommissioningStatus, value => projectValidation.CommissioningStatus = value, () => projectValidation.CommissioningStatus));
                });
            });

            AddFieldset(builder, "Completion Details", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Completed By", TextBox(projectValidation.CompletedBy, value => projectValidation.CompletedBy = value, () => projectValidation.CompletedBy));
                    AddField(row, 6, "Completed Date", DatePicker(projectValidation.CompletedDate, value => projectValidation.CompletedDate = value, () => projectValidation.CompletedDate));
                });
            });

            // No style is passed, so AddButtons leaves the stack's Style unset.
            AddButtons(builder, CancelValidation, "Save Validation", null);
        }

        /// <summary>
        /// Built over projectClosure and submitted to FormSubmitClosure when its save button is
        /// pressed.
        /// </summary>
        private void BuildClosureForm(RenderTreeBuilder builder)
        {
            AddFieldset(builder, "Project Info", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Project ID", TextBox(projectClosure.ProjectId, value => projectClosure.ProjectId = value, () => projectClosure.ProjectId, disabled: true));
                    AddField(row, 6, "Project Title", TextBox(projectClosure.ProjectTitle, value => projectClosure.ProjectTitle = value, () => projectClosure.ProjectTitle));
                });
            });

            AddFieldset(builder, "Closure Summary", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // Both fields have a null size, so each takes the full 12-column width even
                    // though they share one row.
                    AddField(row, null, "Closure Summary", TextArea(3, projectClosure.ClosureSummary, value => projectClosure.ClosureSummary = value, () => projectClosure.ClosureSummary));
                    AddField(row, null, "Lessons Learned", TextArea(3, projectClosure.LessonsLearned, value => projectClosure.LessonsLearned = value, () => projectClosure.LessonsLearned));
                });
            });

            AddFieldset(builder, "Final Costing", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // Final cost and cost variance are two separate inputs. Nothing here derives
                    // one from the other, so each is stored exactly as entered.
                    AddField(row, 6, "Final Cost", Currency(projectClosure.FinalCost, value => projectClosure.FinalCost = value, () => projectClosure.FinalCost));
                    AddField(row, 6, "Cost Variance", Currency(projectClosure.CostVariance, value => projectClosure.CostVariance = value, () => projectClosure.CostVariance));
                });
            });

            AddFieldset(builder, "Management Approval", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, 6, "Manager Approved By", TextBox(projectClosure.ManagerApprovedBy, value => projectClosure.ManagerApprovedBy = value, () => projectClosure.ManagerApprovedBy));
                    AddField(row, 6, "Manager Approval Date", DatePicker(projectClosure.ManagerApprovalDate, value => projectClosure.ManagerApprovalDate = value, () => projectClosure.ManagerApprovalDate));
                });
            });

            AddFieldset(builder, "Closure Status", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    // Closure status and rating draw from their own lists, closureStatusList and
                    // ratingList, not the shared statusList.
                    AddField(row, 4, "Closure Status", DropDown(closureStatusList, projectClosure.ClosureStatus, value => projectClosure.ClosureStatus = value, () => projectClosure.ClosureStatus));
                    AddField(row, 4, "Closure Date", DatePicker(projectClosure.ClosureDate, value => projectClosure.ClosureDate = value, () => projectClosure.ClosureDate));
                    AddField(row, 4, "Project Rating", DropDown(ratingList, projectClosure.ProjectRating, value => projectClosure.ProjectRating = value, () => projectClosure.ProjectRating));
                });
            });

            AddFieldset(builder, "Feedback", FieldsetStyle, fieldset =>
            {
                AddRow(fieldset, row =>
                {
                    AddField(row, null, "Client Feedback", TextArea(3, projectClosure.ClientFeedback, value => projectClosure.ClientFeedback = value, () => projectClosure.ClientFeedback));
                });
            });

            AddButtons(builder, CancelClosure, "Save Closure", null);
        }

        /// <summary>
        /// Nests a tab item, a styled card and a RadzenTemplateForm typed to the record. TItem is
        /// inferred from the type of the data argument, so the form's Data and Submit types always
        /// match the record field passed in. The tab's sequence numbers restart at 0 because each
        /// AddTab call writes one tab item at the same call site.
        /// </summary>
        private void AddTab<TItem>(RenderTreeBuilder builder, string text, TItem data, bool? visible, Func<Task> submit, RenderFragment content)
        {
            builder.OpenComponent<RadzenTabsItem>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<RadzenCard>(3);
                item.AddComponentParameter(4, "Style", CardStyle);
                item.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<RadzenTemplateForm<TItem>>(6);
                    card.AddComponentParameter(7, "Data", data);
                    // Visible is only added when a value is given. With null, the form keeps
                    // Radzen's default visibility.
                    if (visible.HasValue)
                    {
                        card.AddComponentParameter(8, "Visible", visible.Value);
                    }
                    // The form's Submit expects a callback taking the item. Building it from a
                    // parameterless Func<Task> drops that argument, so the handler works on the
                    // record field itself. Using this as the receiver makes the component
                    // re-render once the task completes.
                    card.AddComponentParameter(9, "Submit", EventCallback.Factory.Create<TItem>(this, submit));
                    // The form supplies its EditContext, but the content ignores it. It returns
                    // the same form-builder fragment, which reads its record directly.
                    card.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => content));
                    card.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a titled RadzenFieldset. Static, because it uses only its arguments.
        /// </summary>
        private static void AddFieldset(RenderTreeBuilder builder, string text, string style, RenderFragment content)
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Style", style);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// A Radzen grid row with a 20px gap between its columns. The fields added inside are its
        /// columns.
        /// </summary>
        private static void AddRow(RenderTreeBuilder builder, RenderFragment content)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "Gap", "20");
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each field column is full width (Size 12) on small screens. When sizeMD is given it also
        /// sets the medium-breakpoint width; for example, 4 gives three fields per 12-unit row and
        /// 6 gives two.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int? sizeMD, string text, RenderFragment input)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", 12);
            if (sizeMD.HasValue)
            {
                builder.AddComponentParameter(2, "SizeMD", sizeMD.Value);
            }
            // The column's content is the labelled form field around the input fragment. The label
            // text and input are captured by the lambda.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(column => AddFormField(column, text, input)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts a text label around one input and stretches the field to full width. It is called
        /// by AddField, and also directly for fields that need no column.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, string text, RenderFragment input)
        {
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Style", FullWidth);
            builder.AddAttribute(3, "ChildContent", input);
            builder.CloseComponent();
        }

        /// <summary>
        /// Right-aligned row with a Cancel button and a submit button. Only the cancel action and
        /// the save label differ between forms. Style is added only when it is not null.
        /// </summary>
        private void AddButtons(RenderTreeBuilder builder, Action cancel, string saveText, string style)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(2, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(3, "Gap", "10");
            if (style != null)
            {
                builder.AddComponentParameter(4, "Style", style);
            }
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenButton>(6);
                stack.AddComponentParameter(7, "Text", "Cancel");
                stack.AddComponentParameter(8, "ButtonStyle", ButtonStyle.Light);
                // Wraps the parameterless cancel action, discarding the mouse event arguments. The
                // this receiver makes the component re-render after it runs.
                stack.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, cancel));
                stack.CloseComponent();

                stack.OpenComponent<RadzenButton>(10);
                stack.AddComponentParameter(11, "Text", saveText);
                stack.AddComponentParameter(12, "Icon", "save");
                stack.AddComponentParameter(13, "ButtonStyle", ButtonStyle.Primary);
                // Submit type with no Click handler, so pressing it submits the enclosing
                // RadzenTemplateForm. That form's Submit callback is the tab handler set up in
                // AddTab.
                stack.AddComponentParameter(14, "ButtonType", ButtonType.Submit);
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment instead of rendering at once. It captures the value as it was when
        /// the form fragment built it, which is fine because every render rebuilds it. Optional
        /// pieces are added only when requested, and each keeps its fixed sequence number.
        /// </summary>
        private RenderFragment TextBox(string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool disabled = false, string rows = null, object data = null) => builder =>
        {
            // Any non-null data, even an empty list, picks the autocomplete. Without data it is a
            // plain text box.
            if (data != null)
            {
                builder.OpenComponent<RadzenAutoComplete>(0);
            }
            else
            {
                builder.OpenComponent<RadzenTextBox>(0);
            }
            if (disabled)
            {
                builder.AddComponentParameter(1, "Disabled", true);
            }
            // Rows is added only when a value is passed; callers that omit it leave the parameter
            // unset.
            if (rows != null)
            {
                builder.AddComponentParameter(2, "Rows", rows);
            }
            if (data != null)
            {
                builder.AddComponentParameter(3, "Data", data);
            }
            builder.AddComponentParameter(4, "Style", FullWidth);
            // Value, ValueChanged and ValueExpression together form the two-way binding. The
            // setter lambda writes the new text into the record property. The expression tells the
            // form's EditContext which field this input edits.
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            if (data != null)
            {
                // Makes the autocomplete open its suggestion list as soon as it gets focus, before
                // anything is typed.
                builder.AddComponentParameter(8, "OpenOnFocus", true);
            }
            builder.CloseComponent();
        };

        /// <summary>
        /// Multi-line text input. The row count is taken from the caller: 2 or 3 on these forms.
        /// </summary>
        private RenderFragment TextArea(int rows, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextArea>(0);
            builder.AddComponentParameter(1, "Rows", rows);
            builder.AddComponentParameter(2, "Style", FullWidth);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Bound to nullable DateTime, so an empty or cleared picker stores null in the record.
        /// Without a format the Radzen default display is used.
        /// </summary>
        private RenderFragment DatePicker(DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression, string dateFormat = null) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            if (dateFormat != null)
            {
                builder.AddComponentParameter(1, "DateFormat", dateFormat);
            }
            builder.AddComponentParameter(2, "Style", FullWidth);
            // The nullable date is boxed to object before being passed as the Value parameter.
            builder.AddComponentParameter(3, "Value", (object)value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Nullable decimal input that shows values with the rupee format above. An empty box is
        /// stored as null.
        /// </summary>
        private RenderFragment Currency(decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            builder.AddComponentParameter(1, "Format", CurrencyFormat);
            builder.AddComponentParameter(2, "Style", FullWidth);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Choices come from a non-generic IEnumerable of strings. The selected item's text is
        /// written back through the setter, and the ValueExpression binds it to the record field
        /// like the other inputs.
        /// </summary>
        private RenderFragment DropDown(IEnumerable data, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Style", FullWidth);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
