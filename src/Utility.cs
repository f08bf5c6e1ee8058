using UnityEngine;
using Obnedor;

namespace ScenarioEngine
{
	public static class Utility
	{
		private const string WHITE_SPRITE_NAME = "white";

		// 全スプライトで共有する白アトラス
		private static UIAtlas whiteAtlas;

		/// <summary>
		/// Gives the sprite the plain white atlas shared by all.
		/// </summary>
		public static void AddWhiteAtlas( UISprite sprite )
		{
			if( whiteAtlas == null )
			{
				whiteAtlas = new GameObject( "WhiteAtlas" ).AddComponent<UIAtlas>( );
			}
			sprite.atlas = whiteAtlas;
			sprite.spriteName = WHITE_SPRITE_NAME;
		}

		public static object DeserializeJson( string json )
		{
			return json.DeserializeJson( );
		}
	}
}
