using UnityEngine;

namespace gartaren.eleven.ludo{
	/*ONE TEAM'S CHEAT CONTROL, READ FROM ITS WIDGETS IN THE CHEAT PANEL*/
	public class CheatTeam : MonoBehaviour {
		public UIToggle cheatToggle;
		//The roll forced on this team
		public UIInput rollInput;
		//The piece the AI must play for this team
		public UIInput pieceInput;

		public bool IsCheatOn(){
			return cheatToggle.value;
		}

		public int CheatRoll(){
			return int.Parse(rollInput.value);
		}

		public int CheatPieceIndex(){
			return int.Parse(pieceInput.value);
		}
	}
}
