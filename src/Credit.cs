/*
 * Scrolls a credit image and then a column of sponsor images up through a UI panel, and hides the
 * panel when both have passed a limit. OnEnable stacks the images below the view and starts Play,
 * which moves each group up by Speed times frame time each frame. A click that was not a drag
 * closes the panel early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class Credit : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public Image img_Credit;
    public Image[] img_Sponsor;
    public RectTransform pos_Top, pos_Bottom;
    private bool isClick = true;
    [SerializeField] private float Speed;
    private float DistanceInterval;
    private bool IsEnding;

    private void OnEnable()
    {
        IsEnding = false;
        // Half the gap between the two markers. It is both the gap left below the view before the
        // credit starts and the Y an image must pass to stop moving.
        DistanceInterval = (pos_Top.localPosition.y - pos_Bottom.localPosition.y) / 2;
        float CreditHeight = ImageHeight(img_Credit);
        float[] SponsorHeight = new float[img_Sponsor.Length];
        for (int i = 0; i < img_Sponsor.Length; i++)
        {
            img_Sponsor[i].SetNativeSize();
            SponsorHeight[i] = ImageHeight(img_Sponsor[i]);
        }
        float Interval = DistanceInterval + CreditHeight;
        img_Credit.GetComponent<RectTransform>().localPosition = new Vector3(0, -Interval);
        for (int i = 0; i < img_Sponsor.Length; i++)
        {
            // Each sponsor sits 100 units below the one before it. With markers at 500 and -500, a
            // 300-high credit and 200-high sponsors, the credit starts at -800 and the sponsors
            // start at -1100 and -1400.
            img_Sponsor[i].GetComponent<RectTransform>().localPosition = new Vector3(0, -Interval - SponsorHeight[i] - 100);
            Interval = Interval + SponsorHeight[i] + 100;
        }
        StartCoroutine(Play());
    }

    private float ImageHeight(Image Img)
    {
        return Img.GetComponent<RectTransform>().sizeDelta.y;
    }

    private IEnumerator Play()
    {
        while (!IsEnding)
        {
            // Assumes the run is over unless a group still moves this frame. The credit and
            // sponsor groups stop independently, and the sponsor group is judged by its last image
            // only.
            IsEnding = true;
            if (img_Credit.GetComponent<RectTransform>().localPosition.y <= DistanceInterval)
            {
                LocationAdd(img_Credit);
                IsEnding = false;
            }
            if (img_Sponsor[img_Sponsor.Length - 1].GetComponent<RectTransform>().localPosition.y <= DistanceInterval)
            {
                for (int i = 0; i < img_Sponsor.Length; i++)
                {
                    LocationAdd(img_Sponsor[i]);
                }
                IsEnding = false;
            }
            yield return null;
        }
        this.gameObject.SetActive(false);
    }

    private void LocationAdd(Image Img)
    {
        Vector3 tmpPos = Img.GetComponent<RectTransform>().localPosition;
        tmpPos.y += Speed * Time.deltaTime;
        Img.GetComponent<RectTransform>().localPosition = tmpPos;
    }

    /// <summary>
    /// A drag between press and release clears isClick, so the click that ends a drag leaves the
    /// panel open and only sets the flag again.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isClick == true)
        {
            this.gameObject.SetActive(false);
        }
        isClick = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        isClick = false;
    }
}
