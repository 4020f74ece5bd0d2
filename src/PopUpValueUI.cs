/*
 * Shows a floating damage number or image that rises, fades and returns to the "PopUpValue" pool.
 * Init(int, ...) places the object over a world transform, picks text, colour, size and style from
 * the hit type, and sets the rise distance as a fraction of screen height. It then runs FlyText on
 * the normal screen, or FlyText2 when NoviceUI is present. Init(Sprite) runs the image variant
 * instead. The text paths end in a pool despawn unless FlyText2 is told not to hide.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;
using TMPro;

public partial class PopUpValueUI : MonoBehaviour
{
    public TMP_Text tx_Text;
    public Image img_Image;

    private int flyTextDistance;

    private string _text;
    private int _size;
    private FontStyles _fstyle;

    public RectTransform rect;
    Vector2 screenScale;

    private float initPosY = 1.0f;
    private float flyEndPosY = 150.0f;
    private float flyDuration = 1.7f;
    private float scaleSize = 1.0f;
    private float fadeIn = 0.4f;
    private float fadeOut = 1.3f;

    private void Start()
    {
        screenScale = new Vector2(Screen.width, Screen.height);
    }

    public void Init(int value, Transform player, HitType beenHitType = HitType.Normal, float _screenRHeight = 0.25f, bool isEndHide = true)
    {
        Vector3 world = Camera.main.WorldToScreenPoint(player.position);

        // With NoviceUI, the rect is anchored at the canvas centre, so the viewport point is
        // converted to offsets from that centre. On a 1920×1080 canvas, viewport (0.75, 0.5) gives
        // (480, 100); the extra 100 lifts the text above the target.
        if (NoviceUI.ins() != null)
        {
            gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(225, 100);

            RectTransform CanvasRect = NoviceUI.ins().canvas_Fight;
            Vector2 ViewportPosition = NoviceUI.ins().camera_Fight.WorldToViewportPoint(player.position);
            Vector2 proportionalPosition = new Vector2(ViewportPosition.x * CanvasRect.sizeDelta.x - CanvasRect.sizeDelta.x * 0.5f,
                ViewportPosition.y * CanvasRect.sizeDelta.y - CanvasRect.sizeDelta.y * 0.5f + 100);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = proportionalPosition;
        }
        else
        {
            transform.position = world;
        }
        switch (beenHitType)
        {
            case HitType.None:
            case HitType.Normal:
                if (value < 0)
                {
                    // An alpha byte of 1 out of 255 starts the text almost transparent, so the
                    // fade to 1 in FlyText or FlyText2 fades it in. The sign only picks red or
                    // green, because the text shows the absolute value.
                    _color = new Color32(255, 0, 0, 1);
                }
                else
                {
                    _color = new Color32(32, 170, 55, 1);
                }
                _text = Mathf.Abs(value).ToString();
                _size = 60;
                _fstyle = FontStyles.Normal;
                break;
            case HitType.Miss:
                _color = Color.white;
                _text = "Miss";
                _size = 60;
                _fstyle = FontStyles.Italic;
                break;

            case HitType.CounterAttack:
                _color = new Color32(255, 0, 0, 1);
                _text = "反撃! " + Mathf.Abs(value).ToString();
                _size = 60;
                _fstyle = FontStyles.Normal;
                // Counterattacks rise further: the default fraction of 0.25 becomes 0.35, which is
                // 378 pixels on a screen 1080 pixels high.
                _screenRHeight += 0.1f;
                break;
            case HitType.Critical:
                _color = new Color32(255, 0, 0, 1);
                _size = 105;
                _fstyle = FontStyles.Bold;
                _text = Mathf.Abs(value).ToString();
                break;
        }
        tx_Text.text = _text;
        tx_Text.color = _color;
        tx_Text.fontSize = _size;
        tx_Text.fontStyle = _fstyle;
        flyTextDistance = (int)(Screen.height * _screenRHeight);
        if (NoviceUI.ins() != null)
            FlyText2(isEndHide);
        else FlyText();
    }
    public void Init(Sprite img)
    {
        img_Image.sprite = img;
        FlyImage();
    }
    private void FlyText()
    {
        // fadeIn plus fadeOut is 0.4 + 1.3 = 1.7 s, equal to flyDuration, so the despawn lands
        // when the rise ends.
        transform.DOMoveY(transform.position.y + flyTextDistance, flyDuration).SetEase(Ease.OutExpo);

        tx_Text.DOFade(1.0f, fadeIn).OnComplete(delegate ()
        {
            tx_Text.DOFade(0.0f, fadeOut).SetEase(Ease.InExpo).OnComplete(delegate ()
            {
                PoolManager.Pools["PopUpValue"].Despawn(transform);
            });
        });
    }
    private void FlyImage()
    {
        transform.DOLocalMove(new Vector3(0, flyEndPosY, 0), flyDuration);
        img_Image.DOFade(1.0f, 0.8f).OnComplete(delegate ()
        {
            img_Image.DOFade(0.0f, 0.5f).OnComplete(delegate ()
            {
                PoolManager.Pools["PopUpValue"].Despawn(transform);
            });
        });
    }
    private void FlyText2(bool isEndHide)
    {
        // The anchored rise is 1.5 times flyTextDistance: 0.25 of a 1080-pixel screen gives 270,
        // so the text climbs 405 units. With isEndHide false, the text stays after fading in until
        // Despawn is called.
        transform.GetComponent<RectTransform>().DOAnchorPosY(transform.GetComponent<RectTransform>().anchoredPosition3D.y + flyTextDistance*1.5f, flyDuration).SetEase(Ease.OutExpo);
        if (isEndHide)
        {
            tx_Text.DOFade(1.0f, fadeIn).OnComplete(delegate ()
            {
                Despawn();
            });
        }
        else
        {
            tx_Text.DOFade(1.0f, fadeIn);
        }
    }

    public void Despawn()
    {
        tx_Text.DOFade(0.0f, fadeOut).SetEase(Ease.InExpo).OnComplete(delegate ()
        {
            PoolManager.Pools["PopUpValue"].Despawn(transform);
        });
    }

    void FlyImage2()
    {
        img_Image.DOFade(0.0f, 0.5f).OnComplete(delegate ()
        {
            PoolManager.Pools["PopUpValue"].Despawn(transform);
        });
    }
}
