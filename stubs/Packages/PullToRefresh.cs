// Replacement for Refractored.XamForms.PullToRefresh (not served here): a ContentView whose
// Refresh() stands for the user's pull (the phone stand-in calls it).
using System;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler OnRefresh;

        /// <summary>The user pulled the content down: refreshing starts and OnRefresh is raised.</summary>
        public void Refresh()
        {
            IsRefreshing = true;
            OnRefresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
