namespace gartaren.eleven.ludo{
	/*THE RULES' VOCABULARY SHARED BY EVERY PART OF THE GAME, AND THE VALUE OF THE LAST ROLL*/
	public static class GameRules {

		//Turns run in this order; None stands for no team (no winner yet)
		public enum Team { Blue, Red, Green, Yellow, None }

		//Who moves a team's pieces
		public enum TeamHandler { Player, AI, Player1, Player2, Player3, Player4, Dependent }

		//Pieces start asleep in their base
		public enum PieceStatus { Sleep, Awake, Housed }

		public enum TileStatus { Empty, Occupied, Safe }

		public enum Modes { Singleplayer, LocalMultiplayer, OnlineMultiplayer, PrivateOnlineMultiplayer }

		public enum Versus { Vs2, Vs3, Vs4 }

		//Seat of a player in an online room, in the order of joining
		public enum OnlinePlayerTag { Player1, Player2, Player3, Player4 }

		//The value of the current roll, shared by the board, the moves and the AI
		public static int diceValue;
	}
}
