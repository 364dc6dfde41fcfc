/*
 * Maps form-set identifiers (FSIDs) to eDelivery component names and display names, and maps
 * component names back to FSIDs and display names, using static dictionaries filled from
 * hard-coded tables. Each dictionary is built lazily the first time a public member needs it.
 * BuildDeliveryMap fills the FSID-to-component table, BuildDisplayNameMap fills the
 * FSID-to-display-name table, and BuildComponentMap joins those two on the FSID to make a
 * component-to-display-name table. Lookups by FSID try the exact key first and then retry with
 * "2016" rewritten to "2017"; the reverse lookup from component name to FSID scans the FSID table.
 * Nothing in this class resets the static fields, so once a table is built it is reused by every
 * later call.
 */
using System;
using System.Collections.Generic;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// Mapping of eDelivery Reference information to eStore
    /// </summary>
    public class eStoreMapping
    {
        /// <summary>
        /// Mapping of FSID to eDelivery Component Name
        /// </summary>
        private static Dictionary<string, string> eDeliveryMap;

        /// <summary>
        /// Mapping of FSID to Display Name
        /// </summary>
        private static Dictionary<string, string> eDeliveryDisplayNameMap;

        /// <summary>
        /// Mapping of eDelivery Component Name to Display Name
        /// </summary>
        private static Dictionary<string, string> eDeliveryComponentMap;

        #region Properties

        /// <summary>
        /// Gets array of FSIDs
        /// </summary>
        public static IEnumerable<string> FormSets
        {
            // Builds the map on first use, as the lookups do.
            get { BuildDeliveryMap(); return eDeliveryMap.Keys; }
        }

        #endregion


        /// <summary>
        /// Get the component name for the given form id
        /// </summary>
        /// <param name="fsid">Form id to convert to component name</param>
        /// <param name="componentName">Component Name from form id/returns empty string if no component name.</param>
        /// <returns>True if able to map to a component name, otherwise false</returns>
        public static bool TryGetComponentName(string fsid, out string componentName)
        {
            // This must run before the lookup because eDeliveryMap stays null until its first
            // build, and TryGetValue on a null field would throw NullReferenceException. After the
            // first call it is only a null check followed by a return.
            BuildDeliveryMap();

            // The exact key is tried first, using the dictionary's default comparer, which is
            // ordinal and case-sensitive, so "s2017ca100" does not match "S2017CA100". A null fsid
            // makes TryGetValue throw ArgumentNullException before either branch is chosen.
            if (eDeliveryMap.TryGetValue(fsid, out componentName))
            {
                // Direct hit: for example "S2017CA100" sets componentName to "wcacbpm" and skips
                // the fallback.
                return true;
            }
            else if (eDeliveryMap.TryGetValue(fsid.Replace("2016", "2017"), out componentName))
            {
                // This branch is reached only when the exact key is absent and the rewritten key
                // exists. For example "S2016CA100" misses, becomes "S2017CA100" and yields
                // "wcacbpm". Replace rewrites every occurrence of "2016" in the string, not only
                // the one after the leading letter.
                return true;
            }

            // Both lookups missed. The failed TryGetValue has left componentName null, and callers
            // get false.
            return false;
        }

        /// <summary>
        /// Get the display name for the given form id
        /// </summary>
        /// <param name="fsid">Form id to convert to display name</param>
        /// <param name="displayName">Display Name from form id/returns empty string if no disply name.</param>
        /// <returns>True if able to map to a display name, otherwise false</returns>
        public static bool TryGetDisplayName(string fsid, out string displayName)
        {
            // Only the display-name table is built here. A caller that uses only display names
            // never populates eDeliveryMap.
            BuildDisplayNameMap();

            // This follows the same two-step pattern as TryGetComponentName: exact, case-sensitive
            // key first, then the "2016" to "2017" rewrite. For example "S2017ZCA" yields
            // "California" on the first try.
            if (eDeliveryDisplayNameMap.TryGetValue(fsid, out displayName))
            {
                return true;
            }
            else if (eDeliveryDisplayNameMap.TryGetValue(fsid.Replace("2016", "2017"), out displayName))
            {
                // Fallback hit: "S2016ZCA" misses, is rewritten to "S2017ZCA", and yields
                // "California".
                return true;
            }

            // Both lookups missed, so displayName holds the null left by the failed TryGetValue.
            return false;
        }

        /// <summary>
        /// Get the FSID from the eDelivery Component Name
        /// </summary>
        /// <param name="componentName">Component name to return fsid for.</param>
        /// <param name="fsid">out parameter for fsid based on component name</param>
        /// <returns>True if able to get fsid from component name, false if not able to get fsid using given component name.</returns>
        public static bool TryGetFSIDFromComponentName(string componentName, out string fsid)
        {
            // The FSID table is enumerated directly below, so it must exist first.
            BuildDeliveryMap();

            // There is no reverse dictionary for this direction, so each call walks the pairs
            // until a value matches, and the cost grows with the size of the table. If two FSIDs
            // ever shared a component name, the pair that the enumeration reached first would
            // decide the result.
            foreach (var item in eDeliveryMap)
            {
                // String.CompareTo uses a culture-sensitive comparison under the current culture.
                // A match here therefore follows culture rules rather than the ordinal equality
                // the dictionaries use. A null componentName throws NullReferenceException at this
                // call.
                if (componentName.CompareTo(item.Value) == 0)
                {
                    // The matching key is returned as stored, for example "wcacbpm" gives
                    // "S2017CA100". This direction has no year rewrite, so the result is always
                    // one of the table's own keys.
                    fsid = item.Key;
                    // Returns at the first match, so later pairs are never examined.
                    return true;
                }
            }

            // A miss here sets the out value to an empty string, whereas the dictionary-based Try
            // methods leave theirs null.
            fsid = "";
            return false;
        }

        /// <summary>
        /// Gte the display name for the given eDelivery Component name
        /// </summary>
        /// <param name="componentName">Component name to find display name for.</param>
        /// <param name="displayName">Display Name or empty string if no display name available for component name</param>
        /// <returns>True if able to get display name otherwise false.</returns>
        public static bool TryGetDisplayNameFromComponent(string componentName, out string displayName)
        {
            // The joined table needs both FSID tables, and BuildComponentMap builds them itself,
            // so callers need no set-up order.
            BuildComponentMap();
            // This is an exact, case-sensitive lookup with no year fallback, because component
            // names carry no "2016" form. For example "wcacbpm" yields "California Corporation". A
            // miss leaves displayName null, and a null componentName throws ArgumentNullException.
            return eDeliveryComponentMap.TryGetValue(componentName, out displayName);
        }

        #region Private Methods

        /// <summary>
        /// Builds the component map map to display name (Component Name to Display Name)
        /// </summary>
        private static void BuildComponentMap()
        {
            // The guard makes the join run only once; every later call returns here.
            if (eDeliveryComponentMap != null)
                return;

            // Both source tables must exist before the loop, because it enumerates
            // eDeliveryMap.Keys directly instead of going through a Try method that would build
            // them.
            BuildDeliveryMap();
            BuildDisplayNameMap();
            
            // The field becomes non-null here, before the loop fills it, so the guard above treats
            // the table as built from this point on.
            eDeliveryComponentMap = new Dictionary<string, string>();
            // Only FSIDs from the component table are visited. An FSID with no display-name entry
            // is skipped, so a new form set needs entries in both BuildDeliveryMap and
            // BuildDisplayNameMap to appear in this table.
            foreach (string fsid in eDeliveryMap.Keys)
            {
                string componentName;
                string displayName;

                // Because fsid comes from eDeliveryMap's own keys, the first test finds an exact
                // match and its year fallback never runs. The second test looks the same FSID up
                // in the display-name table. Short-circuit evaluation means ContainsKey runs only
                // when both names were found.
                if (TryGetComponentName(fsid, out componentName)
                    && TryGetDisplayName(fsid, out displayName)
                    && !eDeliveryComponentMap.ContainsKey(componentName))
                {
                    // The ContainsKey guard keeps the first display name seen for a component
                    // name, and it prevents the ArgumentException that Add would throw on a
                    // duplicate key. For example "S2017CA100" adds "wcacbpm" mapped to "California
                    // Corporation".
                    eDeliveryComponentMap.Add(componentName, displayName);
                }
            }

        }

        /// <summary>
        /// Build the delivery map (FSID to Component Name)
        /// </summary>
        private static void BuildDeliveryMap()
        {
            // This is the lazy guard: the table is built by whichever public member first needs
            // it, and later calls reuse it unchanged.
            if (eDeliveryMap != null)
            {
                return;
            }

            // Keys are FSIDs and values are component names. Add throws ArgumentException on a
            // duplicate key, so each FSID may appear only once in the list below; a repeated line
            // would throw during the first lookup.
            eDeliveryMap = new Dictionary<string, string>();

            // Each entry here pairs with the entry for the same FSID in BuildDisplayNameMap. For
            // example "S2017ALCORP" gives "walcbpm" here and "Alabama Corporation" there, so
            // BuildComponentMap maps "walcbpm" to "Alabama Corporation". The FSID spelling must
            // match exactly in both tables, because the join uses ordinal, case-sensitive keys.
            eDeliveryMap.Add("S2017ALCORP", "walcbpm");
            eDeliveryMap.Add("S2017ALSCORP", "walsbpm");
            eDeliveryMap.Add("S2017ALP", "walpbpm");
            eDeliveryMap.Add("S2017ARC", "warcbpm");
            eDeliveryMap.Add("S2017ARS", "warsbpm");
            eDeliveryMap.Add("S2017ARP", "warpbpm");
            eDeliveryMap.Add("S2017AZC", "wazcbpm");
            eDeliveryMap.Add("S2017AZS", "wazsbpm");
            eDeliveryMap.Add("S2017AZP", "wazpbpm");
            eDeliveryMap.Add("S2017AZF", "wazfbpm");
            eDeliveryMap.Add("S2017CA100", "wcacbpm");
            eDeliveryMap.Add("S2017CA100S", "wcasbpm");
            eDeliveryMap.Add("S2017CA565", "wcapbpm");
            eDeliveryMap.Add("S2017CA541", "wcafbpm");
            eDeliveryMap.Add("S2017CA568", "wcalbpm");
            eDeliveryMap.Add("S2017COC112", "wcocbpm");
            eDeliveryMap.Add("S2017FCOS", "wcosbpm");
            eDeliveryMap.Add("S2017COP", "wcopbpm");
            eDeliveryMap.Add("S2017COF", "wcofbpm");
            eDeliveryMap.Add("S2017CT1120", "wctcbpm");
            eDeliveryMap.Add("S2017CT1120S", "wctsbpm");
            eDeliveryMap.Add("S2017CT1065", "wctpbpm");
            eDeliveryMap.Add("S2017CTF", "wctfbpm");
            eDeliveryMap.Add("S2017DCC", "wdccbpm");
            eDeliveryMap.Add("S2017DEC", "wdecbpm");
            eDeliveryMap.Add("S2017FL1120", "wflcbpm");
            eDeliveryMap.Add("S2017FL1065", "wflpbpm");
            eDeliveryMap.Add("S2017DR601C", "wflfbpm");
            eDeliveryMap.Add("S2017GA600", "wgacbpm");
            eDeliveryMap.Add("S2017GA600S", "wgasbpm");
            eDeliveryMap.Add("S2017GA700", "wgapbpm");
            eDeliveryMap.Add("S2017GAF", "wgafbpm");
            eDeliveryMap.Add("S2017HIC", "whicbpm");
            eDeliveryMap.Add("S2017HIP", "whipbpm");
            eDeliveryMap.Add("S2017HIS", "whisbpm");
            eDeliveryMap.Add("S2017IAC", "wiacbpm");
            eDeliveryMap.Add("S2017IAS", "wiasbpm");
            eDeliveryMap.Add("S2017IAP", "wiapbpm");
            eDeliveryMap.Add("S2017IAF", "wiafbpm");
            eDeliveryMap.Add("S2017ILC1120", "wilcbpm");
            eDeliveryMap.Add("S2017IL1120S", "wilsbpm");
            eDeliveryMap.Add("S2017ILP1065", "wilpbpm");
            eDeliveryMap.Add("S2017IL1041", "wilfbpm");
            eDeliveryMap.Add("S2017INC", "wincbpm");
            eDeliveryMap.Add("S2017INS", "winsbpm");
            eDeliveryMap.Add("S2017INP", "winpbpm");
            eDeliveryMap.Add("S2017KS120", "wkscbpm");
            eDeliveryMap.Add("S2017KS120S", "wkssbpm");
            eDeliveryMap.Add("S2017KSP", "wkspbpm");
            eDeliveryMap.Add("S2017KY720", "wkycbpm");
            eDeliveryMap.Add("S2017KYS", "wkysbpm");
            eDeliveryMap.Add("S2017KYP", "wkypbpm");
            eDeliveryMap.Add("S2017LA620", "wlacbpm");
            eDeliveryMap.Add("S2017LAP1065", "wlapbpm");
            eDeliveryMap.Add("S2017MA355A", "wmacbpm");
            eDeliveryMap.Add("S2017MAS", "wmasbpm");
            eDeliveryMap.Add("S2017MAP", "wmapbpm");
            eDeliveryMap.Add("S2017MAF", "wmafbpm");
            eDeliveryMap.Add("S2017MD500", "wmdcbpm");
            eDeliveryMap.Add("S2017MDO510", "wmdobpm");
            eDeliveryMap.Add("S2017MDF", "wmdfbpm");
            eDeliveryMap.Add("S2017MISBT", "wmiobpm");
            eDeliveryMap.Add("S2017MIF", "wmifbpm");
            eDeliveryMap.Add("S2017MNC", "wmncbpm");
            eDeliveryMap.Add("S2017MNS", "wmnsbpm");
            eDeliveryMap.Add("S2017MNP", "wmnpbpm");
            eDeliveryMap.Add("S2017MO1120", "wmocbpm");
            eDeliveryMap.Add("S2017MO1120S", "wmosbpm");
            eDeliveryMap.Add("S2017MOP", "wmopbpm");
            eDeliveryMap.Add("S2017MOF", "wmofbpm");
            eDeliveryMap.Add("S2017MSC", "wmscbpm");
            eDeliveryMap.Add("S2017MSP", "wmspbpm");
            eDeliveryMap.Add("S2017MSS", "wmssbpm");
            eDeliveryMap.Add("S2017NCC", "wnccbpm");
            eDeliveryMap.Add("S2017NCS", "wncsbpm");
            eDeliveryMap.Add("S2017NCP", "wncpbpm");
            eDeliveryMap.Add("S2017NEC", "wnecbpm");
            eDeliveryMap.Add("S2017NEP", "wnepbpm");
            eDeliveryMap.Add("S2017NES", "wnesbpm");
            eDeliveryMap.Add("S2017NHC", "wnhcbpm");
            eDeliveryMap.Add("S2017NHP", "wnhpbpm");
            eDeliveryMap.Add("S2017NMC", "wnmcbpm");
            eDeliveryMap.Add("S2017NMS", "wnmsbpm");
            eDeliveryMap.Add("S2017NMP", "wnmpbpm");
            eDeliveryMap.Add("S2017NJCORP", "wnjcbpm");
            eDeliveryMap.Add("S2017NJSCORP", "wnjsbpm");
            eDeliveryMap.Add("S2017NJPART", "wnjpbpm");
            eDeliveryMap.Add("S2017NJF", "wnjfbpm");
            eDeliveryMap.Add("S2017NYCT3", "wnycbpm");
            eDeliveryMap.Add("S2017NYS", "wnysbpm");
            eDeliveryMap.Add("S2017NYP", "wnypbpm");
            eDeliveryMap.Add("S2017NYF", "wnyfbpm");
            eDeliveryMap.Add("S2017YCC3L", "wyccbpm");
            eDeliveryMap.Add("S2017YCS", "wycsbpm");
            eDeliveryMap.Add("S2017NYCP204", "wycpbpm");
            eDeliveryMap.Add("S2017OH120", "wohcbpm");
            eDeliveryMap.Add("S2017OH1120S", "wohsbpm");
            eDeliveryMap.Add("S2017OKC", "wokcbpm");
            eDeliveryMap.Add("S2017OKS", "woksbpm");
            eDeliveryMap.Add("S2017OKP", "wokpbpm");
            eDeliveryMap.Add("S2017OKF", "wokfbpm");
            eDeliveryMap.Add("S2017ORC", "worcbpm");
            eDeliveryMap.Add("S2017ORS", "worsbpm");
            eDeliveryMap.Add("S2017ORP", "worpbpm");
            eDeliveryMap.Add("S2017PA101", "wpacbpm");
            eDeliveryMap.Add("S2017PA20S", "wpasbpm");
            eDeliveryMap.Add("S2017PA65", "wpapbpm");
            eDeliveryMap.Add("S2017PAF", "wpafbpm");
            eDeliveryMap.Add("S2017RIC", "wricbpm");
            eDeliveryMap.Add("S2017RIS", "wrisbpm");
            eDeliveryMap.Add("S2017SC1120", "wsccbpm");
            eDeliveryMap.Add("S2017SCS", "wscsbpm");
            eDeliveryMap.Add("S2017SCP", "wscpbpm");
            eDeliveryMap.Add("S2017TNO", "wtncbpm");
            eDeliveryMap.Add("S2017TXC", "wtxcbpm");
            eDeliveryMap.Add("S2017UTC", "wutcbpm");
            eDeliveryMap.Add("S2017UTP", "wutpbpm");
            eDeliveryMap.Add("S2017UTS", "wutsbpm");
            eDeliveryMap.Add("S2017VAC", "wvacbpm");
            eDeliveryMap.Add("S2017VAS500S", "wvasbpm");
            eDeliveryMap.Add("S2017VAP", "wvapbpm");
            eDeliveryMap.Add("S2017VAF", "wvafbpm");
            eDeliveryMap.Add("S2017WIC", "wwicbpm");
            eDeliveryMap.Add("S2017WIS", "wwisbpm");
            eDeliveryMap.Add("S2017WIP", "wwipbpm");
            eDeliveryMap.Add("S2017WIF", "wwifbpm");
            eDeliveryMap.Add("S2017WIO", "wwiobpm");

            // A second block of entries starts here. Its FSIDs match the second block of
            // BuildDisplayNameMap, whose display names are bare state names. For example
            // "S2017ZAL" gives "waliper", which the join maps to "Alabama". Entries in both blocks
            // share one dictionary, so an FSID must not repeat across blocks either.
            eDeliveryMap.Add("S2017ZAL", "waliper");
            eDeliveryMap.Add("S2017ZAR", "wariper");
            eDeliveryMap.Add("S2017ZAZ", "waziper");
            eDeliveryMap.Add("S2017ZCA", "wcaiper");
            eDeliveryMap.Add("S2017COI", "wcoiper");
            eDeliveryMap.Add("S2017ZCT", "wctiper");
            eDeliveryMap.Add("S2017ZDC", "wdciper");
            eDeliveryMap.Add("S2017DEI", "wdeiper");
            eDeliveryMap.Add("S2017ZFL", "wfliper");
            eDeliveryMap.Add("S2017ZGA", "wgaiper");
            eDeliveryMap.Add("S2017ZHI", "whiiper");
            eDeliveryMap.Add("S2017IAI", "wiaiper");
            eDeliveryMap.Add("S2017ZID", "widiper");
            eDeliveryMap.Add("S2017ZIL", "wiliper");
            eDeliveryMap.Add("S2017ZIN", "winiper");
            eDeliveryMap.Add("S2017ZKS", "wksiper");
            eDeliveryMap.Add("S2017ZKY", "wkyiper");
            eDeliveryMap.Add("S2017ZLA", "wlaiper");
            eDeliveryMap.Add("S2017ZMA", "wmaiper");
            eDeliveryMap.Add("S2017ZMD", "wmdiper");
            eDeliveryMap.Add("S2017ZME", "wmeiper");
            eDeliveryMap.Add("S2017ZMI", "wmiiper");
            eDeliveryMap.Add("S2017ZMN", "wmniper");
            eDeliveryMap.Add("S2017MOI", "wmoiper");
            eDeliveryMap.Add("S2017MSI", "wmsiper");
            eDeliveryMap.Add("S2017ZMT", "wmtiper");
            eDeliveryMap.Add("S2017ZNC", "wnciper");
            eDeliveryMap.Add("S2017ZND", "wndiper");
            eDeliveryMap.Add("S2017ZNE", "wneiper");
            eDeliveryMap.Add("S2017ZNH", "wnhiper");
            eDeliveryMap.Add("S2017ZNJ", "wnjiper");
            eDeliveryMap.Add("S2017ZNM", "wnmiper");
            eDeliveryMap.Add("S2017ZNY", "wnyiper");
            eDeliveryMap.Add("S2017OHI", "wohiper");
            eDeliveryMap.Add("S2017ZOK", "wokiper");
            eDeliveryMap.Add("S2017ZOR", "woriper");
            eDeliveryMap.Add("S2017ZPA", "wpaiper");
            eDeliveryMap.Add("S2017ZRI", "wriiper");
            eDeliveryMap.Add("S2017ZSC", "wsciper");
            eDeliveryMap.Add("S2017ZTN", "wtniper");
            eDeliveryMap.Add("S2017ZUT", "wutiper");
            eDeliveryMap.Add("S2017ZVA", "wvaiper");
            eDeliveryMap.Add("S2017ZVT", "wvtiper");
            eDeliveryMap.Add("S2017ZWI", "wwiiper");
            eDeliveryMap.Add("S2017ZWV", "wwviper");
        }

        /// <summary>
        /// Build the display name map (FSID to Display Name)
        /// </summary>
        private static void BuildDisplayNameMap()
        {
            // This is the same lazy guard as in BuildDeliveryMap, so the display-name table is
            // built only once.
            if (eDeliveryDisplayNameMap != null)
            {
                return;
            }

            // Keys are FSIDs and values are display names. Add throws on a duplicate FSID. Order
            // here need not follow BuildDeliveryMap, since every use is by key; "S2017ALP" and
            // "S2017ALSCORP" appear in swapped order compared with that table without effect.
            eDeliveryDisplayNameMap = new Dictionary<string, string>();

            // Each key must be spelled exactly as in BuildDeliveryMap, case included. An FSID
            // present only here still works with TryGetDisplayName, but it has no component name
            // and so never reaches the joined table.
            eDeliveryDisplayNameMap.Add("S2017ALCORP", "Alabama Corporation");
            eDeliveryDisplayNameMap.Add("S2017ALP", "Alabama Partnership");
            eDeliveryDisplayNameMap.Add("S2017ALSCORP", "Alabama S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017AZC", "Arizona Corporation");
            eDeliveryDisplayNameMap.Add("S2017AZF", "Arizona Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017AZP", "Arizona Partnership");
            eDeliveryDisplayNameMap.Add("S2017AZS", "Arizona S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017ARC", "Arkansas Corporation");
            eDeliveryDisplayNameMap.Add("S2017ARP", "Arkansas Partnership");
            eDeliveryDisplayNameMap.Add("S2017ARS", "Arkansas S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017CA100", "California Corporation");
            eDeliveryDisplayNameMap.Add("S2017CA541", "California Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017CA568", "California LLC");
            eDeliveryDisplayNameMap.Add("S2017CA565", "California Partnership");
            eDeliveryDisplayNameMap.Add("S2017CA100S", "California S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017COC112", "Colorado Corporation");
            eDeliveryDisplayNameMap.Add("S2017COF", "Colorado Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017COP", "Colorado Partnership");
            eDeliveryDisplayNameMap.Add("S2017FCOS", "Colorado S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017CT1120", "Connecticut Corporation");
            eDeliveryDisplayNameMap.Add("S2017CTF", "Connecticut Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017CT1065", "Connecticut Partnership");
            eDeliveryDisplayNameMap.Add("S2017CT1120S", "Connecticut S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017DEC", "Delaware Corporation");
            eDeliveryDisplayNameMap.Add("S2017DCC", "District of Columbia Corp/S-Corp");
            eDeliveryDisplayNameMap.Add("S2017FL1120", "Florida Corp/S-Corp");
            eDeliveryDisplayNameMap.Add("S2017DR601C", "Florida Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017FL1065", "Florida Partnership");
            eDeliveryDisplayNameMap.Add("S2017GA600", "Georgia Corporation");
            eDeliveryDisplayNameMap.Add("S2017GAF", "Georgia Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017GA700", "Georgia Partnership");
            eDeliveryDisplayNameMap.Add("S2017GA600S", "Georgia S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017HIC", "Hawaii Corporation");
            eDeliveryDisplayNameMap.Add("S2017HIP", "Hawaii Partnership");
            eDeliveryDisplayNameMap.Add("S2017HIS", "Hawaii S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017ILC1120", "Illinois Corporation");
            eDeliveryDisplayNameMap.Add("S2017IL1041", "Illinois Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017ILP1065", "Illinois Partnership");
            eDeliveryDisplayNameMap.Add("S2017IL1120S", "Illinois S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017INC", "Indiana Corporation");
            eDeliveryDisplayNameMap.Add("S2017INP", "Indiana Partnership");
            eDeliveryDisplayNameMap.Add("S2017INS", "Indiana S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017IAC", "Iowa Corporation");
            eDeliveryDisplayNameMap.Add("S2017IAF", "Iowa Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017IAP", "Iowa Partnership");
            eDeliveryDisplayNameMap.Add("S2017IAS", "Iowa S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017KS120", "Kansas Corporation");
            eDeliveryDisplayNameMap.Add("S2017KSP", "Kansas Partnership");
            eDeliveryDisplayNameMap.Add("S2017KS120S", "Kansas S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017KY720", "Kentucky Corporation");
            eDeliveryDisplayNameMap.Add("S2017KYP", "Kentucky Partnership");
            eDeliveryDisplayNameMap.Add("S2017KYS", "Kentucky S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017LA620", "Louisiana Corp/S-Corp");
            eDeliveryDisplayNameMap.Add("S2017LAP1065", "Louisiana Partnership");
            eDeliveryDisplayNameMap.Add("S2017MD500", "Maryland Corporation");
            eDeliveryDisplayNameMap.Add("S2017MDF", "Maryland Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017MDO510", "Maryland S-Corp/Part/LLC");
            eDeliveryDisplayNameMap.Add("S2017MA355A", "Massachusetts Corporation");
            eDeliveryDisplayNameMap.Add("S2017MAF", "Massachusetts Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017MAP", "Massachusetts Partnership");
            eDeliveryDisplayNameMap.Add("S2017MAS", "Massachusetts S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017MISBT", "Michigan Corp/SCorp/Part/Fid/SBT");
            eDeliveryDisplayNameMap.Add("S2017MIF", "Michigan Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017MNC", "Minnesota Corporation");
            eDeliveryDisplayNameMap.Add("S2017MNP", "Minnesota Partnership");
            eDeliveryDisplayNameMap.Add("S2017MNS", "Minnesota S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017MSC", "Mississippi Corporation");
            eDeliveryDisplayNameMap.Add("S2017MSP", "Mississippi Partnership");
            eDeliveryDisplayNameMap.Add("S2017MSS", "Mississippi S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017MO1120", "Missouri Corporation");
            eDeliveryDisplayNameMap.Add("S2017MOF", "Missouri Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017MOP", "Missouri Partnership");
            eDeliveryDisplayNameMap.Add("S2017MO1120S", "Missouri S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017NEC", "Nebraska Corporation");
            eDeliveryDisplayNameMap.Add("S2017NEP", "Nebraska Partnership");
            eDeliveryDisplayNameMap.Add("S2017NES", "Nebraska S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017NHC", "New Hampshire Corp/S-Corp");
            eDeliveryDisplayNameMap.Add("S2017NHP", "New Hampshire Partnership");
            eDeliveryDisplayNameMap.Add("S2017NJCORP", "New Jersey Corporation");
            eDeliveryDisplayNameMap.Add("S2017NJF", "New Jersey Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017NJPART", "New Jersey Partnership");
            eDeliveryDisplayNameMap.Add("S2017NJSCORP", "New Jersey S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017NMC", "New Mexico Corporation");
            eDeliveryDisplayNameMap.Add("S2017NMP", "New Mexico Partnership");
            eDeliveryDisplayNameMap.Add("S2017NMS", "New Mexico S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017YCC3L", "New York City Corporation");
            eDeliveryDisplayNameMap.Add("S2017YCS", "New York City S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017NYCP204", "New York City Partnership");
            eDeliveryDisplayNameMap.Add("S2017NYCT3", "New York Corporation");
            eDeliveryDisplayNameMap.Add("S2017NYF", "New York Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017NYP", "New York Partnership");
            eDeliveryDisplayNameMap.Add("S2017NYS", "New York S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017NCC", "North Carolina Corporation");
            eDeliveryDisplayNameMap.Add("S2017NCP", "North Carolina Partnership");
            eDeliveryDisplayNameMap.Add("S2017NCS", "North Carolina S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017OH120", "Ohio Corporation");
            eDeliveryDisplayNameMap.Add("S2017OH1120S", "Ohio S-Corp/Part");
            eDeliveryDisplayNameMap.Add("S2017OKC", "Oklahoma Corporation");
            eDeliveryDisplayNameMap.Add("S2017OKF", "Oklahoma Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017OKP", "Oklahoma Partnership");
            eDeliveryDisplayNameMap.Add("S2017OKS", "Oklahoma S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017ORC", "Oregon Corporation");
            eDeliveryDisplayNameMap.Add("S2017ORP", "Oregon Partnership");
            eDeliveryDisplayNameMap.Add("S2017ORS", "Oregon S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017PA101", "Pennsylvania Corporation");
            eDeliveryDisplayNameMap.Add("S2017PAF", "Pennsylvania Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017PA65", "Pennsylvania Partnership");
            eDeliveryDisplayNameMap.Add("S2017PA20S", "Pennsylvania S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017RIC", "Rhode Island Corporation");
            eDeliveryDisplayNameMap.Add("S2017RIS", "Rhode Island S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017SC1120", "South Carolina Corporation");
            eDeliveryDisplayNameMap.Add("S2017SCP", "South Carolina Partnership");
            eDeliveryDisplayNameMap.Add("S2017SCS", "South Carolina S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017TNO", "Tennessee Corp/S-Corp");
            eDeliveryDisplayNameMap.Add("S2017TXC", "Texas Corp/S-Corp/Part");
            eDeliveryDisplayNameMap.Add("S2017UTC", "Utah Corporation");
            eDeliveryDisplayNameMap.Add("S2017UTP", "Utah Partnership");
            eDeliveryDisplayNameMap.Add("S2017UTS", "Utah S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017VAC", "Virginia Corporation");
            eDeliveryDisplayNameMap.Add("S2017VAF", "Virginia Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017VAP", "Virginia Partnership");
            eDeliveryDisplayNameMap.Add("S2017VAS500S", "Virginia S-Corporation");
            eDeliveryDisplayNameMap.Add("S2017WIC", "Wisconsin Corporation");
            eDeliveryDisplayNameMap.Add("S2017WIF", "Wisconsin Fiduciary");
            eDeliveryDisplayNameMap.Add("S2017WIO", "Wisconsin Multi-state");
            eDeliveryDisplayNameMap.Add("S2017WIP", "Wisconsin Partnership");
            eDeliveryDisplayNameMap.Add("S2017WIS", "Wisconsin S-Corporation");

            // The second block gives bare state names, keyed by the same FSIDs as the second block
            // of BuildDeliveryMap. For example "S2017ZCA" gives "California", joined to "wcaiper".
            eDeliveryDisplayNameMap.Add("S2017ZAL", "Alabama");
            eDeliveryDisplayNameMap.Add("S2017ZAR", "Arkansas");
            eDeliveryDisplayNameMap.Add("S2017ZAZ", "Arizona");
            eDeliveryDisplayNameMap.Add("S2017ZCA", "California");
            eDeliveryDisplayNameMap.Add("S2017COI", "Colorado");
            eDeliveryDisplayNameMap.Add("S2017ZCT", "Connecticut");
            eDeliveryDisplayNameMap.Add("S2017ZDC", "District Of Columbia");
            eDeliveryDisplayNameMap.Add("S2017DEI", "Delaware");
            eDeliveryDisplayNameMap.Add("S2017ZFL", "Florida");
            eDeliveryDisplayNameMap.Add("S2017ZGA", "Georgia");
            eDeliveryDisplayNameMap.Add("S2017ZHI", "Hawaii");
            eDeliveryDisplayNameMap.Add("S2017IAI", "Iowa");
            eDeliveryDisplayNameMap.Add("S2017ZID", "Idaho");
            eDeliveryDisplayNameMap.Add("S2017ZIL", "Illinois");
            eDeliveryDisplayNameMap.Add("S2017ZIN", "Indiana");
            eDeliveryDisplayNameMap.Add("S2017ZKS", "Kansas");
            eDeliveryDisplayNameMap.Add("S2017ZKY", "Kentucky");
            eDeliveryDisplayNameMap.Add("S2017ZLA", "Louisiana");
            eDeliveryDisplayNameMap.Add("S2017ZMA", "Massachusetts");
            eDeliveryDisplayNameMap.Add("S2017ZMD", "Maryland");
            eDeliveryDisplayNameMap.Add("S2017ZME", "Maine");
            eDeliveryDisplayNameMap.Add("S2017ZMI", "Michigan");
            eDeliveryDisplayNameMap.Add("S2017ZMN", "Minnesota");
            eDeliveryDisplayNameMap.Add("S2017MOI", "Missouri");
            eDeliveryDisplayNameMap.Add("S2017MSI", "Mississippi");
            eDeliveryDisplayNameMap.Add("S2017ZMT", "Montana");
            eDeliveryDisplayNameMap.Add("S2017ZNC", "North Carolina");
            eDeliveryDisplayNameMap.Add("S2017ZND", "North Dakota");
            eDeliveryDisplayNameMap.Add("S2017ZNE", "Nebraska");
            eDeliveryDisplayNameMap.Add("S2017ZNH", "New Hampshire");
            eDeliveryDisplayNameMap.Add("S2017ZNJ", "New Jersey");
            eDeliveryDisplayNameMap.Add("S2017ZNM", "New Mexico");
            eDeliveryDisplayNameMap.Add("S2017ZNY", "New York");
            eDeliveryDisplayNameMap.Add("S2017OHI", "Ohio");
            eDeliveryDisplayNameMap.Add("S2017ZOK", "Oklahoma");
            eDeliveryDisplayNameMap.Add("S2017ZOR", "Oregon");
            eDeliveryDisplayNameMap.Add("S2017ZPA", "Pennsylvania");
            eDeliveryDisplayNameMap.Add("S2017ZRI", "Rhode Island");
            eDeliveryDisplayNameMap.Add("S2017ZSC", "South Carolina");
            eDeliveryDisplayNameMap.Add("S2017ZTN", "Tennessee");
            eDeliveryDisplayNameMap.Add("S2017ZUT", "Utah");
            eDeliveryDisplayNameMap.Add("S2017ZVA", "Virginia");
            eDeliveryDisplayNameMap.Add("S2017ZVT", "Vermont");
            eDeliveryDisplayNameMap.Add("S2017ZWI", "Wisconsin");
            eDeliveryDisplayNameMap.Add("S2017ZWV", "West Virginia");
        }

        #endregion
    }
}
