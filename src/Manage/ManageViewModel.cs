/*
 * Hosts the Manage tab's content area and swaps the context view it shows. Volume, disk and array
 * actions each pick a factory from a keyed index; the factory gets the model plus this instance as
 * its switcher, so the new context can ask for further switches. The current context receives the
 * model's Reload event. Construction and deselecting the tab both restore the default storage
 * context.
 */
using Autofac.Features.AttributeFilters;
using Autofac.Features.Indexed;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Array;
using RstInterfaces.Manage;
using RstUtils;
using System;

namespace RstViewModels.Manage
{
	public class ManageViewModel : NotifyPropertyChanged, IManageViewModel, IArrayContextSwitcher
	{
		/// <summary>
		/// Key returned by DataTemplateResourceName.
		/// </summary>
		const string _dataTemplateResourceName = "ManageTemplate";
		IContextWithReload _selectedContent;
		IManageModel _manageModel;
		bool _isSelected;
		bool _isEnabled = true;
		bool _isVisible;
		IIndex<VolumeContextEnum, Func<IVolumeModel, IContextSwitcher, IContextWithReload>> _volumeContextDict;
		IIndex<DiskContextEnum, Func<IDiskModel, IContextSwitcher, IContextWithReload>> _diskContextDic;
		IIndex<ArrayContextEnum, Func<IArrayModel, IContextSwitcher, IContextWithReload>> _arrayContextDic;
		Func<IManageViewModel, IContextWithReload> _storageContextFunc;

		public ManageViewModel(IManageModel manageModel, [KeyFilter(StorageContextEnum.Default)] Func<IContextSwitcher, IContextWithReload> storageContextFunc, IIndex<VolumeContextEnum, Func<IVolumeModel, IContextSwitcher, IContextWithReload>> volumeContextDic, IIndex<DiskContextEnum, Func<IDiskModel, IContextSwitcher, IContextWithReload>> diskContextDic, IIndex<ArrayContextEnum, Func<IArrayModel, IContextSwitcher, IContextWithReload>> arrayContextDic)
		{
			_manageModel = manageModel;
			_manageModel.Reload += OnReload;

			_volumeContextDict = volumeContextDic;
			_diskContextDic = diskContextDic;
			_arrayContextDic = arrayContextDic;
			_storageContextFunc = storageContextFunc;

			// Gives the view a content at once, so SelectedContent and OnReload have a context
			// from construction on.
			SetDefaultContext();
		}	
		#region 1. Public Properties
		// ************************* DisplayName & Properties ****************************** //
		public string Title => "Manage";


		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					// Only the change to false resets the content: leaving the tab drops any
					// drill-down, so coming back shows the default storage context, while
					// selecting leaves the content as it is.
					if (!_isSelected)
					{
						SetDefaultContext();
					}
					OnPropertyChanged();
				}
			}
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (_isVisible != value)
				{
					_isVisible = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					OnPropertyChanged();
				}
			}
		}

		public IManageModel ManageModel
		{
			get => _manageModel;
			set
			{
				if (_manageModel != null)
				{
					_manageModel = value;
					OnPropertyChanged();
				}
			}
		}


		/// <summary>
		/// Interface property to the current, content.  Set should only be called internally.
		/// </summary>
		public IContextWithReload SelectedContent
		{
			get
			{
				return _selectedContent;
			}

			set
			{
				// Assigning the same context instance again raises no change notification.
				if (_selectedContent != value)
				{
					_selectedContent = value;
					OnPropertyChanged();
				}


			}
		}

		public string DataTemplateResourceName => _dataTemplateResourceName;
		#endregion
		#region 2. Public Methods

		public void SwitchContext(VolumeContextEnum contextAction, IVolumeModel args)
		{
			// The indexer picks the factory for this action, and passing this lets the created
			// context call SwitchContext or SetDefaultContext back on this object.
			SelectedContent = _volumeContextDict[contextAction].Invoke(args, this);
		}

		public void SwitchContext(DiskContextEnum action, IDiskModel args)
		{
			SelectedContent = _diskContextDic[action].Invoke(args, this);
		}

		public void SwitchContext(ArrayContextEnum action, IArrayModel args)
		{

			SelectedContent = _arrayContextDic[action].Invoke(args, this);
		}

		/// <summary>
		/// Resets the content to the default storage context.
		/// </summary>
		public void SetDefaultContext()
		{
			// Runs from the constructor and on deselect, replacing the current context with
			// whatever the default storage factory returns.
			SelectedContent = _storageContextFunc.Invoke(this);
		}
		#endregion
		#region 3. Overriden Methods
		public override string ToString()
		{
			// Anything that shows this object through ToString displays the tab title.
			return Title;
		}
		#endregion
		#region 4. Event Handler
		void OnReload(object sender, EventArgs e)
		{
			// Forwards the model's reload only to the context shown now; contexts replaced earlier
			// no longer get it.
			_selectedContent.Reload();
		}



		#endregion
	}


}
