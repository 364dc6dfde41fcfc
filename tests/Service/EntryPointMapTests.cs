/*
 * Checks that an entry-point map read from XML with XmlSerializer and then cleaned exposes its
 * items, named-function parameter, persistence flags and result maps. It also checks that Clean
 * turns prefixed or legacy enum spellings into current values. ReadAndClean is the shared path:
 * deserialize the embedded XML, call Clean, then look entries up by ID. The static map-ID cleaner
 * and topic-list entries are covered too: Clean strips folders and the extension, and
 * ReplaceApplicationName fills the placeholder.
 */
using System.IO;
using System.Xml.Serialization;
using Intuit.Dalvevik.Wte.Service.Outline;
using Xunit;

namespace Tests.Service
{
    public class EntryPointMapTests
    {
        /// <summary>
        /// The map has seven children: one NamedFunction, one Action, one Dialog, one Diagnostic
        /// and three Interviews. The Interviews differ only in how their topic scope is spelled:
        /// prefixed, bare, or the prefixed Transitory value.
        /// </summary>
        private const string MapXml = @"<EntryPointMap name='Income' xmlns='intuit:tax:entrypoints'>
  <NamedFunction name='Start'><Parameter>maps\Income.xml</Parameter></NamedFunction>
  <Action ID='Import'><Persistence>Memory</Persistence>
    <ResultMaps>
      <MapEntryPoint ResultCode='kEPRC_True'><TargetEntryPoint EntryPointMapID='maps/W2.xml'>W2</TargetEntryPoint></MapEntryPoint>
      <MapResultCode ResultCode='kEPRC_False' />
    </ResultMaps>
  </Action>
  <Dialog ID='W2'><Persistence>kEPPS_FileMemory</Persistence><DialogSize>kEPDS_ExtrySmall</DialogSize></Dialog>
  <Diagnostic ID='Check'><DiagnosticIndex>kEPDC_Always</DiagnosticIndex></Diagnostic>
  <Interview ID='Scoped'><InterviewType>Standard</InterviewType><InterviewTopicScope>kEPTS_Always</InterviewTopicScope><ImportResult>None</ImportResult><UpgradeResult>None</UpgradeResult></Interview>
  <Interview ID='Current'><InterviewType>Standard</InterviewType><InterviewTopicScope>Always</InterviewTopicScope><ImportResult>None</ImportResult><UpgradeResult>None</UpgradeResult></Interview>
  <Interview ID='Legacy'><InterviewType>Standard</InterviewType><InterviewTopicScope>kEPTS_Transitory</InterviewTopicScope><ImportResult>None</ImportResult><UpgradeResult>None</UpgradeResult></Interview>
</EntryPointMap>";

        /// <summary>
        /// Deserializes the constant and cleans it before returning, because every assertion
        /// expects the cleaned values.
        /// </summary>
        internal static EntryPointMap ReadAndClean()
        {
            // The cast depends on the root element and its namespace matching what EntryPointMap
            // is declared to read.
            var map = (EntryPointMap)new XmlSerializer(typeof(EntryPointMap)).Deserialize(new StringReader(MapXml));
            map.Clean();
            return map;
        }

        [Fact]
        public void MapIsReadCleanedAndSearched()
        {
            EntryPointMap map = ReadAndClean();

            // Six, not seven: the NamedFunction is read into its own property rather than into
            // Items.
            Assert.Equal(6, map.Items.Length);
            // The parameter was written as maps\Income.xml, so Clean reduces named-function
            // parameters to the bare map name.
            Assert.Equal("Income", map.NamedFunction.Parameter[0]);
            EntryPoint import = map.Find("Import");
            Assert.IsType<ActionEntryPoint>(import);
            // A Persistence of "Memory" sets only the memory flag.
            Assert.True(import.MemoryPersistence);
            Assert.False(import.FilePersistence);
            var target = (EntryPointResultMap)import.ResultMaps.Find("kEPRC_True");
            // The target's EntryPointMapID was maps/W2.xml in the XML and is cleaned like other
            // map IDs.
            Assert.Equal("W2", target.TargetEntryPoint.EntryPointMapID);
            Assert.IsType<ResultCodeMap>(import.ResultMaps.Find("kEPRC_False"));
            // An unknown result code gives null, just as map.Find gives null for an unknown ID
            // below.
            Assert.Null(import.ResultMaps.Find("kEPRC_Other"));
            Assert.Null(map.Find("Missing"));
        }

        [Fact]
        public void CleanTranslatesLegacyValues()
        {
            EntryPointMap map = ReadAndClean();

            var dialog = (DialogEntryPoint)map.Find("W2");
            // The dialog-size spelling in the XML is expected to come out of Clean as ExtraSmall.
            Assert.Equal(DialogSizes.ExtraSmall, dialog.DialogSize);
            // kEPPS_FileMemory sets both persistence flags.
            Assert.True(dialog.FilePersistence && dialog.MemoryPersistence);
            Assert.Equal(DiagnosticChoices.Always, ((DiagnosticEntryPoint)map.Find("Check")).DiagnosticIndex);
            // The Diagnostic entry has no Persistence element, so both flags stay false.
            Assert.False(map.Find("Check").FilePersistence || map.Find("Check").MemoryPersistence);
            // The prefixed kEPTS_Always and the bare Always must both end as Always, and
            // kEPTS_Transitory as Transitory.
            Assert.Equal(InterviewScope.Always, ((InterviewEntryPoint)map.Find("Scoped")).InterviewTopicScope);
            Assert.Equal(InterviewScope.Always, ((InterviewEntryPoint)map.Find("Current")).InterviewTopicScope);
            Assert.Equal(InterviewScope.Transitory, ((InterviewEntryPoint)map.Find("Legacy")).InterviewTopicScope);

            // A second Clean on an already cleaned map must leave every value as it was.
            map.Clean();
            Assert.Equal(InterviewScope.Always, ((InterviewEntryPoint)map.Find("Scoped")).InterviewTopicScope);
            Assert.True(map.Find("Import").MemoryPersistence);
        }

        /// <summary>
        /// CleanMapId drops the folder with either separator and only the last extension, so
        /// W2.map.xml becomes W2.map. A bare name passes through and null stays null.
        /// </summary>
        [Theory]
        [InlineData(@"maps\Income.xml", "Income")]
        [InlineData("maps/sub/W2.map.xml", "W2.map")]
        [InlineData("Plain", "Plain")]
        [InlineData(null, null)]
        public void MapIdsAreCleanedToTheirBareName(string raw, string clean)
        {
            Assert.Equal(clean, OutlineReaderHelper.CleanMapId(raw));
        }

        [Fact]
        public void TopicListEntriesAreCleaned()
        {
            // The #APPSHORTNAME# placeholder is replaced with the text passed to
            // ReplaceApplicationName.
            var topic = new EZStepTopic { EntryPointMapID = @"lists\Income.xml", Description = "Welcome to #APPSHORTNAME#" };
            topic.Clean();
            topic.ReplaceApplicationName("the product");
            Assert.Equal("Income", topic.EntryPointMapID);
            Assert.Equal("Welcome to the product", topic.Description);

            var nested = new StateTopic { NestedTopicListID = "lists/States.xml" };
            nested.Clean();
            Assert.Equal("States", nested.NestedTopicListID);
            // A topic without a nested list ID keeps null after Clean instead of failing.
            var empty = new CityTopic();
            empty.Clean();
            Assert.Null(empty.NestedTopicListID);
        }
    }
}
