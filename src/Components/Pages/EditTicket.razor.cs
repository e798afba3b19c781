/*
 * Serves a Blazor page, routed by a ticket id, where signed-in users edit a maintenance ticket,
 * attach a camera photo tagged with a browser location, and book spare parts against the ticket.
 * OnInitializedAsync loads the ticket, the in-stock item catalogue and the ticket's existing spare
 * usage rows into fields. The hand-built render tree binds to those fields through small
 * RenderFragment helpers. Edits change only the in-memory ticket object and spares list until
 * FormSubmit runs. FormSubmit validates the chosen status, saves the ticket, sends status-change
 * emails and records an audit entry. It then replaces the ticket's usage rows and has the sync
 * service recalculate stock for each affected item.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using BriviTro.Models.AOL_Inventory;
using String = System.String;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize with no policy requires an authenticated user. The :int constraint means only
    /// numeric segments match this route: /edit-ticket/42 sets Id to 42, while /edit-ticket/abc
    /// does not match here.
    /// </summary>
    [Authorize]
    [Route("/edit-ticket/{Id:int}")]
    public class EditTicket:ComponentBase
    {
        /// <summary>
        /// True when the in-memory ticket is Closed or Rejected. It reads the live field on each
        /// access, so it follows status changes made in the dropdown, unlike IsReadOnly, which is
        /// fixed at load.
        /// </summary>
        private bool IsTicketStatusLocked =>
    ticket.TicketStatus == "Closed" ||
        ticket.TicketStatus == "Rejected";

        /// <summary>
        /// Users of one department, ordered by display name, filled once in OnInitializedAsync.
        /// </summary>
        List<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> azureUsersForDropdown;

        /// <summary>
        /// Spare rows edited in the grid. At save, FormSubmit writes each row that has an item code
        /// and a positive quantity as a new usage record. It starts as an empty list so the grid
        /// has data before loading ends.
        /// </summary>
        List<InventoryUsage> spares = new();

        /// <summary>
        /// Fixed usage type choices; rows made by AddSpareRow start with the Used value.
        /// </summary>
        private List<string> usageTypes = new()
{
    "Used",
    "Transfer"
};

        /// <summary>
        /// The framework assigns injected services when it creates the component, before any
        /// lifecycle method runs, so OnInitializedAsync can use them directly.
        /// </summary>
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

        /// <summary>
        /// Shows the warning for oversized photos and the error toast when a save fails.
        /// </summary>
        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Ticket store: the ticket is read once at load and again in FormSubmit to get the stored
        /// status, then written by UpdateTicket.
        /// </summary>
        [Inject]
        public AOL_TICKETService LANRAVEX_TICKETService { get; set; }

        /// <summary>
        /// Resolves display names to email addresses for the status mails and supplies the
        /// department user list.
        /// </summary>
        [Inject]
        public AOL_Azure_UserService LANRAVEX_Azure_UserService { get; set; }
        /// <summary>
        /// Sends the HTML status mails; FormSubmit catches errors while sending, so they do not
        /// stop the save.
        /// </summary>
        [Inject]
        public IEmailService EmailService { get; set; }

        /// <summary>
        /// Receives the before and after ticket objects for each save.
        /// </summary>
        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }
        /// <summary>
        /// Source of the item catalogue and of usage rows; FormSubmit deletes and recreates the
        /// ticket's usage rows through it.
        /// </summary>
        [Inject]
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }

        /// <summary>
        /// Recalculates an item's stock from its usage rows. FormSubmit calls it after each usage
        /// row delete or create so stock follows the ledger.
        /// </summary>
        [Inject]
public BriviTro.Services.InventorySyncService InventorySyncService { get; set; }
        /// <summary>
        /// Catalogue filtered to items with stock above zero. Every item lookup on this page
        /// searches only this list, so an item whose stock has fallen to zero cannot be matched by
        /// name or code.
        /// </summary>
        List<BriviTro.Models.AOL_Inventory.ItemCodeMaster> itemList;

        /// <summary>
        /// Set by the component reference capture in RenderSparesCard. AddSpareRow and
        /// RemoveSpareRow call Reload on it, and both are wired only to buttons inside that card.
        /// </summary>
        RadzenDataGrid<InventoryUsage> spareGrid;
        string selectedItemName;
        /// <summary>
        /// Cost price of the item matched in OnItemSelected(object), which CalculateCost multiplies
        /// by the ticket's spare quantity. It stays 0 until an item matches.
        /// </summary>
        decimal unitPrice;
        /// <summary>
        /// Bound from the route segment; used for both GetTicketById calls and for UpdateTicket.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        /// <summary>
        /// True when the loaded ticket has a positive Id and a non-empty AssignedTo; computed once
        /// at load.
        /// </summary>
        bool IsAssigned;
        /// <summary>
        /// Fixed at load from the stored status and true only when the ticket was already Closed.
        /// It disables the time, spares, completion, assignee and status inputs. Picking Closed in
        /// the dropdown does not set it until the page is loaded again.
        /// </summary>
        bool IsReadOnly;

        /// <summary>
        /// Set to true by FormSubmit's outer catch when a save fails; nothing here sets it back.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until OnInitializedAsync sets it. Every binding reads and writes this one instance,
        /// and FormSubmit saves it as it stands.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_TICKET.Ticket ticket;
        /// <summary>
        /// Data URL of the photo taken in this session. Only OnPhotoCaptured sets it, so after a
        /// reload the preview is empty even if the ticket holds attachment bytes.
        /// </summary>
        string photoPreview;

        /// <summary>
        /// Runs when the page opens. It awaits, in order, the ticket, the catalogue, the booked
        /// spares and the user list, then derives the two status flags.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The render tree hides the form while ticket is null, which covers the render that
            // happens before this await completes.
            ticket = await LANRAVEX_TICKETService.GetTicketById(Id);

            // Loads every item master with an empty Query; stock filtering happens in memory
            // below.
            var items = await LANRAVEX_InventoryService.GetItemCodeMasters(new Query());

            // Keeps only items with StockQuantity greater than 0, so an item at 0 or at a negative
            // quantity is left out.
            itemList = items
                .Where(x => x.StockQuantity > 0)
                .ToList();

            // the ticket's booked spares: FormSubmit replaces its usage rows with these, saved again as new rows
            spares = (await LANRAVEX_InventoryService.GetInventoryUsages(new Query())).AsNoTracking()
                .Where(x => x.ReferenceDocNo == ticket.TicketNumber)
                .ToList();
            // Zeroing the key makes each loaded row look new, so FormSubmit's CreateInventoryUsage
            // inserts it afresh after the stored originals are deleted. AsNoTracking means the
            // query's context does not track these objects, so changing UsageId does not mark a
            // stored row as modified.
            spares.ForEach(x => x.UsageId = 0);
            // Example: Id 15 with an empty AssignedTo gives false; Id 15 with a name gives true.
            IsAssigned = ticket.Id > 0 && !string.IsNullOrEmpty(ticket.AssignedTo);
            // Filter and OrderBy are query strings applied by the service; @0 in the filter is
            // replaced by the first FilterParameters entry.
            var azureUsers = await LANRAVEX_Azure_UserService.GetAzureAdUsers(
    new Query
    {
        Filter = "i => i.Department == @0",
        FilterParameters = new object[] { "Engineering & Maintenance" },
        OrderBy = "DisplayName"
    });

            azureUsersForDropdown = azureUsers.ToList();
            // Only Closed locks the form here; a ticket loaded as Rejected stays editable.
            IsReadOnly = ticket.TicketStatus == "Closed";
        }

        /// <summary>
        /// Called by the form's Submit. The rule checks run in order and stop at the first failure
        /// with a browser alert, leaving the ticket unsaved. After the checks it reads the stored
        /// status, saves, mails, audits, rebuilds the spare usage rows and navigates away. Any
        /// exception outside the mail block lands in the outer catch, which shows an error and
        /// keeps the user on the page.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // Open is not among the statuses the dropdown offers, so a ticket still Open has
                // not been given a new status; saving is refused until one is chosen.
                if (ticket.TicketStatus == "Open")
                {
                    await JSRuntime.InvokeVoidAsync(
                        "alert",
                        "Please assign the ticket before saving.");

                    return;
                }
                // Whitespace-only remarks count as empty, so three spaces are refused. The Hold
                // Remarks box appears only while On Hold is selected.
                if (ticket.TicketStatus == "On Hold" &&
                string.IsNullOrWhiteSpace(ticket.HoldRemarks))
                {
                    await JSRuntime.InvokeVoidAsync(
                        "alert",
                        "Please enter Hold Remarks before putting the ticket On Hold.");

                    return;
                }

                // Closing rules. The ordering checks come first and each one skips a null time, so
                // a missing start or end gets past them and is caught by the required checks
                // further down.
                if (ticket.TicketStatus == "Closed")
                {

                    // Example: a ticket created at 10:00 with work started at 09:00 the same day
                    // fails here.
                    if (ticket.WorkStartTime != null &&
                        ticket.WorkStartTime < ticket.CreatedAt)
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work Start Time cannot be earlier than Ticket Created Time.");
                        return;
                    }

                    // Same rule for the end time, measured against the creation time.
                    if (ticket.WorkEndTime != null &&
                        ticket.WorkEndTime < ticket.CreatedAt)
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work End Time cannot be earlier than Ticket Created Time.");
                        return;
                    }

                    // Example: start 14:00 and end 13:30 fails; start 14:00 and end 14:00 passes,
                    // because only a strictly earlier end is refused.
                    if (ticket.WorkStartTime != null &&
                        ticket.WorkEndTime != null &&
                        ticket.WorkEndTime < ticket.WorkStartTime)
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work End Time cannot be earlier than Work Start Time.");
                        return;
                    }

                    // The closed mail shows these remarks, and a whitespace-only value is refused
                    // like an empty one.
                    if (string.IsNullOrWhiteSpace(ticket.WorkCompletionRemarks))
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work Completion Remarks is required before closing the ticket.");
                        return;
                    }

                    // A null start time reaches this check because the ordering checks above skip
                    // nulls.
                    if (ticket.WorkStartTime == null)
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work Start Time is required before closing the ticket.");
                        return;
                    }

                    if (ticket.WorkEndTime == null)
                    {
                        await JSRuntime.InvokeVoidAsync(
                            "alert",
                            "Work End Time is required before closing the ticket.");
                        return;
                    }
                }

                // 🔹 Assigned To validation
                if (ticket.TicketStatus == "Assigned" &&
                    string.IsNullOrWhiteSpace(ticket.AssignedTo))
                {
                    // Applies whenever the status is Assigned, not only when the status changes to
                    // it.
                    await JSRuntime.InvokeVoidAsync(
                        "alert",
                        "Please select 'Updated By / Assigned To' before closing the ticket.");
                    return;
                }

                // 🔹 Get old ticket
                var oldTicket = await LANRAVEX_TICKETService.GetTicketById(Id);
                // The stored ticket is read again before UpdateTicket, so oldStatus reflects the
                // database rather than the object the form has been editing. oldTicket also serves
                // as the before image for the audit trail.
                string oldStatus = oldTicket.TicketStatus;

                // ClearanceDateTime is stamped only when the status changes to Assigned: On Hold
                // to Assigned sets it, while saving a ticket that was already Assigned keeps the
                // old stamp.
                if (oldStatus != ticket.TicketStatus &&
                    ticket.TicketStatus == "Assigned")
                {
                    // Set before UpdateTicket so the stamp is saved in the same update.
                    ticket.ClearanceDateTime = DateTime.Now;
                }

                // 🔹 Update ticket
                await LANRAVEX_TICKETService.UpdateTicket(Id, ticket);


                // 🔹 Send email if status changed
                try
                {
                // Each mail is sent only when the status has actually changed to that mail's
                // status, so at most one of the three fires. Any mail error is written to the
                // console, and the save carries on to the audit and spares steps.
                if (oldStatus != ticket.TicketStatus &&
                    ticket.TicketStatus == "On Hold")
                {
                    await SendTicketOnHoldMail(ticket);
                }

                if (oldStatus != ticket.TicketStatus &&
                    ticket.TicketStatus == "Assigned")
                {
                    await SendTicketAssignedMail(ticket);
                }

                if (oldStatus != ticket.TicketStatus &&
                    ticket.TicketStatus == "Closed")
                {
                    await SendTicketClosedMail(ticket);
                }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Records the change with the stored copy as the before image and the edited
                // ticket as the after image; Security.User?.Name passes null when there is no user
                // object.
                await Audit_TrailService.TrackAuditAsync(
                    oldTicket,
                    ticket,
                    "UPDATE",
                    Security.User?.Name,
                    "Admin",
                    "Ticket Module",
                    ticket.Id.ToString());

                // Reads all usage rows again and keeps the ticket's rows by ticket number, so rows
                // of other tickets are left alone.
                var spareRows = await LANRAVEX_InventoryService.GetInventoryUsages(new Query());

                var existingRows = spareRows
                    .Where(x =>
                        x.ReferenceDocNo == ticket.TicketNumber)
                    .ToList();

                // Every stored row for the ticket is deleted, and its item's stock recalculated,
                // before the new set is written. Example: a ticket with rows for items A and B,
                // edited to keep only A, ends with one new A row, and B's stock is recalculated
                // without the old B row. A row with an empty item code is deleted with no
                // recalculation.
                foreach (var row in existingRows)
                {
                    await LANRAVEX_InventoryService.DeleteInventoryUsage(row.UsageId);
                    if (!string.IsNullOrEmpty(row.ItemCode))
                        await InventorySyncService.RecalculateItemStock(row.ItemCode);
                }

                // 🔹 Save new rows
                foreach (var spare in spares)
                {
                    Console.WriteLine($"Item: {spare.ItemCode}, Qty: {spare.QuantityUsed}");

                    // A blank row from AddSpareRow has quantity 1 but no item code, so if it is
                    // left unfilled this check drops it.
                    if (string.IsNullOrEmpty(spare.ItemCode))
                        continue;

                    // Rows whose quantity is null, zero or negative are skipped as well.
                    if ((spare.QuantityUsed ?? 0) <= 0)
                        continue;

                    // Each saved row gets the save time, the ticket number as its reference and
                    // the ticket's department as its source location, whatever the grid held.
                    spare.UsageDate = DateTime.Now;
                    spare.ReferenceDocNo = ticket.TicketNumber;
                    spare.CustomField1 = spare.CustomField1; // Grid field
                    spare.FromLocation = ticket.DepartmentName;
                    // Example: QuantityUsed 3 and UnitCost 12.50 give TotalCost 37.50, and a null
                    // UnitCost counts as 0 and gives 0. The grid's Total column shows the same
                    // product.
                    spare.TotalCost = (spare.QuantityUsed ?? 0) * (spare.UnitCost ?? 0);

                    // UsageId was zeroed at load, or never set for new rows, so each call inserts
                    // a new record. Stock is recalculated after every insert, so an item that
                    // appears on two rows is recalculated twice.
                    await LANRAVEX_InventoryService.CreateInventoryUsage(spare);
                    await InventorySyncService
    .RecalculateItemStock(spare.ItemCode);
                }

                // 🔹 Navigate back
                NavigationManager.NavigateTo("/ticket-home", forceLoad: false);
            }
            catch (Exception ex)
            {
                // Any failure after validation ends here, including one partway through the delete
                // or create loops. Steps already completed before the exception stay in effect,
                // and the user stays on the page.
                errorVisible = true;
                Console.WriteLine(ex.Message);
                NotificationService.Notify(NotificationSeverity.Error, "Error", "Unable to save the ticket.");
            }
        }

        /// <summary>
        /// Leaves without saving. Edits to the ticket and the spares exist only in memory and go
        /// away with the component.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            NavigationManager.NavigateTo("/ticket-home", forceLoad: false);
       
    }

        /// <summary>
        /// Looks up the creator's and the assignee's addresses by display name and sends the same
        /// HTML mail to each address found. The ticket number, status, assignee and description are
        /// inserted into the body.
        /// </summary>
        private async Task SendTicketAssignedMail(BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
            var creatorEmail = await LANRAVEX_Azure_UserService
                .GetEmailByDisplayNameAsync(ticket.LoggedBy);

            var assignedUserEmail = await LANRAVEX_Azure_UserService
                .GetEmailByDisplayNameAsync(ticket.AssignedTo);

            // Example: ticket number T-101 gives the subject "Ticket Assigned | T-101".
            var subject = $"Ticket Assigned | {ticket.TicketNumber}";

            // The attributes use single quotes, which need no escaping in a verbatim string, where
            // a double quote would have to be doubled; the braces mark the inserted ticket values.
            var body = $@"
            <!DOCTYPE html>
            <html>
            <head>
                <meta charset='UTF-8'>
            </head>
            <body style='margin:0;padding:0;background-color:#f4f6f9;font-family:Segoe UI,Arial,sans-serif;'>

            <table role='presentation' width='100%' cellspacing='0' cellpadding='0' style='background:#f4f6f9;padding:30px 0;'>
                <tr>
                    <td align='center'>

                        <table role='presentation' width='650' cellspacing='0' cellpadding='0'
                            style='background:#ffffff;border-radius:10px;overflow:hidden;
                                    box-shadow:0 2px 10px rgba(0,0,0,.08);'>

                            <!-- Header -->
                            <tr>
                                <td style='background:#0d6efd;padding:25px;text-align:center;color:#ffffff;'>
                                    <h2 style='margin:0;font-weight:600;'>ESD Support Team</h2>
                                    <p style='margin:8px 0 0;font-size:14px;opacity:.9;'>
                                        Ticket Assigned
                                    </p>
                                </td>
                            </tr>

                            <!-- Body -->
                            <tr>
                                <td style='padding:35px;'>

                                    <p style='margin-top:0;font-size:16px;color:#333;'>
                                        Dear User,
                                    </p>

                                    <p style='font-size:15px;color:#555;line-height:1.7;'>
                                        Your support ticket has been
                                        <strong style='color:#0d6efd;'>assigned</strong>
                                        to one of our support engineers. The assigned engineer will review your request and update the ticket as soon as possible.
                                    </p>

                                    <!-- Ticket Details -->
                                    <table width='100%' cellspacing='0' cellpadding='0'
                                        style='border-collapse:collapse;border:1px solid #e5e5e5;margin-top:25px;'>

                                        <tr style='background:#f8f9fa;'>
                                            <td colspan='2'
                                                style='padding:14px 18px;font-size:16px;font-weight:600;color:#333;'>
                                                Ticket Details
                                            </td>
                                        </tr>

                                        <tr>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;width:35%;'>
                                                Ticket Number
                                            </td>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>
                                                {ticket.TicketNumber}
                                            </td>
                                        </tr>

                                        <tr>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;'>
                                                Status
                                            </td>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>
                                                <span style='background:#e8f5e9;
                                                            color:#2e7d32;
                                                            padding:6px 14px;
                                                            border-radius:20px;
                                                            font-size:13px;
                                                            font-weight:600;'>
                                                    {ticket.TicketStatus}
                                                </span>
                                            </td>
                                        </tr>

                                        <tr>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;'>
                                                Assigned To
                                            </td>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>
                                                {ticket.AssignedTo}
                                            </td>
                                        </tr>

                                        <tr>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;vertical-align:top;'>
                                                Description
                                            </td>
                                            <td style='padding:14px 18px;border-top:1px solid #e5e5e5;line-height:1.7;color:#555;'>
                                                {ticket.WorkDescription}
                                            </td>
                                        </tr>

                                    </table>

                                    <!-- Information Box -->
                                    <table width='100%' cellspacing='0' cellpadding='0'
                                        style='margin-top:25px;background:#eef6ff;
                                                border-left:4px solid #0d6efd;border-radius:4px;'>

                                        <tr>
                                            <td style='padding:18px;font-size:14px;color:#444;line-height:1.6;'>
                                                📩 You will receive email notifications whenever your ticket status changes.
                                                If you have additional information, simply reply to this email.
                                            </td>
                                        </tr>

                                    </table>

                                    <p style='margin-top:35px;font-size:15px;color:#333;'>
                                        Regards,<br/>
                                        <strong>ESD Support Team</strong><br/>
                                        <span style='color:#0d6efd;'>maintenance.desk@mail.example</span>
                                    </p>

                                </td>
                            </tr>

                            <!-- Footer -->
                            <tr>
                                <td style='background:#f8f9fa;padding:18px;text-align:center;
                                        font-size:12px;color:#777;border-top:1px solid #e5e5e5;'>

                                    This is an automated email generated by the
                                    <strong>BRADAVEL TRAC - Ticketing System</strong>.<br/>
                                    Please do not share passwords or sensitive personal information via email.

                                </td>
                            </tr>

                        </table>

                    </td>
                </tr>
            </table>

            </body>
            </html>";

            // A null or empty address skips that send, so a creator without a resolvable address
            // gets nothing while the assignee may still get the mail.
            if (!string.IsNullOrEmpty(creatorEmail))
            {
                await EmailService.SendAsync(
                    creatorEmail,
                    subject,
                    body);
            }

            // The assignee is mailed independently of the creator, with the same subject and body.
            if (!string.IsNullOrEmpty(assignedUserEmail))
            {
                await EmailService.SendAsync(
                    assignedUserEmail,
                    subject,
                    body);
            }
        }

        /// <summary>
        /// Mails only the ticket's creator, with the hold remarks HTML-encoded so that characters
        /// such as &lt; or &amp; in them show as text.
        /// </summary>
        private async Task SendTicketOnHoldMail(BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
            var To = await LANRAVEX_Azure_UserService
                .GetEmailByDisplayNameAsync(ticket.LoggedBy);

            await EmailService.SendAsync(
                To,
                $"Ticket On Hold | {ticket.TicketNumber}",

                $@"
                <!DOCTYPE html>
                <html>
                <head>
                    <meta charset='UTF-8'>
                </head>
                <body style='margin:0;padding:0;background-color:#f4f6f9;font-family:Segoe UI,Arial,sans-serif;'>

                <table role='presentation' width='100%' cellspacing='0' cellpadding='0' style='background:#f4f6f9;padding:30px 0;'>
                    <tr>
                        <td align='center'>

                            <table role='presentation' width='650' cellspacing='0' cellpadding='0'
                                style='background:#ffffff;border-radius:10px;overflow:hidden;
                                        box-shadow:0 2px 10px rgba(0,0,0,.08);'>

                                <!-- Header -->
                                <tr>
                                    <td style='background:#ffc107;padding:25px;text-align:center;color:#333;'>
                                        <h2 style='margin:0;font-weight:600;'>ESD Support Team</h2>
                                        <p style='margin:8px 0 0;font-size:14px;opacity:.9;'>
                                            Ticket On Hold
                                        </p>
                                    </td>
                                </tr>

                                <!-- Body -->
                                <tr>
                                    <td style='padding:35px;'>

                                        <p style='margin-top:0;font-size:16px;color:#333;'>
                                            Dear User,
                                        </p>

                                        <p style='font-size:15px;color:#555;line-height:1.7;'>
                                            This is to inform you that your support ticket has been placed
                                            <strong style='color:#d97706;'>On Hold</strong>.
                                            Our support team is awaiting additional information or a required dependency before proceeding. Work on the ticket will resume as soon as the pending items are resolved.
                                        </p>

                                        <!-- Ticket Details -->
                                        <table width='100%' cellspacing='0' cellpadding='0'
                                            style='border-collapse:collapse;border:1px solid #e5e5e5;margin-top:25px;'>

                                            <tr style='background:#f8f9fa;'>
                                                <td colspan='2'
                                                    style='padding:14px 18px;font-size:16px;font-weight:600;color:#333;'>
                                                    Ticket Details
                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;width:35%;'>
                                                    Ticket Number
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>
                                                    {ticket.TicketNumber}
                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;'>
                                                    Status
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>

                                                    <span style='background:#fff3cd;
                                                                color:#856404;
                                                                padding:6px 14px;
                                                                border-radius:20px;
                                                                font-size:13px;
                                                                font-weight:600;'>
                                                        {ticket.TicketStatus}
                                                    </span>

                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;vertical-align:top;'>
                                                    Hold Remarks
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;line-height:1.7;color:#555;'>
                                                    {System.Net.WebUtility.HtmlEncode(ticket.HoldRemarks)}
                                                </td>
                                            </tr>

                                        </table>

                                        <!-- Information Box -->
                                        <table width='100%' cellspacing='0' cellpadding='0'
                                            style='margin-top:25px;background:#fff8e1;
                                                    border-left:4px solid #ffc107;border-radius:4px;'>

                                            <tr>
                                                <td style='padding:18px;font-size:14px;color:#444;line-height:1.6;'>
                                                    ⏳ Your ticket is currently on hold. You will receive an email notification once the ticket is resumed or its status changes.
                                                </td>
                                            </tr>

                                        </table>

                                        <p style='margin-top:35px;font-size:15px;color:#333;'>
                                            Regards,<br/>
                                            <strong>ESD Support Team</strong><br/>
                                            <span style='color:#0d6efd;'>maintenance.desk@mail.example</span>
                                        </p>

                                    </td>
                                </tr>

                                <!-- Footer -->
                                <tr>
                                    <td style='background:#f8f9fa;padding:18px;text-align:center;
                                            font-size:12px;color:#777;border-top:1px solid #e5e5e5;'>

                                        This is an automated email generated by the
                                        <strong>BRADAVEL TRAC - Ticketing System</strong>.<br/>
                                        Please do not share passwords or sensitive personal information via email.

                                    </td>
                                </tr>

                            </table>

                        </td>
                    </tr>
                </table>

                </body>
                </html>"
            );
        }

        /// <summary>
        /// Mails only the creator when the ticket closes. The completion remarks are HTML-encoded,
        /// so "A&amp;B" becomes A&amp;amp;B in the markup and displays as A&amp;B.
        /// </summary>
        private async Task SendTicketClosedMail(BriviTro.Models.LANRAVEX_TICKET.Ticket ticket)
        {
            var To = await LANRAVEX_Azure_UserService
                .GetEmailByDisplayNameAsync(ticket.LoggedBy);

            await EmailService.SendAsync(
                To,
                $"Ticket Closed | {ticket.TicketNumber}",

                $@"
                <!DOCTYPE html>
                <html>
                <head>
                    <meta charset='UTF-8'>
                </head>
                <body style='margin:0;padding:0;background-color:#f4f6f9;font-family:Segoe UI,Arial,sans-serif;'>

                <table role='presentation' width='100%' cellspacing='0' cellpadding='0' style='background:#f4f6f9;padding:30px 0;'>
                    <tr>
                        <td align='center'>

                            <table role='presentation' width='650' cellspacing='0' cellpadding='0'
                                style='background:#ffffff;border-radius:10px;overflow:hidden;
                                        box-shadow:0 2px 10px rgba(0,0,0,.08);'>

                                <!-- Header -->
                                <tr>
                                    <td style='background:#198754;padding:25px;text-align:center;color:#ffffff;'>
                                        <h2 style='margin:0;font-weight:600;'>ESD Support Team</h2>
                                        <p style='margin:8px 0 0;font-size:14px;opacity:.9;'>
                                            Ticket Closed
                                        </p>
                                    </td>
                                </tr>

                                <!-- Body -->
                                <tr>
                                    <td style='padding:35px;'>

                                        <p style='margin-top:0;font-size:16px;color:#333;'>
                                            Dear User,
                                        </p>

                                        <p style='font-size:15px;color:#555;line-height:1.7;'>
                                            This is to inform you that your support ticket has been
                                            <strong style='color:#198754;'>successfully closed</strong>.
                                            The requested work has been completed, and the ticket has been marked as closed.
                                        </p>

                                        <!-- Ticket Details -->
                                        <table width='100%' cellspacing='0' cellpadding='0'
                                            style='border-collapse:collapse;border:1px solid #e5e5e5;margin-top:25px;'>

                                            <tr style='background:#f8f9fa;'>
                                                <td colspan='2'
                                                    style='padding:14px 18px;font-size:16px;font-weight:600;color:#333;'>
                                                    Ticket Details
                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;width:35%;'>
                                                    Ticket Number
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>
                                                    {ticket.TicketNumber}
                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;'>
                                                    Status
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;'>

                                                    <span style='background:#d1e7dd;
                                                                color:#0f5132;
                                                                padding:6px 14px;
                                                                border-radius:20px;
                                                                font-size:13px;
                                                                font-weight:600;'>
                                                        {ticket.TicketStatus}
                                                    </span>

                                                </td>
                                            </tr>

                                            <tr>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;background:#fafafa;font-weight:600;vertical-align:top;'>
                                                    Completion Remarks
                                                </td>
                                                <td style='padding:14px 18px;border-top:1px solid #e5e5e5;line-height:1.7;color:#555;'>
                                                    {System.Net.WebUtility.HtmlEncode(ticket.WorkCompletionRemarks)}
                                                </td>
                                            </tr>

                                        </table>

                                        <!-- Information Box -->
                                        <table width='100%' cellspacing='0' cellpadding='0'
                                            style='margin-top:25px;
                                                    background:#eaf7ee;
                                                    border-left:4px solid #198754;
                                                    border-radius:4px;'>

                                            <tr>
                                                <td style='padding:18px;font-size:14px;color:#444;line-height:1.6;'>
                                                    ✅ Your ticket has been successfully closed. If you require further assistance or believe the issue persists, please contact the ESD Support Team or raise a new support ticket.
                                                </td>
                                            </tr>

                                        </table>

                                        <p style='margin-top:35px;font-size:15px;color:#333;'>
                                            Regards,<br/>
                                            <strong>ESD Support Team</strong><br/>
                                            <span style='color:#0d6efd;'>maintenance.desk@mail.example</span>
                                        </p>

                                    </td>
                                </tr>

                                <!-- Footer -->
                                <tr>
                                    <td style='background:#f8f9fa;
                                            padding:18px;
                                            text-align:center;
                                            font-size:12px;
                                            color:#777;
                                            border-top:1px solid #e5e5e5;'>

                                        This is an automated email generated by the
                                        <strong>BRADAVEL TRAC - Ticketing System</strong>.<br/>
                                        Please do not share passwords or sensitive personal information via email.

                                    </td>
                                </tr>

                            </table>

                        </td>
                    </tr>
                </table>

                </body>
                </html>"
            );
        }

        /// <summary>
        /// Supplies the current user's name for the audit trail entry.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Uses JS eval to click the hidden InputFile with id cameraInput, which
        /// RenderAttachmentCard renders. That opens the browser's picker or camera, and the input's
        /// change event then runs OnPhotoCaptured.
        /// </summary>
        async Task OpenCamera()
        {
            // 🔹 Trigger the hidden camera input
            await JSRuntime.InvokeVoidAsync(
                "eval",
                "document.getElementById('cameraInput').click()");
        }

        /// <summary>
        /// Reads the picked image into memory, builds a preview data URL, stores the bytes and file
        /// name on the ticket and writes the browser's coordinates into AdditionalRemarks. Nothing
        /// is saved until FormSubmit, and a later photo replaces the earlier one.
        /// </summary>
        async Task OnPhotoCaptured(InputFileChangeEventArgs e)
        {
            // 🔹 Validate file existence
            if (e?.File == null)
            {
                return;
            }

            var file = e.File;

            // Disposed when the method returns; ToArray below copies the content out before then.
            using var memoryStream = new MemoryStream();

            // 🔹 Prevent oversized photos
            try
            {
                // The limit is 5 * 1024 * 1024 = 5,242,880 bytes. A larger file makes the read
                // throw IOException, which is caught below, and the ticket keeps its previous
                // attachment.
                await using var readStream = file.OpenReadStream(5 * 1024 * 1024);
                await readStream.CopyToAsync(memoryStream);
            }
            catch (IOException)
            {
                NotificationService.Notify(NotificationSeverity.Warning, "Photo", "The photo must be 5 MB or smaller.");
                return;
            }

            // Example: a file with content type image/jpeg gives a preview starting
            // data:image/jpeg;base64, followed by the Base64 text, which is about four thirds the
            // size of the bytes.
            var imageBytes = memoryStream.ToArray();

            // 🔹 Preview image
            photoPreview = $"data:{file.ContentType};base64," +
                           Convert.ToBase64String(imageBytes);

            // 🔹 Save attachment
            ticket.AttachmentFile = imageBytes;
            ticket.AttachmentFileName = file.Name;

            // 🔹 GPS using browser JS interop
            try
            {
                // Calls the page's getLiveLocation JS function and maps its result onto
                // LocationDto. With a dot decimal separator, latitude 12.5 and longitude 77.25
                // store "12.5,77.25", replacing any earlier AdditionalRemarks. Any failure, such
                // as the browser refusing location, takes the fallback text below.
                var location = await JSRuntime.InvokeAsync<LocationDto>(
                    "getLiveLocation");

                ticket.AdditionalRemarks =
                    $"{location.Latitude},{location.Longitude}";
            }
            catch
            {
                // 🔹 Fallback if browser blocks GPS
                ticket.AdditionalRemarks =
                    "Location not available";
            }
        }

        /// <summary>
        /// Item pick for the ticket's single-spare fields. It matches the selected text against
        /// ItemName in the in-stock list, copies the item's code and name onto the ticket and
        /// recomputes SpareCost. No match, including a null value, changes nothing.
        /// </summary>
        void OnItemSelected(object value)
        {
            var item = itemList.FirstOrDefault(x =>
                x.ItemName == value?.ToString());

            if (item != null)
            {
                ticket.ItemCodeOrItemName = item.ItemCode;
                ticket.SpareDescription = item.ItemName;

                // A null cost price becomes 0, which gives a SpareCost of 0.
                unitPrice = item.CostPrice ?? 0;

                CalculateCost();
            }
        }

        /// <summary>
        /// Stores the new quantity first so that CalculateCost reads it.
        /// </summary>
        void OnQtyChanged(int? value)
        {
            ticket.SpareQuantity = value;
            CalculateCost();
        }

        /// <summary>
        /// Example: quantity 4 at unitPrice 25.00 gives 100.00, and a null quantity gives 0. It
        /// uses the last matched price, or 0 if no item has matched.
        /// </summary>
        void CalculateCost()
        {
            ticket.SpareCost =
                (ticket.SpareQuantity ?? 0) * unitPrice;
        }

        /// <summary>
        /// Fixed priority options.
        /// </summary>
        private List<string> priorities = new()
{
    "Low",
    "Medium",
    "High",
    "Critical"
};

        /// <summary>
        /// Department dropdown options; the chosen value also becomes FromLocation on every saved
        /// spare row.
        /// </summary>
        private List<string> departments = new()
{
    "Civil",
    "Mechanical",
    "Electrical",
    "Instrumentation",
    "HVAC",
    "Hydrogen Lab",
    "Lab Furniture",
    "Utility",
    "Safety",
    "Plumbing",
    "Others"
};

        /// <summary>
        /// Status choices offered in the summary panel. FormSubmit's rules and mails compare
        /// against these exact strings, so the two must stay in step.
        /// </summary>
        private List<string> statuses = new()
{
    "On Hold",
    "Assigned",
    "Rejected",
    "Closed"
};

        /// <summary>
        /// Work type dropdown options.
        /// </summary>
        private List<string> workTypes = new()
{
    "Break Down",
    "New Requirements",
    "New Installation",
    "Service",
    "Routine Activity",
    "Others"
};

        /// <summary>
        /// Spares Used choices; Yes makes RenderMainColumn add the spares card.
        /// </summary>
        private List<string> used = new()
{
    "Yes",
    "No"
};

        /// <summary>
        /// Adds a Used row with quantity 1 and no item. It is dropped at save unless an item code
        /// gets set. Reload makes the grid show the change to the list.
        /// </summary>
        private void AddSpareRow()
        {
            var qty = 1;
            spares.Add(new InventoryUsage
            {
                UsageType = "Used",
                QuantityUsed = qty,
                UsageDate = DateTime.Now
            });

            spareGrid.Reload();
        }

        /// <summary>
        /// Removes the row from the in-memory list only. Its stored record goes away at save,
        /// because FormSubmit deletes all the ticket's rows and recreates only what the list still
        /// holds.
        /// </summary>
        void RemoveSpareRow(InventoryUsage item)
        {
            spares.Remove(item);

            spareGrid.Reload();
        }

        /// <summary>
        /// Handles a change in the grid's Item Code field. It matches the code against the in-stock
        /// list and fills the row's unit cost and unit of measure; the code itself is set by the
        /// autocomplete binding. No match leaves the row as it was.
        /// </summary>
        void OnItemSelected(
    InventoryUsage row,
    object value)
        {
            var item = itemList.FirstOrDefault(x =>
                x.ItemCode == value?.ToString());

            if (item != null)
            {
                row.UnitCost = item.CostPrice;
                row.Uom = item.Uom;
            }
        }


        /// <summary>
        /// Handles a change in the grid's Item Name field. It matches the name and fills the code,
        /// cost and unit, so picking a name is enough for the row to pass FormSubmit's item code
        /// check. A typed name that matches nothing leaves ItemCode unchanged.
        /// </summary>
        void ItemChanged(
    InventoryUsage row,
    object args)
        {
            var item = itemList.FirstOrDefault(x =>
                x.ItemName == args?.ToString());

            if (item != null)
            {
                row.ItemCode = item.ItemCode;
                row.UnitCost = item.CostPrice;
                row.Uom = item.Uom;
            }
        }

        /// <summary>
        /// Stylesheet emitted as raw markup at the top of the page. It defines the form-container,
        /// form-card, section-title, field-label and sticky-panel classes that the helpers assign.
        /// It also restyles Radzen inputs and grids, with !important so these rules win over the
        /// library's own.
        /// </summary>
        private const string PageStyles = @"<style>
    /* Premium Core Form Layout Styles */
    .form-container {
        background: #f8fafc;
        padding: 1.5rem;
        min-height: 100vh;
    }

    .form-card {
        border: none !important;
        border-radius: 12px !important;
        box-shadow: 0 4px 6px -1px rgba(0,0,0,0.05), 0 2px 4px -1px rgba(0,0,0,0.03) !important;
        background: #ffffff !important;
        padding: 24px !important;
    }

    .section-title {
        font-weight: 700 !important;
        color: #1e293b !important;
        margin-bottom: 20px !important;
        display: flex;
        align-items: center;
        gap: 8px;
    }

    .field-label {
        font-size: 0.875rem !important;
        font-weight: 600 !important;
        color: #475569 !important;
        margin-bottom: 6px !important;
        display: block;
    }

    /* Input focus/custom aesthetic touch */
    .rz-textbox, .rz-dropdown, .rz-autocomplete, .rz-textarea, .rz-calendar, .rz-spinner {
        border-radius: 8px !important;
        border: 1px solid #cbd5e1 !important;
        transition: all 0.2s ease !important;
    }

    .rz-textbox:focus-visible, .rz-dropdown:focus, .rz-textarea:focus {
        border-color: #2563eb !important;
        box-shadow: 0 0 0 3px rgba(37,99,235,0.1) !important;
    }

    .rz-datagrid {
        border-radius: 8px !important;
        overflow: hidden !important;
        border: 1px solid #e2e8f0 !important;
    }

    .sticky-panel {
        position: sticky;
        top: 24px;
    }
