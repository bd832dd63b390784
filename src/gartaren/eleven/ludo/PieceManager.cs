using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// State, input and on-board scale of a single Ludo piece.
	/// </summary>
	public class PieceManager : MonoBehaviour {

		//Public members
		public GameRules.Team Team;								//Team to which this piece belongs to
		public GameRules.TeamHandler Handler;					//Player dependency
		public GameRules.PieceStatus PieceStatus;				//Status of the piece
		[HideInInspector]
		public int ID;											//ID according to its index
		public UI2DSprite pieceSprite;				
		public UI2DSprite pieceShadeSprite;			
		public BoxCollider pieceCollider;				
		public UIButton pieceButton;		
		public UILabel pieceIDIndicator;
		public GameObject piecePlayableIndicator;
		public TileManager currentTileParent;
		public GameManager _gameManager;
		//Piece Part Sprites
		public UI2DSprite piecePartOne;
		public UI2DSprite piecePartTwo;
		public UI2DSprite piecePartThree;

		//Private

		//index in a queue which it is stacked in, -1 for not stacked
		int index = -1;
		
		//Scale Vectors to be used
		Vector3 scale_75 = new Vector3 (0.75f, 0.75f , 1f);
		Vector3 scale_50 = new Vector3 (0.5f, 0.5f , 1f);
		Vector3 scale_1 = new Vector3 (1f, 1f , 1f);
		Vector3 scaleOne = new Vector3(1f , 1f , 1f);
		Vector3 scale3Quater = new Vector3(0.75f , 0.75f , 0.75f);
		Vector3 scaleHalf = new Vector3(0.5f , 0.5f , 0.5f);

		Transform pieceTrans;
		Vector3 previousScale;
		TileManager previousTile;
		
		
		/// <summary>
		/// Sets all the properties of a peice
		/// </summary>
		/// <param name="pieceTeam">Piece team.</param>
		/// <param name="pieceColor">Piece color.</param>
		/// <param name="pieceID">Piece I.</param>
		/// <param name="gameManager">Game manager.</param>
		/// <param name="pieceHandler">Piece handler.</param>
		public void SetPieceProperties(GameRules.Team pieceTeam , Color pieceColor , int pieceID , GameManager gameManager , GameRules.TeamHandler pieceHandler)
		{
			Team = pieceTeam;
			pieceSprite.color = pieceColor;
			ID = pieceID;
			_gameManager = gameManager;
			pieceIDIndicator.text = string.Empty + ID;
			// Pieces of a Dependent handler never take input.
			if(pieceHandler == GameRules.TeamHandler.Dependent)
			{
				pieceCollider.enabled = false;
				pieceButton.enabled = false;
			}
			else
			{
				if(!_gameManager._photon.IsLocalPlayer(_gameManager.OnlineTag))
				{
					pieceCollider.enabled = false;
					pieceButton.enabled = false;
				}
			}
		}
		void Awake()
		{
			if(pieceTrans == null)
			{
				pieceTrans = GetComponent<Transform>();
			}
		}

		/// <summary>
		/// Sets the piece index.
		/// </summary>
		/// <param name="newIndex">New index.</param>
		public void SetIndex(int newIndex)
		{
			index = newIndex;
		}
		
		/// <summary>
		/// Gets the piece index.
		/// </summary>
		/// <returns>The index.</returns>
		public int GetIndex()
		{
			return index;
		}
		
		/// <summary>
		/// Keeps housed pieces at their housed scale
		/// </summary>
		void Update()
		{
			// Forces housed pieces back to 0.75 scale whenever stacking changes it. The check
			// avoids writing the scale every frame.
			if(PieceStatus == GameRules.PieceStatus.Housed)
			{
				if(pieceTrans.localScale != scale_75)
				{
					Debug.Log("PieceManager Update loop called");
					pieceTrans.localScale = scale_75;
				}
			}
			
		}

		
		/// <summary>
		/// Raises the piece action event.
		/// </summary>
		public void OnPlayPiece()
		{
			// Only pieces of the team whose turn it is respond. A sleeping piece can be played
			// only when the A6 rule is set, and it is woken before the GameManager is told.
			if(IsPlayerTurn())
			{

				//Check if move A6 rule is set
				if(_gameManager.IsA6() && IsAsleep())
				{

					PieceStatus = GameRules.PieceStatus.Awake;
					_gameManager.OnPiecePlayed(ID);
				}
				else if(!IsAsleep())
				{
					_gameManager.OnPiecePlayed(ID);
				}


			}
		}

		/// <summary>
		/// Determines whether this instance is asleep .
		/// </summary>
		/// <returns><c>true</c> if this instance is asleep; otherwise, <c>false</c>.</returns>
		public bool IsAsleep()
		{
			if(PieceStatus == GameRules.PieceStatus.Sleep)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is awake .
		/// </summary>
		/// <returns><c>true</c> if this instance is awake; otherwise, <c>false</c>.</returns>
		public bool IsAwake()
		{
			if(PieceStatus == GameRules.PieceStatus.Awake)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Determines whether is the turn of current player.
		/// </summary>
		/// <returns><c>true</c> if this instance is player turn; otherwise, <c>false</c>.</returns>
		public bool IsPlayerTurn()
		{
			if(Team == _gameManager.CurrentTurn)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Puts the piece to sleep
		/// </summary>
		public void PutToSleep()
		{
			// Clearing the tile makes PiecePlayed skip stack scaling for this piece.
			PieceStatus = GameRules.PieceStatus.Sleep;
			currentTileParent = null;
		}

		/// <summary>
		/// A function to set the pieces who are eligible to be moved according to the current dice value
		/// </summary>
		public void SetPlayablePiece()
		{
			// Records the tile and scale the piece has before it moves.
			piecePlayableIndicator.SetActive(true);
			pieceCollider.enabled = true;
			// Fetched again in case this runs before Awake.
			if(pieceTrans == null)
			{
				pieceTrans = GetComponent<Transform>();
			}
			previousTile = currentTileParent;
			previousScale = pieceTrans.localScale;
		}

		/// <summary>
		/// Sets the piece unplayable ( Piece cant be played for the turn )
		/// </summary>
		public void SetUnplayablePiece()
		{
			piecePlayableIndicator.SetActive(false);
			pieceCollider.enabled = false;
		}

		/// <summary>
		/// Set playable properties after the piece is played
		/// </summary>
		public void PiecePlayed()
		{
			
			piecePlayableIndicator.SetActive(false);
			if(pieceTrans == null)
			{
				pieceTrans = GetComponent<Transform>();
			}
			if(currentTileParent != null)
			{
				// The count includes this piece. Two pieces on a tile scale to 0.75 and three or
				// more to 0.5. A lone piece keeps its current scale.
				int numberOfPieces = currentTileParent.tileContentParent.childCount;
				if(numberOfPieces == 2)
				{
					pieceTrans.localScale = scale3Quater;
				}
				else if(numberOfPieces > 2)
				{
					pieceTrans.localScale = scaleHalf;
				}
			}


		}

		/// <summary>
		/// Records tile and scale like SetPlayablePiece, then restores full size. pieceTrans must
		/// already be set by Awake.
		/// </summary>
		public void SetScaleOne()
		{
			previousTile = currentTileParent;
			previousScale = pieceTrans.localScale;
			pieceTrans.localScale = scaleOne;
		}


	}
}
