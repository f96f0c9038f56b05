/*
 * Checks that DynamicPivotGridUserSettingsStorageManager, over an asynchronous store whose every
 * load and save fails, still gives the query designer's storage a successful load and keeps
 * passing later saves on to the store.
 */
using System;
using Lanvafen.AgOlap.Controls;
using Lanvafen.Olap.Core.Interfaces;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class DynamicPivotGridUserSettingsStorageManagerTests
    {
        /// <summary>An asynchronous store whose every load and save ends in an error.</summary>
        private class FailingStorage : IUserSettingsStorageManager, IUserSettingsStorage<DynamicPivotGridSettings>
        {
            /// <summary>
            /// Counts the SaveAsync calls that reach the store, failed ones included, so the test
            /// can see that a save error doesn't stop later saves.
            /// </summary>
            public int Saves;

            public IUserSettingsStorage<T> GetStorage<T>() where T : class
            {
                // This cast only succeeds when T is DynamicPivotGridSettings; any other T throws
                // InvalidCastException at run time.
                return (IUserSettingsStorage<T>)(object)this;
            }

            public UserSettingsStorageMode Mode { get { return UserSettingsStorageMode.Async; } }

            /// <summary>
            /// Mode is Async, so the test holds only while the manager uses SaveAsync and
            /// LoadAsync; a synchronous call would throw here.
            /// </summary>
            public bool Save(DynamicPivotGridSettings settings) { throw new NotSupportedException(); }

            public bool Load(out DynamicPivotGridSettings settings) { throw new NotSupportedException(); }

            public void SaveAsync(DynamicPivotGridSettings settings, Action<bool> onComplete = null, Action<Exception> onError = null)
            {
                Saves++;
                // The error is reported within the call itself, so the manager's error handling
                // has run by the time SaveAsync returns.
                if (onError != null)
                    onError(new TimeoutException());
            }

            public void LoadAsync(Action<bool, DynamicPivotGridSettings> onComplete, Action<Exception> onError = null)
            {
                if (onError != null)
                    onError(new TimeoutException());
            }
        }

        [Fact]
        public void AfterALoadErrorAndASaveError_TheDesignerGetsNewSettingsAndLaterChangesAreStillSaved()
        {
            var store = new FailingStorage();
            var manager = new DynamicPivotGridUserSettingsStorageManager(store, id => true);
            var designerStorage = manager.CreateQueryDesignerStorageManager("designer").GetStorage<string>();

            // Stays null unless the designer's load callback runs, so the assert below also shows
            // that the callback was called before LoadAsync returned.
            bool? loaded = null;
            designerStorage.LoadAsync((b, s) => loaded = b);
            Assert.True(loaded);

            designerStorage.SaveAsync("first");
            // Store.Saves reaching 2 means the failed first save didn't block the second.
            designerStorage.SaveAsync("second");
            Assert.Equal(2, store.Saves);
        }
    }
}
