using System;
using Npgsql;
using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// The player table in PostgreSQL (db/schema.sql), reached with the connection string in the
	/// LUDO_DB setting. A database that can't be reached is logged like a network error and stops
	/// nothing.
	/// </summary>
	public class DatabaseManager : MonoBehaviour {
		// The cross-promotion address (set by the scene).
		public string adAppURL;

		// Profiles of up to 3 registered players for bot seats; entries without a player stay empty.
		public string[] fakePlayerModes = new string[FakePlayerCount], fakePlayerID = new string[FakePlayerCount], fakePlayerNames = new string[FakePlayerCount];
		public int[] fakePlayerPhotoID = new int[FakePlayerCount], fakePlayerLevels = new int[FakePlayerCount];

		// A Vs4 bot game needs 3.
		const int FakePlayerCount = 3;
		const string DefaultConnection = "Host=localhost;Port=5432;Username=ludo;Password=ludo;Database=ludo";

		static string ConnectionString(){
			string setting = Environment.GetEnvironmentVariable("LUDO_DB");
			return string.IsNullOrEmpty(setting) ? DefaultConnection : setting;
		}

		//STORES A NEW PLAYER OR UPDATES THE ONE WITH THAT ID
		public void RegisterPlayer(string id, string name, string loginMode, int photoId, int wins, int loses, int gold, int experience){
			try{
				using(NpgsqlConnection connection = new NpgsqlConnection(ConnectionString())){
					connection.Open();
					using(NpgsqlCommand command = new NpgsqlCommand(
						"INSERT INTO players (id, name, login_mode, photo_id, wins, loses, gold, experience) " +
						"VALUES (@id, @name, @mode, @photo, @wins, @loses, @gold, @exp) " +
						"ON CONFLICT (id) DO UPDATE SET name = EXCLUDED.name, login_mode = EXCLUDED.login_mode, " +
						"photo_id = EXCLUDED.photo_id, wins = EXCLUDED.wins, loses = EXCLUDED.loses, " +
						"gold = EXCLUDED.gold, experience = EXCLUDED.experience", connection)){
						command.Parameters.AddWithValue("id", id);
						command.Parameters.AddWithValue("name", name);
						command.Parameters.AddWithValue("mode", loginMode);
						command.Parameters.AddWithValue("photo", photoId);
						command.Parameters.AddWithValue("wins", wins);
						command.Parameters.AddWithValue("loses", loses);
						command.Parameters.AddWithValue("gold", gold);
						command.Parameters.AddWithValue("exp", experience);
						command.ExecuteNonQuery();
					}
				}
			}
			catch(Exception e){
				Debug.Log("Database error: " + e.Message);
			}
		}

		//FILLS THE FAKE PLAYER ARRAYS WITH RANDOM REGISTERED PLAYERS, THE CALLER LEFT OUT
		public void GetRandomPlayers(string id){
			for(int i = 0; i < FakePlayerCount; i++){
				fakePlayerModes[i] = string.Empty;
				fakePlayerID[i] = string.Empty;
				fakePlayerNames[i] = string.Empty;
				fakePlayerPhotoID[i] = 0;
				fakePlayerLevels[i] = 0;
			}

			try{
				using(NpgsqlConnection connection = new NpgsqlConnection(ConnectionString())){
					connection.Open();
					using(NpgsqlCommand command = new NpgsqlCommand(
						"SELECT login_mode, id, name, photo_id, level FROM players " +
						"WHERE id <> @id ORDER BY random() LIMIT @count", connection)){
						command.Parameters.AddWithValue("id", id);
						command.Parameters.AddWithValue("count", FakePlayerCount);
						using(NpgsqlDataReader reader = command.ExecuteReader()){
							for(int i = 0; i < FakePlayerCount && reader.Read(); i++){
								fakePlayerModes[i] = reader.GetString(0);
								fakePlayerID[i] = reader.GetString(1);
								fakePlayerNames[i] = reader.GetString(2);
								fakePlayerPhotoID[i] = reader.GetInt32(3);
								fakePlayerLevels[i] = reader.GetInt32(4);
							}
						}
					}
				}
			}
			catch(Exception e){
				Debug.Log("Database error: " + e.Message);
			}
		}
	}
}
