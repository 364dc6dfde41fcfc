using System;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// A named install variable read from config.xml or set at runtime.
    /// </summary>
    public class InstallVariable : ICloneable
    {
        private string m_name;
        protected object m_value;

        public InstallVariable(string name, object value)
        {
            m_name = name;
            m_value = value;
        }

        protected InstallVariable(InstallVariable right)
            : this(right.m_name, right.m_value)
        {
        }

        public string Name
        {
            get { return m_name; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public virtual object Clone()
        {
            return new InstallVariable(this);
        }

        // The controller passes a variable where it means its value.
        public override string ToString()
        {
            return m_value == null ? null : m_value.ToString();
        }
    }

    /// <summary>
    /// A variable used by the installer itself (PRODUCTCLASS, ADDFEATURE, MSIPACKAGECOUNT ...).
    /// </summary>
    public class RuntimeVariable : InstallVariable
    {
        public RuntimeVariable(string name, object value) : base(name, value) { }
        protected RuntimeVariable(RuntimeVariable right) : base(right) { }
        public override object Clone() { return new RuntimeVariable(this); }
    }

    /// <summary>
    /// A Windows Installer property passed to every package as NAME="value".
    /// </summary>
    public class MsiInstallVariable : InstallVariable
    {
        public MsiInstallVariable(string name, object value) : base(name, value) { }
        protected MsiInstallVariable(MsiInstallVariable right) : base(right) { }
        public override object Clone() { return new MsiInstallVariable(this); }
    }

    /// <summary>
    /// One MSI package to install; the value is the package path.
    /// </summary>
    public class MsiPackageVariable : InstallVariable
    {
        public MsiPackageVariable(string name, string path, string productCode, int installOrder, bool showInAddRemove,
            string checksum, string publishingPackage, string commandLineArgs)
            : base(name, path)
        {
            MsiProductCode = productCode;
            InstallOrder = installOrder;
            ShowInAddRemove = showInAddRemove;
            Checksum = checksum;
            PublishingPackage = publishingPackage;
            CommandLineArgs = commandLineArgs;
        }

        public string MsiPackagePath { get { return m_value as string; } }
        public string MsiProductCode { get; private set; }
        public int InstallOrder { get; private set; }
        public bool ShowInAddRemove { get; private set; }
        public string Checksum { get; private set; }
        public string PublishingPackage { get; set; }
        public string CommandLineArgs { get; private set; }

        public override object Clone() { return MemberwiseClone(); }
    }
}
