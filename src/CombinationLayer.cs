/*
 * Builds a tree of named image layers. AddNewChild creates a UITexture child that carries its own
 * CombinationLayer and registers it in the children dictionary. Lookups by name return null for
 * unknown names. Depth and visibility are both worked out recursively over the tree.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine
{
	public class CombinationLayer : Layer
	{
		protected string _textureName;

		protected Dictionary<string, CombinationLayer> children = new Dictionary<string, CombinationLayer>();

		/// <summary>
		/// Children made by AddNewChild also get _widget set directly, because they are created
		/// from code.
		/// </summary>
		private void Awake( )
		{
			//ここでちゃんとターゲットを特定する。
			this._widget = this.getComponent<UIWidget>( );
		}

		public UITexture GetChildTexture( string name )
		{
			if( !this.children.ContainsKey( name ) )
			{
				return null;
			}
			return this.children[name].widget as UITexture;
		}

		public CombinationLayer GetChild( string name )
		{
			if( !this.children.ContainsKey( name ) )
			{
				return null;
			}
			return this.children[name];
		}

		public int childCount
		{
			get
			{
				return this.children.Count;
			}
		}

		public List<CombinationLayer> GetChildLayers( )
		{
			List<CombinationLayer> list = new List<CombinationLayer>();

			foreach( KeyValuePair<string, CombinationLayer> child in this.children )
			{
				list.Add( child.Value );
			}

			return list;
		}

		/// <summary>
		/// Counts one slot for this layer plus every descendant's range, e.g. two children without
		/// children of their own give 3.
		/// </summary>
		public override int GetDepthRange( )
		{
			int depth = 1;
			foreach( KeyValuePair<string, CombinationLayer> child in this.children )
			{
				depth += child.Value.GetDepthRange();
			}
			return depth;
		}


		public string textureName
		{
			get
			{
				return this._textureName;
			}
		}

		/// <summary>
		/// 画像
		/// </summary>
		public UITexture uitex
		{
			get
			{
				return this.widget as UITexture;
			}
		}

		public void SetTexture( string textureName )
		{
			this._textureName = textureName;
		}

		public void SetTexture( string textureName, Texture texture )
		{
			this._textureName = textureName;
			this.uitex.mainTexture = texture;
		}

		/// <summary>
		/// チャイルド表示
		/// </summary>
		/// <returns></returns>
		public override bool IsShow( )
		{
			//アルファ値が0なら非表示！
			if( this.alpha == 0.0f )
			{
				return false;
			}

			//子の数は０なら非表示！
			if( this.childCount == 0 )
			{
				if( this.uitex != null && this.uitex.mainTexture != null )
				{
					return true;
				}

				return false;
			}

			//有る時
			//ないなら非表示！
			bool show = false;

			foreach( KeyValuePair<string, CombinationLayer> child in this.children )
			{
				if( child.Value.IsShow( ) )
				{
					show = true;
					break;
				}
			}

			if( ( this.uitex != null && this.uitex.mainTexture != null ) || show )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 自分の中にチャイルドを追加したい時に使う。
		/// </summary>
		/// <param name="name"></param>
		public void AddNewChild( string name )
		{
			this.AddNewChild( name, Vector2.zero );
		}

		/// <summary>
		/// ポジション付きでチャイルドを自分の中に入れたいときに使う
		/// </summary>
		/// <param name="name"></param>
		/// <param name="position"></param>
		public void AddNewChild( string name, Vector2 position )
		{

			//エラーチェック
			if( string.IsNullOrEmpty( name ) )
			{
				return;
			}

			// A null or empty name is ignored silently, and a duplicate name is logged and
			// ignored.
			if( this.children.ContainsKey( name ) )
			{
				Debugger.Error( name + " is already exists in chldren." );
				return;
			}
			//自分の下にウィジェットテキスチャ型で作成する。
			UITexture texture = NGUITools.AddWidget<UITexture>( this.gameObject );
			CombinationLayer layer = texture.gameObject.AddComponent<CombinationLayer>();
			layer._widget = texture;

			//左上ビボッド(座標の中心が左上になる事左上から引いていく)
			texture.pivot = UIWidget.Pivot.TopLeft;

			//テキスチャに描かれている絵のマテリアルを作成
			texture.material = new Material( texture.shader );

			//深さを合わせる。
			layer.depth = this.GetDepthRange( ) + this._depth;

			//ベクトルを代入する
			layer.vec2 = position;

			//名前を代入
			texture.gameObject.name = name;

			//新しく追加したチャイルドを登録する
			this.AddChild( texture.gameObject );

			//辞書に登録する。
			this.children.Add( name, layer );
		}

		/// <summary>
		/// ポジションを新しく入れなおしたい時に使う
		/// </summary>
		/// <param name="name"></param>
		/// <param name="position"></param>
		public void SetChildPosition( string name, Vector2 position )
		{
			if( !this.children.ContainsKey( name ) )
			{
				return;
			}
			this.children[name].vec2 = position;
		}

		/// <summary>
		/// 非表示にする
		/// </summary>
		/// <param name="name"></param>
		public void HideChild( string name )
		{
			if( !this.children.ContainsKey( name ) )
			{
				return;
			}
			// HideChild and ShowChild only switch alpha between 0 and 1, which is what IsShow
			// tests first.
			this.children[name].alpha = 0.0f;
		}

		public void ShowChild( string name )
		{
			if( !this.children.ContainsKey( name ) )
			{
				return;
			}
			this.children[name].alpha = 1.0f;
		}
	}//class CombinationLayer
}//namespace ScenarioEngine
