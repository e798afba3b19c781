/*
 * Backs an authorized dashboard page at /project-home that summarizes project status. On
 * initialization it loads project master records twice through the injected project service, once
 * with an empty query and once with the filter expression "true", then tallies status counts from
 * the first set only. Several handlers do client-side navigation to related project pages, one of
 * them passing a filter in the query string. Two helpers map status strings to Radzen badge styles
 * and to progress percentages, and a fixed in-memory list of ProjectItem records carries display
 * data with preset badges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/project-home")]
    public partial class ProjectHome
    {
        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] public AOL_ProjectService LANRAVEX_ProjectService { get; set; }
        [Inject] protected SecurityService Security { get; set; }
        
        /// <summary>
        /// These tallies stay at 0 until CalculateCounts runs after both loads, and stay 0 if the
        /// unfiltered load returns null.
        /// </summary>
        private int TotalProjects;
        private int ActiveProjects;
        private int CompletedProjects;
        private int DelayedProjects;
        private IEnumerable<ProjectsMaster> DbProjects, projectsMasters;

        protected override async Task OnInitializedAsync()
        {
            // The two loads run one after the other, and CalculateCounts is called only once both
            // have finished.
            DbProjects = await LANRAVEX_ProjectService.GetProjectsMasters(new Query());
            projectsMasters = await LANRAVEX_ProjectService.GetProjectsMasters(new Query { Filter = "true" });
            CalculateCounts();
        }

        private void CalculateCounts()
        {
            // With no data the early return leaves every count at its default of 0 rather than
            // throwing inside Count().
            if (DbProjects == null) return;

            // Each Count() walks the sequence again, so the tallies take four passes. Matches are
            // exact and case-sensitive, and a status outside the three compared values is counted
            // only in TotalProjects.
            TotalProjects = DbProjects.Count();
            // ActiveProjects counts records whose status is exactly "Pending".
            ActiveProjects = DbProjects.Count(p => p.ProjectStatus == "Pending"); 
            CompletedProjects = DbProjects.Count(p => p.ProjectStatus == "Completed");
            DelayedProjects = DbProjects.Count(p => p.ProjectStatus == "Delayed");
        }

        private void NavigateToProjects(string type)
        {
            // The type goes into the query string as given, so "Delayed" gives
            // /projects-masters?filter=Delayed. With forceLoad and replace both false, navigation
            // stays client-side and adds a history entry.
            NavigationManager.NavigateTo($"/projects-masters?filter={type}", false, false);
        }
        
        protected void allproject()
        {
            NavigationManager.NavigateTo("/projects-masters", false, false);
        }

        protected void add()
        {
            NavigationManager.NavigateTo("/add-projects-master", false, false);
        }

        protected void task()
        {
            NavigationManager.NavigateTo("/project-tasks", false, false);
        }

        protected void doc()
        {
            NavigationManager.NavigateTo("/project-documents", false, false);
        }

        /// <summary>
        /// Goes to the same route as allproject.
        /// </summary>
        protected void update()
        {
            NavigationManager.NavigateTo("/projects-masters", false, false);
        }

        private BadgeStyle GetBadgeStyle(string status)
        {
            // The match is exact and case-sensitive, so "completed" falls to Secondary. "On Track"
            // and "Completed" both map to Success.
            return status switch
            {
                "On Track" => BadgeStyle.Success,
                "In Progress" => BadgeStyle.Info,
                "Delayed" => BadgeStyle.Warning,
                "At Risk" => BadgeStyle.Danger,
                "Completed" => BadgeStyle.Success,
                _ => BadgeStyle.Secondary
            };
        }

        protected int GetProgress(string projectStatus)
        {
            // The null-conditional makes a null status produce a null switch input, which lands on
            // the default 0. Input is trimmed and lowercased first, so " Installation " gives 60.
            return projectStatus?.Trim().ToLower() switch
            {
                "open" => 10,
                "approval" => 25,
                "procurement" => 40,
                "installation" => 60,
                "validation" => 80,
                "completed" => 100,
                _ => 0
            };
        }

        /// <summary>
        /// The field is built when the component is created, so each Deadline is relative to that
        /// day's date. One entry's deadline is already two days past. Every BadgeStyle here is the
        /// same one GetBadgeStyle returns for the item's Status.
        /// </summary>
        private List<ProjectItem> Projects = new()
        {
            new ProjectItem
            {
                ProjectName="New QC Lab Construction",
                Priority="High",
                Status="In Progress",
                Deadline=DateTime.Today.AddDays(30),
                Progress=55,
                Description="Construction of Quality Control laboratory block in progress",
                BadgeStyle=BadgeStyle.Info
            },
            new ProjectItem
            {
                ProjectName="HPLC Equipment Replacement",
                Priority="High",
                Status="On Track",
                Deadline=DateTime.Today.AddDays(15),
                Progress=70,
                Description="Old HPLC systems being replaced with new units",
                BadgeStyle=BadgeStyle.Success
            },
            new ProjectItem
            {
                ProjectName="HVAC System Upgrade - Production Area",
                Priority="Medium",
                Status="In Progress",
                Deadline=DateTime.Today.AddDays(25),
                Progress=45,
                Description="Temperature & humidity control upgrade for compliance",
                BadgeStyle=BadgeStyle.Info
            },
            new ProjectItem
            {
                ProjectName="Water Purification System Installation",
                Priority="High",
                Status="Delayed",
                Deadline=DateTime.Today.AddDays(-2),
                Progress=60,
                Description="RO + WFI system installation delayed due to vendor issue",
                BadgeStyle=BadgeStyle.Warning
            },
            new ProjectItem
            {
                ProjectName="Tablet Compression Machine Replacement",
                Priority="Medium",
                Status="On Track",
                Deadline=DateTime.Today.AddDays(12),
                Progress=50,
                Description="Replacing outdated compression machines in production line",
                BadgeStyle=BadgeStyle.Success
            },
            new ProjectItem
            {
                ProjectName="Cleanroom Renovation - Sterile Block",
                Priority="High",
                Status="At Risk",
                Deadline=DateTime.Today.AddDays(8),
                Progress=35,
                Description="Renovation work pending validation approval",
                BadgeStyle=BadgeStyle.Danger
            },
            new ProjectItem
            {
                ProjectName="Stability Chamber Installation",
                Priority="Low",
                Status="In Progress",
                Deadline=DateTime.Today.AddDays(18),
                Progress=40,
                Description="New chambers for stability testing under installation",
                BadgeStyle=BadgeStyle.Info
            }
        };

        /// <summary>
        /// The string properties start as empty strings, so they are never null unless something
        /// sets them to null.
        /// </summary>
        private class ProjectItem
        {
            public string ProjectName { get; set; } = string.Empty;
            public string Priority { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
            public DateTime Deadline { get; set; }
            public int Progress { get; set; }
            public string Description { get; set; } = string.Empty;
            public BadgeStyle BadgeStyle { get; set; }
        }
    }
}
