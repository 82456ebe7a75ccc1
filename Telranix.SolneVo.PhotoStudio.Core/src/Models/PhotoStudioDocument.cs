/*
 * Base for editable photo documents; it pairs the scene document with bitmap metadata and an
 * optional RenderSettings object supplied by subclasses. Each settings property change becomes an
 * undo unit. The unit goes into its own committed transaction when none is open, or into a shared
 * transaction that the outermost BeginSettingsChanges opens (also driven by the settings' Merging
 * and Merged events) and the matching EndSettingsChanges closes. ParametersChanged follows each
 * change and each closed group. Dirtiness combines the base flag with whether metadata modules
 * exist and SetClean has not yet run.
 */
using System;
using System.Windows.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.PhotoStudio.Core.Undo;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public abstract class PhotoStudioDocument : SceneDocument
    {
        #region Fields
        CompatibleBitmapMetadata _metadata;

        // Indicates if all modules has told us they are clean
        protected bool _modulesCleaned = false;

        int _settingsChangesCount;
        ISceneEditTransaction _settingsTransaction;
        #endregion

        public CompatibleBitmapMetadata CompatibleBitmapMetadata
        {
            get { return _metadata; }
            set { _metadata = value; }
        }

        public override bool IsDirty
        {
            // && binds tighter than ||, so this reads: base dirty, or modules present and not yet
            // cleaned.
            get { return base.IsDirty || CompatibleBitmapMetadata.Modules.Count > 0 && !_modulesCleaned; }
        }

        /// <summary>
        /// Clears source dirtiness, module dirtiness and the undo clean point together, then raises
        /// the dirty-changed notification once.
        /// </summary>
        public void SetClean()
        {
            SourceIsDirty = false;
            _modulesCleaned = true;

            UndoService.SetClean();
            OnIsDirtyChanged(EventArgs.Empty);
        }

        #region Constructors
        public PhotoStudioDocument(IDesignerContext designerContext, string fileName)
            : base(designerContext, fileName, false)
        {
            _metadata = new CompatibleBitmapMetadata();

            // CreateSettings is virtual and is called from this constructor, so an override runs
            // before the derived class's constructor body and cannot rely on fields that body
            // sets.
            _settings = CreateSettings();

            // Handlers are attached only when a subclass supplies settings.
            if (_settings != null)
            {
                _settings.Initialize();

                Settings.PropertyChanged += OnSetting_PropertyChanged;
                Settings.CollectionChanged += OnSetting_CollectionChanged;
                Settings.Merging += OnSetting_Merging;
                Settings.Merged += OnSetting_Merged;
            }
        }
        #endregion

        private readonly RenderSettings _settings;
        public RenderSettings Settings => _settings;

        // We redefine UndoService to adapt type to our need
        public virtual new UndoService UndoService => ((UndoService)base.UndoService);

        protected virtual RenderSettings CreateSettings()
        {
            return null;
        }
        
        public bool IsInSettingsChanges { get => _settingsChangesCount > 0; }
        /// <summary>
        /// Calls can nest: only the first call opens the transaction, named by its description, and
        /// later calls just increase the count.
        /// </summary>
        public void BeginSettingsChanges(string description)
        {
            ++_settingsChangesCount;

            if (_settingsChangesCount == 1)
            {
                _settingsTransaction = CreateEditTransaction(description);
            }
        }
        /// <summary>
        /// Only the call that brings the count back to zero commits or cancels the shared
        /// transaction. ParametersChanged always follows a cancel, but follows a commit only when
        /// callThrottleChangeProperty is true.
        /// </summary>
        public void EndSettingsChanges(bool commit = true, bool callThrottleChangeProperty = true)
        {
            --_settingsChangesCount;

            if (_settingsChangesCount == 0)
            {
                if (commit)
                {
                    _settingsTransaction.Commit();
                }
                else
                {
                    _settingsTransaction.Cancel();
                }
                _settingsTransaction = null;

                if (!commit || callThrottleChangeProperty)
                    _parametersChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnSetting_Merged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            EndSettingsChanges();
        }

        /// <summary>
        /// A merge in the settings is bracketed as one settings group named after the property, so
        /// all of its changes undo together.
        /// </summary>
        private void OnSetting_Merging(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            BeginSettingsChanges(args.PropertyName);
        }

        event EventHandler _parametersChanged;
        public event EventHandler ParametersChanged
        {
            add => _parametersChanged += value;
            remove => _parametersChanged -= value;
        }

        private void OnSetting_CollectionChanged(object arg1, DetailedCollectionChangedEventArgs args)
        {
        }

        /// <summary>
        /// Undoes every recorded step until nothing is left to undo.
        /// </summary>
        public virtual void Reset()
        {
            while (UndoService.CanUndo)
            {
                UndoService.Undo();
            }
        }

        public virtual bool CanReset
        {
            get { return UndoService.IsEnabled && UndoService.CanUndo; }
        }

        private void OnSetting_PropertyChanged(object sender, SettingsPropertyChangedEventArgs args)
        {
            // Changes made by undo or redo are not recorded again.
            if (!IsUndoingOrRedoing)
            {
                if (!HasOpenTransaction)
                {
                    // With no open transaction, each change gets its own one-unit transaction
                    // named after the property.
                    using (var transaction = CreateEditTransaction(args.PropertyName))
                    {
                        IUndoUnit unit = new PropertyChangeUndoUnit(args.Correction, args.PropertyName, args.OldValue, args.NewValue)
                        {
                            IgnoreNextToggle = true
                        };

                        transaction.AddUndoUnit(unit);
                        transaction.Commit();
                    }
                } else if (IsInSettingsChanges)
                {
                    // Inside a settings group, the unit joins the shared transaction; when some
                    // other transaction is open, no unit is recorded.
                    IUndoUnit unit = new PropertyChangeUndoUnit(args.Correction, args.PropertyName, args.OldValue, args.NewValue)
                    {
                        IgnoreNextToggle = true
                    };

                    _settingsTransaction.AddUndoUnit(unit);
                }
            }

            // Raised for every change, including those made during undo or redo.
            _parametersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
