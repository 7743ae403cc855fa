namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The product's configuration, reached through TelbenoConfigurationInstance.
    /// </summary>
    public class TelbenoConfiguration
    {
        private static readonly TelbenoConfiguration _instance = new TelbenoConfiguration();

        public static TelbenoConfiguration TelbenoConfigurationInstance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The brand name, the caption of the add-in's windows.
        /// </summary>
        public string BrandName
        {
            get { return CommonFunctions.GetFromResource("BrandName"); }
        }
    }
}
