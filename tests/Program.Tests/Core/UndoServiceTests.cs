/*
 * Photo is a plain object; each PropertyChangeUndoUnit names one of its properties by key and sets
 * it. Adding a unit applies its new value at once. A transaction collects the units added while it
 * is open. Commit turns them into one stack step (an UndoUnitContainer). Disposing a transaction
 * without Commit reverts its units and records nothing. The Step helper wraps one change in a
 * committed transaction and passes the hidden and merge flags, which decide how that step joins
 * the steps around it.
 */
using System;
using System.Linq;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.PhotoStudio.Core.Undo;
using Xunit;

namespace Program.Tests.Core
{
    // Undo history of a plain object, changed through the PhotoStudio property undo units.
    public class UndoServiceTests
    {
        /// <summary>
        /// The class raises no change notifications; the undo units write its properties through
        /// the key names alone.
        /// </summary>
        private sealed class Photo
        {
            public double Exposure { get; set; }
            public string Name { get; set; }
            public bool IsInEditMode { get; set; }
        }

        /// <summary>
        /// The new value is applied as soon as the unit is added, as the check on Exposure inside
        /// the open transaction shows.
        /// </summary>
        private static void Change(UndoService service, Photo photo, string key, object oldValue, object newValue)
        {
            service.Add(new PropertyChangeUndoUnit(photo, key, oldValue, newValue));
        }

        /// <summary>
        /// With the default flags this records an ordinary visible step; the using block disposes
        /// the transaction after Commit.
        /// </summary>
        private static void Step(UndoService service, Photo photo, string key, object oldValue, object newValue, bool hidden = false, bool merge = false)
        {
            using (var transaction = service.CreateUndoTransaction(key, hidden))
            {
                Change(service, photo, key, oldValue, newValue);
                transaction.Commit(merge);
            }
        }

        [Fact]
        public void TransactionIsOneStepThatUndoesAndRedoes()
        {
            var service = new UndoService();
            var photo = new Photo();
            using (var transaction = service.CreateUndoTransaction("Adjust", false))
            {
                Change(service, photo, nameof(Photo.Exposure), 0.0, 0.5);
                Change(service, photo, nameof(Photo.Name), null, "sunset");
                transaction.Commit();
            }

            Assert.Equal(0.5, photo.Exposure);
            Assert.Equal("sunset", photo.Name);
            // Both changes belong to one transaction, so the stack gains one entry, not two.
            Assert.Single(service.UndoStack);

            service.Undo();
            Assert.Equal(0.0, photo.Exposure);
            Assert.Null(photo.Name);
            Assert.False(service.CanUndo);
            Assert.True(service.CanRedo);

            service.Redo();
            Assert.Equal(0.5, photo.Exposure);
            Assert.Equal("sunset", photo.Name);
        }

        [Fact]
        public void TransactionLeftWithoutCommitRollsBackAndRecordsNothing()
        {
            var service = new UndoService();
            var photo = new Photo();
            // Commit is never called, so leaving the block puts Exposure back to 0.0.
            using (service.CreateUndoTransaction("Adjust", false))
            {
                Change(service, photo, nameof(Photo.Exposure), 0.0, 0.5);
                Assert.Equal(0.5, photo.Exposure);
            }

            Assert.Equal(0.0, photo.Exposure);
            Assert.False(service.CanUndo);
        }

        [Fact]
        public void ChangesOfOnePropertyInAStepMergeIntoOneUnit()
        {
            var service = new UndoService();
            var photo = new Photo();
            using (var transaction = service.CreateUndoTransaction("Drag", false))
            {
                Change(service, photo, nameof(Photo.Exposure), 0.0, 0.2);
                // A second change to the same key merges with the first into one unit, going from
                // 0.0 to 0.7, so Undo returns to 0.0.
                Change(service, photo, nameof(Photo.Exposure), 0.2, 0.7);
                transaction.Commit();
            }

            // Single fails unless exactly one step exists; the cast shows that the step is a
            // container of units.
            var step = (UndoUnitContainer)service.UndoStack.Single();
            Assert.Single(step.Units);
            service.Undo();
            Assert.Equal(0.0, photo.Exposure);
            service.Redo();
            Assert.Equal(0.7, photo.Exposure);
        }

