-- Stand-in for the schema of the Jet SyncLog.mdb template: the SyncLog table as an SQLite database,
-- opened through the System.Data.OleDb stand-in (OleDb.cs). Make SyncLog.mdb from it with:
--   sqlite3 SyncLog.mdb < SyncLog.sql
-- One row per synchronized Outlook item: EntryID (hex, up to 140 characters), UpdateType
-- N (new), M (modified), U (unchanged) or D (deleted), ItemType the item's OlItemType (16-bit).
CREATE TABLE SyncLog ( -- stand-in for the Jet SyncLog table, made from stubs/Jet/SyncLog.sql
    EntryID varchar(255) NOT NULL PRIMARY KEY,
    UpdateType char(1) NOT NULL,
    ItemType smallint NOT NULL
);
