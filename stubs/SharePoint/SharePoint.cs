// Stand-in for the SharePoint 2013 server object model, which can't be had off a SharePoint farm.
// It holds only the members that this project calls and lets its code run in a plain ASP.NET host:
// the current user comes from the ASP.NET forms login, the root web's property bag from the file
// App_Data/RootWebProperties.txt (one "key=value" line each), and elevation is a plain call.
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;

namespace Microsoft.SharePoint
{
    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPContext
    {
        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : new SPContext(); }
        }

        public SPSite Site
        {
            get { return new SPSite(SPSite.SiteId); }
        }

        public SPWeb Web
        {
            get { return Site.RootWeb; }
        }
    }

    public class SPSite : IDisposable
    {
        internal static readonly Guid SiteId = new Guid("5f0c2f4e-8d1b-4c5a-9e0b-2a7d3c6e1f40");

        public SPSite(Guid id)
        {
            ID = id;
        }

        public Guid ID { get; private set; }

        private SPWeb rootWeb;

        public SPWeb RootWeb
        {
            get { return rootWeb ?? (rootWeb = new SPWeb()); }
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb
    {
        public SPUser CurrentUser
        {
            get { return new SPUser("i:0#.f|" + Membership.Provider.Name + "|" + HttpContext.Current.User.Identity.Name); }
        }

        private Hashtable properties;

        /// <summary>
        /// Read from the file once for each SPWeb, as SharePoint loads a web's property bag with it.
        /// </summary>
        public Hashtable AllProperties
        {
            get
            {
                if (properties != null) return properties;
                properties = new Hashtable();
                string path = HostingEnvironment.MapPath("~/App_Data/RootWebProperties.txt");
                if (path != null && File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int separator = line.IndexOf('=');
                        if (separator > 0) properties[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
                return properties;
            }
        }
    }

    public class SPUser
    {
        internal SPUser(string loginName)
        {
            LoginName = loginName;
        }

        public string LoginName { get; private set; }
    }
}

namespace Microsoft.SharePoint.IdentityModel
{
    public static class SPClaimsUtility
    {
        public static bool AuthenticateFormsUser(Uri context, string userName, string password)
        {
            return Membership.ValidateUser(userName, password);
        }
    }
}

// Namespaces that the web parts import; nothing in them is called.
namespace Microsoft.SharePoint.Security { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.WebControls { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.Utilities { internal static class NamespaceMarker { } }
