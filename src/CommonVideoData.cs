/// <summary>
/// What every saved video holds, whatever scene made it: the scene, its name (also the name of its
/// screenshot file), the screenshot path, when it was made, and whether it is still unwatched.
/// </summary>
public class CommonVideoData
{
    public CocoSceneID sceneID;
    public string videoName = string.Empty;
    public string screenShotPath = string.Empty;
    public string dataTime = string.Empty;
    public bool isNew = true;
}
