/*
 * Shows a single static splash image as the curtain background, sized so the 16:9 source keeps its
 * proportions on the current device. A private provider supplies the material, a width ratio
 * derived from the device aspect ratio and an orientation flag. Initialize turns these into one
 * background image element and then calls base.Initialize.
 */
using UnityEngine;

using static MathUtils;

public class SplashCurtain : BaseCurtain
{
    private readonly DefaultSplashProvider _splashProvider;

    public SplashCurtain()
    {
        _splashProvider = new DefaultSplashProvider();
    }

    public override void Initialize()
    {
        SplashDesc splashDesc = _splashProvider.GetSplashDesc();

        // Height spans 2 and width spans 2 * ratio, and the offset moves the image left by half
        // the extra width. With a device value of 16/9 the ratio is 1, giving size (2, 2) and
        // offset 0. With 4/3 the ratio is about 1.333, giving a width of about 2.667 and an offset
        // of about -0.333.
        Vector2 componentSize = new Vector2(2.0f * splashDesc.SplashRatio, 2.0f);
        Vector2 componentOffset = new Vector2(-(2.0f * splashDesc.SplashRatio - 2.0f) / 2.0f, 0.0f);

        // Full-screen coverage is off here, and the fifth argument receives Reorient90CCW, which
        // the default provider sets to false.
        CurainElementInitDesc descriptor = new CurainElementInitDesc(
                                                                    splashDesc.SplashMat, //mat
                                                                    componentSize,//aspects
                                                                    componentOffset,//offset
                                                                    false, splashDesc.Reorient90CCW);

        //Create background
        GameObject backgroundGameObject = CreateBackgroundGameObject();
        CurtainImageElement uiComponentImage = null;

        //First init the component
        uiComponentImage = this.CreateChildCurtainElement<CurtainImageElement>(
                                                            "background",
                                                            backgroundGameObject);  //this is container

        uiComponentImage.Initialize(descriptor);

        base.Initialize();
    }

    public struct SplashDesc
    {
        public Material SplashMat { get; set; }

        public float SplashRatio { get; set; }

        public bool Reorient90CCW { get; set; }
    }

    private class DefaultSplashProvider
    {
        public virtual SplashDesc GetSplashDesc()
        {
            SplashDesc desc = new SplashDesc();

            desc.SplashMat = Resources.Load("Materials/LoadingCurtainStatic_16x9") as Material;

            // The splash ratio is the 16:9 image ratio divided by this device value; a device
            // value of 2 gives 1.778 / 2 ≈ 0.889, so the image ends up narrower than 2.
            float deviceAspectRatio = Singleton.DataViewer.DeviceData.GetDeviceAspectRatioValue(Singleton.DataViewer.DeviceData.GetDeviceAspectRatio());
            float commonAspectRatio = 16.0f / 9.0f; //aspect ratio of the default splash image

            //approximate ratio to right image
            float splashRatio = (1f / deviceAspectRatio) * commonAspectRatio;

            desc.SplashRatio = splashRatio;

            desc.Reorient90CCW = false;

            return desc;
        }
    }
}
