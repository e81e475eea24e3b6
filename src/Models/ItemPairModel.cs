/*
 * Serializable record of one local item paired with one public item, built from an ItemPair and
 * the two folder models. NewItemPairs maps every paired item of a sync folder, and Equals matches
 * pairs by both items' PrimaryID.
 */
using LORVETRO.PublicFolder.Interfaces;
using System;
using System.Collections.Generic;

namespace LORVETRO.Sync2.PublicFolderSync.Models
{
    [Serializable]
    public class ItemPairModel
    {
        public Guid ID { get; set; }
        public Guid PublicItemID { get; set; }
        public Guid LocalItemID { get; set; }
        public virtual ItemModel PublicItem { get; set; }
        public virtual ItemModel LocalItem { get; set; }

        /// <summary>
        /// Item1 becomes the local side and Item2 the public side; ID takes the supplied metaID
        /// rather than a new Guid.
        /// </summary>
        public ItemPairModel(ItemPair itemPair, FolderModel publicFolder, FolderModel localFolder, Guid metaID)
        {
            ID = metaID;
            LocalItem = new ItemModel(itemPair.Item1, localFolder);
            PublicItem = new ItemModel(itemPair.Item2, publicFolder);
        }

        /// <summary>
        /// Leaves every property at its default.
        /// </summary>
        public ItemPairModel()
        {
        }


        public static List<ItemPairModel> NewItemPairs(ISyncFolder syncFolder)
        {
            var items = new List<ItemPairModel>();
            foreach (var pairedItem in syncFolder.PairedItems)
            {
                // ToFolderModel is called again for both folders on each iteration, so every pair
                // gets its own folder models.
                items.Add(new ItemPairModel(pairedItem, syncFolder.PublicFolder.ToFolderModel(), syncFolder.LocalFolder.ToFolderModel(), pairedItem.MetaID));
            }
            return items;

        }

        /// <summary>
        /// Both sides must match by PrimaryID; a null argument or a null item on either pair
        /// throws.
        /// </summary>
        public bool Equals(ItemPairModel itemPair)
        {
            if (itemPair.LocalItem.PrimaryID.Equals(LocalItem.PrimaryID) && itemPair.PublicItem.PrimaryID.Equals(PublicItem.PrimaryID))
                return true;
            return false;

        }

    }
}
