using UnityEngine;

public class HeroCastleStateController : MonoBehaviour
{
    public static HeroCastleStateController mIns;
    public CastleState castleState;

    void Awake()
    {
        mIns = this;
    }
}

public enum CastleState
{
    None,
    Castle,
    StorageList,
    StorageDetails,
    Strength,
    Evolution
}
