// Stand-in for the host's ViewModelBase: property change, activation with stored actions, dispatching.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Practices.Prism;
using Rendazo.ApplicationModel.Contracts;
using Unity;

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public class StoreActionInfo
    {
        public StoreActionInfo(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    public class ViewModelBase : INotifyPropertyChanged, IActiveAware, IDisposable
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly List<StoreActionInfo> _storedActions = new List<StoreActionInfo>();
        private bool _isActive;

        public ViewModelBase(IUnityContainer container, string moduleApplicationName)
        {
            ModuleApplicationName = moduleApplicationName;
            Register();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ModuleApplicationName { get; }

        /// <summary>
        /// Becoming active runs the actions stored while inactive, in the order they were stored.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (!value)
                    return;
                StoreActionInfo[] actions = _storedActions.ToArray();
                _storedActions.Clear();
                foreach (StoreActionInfo info in actions)
                    info.Action();
            }
        }

        protected void OnPropertyChanged(object sender, string propertyName)
        {
            PropertyChanged?.Invoke(sender ?? this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual bool Validate(ValidationReason reason) => true;

        protected virtual void Register()
        {
        }

        protected virtual void Unregister()
        {
        }

        protected void StoreAction(StoreActionInfo info, bool storeOnlyOnce)
        {
            if (storeOnlyOnce && _storedActions.Exists(stored => stored.Action.Equals(info.Action)))
                return;
            _storedActions.Add(info);
        }

        protected void BeginExecute(Action action, DispatcherPriority priority)
        {
            _dispatcher.BeginInvoke(priority, action);
        }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Unregister();
        }
    }
}
