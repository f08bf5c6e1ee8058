namespace ScenarioEngine
{
	/// <summary>
	/// A screen fade. Its Awake calls OnAwake; Begin sets it up and calls initParam, setColor,
	/// setSpeed and action, in that order.
	/// </summary>
	public abstract class FadeOutBase : Layer
	{
		protected Actor mActor;

		protected ScriptsParameter sp;

		protected bool Skip;

		protected int Width;

		protected int Height;

		private void Awake( )
		{
			this.OnAwake( );
		}

		public void Begin( Actor actor, ScriptsParameter.Col col, int speed, bool skip )
		{
			this.mActor = actor;
			this.Skip = skip;
			this.sp = new ScriptsParameter( );
			this.Width = Setting.effectwidth;
			this.Height = Setting.effectheight;
			this.initParam( actor );
			this.setColor( col );
			this.setSpeed( speed );
			this.action( );
		}

		protected abstract void OnAwake( );

		protected abstract void action( );

		protected abstract void initParam( Actor act );

		protected abstract void setColor( ScriptsParameter.Col col );

		protected abstract void setSpeed( int idx );
	}
}
