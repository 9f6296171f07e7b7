/*
 * Shows one lock-screen picture. It picks the sprite and the highlight from the image's status in
 * LockScreenDataBase, points the description label's localizer at a key built from the image name,
 * and runs scale and fade tweens to show or hide the item.
 */
using UnityEngine;

public class LockScreenItemNGUI : MonoBehaviour
{
    [SerializeField]
    private UISprite _sprite;

    public LockImage Image;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private TweenAlpha _descriptionTween;
    [SerializeField]
    private TweenScale _scaleTween;
    [SerializeField]
    private UITweener _highlight;

    void Awake()
    {
        Initialize(Image);
    }

    /// <summary>
    /// Awake runs this with the serialized Image, and calling it again rebinds the item. Hidden
    /// images get the generic sprite, others get "unit-" plus the lowercased enum name, and the
    /// highlight is on only for New.
    /// </summary>
    public void Initialize(LockImage image)
    {
        Image = image;
        var imagestatus = LockScreenDataBase.GetImageStatus(image);
        if (imagestatus == ImageStatus.Hidden)
        {
            _sprite.spriteName = "unit-unknown";
        }
        else
        {
            _sprite.spriteName = "unit-" + image.ToString().ToLower();
        }
        if (imagestatus == ImageStatus.New)
        {
            _highlight.gameObject.SetActive(true);
        }
        else
        {
            _highlight.gameObject.SetActive(false);
        }
        var localizer = _description.gameObject.GetComponent<UILabelLocalizer>();
        localizer.LocalizationKey = GetDescription();
    }

    /// <summary>
    /// Plays both tweens backward toward their start values, while Hide plays them forward.
    /// </summary>
    public void Show()
    {
        _scaleTween.PlayReverse();
        _descriptionTween.PlayReverse();
    }

    public void Hide()
    {
        _scaleTween.PlayForward();
        _descriptionTween.PlayForward();
    }

    public string GetDescription()
    {
        return ("getScreen_" + Image.ToString()).ToLower();
    }


    /// <summary>
    /// Refreshes only the highlight, leaving the sprite and description as Initialize set them.
    /// </summary>
    public void UpdateStar()
    {
        var imagestatus = LockScreenDataBase.GetImageStatus(Image);
        if (imagestatus == ImageStatus.New)
        {
            _highlight.gameObject.SetActive(true);
        }
        else
        {
            _highlight.gameObject.SetActive(false);
        }
    }
}
