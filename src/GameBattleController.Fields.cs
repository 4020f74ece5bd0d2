using UnityEngine;

public partial class GameBattleController
{
    // Inverse of the device rest rotation taken by CalibrateAccelerometer; identity until calibrated.
    static Quaternion calibrationQuaternion = Quaternion.identity;
}
