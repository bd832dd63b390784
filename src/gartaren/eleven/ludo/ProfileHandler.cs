using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// The four player panels of the game screen. Every array holds 4 entries in the board's team
	/// order: 0 Blue, 1 Red, 2 Green, 3 Yellow.
	/// </summary>
	public class ProfileHandler : MonoBehaviour {
		public GameObject[] playerProfileObjects;
		public UI2DSprite[] playerDPs;
		public GameObject[] diceObjects;
		public UIButton[] rollButtons;
		public GameObject[] giftButtons;
		public Animation[] diceAnims;
		public UILabel[] playerNames;
		public UILabel[] playerLevels;
	}
}
