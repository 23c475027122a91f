/*
 * Keeps a list of async callbacks; HasChangedAsync awaits each one in attach order, one after
 * another, passing the model itself, so subclasses call it after they change their state.
 */
namespace ZenriTro.Application.Dtos
{
    public abstract class ObservableModel<T>
        where T : class
    {
        private List<Func<ObservableModel<T>, Task>> _callbacks = new();

        protected ObservableModel()
        {
        }

        public void Attach(Func<ObservableModel<T>, Task> callback)
        {
            _callbacks.Add(callback);
        }

        public void Detach(Func<ObservableModel<T>, Task> callback)
        {
            _callbacks.Remove(callback);
        }

        public async Task HasChangedAsync()
        {
            foreach (var callback in _callbacks)
            {
                await callback(this);
            }
        }
    }
}
