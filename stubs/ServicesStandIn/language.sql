-- The language database of the language service, in T-SQL: the table that the service reads and
-- that Translate.AddLangItem writes.
CREATE TABLE [language_data] (
    [project_id] UNIQUEIDENTIFIER NOT NULL,
    [lang_id] UNIQUEIDENTIFIER NOT NULL,
    [record_id] UNIQUEIDENTIFIER NOT NULL,
    [record_directory] UNIQUEIDENTIFIER NOT NULL,
    [string_key] NVARCHAR(200) NOT NULL,
    [value] NVARCHAR(MAX) NOT NULL,
    [extended] NVARCHAR(MAX) NOT NULL,
    PRIMARY KEY ([project_id], [lang_id], [string_key])
);
