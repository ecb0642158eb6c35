using System;
using UnityEngine;
using UnityEngine.UI;

public class CDominoOnDeck : MonoBehaviour
{
    protected Image  m_Image;
    protected Button m_Button;

    /// <summary>
    /// Image and Button must be on this same object.
    /// </summary>
    protected virtual void Awake()
    {
        m_Image  = GetComponent<Image>();
        m_Button = GetComponent<Button>();
    }

    public virtual void Set(Sprite backSprite, UnityEngine.Color color, Action<CDominoOnDeck> callback)
    {
        m_Image.sprite = backSprite;
        m_Image.color  = color;
        m_Button.onClick.RemoveAllListeners();
        // A button still locked here gets its handler too, for when it is enabled again.
        if (callback != null)
        {
            m_Button.onClick.AddListener(delegate
            {
                callback(this);
            });
        }
    }

    /// <summary>
    /// The sprite and interactable state are kept.
    /// </summary>
    public virtual void Clear()
    {
        //  Handle display image:
        m_Image.color = UnityEngine.Color.white;
        //  Handle on click event:
        m_Button.onClick.RemoveAllListeners();
    }

    public virtual void SetInteractable(bool value)
    {
        m_Button.interactable = value;
    }
}
