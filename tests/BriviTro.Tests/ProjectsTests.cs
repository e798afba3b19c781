/*
 * Tests the project pages and AOL_ProjectService with bUnit; the test class is itself the bUnit
 * context. xUnit builds a new instance for each test, so the constructor opens a fresh scope each
 * time. It registers that scope's project context as a singleton and signs in a user with the
 * "TRAC_Admin" role, so pages and the Service property save to and read from one context. Tests
 * create rows through pages or Service and assert through Service or rendered markup. They mostly
 * rely on the factory seeding only two projects.
 */
using AngleSharp.Dom;
using Bunit;
using BriviTro.Components.Pages;
using BriviTro.Data;
using BriviTro.Models.AOL_Project;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Tests;

public class ProjectsTests : BunitContext, IClassFixture<ProjectsTests.Factory>
{
    // Two projects, one pending and one completed; each test that adds rows takes them away again.
    public class Factory : AppFactory
    {
        /// <summary>
        /// The seed runs in the constructor, which cannot await, so each create call blocks on
        /// Wait. It runs once, because xUnit shares one Factory across the class.
        /// </summary>
        public Factory() : base("projects")
        {
            using var scope = Services.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<AOL_ProjectService>();
            service.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-001", ProjectTitle = "Boiler upgrade", ProjectStatus = "Pending" }).Wait();
            service.CreateProjectsMaster(new ProjectsMaster { ProjectId = "P-002", ProjectTitle = "Clean room", ProjectStatus = "Completed" }).Wait();
        }
    }

    private readonly Factory factory;
    /// <summary>
    /// Each test instance keeps its own scope for as long as the instance lives, so the registered
    /// context stays valid.
    /// </summary>
    private readonly IServiceScope scope;

    public ProjectsTests(Factory factory)
    {
        this.factory = factory;
        scope = factory.Services.CreateScope();
        // As a singleton, this context is the one pages save through and Service reads through.
        Services.AddSingleton(scope.ServiceProvider.GetRequiredService<AOL_ProjectContext>());
        Services.AddScoped<AOL_ProjectService>();
        Services.AddScoped<SecurityService>();
        Services.AddRadzenComponents();
        JSInterop.Mode = JSRuntimeMode.Loose;
        var auth = this.AddAuthorization();
        auth.SetAuthorized("Asha Patel");
        auth.SetRoles("TRAC_Admin");
    }

    private AOL_ProjectService Service => Services.GetRequiredService<AOL_ProjectService>();

    /// <summary>
    /// The new project is pending, and its title is its id plus " title". Result blocks until the
    /// create finishes.
    /// </summary>
    private ProjectsMaster NewProject(string projectId) =>
        Service.CreateProjectsMaster(new ProjectsMaster { ProjectId = projectId, ProjectTitle = projectId + " title", ProjectStatus = "Pending" }).Result;

    // Clicks the row's delete button and confirms.
    private void DeleteRow<TPage>(string text) where TPage : IComponent
    {
        // The dialog host is rendered first so the confirm dialog opened by the page becomes
        // findable.
        var dialog = Render<RadzenDialog>();
        var page = Render<TPage>();
        page.FindAll("tr.rz-data-row").Single(r => r.TextContent.Contains(text)).QuerySelector("button.rz-danger").Click();
        dialog.WaitForElement(".rz-dialog-confirm-buttons button.rz-primary").Click();
        // The delete runs after the dialog closes, so the grid is checked again until no row shows
        // the text.
        page.WaitForAssertion(() => Assert.DoesNotContain(page.FindAll("tr.rz-data-row"), r => r.TextContent.Contains(text)));
    }

    /// <summary>
    /// The form field is found by its exact trimmed label, and its input or text area is returned.
    /// Single throws if the label is missing or used twice.
    /// </summary>
    private static IElement Field<TPage>(IRenderedComponent<TPage> page, string label) where TPage : IComponent =>
        page.FindAll(".rz-form-field").Single(f => f.QuerySelector(".rz-form-field-label")?.TextContent.Trim() == label).QuerySelector("input, textarea");

    private static void Pick<TPage>(IRenderedComponent<TPage> page, int dropDown, string item) where TPage : IComponent
    {
        // Unlike the checklist tests, the dropdown is opened first, and the item is then found
        // page-wide by its aria-label.
        page.FindAll(".rz-dropdown")[dropDown].Click();
        page.Find($"li.rz-dropdown-item[aria-label='{item}']").Click();
    }

