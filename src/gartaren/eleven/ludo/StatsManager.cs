using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// Stats persist under the Wins, Loses, Exp and Gold keys. Field changes reach PlayerPrefs only
	/// through SaveData.
	/// </summary>
	public class StatsManager : MonoBehaviour {
		public int wins;
		public int loses;
		public int experience;
		public int gold;
		public int dailyGift = 1000;
		public int videoReward = 1000;
		public int singleplayerWinExp;
		public int singleplayerLoseExp;
		public int singleplayerWinGold;
		public int singleplayerLoseGold;
		public int multiplayerWinExp;
		public int multiplayerLoseExp;
		
		public ScreenManager _screenManager;

		// Use this for initialization
		void Start () {
			// Keys that were never saved read as 0.
			wins = PlayerPrefs.GetInt("Wins");
			loses = PlayerPrefs.GetInt("Loses");
			experience = PlayerPrefs.GetInt("Exp");
			gold = PlayerPrefs.GetInt("Gold");
		}
		
		//SET INITIAL PARAMETERS FOR ALL THE STATS, ONLY ONCE AT THE GAME START
		public void SetInitialStats(){
			// This overwrites any saved stats.
			wins = 0;
			loses = 0;
			experience = 1000;
			gold = 10000;
			
			SaveData();
		}
		
		//FETCH STATS FROM THE PLAYER PREFERENCES
		public void FetchData(){
			wins = PlayerPrefs.GetInt("Wins");
			loses = PlayerPrefs.GetInt("Loses");
			experience = PlayerPrefs.GetInt("Exp");
			gold = PlayerPrefs.GetInt("Gold");
		}
		
		/****************SAVE DATA FUNCTIONS****************/
		//SAVE STATS INTO THE PLAYER PREFERENCES
		private void SaveData(){
			PlayerPrefs.SetInt("Wins", wins);
			PlayerPrefs.SetInt("Loses", loses);
			PlayerPrefs.SetInt("Exp", experience);
			PlayerPrefs.SetInt("Gold", gold);
			// _screenManager must be assigned before any save. "{0:n0}" groups thousands, so 10000
			// shows as "10,000" in an English culture.
			_screenManager.goldLabel.text = "" + string.Format("{0:n0}", gold);
		}
		
		//CALLED AT THE SINGLE PLAYER GAME END WHEN THE PLAYER WINS A GAME
		//THIS CALCULATES THE REWARDS BASED ON THE RANK THE PLAYER HAS BEEN  
		public int SingleplayerWin(int rank){
			wins++;
			// rank divides the reward with integer division, so it must not be 0. With
			// singleplayerWinGold 600, rank 4 gets 150.
			experience += singleplayerWinExp/rank;
			gold += singleplayerWinGold/rank;
			
			SaveData();		
			return singleplayerWinGold/rank;
		}
		
		//CALLED AT THE SINGLE PLAYER GAME END WHEN THE PLAYER LOSES A GAME
		public int SingleplayerLose(){
			loses++;
			experience += singleplayerLoseExp;
			gold += singleplayerLoseGold;
			
			SaveData();
			return singleplayerLoseGold;
		}
		
		//CALLED AT THE MULTI PLAYER GAME END WHEN THE PLAYER WINS A GAME
		//THIS CALCULATES THE REWARDS BASED ON THE RANK THE PLAYER HAS BEEN  
		//AS WELL AS THE ROOM IN WHICH THE PLAYER WAS PLAYING
		public int MultiplayerWin(int rank, int roomNo){
			wins++;
			experience += multiplayerWinExp;
			
			int gainedGold = 0;
			// Rooms 0 to 2 have their own tier; any other number gets the top one. Rank 2 in room
			// 1 gets 1500/2 = 750.
			if(roomNo == 0){
				gainedGold = 300/rank;
			}
			else if(roomNo == 1){
				gainedGold = 1500/rank;
			}
			else if(roomNo == 2){
				gainedGold = 3000/rank;
			}
			else{
				gainedGold = 15000/rank;
			}
			
			gold += gainedGold;
			
			SaveData();
			return gainedGold;
		}
		
		//CALLED AT THE MULTI PLAYER GAME END WHEN THE PLAYER LOSES A GAME
		public int MultiplayerLose(){
			loses++;
			experience += multiplayerLoseExp;

			SaveData();
			return 0;
		}
		
		//CALLED AT THE MULTI PLAYER GAME START WHEN THE PLAYER START THE GAME
		//TO DEDUCT THE FIXED GOLD COINS FROM THE PLAYER'S ACCOUNT
		public void DeductCoins(int roomNo){
			// The fee is subtracted unconditionally, so the caller must make sure gold covers it.
			// These tiers pair with the ones in MultiplayerWin.
			if(roomNo == 0){
				gold -= 100;
			}
			else if(roomNo == 1){
				gold -= 500;
			}
			else if(roomNo == 2){
				gold -= 1000;
			}
			else{
				gold -= 5000;
			}

			SaveData();
		}

		//CALLED WHEN THE PLAYER RECIEVES A GIFT
		public void RecieveGift(){
			gold += dailyGift;
			SaveData();
		}

		//CALLED WHEN THE PLAYER RECIEVES A VIDEO REWARD
		public void VideoReward(){
			gold += videoReward;
			SaveData();
		}
	}
}
