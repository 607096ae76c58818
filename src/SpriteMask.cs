using UnityEngine;

// Masks a power-up icon's spark with a texture; GUIController swaps the texture per power-up and
// turns the mask on and off. Drawing is the engine's: here it only keeps the texture.
public class SpriteMask : MonoBehaviour
{
    public Texture2D texture;
}
