/*
 * Wraps a disk model as a selectable entry for building a RAID volume. It adds enabled, checked
 * and label state, and each setter raises a change notification only when the value actually
 * differs. The overridden update refreshes the inherited disk data, then rebuilds the checkbox
 * label from it.
 */
using RstInterfaces.Utils;
using RstInterfaces.Components;
using System.Text;
using System;

namespace RstViewModels.RAID
{
    public class RAIDDiskViewModel : Components.DiskViewModel
    {
        private bool _isEnabled;
        /// <summary>
        /// Nullable, so a bound checkbox can also show an indeterminate state; the constructor
        /// starts it at false.
        /// </summary>
        private bool? _isChecked;
        private string _checkerName;

        public RAIDDiskViewModel(IDiskModel model, IResourceFetcher resourceFetcher) :
            base(model, resourceFetcher)
        {
            _isChecked = false;
            _isEnabled = true;
        }

        /// <summary>
        /// If the disk is able to participate for a RAID volume, this binds to a checkbox
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// If the disk is checked to participate for a RAID volume, this property is checked
        /// </summary>
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public string CheckerName
        {
            get => _checkerName;
            set
            {
                if (_checkerName != value)
                {
                    _checkerName = value;
                    OnPropertyChanged(nameof(CheckerName));
                }
            }
        }

        /// <summary>
        /// Hands back the wrapped model itself.
        /// </summary>
        public IDiskModel GetDiskModel() => _model;

        protected override void Update()
        {
            // The base update runs first; the label below then reads the inherited
            // DiskAddressString, Size and SystemText.
            base.Update();

            StringBuilder sb = new StringBuilder();

            // The label takes the form "<type> <disk text> <address> (<size>) ", and a system disk
            // gets "(<system text>)" appended after that trailing space.
            sb.Append(_resourceFetcher.GetEnumString(_model.Type));
            sb.Append(" " + _resourceFetcher.Fetch(ResourceKeys.diskText) + " ");
            sb.Append(DiskAddressString);
            sb.Append(" (");
            sb.Append(Size);
            sb.Append(") ");

            if (_model.IsSystemDisk)
            {
                sb.Append("(");
                sb.Append(SystemText);
                sb.Append(")");
            }

            CheckerName = sb.ToString();
            // The configuration name is just the size text.
            ConfigurationName = Size;
        }
    }
}
