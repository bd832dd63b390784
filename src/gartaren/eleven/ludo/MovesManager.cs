using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace gartaren.eleven.ludo
{
    using Team = GameRules.Team;
    using TileStatus = GameRules.TileStatus;
    using PieceStatus = GameRules.PieceStatus;

    /// <summary>
    /// Holds little move state beyond the flags below. GameRules.diceValue is the shared dice value
    /// that every calculation reads, and captures, housing and the no-move path may overwrite it.
    /// </summary>
    public class MovesManager : MonoBehaviour 
    {
        
        // Managers
        public GameManager _gameManager;
        /// <summary>
        /// Source of the four per-team lists of tile ids. A piece's index is a position in its
        /// team's list, and -1 marks a piece that is not on the path.
        /// </summary>
        public MovesHandler _movesHandler;
        /// <summary>
        /// Supplies tile managers and tile transforms, both indexed by the tile ids from those
        /// lists. It also supplies the freeRoam, regionHomes and pieceParentGrids parents that
        /// pieces are moved between.
        /// </summary>
        public BoardManager _board;
        public AIManager _AI;

        // Bools
        [HideInInspector]
        public bool isLocalPlayerMove = false;
        public bool WaitForCallback = false;
        /// <summary>
        /// Set by OnMove when the last hop lands exactly on the final index of the list, and read
        /// by PerformMoves to pick the house branch. OnMove and OnHousePiece clear it.
        /// </summary>
        bool housePiece = false;
        int callCounts = 0;
        /// <summary>
        /// Raised by PieceScaleAnim while a hop tween runs. PerformMoves polls it before placing
        /// the piece on its tile.
        /// </summary>
        bool isAnimating = false;
        /// <summary>
        /// Raised by TweenPieceHome while a captured piece walks back. PerformMoves waits on it
        /// before ending the move.
        /// </summary>
        public bool isSendingHome = false;
        /// <summary>
        /// Handle of the latest PerformMoves coroutine, kept for StopPerformMoves.
        /// </summary>
        Coroutine performMoves;

        // animations
        float animationTimer = 0.25f;
        /// <summary>
        /// Stack scales: 0.75 for two pieces on a tile, 0.5 for three or more, and 1 for a lone or
        /// travelling piece.
        /// </summary>
        Vector3 scale3Quater = new Vector3 (0.75f, 0.75f, 0.75f);
        Vector3 scaleHalf = new Vector3(0.5f, 0.5f, 0.5f);
        public Vector3 scaleOne = new Vector3(1, 1 ,1);
        /// <summary>
        /// Local positions inside each team's regionHomes parent that a housing piece tweens to.
        /// All four are the parent's origin.
        /// </summary>
        Vector3 blueHouse = new Vector3(0f,0f,0f), redHouse = new Vector3(0f,0f,0f), greenHouse = new Vector3(0f,0f,0f), yellowHouse = new Vector3(0f,0f,0f);
 
        Vector3 scaleMidTrans = new Vector3(1.5f, 1.5f, 1f); // value of mid animation pos
        
        float parts = 0.00125f;
        /// <summary>
        /// Two halves make one hop of 0.25 s, the same as animationTimer, so each hop roughly ends
        /// when PerformMoves starts the next one.
        /// </summary>
        float animTimerHalf = 0.125f; // timer for one duration of spilt animation
        /// <summary>
        /// Scale given to a housed piece; unlike scale3Quater, z stays at 1.
        /// </summary>
        Vector3 scale_75 = new Vector3(0.75f,0.75f,1f); 
        /// <summary>
        /// Target local position for a captured piece moving into its slot.
        /// </summary>
        Vector3 vectZero = Vector3.zero;

        #region MOVES CALCULATION

        /// <summary>
        /// Entry point for a chosen piece. It rejects rolls where the index plus diceValue is not
        /// below 57, builds the tile-id list (one entry for a wake, otherwise one per pip), and
        /// returns early on null or empty. Otherwise it broadcasts the move if it is local and
        /// online, then hands the list to PerformMoves.
        /// </summary>
        public void CalculateMoves(int currentIndex, GameObject pieceObject, Transform pieceTrans, PieceManager pieceManager)
        {
            List<int> moves = new List<int>();

            // Check for awake and valid moves else return
            if(! AwakePieceHasValidMove(pieceManager))
            {
                // Exiting here, before any list is built, means no RPC or coroutine starts for a
                // rejected roll.
                return;
            }
            
            //On wake
            if(currentIndex == -1)
            {
                // Entering the board always takes exactly one step, to the first tile id of the
                // current team's list, whatever the dice shows.
                moves = OnWakePiece(moves);
            }
            // On normal dice roll
            else
            {
                // OnMove also decides whether this move ends in the house, through the housePiece
                // field.
                moves = OnMove(moves, currentIndex);
            }

            //Do nothing for -1
            if(moves == null)
                return;

            // OnWakePiece always adds one entry, and OnMove adds diceValue entries, so the list is
            // empty only when diceValue is zero or below.
            if(moves.Count != 0)
            {
                // Send Moves to other players
                if (_gameManager.IsOnlineMultiplayer () && this.isLocalPlayerMove == true)
                {
                    // Remote clients receive the piece ID, turn, dice value and online tag so they
                    // can replay the same move. Only the client whose isLocalPlayerMove is set
                    // sends it.
                    _gameManager._photon.photonView.RPC("OnMove", PhotonTargets.Others, pieceManager.ID, _gameManager.CurrentTurn, GameRules.diceValue, _gameManager.OnlineTag);
                }

                // The coroutine handle is kept so StopPerformMoves can cancel this move.
                WaitForCallback = true;
                // callback called in PerformMoves.
                performMoves = StartCoroutine(PerformMoves(pieceObject, pieceTrans, moves, pieceManager));              
            }
        }

        /// <summary>
        /// Picks the list by whose turn it is, not by the piece's own team, so the piece passed in
        /// is expected to belong to the current turn's team.
        /// </summary>
        List<int> OnWakePiece(List<int> moves)
        {
            if (_gameManager.IsBlueTurn())
            {
                moves.Add(_movesHandler.blueMoves[0]);
            }
            else if (_gameManager.IsRedTurn())
            {
                moves.Add(_movesHandler.redMoves[0]);
            }
            else if(_gameManager.IsGreenTurn())
            {
                moves.Add(_movesHandler.greenMoves[0]);
            }
            else
            {
                // Any turn that is not blue, red or green falls through to yellow.
                moves.Add(_movesHandler.yellowMoves[0]);
            }

            return moves;
        }
        
        /// <summary>
        /// Returns the tile ids for each hop from the index after currentIndex up to currentIndex +
        /// diceValue. It returns null when that passes the end of the list, and sets housePiece
        /// when it lands exactly on the last index.
        /// </summary>
        List<int> OnMove(List<int> moves, int currentIndex)
        {
            // Reset first, so a value left over from an earlier move cannot send this move down
            // the house branch.
            housePiece = false;
            int finalIndex = 0;
            // For example, index 3 with a roll of 4 gives a final index of 7.
            finalIndex = GameRules.diceValue + currentIndex;
            // Overshooting returns null, which CalculateMoves treats as no move. The bound comes
            // from blueMoves for every team, so the four lists are taken to have one length.
            if (finalIndex > _movesHandler.blueMoves.Count - 1)
            {
                return null;
            }
                        
            // Landing exactly on the last index is the only way to house a piece. If the list had
            // 10 entries, index 6 plus a roll of 3 would reach index 9 and house it, while a roll
            // of 4 would return null above.
            if (finalIndex == _movesHandler.blueMoves.Count-1)
            {
                housePiece = true;
            }

            // movesRef only points at one of the handler's lists. Entries are copied into the
            // moves list, so the handler's lists are never changed.
            List<int> movesRef = new List<int>();
            if (_gameManager.IsBlueTurn())
            {
                movesRef = _movesHandler.blueMoves;
            }
            else if (_gameManager.IsRedTurn())
            {
                movesRef = _movesHandler.redMoves;
            }
            else if (_gameManager.IsGreenTurn())
            {
                movesRef = _movesHandler.greenMoves;
            }
            else
            {
                movesRef = _movesHandler.yellowMoves;
            }

            // Collects the ids after the start up to and including the final index. Index 3 with a
            // roll of 4 yields movesRef[4] through movesRef[7], which is four hops.
            for (int i = currentIndex + 1; i <= finalIndex; ++i)
            {
                moves.Add(movesRef[i]);
            }

            return moves;
        }

        #endregion

        #region  MOVES IMPLEMENTATION

        /// <summary>
        /// Runs one move from start to finish: it waits for the dice, lifts the piece off its tile,
        /// plays one hop per entry in moves, lands the piece (tile placement or house), waits for
        /// any captures to finish, and then ends the turn. Steps are spaced by WaitForSeconds, so
        /// the whole move spans many frames.
        /// </summary>
        IEnumerator PerformMoves(GameObject pieceObject, Transform pieceTrans, List<int> moves, PieceManager pieceManager)
        {
            
            // Waits for the dice to stop rolling before moving, checking every 0.1 s.
            while(_board.isRolling)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            // isTweening stays true for the whole move and is cleared only near the end of this
            // coroutine.
            _gameManager.isTweening = true;

            int numberOfMoves = moves.Count;

            //Re-parenting piece to keep out of grids' reach
            pieceTrans.localScale = scaleOne;
            // Detaching the piece first also means that OnLeaveTile, just below, counts only the
            // pieces that stay on the old tile.
            pieceTrans.SetParent(_board.freeRoam);

            // Fixed depths 460–462 are used while the piece travels. They are replaced on landing
            // by the tile's depths, the stacking methods or OnHousePiece.
            pieceManager.piecePartOne.depth = 460;
            pieceManager.piecePartTwo.depth = 461;
            pieceManager.piecePartThree.depth = 462;

            //Leaving the tile
            TileManager previousTile = OnLeaveTile(pieceManager);
            if(previousTile != null)
            {
                // The old tile's content grid is switched back on after OnLeaveTile has rescaled
                // and re-layered the pieces left there.
                previousTile.tileContentGrid.enabled = true;      
            }

            #region ANIMATIONS

            //If pieces has to go to home
            if(housePiece)
            {
                #region  house animation
                //Setting the target transform as its own
                for(int i = 0; i < numberOfMoves; ++i)
                {
                    // Only the last step goes into the home; earlier steps hop along the path like
                    // a normal move. The last step ignores its tile id and instead parents the
                    // piece to its team's regionHomes entry, then tweens it to the house position.
                    if(i == numberOfMoves-1) 
                    {
                        if(_gameManager.IsBlueTurn())
                        {
                            // regionHomes, regionHomeGrids and teamScores use index 0 for blue, 1
                            // for red, 2 for green and 3 for yellow throughout this class.
                            pieceTrans.parent = _board.regionHomes[0];
                            Go.to(pieceObject.transform, animationTimer, new GoTweenConfig().localPosition(blueHouse, false));
                        }
                        else if (_gameManager.IsRedTurn())
                        {
                            pieceTrans.parent = _board.regionHomes[1];
                            Go.to(pieceObject.transform, animationTimer, new GoTweenConfig().localPosition(redHouse, false));
                        }
                        else if (_gameManager.IsGreenTurn())
                        {
                            pieceTrans.parent = _board.regionHomes[2];
                            Go.to(pieceObject.transform, animationTimer, new GoTweenConfig().localPosition(greenHouse, false));
                        }
                        else if (_gameManager.IsYellowTurn())
                        {
                            pieceTrans.parent = _board.regionHomes[3];
                            Go.to(pieceObject.transform, animationTimer, new GoTweenConfig().localPosition(yellowHouse, false));
                        }
                        // Half scale is applied at once; OnHousePiece later sets scale_75.
                        pieceTrans.localScale = scaleHalf;

                        _gameManager._screenManager._sound.OnHouse();
                        yield return new WaitForSeconds(animationTimer);
                        // All four home grids are re-enabled, not only the current team's.
                        for(int h = 0; h < 4; ++h)
                        {
                            _board.regionHomeGrids[h].enabled = true;
                        }
                    }
                    else
                   {
                        // The start point is read when the hop begins, which is the piece's
                        // position after the previous 0.25 s wait.
                        StartCoroutine(PieceScaleAnim(pieceObject, pieceTrans.position, _board.tileTransforms[moves[i]].position));
                        _gameManager._screenManager._sound.PawnMove();
                        yield return new WaitForSeconds(animationTimer);
                   }
                }
                #endregion
            }
            else
            {
                #region  normal tile animation
                for(int i = 0; i < numberOfMoves; ++i)
                {
                    // Each hop is a separate coroutine started every animationTimer seconds. The
                    // loop does not wait for the previous hop to end, only for the fixed delay.
                    StartCoroutine(PieceScaleAnim(pieceObject, pieceTrans.position, _board.tileTransforms[moves[i]].position));
                    _gameManager._screenManager._sound.PawnMove();
                    yield return new WaitForSeconds(animationTimer);
                }

                #endregion
            }

            // PieceScaleAnim clears isAnimating only after both halves and one more frame. This
            // loop waits for that, then pauses another 0.1 s before the piece is placed.
            while(isAnimating)
            {
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.1f);

            #endregion

            //Parent the final piece on the board here
            //Select path and new tile
            #region PARENT PIECE at new tile and label
            if (! housePiece)
            {
                try{
                        // numberOfMoves now becomes the index of the last entry, whose value is
                        // the landing tile id.
                        numberOfMoves -= 1;
                        // SetParent adds the piece as the last child of the tile's content parent.
                        // OnOccupiedTile relies on this when it treats every child except the last
                        // as the pieces already there.
                        pieceTrans.SetParent
                        (
                            _board.tiles[moves[numberOfMoves]].tileContentParent
                        );  

                        //Update data of the piece manager
                        pieceManager.currentTileParent = _board.tiles[moves[numberOfMoves]];
                        // A woken piece goes from -1 to index 0. Otherwise the index grows by the
                        // number of hops: index 3 with four moves gives numberOfMoves 3 here, so 3
                        // + 3 + 1 = 7.
                        if(pieceManager.GetIndex() == -1)
                        {
                            pieceManager.SetIndex(0);
                        }
                        else
                        {
                            pieceManager.SetIndex(pieceManager.GetIndex() + numberOfMoves +1);
                        }

                        //if tile is empty
                        if(_board.tiles[moves[numberOfMoves]].tileProperty == TileStatus.Empty)
                        {
                            //Simply update depth
                            pieceManager.piecePartOne.depth = _board.tiles[moves[numberOfMoves]].depthOne;
                            pieceManager.piecePartTwo.depth = _board.tiles[moves[numberOfMoves]].depthTwo;
                            pieceManager.piecePartThree.depth = _board.tiles[moves[numberOfMoves]].depthThree;

                            // An empty tile becomes Occupied. A Safe tile is never switched to
                            // Occupied here, and OnLeaveTile only turns Occupied tiles back to
                            // Empty.
                            _board.tiles[moves[numberOfMoves]].tileProperty = TileStatus.Occupied;
                        }
                        //Occupied
                        else if(_board.tiles[moves[numberOfMoves]].tileProperty == TileStatus.Occupied)
                        {
                            // On an Occupied tile the piece either captures or stacks, depending
                            // on the team already there.
                            OnOccupiedTile(_board.tiles[moves[numberOfMoves]], pieceManager);
                        }
                        //If safe
                        else if(_board.tiles[moves[numberOfMoves]].tileProperty == TileStatus.Safe)
                        {
                            // Safe tiles only stack, even when the pieces there belong to other
                            // teams; OnSafeTile never sends a piece home.
                            OnSafeTile(_board.tiles[moves[numberOfMoves]], pieceManager);
                        }
                        
                    }
                    catch(Exception)
                    {
                    }
            }
            //Else housePiece
            else
            {
                //Here needs last piece manager to be sent home
                OnHousePiece(pieceManager, pieceTrans);
            }

            #endregion

            // After one more animationTimer wait, this holds until isSendingHome is cleared by the
            // walk back that TweenPieceHome started for any captured piece.
            yield return new WaitForSeconds(animationTimer);
            //handle piece sent home
            while(isSendingHome)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            // Singleplayer and fakeMultiplayer games add a further 0.5 s pause before the turn
            // ends.
            if(_gameManager.IsSingleplayer() || _gameManager._screenManager.fakeMultiplayer == true)
                yield return new WaitForSeconds(0.5f);
            
            _gameManager.isTweening = false;

            // Offline modes hand the turn on directly. Online, only the client that made the move
            // sends the OnPostMove RPC and calls PostMove; a client replaying a remote move does
            // not call PostMove from here.
            if(_gameManager.IsSingleplayer() ||  _gameManager.IsLocalMultiplayer())
                _gameManager.PostMove();
            
            if (_gameManager.IsOnlineMultiplayer() && this.isLocalPlayerMove == true)
            {
                // The local flag is dropped before the RPC, so a later move counts as local only
                // if something sets it again.
                this.isLocalPlayerMove = false;
                _gameManager._photon.photonView.RPC("OnPostMove", PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue);
                _gameManager.PostMove();
            }
        }
        
        /// <summary>
        /// One hop in two equal halves of animTimerHalf. First the piece rises to the midpoint
        /// while growing, then it settles on the target at full scale. isAnimating is raised at the
        /// start and cleared at the end.
        /// </summary>
        IEnumerator PieceScaleAnim(GameObject piece, Vector3 currentPos, Vector3 pos)
        {
            isAnimating = true;

            Transform trans = piece.transform;
            // First half: the piece moves to the average of the start and target positions and
            // grows to scaleMidTrans. From (0,0,0) to (2,0,0) it peaks at (1,0,0) with scale 1.5
            // on x and y.
            AbstractTweenProperty positionProperty = new PositionTweenProperty((currentPos + pos)/2, false);
            AbstractTweenProperty scaleProperty = new ScaleTweenProperty(scaleMidTrans, false);

            GoTweenConfig config = new GoTweenConfig();
            config.addTweenProperty(positionProperty);
            config.setEaseType(GoEaseType.Linear);
            config.addTweenProperty(scaleProperty);

            GoTween tween = Go.to(trans, animTimerHalf, config);
            yield return new WaitForSeconds(animTimerHalf);

            // The first tween is destroyed before the second one starts on the same transform.
            tween.destroy();

            // Second half: the piece moves on to the target and shrinks back to scaleOne.
            positionProperty = new PositionTweenProperty(pos, false);
            scaleProperty = new ScaleTweenProperty(scaleOne, false);

            config = new GoTweenConfig();
            config.addTweenProperty(positionProperty);
            config.setEaseType(GoEaseType.Linear);
            config.addTweenProperty(scaleProperty);

            tween = Go.to(trans, animTimerHalf, config);
            yield return new WaitForSeconds(animTimerHalf);

            tween.destroy();

            // One more frame passes before isAnimating is cleared.
            yield return new WaitForSeconds(0);
            isAnimating = false;
        }

        /// <summary>
        /// Stops only the coroutine held in performMoves. Whatever PerformMoves had not reached yet
        /// does not run, including clearing isTweening and calling PostMove. Hop and walk-back
        /// coroutines it already started keep running.
        /// </summary>
        public void StopPerformMoves()
        {
            Debug.Log("Called");
            StopCoroutine(performMoves);
        }

        #region TILE EVENTS

        /// <summary>
        /// Lays out a Safe tile after a piece has landed on it, of any team. It sets scale by stack
        /// size and depth offsets above the tile's base, and the offsets depend on which team the
        /// local player is. It ends by re-enabling the tile's content grid.
        /// </summary>
        void OnSafeTile(TileManager currentTile, PieceManager pieceManager)
        {
            // The arriving piece is already a child here, so countChild includes it; a value of 2
            // means it joined one piece.
            int countChild = currentTile.tileContentParent.childCount;

            // The tile's base depths are the result for a lone piece. The branches below raise
            // them for stacks.
            pieceManager.piecePartOne.depth = currentTile.depthOne;
            pieceManager.piecePartTwo.depth = currentTile.depthTwo;
            pieceManager.piecePartThree.depth = currentTile.depthThree;

            // Two pieces: both go to 3/4 scale. For a blue or yellow player the arriving piece
            // gets base +3 and the other piece keeps its depth. For a red or green player child 0
            // gets +9 and the arriving piece +6.
            if(countChild == 2)
            {
                for(int i = 0; i < countChild; ++i)
                {
                    currentTile.tileContentParent.GetChild(i).localScale = scale3Quater;
                }
                
                //Arrange Side
                if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                {
                    pieceManager.piecePartOne.depth = (currentTile.depthOne + 3);
                    pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 3);
                    pieceManager.piecePartThree.depth = (currentTile.depthThree + 3);
                }
                else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                {
                    PieceManager other = currentTile.tileContentParent.GetChild(0).GetComponent<PieceManager>();
                    other.piecePartOne.depth = (currentTile.depthOne + 9);
                    other.piecePartTwo.depth = (currentTile.depthTwo + 9);
                    other.piecePartThree.depth = (currentTile.depthThree + 9);

                    pieceManager.piecePartOne.depth = (currentTile.depthOne + 6);
                    pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 6);
                    pieceManager.piecePartThree.depth = (currentTile.depthThree + 6);
                }

            }
            else if (countChild == 3)
            {
                for(int i = 0; i < countChild; ++i)
                {
                    currentTile.tileContentParent.GetChild(i).localScale = scaleHalf;
                }
                
                // Three pieces, all at half scale. For a blue or yellow player only the arriving
                // piece changes, to +6. For a red or green player child 0 gets +9, child 1 gets +6
                // and the arriving piece +3.
                if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                {
                    pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
                    pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
                    pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
                }
                else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                {
                    PieceManager other = currentTile.tileContentParent.GetChild(0).GetComponent<PieceManager>();
                    other.piecePartOne.depth = (currentTile.depthOne +9);
                    other.piecePartTwo.depth = (currentTile.depthTwo +9);
                    other.piecePartThree.depth = (currentTile.depthThree +9);
                    other = currentTile.tileContentParent.GetChild(1).GetComponent<PieceManager>();
                    other.piecePartOne.depth = (currentTile.depthOne + 6);
                    other.piecePartTwo.depth = (currentTile.depthTwo + 6);
                    other.piecePartThree.depth = (currentTile.depthThree + 6);

                    pieceManager.piecePartOne.depth = (currentTile.depthOne + 3);
                    pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 3);
                    pieceManager.piecePartThree.depth = (currentTile.depthThree + 3);
                }

            }
            else if(countChild > 3)
            {
                for(int i = 0; i < countChild; ++i)
                {
                    currentTile.tileContentParent.GetChild(i).localScale = scaleHalf;
                }

                // More than three pieces: for a blue or yellow player the arriving piece goes to
                // +9 and the others keep their depths.
                if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                {
                    pieceManager.piecePartOne.depth = (currentTile.depthOne + 9);
                    pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 9);
                    pieceManager.piecePartThree.depth = (currentTile.depthThree + 9);
                }
                else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                {
                    for(int i = 0; i < countChild; ++i)
                    {
                        // The offset is (countChild - i) * 3 + 9, so earlier children sit higher.
                        // With four pieces the offsets are 21, 18, 15 and 12, and the arriving
                        // last child gets 12.
                        int depthValue = (((countChild - i) * 3 ) + 1 + 8);
                        PieceManager other = currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>();
                        other.piecePartOne.depth = (currentTile.depthOne + depthValue);
                        other.piecePartTwo.depth = (currentTile.depthTwo + depthValue);
                        other.piecePartThree.depth = (currentTile.depthThree + depthValue);
                    }
                }
            }

            // Switched on after all scales and depths are set, for every stack size including a
            // lone piece.
            currentTile.tileContentGrid.enabled = true;
        }

        /// <summary>
        /// Finishes a piece that reached the end of its list. It grants the dice adjustment, marks
        /// the piece Housed, parents it to the current turn's home, raises that team's tally and
        /// score text, calls OnWin at four, and then sets the piece's depth by how many pieces are
        /// in that home.
        /// </summary>
        void OnHousePiece(PieceManager pieceManager, Transform pieceTrans)
        {
            
            // Cleared so the next move's PerformMoves does not take the house branch.
            housePiece = false;

            // Housing turns diceValue into 6 and raises isOther6 when the roll was something else.
            // PutPieceToSleep makes the same adjustment for a capture.
            if(GameRules.diceValue != 6)
            {
                GameRules.diceValue = 6;
                _gameManager.isOther6 = true;
            }

            // sixCounter is reset after a piece is housed, whatever the roll was.
            _gameManager.sixCounter = 0;


            // The collider is switched off and the status set to Housed.
            pieceManager.pieceCollider.enabled = false;
            pieceManager.PieceStatus = PieceStatus.Housed;

            pieceManager.transform.localScale = scale_75;

            // The tally that rises is chosen by the current turn, not by pieceManager.Team.
            if(_gameManager.IsBlueTurn())
            {
                _gameManager.blueHouses++;
                pieceTrans.parent = _board.regionHomes[0];
                _board.regionHomeGrids[0].enabled = true;
                _board.teamScores[0].text = "" + _gameManager.blueHouses;
                // A team's fourth housed piece triggers OnWin for that team.
                if(_gameManager.blueHouses == 4)
                {
                    _gameManager.OnWin(Team.Blue);
                }
            }
            else if(_gameManager.IsRedTurn())
            {
                _gameManager.redHouses++;
                pieceTrans.parent = _board.regionHomes[1];
                _board.regionHomeGrids[1].enabled = true;
                _board.teamScores[1].text = "" + _gameManager.redHouses;
                if(_gameManager.redHouses == 4)
                {
                    _gameManager.OnWin(Team.Red);
                }
            }
            else if(_gameManager.IsGreenTurn())
            {
                _gameManager.greenHouses++;
                pieceTrans.parent = _board.regionHomes[2];
                _board.regionHomeGrids[2].enabled = true;
                _board.teamScores[2].text = "" + _gameManager.greenHouses;
                if(_gameManager.greenHouses == 4)
                {
                    _gameManager.OnWin(Team.Green);
                }
            }
            else
            {
                _gameManager.yellowHouses++;
                pieceTrans.parent = _board.regionHomes[3];
                _board.regionHomeGrids[3].enabled = true;
                _board.teamScores[3].text = "" + _gameManager.yellowHouses;
                if(_gameManager.yellowHouses == 4)
                {
                    _gameManager.OnWin(Team.Yellow);
                }
            }



            //re-arrange rooms
            //arrange the home pos menu
            int count = pieceTrans.parent.childCount;

            // count is the home's child count, including the piece just housed. For red and green
            // players the offset is (3 - count) * 3, so later arrivals get lower depths; for
            // yellow and blue players it is (count - 1) * 3, so they get higher ones. One team per
            // player uses base 376 instead of 6. For example, a red player with a blue piece and
            // count 2 gets 6 + 3 = 9, 10 and 11.
            if(_gameManager.PlayerTeam == Team.Red)
            {
                if(pieceManager.Team != Team.Yellow)
                {
                    pieceManager.piecePartOne.depth = (6 + ((3 - count)*3));
                    pieceManager.piecePartTwo.depth = (7 + ((3 - count)*3));
                    pieceManager.piecePartThree.depth = (8 + ((3 - count)*3));
                }
                else
                {
                    pieceManager.piecePartOne.depth = (376 + ((3 - count)*3));
                    pieceManager.piecePartTwo.depth = (377 + ((3 - count)*3));
                    pieceManager.piecePartThree.depth = (378 + ((3 - count)*3));
                }
            }
            else if(_gameManager.PlayerTeam == Team.Green)
            {
                // For a green player, only blue pieces use base 376.
                if(pieceManager.Team == Team.Blue)
                {
                    pieceManager.piecePartOne.depth = (376 + ((3 - count)*3));
                    pieceManager.piecePartTwo.depth = (377 + ((3 - count)*3));
                    pieceManager.piecePartThree.depth = (378 + ((3 - count)*3));
                }
                else
                {
                    pieceManager.piecePartOne.depth = (6 + ((3 - count)*3));
                    pieceManager.piecePartTwo.depth = (7 + ((3 - count)*3));
                    pieceManager.piecePartThree.depth = (8 + ((3 - count)*3));
                }
            }
            else if(_gameManager.PlayerTeam == Team.Yellow)
            {
                // For a yellow player, only red pieces use base 376.
                if(pieceManager.Team != Team.Red)
                {
                    pieceManager.piecePartOne.depth = (6 + ((count -1)*3));
                    pieceManager.piecePartTwo.depth = (7 + ((count -1)*3));
                    pieceManager.piecePartThree.depth = (8 + ((count -1)*3));
                }
                else
                {
                    pieceManager.piecePartOne.depth = (376 + ((count -1)*3));
                    pieceManager.piecePartTwo.depth = (377 + ((count -1)*3));
                    pieceManager.piecePartThree.depth = (378 + ((count -1)*3));
                }
            }
            //Blue Player
            else
            {
                // The final branch covers a blue player and any other PlayerTeam value; there only
                // green pieces use base 376.
                if(pieceManager.Team == Team.Green)
                {
                    pieceManager.piecePartOne.depth = (376 + ((count -1)*3));
                    pieceManager.piecePartTwo.depth = (377 + ((count -1)*3));
                    pieceManager.piecePartThree.depth = (378 + ((count -1)*3));
                }
                else
                {
                    pieceManager.piecePartOne.depth = (6 + ((count -1)*3));
                    pieceManager.piecePartTwo.depth = (7 + ((count -1)*3));
                    pieceManager.piecePartThree.depth = (8 + ((count -1)*3));
                }
            }

            //Play House Animation
            _board.PlayReachedHomeAnimation();
        }

        /// <summary>
        /// Handles landing on an Occupied tile. If the first piece there is another team, every
        /// earlier piece is sent home and the arriving piece stays alone on the tile. If it is the
        /// same team, the pieces stack with the same scale and depth scheme as OnSafeTile, except
        /// for the arriving piece's offset when there are more than three.
        /// </summary>
        void OnOccupiedTile(TileManager currentTile, PieceManager pieceManager)
        {
            // Only child 0's team is compared; if it differs, every piece that was there is
            // captured.
            if(pieceManager.Team != currentTile.tileContentParent.GetChild(0).GetComponent<PieceManager>().Team)
            {
                //Send previous pieces home
                int count = currentTile.tileContentParent.childCount - 1;

                // Pieces are gathered into a list first because PutPieceToSleep reparents each
                // one, which would shift child indices if the loop called GetChild directly.
                // childCount - 1 leaves out the arriving piece, which is the last child.
                List<PieceManager> pieceManagers = new List<PieceManager>();
                for(int i = 0; i < count; ++i)
                {
                    pieceManagers.Add(currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>());
                }
                count = pieceManagers.Count;

                // The arriving piece takes the base depths of the tile, which stays Occupied.
                pieceManager.piecePartOne.depth = currentTile.depthOne;
                pieceManager.piecePartTwo.depth = currentTile.depthTwo;
                pieceManager.piecePartThree.depth = currentTile.depthThree;
                for(int j = 0; j < count; ++j)
                {
                    PutPieceToSleep(pieceManagers[j]);
                }
            }
            else
            {
                int countChild = currentTile.tileContentParent.childCount;

                // Same-team stacking with two pieces gives the same result as in OnSafeTile.
                if(countChild == 2)
                {
                    for(int i = 0; i < countChild; ++i)
                    {
                        currentTile.tileContentParent.GetChild(i).localScale = scale3Quater;
                    }
                    
                    //Arrange Side
                    if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                    {
                        pieceManager.piecePartOne.depth = (currentTile.depthOne + 3);
                        pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 3);
                        pieceManager.piecePartThree.depth = (currentTile.depthThree + 3);
                    }
                    else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                    {
                        PieceManager other = currentTile.tileContentParent.GetChild(0).GetComponent<PieceManager>();
                        other.piecePartOne.depth = (currentTile.depthOne + 9);
                        other.piecePartTwo.depth = (currentTile.depthTwo + 9);
                        other.piecePartThree.depth = (currentTile.depthThree + 9);

                        pieceManager.piecePartOne.depth = (currentTile.depthOne + 6);
                        pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 6);
                        pieceManager.piecePartThree.depth = (currentTile.depthThree + 6);
                    }

                }
                else if (countChild == 3)
                {
                    for(int i = 0; i < countChild; ++i)
                    {
                        currentTile.tileContentParent.GetChild(i).localScale = scaleHalf;
                    }
                    
                    // Three same-team pieces get the same layout as in OnSafeTile.
                    if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                    {
                        pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
                        pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
                        pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
                    }
                    else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                    {
                        PieceManager other = currentTile.tileContentParent.GetChild(0).GetComponent<PieceManager>();
                        other.piecePartOne.depth = (currentTile.depthOne +9);
                        other.piecePartTwo.depth = (currentTile.depthTwo +9);
                        other.piecePartThree.depth = (currentTile.depthThree +9);
                        other = currentTile.tileContentParent.GetChild(1).GetComponent<PieceManager>();
                        other.piecePartOne.depth = (currentTile.depthOne + 6);
                        other.piecePartTwo.depth = (currentTile.depthTwo + 6);
                        other.piecePartThree.depth = (currentTile.depthThree + 6);

                        pieceManager.piecePartOne.depth = (currentTile.depthOne + 3);
                        pieceManager.piecePartTwo.depth = (currentTile.depthTwo + 3);
                        pieceManager.piecePartThree.depth = (currentTile.depthThree + 3);
                    }

                }
                else if(countChild > 3)
                {
                    for(int i = 0; i < countChild; ++i)
                    {
                        currentTile.tileContentParent.GetChild(i).localScale = scaleHalf;
                    }

                    if(_gameManager.PlayerTeam == Team.Blue || _gameManager.PlayerTeam == Team.Yellow)
                    {
                        // For a blue or yellow player the arriving piece gets (countChild - 3) * 3
                        // + 9, which is +12 with four pieces and +15 with five, while the others
                        // keep their depths.
                        int depthValue = ((countChild - 3) * 3 ) + 9;
                        pieceManager.piecePartOne.depth = (currentTile.depthOne + depthValue);
                        pieceManager.piecePartTwo.depth = (currentTile.depthTwo + depthValue);
                        pieceManager.piecePartThree.depth = (currentTile.depthThree + depthValue);                        
                    }
                    else if(_gameManager.PlayerTeam == Team.Green || _gameManager.PlayerTeam == Team.Red)
                    {
                        for(int i = 0; i < countChild; ++i)
                        {
                            // Same descending offsets as in OnSafeTile: four pieces give 21, 18,
                            // 15 and 12.
                            int depthValue = (((countChild - i) * 3 ) + 9);
                            PieceManager other = currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>();
                            other.piecePartOne.depth = (currentTile.depthOne + depthValue);
                            other.piecePartTwo.depth = (currentTile.depthTwo + depthValue);
                            other.piecePartThree.depth = (currentTile.depthThree + depthValue);
                        }
                    }
                }

                // The grid is re-enabled only in the stacking branch; the capture branch leaves it
                // as it is.
                currentTile.tileContentGrid.enabled = true;
            }
        }

        /// <summary>
        /// Re-lays the tile a piece is leaving and returns it. It frees an emptied Occupied tile
        /// and restores scale and depth for one to three pieces left behind, mirroring the arrival
        /// layouts. It returns null when the piece has no current tile.
        /// </summary>
        TileManager OnLeaveTile(PieceManager pieceManager)
        {
            if(pieceManager.currentTileParent != null)
            {
                TileManager currentTile = pieceManager.currentTileParent;
                // PerformMoves has already reparented the moving piece, so this counts only the
                // pieces staying behind.
                int childCount = currentTile.tileContentParent.childCount;

                //This means its the piece animating and should not be parented here
                if(childCount == 0)
                {
                    // When the tile is left empty, Occupied becomes Empty; a Safe tile keeps its
                    // status.
                    if(currentTile.tileProperty == TileStatus.Occupied)
                    {
                        currentTile.tileProperty = TileStatus.Empty;
                    }
                }
                else
                {
                    //To rearrange the sorting layers of the remaining tiles
                    if (childCount == 1)
                    {
                        // One piece left: full scale and the tile's base depths.
                        for(int i = 0; i < childCount; ++i)
                        {
                            currentTile.tileContentParent.GetChild(i).localScale = scaleOne;
                            PieceManager other = currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>();

                            other.piecePartOne.depth = currentTile.depthOne;
                            other.piecePartTwo.depth = currentTile.depthTwo;
                            other.piecePartThree.depth = currentTile.depthThree;
                        }
                    }
                    else if(childCount == 2)
                    {
                        // Two pieces left, at 3/4 scale. For a blue or yellow player child 0 gets
                        // base and child 1 gets +3. For a red or green player child 1 gets base
                        // and child 0 gets +3.
                        for(int i = 0; i < childCount; ++i)
                        {
                            currentTile.tileContentParent.GetChild(i).localScale = scale3Quater;
                            PieceManager other = currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>();
                            //Arrange Side
                            if(((_gameManager.PlayerTeam == Team.Blue) || (_gameManager.PlayerTeam == Team.Yellow)) && i == 0
                            || (((_gameManager.PlayerTeam == Team.Red) || (_gameManager.PlayerTeam == Team.Green)) && i != 0) )
                            {
                                other.piecePartOne.depth = currentTile.depthOne;
                                other.piecePartTwo.depth = currentTile.depthTwo;
                                other.piecePartThree.depth = currentTile.depthThree;
                            }
                            else
                            {
                                other.piecePartOne.depth = (currentTile.depthOne + 3);
                                other.piecePartTwo.depth = (currentTile.depthTwo + 3);
                                other.piecePartThree.depth = (currentTile.depthThree + 3);
                            }
                        }
                    }
                    else if (childCount == 3)
                    {
                        // Three pieces left, at half scale. Blue or yellow players get base, +3
                        // and +6 for children 0 to 2; red or green players get the reverse. Four
                        // or more pieces left are not re-laid out.
                        for(int i = 0; i < childCount; ++i)
                        {
                            currentTile.tileContentParent.GetChild(i).localScale = scaleHalf;
                            PieceManager other = currentTile.tileContentParent.GetChild(i).GetComponent<PieceManager>();

                            if(((_gameManager.PlayerTeam == Team.Blue) || (_gameManager.PlayerTeam == Team.Yellow)) && i == 0
                            || (((_gameManager.PlayerTeam == Team.Red) || (_gameManager.PlayerTeam == Team.Green)) && i == 2) )
                            {
                                other.piecePartOne.depth = currentTile.depthOne;
                                other.piecePartTwo.depth = currentTile.depthTwo;
                                other.piecePartThree.depth = currentTile.depthThree;
                            }
                            else if(((_gameManager.PlayerTeam == Team.Blue) || (_gameManager.PlayerTeam == Team.Yellow)) && i == 1
                            || (((_gameManager.PlayerTeam == Team.Red) || (_gameManager.PlayerTeam == Team.Green)) && i == 1) )
                            {
                                other.piecePartOne.depth = (currentTile.depthOne + 3);
                                other.piecePartTwo.depth = (currentTile.depthTwo + 3);
                                other.piecePartThree.depth = (currentTile.depthThree + 3);
                            }
                            else
                            {
                                other.piecePartOne.depth = (currentTile.depthOne + 6);
                                other.piecePartTwo.depth = (currentTile.depthTwo + 6);
                                other.piecePartThree.depth = (currentTile.depthThree + 6);
                            }
                        }
                    }
                    
                }

                // Returns the tile without clearing currentTileParent; PerformMoves replaces it
                // only when the piece lands on a tile.
                return pieceManager.currentTileParent;                
            }

            return null;
        }

        //To send piece to reset pos
        void PutPieceToSleep(PieceManager pieceManager)
        {
            // Capture sequence: smash sound, the piece's own PutToSleep, the dice adjustment, full
            // scale, and then the walk back to a slot.
            _gameManager._screenManager._sound.OnSmash();

            pieceManager.PutToSleep();
            // A capture grants the same diceValue 6 and isOther6 adjustment as housing.
            if(GameRules.diceValue != 6)
            {
                GameRules.diceValue = 6;
                _gameManager.isOther6 = true;
            }
            // Full scale is restored because stacking may have shrunk the captured piece.
            pieceManager.transform.localScale = scaleOne;
            OnSendHome(pieceManager);
        }

        #endregion

        /// <summary>
        /// Moves a piece back into its team's start area. It reparents the piece to the first empty
        /// one of four slots, then starts TweenPieceHome to walk it there.
        /// </summary>
        public void OnSendHome(PieceManager pieceManager)
        {
            // Each team's entry in pieceParentGrids has four slots, in the order blue, red, green,
            // yellow. The first slot with no child is chosen.
            int targetIndex = -1;
            switch(pieceManager.Team)
            {
                case Team.Blue :
                    for(int i =0; i < 4; ++i)
                    {
                        if(_board.pieceParentGrids[0].GetChild(i).childCount ==  0)
                        {
                            targetIndex = i;
                            break;
                        }
                    }
                    Debug.Log("Index : " + targetIndex);
                    pieceManager.transform.SetParent(_board.pieceParentGrids[0].GetChild(targetIndex));
                    break;
                case Team.Red :
                
                    for(int i =0; i < 4; ++i)
                    {
                        if(_board.pieceParentGrids[1].GetChild(i).childCount ==  0)
                        {
                            targetIndex = i;
                            break;
                        }
                    }
                    pieceManager.transform.SetParent(_board.pieceParentGrids[1].GetChild(targetIndex));
                    break;
                case Team.Green :
                
                    for(int i =0; i < 4; ++i)
                    {
                        if(_board.pieceParentGrids[2].GetChild(i).childCount ==  0)
                        {
                            targetIndex = i;
                            break;
                        }
                    }
                    pieceManager.transform.SetParent(_board.pieceParentGrids[2].GetChild(targetIndex));
                    break;
                case Team.Yellow :
                
                    for(int i =0; i < 4; ++i)
                    {
                        if(_board.pieceParentGrids[3].GetChild(i).childCount ==  0)
                        {
                            targetIndex = i;
                            break;
                        }
                    }
                    pieceManager.transform.SetParent(_board.pieceParentGrids[3].GetChild(targetIndex));
                    break;
            }

            // The index is read before TweenPieceHome resets it, so the walk back starts from
            // where the piece was captured.
            int currentIndex = pieceManager.GetIndex();
            StartCoroutine(TweenPieceHome(currentIndex, pieceManager.Team, pieceManager.gameObject, pieceManager));
        }

        /// <summary>
        /// Walks a captured piece backwards along its team's tile ids, then drops it into its slot,
        /// resets its index to -1 and its depths to 6, 7 and 8. isSendingHome is raised for the
        /// duration.
        /// </summary>
        IEnumerator TweenPieceHome(int currentIndex, Team team, GameObject piece, PieceManager pieceMan)
        {
            List<int> possibleMoves = new List<int>(); 
            // Raised for the whole walk; PerformMoves waits on it before finishing the capturing
            // move.
            isSendingHome = true;
            if(team == Team.Blue)
            {
                possibleMoves = _movesHandler.blueMoves;
            }
            else if(team == Team.Red)
            {
                possibleMoves = _movesHandler.redMoves;
            }
            else if(team == Team.Green)
            {
                possibleMoves = _movesHandler.greenMoves;
            }
            else
            {
                possibleMoves = _movesHandler.yellowMoves;
            }

            // Steps backwards from the current index down to index 1, at 0.04 s per step. Index 10
            // takes ten steps, about 0.4 s; index 0 or -1 skips the walk.
            for(int i = currentIndex; i > 0; --i)
            {
                piece.transform.positionTo(0.04f, _board.tileTransforms[possibleMoves[i]].position, false);
                yield return new WaitForSeconds(0.04f);
            }

            //set the position back 
            piece.transform.localPositionTo(0.04f, vectZero, false);
            // The final slide into the slot's origin starts without a wait, and then the index
            // goes back to -1.
            pieceMan.SetIndex(-1);

            //Reset Depth
            pieceMan.piecePartOne.depth = 6;
            pieceMan.piecePartTwo.depth = 7;
            pieceMan.piecePartThree.depth = 8;

            // Cleared as soon as this walk ends.
            isSendingHome = false;
        }

        #endregion

        #region UI 

        /// <summary>
        /// True when the index plus diceValue stays below 57. Index 50 with a 6 gives 56 and
        /// passes; index 52 with a 6 gives 58 and fails. A piece at -1 passes any roll up to 57.
        /// </summary>
        public bool AwakePieceHasValidMove(PieceManager pieceManager)
        {
            if(pieceManager.GetIndex() + GameRules.diceValue < 57)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exact complement of AwakePieceHasValidMove: true when the index plus diceValue is 57 or
        /// more.
        /// </summary>
        public bool IsNotHouseablePiece(PieceManager pieceManager)
        {
            int currentIndex = pieceManager.GetIndex();
            if(currentIndex + GameRules.diceValue >= 57)
                return true;

            return false;
        }

        /// <summary>
        /// On the local player's turn, counts awake, asleep and stuck pieces and the options this
        /// roll gives. When the choice is forced or nearly so, it hands the move to _AI.OnAIMove.
        /// Otherwise it highlights the playable pieces, or, if no awake piece can move, dims the
        /// dice and ends the turn.
        /// </summary>
        public void AutomatePlayersMove()
        {
            if(_gameManager.IsPlayerTurn())
            {
                //Initial, any other logic will override
                int activeCounter = 0;
                // activeCounter counts the awake pieces.
                for(int i = 0; i < 4; ++i)
                {
                    if(_gameManager.playerPieces[i].IsAwake())
                    {
                        ++activeCounter;
                    }
                }
                int sleepCounter = 0;
                bool canWake = false;
                // sleepCounter counts the asleep pieces.
                for(int j = 0; j < 4; ++j)
                {
                    if(_gameManager.playerPieces[j].IsAsleep())
                    {
                        ++sleepCounter;
                        canWake = true;
                    }
                }
                int stuckCounter = 0;
                 // Example: with awake pieces at 52 and 20 and a roll of 6, only the piece at 52
                 // is stuck, because 58 is not below 57.
                 for(int k = 0; k < 4; ++k)
                {
                    // This counts awake pieces in the home stretch (index above 50) that cannot
                    // move with this roll.
                    if(_gameManager.playerPieces[k].IsAwake() && (_gameManager.playerPieces[k].GetIndex() > 50) && IsNotHouseablePiece(_gameManager.playerPieces[k]))
                    {
                        ++stuckCounter;
                    }
                }

                //One movement left, to house but is sleeping
                bool oneMovementToHouse = false;
                //Only housing movement
                bool housingMovement = false;
                
                // optionCounter counts the awake pieces that can move plus, on a six, every asleep
                // piece that could be woken.
                int optionCounter = 0;
                for(int i = 0; i < 4; ++i)
                {
                    if(_gameManager.playerPieces[i].IsAwake())
                    {
                        if(AwakePieceHasValidMove(_gameManager.playerPieces[i]))
                        {
                            ++optionCounter;
                        }
                    }
                    else if(_gameManager.playerPieces[i].IsAsleep())
                    {
                        if(_gameManager.IsA6())
                        {
                            ++optionCounter;
                        }
                    }
                }

                // oneMovementToHouse: exactly one awake piece is not stuck, and either nothing is
                // asleep or the roll is not 6. housingMovement: a 6 with pieces asleep while every
                // awake piece is stuck. In the 52-and-20 example with nothing asleep,
                // oneMovementToHouse is set.
                if(stuckCounter != 0)
                {
                    if((activeCounter - stuckCounter) == 1)
                    {
                        if(sleepCounter == 0 || GameRules.diceValue != 6)
                            oneMovementToHouse = true;
                    }

                    if(GameRules.diceValue == 6)
                    {
                        if(sleepCounter != 0 && stuckCounter == activeCounter)
                        {
                            housingMovement = true;
                        }
                    }
                }

                bool oneMovement = false;
                if(optionCounter == 1)
                {
                    oneMovement = true;
                }

                // The move goes to _AI.OnAIMove when nothing is awake and the roll is a six, when
                // exactly one piece is awake on a roll other than 6, or when one of the
                // single-option flags holds.
                if((activeCounter == 0 && _gameManager.IsA6())
                || (activeCounter == 1 && (GameRules.diceValue != 6))
                ||  oneMovementToHouse || oneMovement || (housingMovement && optionCounter != 0))
                {
                    _AI.OnAIMove(_gameManager.PlayerTeam);
                }
                else
                {
                    // Otherwise the awake pieces that can move are counted again; any such piece
                    // leads to highlighting.
                    int validPieceCounter = 0;
                    for(int i = 0; i < 4; ++i)
                    {
                        if(_gameManager.playerPieces[i].IsAwake())
                        {
                            if(AwakePieceHasValidMove(_gameManager.playerPieces[i]))
                            {
                                ++validPieceCounter;
                            }
                        }
                    }
                    if(validPieceCounter != 0)
                    {
                        ShowPlayablePieces();                        
                    }
                    else
                    {
                        // With no awake piece able to move, a 6 is rewritten to 7 before the turn
                        // is passed on.
                        if(GameRules.diceValue == 6)
                            GameRules.diceValue = 7;

                        _board.DimDice();

                        // Online, the local client tells peers with OnPostMove; PostMove then runs
                        // on every path through this branch.
                        if (_gameManager.IsOnlineMultiplayer () && this.isLocalPlayerMove == true)
                        {
                            this.isLocalPlayerMove = false;
                            _gameManager._photon.photonView.RPC("OnPostMove", PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue);
                        }

                        _gameManager.PostMove();
                    }
                }
            }
        }

        /// <summary>
        /// Marks each of the four player pieces as playable or unplayable for the current roll. On
        /// a six, asleep pieces become playable and other pieces start as unplayable, then awake
        /// pieces with a valid move are switched back to playable. On other rolls only awake pieces
        /// are marked, and asleep ones are left as they were.
        /// </summary>
        public void ShowPlayablePieces()
        {
            if(_gameManager.IsA6())
            {
                int atLeast1AsleepPiece = 0;
                for(int i = 0; i < 4; ++i)
                {
                    if(_gameManager.playerPieces[i].IsAsleep())
                    {
                        ++atLeast1AsleepPiece;
                        // Asleep pieces are counted here; the count is used below.
                        _gameManager.playerPieces[i].SetPlayablePiece();
                    }
                    else
                    {
                        _gameManager.playerPieces[i].SetUnplayablePiece();
                    }

                    if(_gameManager.playerPieces[i].IsAwake())
                    {
                        if(AwakePieceHasValidMove(_gameManager.playerPieces[i]))
                        {
                            // An awake, movable piece with no current tile ends the whole method,
                            // so pieces later in the loop are not marked.
                            if(_gameManager.playerPieces[i].currentTileParent == null)
                            {
                                return;
                            }
                            _gameManager.playerPieces[i].SetPlayablePiece();

                            //Also show the top one
                            int pieceCount = _gameManager.playerPieces[i].currentTileParent.tileContentParent.childCount;
                            // When the tile holds more than two pieces, only the first child of
                            // the same team is set back to full scale with SetScaleOne.
                            if(pieceCount > 2)
                            {
                                bool foundPlayer = false;
                                for(int j = 0; j < pieceCount; ++j)
                                {
                                    PieceManager other = _gameManager.playerPieces[i].currentTileParent.tileContentParent.GetChild(j).GetComponent<PieceManager>();
                                    if(other.Team == _gameManager.playerPieces[i].Team)
                                    {
                                        if( !foundPlayer)
                                        {
                                            foundPlayer = true;
                                            other.SetScaleOne();
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            _gameManager.playerPieces[i].SetUnplayablePiece();
                        }
                    }

                }

                // When no piece is asleep, the same awake-piece pass is repeated.
                if(atLeast1AsleepPiece == 0)
                {
                    for(int i = 0; i < 4; ++i)
                    {
                        if(_gameManager.playerPieces[i].IsAwake())
                        {
                            if(AwakePieceHasValidMove(_gameManager.playerPieces[i]))
                            {
                                if(_gameManager.playerPieces[i].currentTileParent == null)
                                {
                                    return;
                                }
                                _gameManager.playerPieces[i].SetPlayablePiece();


                                #region FOR TWO OR THREE
                                //Also show the top one
                                int pieceCount = _gameManager.playerPieces[i].currentTileParent.tileContentParent.childCount;
                                if(pieceCount > 2)
                                {
                                    bool foundPlayer = false;
                                    for(int j = 0; j < pieceCount; ++j)
                                    {
                                        PieceManager other = _gameManager.playerPieces[i].currentTileParent.tileContentParent.GetChild(j).GetComponent<PieceManager>();
                                        if(other.Team == _gameManager.playerPieces[i].Team)
                                        {
                                            if( !foundPlayer)
                                            {
                                                foundPlayer = true;
                                                other.SetScaleOne();
                                            }
                                        }
                                    }
                                }

                                #endregion

                            }
                            else
                            {
                                _gameManager.playerPieces[i].SetUnplayablePiece();
                            }
                        }
                    }
                }
            }
            else
            {
                // On a roll other than six, only awake pieces are considered; a valid move makes
                // them playable, otherwise unplayable.
                for(int i = 0; i < 4; ++i)
                {
                    if(_gameManager.playerPieces[i].IsAwake())
                    {
                        if(AwakePieceHasValidMove(_gameManager.playerPieces[i]))
                        {
                            if(_gameManager.playerPieces[i].currentTileParent == null)
                            {
                                return;
                            }
                            _gameManager.playerPieces[i].SetPlayablePiece();

                             #region FOR TWO OR THREE
                            //Also show the top one
                            int pieceCount = _gameManager.playerPieces[i].currentTileParent.tileContentParent.childCount;
                            // The stack check matches the six branch: the first same-team child on
                            // a tile of three or more is set back to full scale.
                            if(pieceCount > 2)
                            {
                                Debug.Log("Child more than 2?");
                                bool foundPlayer = false;
                                for(int j = 0; j < pieceCount; ++j)
                                {
                                    PieceManager other = _gameManager.playerPieces[i].currentTileParent.tileContentParent.GetChild(j).GetComponent<PieceManager>();
                                    if(other.Team == _gameManager.playerPieces[i].Team)
                                    {
                                        if( !foundPlayer)
                                        {
                                            foundPlayer = true;
                                            other.SetScaleOne();
                                        }
                                    }
                                }
                            }

                            #endregion

                        }
                        else
                        {
                            _gameManager.playerPieces[i].SetUnplayablePiece();
                        }
                    }
                }
            }
        }


        #endregion

        #region CALLBACKS

        /// <summary>
        /// The roll parameter is not read. The move uses the piece's own index, and the dice value
        /// comes from GameRules.diceValue inside CalculateMoves.
        /// </summary>
        public void CallToPerform(GameObject pieceObject, Transform pieceTrans, int roll, PieceManager pieceManager)
        {
            CalculateMoves(pieceManager.GetIndex(), pieceObject, pieceTrans, pieceManager);
        }

        #endregion

    }
}
