// Stand-in for the host's Rendazo.ApplicationModel: module applications, regions and views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Unity;

namespace Rendazo.ApplicationModel.Contracts
{
    public enum ValidationReason
    {
        Deactivate,
        Close
    }
}

namespace Rendazo.ApplicationModel.AutomationId
{
    public interface IAutomationIdProvider
    {
        void CreateAutomationIds();
    }
}

namespace Rendazo.ApplicationModel
{
    public interface IApplicationModel
    {
        void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication);
    }

    public class ApplicationModel : IApplicationModel
    {
        public List<ActiveAwareModuleApplicationController> MainModuleApplications { get; } = new List<ActiveAwareModuleApplicationController>();

        public void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication) => MainModuleApplications.Add(moduleApplication);
    }

    public abstract class ActiveAwareModuleApplicationController : IDisposable
    {
        private readonly List<Action> _initializationMethods = new List<Action>();
        private bool _isActive;
        private bool _isInitialized;

        protected ActiveAwareModuleApplicationController(IViewToRegionBinder viewToRegionBinder, IEventAggregator eventAggregator)
        {
            ViewToRegionBinder = viewToRegionBinder;
        }

        protected IViewToRegionBinder ViewToRegionBinder { get; }

        public abstract string Name { get; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (!value)
                    return;
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    _initializationMethods.ForEach(method => method());
                    OnFirstActivation();
                }
                OnActivate();
            }
        }

        protected void AddInitializationMethods(params Action[] methods) => _initializationMethods.AddRange(methods);

        protected virtual void OnFirstActivation()
        {
        }

        protected virtual void OnActivate()
        {
        }

        public virtual void OnClose()
        {
            IsActive = false;
            _isInitialized = false;
        }

        public virtual bool Validate(ValidationReason reason) => true;

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Rendazo.ApplicationModel.ViewToRegionBinding
{
    public interface IViewToRegionBinder
    {
        void Add(string regionName, object viewModel, bool removeOnModuleDeactivation);
    }

    public class ViewToRegionBinder : IViewToRegionBinder
    {
        public Dictionary<string, object> Regions { get; } = new Dictionary<string, object>();

        public void Add(string regionName, object viewModel, bool removeOnModuleDeactivation)
        {
            if (Regions.TryGetValue(regionName, out object replaced) && replaced is IActiveAware replacedModel)
                replacedModel.IsActive = false;
            Regions[regionName] = viewModel;
            if (viewModel is IActiveAware activeAware)
                activeAware.IsActive = true;
        }
    }
}

namespace Rendazo.ApplicationModel.ModelVisualization
{
    public interface IModelVisualizationRegistry
    {
        void Register<TModel, TView>();
    }

    public class ModelVisualizationRegistry : IModelVisualizationRegistry
    {
        private readonly IUnityContainer _container;
        private readonly Dictionary<Type, Type> _viewTypes = new Dictionary<Type, Type>();

        public ModelVisualizationRegistry(IUnityContainer container)
        {
            _container = container;
        }

        public void Register<TModel, TView>() => _viewTypes[typeof(TModel)] = typeof(TView);

        public FrameworkElement CreateView(object model)
        {
            Type viewType = _viewTypes[model.GetType()];
            Type resolvedType = _container.Registrations.FirstOrDefault(registration => registration.RegisteredType.IsInterface && registration.MappedToType == viewType)?.RegisteredType ?? viewType;
            FrameworkElement view = (FrameworkElement)_container.Resolve(resolvedType);
            view.DataContext = model;
            return view;
        }
    }
}

namespace Rendazo.ApplicationModel.ObjectFactory
{
    public class ObjectFactory<T>
    {
        private readonly IUnityContainer _container;

        public ObjectFactory(IUnityContainer container)
        {
            _container = container;
        }

        public T CreateNewInstance() => _container.Resolve<T>();
    }
}
