using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// シナリオで共通の引数管理部類。
	/// 名前を変えたのは色とか速度とかcolor speedとかは変数の名前がかなり楔になるため、
	/// 似た名前の変数が定義されてしまうから。
	/// </summary>
	public class ScriptsParameter
	{
		/// <summary>
		/// The values other than non are indexes into ColTable, so their order has to match the Add
		/// calls in the constructor.
		/// </summary>
		public enum Col
		{
			non = -1,
			white = 0,
			black,
			red,
			blue,
			yellow
		};
		//int型を添え字としたList<Color>
		private List<Color> ColTable;

		//Enum作成用
		private Array ColArr;

		public ScriptsParameter( )
		{
			//色をListに格納
			this.ColTable = new List<Color>();
			this.ColTable.Add( new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );	// white
			this.ColTable.Add( new Color( 0.0f, 0.0f, 0.0f, 1.0f ) );	// black
			this.ColTable.Add( new Color( 1.0f, 0.0f, 0.0f, 1.0f ) );	// red
			this.ColTable.Add( new Color( 0.0f, 0.0f, 1.0f, 1.0f ) );	// blue
			this.ColTable.Add( new Color( 1.0f, 1.0f, 0.0f, 1.0f ) );	// yellow

			//Enum作成
			this.ColArr = Enum.GetValues( typeof( Col ) );
		}

		/// <summary>
		/// 色を取得
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		public Color GetColor( Col col )
		{
			if( col == Col.non )
			{
				// 一応透明で出す
				return new Color( 0f, 0f, 0f, 0f );
			}
			// Returns a copy, so a caller can change it without touching the table.
			Color c = this.ColTable[( int )col];
			return new Color( c.r, c.g, c.b, c.a );
		}

		/// <summary>
		/// 拡張用
		/// 文字列から引数探し
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		public Col getColFromName( string col )
		{
			//Enum型からColの値をすべて取得してcolの比較対象へ
			foreach( Col c in this.ColArr )
			{
				//文字列を比較して一致した場合はその値を返す。
				if( col.CompareTo( c.ToString( ) ) == 0 )
				{
					return c;
				}
			}
			return Col.non;
		}
	}
}//namespace Scenarioengine
