/*
 * Reads and writes ticket rows through one injected EF Core context. It offers a composable query
 * shaped by a Radzen Query, untracked lookups by id or date range, and the next free ticket
 * number. Create, update and delete save at once; when the save fails, create and delete roll the
 * entity's tracking state back so the shared context does not retry it. ExportTicketsToExcel turns
 * an already loaded list into xlsx bytes.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using Radzen;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_TICKET;
using ClosedXML.Excel;

namespace BriviTro
{
    public class AOL_TICKETService
    {
        private readonly AOL_TICKETContext context;

        private AOL_TICKETContext Context
        {
            get
            {
                return this.context;
            }
        }

        public AOL_TICKETService(AOL_TICKETContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Detaching every tracked entry drops unsaved changes, so the next query reads current
        /// rows instead of reusing tracked instances.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// Steps run as filter, sort, skip, take, so paging cuts the sorted, filtered set: Skip 20
        /// with Top 10 gives its rows 21 to 30. Filter is a Dynamic LINQ string whose placeholders
        /// are filled from FilterParameters, and ref hands the narrowed query back to the caller.
        /// </summary>
        public void ApplyQuery<T>(ref IQueryable<T> items, Query query = null)
        {
            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    if (query.FilterParameters != null)
                        items = items.Where(query.Filter, query.FilterParameters);
                    else
                        items = items.Where(query.Filter);
                }
                if (!string.IsNullOrEmpty(query.OrderBy))
                    items = items.OrderBy(query.OrderBy);

                if (query.Skip.HasValue)
                    items = items.Skip(query.Skip.Value);

                if (query.Top.HasValue)
                    items = items.Take(query.Top.Value);
            }
        }

        public async Task<IQueryable<Ticket>> GetTickets(Query query = null)
        {
            var items = Context.Tickets.AsQueryable();

            if (query != null)
            {
                // Expand is a comma-separated list of navigation paths; each trimmed name becomes
                // an Include, added before ApplyQuery narrows the rows.
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    foreach (var p in query.Expand.Split(','))
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            // The query is returned unexecuted, so callers can keep composing it; rows load only
            // when it is enumerated.
            return await Task.FromResult(items);
        }

        // Tickets created from the day of "from" to the end of the day of "to"; location and department when given.
        public async Task<List<Ticket>> GetFilteredTickets(DateTime from, DateTime to, string location, string department)
        {
            // The upper bound is the midnight after to and is exclusive, so a to at 09:00 still
            // covers that whole day. A null, empty or whitespace location or department adds no
            // condition.
            var items = Context.Tickets.AsNoTracking()
                              .Where(i => i.CreatedAt >= from.Date && i.CreatedAt < to.Date.AddDays(1));

            if (!string.IsNullOrWhiteSpace(location))
                items = items.Where(i => i.WorkLocation == location);

            if (!string.IsNullOrWhiteSpace(department))
                items = items.Where(i => i.DepartmentName == department);

            return await items.ToListAsync();
        }

        public async Task<Ticket> GetTicketById(int id)
        {
            var items = Context.Tickets
                              .AsNoTracking()
                              .Where(i => i.Id == id);

            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        // Next number after the highest "TKT-nnnnn" in use: TKT-00001, TKT-00002, ...
        public async Task<string> GenerateNextTicketNumberAsync()
        {
            var numbers = await Context.Tickets.AsNoTracking()
                              .Where(i => i.TicketNumber.StartsWith("TKT-"))
                              .Select(i => i.TicketNumber)
                              .ToListAsync();

            // The text after the four-character prefix is parsed, and text that fails to parse
            // counts as 0. For example, TKT-00007, TKT-00012 and TKT-AB give 12, so the result is
            // TKT-00013, while no tickets give 0 and TKT-00001. D5 only pads, so 100000 prints as
            // TKT-100000.
            var last = numbers.Select(n => int.TryParse(n.Substring(4), out var number) ? number : 0).DefaultIfEmpty(0).Max();

            return $"TKT-{last + 1:D5}";
        }

        public async Task<Ticket> CreateTicket(Ticket ticket)
        {
            try
            {
                Context.Tickets.Add(ticket);
                Context.SaveChanges();
            }
            catch
            {
                // Detaching takes the failed insert out of the context; otherwise it would stay
                // Added and be sent again by the next SaveChanges.
                Context.Entry(ticket).State = EntityState.Detached;
                throw;
            }

            return ticket;
        }

        public async Task<Ticket> UpdateTicket(int id, Ticket ticket)
        {
            var itemToUpdate = Context.Tickets
                              .Where(i => i.Id == ticket.Id)
                              .FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entityToUpdate = Context.Entry(itemToUpdate);
            // The row is loaded tracked by ticket.Id. SetValues copies the incoming scalar values
            // onto it, and marking the whole entry Modified writes every column, not just the
            // changed ones.
            entityToUpdate.CurrentValues.SetValues(ticket);
            entityToUpdate.State = EntityState.Modified;
            Context.SaveChanges();

            return ticket;
        }

        public async Task<Ticket> DeleteTicket(int id)
        {
            var itemToDelete = Context.Tickets
                              .Where(i => i.Id == id)
                              .FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.Tickets.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                // Setting the entry back to Unchanged keeps the next SaveChanges on this context
                // from retrying the failed removal.
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }

        // The attachments (byte[]) stay out of the sheet.
        public async Task<byte[]> ExportTicketsToExcel(List<Ticket> data)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("Tickets");
                // Header cells in row 1 follow the order in which reflection lists the properties,
                // and data starts at row 2, so three tickets fill rows 1 to 4.
                var properties = typeof(Ticket).GetProperties().Where(p => p.PropertyType != typeof(byte[])).ToArray();
                for (int j = 0; j < properties.Length; j++)
                {
                    worksheet.Cell(1, j + 1).Value = properties[j].Name;
                }
                var index = 2;
                foreach (var item in data)
                {
                    for (int j = 0; j < properties.Length; j++)
                    {
                        // Values are written as ToString text, so numbers and dates land as text
                        // in the current culture's format.
                        worksheet.Cell(index, j + 1).Value = properties[j].GetValue(item)?.ToString();
                    }
                    index++;
                }
                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
