-- The fingerprint database that Database reads, its columns in the order its queries read them.
-- Make one with: sqlite3 fingerprints.db < Database.sql
CREATE TABLE fingerprints (fingerprint_id INTEGER PRIMARY KEY, fingerprint_md5 TEXT NOT NULL, fingerprint_length INTEGER NOT NULL);
CREATE TABLE instructions (fingerprint_id INTEGER NOT NULL, instruction INTEGER NOT NULL);
CREATE TABLE variants (fingerprint_id INTEGER NOT NULL, variant_id INTEGER PRIMARY KEY, variant_name TEXT NOT NULL, variant_source TEXT NOT NULL, import_id INTEGER NOT NULL);
CREATE TABLE relocations (relocation_address INTEGER NOT NULL, relocation_id INTEGER PRIMARY KEY, relocation_symbol TEXT NOT NULL, relocation_value INTEGER NOT NULL, relocation_type INTEGER NOT NULL, variant_id INTEGER NOT NULL);
