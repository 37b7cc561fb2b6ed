// Stand-in for the licence library TorviRo.XDATAo1 (TerrainView): the members the plug-ins call.
// It always refuses: no check passes, no dialog opens, and nothing can make it pass. Nothing is sent.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TorviRo.XDATAo1
{
    public sealed class TerrainView
    {
        readonly string _product;

        public TerrainView(string appId, string userId, string product)
        {
            _product = product ?? "";
        }

        /// <summary>The stored entitlement check: never passes.</summary>
        public Task<bool> IsTerraineXAsync()
        {
            return Task.FromResult(false);
        }

        public bool IsQuazi()
        {
            return false;
        }

        /// <summary>The licence dialog: a plain class, no window; it closes unlicensed at once.</summary>
        public bool? ShowDialog()
        {
            return false;
        }

        public string RetX()
        {
            return "No licence for " + _product + ".";
        }

        /// <summary>The licensee's e-mail: there is none.</summary>
        public string Barried()
        {
            return "";
        }

        public string LicMessage()
        {
            return "Not licensed";
        }

        /// <summary>The version of the plug-in assembly that asks.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CurrentVersion(string product)
        {
            return Assembly.GetCallingAssembly().GetName().Version.ToString();
        }

        /// <summary>Usage report: sends nothing.</summary>
        public void Pingal(int commandCount, string email, string acadVer, string product)
        {
        }

        /// <summary>Error report: sends nothing.</summary>
        public void ReportError(string message, string email, string product)
        {
        }
    }
}
