// Stand-in for the host's Rendazo.Utils: notification buffer, dispatcher, logging and extensions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Rendazo.Utils.Interfaces;

namespace Rendazo.Utils.Interfaces
{
    public enum RendazoLoggingCategory
    {
        Error
    }
}

namespace Rendazo.Utils.Classes
{
    /// <summary>
    /// Collects distinct keys and hands them on once, about 100 ms after the last one, on a task.
    /// </summary>
    public class NotificationBuffer<T> : IDisposable
    {
        private readonly Action<object, IEnumerable<T>> _callback;
        private readonly HashSet<T> _pendingKeys = new HashSet<T>();
        private int _lastNotification;

        public NotificationBuffer(Action<object, IEnumerable<T>> callback)
        {
            _callback = callback;
        }

        public void AddNotification(T key)
        {
            int notification;
            lock (_pendingKeys)
            {
                _pendingKeys.Add(key);
                notification = ++_lastNotification;
            }
            Task.Delay(100).ContinueWith(task => Flush(notification));
        }

        private void Flush(int notification)
        {
            T[] keys;
            lock (_pendingKeys)
            {
                if (notification != _lastNotification || _pendingKeys.Count == 0)
                    return;
                keys = _pendingKeys.ToArray();
                _pendingKeys.Clear();
            }
            _callback(this, keys);
        }

        public void Dispose()
        {
            lock (_pendingKeys)
                _pendingKeys.Clear();
        }
    }

    public static class DispatcherManager
    {
        public static void BeginExecute(Action action, DispatcherPriority priority, bool skipWhenShuttingDown)
        {
            Application.Current.Dispatcher.BeginInvoke(priority, action);
        }
    }

    public static class DefaultLogging
    {
        public static void Log(RendazoLoggingCategory category, string message) => Trace.WriteLine(message, category.ToString());
    }
}

namespace Rendazo.Utils.Classes.Extensions
{
    public static class DoubleExtensions
    {
        public static bool EqualsWithDelta(this double value, double other) => Math.Abs(value - other) < 1e-6;
    }
}
