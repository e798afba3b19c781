/*
 * Blazor page for a single project, requiring an authorized user and reached by an integer route
 * id. Initialization loads the project master record first, then its approval, validation and
 * closure records. Any of those three that is missing is replaced by an unsaved default object.
 * Each of the four save handlers writes through AOL_ProjectService and shows either a success
 * toast or the exception message for 3000 ms. Saving the closure also copies its status into the
 * master's ProjectStatus. Every cancel handler leaves without saving and returns to the projects
 * list.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/project-update/{Id:int}")]
    public partial class ProjectUpdate : ComponentBase
    {
        int selectedIndex;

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
        /// Bound from the route segment; the int constraint means a URL with a non-integer segment
        /// never reaches this page.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Form-bound master record; the approval, validation and closure records are looked up by
        /// its ProjectId field, not by the route Id.
        /// </summary>
        protected BriviTro.Models.AOL_Project.ProjectsMaster projectsMaster;

        protected BriviTro.Models.AOL_Project.ProjectApproval projectApproval;

        protected BriviTro.Models.AOL_Project.ProjectValidation projectValidation;

        protected BriviTro.Models.AOL_Project.ProjectClosure projectClosure;

        protected override async Task OnInitializedAsync()
        {

            // The route value is used as the master's Id, while the child records are found
            // through the master's ProjectId, so the two keys need not match.
            projectsMaster = await AOL_ProjectService.GetProjectsMasterById(Id);
            // With no master, the method returns before any Load call, so projectApproval,
            // projectValidation and projectClosure stay null.
            if (projectsMaster == null) return;
            // Load approval for this project
            await LoadApproval();
            // Each Load method reads projectsMaster, so these calls must come after the master has
            // been fetched and null-checked.
            await LoadValidation();
            await LoadClosure();


        }
        protected async Task FormSubmit()
        {
            try
            {
                // The success toast only appears if this call completes without throwing; any
                // exception skips it and goes to the catch.
                await AOL_ProjectService.UpdateProjectsMaster(Id, projectsMaster);
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Updated", Detail = "Project updated successfully", Duration = 3000 });
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = ex.Message, Duration = 3000 });
            }
        }


        protected void CancelButtonClick()
        {
            NavigationManager.NavigateTo("/projects-masters");
        }
        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        protected async Task LoadApproval()
        {
            // A null result means no approval exists yet; the default built below is not persisted
            // until FormSubmitApproval runs.
            projectApproval = await AOL_ProjectService.GetProjectApprovalByProjectId(projectsMaster.ProjectId);
            if (projectApproval == null)
            {
                // create a new approval object with defaults
                projectApproval = new BriviTro.Models.AOL_Project.ProjectApproval
                {
                    ProjectId = projectsMaster.ProjectId,
                    ProjectTitle = projectsMaster.ProjectTitle,
                    ApprovalStatus = "Pending"
                };
            }
        }

        protected async Task FormSubmitApproval()
        {
            try
            {
                // Create versus update is decided by a fresh lookup, not by the in-memory object.
                // A record saved elsewhere after this page loaded is therefore updated rather than
                // duplicated.
                var existing = await AOL_ProjectService.GetProjectApprovalByProjectId(projectsMaster.ProjectId);
                if (existing == null)
                {
                    // Re-links the new record to the current master's ProjectId and title,
                    // overriding whatever the form holds for those fields.
                    projectApproval.ProjectId = projectsMaster.ProjectId;
                    projectApproval.ProjectTitle = projectsMaster.ProjectTitle;
                    await AOL_ProjectService.CreateProjectApproval(projectApproval);
                }
                else
                {
                    // Copies the stored row's Id onto the edited object, so the update targets
                    // that row and the object keeps matching it.
                    projectApproval.Id = existing.Id;
                    await AOL_ProjectService.UpdateProjectApproval(existing.Id, projectApproval);
                }

                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Saved", Detail = "Approval saved", Duration = 3000 });
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = ex.Message, Duration = 3000 });
            }
        }

        protected void CancelApproval()
        {
            NavigationManager.NavigateTo("/projects-masters");
        }

        protected async Task LoadValidation()
        {
            // Same pattern as LoadApproval, except the default validation sets no status field.
            projectValidation = await AOL_ProjectService.GetProjectValidationByProjectId(projectsMaster.ProjectId);
            if (projectValidation == null)
            {
                // create a new validation object with defaults
                projectValidation = new BriviTro.Models.AOL_Project.ProjectValidation
                {
                    ProjectId = projectsMaster.ProjectId,
                    ProjectTitle = projectsMaster.ProjectTitle
                };
            }
        }

        protected async Task FormSubmitValidation()
        {
            try
            {
                var existing = await AOL_ProjectService.GetProjectValidationByProjectId(projectsMaster.ProjectId);
                if (existing == null)
                {
                    projectValidation.ProjectId = projectsMaster.ProjectId;
                    projectValidation.ProjectTitle = projectsMaster.ProjectTitle;
                    await AOL_ProjectService.CreateProjectValidation(projectValidation);
                }
                else
                {
                    projectValidation.Id = existing.Id;
                    await AOL_ProjectService.UpdateProjectValidation(existing.Id, projectValidation);
                }

                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Saved", Detail = "Validation saved", Duration = 3000 });
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = ex.Message, Duration = 3000 });
            }
        }

        protected void CancelValidation()
        {
            NavigationManager.NavigateTo("/projects-masters");
        }


        protected async Task LoadClosure()
        {
            // A missing closure defaults to ClosureStatus "Open". Saving it unchanged therefore
            // sets the master's status to "Open" as well.
            projectClosure = await AOL_ProjectService.GetProjectClosureByProjectId(projectsMaster.ProjectId);
            if (projectClosure == null)
            {
                // create a new closure object with defaults
                projectClosure = new BriviTro.Models.AOL_Project.ProjectClosure
                {
                    ProjectId = projectsMaster.ProjectId,
                    ProjectTitle = projectsMaster.ProjectTitle,
                    ClosureStatus = "Open"
                };
            }
        }

        protected async Task FormSubmitClosure()
        {
            try
            {
                var existing = await AOL_ProjectService.GetProjectClosureByProjectId(projectsMaster.ProjectId);

                if (existing == null)
                {
                    // CREATE - no ID available
                    projectClosure.ProjectId = projectsMaster.ProjectId;
                    projectClosure.ProjectTitle = projectsMaster.ProjectTitle;
                    await AOL_ProjectService.CreateProjectClosure(projectClosure);
                }
                else
                {
                    // UPDATE - ID is available
                    projectClosure.Id = existing.Id;
                    await AOL_ProjectService.UpdateProjectClosure(existing.Id, projectClosure);
                }

                // Update project status
                var pm = await AOL_ProjectService.GetProjectsMasterById(projectsMaster.Id);
                // If the master is gone, the closure is still saved and the success toast still
                // shows; only the status sync is skipped.
                if (pm != null)
                {
                    // Mirrors the closure status onto the project, e.g. a ClosureStatus of
                    // "Closed" makes ProjectStatus "Closed".
                    pm.ProjectStatus = projectClosure.ClosureStatus;
                    await AOL_ProjectService.UpdateProjectsMaster(pm.Id, pm);
                    // Updates the in-memory master so the page shows the new status without
                    // reloading.
                    projectsMaster.ProjectStatus = pm.ProjectStatus;
                }

                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = "Saved",
                    Detail = "Closure saved",
                    Duration = 3000
                });
            }
            catch (Exception ex)
            {
                // Reached if either the closure write or the master update throws. In the second
                // case the closure has already been saved even though an error is shown.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = ex.Message,
                    Duration = 3000
                });
            }
        }
        /// <summary>
        /// Like the other cancel handlers, this navigates away without saving, so edits on every
        /// form are discarded.
        /// </summary>
        protected void CancelClosure()
        {
            NavigationManager.NavigateTo("/projects-masters");
        }
    }
}
