/*
 * Converts between live sync objects and the serializable models that Context writes to disk.
 * ToISyncFolderAsync rebuilds a SyncFolder on RDOLoader's STA scheduler. It resolves both folder
 * models to live folders, reads each folder's current partial item list and matches every saved
 * pair to those items by PrimaryID. The result is VirtualItems that either carry the current
 * modification date or are built from ids alone. UpdatePairs applies the same date and existence
 * check to pairs already in memory. There are also helpers for a list of models, distinct-by-key
 * filtering and folder lookup by entry id.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.FolderProviders;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.OutlookProvider.Items;
using LORVETRO.PublicFolder.Sync;
using LORVETRO.Sync2.PublicFolderSync.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace LORVETRO.Sync2.PublicFolderSync
{
    public static class Extensions
    {
        public static FolderModel ToFolderModel(this IFolder folder)
        {
            return new FolderModel(folder);
        }

        public static Task<ISyncFolder> ToISyncFolderAsync(this SyncFolderModel syncFolderModel)
        {
            // All of the rebuild work runs inside the task on this scheduler, including the folder
            // lookups and the blocking item reads in GetPairedItemsFromEntries. The caller
            // receives a task for the finished SyncFolder.
            return RDOLoader.STATaskSheduler
                  .Factory
                  .StartNew(() =>
                  {
                      var itemPairs = GetPairedItemsFromEntries(syncFolderModel.ItemPairsModel, syncFolderModel.LocalFolder, syncFolderModel.PublicFolder);

                      // Here the folders are resolved again through ToIFolderAsync, separately
                      // from the instances cached in GetFullFolder that the items refer to.
                      return (ISyncFolder)new SyncFolder(syncFolderModel.ID,
                          syncFolderModel.LocalFolder.ToIFolderAsync(),
                          syncFolderModel.PublicFolder.ToIFolderAsync(),
                        itemPairs,
                          syncFolderModel.LastSync);
                  });
        }

        public static SyncFolderModel ToSyncFolderModel(this ISyncFolder syncFolder)
        {
            // Only the concrete SyncFolder can be turned into a model; any other ISyncFolder
            // implementation gives null.
            if (syncFolder is SyncFolder sync)
                return new SyncFolderModel(sync);

            return null;
        }

        /// <summary>
        /// Both current item lists are awaited once, then each pair is walked. For each side, the
        /// item with the same PrimaryID is looked up: a match copies its DateModified, and no match
        /// sets the side's VirtualType to NotExist.
        /// </summary>
        public static async void UpdatePairs(this IEnumerable<ItemPair> itemPairs, IFolder localFolder, IFolder publicFolder)
        {
            var localentries = await localFolder.PartialItems;
            var publicentries = await publicFolder.PartialItems;
            foreach (var pair in itemPairs)
            {
                var tmp = localentries.FirstOrDefault(x => x.PrimaryID.Equals(pair.Item1.PrimaryID));
                if (tmp != null)
                    (pair.Item1 as VirtualItem).DateModified = tmp.DateModified;
                else
                    (pair.Item1 as VirtualItem).VirtualType = VirtualType.NotExist;
                tmp = publicentries.FirstOrDefault(x => x.PrimaryID.Equals(pair.Item2.PrimaryID));
                if (tmp != null)
                    (pair.Item2 as VirtualItem).DateModified = tmp.DateModified;
                else
                    (pair.Item2 as VirtualItem).VirtualType = VirtualType.NotExist;
            }
        }

        private static List<ItemPair> GetPairedItems(ICollection<ItemPairModel> itemPairsModels, FolderModel localModel, FolderModel publicModel)
        {
            var consolidatedItems = new List<ItemPair>();

            foreach (var itemPairModel in itemPairsModels)
            {
                var localItem = ItemFactory.CreateItemsFromRDOMail(itemPairModel.LocalItem.PrimaryID.GetRdoItemByEntryId(), localModel.ToIFolderAsync()) ??
                                new VirtualItem(itemPairModel.LocalItem.PrimaryID, itemPairModel.LocalItem.SecondaryID, localModel.ToIFolderAsync());
                var publicItem = ItemFactory.CreateItemsFromRDOMail(itemPairModel.PublicItem.PrimaryID.GetRdoItemByEntryId(), publicModel.ToIFolderAsync()) ??
                                 new VirtualItem(itemPairModel.PublicItem.PrimaryID, itemPairModel.PublicItem.SecondaryID, publicModel.ToIFolderAsync());
                var itemPair = new ItemPair(localItem, publicItem, itemPairModel.ID);

                consolidatedItems.Add(itemPair);
            }

            return consolidatedItems;
        }

        private static List<ItemPair> GetPairedItemsFromEntries(IEnumerable<ItemPairModel> itemPairsModels, FolderModel localModel, FolderModel publicModel)
        {
            // GetFullFolder caches the folder it resolves on the model. The GetFullFolder calls
            // inside the loop therefore reuse these same two instances.
            var localFolder = localModel.GetFullFolder;
            var publicFolder = publicModel.GetFullFolder;
            // The public folder takes over the local folder's retention policy before its items
            // are read.
            publicFolder.MailRetentionPolicy = localFolder.MailRetentionPolicy;
            // These are blocking waits; they run inside the STA task started by
            // ToISyncFolderAsync.
            var LocalEntries = localFolder.PartialItems.Result;
            var PublicEntries = publicFolder.PartialItems.Result;

            var consolidatedItems = new List<ItemPair>();
            IItem tmp;
            foreach (var itemPairModel in itemPairsModels)
            {
                IItem LocalItem = null;
                IItem PublicItem = null;
                // Matching uses PrimaryID only, with a linear search per pair. A match keeps the
                // saved name and type plus the item's current DateModified; no match gives a
                // VirtualItem built from the two ids and the folder.
                if ((tmp = LocalEntries.FirstOrDefault(x => x.PrimaryID.Equals(itemPairModel.LocalItem.PrimaryID))) != null)
                    LocalItem = new VirtualItem(itemPairModel.LocalItem.PrimaryID, itemPairModel.LocalItem.SecondaryID, itemPairModel.LocalItem.Name, itemPairModel.LocalItem.ItemType, tmp.DateModified, localModel.GetFullFolder);
                else
                    LocalItem = new VirtualItem(itemPairModel.LocalItem.PrimaryID, itemPairModel.LocalItem.SecondaryID, localModel.GetFullFolder);
                if ((tmp = PublicEntries.FirstOrDefault(x => x.PrimaryID.Equals(itemPairModel.PublicItem.PrimaryID))) != null)
                    PublicItem = new VirtualItem(itemPairModel.PublicItem.PrimaryID, itemPairModel.PublicItem.SecondaryID, itemPairModel.PublicItem.Name, itemPairModel.PublicItem.ItemType, tmp.DateModified, publicModel.GetFullFolder);
                else
                    PublicItem = new VirtualItem(itemPairModel.PublicItem.PrimaryID, itemPairModel.PublicItem.SecondaryID, publicModel.GetFullFolder);
                
                // The saved pair ID is kept, so the rebuilt pair has the same identity as the
                // saved one.
                var itemPair = new ItemPair(LocalItem, PublicItem, itemPairModel.ID);

                consolidatedItems.Add(itemPair);
            }

            return consolidatedItems;
        }

        public static List<SyncFolderModel> ToSyncFolderModelList(this IEnumerable<ISyncFolder> syncFolders)
        {
            // An empty input gives null rather than an empty list. Otherwise there is one entry
            // per folder, which is null for any folder that is not a SyncFolder.
            if (!syncFolders.Any())
                return null;

            var syncFolderModels = new List<SyncFolderModel>();

            foreach (var item in syncFolders)
                syncFolderModels.Add(item.ToSyncFolderModel());

            return syncFolderModels;
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
                                (this IEnumerable<TSource> source,
                             Func<TSource, TKey> keySelector)
        {
            // HashSet.Add returns false for a key it has already seen, so only the first element
            // for each key is yielded. Output keeps source order and is produced lazily as it is
            // enumerated.
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        
        /// <summary>
        /// Resolves the folder synchronously from the model's primary and secondary ids, passing
        /// along its ID and profile name.
        /// </summary>
        public static IFolder ToIFolderAsync(this FolderModel folderModel)
        {
            return RDOFolderByIdProvider.GetIFolderByEntryId(folderModel.PrimaryId, folderModel.SecondaryId, folderModel.ID, folderModel.ProfileName);
        }
    }
}
