/*
 * Base class for the view models. OnPropertyChanged raises PropertyChanged with the given name and
 * does nothing when no handler is subscribed.
 */
using System.ComponentModel;

namespace UiLibrary.VIEWMODEL
{
    /// <summary>
    /// 简易MVVM框架的VM的基类
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