    [Fact]
    public void ProjectHomeCountsAndLinks()
    {
        var page = Render<ProjectHome>();
        var navigation = Services.GetRequiredService<NavigationManager>();

        // These counts hold only while the two seeded projects, one pending and one completed, are
        // the only projects.
        Assert.Equal(new[] { "2", "1", "1", "0" }, page.FindAll(".metric-value").Select(e => e.TextContent.Trim()));
        page.FindAll("button.interactive-metric-card")[1].Click();
        Assert.EndsWith("/projects-masters?filter=Pending", navigation.Uri);
        page.FindAll("button").Single(b => b.TextContent.Contains("Create Project")).Click();
        Assert.EndsWith("/add-projects-master", navigation.Uri);
        page.FindAll("button").Single(b => b.TextContent.Contains("Documents")).Click();
        Assert.EndsWith("/project-documents", navigation.Uri);
    }

    // As a page (ProjectHome's Create Project) it returns to the dashboard; as a dialog of the project list it only closes.
    [Fact]
    public void AddProjectsMasterRequiresIdAndTitleThenCreatesPendingProjectAndGoesHome()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        // Navigating to the page's own route first makes the component behave as a page, so it
        // returns home after saving.
        navigation.NavigateTo("/add-projects-master");
        var page = Render<AddProjectsMaster>();

        page.Find("form").Submit();
        Assert.Contains("ProjectId is required", page.Markup);
        Assert.Contains("ProjectTitle is required", page.Markup);

        // A 256-character id makes the save fail, and the page shows the error instead of
        // navigating.
        page.Find("input[name=ProjectId]").Change(new string('P', 256));
        page.Find("textarea[name=ProjectTitle]").Change("Chiller replacement");
        page.Find("form").Submit();
        Assert.Contains("Cannot save ProjectsMaster", page.Markup);

