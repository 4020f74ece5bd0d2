/*
 * Rebinds skinned meshes from a source hierarchy onto target's skeleton. At Awake it groups every
 * renderer under source by name and gives each group one new renderer child of target. On each
 * enable it fills the face, hair, pants and stripe groups with the variant named by changeValue.
 * Awake runs before the first OnEnable, so data is ready when ReMatch first reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarTest : MonoBehaviour
{
    public Transform source;
    public Transform target;

    private Transform[] hips;
    /// <summary>
    /// Maps part name to variant to renderer transform, built from names like "hair_1" as
    /// data["hair"]["1"].
    /// </summary>
    private Dictionary<string, Dictionary<string, Transform>> data = new Dictionary<string, Dictionary<string, Transform>>();
    private Dictionary<string, SkinnedMeshRenderer> targetSmr = new Dictionary<string, SkinnedMeshRenderer>();
    public string changeValue = "1";

    private void Awake()
    {
        FetchContentFromSource();
    }

    private void FetchContentFromSource()
    {
        SkinnedMeshRenderer[] smrs = source.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            Debug.Log(smr.name);
            string[] smrList = smr.name.Split('_');
            if (!data.ContainsKey(smrList[0]))
            {
                data.Add(smrList[0], new Dictionary<string, Transform>());

                GameObject childObject = new GameObject();
                childObject.name = smrList[0];
                childObject.transform.parent = target;
                targetSmr.Add(smrList[0], childObject.AddComponent<SkinnedMeshRenderer>());
            }
            Debug.Log(smrList[0] + "," + smrList[1]);
            // A second renderer with the same part and variant makes Add throw.
            data[smrList[0]].Add(smrList[1], smr.transform);
        }
    }

    private void OnEnable()
    {
        ReMatch();
    }

    public void ReMatch()
    {
        hips = target.GetComponentsInChildren<Transform>();
        foreach (var pair in data)
        {
            // Each listed part present in data must hold a variant named changeValue, or the
            // lookup throws. Other group names are ignored.
            switch (pair.Key)
            {
                case "face":
                    ChangePart("face", changeValue);
                    break;
                case "hair":
                    ChangePart("hair", changeValue);
                    break;
                case "pants":
                    ChangePart("pants", changeValue);
                    break;
                case "stripe":
                    ChangePart("stripe", changeValue);
                    break;
                default:
                    break;
            }
        }
    }

    private void ChangePart(string part, string item)
    {
        SkinnedMeshRenderer smr = data[part][item].GetComponent<SkinnedMeshRenderer>();
        List<Transform> boneCollection = new List<Transform>();
        foreach (Transform bone in smr.bones)
        {
            foreach (Transform hip in hips)
            {
                if (hip.name != bone.name)
                    continue;

                boneCollection.Add(hip);
                break;
            }
        }

        targetSmr[part].sharedMesh = smr.sharedMesh;
        targetSmr[part].bones = boneCollection.ToArray();
        targetSmr[part].sharedMaterials = smr.sharedMaterials;
    }
}
