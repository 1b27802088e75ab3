/*
 * Builds the view models of the Manage page's storage overview from the manage model, one
 * observable collection per kind of component, and keeps one item selected. The constructor and
 * Reload both go through Build. Build makes every collection anew with the injected factories,
 * then selects the first item of Items. Reload first disposes the old items that are disposable.
 * Arrays, volumes, disks and hybrid disks get the page itself as their context switcher, so their
 * actions switch the page's context.
 */
using Autofac.Features.AttributeFilters;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Array;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Components.Optane;
using RstInterfaces.Components.Port;
using RstInterfaces.Components.Volume;
using RstInterfaces.Manage;
using RstUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RstViewModels.Manage
{
	/// <summary>
	/// The Manage page's default context: every array, volume, disk, empty port, accelerated
	/// array, hybrid disk and ATAPI device of the system. The selected item carries its
	/// properties and actions. Reload builds the lists anew from the model.
	/// </summary>
	public class ManageStorageViewModel : NotifyPropertyChanged, IContextWithReload, IDisposable
	{
		const string _dataTemplateResourceName = "ManageStorageTemplate";
		readonly IManageViewModel _contextSwitcher;
		readonly IManageModel _manageModel;
		readonly Func<IArrayModel, IArrayContextSwitcher, IArrayViewModel> _arrayViewModelFunc;
		readonly Func<IVolumeModel, IContextSwitcher<VolumeContextEnum, IVolumeModel>, IVolumeViewModel> _volumeViewModelFunc;
		readonly Func<IDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IDiskViewModel> _diskViewModelFunc;
		readonly Func<IPortModel, IPortViewModel> _portViewModelFunc;
		readonly Func<IOptaneControllerModel, IOptaneArrayViewModel> _optaneArrayViewModelFunc;
		readonly Func<IHybridDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IHybridDiskViewModel> _hybridDiskViewModelFunc;
		readonly Func<IATAPIDeviceModel, IATAPIDeviceViewModel> _atapiDeviceViewModelFunc;
		IComponentViewModel _selectedItem;

		/// <summary>
		/// The switcher is the Manage page, which switches volume, disk and array contexts.
		/// </summary>
		public ManageStorageViewModel(IContextSwitcher contextSwitcher, IManageModel manageModel,
			Func<IArrayModel, IArrayContextSwitcher, IArrayViewModel> arrayViewModelFunc,
			Func<IVolumeModel, IContextSwitcher<VolumeContextEnum, IVolumeModel>, IVolumeViewModel> volumeViewModelFunc,
			Func<IDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IDiskViewModel> diskViewModelFunc,
			Func<IPortModel, IPortViewModel> portViewModelFunc,
			Func<IOptaneControllerModel, IOptaneArrayViewModel> optaneArrayViewModelFunc,
			Func<IHybridDiskModel, IContextSwitcher<DiskContextEnum, IDiskModel>, IHybridDiskViewModel> hybridDiskViewModelFunc,
			Func<IATAPIDeviceModel, IATAPIDeviceViewModel> atapiDeviceViewModelFunc)
		{
			// The switcher must also be an IManageViewModel: as yields null for any other type,
			// and the check then rejects it like a null argument.
			_contextSwitcher = contextSwitcher as IManageViewModel;
			_contextSwitcher.ThrowOnNull(nameof(contextSwitcher));
			manageModel.ThrowOnNull(nameof(manageModel));
			_manageModel = manageModel;
			_arrayViewModelFunc = arrayViewModelFunc;
			_volumeViewModelFunc = volumeViewModelFunc;
			_diskViewModelFunc = diskViewModelFunc;
			_portViewModelFunc = portViewModelFunc;
			_optaneArrayViewModelFunc = optaneArrayViewModelFunc;
			_hybridDiskViewModelFunc = hybridDiskViewModelFunc;
			_atapiDeviceViewModelFunc = atapiDeviceViewModelFunc;
			Build();
		}

		public string DataTemplateResourceName => _dataTemplateResourceName;

		public ObservableCollection<IArrayViewModel> Arrays { get; private set; }
		public ObservableCollection<IVolumeViewModel> Volumes { get; private set; }
		public ObservableCollection<IDiskViewModel> Disks { get; private set; }
		public ObservableCollection<IPortViewModel> EmptyPorts { get; private set; }
		public ObservableCollection<IOptaneArrayViewModel> OptaneArrays { get; private set; }
		public ObservableCollection<IHybridDiskViewModel> HybridDisks { get; private set; }
		public ObservableCollection<IATAPIDeviceViewModel> ATAPIDevices { get; private set; }

		/// <summary>
		/// Every item of the overview, in the order the lists are shown.
		/// </summary>
		public IEnumerable<IComponentViewModel> Items => Arrays.Cast<IComponentViewModel>().Concat(Volumes).Concat(Disks).Concat(EmptyPorts)
			.Concat(OptaneArrays).Concat(HybridDisks).Concat(ATAPIDevices);

		/// <summary>
		/// The view shows the properties and actions of the selected item.
		/// </summary>
		public IComponentViewModel SelectedItem
		{
			get => _selectedItem;
			set
			{
				// The old item is deselected before the new one is selected, so through this
				// setter only one item reports IsSelected; a null on either side is skipped.
				if (_selectedItem != value)
				{
					if (_selectedItem.IsNotNull())
					{
						_selectedItem.IsSelected = false;
					}
					_selectedItem = value;
					if (_selectedItem.IsNotNull())
					{
						_selectedItem.IsSelected = true;
					}
					OnPropertyChanged(nameof(SelectedItem));
				}
			}
		}

		public void Reload()
		{
			// Dispose runs before Build, while Items still lists the old view models.
			Dispose();
			Build();
			// The collections are replaced rather than changed, so their own change events never
			// fire; this empty-name notification makes bindings read the new instances.
			OnPropertyChanged(string.Empty);
		}

		public void Dispose()
		{
			// The field is cleared directly, not through the setter, so no IsSelected is set on an
			// item being disposed, and the setter in Build then sees a change from null.
			_selectedItem = null;
			// Only items that implement IDisposable are disposed; the collections keep their
			// entries until Build replaces them.
			foreach (var item in Items.OfType<IDisposable>())
			{
				item.Dispose();
			}
		}

		void Build()
		{
			// Arrays get the page cast to IArrayContextSwitcher; volumes, disks and hybrid disks
			// get it as the generic switchers it is passed as.
			Arrays = new ObservableCollection<IArrayViewModel>(_manageModel.Arrays.Select(a => _arrayViewModelFunc(a, (IArrayContextSwitcher)_contextSwitcher)));
			// Volumes are flattened from all arrays, in array order and then in each array's own
			// order.
			Volumes = new ObservableCollection<IVolumeViewModel>(_manageModel.Arrays.SelectMany(a => a.Volumes).Select(v => _volumeViewModelFunc(v, _contextSwitcher)));
			Disks = new ObservableCollection<IDiskViewModel>(_manageModel.Disks.Select(d => _diskViewModelFunc(d, _contextSwitcher)));
			EmptyPorts = new ObservableCollection<IPortViewModel>(_manageModel.EmptyPorts.Select(_portViewModelFunc));
			OptaneArrays = new ObservableCollection<IOptaneArrayViewModel>(_manageModel.OptaneControllers.Select(_optaneArrayViewModelFunc));
			HybridDisks = new ObservableCollection<IHybridDiskViewModel>(_manageModel.HybridDisks.Select(h => _hybridDiskViewModelFunc(h, _contextSwitcher)));
			ATAPIDevices = new ObservableCollection<IATAPIDeviceViewModel>(_manageModel.ATAPIDevices.Select(_atapiDeviceViewModelFunc));
			// Picks the first item in Items order, arrays first, then volumes, and so on; with no
			// items at all the selection stays null.
			SelectedItem = Items.FirstOrDefault();
		}
	}
}
