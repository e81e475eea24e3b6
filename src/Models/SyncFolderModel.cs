/*
 * Serializable snapshot of a sync folder: its meta ID, last sync time, both folder models and its
 * item pairings. It is built from an ISyncFolder, turned back into ItemPair objects by Pairs, and
 * compared with either form through the two folders' PrimaryId.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider.Items;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORVETRO.Sync2.PublicFolderSync.Models
{
    [Serializable]
    public class SyncFolderModel
    {
        public Guid ID { get; set; }
        public DateTime LastSync { get; set; }
        public Guid LocalFolderID { get; set; }
        public Guid PublicFolderID { get; set; }
        public virtual FolderModel LocalFolder { get; set; }
        public virtual FolderModel PublicFolder { get; set; }
        public virtual ICollection<ItemPairModel> ItemPairsModel { get; set; }

        public SyncFolderModel(ISyncFolder syncFolder)
        {
            ID = syncFolder.MetaID;
            LastSync = syncFolder.LastSync;
            LocalFolder = syncFolder.LocalFolder.ToFolderModel();
            PublicFolder = syncFolder.PublicFolder.ToFolderModel();
            // The ID fields are read from the folder models after they are built, so they carry
            // whatever ID ToFolderModel gave them.
            LocalFolderID = LocalFolder.ID;
            PublicFolderID = PublicFolder.ID;
            ItemPairsModel = ItemPairModel.NewItemPairs(syncFolder);
        }

        /// <summary>
        /// Rebuilds each stored pair as two VirtualItems from the saved PrimaryID and SecondaryID,
        /// local first, public second.
        /// </summary>
        public List<ItemPair> Pairs()
        {
            var items = new List<ItemPair>();
            if (!ItemPairsModel.Any()) return items;
            foreach (var pairModel in ItemPairsModel)
            {
                // ToIFolderAsync runs once for every item, so three stored pairs cause six calls,
                // three per folder.
                items.Add(new ItemPair(new VirtualItem(pairModel.LocalItem.PrimaryID, pairModel.LocalItem.SecondaryID, LocalFolder.ToIFolderAsync()),
                    new VirtualItem(pairModel.PublicItem.PrimaryID, pairModel.PublicItem.SecondaryID, PublicFolder.ToIFolderAsync())));
            }

            return items;
        }

        /// <summary>
        /// Only the two folders' PrimaryId values are compared; item pairs and LastSync do not take
        /// part.
        /// </summary>
        public bool Equals(SyncFolderModel obj)
        {
            if (obj.LocalFolder.PrimaryId.Equals(LocalFolder.PrimaryId)
                && obj.PublicFolder.PrimaryId.Equals(PublicFolder.PrimaryId))
                return true;
            return false;

        }
        public bool Equals(ISyncFolder obj)
        {
            if (LocalFolder.PrimaryId.Equals(obj.LocalFolder.PrimaryId)
                && PublicFolder.PrimaryId.Equals(obj.PublicFolder.PrimaryId))
                return true;
            return false;

        }

        /// <summary>
        /// The stored public folder is passed before the local one because that is the parameter
        /// order of the ItemPairModel constructor, and the pair's MetaID becomes its ID.
        /// </summary>
        private void AddItemPair(ItemPair itemPair)
        {
            this.ItemPairsModel.Add(new ItemPairModel(itemPair, this.PublicFolder, LocalFolder, itemPair.MetaID));
        }
    }
}
