/*
 * Backs a dialog form that creates a project task. On initialization it builds an empty task and
 * fills the project ID list from the project masters. Choosing an ID copies that project's title
 * into the task. Submitting saves the task through the project service and closes the dialog with
 * it, while cancel closes it with null. A failed save leaves the dialog open and sets the error
 * flag.
 */
using BriviTro.Models.AOL_Project;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;

namespace BriviTro.Components.Pages
{
    public partial class AddProjectTask
    {
        /// <summary>
        /// Filled by LoadProjectIds and stays empty until the initial load completes.
        /// </summary>
        protected List<string> projectIdList = new();

        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }

        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }
        protected bool errorVisible = false;
        protected ProjectTask projectTask;

        protected override async Task OnInitializedAsync()
        {
            // Created before the await so the form binds to a non-null task while the IDs load.
            projectTask = new ProjectTask();
            await LoadProjectIds();
        }
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ProjectService.CreateProjectTask(projectTask);
             
                // Reached only when the create call did not throw, so the opener receives the
                // saved task as the dialog result.
                DialogService.Close(projectTask); 
            }
            catch (Exception)
            {
                // Every exception is caught here, and this flag is the only sign of it.
                errorVisible = true;
            }
        }

        [Inject]
        protected SecurityService Security { get; set; }

        List<string> workTypes = new()
{
    "Civil",
    "Electrical",
    "Mechanical",
    "Instrumentation"
};

        List<string> statusList = new()
{
    "Not Started",
    "In Progress",
    "Completed",
    "Delayed"
};
        protected async Task LoadProjectIds()
        {
            var projects = await AOL_ProjectService.GetProjectsMasters();

            // Drops blank IDs, removes duplicates and sorts, so ["B","A"," ","A"] becomes
            // ["A","B"].
            projectIdList = projects
                .Select(x => x.ProjectId)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .OrderBy(x => x)
                .ToList();
        }
        protected async Task OnProjectChanged(object value)
        {
            string selectedId = value?.ToString();

            // Fetches the project list again on each change. If no project matches, the task's
            // title is left as it was.
            var selectedProject = (await AOL_ProjectService.GetProjectsMasters())
                .FirstOrDefault(x => x.ProjectId == selectedId);

            if (selectedProject != null)
            {
                projectTask.ProjectTitle = selectedProject.ProjectTitle;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the opener that nothing was created.
            DialogService.Close(null);
        }
    }
}
