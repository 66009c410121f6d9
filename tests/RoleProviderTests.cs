/*
 * Tests two role provider types against a fresh SQLite CustomDbUsers database and expects both to
 * give the single role DynamicAdmins to rows whose isadmin is 1. The Theory runs once per type
 * name, each time with the exception that type must throw when asked to change roles.
 * CreateDatabase runs first so that the provider's connection string resolves to the new file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using System.Web.Security;
using Xunit;

namespace Security.Tests
{
    public class RoleProviderTests
    {
        /// <summary>
        /// Builds the CustomDbUsers database from the shipped schema in a new folder and points
        /// the connection string's |DataDirectory| at it.
        /// </summary>
        private static void CreateDatabase(params string[] rows)
        {
            // A new folder for each call keeps the rows of earlier runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "CustomDbUsers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A |DataDirectory| token in a connection string is resolved from this AppDomain data
            // slot.
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);

            // The schema script and the rows run as one command text, which is why each INSERT
            // ends with a semicolon.
            HostTests.Execute(Path.Combine(folder, "CustomDbUsers.sqlite"),
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomDbUsers.sql")) + string.Join("", rows));
        }

        [Theory]
        [InlineData("FBAAddOns2013.classes.CustomDbUsersRP, FBAAddOns2013", typeof(NotSupportedException))]
        [InlineData("SPTwitterAuthSPSVB2013.classes.CustomDbUsersRP, SPTwitterAuthSPSVB2013", typeof(NotImplementedException))]
        public void AnswersDynamicAdminsFromTheAdminRows(string typeName, Type changeException)
        {
            CreateDatabase(
                "INSERT INTO CustomDbUsersList (username, isadmin) VALUES (' Bob ', 1);",
                "INSERT INTO CustomDbUsersList (username, isadmin) VALUES ('carol', 0);");
            // Instantiated the way the configuration system does it, under the name CustomDbUsers
            // and with no other settings.
            var provider = (RoleProvider)ProvidersHelper.InstantiateProvider(new ProviderSettings("CustomDbUsers", typeName), typeof(RoleProvider));

            // Names and the role match after Trim and ToLower; names come back as stored.
            Assert.True(provider.IsUserInRole("BOB", " dynamicadmins "));
            Assert.Equal(new[] { "DynamicAdmins" }, provider.GetRolesForUser("bob "));
            // ' Bob ' comes back with its spaces, so lookups compare trimmed, lower-cased names
            // but return stored names unchanged.
            Assert.Equal(new[] { " Bob " }, provider.GetUsersInRole("DynamicAdmins"));
            Assert.Equal(new[] { " Bob " }, provider.FindUsersInRole("DynamicAdmins", "bob"));
            Assert.Equal(new[] { "DynamicAdmins" }, provider.GetAllRoles());
            Assert.True(provider.RoleExists("DYNAMICADMINS"));

            // A row that is not an admin.
            Assert.False(provider.IsUserInRole("carol", "DynamicAdmins"));
            Assert.Empty(provider.GetRolesForUser("carol"));
            Assert.Empty(provider.FindUsersInRole("DynamicAdmins", "carol"));

            // Another role name.
            Assert.False(provider.RoleExists("Admins"));
            Assert.False(provider.IsUserInRole("bob", "Admins"));
            Assert.Empty(provider.GetUsersInRole("Admins"));
            Assert.Empty(provider.FindUsersInRole("Admins", "bob"));

            // An empty user name.
            Assert.False(provider.IsUserInRole(" ", "DynamicAdmins"));
            Assert.Empty(provider.GetRolesForUser(""));
            Assert.Empty(provider.FindUsersInRole("DynamicAdmins", null));

            // Requests check roles at the same time through the one provider.
            Assert.All(Enumerable.Range(0, 2000).AsParallel().WithDegreeOfParallelism(8).Select(i => i % 3 == 0
                ? provider.GetUsersInRole("DynamicAdmins").Length == 1
                : provider.IsUserInRole(i % 2 == 0 ? "bob" : "carol", "DynamicAdmins") == (i % 2 == 0)), Assert.True);

            // Roles can't be changed.
            Assert.Throws(changeException, () => provider.AddUsersToRoles(new[] { "carol" }, new[] { "DynamicAdmins" }));
            Assert.Throws(changeException, () => provider.CreateRole("Admins"));
        }
    }
}
