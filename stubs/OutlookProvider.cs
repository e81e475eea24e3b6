// Stand-in for the mail-store layer of LORVETRO.PublicFolder, which cannot be had. The store is a
// directory on disk: a store id is its path, a folder's entry id the path of a sub-directory inside
// it, and each file in that sub-directory an item, whose entry id is the file's full path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LORVETRO.PublicFolder.enums;
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider.Helpers;
using LORVETRO.PublicFolder.OutlookProvider.Items;

namespace LORVETRO.PublicFolder.OutlookProvider
{
    /// <summary>A folder of the store: a sub-directory.</summary>
    public class StoreFolder : IFolder, IUserRestrictions
    {
        public StoreFolder(string entryId, string storeId, Guid metaId, string profileName)
        {
            FullPath = Path.GetFullPath(Path.Combine(storeId, entryId));
            PrimaryId = entryId;
            SecondaryId = storeId;
            MetaID = metaId;
            ProfileName = profileName;
            Name = Path.GetFileName(FullPath);
        }

        public string FullPath { get; }
        public Guid MetaID { get; }
        public string PrimaryId { get; }
        public string SecondaryId { get; }
        public string Name { get; }
        public string ProfileName { get; }
        public TimeSpan? MailRetentionPolicy { get; set; }
        public bool CanWrite => !new DirectoryInfo(FullPath).Attributes.HasFlag(FileAttributes.ReadOnly);
        public Task<IUserRestrictions> UserRestrictions => Task.FromResult<IUserRestrictions>(this);

        /// <summary>Lists the files now, on the calling thread, as a finished task.</summary>
        public Task<List<IItem>> PartialItems => Task.FromResult(Directory.EnumerateFiles(FullPath)
            .Where(x => MailRetentionPolicy == null || File.GetLastWriteTime(x) >= DateTime.Now - MailRetentionPolicy)
            .Select(x => ItemFactory.CreateItemsFromRDOMail(x.GetRdoItemByEntryId(), this))
            .ToList());
    }

    /// <summary>A message of the store: one file; Subject is its name without extension, Body its text.</summary>
    public class StoreMessage
    {
        public StoreMessage(string entryId)
        {
            EntryID = entryId;
        }

        public string EntryID { get; }
        public string Subject => Path.GetFileNameWithoutExtension(EntryID);
        public string Body => File.ReadAllText(EntryID);

        public void CopyTo(string entryId) => File.Copy(EntryID, entryId, true);

        public void Delete() => File.Delete(EntryID);
    }
}

namespace LORVETRO.PublicFolder.OutlookProvider.FolderProviders
{
    public static class RDOFolderByIdProvider
    {
        public static IFolder GetIFolderByEntryId(string entryId, string storeId, Guid metaId, string profileName)
        {
            var folder = new StoreFolder(entryId, storeId, metaId, profileName);
            if (!Directory.Exists(folder.FullPath))
                throw new DirectoryNotFoundException($"Folder '{entryId}' not found in store '{storeId}'.");
            return folder;
        }
    }

    /// <summary>The store on disk needs no STA thread: the factory runs on the default scheduler.</summary>
    public class RDOLoader
    {
        public static RDOLoader STATaskSheduler { get; } = new RDOLoader();

        public TaskFactory Factory { get; } = new TaskFactory(TaskScheduler.Default);
    }
}

namespace LORVETRO.PublicFolder.OutlookProvider.Helpers
{
    public static class GuidFromFolders
    {
        /// <summary>The same Guid for the same folder pair in every run, from entry and store ids.</summary>
        public static Guid NewGuid(IFolder localFolder, IFolder publicFolder)
        {
            var key = string.Join("|", localFolder.PrimaryId, localFolder.SecondaryId, publicFolder.PrimaryId, publicFolder.SecondaryId);
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key)));
        }
    }

    public static class RdoHelpers
    {
        public static byte[] ObjectToByteArray(this object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T ByteArrayToObject<T>(this byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
                return (T)new BinaryFormatter().Deserialize(stream);
        }

        public static StoreMessage GetRdoItemByEntryId(this string entryId) => File.Exists(entryId) ? new StoreMessage(entryId) : null;

        public static IEnumerable<PropertyInfo> GetFilteredProperties(this Type type, List<string> names) =>
            type.GetProperties().Where(x => names != null && names.Contains(x.Name));

        public static IEnumerable<string> GetItemPropertyNames(this Type type) => type.GetProperties().Select(x => x.Name);

        public static Type GetFolderMessageType(this FolderType folderType) => typeof(StoreMessage);
    }
}

namespace LORVETRO.PublicFolder.OutlookProvider.Items
{
    public enum VirtualType { Listed, NotExist }

    public static class ItemFactory
    {
        public static IItem CreateItemsFromRDOMail(StoreMessage message, IFolder folder) => message == null ? null :
            new VirtualItem(message.EntryID, Path.GetFileName(message.EntryID), message.Subject,
                Path.GetExtension(message.EntryID), File.GetLastWriteTime(message.EntryID), folder);
    }

    /// <summary>An item known by its ids, with its name, type and date where it was listed.</summary>
    public class VirtualItem : IItem
    {
        public VirtualItem(string primaryId, string secondaryId, IFolder parent)
        {
            PrimaryID = primaryId;
            SecondaryID = secondaryId;
            Parent = parent;
            VirtualType = VirtualType.NotExist;
        }

        public VirtualItem(string primaryId, string secondaryId, string name, string itemType, DateTime dateModified, IFolder parent)
            : this(primaryId, secondaryId, parent)
        {
            Name = name;
            ItemType = itemType;
            DateModified = dateModified;
            VirtualType = VirtualType.Listed;
        }

        public string PrimaryID { get; }
        public string SecondaryID { get; }
        public string Name { get; }
        public string ItemType { get; }
        public IFolder Parent { get; }
        public DateTime DateModified { get; set; }
        public VirtualType VirtualType { get; set; }
    }
}
