using System;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// MsiPatchPackageVariable inherits from InstallVariable and 
    /// stores an individual MSI patch package variable. 
    /// Each variable object stores the variable name, 
    /// the MSI product code and the 
    /// full path of the patch package file
    /// </summary>
    public class MsiPatchPackageVariable : InstallVariable, ICloneable
    {
        /// <summary>
        /// MSI product code
        /// </summary>
        private string m_productCode;

        /// <summary>
        /// Constructor for the MsiPatchPackageVariable
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="productcode">msi product code</param>
        /// <param name="path">path to the msi patch package</param>
        public MsiPatchPackageVariable(string name, string productcode, string path)
            : base(name, path)
        {
            // The product code is fixed at construction and has no setter, so a clone is the only
            // way to carry it into another instance.
            m_productCode = productcode;
        }
        
        /// <summary>
        /// Stores the path of the MSP file
        /// </summary>
        public string MsiPackagePath
        {
            // The path lives in the base class's m_value, passed as the base constructor's value
            // argument. If m_value holds a non-string, "as" makes this return null rather than
            // throw.
            get { return m_value as string; }
            set
            {
                m_value = value;
            }
        }
    
        /// <summary>
        /// Stores the Product Code
        /// </summary>
        public string MsiProductCode
        {
            get { return m_productCode; }    
        }
        
        #region ICloneable Members

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="right">source object</param>
        private MsiPatchPackageVariable(MsiPatchPackageVariable right)
            : base(right)
        {
            // Copies the product code after the base copy constructor has copied the name and
            // value. Strings are immutable, so sharing the reference is enough.
            m_productCode = right.MsiProductCode;
        }

        /// <summary>
        /// Returns a copy of the current object
        /// </summary>
        /// <returns>copy of the object</returns>
        public override object Clone()
        {
            // Returns object to satisfy ICloneable, so callers must cast the result back to
            // MsiPatchPackageVariable.
            return new MsiPatchPackageVariable(this);
        }
        #endregion
    }
}
