/*
 * Bundles one saved item pair with the inputs needed to rebuild it, so the rebuild can run later
 * through ExecutionFunc. The check delegate turns a saved ItemModel into a live item, using that
 * side's list of id and date tuples and its folder model. A pair is produced only when both sides
 * resolve.
 */
using LORVETRO.Sync2.PublicFolderSync.Models;
using System;
using System.Collections.Generic;

namespace LORVETRO.Sync2.PublicFolderSync
{
    public class ExututingModel : IExecuting
    {

        private ItemPairModel model;
        private System.Func<ItemModel, List<Tuple<string, DateTime>>, FolderModel, LORVETRO.PublicFolder.Interfaces.IItem> check;
        private List<Tuple<string, DateTime>> localEntries;
        private List<Tuple<string, DateTime>> publicEntries;
        private FolderModel localModel;
        private FolderModel publicModel;
        public ExututingModel(
            ItemPairModel model, 
            List<Tuple<string, DateTime>> localEntries,
            List<Tuple<string, DateTime>> publicEntries,
            FolderModel localModel, 
            FolderModel publicModel, 
            Func<ItemModel, List<Tuple<string, DateTime>>, FolderModel, LORVETRO.PublicFolder.Interfaces.IItem> check)
        {
            this.model = model;
            this.check = check;
           this.localEntries = localEntries;
            this.publicEntries = publicEntries;
            this.localModel = localModel;
            this.publicModel = publicModel;
        }
        public object ExecutionFunc()
        {
            PublicFolder.Interfaces.IItem publicItem = null;
            var localItem = check.Invoke(model.LocalItem, localEntries, localModel);
            // The public side is resolved only after the local side succeeds. A null on either
            // side leads to the exception below rather than a pair with a missing item.
            if (localItem != null && (publicItem = check.Invoke(model.PublicItem, publicEntries, publicModel)) != null)
            {
                return new PublicFolder.Interfaces.ItemPair(localItem, publicItem, model.ID);
            }
            throw new ArgumentNullException("Failed to create a pair");
        }
    }
}
