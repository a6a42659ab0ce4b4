/*
 * A static handle to the last awakened instance, holding shared castle state.
 */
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
