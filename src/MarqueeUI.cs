/*
 * Scrolls a Text component right to left across its parent, wrapping back to the start and raising
 * OnComplete each time it passes out on the left. It moves MoveSpeed units per FixedUpdate and
 * stands still while the text is empty. The parent's width is measured once on enable, and the
 * colour is drawn from RGB then and again every BlinkingTime seconds while blinking.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class MarqueeUI : MonoBehaviour
{
    public delegate void handlerOnComplete();

    public event handlerOnComplete OnComplete;

    [Serializable]
    public class RandomColor
    {
        [Range(0.0F, 1.0F)]
        public float Center = 0.5F;

        public float Range = 0.25F;

        public float Random()
        {
            // Uniform in Center − Range to Center + Range; the defaults 0.5 and 0.25 give values
            // from 0.25 to 0.75.
            return Center - Range + Range * 2 * UnityEngine.Random.value;
        }
    }

    [Serializable]
    public class CustomColor
    {
        public RandomColor R;

        public RandomColor G;

        public RandomColor B;

        public float BlinkingTime = 0.5F;

        public Color getColor
        {
            get
            {
                return new Color(R.Random(), G.Random(), B.Random());
            }
        }

        /// <summary>
        /// Only the centres change; each channel keeps its own Range.
        /// </summary>
        public void SetColor(Color color)
        {
            R.Center = color.r;
            G.Center = color.g;
            B.Center = color.b;
        }
    }

    public bool isBlinking = true;
    public CustomColor RGB;
    public float MoveSpeed = 3f;
    float parentWidth;

    private RectTransform Rect
    {
        get { return gameObject.GetComponent<RectTransform>(); }
    }

    private Vector3 Position
    {
        get { return Rect.anchoredPosition3D; }
        set { gameObject.GetComponent<RectTransform>().anchoredPosition3D = value; }
    }

    private Vector2 Size
    {
        get { return Rect.sizeDelta; }
        set { gameObject.GetComponent<RectTransform>().sizeDelta = value; }
    }

    void OnEnable()
    {
        // Measured once per enable; later resizes of the parent are not picked up.
        parentWidth = ParentWidth(Rect.transform.parent.GetComponent<RectTransform>());
        ResetLocation();
        gameObject.GetComponent<Text>().color = RGB.getColor;

        if (isBlinking)
        {
            StartCoroutine(Blinking());
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void FixedUpdate()
    {
        if (!string.IsNullOrEmpty(gameObject.GetComponent<Text>().text))
        {
            Vector3 position = Position;
            position.x -= MoveSpeed;
            // The end point mirrors the start; e.g. parent 800 and text 200 start at 500 and wrap
            // at −500, about 334 steps at speed 3.
            if (position.x <= -(parentWidth / 2) - (Size.x / 2))
            {
                ResetLocation();

                // Fires after the reset, so handlers see the text already back at its start.
                if (OnComplete != null)
                {
                    OnComplete();
                }
            }
            else
            {
                Position = position;
            }
        }
    }

    public void SetText(string Text)
    {
        gameObject.GetComponent<Text>().text = Text;
    }

    void ResetLocation()
    {
        Position = new Vector3((parentWidth / 2) + (Size.x / 2), 0, 0);
    }

    /// <summary>
    /// Climbs ancestors until one has equal horizontal anchors, whose sizeDelta.x is then a fixed
    /// width. Each stretched level below it scales that width by its anchor span and adds its
    /// sizeDelta.x.
    /// </summary>
    float ParentWidth(RectTransform rect)
    {
        RectTransform parent = rect.transform.parent.GetComponent<RectTransform>();
        if (parent.anchorMin.x == parent.anchorMax.x)
        {
            // Example: a fixed parent 1000 wide and a child anchored 0 to 1 with sizeDelta.x −40
            // gives 1000 × 1 − 40 = 960.
            return parent.sizeDelta.x * (rect.anchorMax.x - rect.anchorMin.x) + rect.sizeDelta.x;
        }

        return ParentWidth(parent) * (rect.anchorMax.x - rect.anchorMin.x) + rect.sizeDelta.x;
    }

    IEnumerator Blinking()
    {
        // Once the text is empty the loop ends and only restarts on the next enable.
        while (!string.IsNullOrEmpty(gameObject.GetComponent<Text>().text))
        {
            gameObject.GetComponent<Text>().color = RGB.getColor;
            yield return new WaitForSeconds(RGB.BlinkingTime);
        }
    }
}
