using UnityEngine;
using gartaren.eleven.ludo;

namespace LudoStart
{
	/// <summary>
	/// What the scenes are made of: GameObjects placed as in the editor, blank placeholder art,
	/// and the tile and piece prefabs. Prefabs are assets, built once and kept across LoadLevel,
	/// as Unity keeps its prefabs.
	/// </summary>
	internal static class SceneParts
	{
		static GameObject tilePrefab;
		static GameObject piecePrefab;

		// A child at a local position; a null parent makes a scene root.
		internal static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		internal static T Add<T>(Transform parent, string name, float x = 0f, float y = 0f) where T : Component
		{
			return Child(parent, name, x, y).AddComponent<T>();
		}

		// A child that starts hidden, as screens and popups are saved in the scene.
		internal static GameObject Hidden(Transform parent, string name, float x = 0f, float y = 0f)
		{
			GameObject go = Child(parent, name, x, y);
			go.SetActive(false);
			return go;
		}

		internal static UILabel Label(Transform parent, string name, string text, float x = 0f, float y = 0f)
		{
			UILabel label = Add<UILabel>(parent, name, x, y);
			label.text = text;
			return label;
		}

		internal static UI2DSprite Sprite2D(Transform parent, string name, Sprite sprite, float x = 0f, float y = 0f)
		{
			UI2DSprite s = Add<UI2DSprite>(parent, name, x, y);
			s.sprite2D = sprite;
			return s;
		}

		// A button as NGUI's: a collider for the touch and an OnClick list calling target.method.
		internal static UIButton Button(Transform parent, string name, MonoBehaviour target, string method, float x = 0f, float y = 0f)
		{
			GameObject go = Child(parent, name, x, y);
			return MakeButton(go, target, method);
		}

		internal static UIButton MakeButton(GameObject go, MonoBehaviour target, string method)
		{
			go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			if (button.onClick == null)
			{
				button.onClick = new System.Collections.Generic.List<EventDelegate>();
			}
			button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		// A grid left disabled: the game's code enables it once its children are in place.
		internal static UIGrid Grid(Transform parent, string name, int perLine, float cell, float x = 0f, float y = 0f)
		{
			UIGrid grid = Add<UIGrid>(parent, name, x, y);
			grid.arrangement = UIGrid.Arrangement.Horizontal;
			grid.maxPerLine = perLine;
			grid.cellWidth = cell;
			grid.cellHeight = cell;
			grid.enabled = false;
			return grid;
		}

		internal static Sprite[] Sprites(string prefix, int count)
		{
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
			{
				sprites[i] = Sprite.Create(prefix + i);
			}
			return sprites;
		}

		/// <summary>
		/// One board square (TileManager): its background, number label, the hidden star and
		/// arrow art, and Content, the grid that holds the pieces standing on it.
		/// </summary>
		internal static GameObject TilePrefab()
		{
			if (tilePrefab != null)
			{
				return tilePrefab;
			}
			GameObject root = new GameObject("Tile");
			TileManager tile = root.AddComponent<TileManager>();
			Transform t = root.transform;
			tile.tileBackground = Sprite2D(t, "Background", Sprite.Create("Tile"));
			tile.tileLabel = Label(t, "Label", string.Empty);
			tile.safeTileIndicator = Sprite2D(t, "Star", Sprite.Create("Star")).gameObject;
			tile.straightDirectionIndicator = Sprite2D(t, "StraightArrow", Sprite.Create("HalfArrow")).gameObject;
			tile.directionSprite = Sprite2D(t, "TurnArrow", Sprite.Create("RegionHead"));
			tile.turnDirectionIndicator = tile.directionSprite.gameObject;
			tile.straightTile = Sprite2D(t, "StraightTile", Sprite.Create("HomePath")).gameObject;
			tile.arrowSprite = Sprite2D(tile.straightTile.transform, "Arrow", Sprite.Create("FullArrow"));
			tile.tileContentGrid = Add<UIGrid>(t, "Content");
			tile.tileContentGrid.arrangement = UIGrid.Arrangement.Horizontal;
			tile.tileContentGrid.maxPerLine = 2;
			tile.tileContentGrid.cellWidth = 12f;
			tile.tileContentGrid.cellHeight = 12f;
			tile.tileContentParent = tile.tileContentGrid.transform;

			tile.safeTileIndicator.SetActive(false);
			tile.straightDirectionIndicator.SetActive(false);
			tile.turnDirectionIndicator.SetActive(false);
			tile.straightTile.SetActive(false);

			PlayerLoop.MarkAsset(root);
			tilePrefab = root;
			return root;
		}

		/// <summary>
		/// A piece (PieceManager): its collider and button call its own OnPlayPiece (Instantiate
		/// points the clone's button at the clone), three sprite parts drawn at their depths, the ID
		/// label and the hidden Playable ring.
		/// </summary>
		internal static GameObject PiecePrefab()
		{
			if (piecePrefab != null)
			{
				return piecePrefab;
			}
			GameObject root = new GameObject("Piece");
			PieceManager piece = root.AddComponent<PieceManager>();
			Transform t = root.transform;
			piece.pieceButton = MakeButton(root, piece, "OnPlayPiece");
			piece.pieceCollider = root.GetComponent<BoxCollider>();
			piece.pieceShadeSprite = Sprite2D(t, "Shade", Sprite.Create("PieceShade"));
			piece.pieceSprite = Sprite2D(t, "Body", Sprite.Create("PieceBody"));
			UI2DSprite top = Sprite2D(t, "Top", Sprite.Create("PieceTop"));
			piece.piecePartOne = piece.pieceShadeSprite;
			piece.piecePartTwo = piece.pieceSprite;
			piece.piecePartThree = top;
			piece.piecePartOne.depth = 6;
			piece.piecePartTwo.depth = 7;
			piece.piecePartThree.depth = 8;
			piece.pieceIDIndicator = Label(t, "ID", string.Empty);
			piece.piecePlayableIndicator = Sprite2D(t, "Playable", Sprite.Create("PlayableRing")).gameObject;
			piece.piecePlayableIndicator.SetActive(false);

			PlayerLoop.MarkAsset(root);
			piecePrefab = root;
			return root;
		}
	}
}
