/*
 * Serializable record of an item's identity (ids, name, type) together with the ID of the folder
 * it belongs to.
 */
using LORVETRO.PublicFolder.Interfaces;
using System;

namespace LORVETRO.Sync2.PublicFolderSync.Models
{
    [Serializable]
    public class ItemModel : IItemBase
    {
        public Guid ID { get; set; }

        public string PrimaryID { get; set; }

        public string SecondaryID { get; set; }

        public string Name { get; set; }

        public string ItemType { get; set; }

        public Guid ParentID { get; set; }

        public virtual FolderModel Parent { get; set; }

        public ItemModel(IItemBase item, FolderModel parent)
        {
            // Each construction gets a fresh ID, so two models of the same item have different
            // IDs.
            ID = Guid.NewGuid();
            this.PrimaryID = item.PrimaryID;
            this.SecondaryID = item.SecondaryID;
            this.Name = item.Name;
            this.ItemType = item.ItemType;
            // Only the parent's ID is copied; the Parent property stays unset.
            this.ParentID = parent.ID;
        }

        public ItemModel()
        {
            
        }
    }
}
