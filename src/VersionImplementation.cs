using System.Diagnostics;
using System.Reflection;
using WordRake.Core.Addin;

namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    /// Version details read from the add-in's assembly file, for the editing engine.
    /// </summary>
    public class VersionImplementation : IVersionInfo
    {
        /// <summary>
        /// Read from this assembly, the add-in's, when the object is built by the engine's kernel.
        /// </summary>
        private string _AddinVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        private string _AddinAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        private int _AddinMajorVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart;
        private string _DetailedVersionInfo =FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileDescription;

        /// <summary>
        /// Gets or sets the AddinVersion
        /// </summary>
        public string AddinVersion
        {
            get
            {
                return _AddinVersion;
            }
            // The assigned value is ignored; the setter re-reads the file version from the calling
            // assembly. The other setters below do the same.
            set
            {
                _AddinVersion = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileVersion;
            }
        }

        /// <summary>
        /// Gets or sets the AddinAssemblyName
        /// </summary>
        public string AddinAssemblyName
        {
            get
            {
                return _AddinAssemblyName;
            }
            set
            {
                _AddinAssemblyName = Assembly.GetCallingAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// Gets or sets the AddinMajorVersion
        /// </summary>
        public int AddinMajorVersion
        {
            get
            {
                return _AddinMajorVersion;
            }
            set
            {
                _AddinMajorVersion = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileMajorPart;
            }
        }

        /// <summary>
        /// Gets or sets the DetailedVersionInfo
        /// </summary>
        public string DetailedVersionInfo
        {
            get
            {
                return _DetailedVersionInfo;
            }
            set
            {
                _DetailedVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileDescription;
            }
        }
    }
}
