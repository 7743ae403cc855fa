using System.Resources;

namespace Telbeno.Zalsatia.Common
{
    public static class CommonFunctions
    {
        private static readonly ResourceManager _resources = new ResourceManager("Telbeno.Zalsatia.WordRake.Resources", typeof(CommonFunctions).Assembly);

        /// <summary>
        /// Gets the string of that name from the library's resources (Resources.resx).
        /// </summary>
        public static string GetFromResource(string name)
        {
            return _resources.GetString(name);
        }
    }
}
