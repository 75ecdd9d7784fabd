// Stand-in for the host's filter bar: the search text and its focus.
using System;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public class FilterSearchTextChangedEventArgs : EventArgs
    {
        public FilterSearchTextChangedEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        public string SearchText { get; }
    }

    public class FilterBarViewModel : IDisposable
    {
        private string _searchText;

        public event EventHandler<FilterSearchTextChangedEventArgs> FilterSearchTextChanged;

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                FilterSearchTextChanged?.Invoke(this, new FilterSearchTextChangedEventArgs(value));
            }
        }

        public bool IsSearchFocused { get; private set; }

        public void InitSearch() => _searchText = string.Empty;

        public void GiveSearchFocus() => IsSearchFocused = true;

        public void Dispose() => FilterSearchTextChanged = null;
    }
}
