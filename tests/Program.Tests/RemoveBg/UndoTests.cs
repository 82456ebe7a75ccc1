using System.Runtime.CompilerServices;
using Prism.Events;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Xunit;

namespace Program.Tests.RemoveBg
{
    // Undo of the background settings: RemoveBgUndoService keeps its steps in HistoryService, and
    // undo, redo and reset put a step's settings back into the settings storage.
    public class UndoTests
    {
        // The settings of the open image. The registered in-memory storage makes its defaults with
        // ImageSettings' constructor, which starts on a WPF colour that cannot load here, so this
        // one hands out blur defaults made without it.
        private sealed class SettingsStorage : ISettingsStorage<ImageSettings>
        {
            private ImageSettings _settings;

            public ImageSettings Get() => _settings ?? SetDefault();

            public void Store(ImageSettings settings) => _settings = settings;

            public ImageSettings SetDefault() => _settings = Settings(new BackgroundBlurSettings());
        }

        // The service's own listeners record new steps; they also read the artboard's WPF mask,
        // which cannot load here, so the events it publishes go to fresh events nobody listens to.
        private sealed class Unheard : IEventAggregator
        {
            public TEventType GetEvent<TEventType>() where TEventType : EventBase, new() => new TEventType();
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
        private readonly HistoryService<ImageHistoryItem> _history = new HistoryService<ImageHistoryItem>();
        private readonly RemoveBgUndoService _undo;

        private readonly ImageSettings _preset = Settings(new BackgroundImageSettings { ImagePath = "black_01.jpg", Type = BackgroundImageType.PredefinedImage });
        private readonly ImageSettings _userImage = Settings(new BackgroundImageSettings { ImagePath = "mine.jpg", Type = BackgroundImageType.UserDefinedImage });
        private readonly ImageSettings _blur = Settings(new BackgroundBlurSettings { BlurPercent = 40 });

        public UndoTests()
        {
            _undo = new RemoveBgUndoService(new Unheard(), _history, new InMemoryArtBoardImageStorage(), _storage);

            // Three background changes, all undone: the history as the service leaves it then.
            _history.AddRedoItem(new ImageSettingsHistoryItem { Settings = _blur });
            _history.AddRedoItem(new ImageSettingsHistoryItem { Settings = _userImage });
            _history.AddRedoItem(new ImageSettingsHistoryItem { Settings = _preset });
        }

        [Fact]
        public void RedoAndUndoWalkTheSteps()
        {
            _undo.Redo();
            _undo.Redo();
            Assert.Same(_userImage, _storage.Get());

            _undo.Undo();
            Assert.Same(_preset, _storage.Get());
            // Before the first step stand the defaults.
            _undo.Undo();
            Assert.Equal(0, Assert.IsType<BackgroundBlurSettings>(_storage.Get().Background).BlurPercent);
            Assert.False(_undo.CanUndo);
        }

        [Fact]
        public void RedoAfterResetReplaysTheStepsInTheirOrder()
        {
            _undo.Redo();
            _undo.Redo();
            _undo.Redo();
            Assert.Same(_blur, _storage.Get());

            // The document's Reset: back to the defaults, every step left to redo.
            _undo.Reset();
            Assert.Equal(0, Assert.IsType<BackgroundBlurSettings>(_storage.Get().Background).BlurPercent);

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
            // A new photo resets the history: no step of the old photo may be redone.
            _history.AddUndoItem(new ImageSettingsHistoryItem());

            _history.Reset();

            Assert.False(_history.CanUndo);
            Assert.False(_history.CanRedo);
        }
    }
}
