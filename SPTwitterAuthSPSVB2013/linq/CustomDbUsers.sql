-- Schema of the CustomDbUsers database read by the CustomDbUsersRP role providers:
-- a row with isadmin = 1 puts its user in the role DynamicAdmins.
CREATE TABLE CustomDbUsersList (
    username NVARCHAR(256) NOT NULL PRIMARY KEY,
    isadmin INT NOT NULL DEFAULT 0
);
