/*
 * List row that wraps a SoftwareItem. Setting IsSelected or Status stores the value, copies it
 * onto Software and raises a change notification, but only when the value differs.
 */
namespace ZentaVel.Core.Models
{
    /// <summary>
    /// Represents a software item with view model properties
    /// </summary>
    public class SoftwareListItem : ListItem
    {
        /// <summary>
        /// The fields start as false and empty regardless of Software, so values already on an
        /// assigned SoftwareItem are not shown until set here, and replacing Software does not
        /// resync them.
        /// </summary>
        private bool _isSelected;
        private string _status = string.Empty;

        public SoftwareItem Software { get; set; } = new SoftwareItem();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Software.IsSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    Software.Status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }
    }
}
