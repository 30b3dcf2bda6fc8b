	/// <summary>
	/// Shooting room edit whose Start and OnDestroy only forward to the base class.
	/// </summary>
	public class RoomShootingLaserEdit : BaseShootingRoomEdit
	{
		public RoomShootingLaserEdit()
		{
		}

		public override void Start()
		{
			base.Start();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
