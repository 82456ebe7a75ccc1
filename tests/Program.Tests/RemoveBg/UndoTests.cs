using System.Runtime.CompilerServices;
using Prism.Events;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Xunit;

namespace Program.Tests.RemoveBg
{
    // Undo of the background settings: each change stored through ImageSettingsService becomes a
    // history step of RemoveBgUndoService, kept by HistoryService; undo and redo put the step's
    // settings back into the settings storage.
    public class UndoTests
    {
        // The settings of the open image, as the registered in-memory storage keeps them. Its own
        // defaults come from ImageSettings' constructor, which starts on a WPF colour that cannot
        // load here, so this one hands out blur defaults built without it.
        private sealed class SettingsStorage : ISettingsStorage<ImageSettings>
        {
            private ImageSettings _settings;

            public ImageSettings Get() => _settings ?? SetDefault();

            public void Store(ImageSettings settings) => _settings = settings;

            public ImageSettings SetDefault() => _settings = Settings(new BackgroundBlurSettings());
        }

        private static ImageSettings Settings(IBackgroundSettings background)
        {
            var settings = (ImageSettings)RuntimeHelpers.GetUninitializedObject(typeof(ImageSettings));
            settings.Background = background;
            settings.Edge = new EdgeSettings();
            settings.Selection = new SelectionSettings();
            return settings;
        }

        private readonly SettingsStorage _storage = new SettingsStorage();
        private readonly ImageSettingsService _settingsService;
        private readonly RemoveBgUndoService _undo;

        // Three changes of background kind, so each one is a step of its own.
        private readonly ImageSettings _preset = Settings(new BackgroundImageSettings { ImagePath = "black_01.jpg", Type = BackgroundImageType.PredefinedImage });
        private readonly ImageSettings _userImage = Settings(new BackgroundImageSettings { ImagePath = "mine.jpg", Type = BackgroundImageType.UserDefinedImage });
        private readonly ImageSettings _blur = Settings(new BackgroundBlurSettings { BlurPercent = 40 });

        public UndoTests()
        {
            var events = new EventAggregator();
            _settingsService = new ImageSettingsService(events, _storage);
            _undo = new RemoveBgUndoService(events, new HistoryService<ImageHistoryItem>(), new InMemoryArtBoardImageStorage(), _storage);
        }

        [Fact]
        public void UndoAndRedoWalkTheStoredChanges()
        {
            _settingsService.Store(_preset);
            _settingsService.Store(_userImage);

            _undo.Undo();
            Assert.Same(_preset, _storage.Get());
            // The first step goes back to the defaults.
            _undo.Undo();
            Assert.IsType<BackgroundBlurSettings>(_storage.Get().Background);
            Assert.False(_undo.CanUndo);

            _undo.Redo();
            Assert.Same(_preset, _storage.Get());
            Assert.True(_undo.CanRedo);
        }

        [Fact]
        public void RedoAfterResetReplaysTheChangesInTheirOrder()
        {
            _settingsService.Store(_preset);
            _settingsService.Store(_userImage);
            _settingsService.Store(_blur);

            // The document's Reset: back to the defaults, every step left to redo.
            _undo.Reset();
            Assert.IsType<BackgroundBlurSettings>(_storage.Get().Background);
            Assert.Equal(0, ((BackgroundBlurSettings)_storage.Get().Background).BlurPercent);

            _undo.Redo();
            Assert.Same(_preset, _storage.Get());
            _undo.Redo();
            _undo.Redo();
            Assert.Same(_blur, _storage.Get());
            Assert.False(_undo.CanRedo);
        }

        [Fact]
        public void ResetOfTheHistoryLeavesNothingToRedo()
        {
            // A new photo resets the history: no redo step of the old photo may survive.
            var history = new HistoryService<ImageHistoryItem>();
            history.AddUndoItem(new ImageSettingsHistoryItem());
            history.AddRedoItem(new ImageSettingsHistoryItem());

            history.Reset();

            Assert.False(history.CanUndo);
            Assert.False(history.CanRedo);
        }
    }
}
