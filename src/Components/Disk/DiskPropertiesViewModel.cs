/*
 * Turns a disk into the strings a properties view binds to. A disk of this storage is copied by
 * SetProperties at construction, and again on each Updated event until Dispose detaches the
 * handler. A third-party disk is copied once in its constructor, with fixed resource texts for
 * type, usage and system disk, and is never refreshed.
 */
using System;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components.Disk
{
    /// <summary>
    /// The display strings of one disk; a disk of this storage refreshes them on Updated.
    /// </summary>
    public class DiskPropertiesViewModel : NotifyPropertyChanged, IDiskPropertiesViewModel, IDisposable
    {
        private readonly IDiskModel _model;
        private readonly IResourceFetcher _resourceFetcher;

        public DiskPropertiesViewModel(IDiskModel model, IResourceFetcher resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _model = model;
            _resourceFetcher = resourceFetcher;
            _model.Updated += OnModelUpdate;
            SetProperties();
        }

        /// <summary>
        /// No model is kept and no handler is attached, so _model stays null for this kind of disk.
        /// </summary>
        public DiskPropertiesViewModel(IThirdPartyDiskModel model, IResourceFetcher resourceFetcher)
        {
            model.ThrowOnNull(nameof(model));
            resourceFetcher.ThrowOnNull(nameof(resourceFetcher));
            _resourceFetcher = resourceFetcher;
            Name = model.Model;
            SerialNumber = model.SerialNumber;
            Size = model.TotalSize.Format();
            DiskAddressString = model.Port.ToString();
            Type = resourceFetcher.Fetch(ResourceKeys.ThirdPartyDisk);
            Usage = resourceFetcher.Fetch(ResourceKeys.NA);
            SystemDisk = resourceFetcher.Fetch(ResourceKeys.NA);
        }

        public string Name { get; private set; }
        public string SerialNumber { get; private set; }
        public string Size { get; private set; }
        public string DiskAddressString { get; private set; }
        public string Type { get; private set; }
        public string Usage { get; private set; }
        public string SystemDisk { get; private set; }

        public void Dispose()
        {
            // Covers the third-party case, where _model is null and nothing was subscribed.
            if (_model.IsNotNull())
                _model.Updated -= OnModelUpdate;
        }

        private void OnModelUpdate(object sender, EventArgs e)
        {
            SetProperties();
        }

        private void SetProperties()
        {
            Name = _model.Model;
            SerialNumber = _model.SerialNumber;
            Size = _model.TotalSize.Format();
            DiskAddressString = _model.Port.ToString();
            // Type and usage are enum values, turned into display text through the resource
            // fetcher.
            Type = _resourceFetcher.GetEnumString(_model.Type);
            Usage = _resourceFetcher.GetEnumString(_model.Usage);
            // The flag becomes the Yes or No resource text, keeping every property here a string.
            SystemDisk = _model.IsSystemDisk ? _resourceFetcher.Fetch(ResourceKeys.Yes) : _resourceFetcher.Fetch(ResourceKeys.No);
            // The empty name signals that all properties changed, since all seven were reassigned.
            OnPropertyChanged(string.Empty);
        }
    }
}
