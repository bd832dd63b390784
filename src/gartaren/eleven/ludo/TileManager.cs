using UnityEngine;

namespace gartaren.eleven.ludo{
	/*CONTROLS OVERALL FUNCTIONING OF A SINGLE TILE
	DETERMINES WHEATHER THIS PARTICULAR PIECE IS DEFINED AS SAFE ZONE OR NOT*/
	
	public class TileManager : MonoBehaviour {

		/*The tile can have any of the property defined in the TileStatus Enums*/
		public GameRules.TileStatus tileProperty;

		/*This is a NGUI label attached at the center of each tile which can be used to identify any particular 
		tile on board and debug particular things about them.*/
		public UILabel tileLabel;
		//SPRITE USED TO COLOR THE TILE ACCORDING TO THE COLOR OF PIECE ON IT
		public UI2DSprite tileBackground;
		
		 //EXTRA ART ASSETS ON THE STAR(SAFE) TILES
		public GameObject safeTileIndicator;
		public GameObject straightDirectionIndicator;
		public GameObject turnDirectionIndicator;
		
		//PARENT TRANSFORM FOR ALL THE ART ASSETS
		public Transform tileContentParent;

		//NGUI GRIDED COMPONENT ATTACHED TO TILE CONTENT PARENT
		public UIGrid tileContentGrid;
		
		//PARENT FOR ALL THE DIRECTIONS INDICATORS ON CENTERED TILEs
		public UI2DSprite directionSprite;

		//TILE USED TO HIDE THE HOME PATH TILES
		public GameObject straightTile;

		//SPRITE INDICATING AN ARROW ON CENTERED TILES
		public UI2DSprite arrowSprite;

		int index;
		public int depthOne;
		public int depthTwo;
		public int depthThree;

		//MARK THIS TILE AS SAFE TILE
		public void SetSafeTile(){
			// This changes only the property; SetExtraArtTile(0, ...) shows the star.
			tileProperty = GameRules.TileStatus.Safe;
		}
		
		//SETTING ARTWORK DEPENDING ON THE TILE TYPE
		public void SetExtraArtTile(int index, float rotation){
			// Index 0 is the star, 1 the turn arrow, 2 the straight arrow and 3 the straight tile;
			// other values do nothing. Rotation is in degrees about z. Nothing is switched off
			// here, so repeated calls stack artwork.
			if(index == 0){
				safeTileIndicator.SetActive(true);
			}
			else if(index == 1){
				turnDirectionIndicator.SetActive(true);
				turnDirectionIndicator.transform.localRotation = Quaternion.Euler(0, 0, rotation);
			}
			else if(index == 2){
				straightDirectionIndicator.SetActive(true);
				straightDirectionIndicator.transform.localRotation = Quaternion.Euler(0, 0, rotation);
			}
			else if(index == 3){
				straightTile.SetActive(true);
				straightTile.transform.localRotation = Quaternion.Euler(0, 0, rotation);
			}
		}

		/*Call this function to set the colors on the tile.
		 * this function is only used at the game start.
		 */
		public void SetTileColor(Color color){
			tileBackground.color = color;
		}
	}
}
