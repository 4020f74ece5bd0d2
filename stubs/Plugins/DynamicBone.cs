// Stand-in for the spring-bone plug-in (global DynamicBone component): it keeps the root bone it is given; no bone is moved.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public Transform m_Root;
}
