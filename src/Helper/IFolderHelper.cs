/*
 * Wraps RDOFolderByIdProvider.GetIFolderByEntryId lookups by entry ID and store ID in variants
 * that differ in how failure reaches the caller: thrown, reported through an out exception,
 * dropped in favour of null, or reduced to a bool. Each lookup passes a freshly generated Guid.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider.FolderProviders;
using System;
using System.Threading.Tasks;


namespace LORVETRO.Sync2.PublicFolderSync.Helper
{
	public static class IFolderHelper
	{
		/// <summary>
		/// Looks the folder up synchronously with the given profile name, then hands back the
		/// folder's own UserRestrictions task rather than awaiting it.
		/// </summary>
		public static Task<IUserRestrictions> GetUserResrtictionsOnFolder(string folderEntryId, string storeId, string profileName)
		{

			var folder = RDOFolderByIdProvider.GetIFolderByEntryId(folderEntryId, storeId, Guid.NewGuid(), profileName);
			return folder.UserRestrictions;

		}

		/// <summary>
		/// The lookup is queued on the factory exposed by RDOLoader.STATaskSheduler, so it runs on
		/// that scheduler instead of the caller's thread, with a null profile name.
		/// </summary>
		public static async Task<IFolder> GetFolderFromId(string entryId, string storeId)
		{

			return await RDOLoader.STATaskSheduler.Factory.StartNew(() =>
			{
				return RDOFolderByIdProvider.GetIFolderByEntryId(entryId, storeId, Guid.NewGuid(), null);
			});

		}

		public static bool IsFolderExisting(string entryId, string storeId, out Exception ex)
		{
			ex = null;
			try
			{
				var folder = RDOFolderByIdProvider.GetIFolderByEntryId(entryId, storeId, Guid.NewGuid(), null);
				
				// True only when the lookup neither throws nor returns null.
				return folder != null;
			}
			catch (Exception e)
			{
				ex = e;
				return false;
			}
		
		}

		public static IFolder TryGetFolderById(string entryId, string storeId, out Exception ex)
		{
			IFolder folder = null;
			ex = null;
			try
			{
				folder = RDOFolderByIdProvider.GetIFolderByEntryId(entryId, storeId, Guid.NewGuid(), null);
			}
			catch (Exception e)
			{
				ex = e;
			}

			return folder;
		}
		/// <summary>
		/// Any exception is caught and dropped, so null comes back both when the lookup fails and
		/// when it finds nothing.
		/// </summary>
		public static IFolder GetFolderById(string entryId, string storeId)
		{
			IFolder folder = null;
			try
			{
				folder = RDOFolderByIdProvider.GetIFolderByEntryId(entryId, storeId, Guid.NewGuid(), null);
			}
			catch
			{
			}

			return folder;
		}
	}
}
