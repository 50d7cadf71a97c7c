/*
 * Base of the rows of the software list (category headers and software rows), raising change
 * notifications for bound properties.
 */
using System.ComponentModel;

namespace ZentaVel.Core.Models
{
    public abstract class ListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
