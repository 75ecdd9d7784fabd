// Stand-in for Prism 5's IModule, IEventAggregator and IActiveAware.
namespace Microsoft.Practices.Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Empty here; Prism's IEventAggregator declares GetEvent.
    /// </summary>
    public interface IEventAggregator
    {
    }

    public class EventAggregator : IEventAggregator
    {
    }
}
