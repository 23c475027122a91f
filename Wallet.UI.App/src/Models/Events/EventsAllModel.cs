using ZenriTro.Application.Dtos.Events;

namespace Wallet.UI.App.Models.Events
{
    /// <summary>
    /// Holds every loaded event in day groups and exposes either all of them or a search result
    /// through Groups.
    /// </summary>
    public class EventsAllModel
    {
        private List<EventGroupModel> _groups;
        private string _searchQuery;


        public EventsAllModel()
        {
            _groups = new List<EventGroupModel>();
        }

        public bool IsLoaded { get; private set; }
        public List<EventGroupModel> Groups { get; private set; }

        /// <summary>
        /// Groups are ordered newest day first and items newest first inside each day, which
        /// AddGroups and the sort check rely on.
        /// </summary>
        public void InitModel(IEnumerable<EventItemDto> data)
        {
            // Group and order the data
            var groupedEvents = data
                .GroupBy(x => x.Date.Date)
                .OrderByDescending(x => x.Key)
                .Select(x => new EventGroupModel(x.Key, x
                    .OrderByDescending(c => c.Date)
                    .ToList()))
                .ToList();

            // Set the groups and sort data for the display
            _groups = groupedEvents.ToList();
            // Reapplies any current search so Groups never shows data from before the reload.
            UpdateData();

            // Mark model as loaded
            IsLoaded = true;
        }

        /// <summary>
        /// Wraps a single event in its own day group and merges it like a batch.
        /// </summary>
        public Task AddEvent(EventItemDto data)
        {
            var group = new EventGroupModel(data.Date, new List<EventItemDto> { data });

            AddGroups([group]);
            UpdateData();
            return Task.CompletedTask;
        }

        public void AddEvents(IEnumerable<EventItemDto> data)
        {
            // Group and order the data
            var groupedEvents = data
                .GroupBy(x => x.Date.Date)
                .OrderByDescending(x => x.Key)
                .Select(x => new EventGroupModel(x.Key, x
                    .OrderByDescending(c => c.Date)
                    .ToList()))
                .ToList();

            // Add the long-poll events to the groups
            AddGroups(groupedEvents);

            // Set the actual data
            UpdateData();
        }

        public void OnSearch(string query)
        {
            _searchQuery = query;
            UpdateData();
        }

        /// <summary>
        /// Merges by day, so an event joins the group of its own date even when a group's display
        /// name was fixed on an earlier day (a "Today" group built before midnight).
        /// </summary>
        private void AddGroups(List<EventGroupModel> newGroups)
        {
            if (_groups != null && _groups.Any())
            {
                var existingGroupsDict = _groups.ToDictionary(g => g.Date);

                foreach (var newGroup in newGroups)
                {
                    // A matching day appends its items and re-sorts only when the append broke the
                    // newest-first order.
                    if (existingGroupsDict.TryGetValue(newGroup.Date, out var existingGroup))
                    {
                        existingGroup.Items.AddRange(newGroup.Items);

                        if (!IsSortedDescending(existingGroup.Items))
                        {
                            existingGroup.Items.Sort((a, b) => b.Date.CompareTo(a.Date));
                        }
                    }
                    else
                    {
                        // New days are added at the end and placed by the re-sort below.
                        _groups.Add(newGroup);
                    }
                }

                // Once all elements have been updated, re-sort the groups
                _groups = _groups.OrderByDescending(g => g.Date).ToList();
            }
            else
            {
                // With no existing groups the incoming list is used as is, without re-sorting its
                // items.
                _groups = newGroups;
            }
        }

        /// <summary>
        /// True for zero or one item; equal dates count as sorted.
        /// </summary>
        private bool IsSortedDescending(List<EventItemDto> items)
        {
            for (var i = 1; i < items.Count; i++)
            {
                if (items[i - 1].Date < items[i].Date)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Process the data and assign it to the result
        /// </summary>
        private void UpdateData()
        {
            // If the search query is empty, return all events
            if (string.IsNullOrWhiteSpace(_searchQuery))
            {
                // Groups points at the same list as _groups, so later in-place item changes show
                // without a new assignment.
                Groups = _groups;
                return;
            }

            // Search for the query specified by the user
            Groups = _groups
                .SelectMany(x => x.Items)
                .Where(x => x.Account.Contains(_searchQuery, StringComparison.InvariantCultureIgnoreCase)
                    || x.TxType.Contains(_searchQuery, StringComparison.InvariantCultureIgnoreCase))
                .OrderByDescending(x => x.Date)
                .GroupBy(x => x.Date.Date)
                .Select(x => new EventGroupModel(x.Key, x.ToList()))
                .ToList();
        }
    }
}
