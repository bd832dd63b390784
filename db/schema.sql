-- The player table: one row per registered player (guest or Facebook), written by
-- DatabaseManager.RegisterPlayer; GetRandomPlayers draws bot opponents' profiles from it.
CREATE TABLE IF NOT EXISTS players (
	id text PRIMARY KEY,
	name text,
	login_mode text,
	photo_id integer,
	wins integer,
	loses integer,
	gold integer,
	experience integer,
	level integer NOT NULL DEFAULT 1
);
