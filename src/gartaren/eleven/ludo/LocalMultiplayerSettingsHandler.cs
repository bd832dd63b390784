using UnityEngine;

namespace gartaren.eleven.ludo{
	/*THE LOCAL-PLAY SETTINGS SCREEN: THE SEAT LAYOUT FOR TWO AND THREE PLAYERS AND THE PLAYERS' NAMES.
	THE PLAYER COUNT IS GameManager.Versus*/
	public class LocalMultiplayerSettingsHandler : MonoBehaviour {
		public GameManager _gameManager;
		public int SelectedSet;
		public int SelectSetx3;
		public UILabel blueTeamName;
		public UILabel redTeamName;
		public UILabel greenTeamName;
		public UILabel yellowTeamName;
		//Names 0 to 2 for the first three-player layout, 3 to 5 for the other
		public UILabel[] select3PlayerNames;

		//PLAY BUTTON: the seats that take no part are marked finished, as TriggerResetGame does from
		//the same settings, so they get no pieces and no turns; then the game starts
		public void OnPlay(){
			bool vs2 = _gameManager.IsVs2();
			bool vs3 = _gameManager.IsVs3();
			bool firstOfTwo = SelectedSet == ConstDecl.TwoPlayerButton_alternative1;
			bool firstOfThree = SelectSetx3 == ConstDecl.ThreePlayerButton_alternative1;

			_gameManager.blueHasFinishedGame = (vs2 && !firstOfTwo) || (vs3 && !firstOfThree);
			_gameManager.redHasFinishedGame = vs2 && firstOfTwo;
			_gameManager.greenHasFinishedGame = vs2 && !firstOfTwo;
			_gameManager.yellowHasFinishedGame = (vs2 && firstOfTwo) || (vs3 && firstOfThree);

			_gameManager.LaunchLocalMultiplayerGame();
		}
	}
}
