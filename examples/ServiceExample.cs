/*
 * Deserializes an EntryPointMap from XML, taken from the first argument or from EntryPointMap.xml
 * beside the executable. It cleans the map and prints each entry point with its persistence
 * settings and type-specific details. It then looks entries up by id, follows one result map to
 * its target, and round-trips EZStepStatus and HistoryList through XmlSerializer. It ends by
 * printing the transfer report's name helpers and the current and last year folder constants.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Intuit.Dalvevik.Wte.Common;
using Intuit.Dalvevik.Wte.Service.Outline;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;

namespace Examples
{
    /// <summary>Reads and cleans an entry-point map, round-trips EasyStep state, prints a transfer report and the year folders.</summary>
    public static class ServiceExample
    {
        public static void Run(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EntryPointMap.xml");
            EntryPointMap map;
            using (var reader = File.OpenRead(file))
            {
                map = (EntryPointMap)new XmlSerializer(typeof(EntryPointMap)).Deserialize(reader);
            }
            // Clean runs before anything reads the map, so the listing and the lookups all see the
            // cleaned items.
            map.Clean();
            Console.WriteLine("Map '{0}' from {1}, named function {2}({3})", map.name, file, map.NamedFunction.name, string.Join(", ", map.NamedFunction.Parameter));
            foreach (EntryPoint entry in map.Items)
            {
                // The kind column is the type name with "EntryPoint" removed, padded to 10
                // characters; for example, DialogEntryPoint prints as Dialog.
                Console.WriteLine("  {0,-10} {1,-16} persistence {2,-16} file={3} memory={4}{5}", entry.GetType().Name.Replace("EntryPoint", ""),
                    entry.ID, entry.Persistence, entry.FilePersistence, entry.MemoryPersistence, Details(entry));
            }
            foreach (string id in new[] { "W2Summary", "NoSuchEntry" })
            {
                EntryPoint found = map.Find(id);
                // Find returns null for an id that is not in the map, which takes the "not in the
                // map" branch.
                Console.WriteLine(found != null ? "Find({0}): {1}" : "Find({0}): not in the map", id, found == null ? null : found.GetType().Name);
            }
            // Nothing here is checked for null. The map must hold RunW2Import with a kEPRC_True
            // result map of type EntryPointResultMap, or this line throws.
            ResultMap result = map.Find("RunW2Import").ResultMaps.Find("kEPRC_True");
            Console.WriteLine("RunW2Import result kEPRC_True -> {0}", ((EntryPointResultMap)result).TargetEntryPoint.EntryPointMapID);

            var status = new EZStepStatus(true) { FederalStatus = new FederalFormsetStatus("Income", "W2Summary", "Federal") };
            status.SetCurrentFormsetId("Federal", true);
            status.SetRunningEasyStep(false, "Federal");
            // The printed values come from the deserialized copy, so state that XmlSerializer does
            // not write, such as non-public members, is not shown.
            status = RoundTrip(status);
            Console.WriteLine("EasyStep status: last formset {0}, running EasyStep {1}", status.LastFormsetId, status.WasRunningEasyStep("Federal"));

            var history = new HistoryList();
            history.HistoryItemsList.Add(new HistoryItem(new EZStepLocation("Income", "W2Summary"), PersistenceType.kEPPS_File, "Federal", 2));
            history = RoundTrip(history);
            foreach (HistoryItem item in history.HistoryItems)
            {
                Console.WriteLine("History: {0}/{1} formset {2}, {3} dialogs", item.MapId, item.EntryId, item.FormsetId, item.dialogCount);
            }

            var report = new TransferReportData { TaxPayerFirstName = "John", TaxPayerMiddleInitial = "Q", TaxPayerLastName = "Public", SpouseFirstName = "Ann", SpouseLastName = "Lee" };
            Console.WriteLine("Transfer report: taxpayer '{0}', spouse '{1}' (has spouse name: {2}, empty: {3})",
                report.TaxPayerFullName(), report.SpouseFullName(), report.HasSpouseName(), report.IsEmpty());
            Console.WriteLine("Year folders: this year {0}, last year {1}", TaxYearConst.CyAppDataDir, TaxYearConst.LyAppDataDir);
        }

        private static string Details(EntryPoint entry)
        {
            // Only dialog, diagnostic and interview entries get details; any other entry adds an
            // empty string.
            if (entry is DialogEntryPoint dialog) return string.Format(", size {0}, topic {1}/{2}", dialog.DialogSize, dialog.TopicReference.EntryPointMapID, dialog.TopicReference.Value);
            if (entry is DiagnosticEntryPoint diagnostic) return ", diagnostic " + diagnostic.DiagnosticIndex;
            if (entry is InterviewEntryPoint interview) return ", scope " + interview.InterviewTopicScope;
            return "";
        }

        /// <summary>
        /// Serializes to an in-memory string and reads it back with the same serializer, which
        /// yields a new object holding only what the XML kept. As XmlSerializer requires, T must
        /// have a public parameterless constructor.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var text = new StringWriter();
            serializer.Serialize(text, value);
            return (T)serializer.Deserialize(new StringReader(text.ToString()));
        }
    }
}
