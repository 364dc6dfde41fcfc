using System;
using Intuit.Dalvevik.Wte.Common;
using Microsoft.Win32;

namespace Intuit.Tax.Installers.Setup.Delivery
{
    /// <summary>
    /// Registers the electronic-delivery components of the installed form sets (the values under
    /// the product's STATES key) under the product's ESD key: component name = form set id.
    /// </summary>
    internal class eDelivery
    {
        private IInstallerDataDictionary m_owner;

        public eDelivery(IInstallerDataDictionary owner)
        {
            m_owner = owner;
        }

        public void RegisterTurboTaxComponents()
        {
            string productClass = m_owner.getInstallVariableForKey<RuntimeVariable>("PRODUCTCLASS").ToString();
            foreach (string fsid in DeliveryGlue.getFormSets(TaxYearConst.CyTynn, productClass))
            {
                string component;
                if (eStoreMapping.TryGetComponentName(fsid, out component))
                {
                    DeliveryGlue.setValue(TaxYearConst.CyTynn, "ESD", component, fsid);
                    ApplicationUtils.WriteLiteLog(String.Format("Registered delivery component {0} for {1}", component, fsid));
                }
            }
        }
    }

    /// <summary>
    /// The prefill list: last year's form sets, under this year's ids, that this year's product can
    /// take over (PREFILL key, form set id = component name).
    /// </summary>
    internal static class DeliveryGlue
    {
        internal static string[] getFormSets(string yearKey, string productClass)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(String.Format(@"SOFTWARE\Intuit\{0}\{1}STATES", yearKey, productClass)))
            {
                return key == null ? new string[0] : key.GetValueNames();
            }
        }

        internal static void setValue(string yearKey, string list, string name, string value)
        {
            new RegistryVariable("HKLM", String.Format(@"Intuit\{0}\{1}", yearKey, list), name, RegistryValueKind.String, value).SaveToRegistry();
        }

        public static void buildPrefillListFromLastYearsProduct(string productClass)
        {
            foreach (string lastYearFsid in getFormSets(TaxYearConst.LyTynn, productClass))
            {
                string component, fsid;
                if (eStoreMapping.TryGetComponentName(lastYearFsid, out component)
                    && eStoreMapping.TryGetFSIDFromComponentName(component, out fsid))
                {
                    setValue(TaxYearConst.CyTynn, productClass + "PREFILL", fsid, component);
                    ApplicationUtils.WriteLiteLog(String.Format("Prefill list: {0} from {1}", fsid, lastYearFsid));
                }
            }
        }

        // The product just installed no longer needs prefilling.
        public static void cleanPrefillList(string productClass, string productName)
        {
            new RegistryVariable("HKLM", String.Format(@"Intuit\{0}\{1}PREFILL", TaxYearConst.CyTynn, productClass), productName,
                RegistryValueKind.String, "").RemoveRegistryValue();
        }
    }
}
