/*
 * Checks that both folder entry ids exist in the store directory, then builds sync settings from
 * the metadata directory and an optional folder type code. It runs one sync of the pair to
 * completion, printing a progress line per report and then the created, updated and deleted
 * counts. Exit code 1 means bad usage or a missing folder; 0 means the sync finished.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.Sync2.PublicFolderSync;
using LORVETRO.Sync2.PublicFolderSync.Helper;
using System;

namespace Sync
{
    /// <summary>
    /// Syncs one folder pair of a store: STORE_DIR LOCAL_ENTRY_ID PUBLIC_ENTRY_ID METADATA_DIR [FOLDER_TYPE_CODE].
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // The first four arguments are required and the fifth is optional; with fewer than
            // four, only the usage line is printed.
            if (args.Length < 4)
            {
                Console.WriteLine("usage: Sync.exe STORE_DIR LOCAL_ENTRY_ID PUBLIC_ENTRY_ID METADATA_DIR [FOLDER_TYPE_CODE]");
                return 1;
            }

            var store = args[0];
            // The local id (args[1]) and the public id (args[2]) are both looked up in the same
            // store, and the first missing one stops the run with its exception message.
            foreach (var entryId in new[] { args[1], args[2] })
            {
                if (!IFolderHelper.IsFolderExisting(entryId, store, out var ex))
                {
                    Console.WriteLine(ex.Message);
                    return 1;
                }
            }

            var settings = new SyncSettings(args[3]);
            // With no fifth argument the code 4 is used, the same value the store tests pass; a
            // non-numeric code makes int.Parse throw a FormatException.
            settings.SetDefaultProps(args.Length > 4 ? int.Parse(args[4]) : 4);

            // The public id comes first and the local id third, each paired with the same store
            // path; the callback prints each progress report as "id: done/total".
            var manager = new PublicFolderSyncManager(args[2], store, args[1], store, new ConsoleLogger(),
                x => Console.WriteLine($"{x.Id}: {x.Done}/{x.Total}"), Guid.NewGuid(), settings);
            // Result blocks until the sync task completes, and a failure inside it surfaces here
            // wrapped in an AggregateException.
            var stats = manager.Sync().Result;
            Console.WriteLine($"created {stats.Created}, updated {stats.Updated}, deleted {stats.Deleted}");
            return 0;
        }

        /// <summary>
        /// Errors go to standard error, so they stay apart from the progress and count lines on
        /// standard output.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void ReportError(Exception exception) => Console.Error.WriteLine(exception);
        }
    }
}
