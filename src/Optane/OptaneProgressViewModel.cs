using RstInterfaces.Components;
using RstInterfaces.Optane.Models;
using RstInterfaces.Utils;

namespace RstViewModels.Optane
{
	public class OptaneProgressViewModel : AbstractOptaneViewModel
	{
		/// <summary>
		/// constructor</summary>
		/// <param name="model">associated model.</param>
		public OptaneProgressViewModel(IOptaneModel model, ResourceKeys processNameKey, bool reportProgress, IResourceFetcher resourceFetcher) :
			base(model)
		{
			_resourceFetcher = resourceFetcher;
			ProcessName = _resourceFetcher.Fetch(processNameKey);

			// Only a progress-reporting operation subscribes to status changes, so Progress stays
			// null for one that does not report.
			if (reportProgress)
			{
				Model.StatusChanged += Model_OptaneStatusChanged;
			}
			else
			{
				Progress = null;
			}

			// The bar starts hidden even when progress is reported, until a value above zero
			// arrives.
			IsProgressVisible = false;
		}

		public uint? Progress
		{
			get { return _progress; }

			set
			{
				_progress = value;
				this.OnPropertyChanged("Progress");
			}
		}

		public bool IsProgressVisible
		{
			get { return _isProgressVisible; }

			set
			{
				_isProgressVisible = value;
				this.OnPropertyChanged("IsProgressVisible");
			}
		}

		public string ProcessName { get; }

		/// <summary>
		/// Gets resource name for data template selection.
		/// Resource name should be suitable for the resource dictionary.</summary>
		public override string DataTemplateResourceName
		{
			get
			{
				return "OptaneProgressView";
			}
		}

		private void Model_OptaneStatusChanged(object sender, IOptaneStatusChangedEventArgs e)
		{
			// once progress is reported we want to show the progress bar
			if (e.Progress > 0 && !this.IsProgressVisible)
			{
				this.IsProgressVisible = true;
			}

			// Comparing first avoids raising PropertyChanged when a status event repeats the same
			// percentage.
			if (this.Progress != e.Progress)
			{
				this.Progress = e.Progress;
			}
		}

		private uint? _progress;
		private bool _isProgressVisible;
		private IResourceFetcher _resourceFetcher;

	}
}
