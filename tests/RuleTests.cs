/*
 * Tests the rules of the sync settings and models. They cover which compare list a folder type
 * code selects, that item pair and folder pair models compare by primary ids alone, and how the
 * list and distinct extensions treat empty and duplicate input. They also check how ExututingModel
 * turns a stored pair back into an ItemPair, or throws when one side cannot be resolved.
 */
using LORVETRO.PublicFolder.Interfaces;
using LORVETRO.PublicFolder.OutlookProvider;
using LORVETRO.PublicFolder.OutlookProvider.Items;
using LORVETRO.PublicFolder.Settings;
using LORVETRO.PublicFolder.Sync;
using LORVETRO.Sync2.PublicFolderSync;
using LORVETRO.Sync2.PublicFolderSync.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        [Fact]
        public void SetDefaultPropsPicksTheListOfTheCodeAndMailOutsideOneToSix()
        {
            var settings = new SyncSettings("meta");

            // Codes 1 and 6 select the contact and note lists, and 9 falls back to the mail list;
            // Assert.Same requires the very list instance, not just equal contents.
            settings.SetDefaultProps(1);
            Assert.Same(DefaultCompareProperties.ContactProperties, settings.CompareProperties);
            settings.SetDefaultProps(6);
            Assert.Same(DefaultCompareProperties.NoteProperties, settings.CompareProperties);
            settings.SetDefaultProps(9);
            Assert.Same(DefaultCompareProperties.MailProperties, settings.CompareProperties);
        }

        private static ItemModel Item(string primaryId) => new ItemModel { PrimaryID = primaryId };

        private static FolderModel FolderModel(string primaryId) => new FolderModel { PrimaryId = primaryId };

        private static SyncFolder FolderPair(string localId, string publicId) => new SyncFolder(Guid.NewGuid(),
            new StoreFolder(localId, "store", Guid.NewGuid(), null), new StoreFolder(publicId, "store", Guid.NewGuid(), null), new List<ItemPair>(), DateTime.Now);

        [Fact]
        public void ModelsEqualByPrimaryIdsOnly()
        {
            var pair = new ItemPairModel { ID = Guid.NewGuid(), LocalItem = Item("l"), PublicItem = Item("p") };

            // The two models have different IDs yet are equal, so ID takes no part in equality;
            // changing only the public item's id from "p" to "x" breaks it.
            Assert.True(pair.Equals(new ItemPairModel { ID = Guid.NewGuid(), LocalItem = Item("l"), PublicItem = Item("p") }));
            Assert.False(pair.Equals(new ItemPairModel { LocalItem = Item("l"), PublicItem = Item("x") }));

            // FolderPair gives every folder and pair a new Guid, so the expected equality with a
            // fresh pair holding the same ids "l" and "p" can only rest on the folder ids.
            var model = FolderPair("l", "p").ToSyncFolderModel();

            Assert.True(model.Equals(FolderPair("l", "p")));
            Assert.True(model.Equals(FolderPair("l", "p").ToSyncFolderModel()));
            // Changing either side's folder id must break equality, against both a SyncFolder and
            // its model.
            foreach (var other in new[] { FolderPair("l", "x"), FolderPair("x", "p") })
            {
                Assert.False(model.Equals(other));
                Assert.False(model.Equals(other.ToSyncFolderModel()));
            }
        }

        [Fact]
        public void ExtensionsRules()
        {
            // An empty list is expected to convert to null rather than to an empty list.
            Assert.Null(new List<ISyncFolder>().ToSyncFolderModelList());
            // DistinctBy keeps the first element of each key in order: (1,"a") and (2,"b") stay,
            // and (1,"c") is dropped as a second key 1.
            Assert.Equal(new[] { "a", "b" }, new[] { Tuple.Create(1, "a"), Tuple.Create(2, "b"), Tuple.Create(1, "c") }.DistinctBy(x => x.Item1).Select(x => x.Item2));
        }

        [Fact]
        public void ExututingModelBuildsAPairOrThrows()
        {
            var model = new ItemPairModel { ID = Guid.NewGuid(), LocalItem = Item("l"), PublicItem = Item("p") };
            // Stands in for item lookup: it returns a VirtualItem only when the entries hold the
            // item's primary id, otherwise null.
            Func<ItemModel, List<Tuple<string, DateTime>>, FolderModel, IItem> resolve =
                (item, entries, folder) => entries.Any(x => x.Item1 == item.PrimaryID) ? new VirtualItem(item.PrimaryID, item.PrimaryID, null) : null;
            var entriesOf = new List<Tuple<string, DateTime>> { Tuple.Create("l", DateTime.Now), Tuple.Create("p", DateTime.Now) };

            // Both entry lists hold "l" and "p", so both sides resolve, and the built pair keeps
            // the model's ID as its MetaID.
            var pair = (ItemPair)new ExututingModel(model, entriesOf, entriesOf, FolderModel("l"), FolderModel("p"), resolve).ExecutionFunc();

            Assert.Equal(new[] { "l", "p" }, new[] { pair.Item1.PrimaryID, pair.Item2.PrimaryID });
            Assert.Equal(model.ID, pair.MetaID);
            // With an empty public entry list the public item resolves to null, and ExecutionFunc
            // is expected to throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new ExututingModel(model, entriesOf, new List<Tuple<string, DateTime>>(), FolderModel("l"), FolderModel("p"), resolve).ExecutionFunc());
        }
    }
}
