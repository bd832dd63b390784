/*
 * Builds a 25-tile board and moves one piece around it forever, one tile every quarter second.
 * Start spawns the tiles and the piece. ContinuesTween then picks each tile in turn and starts
 * PieceScaleAnim, which tweens the piece to the midpoint while growing it, then onto the tile
 * while shrinking it back.
 */
using UnityEngine;
using gartaren.eleven.ludo;
using System.Collections;

public class AnimationTween : MonoBehaviour {

	bool isAnimating = false;
	public GameObject tiles;
	public TileManager[] tileManagers;
	public GameObject piece;
	public PieceManager pieceReference;
	public GameObject pieceObj;
	public Transform pieceTrans;
	Vector3 scaleMidTrans = new Vector3 (1.5f, 1.5f, 1f);
	float animatorTime = 0.25f;
	/// <summary>
	/// Must stay half of animatorTime so the two tween phases fill exactly one loop interval and
	/// hops run back to back.
	/// </summary>
	float animTimerHalf = 0.125f;
	public Vector3 scaleOne = new Vector3 (1f, 1f, 1f);
	public GameObject parentRegion;
	int count;
	public UIGrid grid;

	// Use this for initialization
	void Start () {
		tileManagers = new TileManager[25];
		SpawnBoard();
	}
	
	//SPAWN THE BOARD AND PIECES AS PER THE  TotalBoxes.
	void SpawnBoard(){
		for(int i = 0; i < 25; i++){
			tileManagers[i] = NGUITools.AddChild(parentRegion, tiles).GetComponent<TileManager>();
		}
		
		grid.enabled = true;

		// The piece starts inside tile 0's content parent; later hops only change its position,
		// never its parent.
		pieceObj = NGUITools.AddChild(tileManagers[0].tileContentParent.gameObject, piece);
		pieceTrans = pieceObj.transform;		
		pieceReference = pieceObj.GetComponent<PieceManager>();

		StartCoroutine(ContinuesTween());
	}

	IEnumerator ContinuesTween(){
		while(true){
			// Each hop starts from wherever the piece is now. count walks 0 to 24 and wraps, so
			// after tile 24 the piece heads back to tile 0.
			StartCoroutine(PieceScaleAnim(pieceObj, pieceTrans.position, tileManagers[count].transform.position));
			count++;

			if(count == 25){
				count = 0;
			}

			yield return new WaitForSeconds(animatorTime);		
		}
	}

	IEnumerator PieceScaleAnim(GameObject piece, Vector3 currentPos, Vector3 pos){
		Debug.Log ("PieceScaleAnim");

		isAnimating = true;

		Transform trans = piece.transform;
		//ScaleGrow
		PositionTweenProperty positionProperty = new PositionTweenProperty(((currentPos + pos)/2), false, false);
		// The first phase targets the midpoint while scaling to 1.5; for example, a hop from x 0
		// to x 2 first goes to x 1.
		ScaleTweenProperty scaleProperty = new ScaleTweenProperty(scaleMidTrans, false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		config.setEaseType(GoEaseType.Linear);
		config.addTweenProperty(scaleProperty);
		GoTween tween = Go.to(trans, animTimerHalf, config);
		
		yield return new WaitForSeconds(animTimerHalf);
		
		// Destroying the finished tween before creating the next keeps two tweens from driving the
		// same transform at once.
		tween.destroy();
		
		//ScaleShrink
		
		positionProperty = new PositionTweenProperty(pos, false, false);
		scaleProperty = new ScaleTweenProperty(scaleOne, false);
		config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		config.setEaseType(GoEaseType.Linear);
		config.addTweenProperty(scaleProperty);
		
		tween = Go.to(trans, animTimerHalf, config);
		
		yield return new WaitForSeconds(animTimerHalf);
		
		tween.destroy();
		
		yield return new WaitForSeconds(0f);
		
		isAnimating = false;
	}
}
