/*
 * Picks and plays a move for a computer-controlled Ludo team after the dice roll. OnAIMove is the
 * entry point; in fake multiplayer on a non-player turn it first waits for the roll to finish,
 * then AICalc loads the moving team's pieces from BoardManager and chooses one to play. On a 6 the
 * first asleep piece is freed; otherwise a random movable piece is drawn, which a cheat index
 * (only on a 6) and then CalculateSmartMove's tiered search may replace. When nothing can move,
 * NoPossibleMoves passes the turn on through GameManager.PostMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using Debug = UnityEngine.Debug;

namespace gartaren.eleven.ludo {
	public class AIManager : MonoBehaviour {
		public GameManager _gameManager;
        public MovesManager _moves;
		public BoardManager _board;
		public CheatManager _cheats;

		/// <summary>
		/// Reset on every AICalc and then read from the CheatManager entry of the moving team: slot
		/// 0 Blue, 1 Red, 2 Green, 3 Yellow.
		/// </summary>
		[HideInInspector]
        public bool hasCheatEnabled;

		/// <summary>
		/// Counts CalculateSmartMove calls; it is used only in that method's log header.
		/// </summary>
		int turn = 0;

		/// <summary>
		/// One generator kept for the object's lifetime and shared by every random fallback pick.
		/// </summary>
		System.Random r = new System.Random();

		/// <summary>
		/// Does nothing once the game is over, so no piece is moved or turn passed after that.
		/// </summary>
		public void OnAIMove(GameRules.Team currentTeam) {
            if(_gameManager.GameOver)
            	return;

            if(_gameManager._screenManager.fakeMultiplayer && !_gameManager.IsPlayerTurn()) {
				StartCoroutine(DelayAICalc(currentTeam));
            } else {
				AICalc(currentTeam);
			}
		}

		/// <summary>
		/// Polls every 0.1 seconds until the board clears waitForRollToComplete, so the choice is
		/// made against the final dice value.
		/// </summary>
		IEnumerator DelayAICalc(GameRules.Team currentTeam) {
			while(_gameManager._board.waitForRollToComplete) {
				yield return new WaitForSeconds(0.1f);
			}
			AICalc(currentTeam);
		}

		/// <summary>
		/// Chooses a piece slot (0 to 3) for the moving team and calls OnPlayPiece on it, or starts
		/// NoPossibleMoves when no piece can move.
		/// </summary>
		void AICalc(GameRules.Team currentTeam) {
			GameObject[] currentTeamPieceBases = new GameObject[4];
			PieceManager[] currentTeamPieceManagers = new PieceManager[4];
			
			hasCheatEnabled = false;

			// If no case matches, the arrays keep the empty four-slot values created above.
			switch(currentTeam) {
				case GameRules.Team.Blue:
					currentTeamPieceBases = _board.bluePieceObjects;
					currentTeamPieceManagers = _board.bluePieces;
					hasCheatEnabled = _cheats.Team[0].IsCheatOn();
					break;
				case GameRules.Team.Red:
					currentTeamPieceBases = _board.redPieceObjects;
					currentTeamPieceManagers = _board.redPieces;
					hasCheatEnabled = _cheats.Team[1].IsCheatOn();
					break;
				case GameRules.Team.Green:
					currentTeamPieceBases = _board.greenPieceObjects;
					currentTeamPieceManagers = _board.greenPieces;
					hasCheatEnabled = _cheats.Team[2].IsCheatOn();
					break;
				case GameRules.Team.Yellow:
					currentTeamPieceBases = _board.yellowPieceObjects;
					currentTeamPieceManagers = _board.yellowPieces;
					hasCheatEnabled = _cheats.Team[3].IsCheatOn();
					break;
			}


			List<int> awakePieces = new List<int>();

			// On a 6, freeing an asleep piece comes before moving any awake one; the scan takes
			// the lowest asleep slot.
			if(_gameManager.IsA6()) {
				int asleepPiece = -1;
				for (int i = 0; i < 4; i++) {
					if(currentTeamPieceManagers[i].IsAsleep()) {
						asleepPiece = i;
						break;
					}
				}

				if(asleepPiece == -1) {
					for (int j = 0; j < 4; j++) {
						// A piece counts only if it is awake and MovesManager reports a valid move
						// for the current roll.
						if(currentTeamPieceManagers[j].IsAwake() && _moves.AwakePieceHasValidMove(currentTeamPieceManagers[j])) {
							awakePieces.Add(j);
						}
					}

					if(awakePieces.Count != 0) {
						// Random fallback, used only when neither the cheat nor CalculateSmartMove
						// replaces it.
						asleepPiece = awakePieces[r.Next(0, awakePieces.Count)];
						
						// CheatPieceIndex gives a slot number, not a position in awakePieces, and
						// is still overridden below whenever CalculateSmartMove returns a
						// position.
						if(hasCheatEnabled && !_gameManager.IsBlueTurn()) {
							asleepPiece = CheatPieceIndex();
						}

						// The result is a position in awakePieces; with awakePieces [1, 3], a
						// return of 1 plays slot 3.
						int index = CalculateSmartMove(awakePieces, currentTeamPieceManagers);
						if(index != -1) {
							asleepPiece = awakePieces[index];
						}

						currentTeamPieceManagers[asleepPiece].OnPlayPiece();
					} else {
						// A 6 is stored as 7 before NoPossibleMoves starts; that coroutine repeats
						// the same conversion after its waits.
						if(GameRules.diceValue == 6) {
							GameRules.diceValue = 7;
						}
						StartCoroutine(NoPossibleMoves());
					}
				} else {
					currentTeamPieceManagers[asleepPiece].OnPlayPiece();
				}
			} else {
				int awakePiece = -1;
				for (int j = 0; j < 4; j++) {
					if(currentTeamPieceManagers[j].IsAwake() && _moves.AwakePieceHasValidMove(currentTeamPieceManagers[j])) {
						awakePieces.Add(j);
					}
				}

				if(awakePieces.Count != 0) {
					awakePiece = awakePieces[r.Next(0, awakePieces.Count)];
					if(awakePiece != -1) {
						int index = CalculateSmartMove(awakePieces, currentTeamPieceManagers);
						if(index != -1) {
							awakePiece = awakePieces[index];
						}
						currentTeamPieceManagers[awakePiece].OnPlayPiece();
					} else {
						if(GameRules.diceValue == 6) {
							GameRules.diceValue = 7;
						}
						StartCoroutine(NoPossibleMoves());
					}
				} else {
					if(GameRules.diceValue == 6) {
						GameRules.diceValue = 7;
					}
					StartCoroutine(NoPossibleMoves());
				}
			}
		}

		void PrintLog(string message, Color color) {
			Debug.Log(message);
		}

		/// <summary>
		/// Tries tiers in order (capture, exact finish, safe tile, landing near an opponent,
		/// furthest piece, rearmost piece) and returns from the first tier that picks. The result
		/// is a position in awakePieces, or -1 when every tier passes.
		/// </summary>
		private int CalculateSmartMove(List<int> awakePieces, PieceManager[] pieceManagers) {
			PrintLog("Turn: " + (turn++) + "----------------------------------------------", Color.magenta);

			int piece = -1;
			int aSize = awakePieces.Count;

			Color colorBlue =  new Color(0.2f,0.2f,1);
			Color colorGreen = new Color(0.4f,1,0.4f);
			Color colorRed =  new Color(1,0.2f,0.2f);

			// Get team moves
			List<int> moves = new List<int>();
			// The team's path list maps a path index (a piece's GetIndex) to a board tile index,
			// so a piece at path index 10 rolling 4 lands on _board.tiles[moves[14]].
			if(_gameManager.IsBlueTurn()) {
				moves = _gameManager._movesHandler.blueMoves;
			} else if(_gameManager.IsRedTurn()) {
				moves = _gameManager._movesHandler.redMoves;
			} else if(_gameManager.IsGreenTurn()) {
				moves = _gameManager._movesHandler.greenMoves;
			} else {
				moves = _gameManager._movesHandler.yellowMoves;
			}

			// Check for smash
			PrintLog("Smash AI block", colorRed);
            bool smashPossible = false;
            // Any exception inside a tier ends that tier's scan and keeps whatever piece it had
            // already chosen.
            try {
                for (int i = 0; i < aSize; i++) {
                    if(smashPossible) {
                        break;
                    }
                    // A piece in the home stretch (index above 50) can't capture; the scan goes on.
                    if(pieceManagers[awakePieces[i]].GetIndex() > 50) {
                        continue;
                    }
                    PrintLog("Current Tile: " + moves[pieceManagers[awakePieces[i]].GetIndex()] + "; Final Tile: " + moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue] + "; Has child: " + _board.tiles[moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileContentParent.childCount + "; Tile status: " + _board.tiles[moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileProperty, colorBlue);
                    // A capture needs a piece on the landing tile whose team differs and a landing
                    // tile that is not Safe; only the first child of the tile is checked.
                    if(_board.tiles[moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileContentParent.childCount > 0 && (_board.tiles[moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != pieceManagers[i].Team && _board.tiles[moves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileProperty != GameRules.TileStatus.Safe)) {
                        PrintLog("Smash possible: " + i, colorGreen);
                        smashPossible = true;
                        piece = i;
                    }
                }
            } catch(Exception exception) {
            }

			if(piece != -1) {
				return piece;
			}

			// Check for send to home
			PrintLog("Send home AI block", colorRed);
            bool homePossible = false;
            try {
                for (int j = 0; j < aSize; j++) {
                    if(homePossible) {
                        break;
                    }
                    PrintLog("Final Tile: " + (pieceManagers[awakePieces[j]].GetIndex() + GameRules.diceValue), colorBlue);
                    // Chosen when the move ends exactly on path index 56, e.g. a piece at 52
                    // rolling 4.
                    if (pieceManagers[awakePieces[j]].GetIndex() + GameRules.diceValue == 56) {
                        PrintLog("Send home: " + j, colorGreen);
                        homePossible = true;
                        piece = j;
                    }
                }
            } catch(Exception exception) {
            }

            if(piece != -1) {
                return piece;
            }

			// Check for safe zone
			PrintLog("Safe zone AI block", colorRed);
            bool safeZonePossible = false;
			try {
                for (int k = 0; k < aSize; k++) {
                    if(safeZonePossible) {
                        break;
                    }
                    // Landings past path index 50 are skipped, so only tiles on the shared track
                    // are tested for Safe.
                    if(pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue > 50) {
                        continue;
                    }
                    PrintLog("Index: " + moves[pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue] + "; Tile property: " + _board.tiles[moves[pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue]].tileProperty + "; Tile name: " + _board.tiles[moves[pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue]].gameObject.name, colorBlue);
                    if (_board.tiles[moves[pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue]].tileProperty == GameRules.TileStatus.Safe) {
                        PrintLog("Safe zone: " + moves[pieceManagers[awakePieces[k]].GetIndex() + GameRules.diceValue], colorGreen);
                        safeZonePossible = true;
                        piece = k;
                    }
                }
            } catch(Exception exception) {
            }
            
            if(piece != -1) {
                return piece;
            }

			// Check for getting close to opponent
			try {
                PrintLog("Get close to opponent AI block", colorRed);
                bool closeToOpponent = false;
                for (int l = 0; l < aSize; l++) {
                    // Looks one to three steps past the landing tile; with the piece at 40 and a
                    // roll of 5 it checks path indices 46, 47 and 48, and stops once the index
                    // would reach 57.
                    for (int k = 1; k < 4; k++) {
                        PrintLog("Close To Oppn Index: " + (pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k), Color.magenta);
                        if(closeToOpponent || pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k >= 57) {
                            break;
                        }
                        PrintLog("Initial Index: " + moves[pieceManagers[awakePieces[l]].GetIndex()] + "\nk: " + k + "; Close to opponent - Index: " + moves[pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k] + "; Child count: " + _board.tiles[moves[pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k]].tileContentParent.childCount, colorBlue);
                        // The piece is picked only if DontPassOppn finds no opponent between its
                        // current tile and its landing tile.
                        if (_board.tiles[moves[pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k]].tileContentParent.childCount > 0 && _board.tiles[moves[pieceManagers[awakePieces[l]].GetIndex() + GameRules.diceValue + k]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != pieceManagers[l].Team && !DontPassOppn(pieceManagers[awakePieces[l]], moves)) {
                            PrintLog("Got close to opponent: " + l, colorGreen);
                            closeToOpponent = true;
                            piece = l;
                        }
                    }
                }
            } catch(Exception exception) {
            }

            if(piece != -1) {
                return piece;
            }
            
			// Check for furthest piece
			PrintLog("Further most piece AI block", colorRed);
			// furthestIndex starts at 0 and the comparison is strict, so a piece at index 0 is never
			// picked in this tier.
			int furthestIndex = 0;
            try {
                for (int m = 0; m < aSize; m++) {
                    int index = pieceManagers[awakePieces[m]].GetIndex();
                    // A move counts only if it stays below path index 57 and passes no opponent.
                    if (index > furthestIndex && pieceManagers[awakePieces[m]].GetIndex() + GameRules.diceValue < 57 && !DontPassOppn(pieceManagers[awakePieces[m]], moves)) {
                        furthestIndex = index;
                        piece = m;
                    }
                }
            } catch(Exception exception) {
            }

            if(piece != -1) {
                PrintLog("Further most piece: " + piece, colorGreen);
                return piece;
            }

			// Worst case scenario way out
			PrintLog("Expendable piece AI block", colorRed);
			// Starts from the first candidate and needs a strictly lower index to change, so when
			// the first candidate is already rearmost this tier leaves piece at -1.
			int minIndex = pieceManagers[awakePieces[0]].GetIndex();
            for (int m = 0; m < aSize; m++) {
				int index = pieceManagers[awakePieces[m]].GetIndex();
                if (index < minIndex && pieceManagers[awakePieces[m]].GetIndex() + GameRules.diceValue < 57) {
					Debug.Log("Min Index: " + minIndex + "; Current Index: " + index);
                    minIndex = index;
                    piece = m;
                }
            }

            PrintLog("Expenable piece: " + piece, colorGreen);

            if(piece != -1) {
                return piece;
            }
            return -1;
		}

		/// <summary>
		/// Returns true when any tile from the piece's current path index through its landing
		/// index, both ends included, has a piece of another team as the first child.
		/// </summary>
		bool DontPassOppn(PieceManager piece, List<int> moves)
		{
			int oldIndex = piece.GetIndex();
			GameRules.Team team = piece.Team;

			int finalIndex = oldIndex + GameRules.diceValue;

			bool opponentOnPath = false;

			// The range includes the current tile, so a roll of 3 from index 20 checks indices 20
			// to 23.
			for (int i= oldIndex; i<=finalIndex; i++)
			{
				if (!opponentOnPath)
				{
					if (_board.tiles[moves[i]].tileContentParent.childCount > 0 && _board.tiles[moves[i]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != team)
					{
						Debug.Log("Found opponent");
						opponentOnPath = true;
					}

				}
				
			}

			return opponentOnPath ;
			
		}

		/// <summary>
		/// Returns the cheat slot for Red, Green or Yellow from CheatManager entries 1 to 3, and 0
		/// on any other turn.
		/// </summary>
		private int CheatPieceIndex () {
			if(_gameManager.IsRedTurn()) {
				return _cheats.Team[1].CheatPieceIndex();
			} else if(_gameManager.IsGreenTurn()) {
				return _cheats.Team[2].CheatPieceIndex();
			} else if(_gameManager.IsYellowTurn()) {
				return _cheats.Team[3].CheatPieceIndex();
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Dims the dice, waits for the roll animation, adds the round timer delay outside online
		/// play, then passes the turn through PostMove.
		/// </summary>
		IEnumerator NoPossibleMoves() {
			_gameManager._board.DimDice();
			while(_board.isRolling) {
				yield return new WaitForSeconds(0.1f);
			}

			if(!_gameManager.IsOnlineMultiplayer()) {
				yield return new WaitForSeconds(_gameManager.roundTimer);
			}

			if(GameRules.diceValue == 6) {
				GameRules.diceValue = 7;
			}

			// Clearing isLocalPlayerMove before the RPC means a later pass in the same move does
			// not send OnPostMove to other players a second time.
			if(_gameManager.IsOnlineMultiplayer() && _moves.isLocalPlayerMove) {
				_moves.isLocalPlayerMove = false;
				_gameManager._photon.photonView.RPC("OnPostMove", PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue);
			}

			_gameManager.PostMove();
		}

		/// <summary>
		/// Clears roundStarted before starting the same hand-off that AICalc uses when no piece can
		/// move.
		/// </summary>
		public void CallNoPossibleMoves() {
			_gameManager.roundStarted = false;
			StartCoroutine(NoPossibleMoves());
		}
    }
}
