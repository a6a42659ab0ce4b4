/// <summary>
/// Camera2D is 0 and Camera3D is 1. CameraDontDestroy is pinned at 3, so the value 2 names no
/// member.
/// </summary>
public enum CameraType : byte
{
	Camera2D,
	Camera3D,
    CameraDontDestroy = 3
}
