public partial class DataManager
{
	public partial class DeviceConfigDataManager
	{
		/// <summary>
		/// Tablet preset that sets every DeviceConfigData field, with unscaled logo and tip sizes
		/// and the close-window button turned off.
		/// </summary>
		public class ConfigTablet : DeviceConfigDataManager.DeviceConfigData
		{
			public ConfigTablet()
			{
				base.LoadingCurtainLogoSizeMultiplier = new UnityEngine.Vector2(1.0f, 1.0f);
				base.LoadingCurtainTipSizeMultiplier = new UnityEngine.Vector2(1.0f, 1.0f);
				base.LoadingCurtainTipPosition = new UnityEngine.Vector2(0.15f, 0.23f);
				base.bCloseWindowButtonEnable = false;
				base.ProjectileButtonsContainerScale = 1.0f;
			}
		}

		/// <summary>
		/// Abstract holder of per-device layout values; only subclasses such as ConfigTablet can
		/// construct it, and they fill the public fields in their constructors.
		/// </summary>
		public abstract class DeviceConfigData
		{
			public UnityEngine.Vector2 LoadingCurtainTipSizeMultiplier;
			public UnityEngine.Vector2 LoadingCurtainLogoSizeMultiplier;
			public UnityEngine.Vector2 LoadingCurtainTipPosition;
			public bool bCloseWindowButtonEnable;
			public float ProjectileButtonsContainerScale;

			protected DeviceConfigData()
			{
			}
		}

		public class DeviceConfigDataViewer
		{
			private DeviceConfigDataManager.DeviceConfigData _deviceConfigRawData;

			public DeviceConfigDataViewer(DeviceConfigDataManager.DeviceConfigData deviceConfigRawData)
			{
				RefreshReferences(deviceConfigRawData);
			}

			public void RefreshReferences(DeviceConfigDataManager.DeviceConfigData deviceConfigRawData)
			{
				_deviceConfigRawData = deviceConfigRawData;
			}

			/// <summary>
			/// Reports whether a config object is attached; a viewer built or refreshed with null
			/// reports false.
			/// </summary>
			public bool IsInitialized()
			{
				if (_deviceConfigRawData == null)
				{
					return false;
				}
				return true;
			}
		}
	}
}
