/*
 * Keeps an in-memory list of sync folders and stores each one as a serialized blob file, named by
 * its MetaID plus a fixed suffix, in a root directory. LoadContext() reads every such file at the
 * top level of the root, rebuilds each folder and adds it if no folder with the same MetaID is
 * already present. The overload handles a single folder pair. If that pair is already in memory,
 * it refreshes the pair's item states; otherwise it loads only that pair's file. SaveContext
 * writes every folder and then empties the list, so nothing is visible in SyncFolders again until
 * a load runs.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.Settings;
using LORVETRO.Sync2.PublicFolderSync.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LORVETRO.Sync2.PublicFolderSync
{
    public class Context : IContext
    {
        private readonly string rootPath;

        /// <summary>
        /// The suffix is used both to build each file name and as the search pattern "*.metadata",
        /// so saving and loading depend on the same value.
        /// </summary>
        private readonly string META_NAME = ".metadata";

        /// <summary>
        /// The load paths skip any folder whose MetaID is already listed, so loading never adds the
        /// same folder twice.
        /// </summary>
        private ContextList<ISyncFolder> syncFolders = new ContextList<ISyncFolder>();

        public Context(string rootPath)
        {
            this.rootPath = rootPath;
        }

        public ContextList<ISyncFolder> SyncFolders => syncFolders;

        public async Task SaveContext()
        {
            // Each save is waited on in turn, so every file is written before the list is cleared.
            SyncFolders.ForEach(x => SaveToFile(x).Wait());
           
            // Clearing drops the in-memory folders, so callers see an empty SyncFolders until a
            // LoadContext runs.
            SyncFolders.Clear();
        }

        public async Task LoadContext()
        {
            try
            {
                var allFiles = GetAllCurrentSaves(rootPath);

                allFiles.ForEach(x =>
                {
                    var existingFile = LoadFromFile(x);

                    if (existingFile != null)
                        if (!this.SyncFolders.Any(y => y.MetaID.Equals(existingFile.MetaID)))
                            this.SyncFolders.Add(existingFile);
                });
            }

            catch (Exception e)
            {
                // A failure on any file stops the loop, so later files are not read. Folders added
                // before the failure stay, and the error is only reported to the global logger
                // when one is set.
                GlobalLogger.Instance.Logger?.ReportError(e);
            }
        }

        public async Task LoadContext(IFolder localFolder, IFolder publicFolder)
        {
            // This guid is compared with MetaID below and is also searched for as a substring of
            // the saved file names.
            var guid = GuidFromFolders.NewGuid(localFolder, publicFolder);
            var allFiles = GetAllCurrentSaves(rootPath);
            // If no saved file name contains the guid, file is null. LoadFromFile then returns
            // null and nothing is added.
            var file = allFiles
                .FirstOrDefault(x => x.Contains(guid.ToString()));

            // For a pair already in memory, nothing is reread from disk. Instead, each item pair's
            // modification date or missing-state is refreshed from the folders' current items.
            if (this.SyncFolders.Any(y => y.MetaID.Equals(guid)))
            {
                var syncFolder = this.SyncFolders.FirstOrDefault(y => y.MetaID.Equals(guid));

                syncFolder.PairedItems.UpdatePairs(syncFolder.LocalFolder, syncFolder.PublicFolder);
            }
            else
            {

                var existingFile = LoadFromFile(file);

                if (existingFile != null)
                    if (!this.SyncFolders.Any(y => y.MetaID.Equals(existingFile.MetaID)))
                        this.SyncFolders.Add(existingFile);
            }
        }

        private async Task SaveToFile(ISyncFolder syncFolder)
        {
            // For a root of C:\data, the result is C:\data\<MetaID>.metadata, joined with a
            // literal backslash.
            var currentPath = $"{rootPath}\\{syncFolder.MetaID}{META_NAME}";
            var blobArray = Extensions.ToSyncFolderModel(syncFolder).ObjectToByteArray();

            // Creates the root on the first save and does nothing when it already exists.
            Directory.CreateDirectory(rootPath);
            File.WriteAllBytes(currentPath, blobArray);
        }

        private ISyncFolder LoadFromFile(string path)
        {
            // A path that doesn't exist, including the null passed by the overload when no file
            // matched, gives null instead of an exception.
            if (File.Exists(path))
            {
                var oldBlob = File.ReadAllBytes(path);
                var syncFolderModel = oldBlob.ByteArrayToObject<SyncFolderModel>();
                // Blocks until the rebuild finishes on the scheduler used by ToISyncFolderAsync.
                return syncFolderModel.ToISyncFolderAsync().Result;
            }
            return null;
        }

        private List<string> GetAllCurrentSaves(string path)
        {
            // A missing root directory is treated as having no saves rather than as an error.
            if (!Directory.Exists(path))
                return new List<string>();

            return Directory
                   .EnumerateFiles(path, $"*{META_NAME}", SearchOption.TopDirectoryOnly)
                   .ToList();
        }

        private async Task<ISyncFolder> ConsolidateISyncFolder(ISyncFolder instance, ISyncFolder candidate)
        {
            var consolidated = instance.PairedItems.Intersect(candidate.PairedItems).ToList();

            instance.PairedItems.Clear();
            instance.PairedItems.AddRange(consolidated);

            return instance;
        }
    }
}
