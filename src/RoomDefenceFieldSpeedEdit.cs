/// <summary>
/// Field room edit whose Start and OnDestroy only call the base versions.
/// </summary>
public class RoomDefenceFieldSpeedEdit : BaseFieldRoomEdit
	{
		public RoomDefenceFieldSpeedEdit()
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
