// Stand-in for the interfaces of LORVETRO.PublicFolder, which cannot be had: only the members that
// LORVETRO.Sync2.PublicFolderSync calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using LORVETRO.PublicFolder.enums;

namespace LORVETRO.PublicFolder.Interfaces
{
    public class ContextList<T> : List<T>
    {
    }

    public interface IContext
    {
        ContextList<ISyncFolder> SyncFolders { get; }
        Task SaveContext();
        Task LoadContext();
        Task LoadContext(IFolder localFolder, IFolder publicFolder);
    }

    public interface ISyncFolder
    {
        Guid MetaID { get; }
        IFolder LocalFolder { get; }
        IFolder PublicFolder { get; }
        List<ItemPair> PairedItems { get; }
        DateTime LastSync { get; set; }
    }

    public interface IFolderBase
    {
        string PrimaryId { get; }
        string SecondaryId { get; }
        string Name { get; }
        string ProfileName { get; }
    }

    public interface IFolder : IFolderBase
    {
        Guid MetaID { get; }
        Task<List<IItem>> PartialItems { get; }
        /// <summary>Items last modified longer ago than this are not listed; null lists all.</summary>
        TimeSpan? MailRetentionPolicy { get; set; }
        Task<IUserRestrictions> UserRestrictions { get; }
    }

    public interface IItemBase
    {
        string PrimaryID { get; }
        string SecondaryID { get; }
        string Name { get; }
        string ItemType { get; }
    }

    public interface IItem : IItemBase
    {
        DateTime DateModified { get; }
    }

    /// <summary>Item1 is the local item, Item2 the public one.</summary>
    public class ItemPair
    {
        public ItemPair(IItem localItem, IItem publicItem, Guid metaId)
        {
            Item1 = localItem;
            Item2 = publicItem;
            MetaID = metaId;
        }

        public ItemPair(IItem localItem, IItem publicItem) : this(localItem, publicItem, Guid.NewGuid())
        {
        }

        public IItem Item1 { get; }
        public IItem Item2 { get; }
        public Guid MetaID { get; }
    }

    public interface ISyncSettings
    {
        SyncDirection SyncDirection { get; }
        IContext Context { get; }
        ILogger Logger { get; set; }
        List<PropertyInfo> GetProperties(Type type);
    }

    public interface ILogger
    {
        void ReportError(Exception exception);
    }

    public interface IProgressReporter
    {
        Guid Id { get; }
        int Done { get; }
        int Total { get; }
    }

    public interface IStats
    {
        int Created { get; }
        int Updated { get; }
        int Deleted { get; }
    }

    public interface IUserRestrictions
    {
        bool CanWrite { get; }
    }

    public interface IFilterOption
    {
    }
}
