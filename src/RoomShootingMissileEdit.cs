	/// <summary>
	/// Shooting room edit whose Start and OnDestroy only forward to the base class.
	/// </summary>
	public class RoomShootingMissileEdit: BaseShootingRoomEdit
	{
		public RoomShootingMissileEdit()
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