        [Fact]
        public void ChangeAndChangeBackLeaveNoStep()
        {
            var service = new UndoService();
            var photo = new Photo();
            using (var transaction = service.CreateUndoTransaction("Drag", false))
            {
                Change(service, photo, nameof(Photo.Exposure), 0.0, 0.2);
                // The net change from 0.0 to 0.2 and back to 0.0 is nothing, so the commit records
                // no step.
                Change(service, photo, nameof(Photo.Exposure), 0.2, 0.0);
                transaction.Commit();
            }

            Assert.Equal(0.0, photo.Exposure);
            Assert.False(service.CanUndo);
        }

        [Fact]
        public void NewStepDropsTheRedoHistory()
        {
            var service = new UndoService();
            var photo = new Photo();
            Step(service, photo, nameof(Photo.Exposure), 0.0, 0.5);
            service.Undo();
            // A new step after an undo clears the redo history; Exposure keeps its undone value of
            // 0.0.
            Step(service, photo, nameof(Photo.Name), null, "beach");

            Assert.False(service.CanRedo);
            Assert.Equal(0.0, photo.Exposure);
        }

        [Fact]
        public void HiddenStepIsUndoneAndRedoneWithTheStepBeforeIt()
        {
            var service = new UndoService();
            var photo = new Photo();
            Step(service, photo, nameof(Photo.Exposure), 0.0, 1.0);
            // A hidden step joins the step before it, so one Undo reverts both the name and the
            // exposure and leaves nothing more to undo.
            Step(service, photo, nameof(Photo.Name), null, "auto", hidden: true);

            service.Undo();
            Assert.Equal(0.0, photo.Exposure);
            Assert.Null(photo.Name);
            Assert.False(service.CanUndo);

            service.Redo();
            Assert.Equal(1.0, photo.Exposure);
            Assert.Equal("auto", photo.Name);
            Assert.False(service.CanRedo);
        }

        [Fact]
        public void TextEditCommittedWithMergeIsUndoneAlone()
        {
            // A text edit as the photomontage records it: after the user's step, entering edit
            // mode (hidden), leaving it (hidden, merge) and the new text (merge).
            var service = new UndoService();
            // Trace: the first Undo reverts only the name change; the two hidden edit-mode steps
            // attach to the exposure step, so the second Undo reverts the exposure and the edit
            // mode together.
            var photo = new Photo { Name = "old" };
            Step(service, photo, nameof(Photo.Exposure), 0.0, 1.0);
            Step(service, photo, nameof(Photo.IsInEditMode), false, true, hidden: true);
            Step(service, photo, nameof(Photo.IsInEditMode), true, false, hidden: true, merge: true);
            Step(service, photo, nameof(Photo.Name), "old", "new", merge: true);

            service.Undo();
            Assert.Equal("old", photo.Name);
            Assert.Equal(1.0, photo.Exposure);

            service.Undo();
            Assert.Equal(0.0, photo.Exposure);
            Assert.False(photo.IsInEditMode);
            Assert.False(service.CanUndo);
        }

        [Fact]
        public void UndoingBackToTheSavedStepMakesTheDocumentClean()
        {
            var service = new UndoService();
            var photo = new Photo();
            Step(service, photo, nameof(Photo.Exposure), 0.0, 1.0);
            // SetClean marks the current position in the history as saved.
            service.SetClean();
            Assert.False(service.IsDirty);

            Step(service, photo, nameof(Photo.Exposure), 1.0, 2.0);
            Assert.True(service.IsDirty);

            // Undoing back to the saved position makes the document clean again, and one more Undo
            // makes it dirty.
            service.Undo();
            Assert.False(service.IsDirty);
            service.Undo();
            Assert.True(service.IsDirty);
        }
    }
}
