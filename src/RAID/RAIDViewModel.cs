/*
 * Runs the Create RAID Volume wizard. Each step is built from an Autofac IIndex keyed by
 * RAIDContextEnum, whose factory receives this switcher and the wizard's data model. Steps move on
 * by calling SwitchContext with the next key and the same data. SetDefaultContext requests a fresh
 * data model from _dataModelFunc and opens SelectType; it runs at construction and whenever the
 * tab loses selection.
 */
using Autofac.Features.Indexed;
using RstInterfaces.Base;
using RstInterfaces.RAID;
using RstInterfaces.ViewModels;
using RstUtils;
using System;

namespace RstViewModels.RAID
{
    /// <summary>
    /// The Create RAID volume page. It shows one wizard step at a time and is the switcher the
    /// steps move through; its default context is the select-type step with new wizard data.
    /// </summary>
    public class RAIDViewModel : NotifyPropertyChanged, IRAIDViewModel, ITabViewModel, IContextSwitcher<RAIDContextEnum, IRAIDDataModel>
    {
        private const string _dataTemplateResourceName = "RAIDTemplate";
        /// <summary>
        /// Maps each step key to a factory, so every switch builds a new step object instead of
        /// reusing an old one.
        /// </summary>
        private readonly IIndex<RAIDContextEnum, Func<IContextSwitcher<RAIDContextEnum, IRAIDDataModel>, IRAIDDataModel, IRAIDContext>> _contextDict;
        private readonly Func<IRAIDDataModel> _dataModelFunc;
        private IRAIDContext _selectedContent;
        private bool _isSelected;

        public RAIDViewModel(IIndex<RAIDContextEnum, Func<IContextSwitcher<RAIDContextEnum, IRAIDDataModel>, IRAIDDataModel, IRAIDContext>> contextDict,
            Func<IRAIDDataModel> dataModelFunc)
        {
            contextDict.ThrowOnNull(nameof(contextDict));
            dataModelFunc.ThrowOnNull(nameof(dataModelFunc));
            _contextDict = contextDict;
            _dataModelFunc = dataModelFunc;
            SetDefaultContext();
        }

        public string Title => "Create RAID Volume";

        public string DataTemplateResourceName => _dataTemplateResourceName;

        /// <summary>
        /// Leaving the page starts the wizard over.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // The reset happens only on deselection; selecting the tab again keeps
                    // whatever step was current.
                    if (!_isSelected)
                    {
                        SetDefaultContext();
                    }
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public IRAIDContext SelectedContent
        {
            get => _selectedContent;
            private set
            {
                if (_selectedContent != value)
                {
                    _selectedContent = value;
                    OnPropertyChanged(nameof(SelectedContent));
                }
            }
        }

        public void SetDefaultContext()
        {
            SwitchContext(RAIDContextEnum.SelectType, _dataModelFunc());
        }

        public void SwitchContext(RAIDContextEnum context, IRAIDDataModel model)
        {
            // The same data model is passed forward, so values entered in earlier steps reach the
            // later ones.
            SelectedContent = _contextDict[context](this, model);
        }

        public override string ToString() => Title;
    }
}
