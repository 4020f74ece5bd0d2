/*
 * Holds the skill-record UI lists and the accelerometer calibration for battle;
 * CalibrateAccelerometer stores a rotation that FixAcceleration applies to later readings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameBattleController : MonoBehaviour {

    Transform playerSkillRecoderContent;
    Transform targetSkillRecoderContent;

    public Sprite mask;
    List<Image> playerSkillRecoderSprites = new List<Image>();
    List<Image> targetSkillRecoderSprites = new List<Image>();

    public void ScreenOrientationLock(bool _lock)
    {
    }

    //發射前取得重力感應模組修正過後的發射方向
    public void CalibrateAccelerometer()
    {
        Vector3 accelerationSnapshot = Input.acceleration;
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), accelerationSnapshot);
        // The inverse turns the captured tilt back onto (0,0,-1); a snapshot already at (0,0,-1)
        // gives identity, so later readings pass through unchanged.
        calibrationQuaternion = Quaternion.Inverse(rotateQuaternion);
    }



    public static Vector3 FixAcceleration(Vector3 acceleration)
    {
        // This rotates a reading by the last stored calibration, so it must follow a call to
        // CalibrateAccelerometer.
        Vector3 fixedAcceleration = calibrationQuaternion * acceleration;
        return fixedAcceleration;
    }
}
