/*
 * Role provider that exposes a single role, DynamicAdmins, whose members are the
 * CustomDbUsersLists rows with isadmin equal to 1. Each lookup runs inside
 * SPSecurity.RunWithElevatedPrivileges and writes its answer to a captured local that starts out
 * empty or false. Role and user names are compared after trimming and lowercasing both sides. The
 * role-editing members throw NotImplementedException, so admin membership changes only through the
 * table.
 */
using Microsoft.SharePoint;
using SPTwitterAuthSPSVB2013.linq;
using System.Linq;
using System.Web.Security;

namespace SPTwitterAuthSPSVB2013.classes
{
    internal class CustomDbUsersRP : RoleProvider
    {
        // A new context for each query: one context can't serve requests that check roles at the same time.
        private CustomDbUsersContextDataContext db { get { return new CustomDbUsersContextDataContext(); } }
        /// <summary>
        /// Matched case- and space-insensitively, so " dynamicadmins" passes the checks below.
        /// </summary>
        private string theRoleName = "DynamicAdmins";

        public override string[] GetUsersInRole(string roleName)
        {
            // roleName must not be null, since Trim is called on it directly. Any other role name
            // gives an empty array.
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower()) return new string[] { };

            string[] users = new string[] { };

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                users = db.CustomDbUsersLists
                    .Where(x => x.isadmin == 1)
                    .Select(x => x.username)
                    .ToArray();

            }
            );

            return users;
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            // Example: a username of " Alice" matches a stored "alice" with isadmin 1.
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower() || GenUtil.IsNull(username)) return false;

            bool ret = false;

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                if (
                    db.CustomDbUsersLists.Any(x => x.isadmin == 1 && x.username.Trim().ToLower() == username.Trim().ToLower())
                )
                {
                    ret = true;
                }
            }
            );

            return ret;
        }

        public override string[] GetAllRoles()
        {
            return new string[] { theRoleName };
        }

        /// <summary>
        /// Substring match on admin usernames: "ad" finds both "admin1" and "brad". A pattern that
        /// GenUtil.IsNull rejects returns nothing rather than every admin.
        /// </summary>
        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower() || GenUtil.IsNull(usernameToMatch)) return new string[] { };

            string[] users = new string[] { };

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {

                users = db.CustomDbUsersLists
                    .Where(x => x.isadmin == 1 && x.username.Trim().ToLower().Contains(usernameToMatch.Trim().ToLower()))
                    .Select(x => x.username)
                    .ToArray();

            }
            );

            return users;
        }

        /// <summary>
        /// roleName is not involved here: the user gets either DynamicAdmins or no roles at all.
        /// </summary>
        public override string[] GetRolesForUser(string username)
        {
            if (GenUtil.IsNull(username)) return new string[] { };

            bool isAdmin = false;

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                if (
                    db.CustomDbUsersLists.Any(x => x.isadmin == 1 && x.username.Trim().ToLower() == username.Trim().ToLower())
                )
                {
                    isAdmin = true;
                }
            }
            );

            if (isAdmin) return new string[] { theRoleName };

            return new string[] { };
        }

        /// <summary>
        /// Consistent with GetAllRoles, which lists only this one name.
        /// </summary>
        public override bool RoleExists(string roleName)
        {
            return roleName.Trim().ToLower() == theRoleName.Trim().ToLower();
        }

        #region cruft

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Even reading ApplicationName throws, so any caller that queries it fails.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        public override void CreateRole(string roleName)
        {
            throw new System.NotImplementedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new System.NotImplementedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
