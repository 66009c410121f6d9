-- The membership table that Mono's SQLite membership provider reads and writes (App_Data/aspnetdb.sqlite);
-- the provider does not create it.
CREATE TABLE Users (
    pId CHAR(36) NOT NULL PRIMARY KEY,
    Username VARCHAR(255) NOT NULL,
    ApplicationName VARCHAR(255) NOT NULL,
    Email VARCHAR(128) NOT NULL,
    Comment VARCHAR(128) NULL,
    Password VARCHAR(255) NOT NULL,
    PasswordQuestion VARCHAR(255) NULL,
    PasswordAnswer VARCHAR(255) NULL,
    IsApproved BOOLEAN NULL,
    LastActivityDate DATETIME NULL,
    LastLoginDate DATETIME NULL,
    LastPasswordChangedDate DATETIME NULL,
    CreationDate DATETIME NULL,
    IsOnLine BOOLEAN NULL,
    IsLockedOut BOOLEAN NULL,
    LastLockedOutDate DATETIME NULL,
    FailedPasswordAttemptCount INTEGER NULL,
    FailedPasswordAttemptWindowStart DATETIME NULL,
    FailedPasswordAnswerAttemptCount INTEGER NULL,
    FailedPasswordAnswerAttemptWindowStart DATETIME NULL
);
