/*
 * Dresses a character hierarchy, passed as target, with avatar items through one instance shared
 * by all callers of ins(). Head items are prefabs placed under the head bone. Face and stripe
 * items are textures put on material slots 1 and 0 of the first skinned mesh renderer under
 * target. Pants become a new skinned mesh renderer child of target. Its mesh and materials come
 * from a loaded prefab, and its bones are matched by name to target's own transforms. The removal
 * methods find these parts again by child index and child count.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarManager
{
    private Transform boneHead;
    public SkinnedMeshRenderer body;
    public Texture[] stripes;
    public Texture[] faces;
    public Transform target;

    /// <summary>
    /// Created when the class is first used; every caller shares its target, data and changeValue.
    /// </summary>
    private static AvatarManager pIns = new AvatarManager();
    private Dictionary<string, Dictionary<string, Transform>> data = new Dictionary<string, Dictionary<string, Transform>>();
    private Dictionary<string, SkinnedMeshRenderer> targetSmr = new Dictionary<string, SkinnedMeshRenderer>();
    private Transform[] hips;
    private int s;
    private GameObject cloth;
    private Texture texture;
    /// <summary>
    /// Fourth underscore-separated token of the last pants modelId. ReMatch uses it to pick the
    /// entry from data.
    /// </summary>
    private string changeValue;

    public static AvatarManager ins()
    {
        return pIns;
    }

    public AvatarManager()
    {
    }

    public void LoadAvatar(Transform target, InventorySys.AvatarItem item)
    {
        this.target = target;
        WearAvatar(item.type, item.modelId);
    }

    public void LoadAvatar(Transform target, int type, string modelId)
    {
        this.target = target;
        WearAvatar((ItemType)type, modelId);
    }

    private void WearAvatar(ItemType type, string modelId)
    {
        switch (type)
        {
            case ItemType.head:
                boneHead = target.Find("Bip01/Spine/Chest/Neck/Head");
                cloth = (GameObject)Resources.Load("Prefabs/Game/Avatar/Head/" + modelId);
                // The hat goes in as the last child of the head bone, and RemoveAvatar later
                // expects it at child index 3.
                GameObject.Instantiate(cloth, boneHead, false);
                break;
            case ItemType.face:
                body = target.GetComponentInChildren<SkinnedMeshRenderer>();
                texture = (Texture)Resources.Load("Prefabs/Game/Avatar/Face/" + modelId);
                // Renderer.materials hands back this renderer's own material instances, so the
                // texture change stays on this character.
                body.materials[1].mainTexture = texture;
                break;
            case ItemType.stripe:       //Body
                body = target.GetComponentInChildren<SkinnedMeshRenderer>();
                texture = (Texture)Resources.Load("Prefabs/Game/Avatar/Stripe/" + modelId);
                body.materials[0].mainTexture = texture;
                break;
            case ItemType.pants:
                cloth = (GameObject)Resources.Load("Prefabs/Game/Avatar/Pants/" + modelId);
                // For a modelId such as "x_y_z_2" this gives "2". A modelId with fewer than four
                // tokens throws here.
                changeValue = modelId.Split('_')[3];
                FetchContentFromSource(target, cloth.transform);
                break;
        }
    }

    public void RemoveAllAvatar(Transform target)
    {
        boneHead = target.Find("Bip01/Spine/Chest/Neck/Head");
        // The head bone is expected to hold three children of its own, so a fourth one is taken to
        // be the worn head item.
        if (boneHead.childCount == 4)
            GameObject.Destroy(boneHead.GetChild(3).gameObject);
        body = target.GetComponentInChildren<SkinnedMeshRenderer>();
        body.materials[1].mainTexture = null;
        body = target.GetComponentInChildren<SkinnedMeshRenderer>();
        body.materials[0].mainTexture = null;
        // A third child of target is taken to be the pants object that FetchContentFromSource
        // appended.
        if (target.childCount == 3)
            GameObject.Destroy(target.GetChild(2).gameObject);
    }

    public void RemoveAvatar(Transform target, InventorySys.AvatarItem item)
    {
        switch (item.type)
        {
            case ItemType.head:
                boneHead = target.Find("Bip01/Spine/Chest/Neck/Head");
                GameObject.Destroy(boneHead.GetChild(3).gameObject);
                break;
            case ItemType.face:
                body = target.GetComponentInChildren<SkinnedMeshRenderer>();
                body.materials[1].mainTexture = null;
                break;
            case ItemType.stripe:       //Body
                body = target.GetComponentInChildren<SkinnedMeshRenderer>();
                body.materials[0].mainTexture = null;
                break;
            case ItemType.pants:
                GameObject.Destroy(target.GetChild(2).gameObject);
                break;
        }
    }

    private void FetchContentFromSource(Transform target, Transform source)
    {
        // Both maps are emptied on every call, so they only ever hold the current pants.
        data.Clear();
        targetSmr.Clear();
        // Only the first renderer in the prefab is used, inactive ones included. Its name must
        // have at least four underscore-separated tokens.
        SkinnedMeshRenderer smr = source.GetComponentInChildren<SkinnedMeshRenderer>(true);
        string[] smrList = smr.name.Split('_');

        // The first three tokens are joined without separators. A renderer named "b1_all_p_2"
        // gives "b1allp", the key ReMatch asks for.
        string title = smrList[0] + smrList[1] + smrList[2];
        Debug.Log("title : " + title + ",3 : " + smrList[3] + ",cv : " + changeValue);
        // data was just cleared, so this branch runs on every call and adds one more child to
        // target.
        if (!data.ContainsKey(smrList[0]))
        {
            data.Add(title, new Dictionary<string, Transform>());

            GameObject childObject = new GameObject();
            childObject.name = title;
            childObject.transform.parent = target;
            targetSmr.Add(title, childObject.AddComponent<SkinnedMeshRenderer>());
        }

        // Keys the prefab's renderer transform by its fourth token. ChangePart finds it only if
        // that token equals changeValue.
        data[title].Add(smrList[3], smr.transform);
        ReMatch();
    }



    public void ReMatch()
    {
        // Candidate bones are target and its active descendants, collected fresh on each call so
        // newly added transforms are found.
        hips = target.GetComponentsInChildren<Transform>();
        ChangePart("b1allp", changeValue);
    }

    private void ChangePart(string part, string item)
    {
        SkinnedMeshRenderer smr = data[part][item].GetComponent<SkinnedMeshRenderer>();
        List<Transform> boneCollection = new List<Transform>();
        // Each source bone maps to the first transform under target with the same name. A bone
        // with no match is left out of the new array.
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

        // These shared assignments make the child use the prefab's mesh and materials directly
        // rather than copies.
        targetSmr[part].sharedMesh = smr.sharedMesh;
        targetSmr[part].bones = boneCollection.ToArray();
        targetSmr[part].sharedMaterials = smr.sharedMaterials;
    }
}
