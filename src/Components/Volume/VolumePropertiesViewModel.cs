/*
 * Turns a volume model into display strings for a properties panel. It recomputes all of them in
 * the constructor and on each model Updated event, then raises a single change notification for
 * all properties. Nullable sector sizes fall back to an NA resource string, booleans become Yes or
 * No resources, and enums are looked up through the resource fetcher. Dispose unhooks the Updated
 * handler.
 */
using RstInterfaces.Components;
using RstInterfaces.Components.Volume;
using RstInterfaces.Utils;
using RstUtils;
using System;

namespace RstViewModels.Components.Volume
{
	public class VolumePropertiesViewModel : NotifyPropertyChanged, IVolumePropertiesViewModel
	{
		private readonly IVolumeModel _model;
		private readonly IResourceFetcher _resourceFetcher;
		/// <summary>
		/// Design Mode Constructor
		/// </summary>
		public VolumePropertiesViewModel() { }

		public VolumePropertiesViewModel(IVolumeModel model, IResourceFetcher resource)
		{
			model.ThrowOnNull(nameof(model));
			resource.ThrowOnNull(nameof(resource));

			_model = model;
			// The subscription keeps this object referenced from the model until Dispose removes
			// it.
			_model.Updated += OnModelUpdate;
			_resourceFetcher = resource;
			SetProperties();
		}
		public string Name { get; private set; }
		public string Status { get; private set; }
		public string SystemVolume { get; private set; }
		public string Type { get; private set; }
		public string Size { get; private set; }
		public string BlocksWithMediaErrors { get; private set; }
		public string PhysicalSectorSize { get; private set; }
		public string LogicalSectorSize { get; private set; }
		public string DataStripSize { get; private set; }
		public string IsInitialized { get; private set; }
		public string CompletionPercent { get; private set; }
		public string CacheMode { get; private set; }

		public void Dispose()
		{
			// The design-mode constructor leaves _model null, so Dispose has nothing to unhook
			// there.
			if (_model.IsNotNull())
				_model.Updated -= OnModelUpdate;
		}

		private void OnModelUpdate(object sender, EventArgs e)
		{
			SetProperties();
		}

		private void SetProperties()
		{
			Name = _model.Name;
			Status = _resourceFetcher.GetEnumString(_model.State);
			SystemVolume = _model.IsSystemVolume ? _resourceFetcher.Fetch(ResourceKeys.Yes) : _resourceFetcher.Fetch(ResourceKeys.No);
			Type = _resourceFetcher.GetEnumString(_model.RaidLevel);
			Size = BytesFormatter.Format(_model.TotalSize);
			BlocksWithMediaErrors = _model.BadBlocks.ToString();
			// The cast runs only after the null check; a missing size shows the NA resource
			// instead of a formatted byte count.
			PhysicalSectorSize = _model.PhysicalSectorSize != null ? BytesFormatter.Format((ulong)_model.PhysicalSectorSize) : _resourceFetcher.Fetch(ResourceKeys.NA);
			LogicalSectorSize = _model.LogicalSectorSize != null ? BytesFormatter.Format((ulong)_model.LogicalSectorSize) : _resourceFetcher.Fetch(ResourceKeys.NA);
			DataStripSize = _resourceFetcher.GetEnumString(_model.StripSize);
			IsInitialized = _model.IsInitialized ? _resourceFetcher.Fetch(ResourceKeys.Yes) : _resourceFetcher.Fetch(ResourceKeys.No);
			// Plain concatenation, e.g. an OperationProgress of 42 gives "42%".
			CompletionPercent = _model.OperationProgress + "%";
			CacheMode = _resourceFetcher.GetEnumString(_model.CachePolicy);
			// The setters are private and raise nothing themselves, so this one empty-name
			// notification refreshes every bound property at once.
			OnPropertyChanged(string.Empty);
		}
	}
}
