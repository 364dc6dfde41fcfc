namespace Intuit.Dalvevik.Wte.Service.Outline
{
    /// <summary>
    /// Translates legacy outline values and cleans the ids that maps and topic lists are known by.
    /// </summary>
    public static class OutlineReaderHelper
    {
        /// <summary>
        /// Translate the plain persistence names to the kEPPS_ names that are read after cleaning.
        /// </summary>
        public static PersistenceType Translate(PersistenceType persistence)
        {
            switch (persistence)
            {
                case PersistenceType.File:
                    return PersistenceType.kEPPS_File;
                case PersistenceType.Memory:
                    return PersistenceType.kEPPS_Memory;
                case PersistenceType.FileMemory:
                    return PersistenceType.kEPPS_FileMemory;
                default:
                    return persistence;
            }
        }

        /// <summary>
        /// Translate legacy (kEPDC_) diagnostic choices to the current ones.
        /// </summary>
        public static DiagnosticChoices Translate(DiagnosticChoices choice)
        {
            switch (choice)
            {
                case DiagnosticChoices.kEPDC_Never:
                    return DiagnosticChoices.Never;
                case DiagnosticChoices.kEPDC_Always:
                    return DiagnosticChoices.Always;
                default:
                    return choice;
            }
        }

        /// <summary>
        /// Get the bare id of an entry point map: no folder, no file extension.
        /// </summary>
        public static string CleanMapId(string mapId)
        {
            return BareName(mapId);
        }

        /// <summary>
        /// Get the bare name of a topic list: no folder, no file extension.
        /// </summary>
        public static string CleanTopicListName(string topicListName)
        {
            return BareName(topicListName);
        }

        private static string BareName(string name)
        {
            if (name == null)
            {
                return null;
            }

            name = name.Trim();
            name = name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }
    }
}
