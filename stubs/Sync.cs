// Stand-in for the sync engine of LORVETRO.PublicFolder, which cannot be had: a plain sync of the
// files of two folders of the store on disk, keeping the item pairs in the context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LORVETRO.PublicFolder.enums;
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.OutlookProvider.Items;

namespace LORVETRO.PublicFolder.Sync
{
    public class SyncFolder : ISyncFolder
    {
        public SyncFolder(Guid id, IFolder localFolder, IFolder publicFolder, List<ItemPair> pairedItems, DateTime lastSync)
        {
            MetaID = id;
            LocalFolder = localFolder;
            PublicFolder = publicFolder;
            PairedItems = pairedItems;
            LastSync = lastSync;
        }

        public Guid MetaID { get; }
        public IFolder LocalFolder { get; }
        public IFolder PublicFolder { get; }
        public List<ItemPair> PairedItems { get; }
        public DateTime LastSync { get; set; }
    }

    public class SyncManager
    {
        private readonly IFolder localFolder;
        private readonly IFolder publicFolder;
        private readonly ISyncSettings settings;
        private readonly Guid id;
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        public SyncManager(IFolder localFolder, IFolder publicFolder, ISyncSettings settings, Guid id)
        {
            this.localFolder = localFolder;
            this.publicFolder = publicFolder;
            this.settings = settings;
            this.id = id;
        }

        public event Action<IProgressReporter> OnProgressReport;

        public void SetCancellationSource(CancellationTokenSource source) => cancellation = source;

        public void Cancel() => cancellation.Cancel();

        public async Task<IStats> Sync()
        {
            var metaId = GuidFromFolders.NewGuid(localFolder, publicFolder);
            var syncFolder = settings.Context.SyncFolders.FirstOrDefault(x => x.MetaID.Equals(metaId));
            if (syncFolder == null)
                settings.Context.SyncFolders.Add(syncFolder = new SyncFolder(metaId, localFolder, publicFolder, new List<ItemPair>(), DateTime.MinValue));

            var localItems = await localFolder.PartialItems;
            var publicItems = await publicFolder.PartialItems;
            var toPublic = settings.SyncDirection != SyncDirection.PublicToLocal;
            var toLocal = settings.SyncDirection != SyncDirection.LocalToPublic;
            var properties = settings.GetProperties(typeof(StoreMessage));
            var stats = new Stats();
            var pairs = syncFolder.PairedItems.ToList();
            var unpaired = localItems.Concat(publicItems)
                .Where(x => !pairs.Any(y => y.Item1.PrimaryID == x.PrimaryID || y.Item2.PrimaryID == x.PrimaryID))
                .ToList();
            var done = 0;
            var total = pairs.Count + unpaired.Count;

            foreach (var pair in pairs)
            {
                cancellation.Token.ThrowIfCancellationRequested();
                var localItem = localItems.FirstOrDefault(x => x.PrimaryID == pair.Item1.PrimaryID);
                var publicItem = publicItems.FirstOrDefault(x => x.PrimaryID == pair.Item2.PrimaryID);
                if (localItem == null || publicItem == null)
                {
                    // One side is gone: the other is deleted where the direction lets the deletion reach it.
                    var survivor = localItem ?? publicItem;
                    if (survivor == null || (survivor == localItem ? toLocal : toPublic))
                    {
                        survivor?.PrimaryID.GetRdoItemByEntryId().Delete();
                        syncFolder.PairedItems.Remove(pair);
                        if (survivor != null)
                            stats.Deleted++;
                    }
                }
                else
                {
                    var localMessage = localItem.PrimaryID.GetRdoItemByEntryId();
                    var publicMessage = publicItem.PrimaryID.GetRdoItemByEntryId();
                    var localNewer = localItem.DateModified > publicItem.DateModified;
                    if (properties.Any(x => !Equals(x.GetValue(localMessage), x.GetValue(publicMessage))) && (localNewer ? toPublic : toLocal))
                    {
                        if (localNewer)
                            localMessage.CopyTo(publicItem.PrimaryID);
                        else
                            publicMessage.CopyTo(localItem.PrimaryID);
                        stats.Updated++;
                    }
                }
                Report(++done, total);
            }

            foreach (var item in unpaired)
            {
                cancellation.Token.ThrowIfCancellationRequested();
                var isLocal = localItems.Contains(item);
                if (!syncFolder.PairedItems.Any(x => x.Item1 == item || x.Item2 == item))
                {
                    var other = unpaired.FirstOrDefault(x => localItems.Contains(x) != isLocal && x.SecondaryID == item.SecondaryID);
                    if (other == null && (isLocal ? toPublic : toLocal))
                    {
                        var otherFolder = isLocal ? publicFolder : localFolder;
                        var entryId = System.IO.Path.Combine(((StoreFolder)otherFolder).FullPath, item.SecondaryID);
                        item.PrimaryID.GetRdoItemByEntryId().CopyTo(entryId);
                        other = ItemFactory.CreateItemsFromRDOMail(entryId.GetRdoItemByEntryId(), otherFolder);
                        stats.Created++;
                    }
                    if (other != null)
                        syncFolder.PairedItems.Add(isLocal ? new ItemPair(item, other) : new ItemPair(other, item));
                }
                Report(++done, total);
            }

            syncFolder.LastSync = DateTime.Now;
            await settings.Context.SaveContext();
            return stats;
        }

        private void Report(int done, int total) => OnProgressReport?.Invoke(new ProgressReport { Id = id, Done = done, Total = total });

        private class ProgressReport : IProgressReporter
        {
            public Guid Id { get; set; }
            public int Done { get; set; }
            public int Total { get; set; }
        }

        private class Stats : IStats
        {
            public int Created { get; set; }
            public int Updated { get; set; }
            public int Deleted { get; set; }
        }
    }
}
