/*
 * Holds the fixed text choices for the project update page as string lists, one per choice field.
 * Each list is built when the page instance is created, and other parts of this partial class can
 * read it by field name.
 */
using BriviTro.Data;
using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography.X509Certificates;

namespace BriviTro.Components.Pages
{
    public partial class ProjectUpdate
    {
        /// <summary>
        /// Each field is a separate mutable list per instance, so entries changed at run time
        /// affect only that page instance.
        /// </summary>
        private List<string> projectTypes = new() { "New Project", "Enhancement", "Expansion", "Upgrade" };

        private List<string> priorities = new() { "Low", "Medium", "High", "Critical" };
        private List<string> departments = new() { "Mechanical", "Electrical", "Production", "Quality", "IT"};

        private List<string> projectCategories = new() { "Capex", "Opex", "Automation", "Maintenance" };
        /// <summary>
        /// A choice taken from this list is the text Yes or No, not a bool.
        /// </summary>
        private List<string> yesNo = new() { "Yes", "No" };
        private List<string> statusList = new() { "Feasible", "Not Feasible", "Pending", "Completed" };
        private List<string> approvalStatusList = new() { "Pending", "Approved", "Rejected" };
        private List<string> installationStatuses = new() { "Completed", "Pending", "Not Started" };
        private List<string> closureStatusList = new() { "Open", "Approval", "Procurement", "Installation", "Validation", "Completed" };
        private List<string> ratingList = new() { "Excellent", "Good", "Average", "Poor" };

        /// <summary>
        /// The field initializers run before this empty body, so every list is filled once
        /// construction ends.
        /// </summary>
        public ProjectUpdate() { }
    }
}
