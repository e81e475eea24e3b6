/*
 * Serializable snapshot of a folder's identifying data (meta ID, primary and secondary ids, name
 * and profile). It can be resolved back into a live folder on demand.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.Sync2.PublicFolderSync;
using System;

namespace LORVETRO.Sync2.PublicFolderSync.Models
{
    [Serializable]
    public class FolderModel : IFolderBase
    {
        public Guid ID { get; set; }
        public string PrimaryId { get; set; }
        public string SecondaryId { get; set; }
        public string Name { get; set; }

        public string ProfileName { get; set; }

        public IFolder GetFullFolder
        {
            get
            {
                // The folder is resolved on first access and then cached, so every later access
                // returns the same instance. Changing the ids afterwards does not affect a folder
                // that is already cached.
                if (getFullFolder == null)
                    getFullFolder = this.ToIFolderAsync();
                return getFullFolder;
            }
        }

        IFolder getFullFolder;

        public FolderModel(IFolder folder)
        {
            this.ID = folder.MetaID;
            this.PrimaryId = folder.PrimaryId;
            this.SecondaryId = folder.SecondaryId;
            this.Name = folder.Name;
            this.ProfileName = folder.ProfileName;
        }

        public FolderModel()
        {
            
        }
    }
}
