/*
 * Fades out by covering the area with horizontal colour strips. OnAwake builds one white 1040x32
 * sprite as a template. action clones the template every 32 px down Height, and each clone grows
 * in Y from 0 to full size, starting a little later than the one above. Unless skipping, it waits
 * for the last strip to finish, and it then destroys the template.
 */
using System;
using ScenarioEngine;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// FadeOut_op6
	/// </summary>
	public class FadeOut_op6 : FadeOutBase
	{
		[SerializeField]
		private UISprite tex;

		//ソース用のテクスチャ
		private GameObject texSample;

		[SerializeField]
		private float[] speed;

		private UITweener tw;

		//縞の伸びるスピード
		private float twtTime = 0.1f;

		protected override void OnAwake( )
		{
			//親オブジェクトを作成する。
			Layer g = Layer.CreateLayer<Layer>( );
			g.gameObject.transform.parent = this.transform;

			//テクスチャを読み込み
			//テクスチャに真っ白なテクスチャを割り当てる。(ユーザにはその設定はないほうが良い)
			tex = g.gameObject.AddComponent<UISprite>( );
			Utility.AddWhiteAtlas( tex );
			tex.width = 1040;
			tex.height = 32;

			tex.pivot = UIWidget.Pivot.TopLeft;

			//フェードのスピードを用意(今のところ三つ)
			speed = new float[3] { 1, 2, 4 };

			g.x = -50;
			g.y = 50;

			texSample = tex.gameObject;
		}

		protected override void action( )
		{
			int y;
			//伸びる時間
			float dulaTime = twtTime / ( Height / tex.height );
			float terminateDula = dulaTime * 10f;
			float dula = 0;

			tex.depth = depth;

			for( y = 0; y < Height; y += tex.height )
			{
				//コピーを作る
				MakeCopy( y, dula, terminateDula );

				//反復する。（遅延が加算されていく）
				dula += dulaTime;
			}

			//加算したものを直す。（総遅延）
			dula -= dulaTime;

			if( Skip )
			{

			}
			else
			{
				mActor.StartWaitLoop( dula + terminateDula );
			}

			//書ソース用のテクスチャを消す
			UnityEngine.Object.Destroy( texSample );
		}

		//コピー作成
		private void MakeCopy( int y, float delay, float Duration )
		{
			GameObject v = UnityEngine.Object.Instantiate( texSample );
			v.transform.parent = this.transform;
			v.transform.localRotation = Quaternion.identity;
			v.transform.localScale = new Vector3( 1, 0, 1 );
			v.transform.localPosition = new Vector3( 0, -y, 0 );

			//スキップしている場合は最大の大きさにする。
			if( Skip )
			{
				v.transform.localScale = new Vector3( 1, 1, 1 );
			}
			else
			{
				//Ｙ軸方向に対して移動させる
				tw = TweenScale.Begin( v, Duration, new Vector3( 1, 1, 1 ) );
				tw.delay = delay;
				tw.ignoreTimeScale = false;
			}
		}

		protected override void initParam( Actor act )
		{
			// Offsets against a 640x960 frame, e.g. Width 1040 moves x by -200.
			this.transform.localPosition = new Vector3( -( this.Width - 640 ) / 2, ( this.Height - 960 ) / 2, this.transform.localPosition.z );
		}

		protected override void setColor( ScriptsParameter.Col col )
		{
			tex.color = sp.GetColor( col );
		}

		protected override void setSpeed( int idx )
		{
			// An index outside the table keeps the current twtTime.
			if( idx >= 0 && idx < speed.Length )
			{
				twtTime = speed[idx];
			}
		}
	}
}
