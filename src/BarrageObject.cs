/*
 * A MonoBehaviour whose constructor and LoadContent take no action, so a given message leaves the
 * object unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BarrageObject : MonoBehaviour
{
    public BarrageObject()
    {
    }

    public void LoadContent(string message)
    {

    }
}
