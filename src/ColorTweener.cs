/*
 * Cycles a sprite's colour by stepping red, green and blue up and then down in 0.01 increments,
 * waiting 0.01 seconds after each visible change. ColorPicker runs nine rounds, each with its own
 * channel order, then restarts itself through StartColorTween. The channel values carry over
 * between rounds and restarts.
 */
using UnityEngine;
using System.Collections;

public class ColorTweener : MonoBehaviour {

	public UI2DSprite sprite;

	Vector3 vectorLarge = new Vector3(1.03f, 1.03f, 1.03f);
	Vector3 vectorOne = new Vector3(1f, 1f, 1f);
	float animTimer = 0.2f;
	float rCount = 1f, gCount, bCount;
	float adder = 0.01f;
	int index1, index2, index3;
	float timer = 0.01f;

	void Start(){
		
	}

	public void StartColorTween(){
		// One cycle per tweener: a running ColorPicker is stopped before the next one starts.
		StopCoroutine("ColorPicker");
		StartCoroutine("ColorPicker");
	}

	IEnumerator ColorPicker(){
		// Channel orders are set for rounds 0 to 5 only; rounds 6 to 8 reuse round 5's order.
		for(int k = 0; k < 9; k++){
			if(k == 0){
				index1 = 0;
				index2 = 1;
				index3 = 2;
			}
			else if(k == 1){
				index1 = 1;
				index2 = 2;
				index3 = 0;
			}
			else if (k == 2){
				index1 = 2;
				index2 = 0;
				index3 = 1;
			}
			else if(k == 3){
				index1 = 1;
				index2 = 0;
				index3 = 2;
			}
			else if(k == 4){
				index1 = 0;
				index2 = 2;
				index3 = 1;
			}
			else if (k == 5){
				index1 = 2;
				index2 = 1;
				index3 = 0;
			}

			for(int j = 0; j < 3; j++){
				for(int i = 0; i < 100; i ++){
					if(j == index1){
						rCount += adder;
						// When the check fails the channel still changes, but the sprite is not
						// updated and no wait happens, so those steps finish within the same
						// frame.
						if(colorMaxChecker()){
							sprite.color = new Color(rCount, gCount, bCount);
							yield return new WaitForSeconds(timer);
						}
					}
					else if(j == index2){
						gCount += adder;
						if(colorMaxChecker()){
							sprite.color = new Color(rCount, gCount, bCount);
							yield return new WaitForSeconds(timer);
						}
					}
					else if(j == index3){
						bCount += adder;
						if(colorMaxChecker()){
							sprite.color = new Color(rCount, gCount, bCount);
							yield return new WaitForSeconds(timer);
						}
					}
				}
			}

			for(int j = 0; j < 3; j++){
				for(int i = 0; i < 100; i ++){
						if(j == index1){
							rCount -= adder;
							if(colorMinChecker()){
								sprite.color = new Color(rCount, gCount, bCount);
								yield return new WaitForSeconds(timer);
							}
						}
						else if(j == index2){
							gCount -= adder;
							if(colorMinChecker()){
								sprite.color = new Color(rCount, gCount, bCount);
								yield return new WaitForSeconds(timer);
							}
						}
						else if(j == index3){
							bCount -= adder;
							if(colorMinChecker()){
								sprite.color = new Color(rCount, gCount, bCount);
								yield return new WaitForSeconds(timer);
							}
						}
					}
				}
			}
		StartColorTween();
		}

	/// <summary>
	/// True when at least two of the three channels are below 0.8. From red 1, green 0, blue 0,
	/// every red step is shown, while green steps are shown only until green reaches about 0.8.
	/// </summary>
	bool colorMaxChecker(){
		if((rCount < 0.8f || gCount < 0.8f) && bCount < 0.8f ||
			rCount < 0.8f && (gCount < 0.8f || bCount < 0.8f ) ||
			gCount < 0.8f && (rCount < 0.8f || bCount < 0.8f)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when at least two channels are above 0.2; this is the mirror of colorMaxChecker for the
	/// falling passes.
	/// </summary>
	bool colorMinChecker(){
		if((rCount > 0.2f || gCount > 0.2f) && bCount > 0.2f ||
			rCount > 0.2f && (gCount > 0.2f || bCount > 0.2f ) ||
			gCount > 0.2f && (rCount > 0.2f || bCount > 0.2f)){
			return true;
		}
		return false;
	}
}