</style>";

        /// <summary>
        /// Builds the page with RenderTreeBuilder calls rather than Razor markup. Sequence numbers
        /// are fixed per call site so the renderer can match frames between renders; the helpers
        /// below wrap their output in regions so each can restart numbering at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab text to Edit Ticket.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit Ticket")));
            builder.CloseComponent();

            builder.AddMarkupContent(2, PageStyles);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-container");
            // The form gets the ticket as Data and calls FormSubmit on Submit. With Visible false
            // while ticket is null, the form renders nothing, so the content below, which reads
            // ticket fields, waits until OnInitializedAsync has loaded it.
            builder.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_TICKET.Ticket>>(5);
            builder.AddAttribute(6, "Data", ticket);
            builder.AddAttribute(7, "Visible", ticket != null);
            builder.AddAttribute(8, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_TICKET.Ticket>(this, FormSubmit));
            builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(RenderFormContent)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Two columns of 9 and 3 grid units from medium screens up, holding the editable cards and
        /// the summary panel; below that size each takes the full width.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            AddRow(builder, 0, "24px", null, row =>
            {
                AddColumn(row, 0, 9, RenderMainColumn);
                AddColumn(row, 1, 3, RenderSummaryPanel);
            });
        }

        /// <summary>
        /// Stacks the cards in a fixed order with sequence numbers 0 to 6. The spares card has its
        /// own number 7, so showing or hiding it does not disturb how the other cards are matched
        /// between renders.
        /// </summary>
        private void RenderMainColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "Gap", "24");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
            {
                stack.AddContent(0, RenderPageHeader);
                stack.AddContent(1, RenderContactCard);
                stack.AddContent(2, RenderEquipmentCard);
                stack.AddContent(3, RenderWorkDetailsCard);
                stack.AddContent(4, RenderPermitCard);
                stack.AddContent(5, RenderStatusCard);
                stack.AddContent(6, RenderAttachmentCard);

                // Hiding the card does not clear spares, so rows added before switching to No are
                // still saved by FormSubmit.
                if (ticket.SparesUsed == "Yes")
                {
                    stack.AddContent(7, RenderSparesCard);
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Static and reads no component state, so it renders the same icon and heading every time.
        /// </summary>
        private static void RenderPageHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(2, "AlignItems", AlignItems.Center);
            builder.AddAttribute(3, "Gap", "12");
            builder.AddAttribute(4, "Style", "margin-bottom: 8px;");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenIcon>(0);
                header.AddAttribute(1, "Icon", "edit_note");
                header.AddAttribute(2, "Style", "font-size: 2.25rem; color: #2563eb;");
                header.CloseComponent();

                header.OpenComponent<RadzenText>(3);
                header.AddAttribute(4, "Text", "Update Ticket Records");
                header.AddAttribute(5, "TextStyle", TextStyle.H4);
                header.AddAttribute(6, "Style", "font-weight: 700; color: #0f172a; margin: 0;");
                header.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The contact fields are read-only and only Department Name can be changed here; its value
        /// also feeds the spare rows' FromLocation at save.
        /// </summary>
        private void RenderContactCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "badge", "Contact & Location");

                AddRow(card, 1, "16px", null, row =>
                {
                    AddField(row, 0, 4, "Contact Person",
                        TextBox("Contact Person", ticket.ContactPerson, value => ticket.ContactPerson = value, () => ticket.ContactPerson, readOnly: true));
                    AddField(row, 1, 4, "Contact Number",
                        TextBox("Contact Number", ticket.ContactNumber, value => ticket.ContactNumber = value, () => ticket.ContactNumber, readOnly: true));
                });

                AddRow(card, 2, "16px", "margin-top:16px", row =>
                {
                    AddField(row, 0, 4, "Department Name",
                        DropDown(departments, "Department Name", ticket.DepartmentName, value => ticket.DepartmentName = value, () => ticket.DepartmentName));
                    AddField(row, 1, 4, "Work Location",
                        TextBox("Work Location", ticket.WorkLocation, value => ticket.WorkLocation = value, () => ticket.WorkLocation, readOnly: true));
                });
            });
        }

        /// <summary>
        /// All three equipment inputs are read-only. The labels shown are Equipment ID, Equipment
        /// Name and Other Details, bound to EquipmentId, EquipmentMake and EquipmentModel.
        /// </summary>
        private void RenderEquipmentCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "construction", "Equipment Details");

                AddRow(card, 1, "16px", null, row =>
                {
                    AddField(row, 0, 4, "Equipment ID",
                        TextBox("Equipment ID", ticket.EquipmentId, value => ticket.EquipmentId = value, () => ticket.EquipmentId, readOnly: true));
                    AddField(row, 1, 4, "Equipment Name",
                        TextBox("Equipment Make", ticket.EquipmentMake, value => ticket.EquipmentMake = value, () => ticket.EquipmentMake, readOnly: true));
                    AddField(row, 2, 4, "Other Details",
                        TextBox("Equipment Model", ticket.EquipmentModel, value => ticket.EquipmentModel = value, () => ticket.EquipmentModel, readOnly: true));
                });
            });
        }

        /// <summary>
        /// Work Type is editable, while Priority and Work Description are read-only; the
        /// description is the text the assigned mail carries.
        /// </summary>
        private void RenderWorkDetailsCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "assignment", "Work Details");

                AddRow(card, 1, "16px", null, row =>
                {
                    AddField(row, 0, 4, "Work Type",
                        DropDown(workTypes, "Work Type", ticket.WorkType, value => ticket.WorkType = value, () => ticket.WorkType));
                    AddField(row, 1, 4, "Priority",
                        TextBox("Priority", ticket.Priority, value => ticket.Priority = value, () => ticket.Priority, readOnly: true));
                });

                AddRow(card, 2, null, "margin-top:16px;", row =>
                {
                    AddField(row, 0, null, "Work Description",
                        TextArea("Work Description", 4, ticket.WorkDescription, value => ticket.WorkDescription = value, () => ticket.WorkDescription, readOnly: true));
                });
            });
        }

        /// <summary>
        /// Permit and CCF fields are shown read-only.
        /// </summary>
        private void RenderPermitCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "gavel", "Work Permit & CCF");

                AddRow(card, 1, "16px", null, row =>
                {
                    AddField(row, 0, 4, "Work Permit Required",
                        TextBox("Work Permit Required", ticket.WorkPermitRequired, value => ticket.WorkPermitRequired = value, () => ticket.WorkPermitRequired, readOnly: true));
                    AddField(row, 1, 4, "Permit Reference Number",
                        TextBox("Permit Reference Number", ticket.WorkPermitReferenceNumber, value => ticket.WorkPermitReferenceNumber = value, () => ticket.WorkPermitReferenceNumber, readOnly: true));
                });

                AddRow(card, 2, "16px", "margin-top:16px", row =>
                {
                    AddField(row, 0, 4, "CCF Required",
                        TextBox("CCF Required", ticket.Ccfrequired, value => ticket.Ccfrequired = value, () => ticket.Ccfrequired, readOnly: true));
                    AddField(row, 1, 4, "CCF Reference Number",
                        TextBox("CCF Reference Number", ticket.CcfreferenceNumber, value => ticket.CcfreferenceNumber = value, () => ticket.CcfreferenceNumber, readOnly: true));
                });
            });
        }

        /// <summary>
        /// Time, spares and completion inputs are disabled when the ticket was loaded Closed. The
        /// remark boxes follow the status currently selected, so choosing On Hold or Rejected in
        /// the summary panel shows the matching box on the next render.
        /// </summary>
        private void RenderStatusCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "pending_actions", "Work Status Tracker");

                AddRow(card, 1, "16px", null, row =>
                {
                    // Both times use dd/MM/yyyy HH:mm on a 24-hour clock; FormSubmit checks their
                    // order only when the ticket is being closed.
                    AddField(row, 0, 4, "Work Start Time",
                        DatePicker<DateTime?>("Work Start Time", "dd/MM/yyyy HH:mm", ticket.WorkStartTime, value => ticket.WorkStartTime = value, () => ticket.WorkStartTime,
                            showTime: true, hourFormat: "HH:mm", disabled: IsReadOnly));
                    AddField(row, 1, 4, "Work End Time",
                        DatePicker<DateTime?>("Work End Time", "dd/MM/yyyy HH:mm", ticket.WorkEndTime, value => ticket.WorkEndTime = value, () => ticket.WorkEndTime,
                            showTime: true, hourFormat: "HH:mm", disabled: IsReadOnly));
                });

                AddRow(card, 2, "16px", "margin-top:16px", row =>
                {
                    // One column holds both optional boxes under their own numbers 0 and 1, so
                    // either can appear without shifting the other.
                    AddColumn(row, 0, null, column =>
                    {
                        if (ticket.TicketStatus == "On Hold")
                        {
                            AddField(column, 0, null, "Hold Remarks",
                                TextArea("Enter Hold Remarks", 2, ticket.HoldRemarks, value => ticket.HoldRemarks = value, () => ticket.HoldRemarks));
                        }

                        // Rejection remarks are stored in the Commands field; no rule in
                        // FormSubmit requires them.
                        if (ticket.TicketStatus == "Rejected")
                        {
                            AddField(column, 1, null, "Rejected Remarks",
                                TextArea("Enter Rejection Remarks", 2, ticket.Commands, value => ticket.Commands = value, () => ticket.Commands));
                        }
                    });
                });

                AddRow(card, 3, "16px", "margin-top:16px", row =>
                {
                    // Switching this to Yes shows the spares card; it is disabled for tickets
                    // loaded Closed.
                    AddField(row, 0, 4, "Spares Used",
                        DropDown(used, "Spares Used", ticket.SparesUsed, value => ticket.SparesUsed = value, () => ticket.SparesUsed, disabled: IsReadOnly));
                });

                AddRow(card, 4, "16px", "margin-top:16px", row =>
                {
                    // Required by FormSubmit before closing, and sent in the closed mail.
                    AddField(row, 0, null, "Work Completion Remarks",
                        TextArea("Work Completion Remarks", 3, ticket.WorkCompletionRemarks, value => ticket.WorkCompletionRemarks = value, () => ticket.WorkCompletionRemarks, disabled: IsReadOnly));
                });
            });
        }

        private void RenderAttachmentCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                AddSectionTitle(card, 0, "photo_camera", "Work Evidence Attachments");

                card.OpenComponent<RadzenRow>(1);
                card.AddAttribute(2, "Gap", "24px");
                card.AddAttribute(3, "AlignItems", AlignItems.Center);
                card.AddAttribute(4, "ChildContent", (RenderFragment)(row =>
                {
                    AddColumn(row, 0, 4, column =>
                    {
                        AddLabel(column, 0, "Capture Photo");

                        // The id must match the one OpenCamera looks up; display:none keeps the
                        // native input out of view.
                        column.OpenComponent<InputFile>(1);
                        column.AddAttribute(2, "id", "cameraInput");
                        column.AddAttribute(3, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnPhotoCaptured));
                        column.AddAttribute(4, "accept", "image/*");
                        column.AddAttribute(5, "capture", "environment");
                        column.AddAttribute(6, "style", "display:none");
                        column.CloseComponent();

                        column.OpenComponent<RadzenButton>(7);
                        column.AddAttribute(8, "Text", "Open Camera");
                        column.AddAttribute(9, "Icon", "photo_camera");
                        column.AddAttribute(10, "ButtonStyle", ButtonStyle.Secondary);
                        column.AddAttribute(11, "Style", "width:100%; border-radius: 8px; font-weight:600;");
                        column.AddAttribute(12, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCamera));
                        column.CloseComponent();
                    });

                    AddColumn(row, 1, 5, RenderAttachmentPreview);
                }));
                card.CloseComponent();
            });
        }

        /// <summary>
        /// Shows the captured image at most 180px high, or a dashed placeholder when photoPreview
        /// is empty. The two branches use different sequence numbers, so switching between them
        /// replaces one set of frames with the other.
        /// </summary>
        private void RenderAttachmentPreview(RenderTreeBuilder builder)
        {
            AddLabel(builder, 0, "Attachment Preview");

            if (!string.IsNullOrEmpty(photoPreview))
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "style", "border: 1px solid #cbd5e1; padding: 6px; border-radius: 10px; background: #f8fafc; display: inline-block; max-width: 100%;");
                builder.OpenElement(3, "img");
                builder.AddAttribute(4, "src", photoPreview);
                builder.AddAttribute(5, "style", "max-width:100%; max-height:180px; border-radius:6px; display:block; object-fit: contain;");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "style", "padding: 16px; border: 2px dashed #cbd5e1; border-radius: 10px; text-align: center; color: #94a3b8; font-size: 0.875rem;");
                builder.OpenComponent<RadzenIcon>(8);
                builder.AddAttribute(9, "Icon", "image_not_supported");
                builder.AddAttribute(10, "Style", "font-size: 1.5rem; display: block; margin: 0 auto 4px auto;");
                builder.CloseComponent();
                builder.AddContent(11, " No operational photo captured");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// A header with the title and the Add Spare Row button, then a grid over spares with
        /// paging off, so every row shows at once. The reference capture keeps spareGrid pointing
        /// at the live grid for Reload.
        /// </summary>
        private void RenderSparesCard(RenderTreeBuilder builder)
        {
            AddCard(builder, 0, card =>
            {
                card.OpenComponent<RadzenStack>(0);
                card.AddAttribute(1, "Orientation", Orientation.Horizontal);
                card.AddAttribute(2, "JustifyContent", JustifyContent.SpaceBetween);
                card.AddAttribute(3, "AlignItems", AlignItems.Center);
                card.AddAttribute(4, "Style", "margin-bottom: 12px;");
                card.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
                {
                    AddSectionTitle(header, 0, "inventory_2", "Spares Ledger Allocation", "margin:0 !important;");

                    header.OpenComponent<RadzenButton>(1);
                    header.AddAttribute(2, "Text", "Add Spare Row");
                    header.AddAttribute(3, "Icon", "add");
                    header.AddAttribute(4, "ButtonStyle", ButtonStyle.Primary);
                    header.AddAttribute(5, "Style", "border-radius: 8px; font-weight:600;");
                    header.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddSpareRow));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<RadzenDataGrid<InventoryUsage>>(6);
                card.AddAttribute(7, "Data", spares);
                card.AddAttribute(8, "AllowPaging", false);
                card.AddAttribute(9, "Columns", (RenderFragment)RenderSpareColumns);
                card.AddComponentReferenceCapture(10, grid => spareGrid = (RadzenDataGrid<InventoryUsage>)grid);
                card.CloseComponent();
            });
        }

        /// <summary>
        /// Each column template builds controls bound to one InventoryUsage row and writes straight
        /// into that object, so grid edits change the very spares entries that FormSubmit saves.
        /// </summary>
        private void RenderSpareColumns(RenderTreeBuilder builder)
        {
            // The name autocomplete keeps the typed or chosen text in CustomField1. On Change it
            // calls ItemChanged, which fills the row's code, cost and unit from the in-stock list;
            // filtering ignores case.
            AddSpareColumn(builder, 0, "Item Name", null, item => column =>
            {
                column.OpenComponent<RadzenAutoComplete>(0);
                column.AddAttribute(1, "Data", itemList);
                column.AddAttribute(2, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                column.AddAttribute(3, "AllowFiltering", "true");
                column.AddAttribute(4, "TextProperty", "ItemName");
                column.AddAttribute(5, "Style", "width:100%");
                column.AddAttribute(6, "ValueProperty", "ItemName");
                column.AddAttribute(7, "Change", EventCallback.Factory.Create<object>(this, args => ItemChanged(item, args)));
                column.AddAttribute(8, "Value", item.CustomField1);
                column.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.CustomField1 = value));
                column.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => item.CustomField1));
                column.CloseComponent();
            });

            // The code autocomplete writes ItemCode directly; its Change calls OnItemSelected,
            // which fills only the cost and the unit.
            AddSpareColumn(builder, 1, "Item Code", null, item => column =>
            {
                column.OpenComponent<RadzenAutoComplete>(0);
                column.AddAttribute(1, "TextProperty", "ItemCode");
                column.AddAttribute(2, "ValueProperty", "ItemCode");
                column.AddAttribute(3, "Change", EventCallback.Factory.Create<object>(this, args => OnItemSelected(item, args)));
                column.AddAttribute(4, "Style", "width:100%");
                column.AddAttribute(5, "Value", item.ItemCode);
                column.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.ItemCode = value));
                column.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => item.ItemCode));
                column.CloseComponent();
            });

            // Quantity and unit cost are plain numeric inputs, so a cost filled from the item can
            // be typed over before saving.
            AddSpareColumn(builder, 2, "Qty", "110px", item =>
                Numeric(item.QuantityUsed, value => item.QuantityUsed = value, () => item.QuantityUsed));

            AddSpareColumn(builder, 3, "Unit Cost", "160px", item =>
                Numeric(item.UnitCost, value => item.UnitCost = value, () => item.UnitCost));

            // Display-only total, recomputed on each render from the row's values and formatted
            // N2: 2.5 × 40 shows 100.00 with a dot decimal separator. It is not stored; FormSubmit
            // computes TotalCost itself.
            AddSpareColumn(builder, 4, "Total", "140px", item => column =>
            {
                column.OpenComponent<RadzenTextBox>(0);
                column.AddAttribute(1, "Value", ((item.QuantityUsed ?? 0) * (item.UnitCost ?? 0)).ToString("N2"));
                column.AddAttribute(2, "Disabled", true);
                column.AddAttribute(3, "Style", "width:100%; font-weight:700; text-align:right;");
                column.CloseComponent();
            });

            // Built without AddSpareColumn because this column also turns off filtering and
            // sorting and centres its delete button, which calls RemoveSpareRow for its own row.
            builder.OpenComponent<RadzenDataGridColumn<InventoryUsage>>(5);
            builder.AddAttribute(6, "Title", "Remove");
            builder.AddAttribute(7, "Width", "90px");
            builder.AddAttribute(8, "Filterable", false);
            builder.AddAttribute(9, "Sortable", false);
            builder.AddAttribute(10, "TextAlign", TextAlign.Center);
            builder.AddAttribute(11, "Template", (RenderFragment<InventoryUsage>)(item => column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddAttribute(1, "Icon", "delete");
                column.AddAttribute(2, "ButtonStyle", ButtonStyle.Danger);
                column.AddAttribute(3, "Size", ButtonSize.Medium);
                column.AddAttribute(4, "Style", "border-radius:6px;");
                column.AddAttribute(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveSpareRow(item)));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sticky side card with the ticket's identity fields, the assignee and status inputs, the
        /// updated date and the action buttons.
        /// </summary>
        private void RenderSummaryPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sticky-panel");
            AddCard(builder, 2, card =>
            {
                AddSectionTitle(card, 0, "summarize", "Ticket Details", "margin-bottom: 16px !important;", "#64748b");

                card.OpenComponent<RadzenStack>(1);
                card.AddAttribute(2, "Gap", "12");
                card.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
                {
                    // Ticket number, creator and creation date are disabled; the creator name is
                    // what the status mails resolve to an address.
                    AddSummaryField(stack, 0, "Ticket Number",
                        TextBox("Ticket Number", ticket.TicketNumber, value => ticket.TicketNumber = value, () => ticket.TicketNumber, disabled: true));
                    AddSummaryField(stack, 1, "Created By",
                        TextBox("Created By", ticket.LoggedBy, value => ticket.LoggedBy = value, () => ticket.LoggedBy, disabled: true));
                    AddSummaryField(stack, 2, "Created Date",
                        DatePicker<DateTime>("Created Date", "yyyy-MM-dd HH:mm", ticket.CreatedAt, value => ticket.CreatedAt = value, () => ticket.CreatedAt, disabled: true));
                    // The assignee is a free-text box, disabled for tickets loaded Closed; the
                    // assigned mail looks this text up as a display name.
                    AddSummaryField(stack, 3, "Assigned To",
                        TextBox("Completed by", ticket.AssignedTo, value => ticket.AssignedTo = value, () => ticket.AssignedTo, disabled: IsReadOnly));
                    // Status choices come from statuses; the value chosen here drives FormSubmit's
                    // checks, the clearance stamp and the mails.
                    AddSummaryField(stack, 4, "Ticket Status",
                        DropDown(statuses, "Ticket Status", ticket.TicketStatus, value => ticket.TicketStatus = value, () => ticket.TicketStatus, disabled: IsReadOnly));

                    // The updated date is shown without a label and stays editable; FormSubmit
                    // does not set it.
                    stack.AddContent(5,
                        DatePicker<DateTime>("Updated Date", "yyyy-MM-dd HH:mm", ticket.UpdatedAt, value => ticket.UpdatedAt = value, () => ticket.UpdatedAt));

                    stack.OpenComponent<RadzenButton>(6);
                    stack.AddAttribute(7, "Text", "Update Ticket");
                    stack.AddAttribute(8, "Icon", "save");
                    stack.AddAttribute(9, "ButtonStyle", ButtonStyle.Primary);
                    stack.AddAttribute(10, "Style", "width:100%; margin-top:16px; border-radius: 8px; font-weight:600; box-shadow: 0 4px 6px -1px rgba(37,99,235,0.2);");
                    // A submit button inside the form: clicking it submits the RadzenTemplateForm,
                    // which calls FormSubmit.
                    stack.AddAttribute(11, "ButtonType", ButtonType.Submit);
                    stack.CloseComponent();

                    stack.OpenComponent<RadzenButton>(12);
                    stack.AddAttribute(13, "Text", "Cancel");
                    stack.AddAttribute(14, "ButtonStyle", ButtonStyle.Light);
                    stack.AddAttribute(15, "Style", "width:100%; border-radius: 8px; font-weight:600;");
                    stack.AddAttribute(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                    stack.CloseComponent();
                }));
                card.CloseComponent();
            });
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a RadzenRow in a region so the inner numbers 0 to 3 belong to this call alone; a
        /// null gap or style leaves out that attribute, so the component default applies.
        /// </summary>
        private static void AddRow(RenderTreeBuilder builder, int sequence, string gap, string style, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenRow>(0);
            if (gap != null)
            {
                builder.AddAttribute(1, "Gap", gap);
            }
            if (style != null)
            {
                builder.AddAttribute(2, "Style", style);
            }
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Full width by default (Size 12), with SizeMD applied from medium screens when given;
        /// sizeMD 4 puts three fields per row on wide screens.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, int? sizeMD, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddAttribute(1, "Size", (int?)12);
            if (sizeMD != null)
            {
                builder.AddAttribute(2, "SizeMD", sizeMD);
            }
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Card with the form-card class from PageStyles around the given content.
        /// </summary>
        private static void AddCard(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "class", "form-card");
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Subtitle with a leading icon. iconColor defaults to the blue used across the page, and
        /// style is added only when given. The title gets a leading space to separate it from the
        /// icon.
        /// </summary>
        private static void AddSectionTitle(RenderTreeBuilder builder, int sequence, string icon, string title, string style = null, string iconColor = "#2563eb")
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "TextStyle", TextStyle.Subtitle1);
            builder.AddAttribute(2, "class", "section-title");
            if (style != null)
            {
                builder.AddAttribute(3, "Style", style);
            }
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<RadzenIcon>(0);
                text.AddAttribute(1, "Icon", icon);
                text.AddAttribute(2, "Style", $"color: {iconColor}; font-size: 1.25rem;");
                text.CloseComponent();
                text.AddContent(3, " " + title);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Label text styled by the field-label class.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "class", "field-label");
            builder.AddAttribute(2, "Text", text);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Label above control inside a responsive column, using AddColumn's region.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, int? sizeMD, string label, RenderFragment control)
        {
            AddColumn(builder, sequence, sizeMD, column =>
            {
                AddLabel(column, 0, label);
                column.AddContent(1, control);
            });
        }

        /// <summary>
        /// Label and control stacked in a plain div for the narrow summary panel.
        /// </summary>
        private static void AddSummaryField(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            AddLabel(builder, 1, label);
            builder.AddContent(2, control);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Grid column with a title, an optional width and a per-row template; with a null width
        /// the grid sizes the column itself.
        /// </summary>
        private static void AddSpareColumn(RenderTreeBuilder builder, int sequence, string title, string width, RenderFragment<InventoryUsage> template)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<InventoryUsage>>(0);
            builder.AddAttribute(1, "Title", title);
            if (width != null)
            {
                builder.AddAttribute(2, "Width", width);
            }
            builder.AddAttribute(3, "Template", template);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment rather than rendering at once, so callers can pass it to AddField or
        /// AddSummaryField. The value is captured when the fragment is made, and ValueChanged
        /// writes back through setValue. Using this as the receiver makes the page re-render after
        /// each change, and ValueExpression names the bound field for the form's validation.
        /// </summary>
        private RenderFragment TextBox(string placeholder, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = false, bool disabled = false) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Placeholder", placeholder);
            builder.AddAttribute(2, "ReadOnly", readOnly);
            builder.AddAttribute(3, "Disabled", disabled);
            builder.AddAttribute(4, "Style", "width:100%");
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Same pattern as TextBox, plus a row count that sets the box height.
        /// </summary>
        private RenderFragment TextArea(string placeholder, int rows, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = false, bool disabled = false) => builder =>
        {
            builder.OpenComponent<RadzenTextArea>(0);
            builder.AddAttribute(1, "Rows", rows);
            builder.AddAttribute(2, "Placeholder", placeholder);
            builder.AddAttribute(3, "Style", "width:100%");
            builder.AddAttribute(4, "ReadOnly", readOnly);
            builder.AddAttribute(5, "Disabled", disabled);
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Dropdown over a string list; a selection writes back through setValue.
        /// </summary>
        private RenderFragment DropDown(IEnumerable<string> data, string placeholder, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool disabled = false) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", data);
            builder.AddAttribute(2, "Placeholder", placeholder);
            builder.AddAttribute(3, "Style", "width:100%");
            builder.AddAttribute(4, "Disabled", disabled);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic over the bound type, so it serves both the nullable work times and the
        /// non-nullable created and updated dates; hourFormat is added only when given.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string placeholder, string dateFormat, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, bool showTime = false, string hourFormat = null, bool disabled = false) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddAttribute(1, "Placeholder", placeholder);
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "ShowTime", showTime);
            if (hourFormat != null)
            {
                builder.AddAttribute(4, "HourFormat", hourFormat);
            }
            builder.AddAttribute(5, "DateFormat", dateFormat);
            builder.AddAttribute(6, "Disabled", disabled);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Numeric input for nullable decimals, used for grid quantity and cost; the Total column
        /// and FormSubmit treat a null value as 0.
        /// </summary>
        private RenderFragment Numeric(decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            builder.AddAttribute(1, "Style", "width:100%");
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Shape of the result of the getLiveLocation JS call; the returned object's properties
        /// bind to these by name.
        /// </summary>
        public class LocationDto
        {
            /// <summary>
            /// Plain numbers; a property missing from the result leaves its value at 0.
            /// </summary>
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
    }
}
