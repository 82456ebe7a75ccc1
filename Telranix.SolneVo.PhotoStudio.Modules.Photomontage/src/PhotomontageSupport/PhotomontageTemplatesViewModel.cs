/*
 * Exposes the active photomontage view model's TemplateId, along with the template list and a
 * category index, to a templates panel. OnInitialized and OnUninitialized add and remove a weak
 * property-change listener on the active view model. Changes it raises are re-raised here so
 * bindings on this object refresh. Switching views resets the selected category to 1, which is
 * also its initial value.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace PhotomontageSupport
{
    class PhotomontageTemplatesViewModel : PhotoStudioLoadedUnloadedViewModel<PhotomontageDocument, PhotomontageView, PhotomontageViewModel>
    {
        public PhotomontageTemplatesViewModel(IViewService viewService) : base(viewService)
        {
            viewService.ActiveViewChanged += ViewService_ActiveViewChanged;
        }

        private void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            // Each view switch returns the category selection to index 1, the same as the field's
            // initial value.
            SelectedCategoryIndex = 1;
        }

        protected override void OnUninitialized()
        {
            // Removes the listener added in OnInitialized, so the old view model stops forwarding
            // TemplateId changes.
            PropertyChangedEventManager.RemoveListener(ActiveViewModel, this, nameof(TemplateId));
        }

        protected override void OnInitialized()
        {
            // Raised before listening, so bindings read the newly active view model's value at
            // once.
            OnPropertyChanged(nameof(TemplateId));
            PropertyChangedEventManager.AddListener(ActiveViewModel, this, nameof(TemplateId));
        }

        protected override bool OnReceivePropertyChanged(object sender, string name)
        {
            // Only the active view model's notifications are forwarded under their own name;
            // returning true reports them as handled, and anything else goes to the base class.
            if (sender == ActiveViewModel)
            {
                OnPropertyChanged(name);
                return true;
            }

            return base.OnReceivePropertyChanged(sender, name);
        }

        /// <summary>
        /// While true, writes to TemplateId are dropped, but reads still return the active value.
        /// </summary>
        public bool IsFiltering { private get; set; }

        public string TemplateId
        {
            // Null when there is no active view model.
            get => ActiveViewModel?.TemplateId;
            set
            {
                var active = ActiveViewModel;

                if (null != active && !IsFiltering)
                    active.TemplateId = value;
            }
        }

        public ReadOnlyObservableCollection<TemplateDataItem> Templates => TemplateDataSource.Items;


        private int _selectedCategoryIndex = 1;

        public int SelectedCategoryIndex
        {
            get => _selectedCategoryIndex;
            set => SetProperty(ref _selectedCategoryIndex, value);
        }

    }
}
