using System.Collections.Generic;
using UnityEngine;

namespace gartaren.eleven.ludo{
	/*HOLDS EACH TEAM'S PATH: THE TILE NUMBERS (regionIndex*18 + i) A PIECE WALKS FROM ITS START TILE.
	INDEX 0..50 IS THE TRACK, 51..55 THE HOME COLUMN AND 56 HOME, WHICH REPEATS THE INNERMOST HOME TILE*/
	public class MovesHandler : MonoBehaviour {

		//The 52 track tiles, clockwise from Blue's start tile
		static readonly int[] track = {
			12, 9, 6, 3, 0, 35, 34, 33, 32, 31, 30, 24, 18,
			19, 20, 21, 22, 23, 51, 48, 45, 42, 39, 36, 37, 38,
			41, 44, 47, 50, 53, 54, 55, 56, 57, 58, 59, 65, 71,
			70, 69, 68, 67, 66, 2, 5, 8, 11, 14, 17, 16, 15
		};

		public List<int> blueMoves = TeamPath(0, 13, 10, 7, 4, 1);
		public List<int> redMoves = TeamPath(13, 25, 26, 27, 28, 29);
		public List<int> greenMoves = TeamPath(26, 40, 43, 46, 49, 52);
		public List<int> yellowMoves = TeamPath(39, 64, 63, 62, 61, 60);

		//51 track tiles from the team's start, its home column, then home
		static List<int> TeamPath(int start, params int[] homeColumn){
			List<int> moves = new List<int>();
			for(int i = 0; i < 51; i++){
				moves.Add(track[(start + i) % track.Length]);
			}
			moves.AddRange(homeColumn);
			moves.Add(homeColumn[homeColumn.Length - 1]);
			return moves;
		}
	}
}
