/*
 * Holds one day's events under a label that reads Today, Yesterday or the culture's long date. The
 * label is computed from the local clock once, at construction, and is never refreshed.
 */
using ZenriTro.Application.Dtos.Events;

namespace Wallet.UI.App.Models.Events
{
    public class EventGroupModel
    {
        public EventGroupModel(DateTime date, List<EventItemDto> items)
        {
            if (date.Date == DateTime.Now.Date)
                Name = "Today";
            else if (date.Date == DateTime.Now.Date.AddDays(-1))
                Name = "Yesterday";
            else
                Name = date.Date.ToString("D");

            // Keeps only the calendar day, the key by which groups are matched and ordered.
            Date = DateOnly.FromDateTime(date);
            Items = items;
        }

        public string Name { get; set; }
        public DateOnly Date { get; private set; }
        public List<EventItemDto> Items { get; set; }
    }
}
