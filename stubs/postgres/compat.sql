-- SQL Server names used by the program's schema, made available in PostgreSQL (loaded into template1,
-- so every database created after it has them). Part of the PostgreSQL stand-in for SQL Server.
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'datetime') THEN
        CREATE DOMAIN datetime AS timestamp;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'datetime2') THEN
        CREATE DOMAIN datetime2 AS timestamp;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql AS $$ SELECT localtimestamp $$;
CREATE OR REPLACE FUNCTION sysutcdatetime() RETURNS timestamp LANGUAGE sql AS $$ SELECT now() AT TIME ZONE 'utc' $$;