        page.Find("input[name=ProjectId]").Change("P-100");
        page.Find("form").Submit();
        // The Query filter is a lambda in string form, evaluated by the service.
        var created = Service.GetProjectsMasters(new Query { Filter = "i => i.ProjectId == \"P-100\"" }).Result.Single();
        Assert.Equal(("Chiller replacement", "Pending"), (created.ProjectTitle, created.ProjectStatus));
        Assert.EndsWith("/project-home", navigation.Uri);
        Service.DeleteProjectsMaster(created.Id).Wait();
    }

    [Fact]
    public void AddProjectsMasterCancelGoesHomeAsAPageAndOnlyClosesAsADialog()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("/add-projects-master");
        Render<AddProjectsMaster>().FindAll("button").Single(b => b.TextContent.Contains("Cancel")).Click();
        Assert.EndsWith("/project-home", navigation.Uri);

        navigation.NavigateTo("/projects-masters");
        var dialog = Render<RadzenDialog>();
        // The dialog is opened on the renderer's dispatcher. Its task is discarded because it
        // completes only when the dialog closes.
        _ = dialog.InvokeAsync(() => Services.GetRequiredService<DialogService>().OpenAsync<AddProjectsMaster>("Add ProjectsMaster"));
        dialog.WaitForElement("form").QuerySelectorAll("button").Single(b => b.TextContent.Contains("Cancel")).Click();
        // Cancel closes the dialog, and the URI stays on the project list.
        dialog.WaitForAssertion(() => Assert.Empty(dialog.FindAll("form")));
        Assert.EndsWith("/projects-masters", navigation.Uri);
    }

    [Fact]
    public void ProjectsMastersFiltersAndDeletes()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        // The filter comes from the query string, so navigation has to happen before each render.
        navigation.NavigateTo("/projects-masters?filter=Completed");
        Assert.Contains("P-002", Assert.Single(Render<ProjectsMasters>().FindAll("tr.rz-data-row")).TextContent);
        navigation.NavigateTo("/projects-masters?filter=All");
        Assert.Equal(2, Render<ProjectsMasters>().FindAll("tr.rz-data-row").Count);

        var project = NewProject("P-800");
        DeleteRow<ProjectsMasters>("P-800");
        Assert.Null(Service.GetProjectsMasterById(project.Id).Result);
    }

    [Fact]
    public void ProjectUpdateSavesEachTabAndProjectViewReportsThem()
    {
        var project = NewProject("P-900");
        var page = Render<ProjectUpdate>(p => p.Add(x => x.Id, project.Id));
        // The four tabs each have their own form, and each submit saves only that tab.
        void Tab(int index) => page.FindAll("button[role=tab]")[index].Click();

        Field(page, "Location").Change("Plant 2");
        page.Find("form").Submit();
        Tab(1);
        Field(page, "Dept Approved By").Change("Daniel");
        page.Find("form").Submit();
        // A second save on the approval tab must update the existing approval row, as the Single
        // below shows.
        Field(page, "Dept Approved By").Change("Daniel Okafor");
        page.Find("form").Submit();
        Tab(2);
        Pick(page, 0, "Not Started");
        page.Find("form").Submit();
        Tab(3);
        Pick(page, 0, "Completed");
        Field(page, "Lessons Learned").Change("Order spares early");
        page.Find("form").Submit();
        // Saving the first tab again must keep the location saved earlier.
        Tab(0);
        page.Find("form").Submit();

        var saved = Service.GetProjectsMasterById(project.Id).Result;
        Assert.Equal(("Plant 2", "Completed"), (saved.Location, saved.ProjectStatus));
        Assert.Equal("Daniel Okafor", Assert.Single(Service.GetProjectApprovals(new Query { Filter = "i => i.ProjectId == \"P-900\"" }).Result).DeptApprovedBy);
        Assert.Equal("Not Started", Service.GetProjectValidationByProjectId("P-900").Result.InstallationStatus);
        Assert.Equal("Completed", Service.GetProjectClosureByProjectId("P-900").Result.ClosureStatus);
        var view = Render<ProjectView>(p => p.Add(x => x.Id, project.Id)).Markup;
        Assert.Contains("Daniel Okafor", view);
        Assert.Contains("Not Started", view);
        Assert.Contains("Order spares early", view);
        Service.DeleteProjectsMaster(project.Id).Wait();
    }

    [Fact]
    public void ProjectUpdateWithUnknownIdRendersWithoutFields()
    {
        // An id with no project still renders all four tabs, but no input fields.
        var page = Render<ProjectUpdate>(p => p.Add(x => x.Id, 999999));

        Assert.Equal(4, page.FindAll("button[role=tab]").Count);
        Assert.Empty(page.FindAll("input"));
    }

    [Fact]
    public void TasksAddEditViewDelete()
    {
        var add = Render<AddProjectTask>();
        Pick(add, 0, "P-001");
        Field(add, "Task Name").Change("Lay foundation");
        add.Find("form").Submit();
        var task = Service.GetProjectTasks(new Query { Filter = "i => i.TaskName == \"Lay foundation\"" }).Result.Single();
        // The task takes the title of the project picked in the dropdown.
        Assert.Equal("Boiler upgrade", task.ProjectTitle);

        var edit = Render<EditProjectTask>(p => p.Add(x => x.Id, task.Id));
        Field(edit, "Task Name").Change("Pour foundation");
        edit.Find("form").Submit();
        Assert.Contains("Pour foundation", Render<ProjectTaskView>(p => p.Add(x => x.Id, task.Id)).Markup);

        DeleteRow<ProjectTasks>("Pour foundation");
        Assert.Null(Service.GetProjectTaskById(task.Id).Result);
    }

    [Fact]
    public void ApprovalsAddEditDelete()
    {
        var add = Render<AddProjectApproval>();
        add.Find("input[name=ProjectId]").Change("P-002");
        add.Find("input[name=ProjectTitle]").Change("Clean room");
        add.Find("form").Submit();
        // Lookup by project id expects a single approval for P-002, so none may be left over from
        // other tests.
        var approval = Service.GetProjectApprovalByProjectId("P-002").Result;

        var edit = Render<EditProjectApproval>(p => p.Add(x => x.Id, approval.Id));
        edit.Find("input[name=ApprovalStatus]").Change("Approved");
        edit.Find("form").Submit();
        Assert.Equal("Approved", Service.GetProjectApprovalById(approval.Id).Result.ApprovalStatus);

        DeleteRow<ProjectApprovals>("P-002");
        Assert.Null(Service.GetProjectApprovalById(approval.Id).Result);
    }

    [Fact]
    public void ClosuresAddEditDelete()
    {
        var add = Render<AddProjectClosure>();
        add.Find("input[name=ProjectId]").Change("P-002");
        add.Find("input[name=ProjectTitle]").Change("Clean room");
        add.Find("form").Submit();
        var closure = Service.GetProjectClosureByProjectId("P-002").Result;

        var edit = Render<EditProjectClosure>(p => p.Add(x => x.Id, closure.Id));
        edit.Find("input[name=ClosureStatus]").Change("Completed");
        edit.Find("form").Submit();
        Assert.Equal("Completed", Service.GetProjectClosureByProjectId("P-002").Result.ClosureStatus);

        DeleteRow<ProjectClosures>("P-002");
        Assert.Null(Service.GetProjectClosureByProjectId("P-002").Result);
    }

    [Fact]
    public async Task DocumentsUploadFilterDownloadEditDelete()
    {
        // This URS document is created through Service so the SOP filter has a row it must leave
        // out.
        Service.CreateProjectDocument(new ProjectDocument { ProjectId = "Others", ProjectTitle = "Chiller URS", DocumentType = "URS" }).Wait();
        var add = Render<AddProjectDocument>();
        add.Find("input[name=ProjectTitle]").Change("Autoclave SOP");
        Pick(add, 0, "SOP");
        add.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Step 1: load", "autoclave.txt"));
        add.Find("form").Submit();
        var document = Service.GetProjectDocuments(new Query { Filter = "i => i.ProjectTitle == \"Autoclave SOP\"" }).Result.Single();
        // With no project picked, the project id defaults to "Others". The document name comes
        // from the uploaded file, and UploadedBy from the signed-in user.
        Assert.Equal(("Others", "autoclave.txt", "Asha Patel"), (document.ProjectId, document.DocumentName, document.UploadedBy));

        Services.GetRequiredService<NavigationManager>().NavigateTo("/project-documents?filter=SOP");
        Assert.Contains("Autoclave SOP", Assert.Single(Render<ProjectDocuments>().FindAll("tr.rz-data-row")).TextContent);

        var download = await factory.CreateSignedInClient("Asha Patel").GetAsync($"/api/upload/project-file/{document.Id}");
        // Redirects are turned off, so the login redirect of the anonymous request can be read
        // from its Location header.
        var signedOut = await factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }).GetAsync($"/api/upload/project-file/{document.Id}");
        Assert.Equal("Step 1: load", await download.Content.ReadAsStringAsync());
        Assert.Equal("autoclave.txt", download.Content.Headers.ContentDisposition.FileName);
        Assert.StartsWith("/Account/Login", signedOut.Headers.Location.PathAndQuery);

        var edit = Render<EditProjectDocument>(p => p.Add(x => x.Id, document.Id));
        edit.Find("input[name=Remarks]").Change("Rev 2");
        edit.Find("form").Submit();
        Assert.Equal("Rev 2", Service.GetProjectDocumentById(document.Id).Result.Remarks);

        // Navigating without a filter makes sure the row to delete is listed.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/project-documents");
        DeleteRow<ProjectDocuments>("Autoclave SOP");
        Assert.Null(Service.GetProjectDocumentById(document.Id).Result);
    }

    [Fact]
    public async Task ExportLinksOfTheServiceGiveCsvAndExcel()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        var client = factory.CreateClient();

        await Service.ExportProjectsMastersToCSV(new Query { Filter = "i => i.ProjectStatus == \"Completed\"", Select = "ProjectId,ProjectTitle" }, "Projects");
        // ToBaseRelativePath turns the export URI into a path relative to the app base, which the
        // test client resolves.
        var csv = (await client.GetStringAsync(navigation.ToBaseRelativePath(navigation.Uri))).Trim().Split('\n');
        await Service.ExportProjectsMastersToExcel(fileName: "Projects");
        var excel = await client.GetAsync(navigation.ToBaseRelativePath(navigation.Uri));
        using var workbook = new XLWorkbook(await excel.Content.ReadAsStreamAsync());

        // The Completed filter leaves only the seeded completed project, under a header that has
        // just the two selected columns.
        Assert.Equal(new[] { "\"ProjectId\",\"ProjectTitle\"", "\"P-002\",\"Clean room\"" }, csv.Select(l => l.Trim()));
        Assert.Equal("Projects.xlsx", excel.Content.Headers.ContentDisposition.FileName);
        // With no query, every project is exported. Three used rows means a header plus the two
        // seeded projects.
        Assert.Equal(3, workbook.Worksheet(1).RowsUsed().Count());
    }
}
