/*
 * Entry point for syncing two folders given by their entry and store ids. The constructor sets the
 * global logger, resolves both folders, gives the right folder the left folder's retention policy,
 * loads saved pair metadata into the settings' context and creates a SyncManager. Sync, Cancel and
 * SetCancellationSource forward to that SyncManager, and its progress events are passed on to the
 * caller's callback.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.FolderProviders;
using LORVETRO.PublicFolder.Settings;
using LORVETRO.PublicFolder.Sync;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LORVETRO.Sync2.PublicFolderSync
{
    public class PublicFolderSyncManager
    {
        private readonly IFolder rightFolder;
        private readonly IFolder leftFolder;
        private readonly ISyncSettings syncSettings;
        private readonly Action<IProgressReporter> reporter;
        private readonly SyncManager syncManager;

        public PublicFolderSyncManager(
            string rightFolderEntryId,
            string rightStoreId,
            string leftFolderEntryId,
            string leftStoreId,
            ILogger logger,
            Action<IProgressReporter> progressReporter,
            Guid id,
            ISyncSettings settings
            )
        {
            GlobalLogger.Instance.Logger = logger;
            // Settings without a logger receive the one just made global; settings with their own
            // logger keep it.
            if (settings != null && settings.Logger == null)
                settings.Logger = GlobalLogger.Instance.Logger;

            reporter = progressReporter;

            // Null settings fall back to SyncSettings with an empty path, which selects the
            // default metadata folder. Its Logger is then the global logger set above.
            syncSettings = settings ?? new SyncSettings(string.Empty);
            // Each folder gets a fresh random guid and no profile name.
            rightFolder = RDOFolderByIdProvider.GetIFolderByEntryId(rightFolderEntryId, rightStoreId, Guid.NewGuid(), null);
            leftFolder = RDOFolderByIdProvider.GetIFolderByEntryId(leftFolderEntryId, leftStoreId, Guid.NewGuid(), null);
            if (leftFolder.MailRetentionPolicy != null)
                rightFolder.MailRetentionPolicy = leftFolder.MailRetentionPolicy;
            // Left is passed as the local folder and right as the public one, the same order given
            // to SyncManager below.
            syncSettings.Context.LoadContext(leftFolder, rightFolder);

            syncManager = new SyncManager(leftFolder, rightFolder, syncSettings, id);
            syncManager.OnProgressReport += SyncManager_OnProgressReport;
        }

        public void SetCancellationSource(CancellationTokenSource source)
        {
            syncManager.SetCancellationSource(source);
        }

        public async Task<IStats> Sync()
        {
            return await this.syncManager.Sync();
        }

        public void Cancel()
        {
            syncManager?.Cancel();
        }

        private void SyncManager_OnProgressReport(IProgressReporter progressArgs)
        {
            // With a null reporter, progress reports are dropped.
            reporter?.Invoke(progressArgs);
        }

        ~PublicFolderSyncManager()
        {
            if (syncManager != null)
                syncManager.OnProgressReport -= SyncManager_OnProgressReport;
        }
    }
}
