using UnityEngine;

/// <summary>
/// A text label of the menus; the text is shown by the sprite font on the same object, if any.
/// </summary>
public class Label : MonoBehaviour
{
    private string text;

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
            exSpriteFont font = GetComponent<exSpriteFont>();
            if (font != null)
            {
                font.text = value;
                font.Commit();
            }
        }
    }
}
