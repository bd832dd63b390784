namespace gartaren.eleven.ludo{
	/*THE FIRST SEAT LAYOUT OF THE LOCAL-PLAY SETTINGS SCREEN, FOR TWO AND FOR THREE PLAYERS*/
	public static class ConstDecl {
		//Blue and Green
		public const int TwoPlayerButton_alternative1 = 0;
		//Blue, Red and Green
		public const int ThreePlayerButton_alternative1 = 0;
	}
}
