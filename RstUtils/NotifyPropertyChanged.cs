using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RstUtils
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged; an empty name means every property.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public enum AlertLevels { Empty, Information, Warning, Error }

    /// <summary>
    /// A text entry that carries its own validation result.
    /// </summary>
    public class ValidableStringWrapper : NotifyPropertyChanged
    {
        private string _value;

        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public string AutomationId { get; set; }

        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }
    }
}
