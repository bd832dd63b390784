using UnityEngine;

namespace gartaren.eleven.ludo{
	/*THE CHEAT PANEL: ONE CONTROL PER TEAM IN THE BOARD'S ORDER (BLUE, RED, GREEN, YELLOW)*/
	public class CheatManager : MonoBehaviour {
		public CheatTeam[] Team;
	}
}
