/*
 * Imports the first worksheet of an uploaded Excel workbook into AuditActions. ProcessExcel builds
 * a string-typed DataTable from a fixed map of header text to column name, then matches the
 * sheet's header row against that map and converts each data row cell by cell. It bulk-copies the
 * table into Staging_AuditActions and runs one SQL batch that merges staging into AuditActions and
 * then empties staging. The caller's progress callback receives 20, 40, 60, 80 and 100 as each
 * stage finishes, and all database work shares one connection.
 */
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Data.SqlClient;
using System.Data;

public class AuditUploadService
{
    /// <summary>
    /// Read once in the constructor; each ProcessExcel call opens its own connection with it.
    /// </summary>
    private readonly string _connectionString;

    public AuditUploadService(IConfiguration config)
    {
        _connectionString = config.GetConnectionString("AOL_AuditActionsConnection");
    }

    /// <summary>
    /// Runs the stages in order: build table, read workbook, map headers, convert rows, bulk copy,
    /// merge. An exception at any stage propagates to the caller, and the later progress values are
    /// then never reported.
    /// </summary>
    public async Task ProcessExcel(IBrowserFile file, Action<int> progress)
    {
        var table = new DataTable();

        // Keys are the exact header texts expected in row 1, compared case-sensitively after
        // trimming. Values name both the DataTable columns and the Staging_AuditActions columns,
        // because the bulk copy maps by these names.
        var columnMap = new Dictionary<string, string>
{
    { "ID", "Id" },
    { "Organization", "Organization" },
    { "Site", "Site" },
    { "Action Date", "ActionDate" },
    { "Responsible Person", "ResponsiblePerson" },
    { "Responsible Person SSO ID", "ResponsibleSSO" },
    { "Action Title (Name / Number)", "ActionTitle" },

    { "Audit Type", "AuditType" },
    { "Audit Type Group", "AuditTypeGroup" },
    { "Action Type", "ActionType" },
    { "Action Category", "ActionCategory" },
    { "Action Category Group", "ActionCategoryGroup" },
    { "Contractor Name", "ContractorName" },
    { "Observation Type", "ObservationType" },
    { "Potential Incident Modality", "PotentialIncidentModality" },
    { "Immediate Cause", "ImmediateCause" },
    { "Nature of Risk", "NatureOfRisk" },
    { "Specifics", "Specifics" },

    { "World Region", "WorldRegion" },
    { "Country", "Country" },
    { "SubSite", "SubSite" },
    { "Zone", "Zone" },
    { "Area", "Area" },
    { "Risk Category", "RiskCategory" },
    { "Closure Category", "ClosureCategory" },

    { "Observation", "Observation" },
    { "Action", "Action" },
    { "Multiple Email CC", "MultipleEmailCC" },
    { "Auditor/Contact", "Auditor" },
    { "Contact Phone", "ContactPhone" },
    { "Date Closed", "DateClosed" },
    { "Work in Progress Notes", "WorkInProgressNotes" },
    { "Closure Comment", "ClosureComment" },
    { "Closed By Person", "ClosedBy" },
    { "Action Status", "ActionStatus" },

    { "Closure Due Date", "ClosureDueDate" },
    { "Original Closure Due Date", "OriginalClosureDueDate" },
    { "Due Date Request Approver", "DueDateRequestApprover" },

    { "Closure Verification Status", "ClosureVerificationStatus" },
    { "Closure Verification By", "ClosureVerificationBy" },
    { "Closure Verified Date", "ClosureVerifiedDate" },
    { "Closure Verification Comment", "ClosureVerificationComment" },

    { "CAPA Required", "CAPARequired" },
    { "Investigation Details", "InvestigationDetails" },
    { "Root Cause", "RootCause" },

    { "Effectivity Date", "EffectivityDate" },
    { "Effectivity Information", "EffectivityInformation" },

    { "Reference", "Reference" },
    { "Reference ID", "ReferenceId" },

    { "Update History", "UpdateHistory" },

    { "Days Open / To Close", "DaysOpen" },
    { "Days Past Closure Due", "DaysPastClosureDue" }
};

        // Columns.Add with only a name creates string-typed columns. Any column whose header is
        // missing from the sheet stays DBNull in every row.
        foreach (var map in columnMap.Values)
            table.Columns.Add(map);

        progress(20);

        // Reading more than 50 MB from the browser stream throws, which aborts the import before
        // any database work.
        using var fileStream = file.OpenReadStream(maxAllowedSize: 50 * 1024 * 1024);
        using var memoryStream = new MemoryStream();

        await fileStream.CopyToAsync(memoryStream);
        // CopyToAsync leaves the position at the end. Rewinding to 0 lets ClosedXML read the fully
        // buffered, seekable workbook from its start.
        memoryStream.Position = 0;

        using var workbook = new XLWorkbook(memoryStream);
        var ws = workbook.Worksheet(1);
        // Only the first worksheet is read, and its row 1 is treated as the header row.
        var headerRow = ws.Row(1);

        var headerMap = new Dictionary<string, int>();

        foreach (var cell in headerRow.CellsUsed())
        {
            var title = cell.GetString().Trim();
            // Headers not in columnMap are ignored. If a header appears twice, the later cell's
            // column number overwrites the earlier one, so the rightmost column wins.
            if (columnMap.ContainsKey(title))
                headerMap[title] = cell.Address.ColumnNumber;
        }

        progress(40);

        // RowsUsed skips fully empty rows, and Skip(1) drops the first used row, which is taken to
        // be the header.
        foreach (var row in ws.RowsUsed().Skip(1))
        {
            var newRow = table.NewRow();

            foreach (var map in columnMap)
            {
                if (headerMap.ContainsKey(map.Key))
                {
                    var colIndex = headerMap[map.Key];
                    var value = row.Cell(colIndex).GetValue<string>();

                    // The conversion depends on the column name. For Id, text such as 'A12' or an
                    // empty cell becomes 0. Names containing 'Date' (ActionDate, DateClosed,
                    // ClosureDueDate, OriginalClosureDueDate, ClosureVerifiedDate,
                    // EffectivityDate) become a DateTime or DBNull; DueDateRequestApprover is
                    // excluded and kept as text. DaysOpen and DaysPastClosureDue become an int or
                    // DBNull, so '3.5' becomes DBNull. All other columns keep their text, and
                    // blank or whitespace-only cells become DBNull.
                    var columnName = map.Value;

                    // SAFE TYPE CONVERSIONS
                    if (columnName == "Id")
                        newRow[columnName] = int.TryParse(value, out var id) ? id : 0;

                    else if (columnName.Contains("Date") && columnName != "DueDateRequestApprover")
                        newRow[columnName] = DateTime.TryParse(value, out var d) ? d : DBNull.Value;

                    else if (columnName == "DaysOpen" || columnName == "DaysPastClosureDue")
                        newRow[columnName] = int.TryParse(value, out var n) ? n : DBNull.Value;

                    else
                        newRow[columnName] = string.IsNullOrWhiteSpace(value) ? DBNull.Value : value;
                }
            }

            table.Rows.Add(newRow);
        }

        progress(60);

        // One connection serves both the bulk copy and the merge batch. It is closed when this
        // block exits, including on exceptions.
        using (var conn = new SqlConnection(_connectionString))
        {
            await conn.OpenAsync();

            using (var bulk = new SqlBulkCopy(conn))
            {
                bulk.DestinationTableName = "Staging_AuditActions";

                // Each DataTable column maps by name to the staging column of the same name. The
                // staging column order therefore does not matter, but every name must exist there.
                foreach (DataColumn col in table.Columns)
                    bulk.ColumnMappings.Add(col.ColumnName, col.ColumnName);

                // Rows are appended to whatever Staging_AuditActions already holds; the TRUNCATE
                // at the end of the merge batch is what empties it.
                await bulk.WriteToServerAsync(table);
            }

            progress(80);

       
// ROW_NUMBER keeps one staging row per Id, because MERGE raises an error when more than one source
// row would update the same target row. For example, every row whose ID failed to parse carries Id
// 0, and these collapse to one row. An existing row is overwritten only when the incoming
// ActionStatus is 'Open', so an Id arriving as 'Closed' leaves the stored row unchanged. Ids not
// yet in AuditActions are inserted whatever their status. TRUNCATE runs after the MERGE in the
// same batch.
var mergeSql = @"
MERGE AuditActions AS target
USING (
    SELECT *
    FROM (
        SELECT *,
               ROW_NUMBER() OVER (PARTITION BY Id ORDER BY Id) AS rn
        FROM Staging_AuditActions
    ) x
    WHERE rn = 1
) AS source
ON target.Id = source.Id

-- ✅ ONLY UPDATE WHEN STATUS = OPEN
WHEN MATCHED AND source.ActionStatus = 'Open' THEN 
UPDATE SET
    target.Organization = source.Organization,
    target.Site = source.Site,
    target.ActionDate = source.ActionDate,
    target.ResponsiblePerson = source.ResponsiblePerson,
    target.ResponsibleSSO = source.ResponsibleSSO,
    target.ActionTitle = source.ActionTitle,
    target.AuditType = source.AuditType,
    target.AuditTypeGroup = source.AuditTypeGroup,
    target.ActionType = source.ActionType,
    target.ActionCategory = source.ActionCategory,
    target.ActionCategoryGroup = source.ActionCategoryGroup,
    target.ContractorName = source.ContractorName,
    target.ObservationType = source.ObservationType,
    target.PotentialIncidentModality = source.PotentialIncidentModality,
    target.ImmediateCause = source.ImmediateCause,
    target.NatureOfRisk = source.NatureOfRisk,
    target.Specifics = source.Specifics,
    target.WorldRegion = source.WorldRegion,
    target.Country = source.Country,
    target.SubSite = source.SubSite,
    target.Zone = source.Zone,
    target.Area = source.Area,
    target.RiskCategory = source.RiskCategory,
    target.ClosureCategory = source.ClosureCategory,
    target.Observation = source.Observation,
    target.Action = source.Action,
    target.MultipleEmailCC = source.MultipleEmailCC,
    target.Auditor = source.Auditor,
    target.ContactPhone = source.ContactPhone,
    target.DateClosed = source.DateClosed,
    target.WorkInProgressNotes = source.WorkInProgressNotes,
    target.ClosureComment = source.ClosureComment,
    target.ClosedBy = source.ClosedBy,
    target.ActionStatus = source.ActionStatus,
    target.ClosureDueDate = source.ClosureDueDate,
    target.OriginalClosureDueDate = source.OriginalClosureDueDate,
    target.DueDateRequestApprover = source.DueDateRequestApprover,
    target.ClosureVerificationStatus = source.ClosureVerificationStatus,
    target.ClosureVerificationBy = source.ClosureVerificationBy,
    target.ClosureVerifiedDate = source.ClosureVerifiedDate,
    target.ClosureVerificationComment = source.ClosureVerificationComment,
    target.CAPARequired = source.CAPARequired,
    target.InvestigationDetails = source.InvestigationDetails,
    target.RootCause = source.RootCause,
    target.EffectivityDate = source.EffectivityDate,
    target.EffectivityInformation = source.EffectivityInformation,
    target.Reference = source.Reference,
    target.ReferenceId = source.ReferenceId,
    target.UpdateHistory = source.UpdateHistory,
    target.DaysOpen = source.DaysOpen,
    target.DaysPastClosureDue = source.DaysPastClosureDue

WHEN NOT MATCHED BY TARGET THEN
    INSERT (
        Id,
        Organization,
        Site,
        ActionDate,
        ResponsiblePerson,
        ResponsibleSSO,
        ActionTitle,
        AuditType,
        AuditTypeGroup,
        ActionType,
        ActionCategory,
        ActionCategoryGroup,
        ContractorName,
        ObservationType,
        PotentialIncidentModality,
        ImmediateCause,
        NatureOfRisk,
        Specifics,
        WorldRegion,
        Country,
        SubSite,
        Zone,
        Area,
        RiskCategory,
        ClosureCategory,
        Observation,
        Action,
        MultipleEmailCC,
        Auditor,
        ContactPhone,
        DateClosed,
        WorkInProgressNotes,
        ClosureComment,
        ClosedBy,
        ActionStatus,
        ClosureDueDate,
        OriginalClosureDueDate,
        DueDateRequestApprover,
        ClosureVerificationStatus,
        ClosureVerificationBy,
        ClosureVerifiedDate,
        ClosureVerificationComment,
        CAPARequired,
        InvestigationDetails,
        RootCause,
        EffectivityDate,
        EffectivityInformation,
        Reference,
        ReferenceId,
        UpdateHistory,
        DaysOpen,
        DaysPastClosureDue
    )
    VALUES (
        source.Id,
        source.Organization,
        source.Site,
        source.ActionDate,
        source.ResponsiblePerson,
        source.ResponsibleSSO,
        source.ActionTitle,
        source.AuditType,
        source.AuditTypeGroup,
        source.ActionType,
        source.ActionCategory,
        source.ActionCategoryGroup,
        source.ContractorName,
        source.ObservationType,
        source.PotentialIncidentModality,
        source.ImmediateCause,
        source.NatureOfRisk,
        source.Specifics,
        source.WorldRegion,
        source.Country,
        source.SubSite,
        source.Zone,
        source.Area,
        source.RiskCategory,
        source.ClosureCategory,
        source.Observation,
        source.Action,
        source.MultipleEmailCC,
        source.Auditor,
        source.ContactPhone,
        source.DateClosed,
        source.WorkInProgressNotes,
        source.ClosureComment,
        source.ClosedBy,
        source.ActionStatus,
        source.ClosureDueDate,
        source.OriginalClosureDueDate,
        source.DueDateRequestApprover,
        source.ClosureVerificationStatus,
        source.ClosureVerificationBy,
        source.ClosureVerifiedDate,
        source.ClosureVerificationComment,
        source.CAPARequired,
        source.InvestigationDetails,
        source.RootCause,
        source.EffectivityDate,
        source.EffectivityInformation,
        source.Reference,
        source.ReferenceId,
        source.UpdateHistory,
        source.DaysOpen,
        source.DaysPastClosureDue
    );

TRUNCATE TABLE Staging_AuditActions;
";
            using (var cmd = new SqlCommand(mergeSql, conn))
            {
                await cmd.ExecuteNonQueryAsync();
            }

            // Reported only after the merge and TRUNCATE batch has completed.
            progress(100);
        }
    }
}
