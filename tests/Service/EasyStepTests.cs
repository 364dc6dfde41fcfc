/*
 * Checks the EasyStep outline types: that status and history objects survive an XmlSerializer
 * round trip, how the current formset follows federal or state ids, that a new location and step
 * result start empty, and that history items compare by map and entry only. RoundTrip writes an
 * object to a string and reads it back, so only what the serializer writes survives.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Intuit.Dalvevik.Wte.Service.Outline;
using Xunit;

namespace Tests.Service
{
    public class EasyStepTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var text = new StringWriter();
            serializer.Serialize(text, value);
            // Returns a new object; anything the serializer does not write comes back with its
            // default.
            return (T)serializer.Deserialize(new StringReader(text.ToString()));
        }

        [Fact]
        public void StatusRoundTripsAndFindsFormsets()
        {
            var status = new EZStepStatus(true) { FederalStatus = new FederalFormsetStatus("Map", "Entry", "Fed") };
            status.StateStatusList.Add(new StateFormsetStatus("Map", "Entry", "CA"));
            status.SetRunningEasyStep(false, "CA");
            status.SetCurrentFormsetId("CA", false);
            status.StateStatus[0].UpdateLocation("Map2", "Entry2");

            status = RoundTrip(status);

            Assert.Equal("CA", status.LastFormsetId);
            // After SetRunningEasyStep(false, "CA"), CA reads false, while Fed and NY, an id with
            // no state entry at all, read true.
            Assert.False(status.WasRunningEasyStep("CA"));
            Assert.True(status.WasRunningEasyStep("Fed"));
            Assert.True(status.WasRunningEasyStep("NY"));
            // The location set by UpdateLocation survives the round trip.
            Assert.Equal("Map2", status.FindState("CA").CurrentLocation.MapId);
            Assert.Null(status.FindState("NY"));
            // PrintChoice was never set and comes back Unknown.
            Assert.Equal(FederalPrintChoices.Unknown, status.FederalStatus.PrintChoice);
        }

        [Fact]
        public void CurrentFormsetFollowsTheFederalOrStateBranch()
        {
            var status = new EZStepStatus();
            Assert.Null(status.LastFormsetId);
            status.SetCurrentFormsetId("Fed", true);
            status.SetCurrentFormsetId("CA", false);
            Assert.Equal(FormsetTypes.State, status.CurrentFormset.CurrentType);
            Assert.Equal("CA", status.LastFormsetId);
            // A federal id after a state one moves LastFormsetId but leaves CurrentFormset.State
            // at CA.
            status.SetCurrentFormsetId("Fed2", true);
            Assert.Equal("Fed2", status.LastFormsetId);
            Assert.Equal("CA", status.CurrentFormset.State);
        }

        [Fact]
        public void LocationsAndStepResultsStartEmpty()
        {
            var result = new GenericStepResult();
            Assert.True(result.GenericLocation.IsEmpty());
            Assert.True(result.Resume);
            // A location with a map id but an empty entry id is not empty.
            Assert.False(new EZStepLocation("Map", "").IsEmpty());
        }

        [Fact]
        public void HistoryRoundTripsWithItsPersistence()
        {
            var history = new HistoryList();
            history.HistoryItemsList.Add(new HistoryItem(new EZStepLocation("Map", "Entry"), PersistenceType.kEPPS_Memory, "Fed", 3));
            history.HistoryItemsList.Add(new HistoryItem());

            // Only the first item is checked after the round trip.
            HistoryItem item = RoundTrip(history).HistoryItems[0];

            Assert.Equal(new[] { "Map", "Entry", "Fed" }, new[] { item.MapId, item.EntryId, item.FormsetId });
            Assert.Equal(3, item.dialogCount);
            // Memory persistence and the dialog count of 3 were set, but after the round trip the
            // item reports file persistence, while the original still reports memory.
            Assert.True(item.HasFilePersistence);
            Assert.False(item.HasMemoryPersistence);
            Assert.True(history.HistoryItems[0].HasMemoryPersistence);
            Assert.False(history.HistoryItems[0].HasFilePersistence);
        }

        [Fact]
        public void HistoryItemsAreEqualByMapAndEntry()
        {
            var a = new HistoryItem(new EZStepLocation("Map", "Entry"), PersistenceType.File, "Fed");
            var b = new HistoryItem(new EZStepLocation("Map", "Entry"), PersistenceType.Memory, "CA", 4);

            // Persistence, formset and dialog count differ, yet the items are equal and hash
            // alike, which is what lets the HashSet holding a find b.
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new HistoryItem(new EZStepLocation("Map", "Other"), PersistenceType.File, "Fed"));
            // A default item equals one with empty ids and a null formset; empty ids hash to 0.
            Assert.Equal(new HistoryItem(), new HistoryItem(new EZStepLocation("", ""), PersistenceType.File, null));
            Assert.False(a.Equals(null));
            Assert.Equal(0, new HistoryItem { MapId = "", EntryId = "" }.GetHashCode());
            Assert.Contains(b, new HashSet<HistoryItem> { a });
        }
    }
}
