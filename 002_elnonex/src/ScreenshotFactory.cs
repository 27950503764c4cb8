using UnityEngine;

/// <summary>
/// Parameters for one screenshot: camera placement and look, the resource to spawn and the output
/// file path.
/// </summary>
public class ScreenshotData
{
    public Vector3 cameraPosition;              /// 카메라의 포지션        
    public Vector3 cameraEulerAngle;            /// 카메라의 오일러 앵글

    public Vector3 cameraScale;                 /// 카메라의 스케일

    /// <summary>
    /// A background of [0,0,0,0] gives a transparent background.
    /// </summary>
    public Color cameraBackgroundColor;       /// 카메라 배경색 [0,0,0,0] 이면 투명배경

    public float cameraFOV;                   /// 카메라의 FOV

    public string resourcePath;                 /// 생성 할 오브젝트의 리소스 패스
    public string targetPath;                   /// 저장될 파일 패스
}

public abstract class BaseScreenshotFactory : MonoBehaviour
{
}


public class CarScreenshotFactory : BaseScreenshotFactory
{
}

public class TopperScreenshotFactory : BaseScreenshotFactory
{
}

public class WheelScreenshotFactory : BaseScreenshotFactory
{
}
