/*
 * Per-part texture arrays, indexed by the item IDs used elsewhere.
 */
using UnityEngine;

public class TextureHolder : MonoBehaviour
{
	public Texture[] skins, uniforms, pants, socks, boots, balls;
	public int maxSize = 10;

}
