/*
 * Implements undo and redo for the background-removal editor by listening to selection-mask and
 * settings events. The editor's current state is held as one entry in _item. A new entry pushes
 * the previous current entry onto the undo stack and clears redo. Undo and redo swap the current
 * entry with the top of the matching stack, then replay the entry by storing its settings and
 * republishing events. Replaying sets _isGenerated to false, so the next incoming event is treated
 * as an echo of the replay and skipped rather than recorded. Consecutive single-property edits to
 * the same property are merged into one entry.
 */
using System;
using Telranix.SolneVo.Core.Undo;
using DeepEqual.Syntax;
using Force.DeepCloner;
using Prism.Events;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class RemoveBgUndoService : UndoService
    {
        /// <summary>
        /// The current state, which is not yet on the undo stack; null means the default state.
        /// </summary>
        private ImageHistoryItem _item; 
        /// <summary>
        /// False while a replayed event is expected; the handler that receives it resets the flag
        /// to true and records nothing.
        /// </summary>
        private bool _isGenerated;
        
        private readonly IEventAggregator _eventAggregator;
        private readonly IHistoryService<ImageHistoryItem> _imageHistoryService;
        private readonly IArtBoardImageStorage _artBoardImageStorage;
        private readonly ISettingsStorage<ImageSettings> _settingsStorage;

        public RemoveBgUndoService(IEventAggregator eventAggregator, IHistoryService<ImageHistoryItem> imageHistoryService, IArtBoardImageStorage artBoardImageStorage, ISettingsStorage<ImageSettings> settingsStorage)
        {
            _isGenerated = true;
            _eventAggregator = eventAggregator;
            _imageHistoryService = imageHistoryService;
            _artBoardImageStorage = artBoardImageStorage;
            _settingsStorage = settingsStorage;
            _eventAggregator.GetEvent<ImageSettingsEvent>().Subscribe(UndoSettingsChanged);
            _eventAggregator.GetEvent<WriteableBitmapEvent>().Subscribe(UndoImageSelectionChanged);
        }

        public override bool CanUndo => _imageHistoryService.CanUndo;
        public override bool CanRedo => _imageHistoryService.CanRedo;

        private void UndoImageSelectionChanged(WriteableBitmapPayload selection)
        {
            if (!_isGenerated)
            {
                _isGenerated = true;
                return;
            }

            // The mask and settings are cloned, so later edits to the live objects cannot alter
            // this history entry.
            PushHistoryItem(new ImageSelectionHistoryItem
            {
                Mask = selection.GetBitmap()?.Clone(),
                Settings = _settingsStorage.Get().DeepClone()
            });
        }

        private void UndoSettingsChanged(ImageSettingsPairPayload settingsPayload)
        {
            ImageSettings oldSettings = settingsPayload.GetOld();
            
            // Only events where the selection is unchanged are handled here; a null old value
            // counts as unchanged. Events that change the selection record nothing in this
            // handler.
            if (oldSettings == null || oldSettings.Selection.IsDeepEqual(settingsPayload.GetNew()?.Selection))
            {
                if (!_isGenerated)
                {
                    _isGenerated = true;
                    return;
                }
            
                ImageSettingsHistoryItem selectionItem = new ImageSettingsHistoryItem
                {
                    Settings = settingsPayload?.GetNew(), HasUserDefinedMask = _artBoardImageStorage.Get()?.UserDefinedMask != null

                };
            
                // A change of background kind always starts a new entry; other edits may be merged
                // into the current one.
                if (IsBackgroundSettingsChanged(settingsPayload?.GetOld()?.Background, settingsPayload?.GetNew()?.Background))
                {
                    PushHistoryItem(selectionItem);
                }
                else
                {
                    // Merging is possible only when the current entry is a settings entry; after a
                    // selection entry or from the default state, a new entry is pushed.
                    switch (_item)
                    {
                        case ImageSettingsHistoryItem oldItem:
                            TrySetChangedProperty(oldItem, settingsPayload?.GetNew());
                            break;
                        case null:
                        case ImageSelectionHistoryItem _:
                            PushHistoryItem(selectionItem);
                            break;
                    }
                }
            }

        }

        private void TrySetChangedProperty(ImageSettingsHistoryItem oldItem, ImageSettings currentSetting)
        {
            try
            {
                // ShouldDeepEqual throws when the settings differ. The exception's differences
                // list is used to find which property changed; when nothing differs, nothing is
                // recorded.
                oldItem?.Settings.ShouldDeepEqual(currentSetting);
            }
            catch (DeepEqual.Syntax.DeepEqualException ex)
            {
                // Only a single-property change is recorded. Edits that differ in several
                // properties at once leave the current entry untouched.
                if (ex.Context.Differences.Count == 1)
                {
                    ImageSettingsHistoryItem currentItem = new ImageSettingsHistoryItem
                    {
                        ChangedProperty = ex.Context.Differences[0].Breadcrumb, 
                        Settings = currentSetting, 
                        HasUserDefinedMask = _artBoardImageStorage.Get()?.UserDefinedMask != null

                    };
           
                    // A change to a different property than the last one starts a new undo step. A
                    // repeat edit of the same property replaces the current entry, as does any
                    // edit after an entry with no recorded property. So a run of edits to one
                    // value undoes in a single step.
                    if (oldItem.ChangedProperty != null && currentItem.ChangedProperty != null && oldItem.ChangedProperty != currentItem.ChangedProperty)
                    {
                        PushHistoryItem(currentItem);
                    }
                    else
                    {
                        _item = currentItem;
                    }
                }
            }
        }

        private bool IsBackgroundSettingsChanged(IBackgroundSettings oldBackground, IBackgroundSettings currentBackground)
        {
            // Two nulls give no change; a null against a value, or two different settings classes,
            // counts as changed.
            var isTypeChanged = oldBackground?.GetType() != currentBackground?.GetType();

            // Compares the sub-type within the same background class, e.g. solid colour to linear
            // gradient returns true; the comparisons yield null for other classes, and null equals
            // null.
            var isBgImageTypeChanged = (oldBackground as BackgroundImageSettings)?.Type != (currentBackground as BackgroundImageSettings)?.Type;
            var isColorTypeChanged = (oldBackground as BackgroundColorSettings)?.Type != (currentBackground as BackgroundColorSettings)?.Type;

            return isTypeChanged || isBgImageTypeChanged || isColorTypeChanged;
        }

        private void PushHistoryItem(ImageHistoryItem oldHistoryItem)
        {
            // The outgoing current entry goes onto the undo stack, and redo is cleared because a
            // new action invalidates the redo branch.
            _imageHistoryService.AddUndoItem(_item);
            _imageHistoryService.ResetRedo();
            _item = oldHistoryItem;
        }

        public override void Undo(Predicate<IUndoUnitContainer> predicate = null)
        {
            if (!CanUndo)
            {
                return;
            }

            // The current entry moves to redo before the previous one is popped, so Redo can bring
            // it back.
            _imageHistoryService.AddRedoItem(_item);
            _item = _imageHistoryService.Undo();

            ApplyHistoryItemState(_item);
        }

        public override void Redo(Predicate<IUndoUnitContainer> predicate = null)
        {
            _imageHistoryService.AddUndoItem(_item);
            _item = _imageHistoryService.Redo();

            ApplyHistoryItemState(_item);
        }
        public void Reset()
        {
            // Moves the current entry, and then every undo entry, onto the redo stack, so redo
            // replays the steps in their order; then returns to the default state.
            if (_item != null)
            {
                _imageHistoryService.AddRedoItem(_item);
            }
            // The loop body runs once even when CanUndo is already false; a null from Undo is not
            // put on the redo stack.
            do
            {
                ImageHistoryItem undoneItem = _imageHistoryService.Undo();
                if (undoneItem != null)
                {
                    _imageHistoryService.AddRedoItem(undoneItem);
                }
            }
            while (CanUndo);
            _item = null;
            ApplyHistoryItemState(_item);
        }

        private void ApplyHistoryItemState(ImageHistoryItem item)
        {
            // Marks the next event, raised by the replay below, as self-generated, so it is not
            // recorded as a new action.
            _isGenerated = false;
            switch (item)
            {
                case ImageSelectionHistoryItem imageSelectionHistoryItem:
                    ChangeSettings(imageSelectionHistoryItem);
                    break;
                case ImageSettingsHistoryItem imageSettingsHistoryItem:
                    ChangeSelection(imageSettingsHistoryItem);
                    break;
                case null:
                    ResetSettings();
                    break;
            }
        }

        private void ChangeSettings(ImageSelectionHistoryItem historyItem)
        {
            _settingsStorage.Store(historyItem.Settings);

            var eventAggregator = _eventAggregator.GetEvent<WriteableBitmapEvent>();
            
            var payload = new WriteableBitmapPayload();
            payload.SetBitmap(historyItem.Mask?.Clone());
            eventAggregator.Publish(payload);
        }
        
        private void ChangeSelection(ImageSettingsHistoryItem historyItem)
        {
            _settingsStorage.Store(historyItem.Settings);

            if (!historyItem.HasUserDefinedMask)
            {
                // Without a user-drawn mask, a SignalEvent is raised before the settings event.
                _eventAggregator.GetEvent<SignalEvent>().Publish();
            }
            
            var eventAggregator = _eventAggregator.GetEvent<ImageSettingsEvent>();

            var payload = new ImageSettingsPairPayload();
            // Old and new are the same object, so UndoSettingsChanged sees an unchanged selection
            // and consumes the echo through _isGenerated.
            payload.SetOld(historyItem.Settings);
            payload.SetNew(historyItem.Settings);
            eventAggregator.Publish(payload);
        }

        private void ResetSettings()
        {
            // Clearing the stored value relies on the storage's Get to produce the default state,
            // as the in-memory storage does by creating a new instance.
            _settingsStorage.Store(null);
            
            var settings = _settingsStorage.Get();
            _eventAggregator.GetEvent<SignalEvent>().Publish();

            var eventAggregator = _eventAggregator.GetEvent<ImageSettingsEvent>();
            var payload = new ImageSettingsPairPayload();
            payload.SetOld(settings);
            payload.SetNew(settings);
            eventAggregator.Publish(payload);
        }
        public void ResetToDefault()
        {
            // Forgets only the current entry; the undo and redo stacks are left as they are.
            _item = null;
        }
    }
}
