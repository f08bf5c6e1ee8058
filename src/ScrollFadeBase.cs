/*
 * Scrolls two layers together by following a TweenPosition on this object. While destroyCounter is
 * 0, Update places Layer1 at this object's position and Layer2 at Delta from it. When the tween
 * ends, OnFinish puts the new image into Layer1's first child and moves Layer1 onto Layer2. The
 * next OnFinish, which Update makes on the following frame, destroys this object's parent.
 * InitParameter must be called after Awake to start the tween.
 */
using UnityEngine;

namespace ScenarioEngine
{
	public class ScrollFadeBase : MonoBehaviour
	{
		//SerializeFieldじゃないと見えないのでつけた
		[SerializeField]
		private TweenPosition TP;
		//背景レイヤー
		private GameObject Layer1;
		//前景レイヤー
		private GameObject Layer2;
		//2つのレイヤーとの差分
		private Vector3 Delta;
		//読みかえる画像
		private Texture Image;
		//0の時：レイヤーが最終位置についていない。前景、背景レイヤーが移動
		//1の時：レイヤーが最終位置についた。画像を読み替える処理が入る
		//2の時：画像を読み替えた後。アニメーションのモジュール、とTFまで消してしまう
		private int destroyCounter;

		private void Awake( )
		{
			this.TP = this.gameObject.AddComponent<TweenPosition>( );
			this.TP.style = UITweener.Style.Once;
			EventDelegate.Set( this.TP.onFinished, OnFinish );	//最終位置に辿りついた時呼ばれる関数
			this.TP.ignoreTimeScale = false;
			// The tween stays off until InitParameter has supplied layers and positions.
			this.TP.enabled = false;	//enable部分をのちに有効にする
		}

		private void Start( )
		{
		}

		private void Update( )
		{
			switch( this.destroyCounter )
			{
				case 0:
				this.UpdatePosition( );
				break;
				// Once destroyCounter has passed 0, Update forwards to OnFinish, so the frame
				// after the image swap destroys the parent.
				default:
				this.OnFinish( );
				break;
			}
		}

		private void UpdatePosition( )
		{
			this.Layer1.transform.localPosition = this.transform.localPosition;
			this.Layer2.transform.localPosition = this.Layer1.transform.localPosition + this.Delta;
		}

		public void InitParameter( GameObject l1, GameObject l2, Vector3 dlt, Vector3 start, Vector3 end, float duration, Texture img )
		{
			this.Layer1 = l1;
			this.Layer2 = l2;
			this.Delta = dlt;
			this.Image = img;

			//TPのパラメータを代入
			this.TP.delay = 0.01f;
			this.TP.from = start;
			this.TP.to = end;
			this.TP.duration = duration;

			//TPを開始させる
			this.TP.enabled = true;
		}

		//TweenPositionのonfinishある関数
		public void OnFinish( )
		{
			switch( this.destroyCounter )
			{
				//0の時
				//レイヤーが最終位置についていない
				//前景、背景レイヤーが移動
				case 0:
				this.UpdatePosition( );
				//レイヤー1の子要素を読みかえ
				UITexture SetImage = this.Layer1.transform.GetChild( 0 ).GetComponent<UITexture>();
				//画像
				SetImage.mainTexture = this.Image;
				//画像からマテリアルを作成して当てている
				SetImage.material = new Material( SetImage.shader );
				//2つのレイヤーを入れ替え
				this.Layer1.transform.localPosition = this.Layer2.transform.localPosition;
				break;

				//1の時
				//レイヤーが最終位置についた
				//画像を読み替えた後。
				//アニメーションのモジュール、とTFまで消してしまう
				default:
				Destroy( this.transform.parent.gameObject );
				break;
			}

			// Advances the stage, so a second call lands in the destroy branch.
			this.destroyCounter++;
		}
	}//class ScrollFadeBase
}//namespace ScenarioEngine
