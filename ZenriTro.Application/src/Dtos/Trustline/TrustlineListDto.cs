/*
 * Observable list wrapper: each add or remove changes Items and then awaits every attached
 * callback. No sorting or de-duplication happens here, and these methods leave Marker, HasDataElse
 * and IsLoaded untouched.
 */
namespace ZenriTro.Application.Dtos.Trustline
{
    public sealed class TrustlineListDto<T> : ObservableModel<TrustlineListDto<T>>
    {
        public TrustlineListDto()
        {
            Items = new();
            HasDataElse = true;
        }

        public List<T> Items { get; private set; }
        public object Marker { get; private set; }
        public bool HasDataElse { get; private set; }
        public bool IsLoaded { get; private set; }

        public async Task AddAsync(T item)
        {
            Items.Add(item);
            await HasChangedAsync();
        }

        public async Task AddRangeAsync(IEnumerable<T> items)
        {
            Items.AddRange(items);
            await HasChangedAsync();
        }

        public async Task RemoveAsync(T item)
        {
            // Remove drops only the first equal item, and callbacks are still notified when
            // nothing matched.
            Items.Remove(item);
            await HasChangedAsync();
        }
    }
}
