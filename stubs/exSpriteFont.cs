using UnityEngine;

/// <summary>
/// Stand-in for the ex2D sprite font renderer: keeps the text and its gradient colours; with no
/// renderer here, Commit has no mesh to rebuild.
/// </summary>
public class exSpriteFont : MonoBehaviour
{
    public string text = string.Empty;
    public Color topColor = Color.white;
    public Color botColor = Color.white;

    /// <summary>
    /// Applies the changed text and colours to the rendered mesh.
    /// </summary>
    public void Commit()
    {
    }
}
