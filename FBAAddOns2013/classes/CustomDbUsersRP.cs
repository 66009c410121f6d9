/*
 * Serves a single role, held in theRoleName, as an ASP.NET role provider whose members are the
 * rows of CustomDbUsersLists with isadmin equal to 1. Each lookup first compares the requested
 * role name with theRoleName after Trim and ToLower and returns an empty result or false on a
 * mismatch. Otherwise it queries the table inside SPSecurity.RunWithElevatedPrivileges and copies
 * the result out of the delegate through a captured local. The members that would create, delete
 * or fill roles throw NotSupportedException, so membership changes only through the table itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using Microsoft.SharePoint;
using System.Web.Security;
using SPTwitterAuthSPSVB2013.classes;
using SPTwitterAuthSPSVB2013.linq;

namespace FBAAddOns2013.classes
{
    class CustomDbUsersRP : RoleProvider
    {
        // A new context for each query: one context can't serve requests that check roles at the same time.
        CustomDbUsersContextDataContext db { get { return new CustomDbUsersContextDataContext(); } }

        /// <summary>
        /// The only role name the provider knows. Every comparison with it ignores case and
        /// surrounding whitespace, so a request for " dynamicadmins " matches.
        /// </summary>
        String theRoleName = "DynamicAdmins";

        public override string[] GetUsersInRole(string roleName)
        {
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower())
            {
                return new string[] { };
            }
            else
            {
                // The delegate below replaces this value, and it is read only after the elevated
                // call has returned.
                string[] users = { };

                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // The stored usernames are returned as they are, without trimming.
                    users = (from x in db.CustomDbUsersLists
                             where x.isadmin == 1
                             select x.username).ToArray();
                });

                return users;
            }
        }
        public override bool IsUserInRole(string username, string roleName)
        {
            // A name for which GenUtil.IsNull is true gives false without touching the table.
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower() || GenUtil.IsNull(username))
            {
                return false;
            }
            else
            {
                Boolean ret = false;

                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // Both sides are trimmed and lowered, so a stored "Alice " with isadmin 1
                    // matches a request for "alice". Duplicate rows for the same user still give a
                    // single true.
                    if (db.CustomDbUsersLists.Any(x =>
                        x.isadmin == 1 &&
                        x.username.Trim().ToLower() == username.Trim().ToLower()
                        ))
                        ret = true;
                });

                return ret;
            }
        }
        public override string[] GetAllRoles()
        {
            return new string[] { theRoleName };
        }
        /// <summary>
        /// Returns the stored names that contain usernameToMatch, both compared after Trim and ToLower.
        /// </summary>
        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            if (roleName.Trim().ToLower() != theRoleName.Trim().ToLower() || GenUtil.IsNull(usernameToMatch))
            {
                return new string[] { };
            }
            else
            {
                String[] users = { };

                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // Matching is by substring: usernameToMatch " AL" becomes "al", which selects
                    // stored names such as "Alice" and "Sal".
                    users = (from x in db.CustomDbUsersLists
                             where x.isadmin == 1 && x.username.Trim().ToLower().Contains(usernameToMatch.Trim().ToLower())
                             select x.username).ToArray();
                });

                return users;
            }
        }
        public override string[] GetRolesForUser(string username)
        {
            if (GenUtil.IsNull(username))
            {
                return new string[] { };
            }
            else
            {
                Boolean isAdmin = false;

                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // This is the same test as IsUserInRole, so a user gets either theRoleName
                    // alone or no roles at all.
                    if (db.CustomDbUsersLists.Any(x =>
                        x.isadmin == 1 &&
                        x.username.Trim().ToLower() == username.Trim().ToLower()
                        ))
                        isAdmin = true;
                });

                if (isAdmin) return new string[] { theRoleName };
                else return new string[] { };
            }
        }

        public override bool RoleExists(string roleName)
        {
            // True only for theRoleName, compared the same way as in the lookups above.
            return roleName.Trim().ToLower() == theRoleName.Trim().ToLower();
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            // Membership cannot be changed through the provider; setting isadmin in the table is
            // the only path.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both accessors throw, so any caller that reads or assigns the application name on this
        /// provider gets NotSupportedException.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override void CreateRole(string roleName)
        {
            throw new NotSupportedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotSupportedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotSupportedException();
        }
    }
}
