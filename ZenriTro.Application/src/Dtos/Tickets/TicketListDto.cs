/*
 * Accumulates pages of items together with the last paging marker, and notifies attached callbacks
 * after each change. AddRange merges, sorts and de-duplicates the items before marking the list
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenriTro.Application.Dtos.Trustline;

namespace ZenriTro.Application.Dtos.Tickets;

public class TicketListDto<T> : ObservableModel<TicketListDto<T>>
{
    public TicketListDto()
    {
        Items = new();
        HasDataElse = true;
    }

    public List<T> Items { get; private set; }
    public object Marker { get; private set; }
    public bool HasDataElse { get; private set; }
    public bool IsLoaded { get; private set; }

    public async Task AddRange(IEnumerable<T> newTickets, string marker)
    {
        Items.AddRange(newTickets);
        // Sort uses T's default comparer, so T must be comparable; Distinct then drops equal
        // duplicates and keeps the sorted order.
        Items.Sort();
        Items = Items.Distinct().ToList();
        Marker = marker;
        IsLoaded = true;
        await HasChangedAsync();
    }

    public async Task RemoveTicket(T ticket)
    {
        Items.Remove(ticket);
        await HasChangedAsync();
    }
}
