/*
 * Renders the detail page for one project task, with the component's markup built by hand in C#.
 * When the page opens, OnInitializedAsync loads the task for the route Id, and BuildRenderTree
 * shows an indeterminate progress bar until that load fills the field. After the load, it shows
 * three cards: basic info, schedule and status. BuildRenderTree passes each card's fields as a
 * fragment to RenderCard, and those fragments call RenderField once per label/value column.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_Project;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages;

[Authorize]
[Route("/project-task-view/{Id:int}")]
public class ProjectTaskView : ComponentBase
{
    private const string CardStyle = "padding:25px; border-radius:14px; box-shadow:0 4px 10px rgba(0,0,0,0.08)";

    private const string SectionTitleStyle = "font-weight:600; font-size:18px; margin-bottom:20px";

    /// <summary>
    /// Defines the label and value CSS classes that RenderField puts on its two divs.
    /// </summary>
    private const string PageStyles =
        "<style>\r\n" +
        "    .label {\r\n" +
        "        font-size: 13px;\r\n" +
        "        color: #6b7280;\r\n" +
        "        margin-bottom: 5px;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .value {\r\n" +
        "        font-size: 15px;\r\n" +
        "        font-weight: 500;\r\n" +
        "        background: #f9fafb;\r\n" +
        "        padding: 8px;\r\n" +
        "        border-radius: 6px;\r\n" +
        "    }\r\n" +
        "</style>";

    /// <summary>
    /// Stays null until the lookup in OnInitializedAsync returns, and BuildRenderTree uses that
    /// null to choose the progress bar over the cards; a null result from the service keeps the
    /// progress bar showing.
    /// </summary>
    private ProjectTask projectTask;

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
    protected SecurityService Security { get; set; }

    /// <summary>
    /// Bound from the int route segment, so a path like /project-task-view/7 sets Id to 7 before
    /// initialization runs.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

    [Inject]
    public AOL_ProjectService AOL_ProjectService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Project Task Details")));
        builder.CloseComponent();

        builder.OpenComponent<RadzenText>(3);
        builder.AddComponentParameter(4, "Text", "Project Task Detailed View");
        builder.AddComponentParameter(5, "TextStyle", TextStyle.H4);
        builder.AddComponentParameter(6, "Style", "margin-bottom:25px; font-weight:600");
        builder.CloseComponent();

        // The first render happens while the await in OnInitializedAsync is still pending, so this
        // branch is what the user sees during loading.
        if (projectTask == null)
        {
            builder.OpenComponent<RadzenProgressBar>(7);
            builder.AddComponentParameter(8, "Mode", ProgressBarMode.Indeterminate);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<RadzenStack>(9);
            builder.AddComponentParameter(10, "Gap", "20");
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(stack =>
            {
                RenderCard(stack, 12, "📌 Basic Info", row =>
                {
                    RenderField(row, 13, "Project", projectTask.ProjectTitle);
                    RenderField(row, 14, "Task", projectTask.TaskName);
                    RenderField(row, 15, "Assigned", projectTask.AssignedTo);
                });

                RenderCard(stack, 16, "📅 Schedule", row =>
                {
                    RenderField(row, 17, "Start", projectTask.StartDate);
                    RenderField(row, 18, "Due", projectTask.DueDate);
                    RenderField(row, 19, "End", projectTask.ActualEndDate);
                });

                RenderCard(stack, 20, "📊 Status", row =>
                {
                    RenderField(row, 21, "Status", projectTask.Status);
                    // The suffix is appended after the value, so a completion of 75 renders as "75
                    // %".
                    RenderField(row, 22, "Completion", projectTask.CompletionPercentage, " %");
                    RenderField(row, 23, "Delay", projectTask.DelayReason);
                });
            }));
            builder.CloseComponent();
        }

        // Added after both branches, so the styles are emitted whether or not the task has loaded.
        builder.AddMarkupContent(24, PageStyles);
    }

    /// <summary>
    /// Wraps the given field fragment in a titled card whose content sits inside a single row.
    /// </summary>
    private static void RenderCard(RenderTreeBuilder builder, int sequence, string title, RenderFragment fields)
    {
        // The region gives the helper its own sequence space, so its local numbers 0–7 can repeat
        // across the three calls without colliding in Blazor's diff.
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenCard>(0);
        builder.AddComponentParameter(1, "Style", CardStyle);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<RadzenText>(3);
            card.AddComponentParameter(4, "Text", title);
            card.AddComponentParameter(5, "Style", SectionTitleStyle);
            card.CloseComponent();

            card.OpenComponent<RadzenRow>(6);
            card.AddAttribute(7, "ChildContent", fields);
            card.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each field is written as an object and turned into text through ToString, so dates follow
    /// the current culture's format.
    /// </summary>
    private static void RenderField(RenderTreeBuilder builder, int sequence, string label, object value, string suffix = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenColumn>(0);
        // Three columns of size 4 fill one 12-unit row, so each card shows its three fields side
        // by side.
        builder.AddComponentParameter(1, "Size", (int?)4);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(column =>
        {
            column.OpenElement(3, "div");
            column.AddAttribute(4, "class", "label");
            column.AddContent(5, label);
            column.CloseElement();

            column.OpenElement(6, "div");
            column.AddAttribute(7, "class", "value");
            // A null value renders as empty text, which leaves an empty value box.
            column.AddContent(8, value);
            // The default null suffix likewise adds nothing visible.
            column.AddContent(9, suffix);
            column.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        // Only runs once per component instance, so changing Id while on the page does not reload
        // the task.
        projectTask = await AOL_ProjectService.GetProjectTaskById(Id);
    }
}
