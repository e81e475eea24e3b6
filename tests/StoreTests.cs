/*
 * Runs the sync, the context and the folder helper against a real store directory under the temp
 * path, with the folders Local, Public and Other. Files are written with chosen last-write times,
 * because which side counts as newer decides the direction of an update. The Sync helper syncs
 * Local against Public with new settings on the same metadata folder each time. A second sync in
 * one test therefore finds the pairs that the first one saved.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider.FolderProviders;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.OutlookProvider.Items;
using LORVETRO.PublicFolder.Sync;
using LORVETRO.Sync2.PublicFolderSync;
using LORVETRO.Sync2.PublicFolderSync.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test gets a store on disk with the folders Local, Public and Other, and a metadata folder.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own root and no files
        /// are shared between tests.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private string Store => Path.Combine(root, "store");
        private string Meta => Path.Combine(root, "meta");

        public StoreTests()
        {
            foreach (var folder in new[] { "Local", "Public", "Other" })
                Directory.CreateDirectory(Path.Combine(Store, folder));
        }

        /// <summary>
        /// The recursive delete removes the store and the metadata folder together.
        /// </summary>
        public void Dispose() => Directory.Delete(root, true);

        private string Write(string folder, string name, string text, DateTime modified)
        {
            var path = Path.Combine(Store, folder, name);
            File.WriteAllText(path, text);
            // The time is set after writing, because writing the text resets it to now.
            File.SetLastWriteTime(path, modified);
            return path;
        }

        /// <summary>
        /// The lookup throws DirectoryNotFoundException for a missing sub-directory, and each call
        /// gives the folder a new MetaID.
        /// </summary>
        private IFolder Folder(string entryId) => RDOFolderByIdProvider.GetIFolderByEntryId(entryId, Store, Guid.NewGuid(), null);

        private Task<IStats> Sync(List<IProgressReporter> reports)
        {
            var settings = new SyncSettings(Meta);
            settings.SetDefaultProps(4);
            // No logger is given; each progress report is appended to the caller's list.
            return new PublicFolderSyncManager("Public", Store, "Local", Store, null, reports.Add, Guid.NewGuid(), settings).Sync();
        }

        [Fact]
        public async Task SyncCopiesThenCarriesChangeAndDeletionOver()
        {
            // Dating the originals an hour back and the later rewrite an hour ahead makes the
            // rewritten local file surely the newer side.
            var hourAgo = DateTime.Now.AddHours(-1);
            var changed = Write("Local", "a.txt", "one", hourAgo);
            var deleted = Write("Local", "b.txt", "two", hourAgo);
            var reports = new List<IProgressReporter>();

            var stats = await Sync(reports);

            // Public starts empty and neither file has a counterpart there, so both are copied: 2
            // created, and 2 reports with Done 1 and 2 out of a total of 2.
            Assert.Equal(new[] { 2, 0, 0 }, new[] { stats.Created, stats.Updated, stats.Deleted });
            Assert.Equal("two", File.ReadAllText(Path.Combine(Store, "Public", "b.txt")));
            Assert.Equal(new[] { 1, 2 }, reports.Select(x => x.Done));
            Assert.All(reports, x => Assert.Equal(2, x.Total));
            // One folder pair gives exactly one metadata file.
            Assert.Single(Directory.GetFiles(Meta, "*.metadata"));

            // In the second run a.txt differs and is newer locally, so it is copied over (1
            // updated); b.txt is gone locally, so its public copy is deleted (1 deleted).
            Write("Local", "a.txt", "changed", DateTime.Now.AddHours(1));
            File.Delete(deleted);
            stats = await Sync(reports);

            Assert.Equal(new[] { 0, 1, 1 }, new[] { stats.Created, stats.Updated, stats.Deleted });
            Assert.Equal("changed", File.ReadAllText(Path.Combine(Store, "Public", "a.txt")));
            Assert.False(File.Exists(Path.Combine(Store, "Public", "b.txt")));
        }

        [Fact]
        public async Task CancelledSyncThrowsBeforeCopying()
        {
            Write("Local", "a.txt", "one", DateTime.Now);
            // No progress callback and no default compare properties are set, since the run must
            // stop before either matters.
            var manager = new PublicFolderSyncManager("Public", Store, "Local", Store, null, null, Guid.NewGuid(), new SyncSettings(Meta));
            manager.SetCancellationSource(new CancellationTokenSource());

            // The token is cancelled before Sync starts, so the test expects
            // OperationCanceledException and no copy in Public.
            manager.Cancel();

            await Assert.ThrowsAsync<OperationCanceledException>(() => manager.Sync());
            Assert.False(File.Exists(Path.Combine(Store, "Public", "a.txt")));
        }

        [Fact]
        public async Task ContextSavesLoadsAndMarksDeletedItems()
        {
            // A fixed date lets LastSync and DateModified be compared exactly after saving and
            // loading.
            var modified = new DateTime(2026, 1, 2, 3, 4, 5);
            var deleted = Write("Local", "a.txt", "one", modified);
            Write("Public", "a.txt", "one", modified);
            Write("Other", "a.txt", "one", modified);
            var context = new Context(Meta);
            // Two pairs share Local (Local with Public, Local with Other); their ids come from
            // entry and store ids, so each pair gets a distinct metadata Guid.
            foreach (var pair in new[] { Tuple.Create(Folder("Local"), Folder("Public")), Tuple.Create(Folder("Local"), Folder("Other")) })
            {
                var items = new ItemPair((await pair.Item1.PartialItems).Single(), (await pair.Item2.PartialItems).Single());
                context.SyncFolders.Add(new SyncFolder(GuidFromFolders.NewGuid(pair.Item1, pair.Item2), pair.Item1, pair.Item2, new List<ItemPair> { items }, modified));
            }

            // SaveContext is expected to empty SyncFolders in memory and write one metadata file
            // per folder pair.
            await context.SaveContext();

            Assert.Empty(context.SyncFolders);
            Assert.Equal(2, Directory.GetFiles(Meta, "*.metadata").Length);

            await context.LoadContext();

            Assert.Equal(2, context.SyncFolders.Count);
            Assert.All(context.SyncFolders, x => Assert.Equal(modified, x.LastSync));
            var loaded = context.SyncFolders.First(x => x.PublicFolder.Name == "Public");
            Assert.Equal(new[] { "Local", "Public" }, new[] { loaded.LocalFolder.Name, loaded.PublicFolder.Name });
            // The item name is the file name without its extension, so a.txt is named "a".
            Assert.Equal("a", loaded.PairedItems.Single().Item1.Name);
            Assert.Equal(modified, loaded.PairedItems.Single().Item2.DateModified);
            var stored = loaded.ToSyncFolderModel().Pairs().Single();
            // The stored model keeps each item's full file path as its primary id.
            Assert.Equal(new[] { deleted, Path.Combine(Store, "Public", "a.txt") }, new[] { stored.Item1.PrimaryID, stored.Item2.PrimaryID });

            File.Delete(deleted);
            // The assertions after this reload still read the SyncFolder fetched before it: the
            // missing local item is expected to be NotExist, and the public one Listed.
            await context.LoadContext(Folder("Local"), Folder("Public"));

            Assert.Equal(VirtualType.NotExist, ((VirtualItem)loaded.PairedItems.Single().Item1).VirtualType);
            Assert.Equal(VirtualType.Listed, ((VirtualItem)loaded.PairedItems.Single().Item2).VirtualType);
        }

        [Fact]
        public async Task FolderHelperFindsExistingAndNotMissingFolders()
        {
            // For an existing folder the check gives true and a null exception; for a missing one,
            // false and a DirectoryNotFoundException.
            Assert.True(IFolderHelper.IsFolderExisting("Local", Store, out var ex));
            Assert.Null(ex);
            Assert.False(IFolderHelper.IsFolderExisting("Missing", Store, out ex));
            Assert.IsType<DirectoryNotFoundException>(ex);

            // TryGetFolderById and GetFolderById return null for a missing folder, while
            // GetFolderFromId and GetUserResrtictionsOnFolder throw DirectoryNotFoundException.
            Assert.Equal("Local", IFolderHelper.TryGetFolderById("Local", Store, out ex).Name);
            Assert.Null(IFolderHelper.TryGetFolderById("Missing", Store, out ex));
            Assert.NotNull(ex);

            Assert.NotNull(IFolderHelper.GetFolderById("Local", Store));
            Assert.Null(IFolderHelper.GetFolderById("Missing", Store));

            Assert.Equal("Local", (await IFolderHelper.GetFolderFromId("Local", Store)).Name);
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => IFolderHelper.GetFolderFromId("Missing", Store));

            Assert.True((await IFolderHelper.GetUserResrtictionsOnFolder("Local", Store, null)).CanWrite);
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => IFolderHelper.GetUserResrtictionsOnFolder("Missing", Store, null));
        }
    }
}
