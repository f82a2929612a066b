/*
 * Serializable record naming a set of lightmap colour textures.
 */
using UnityEngine;

[System.Serializable]
public class LightmapInfo {
    public Texture2D[] 		lightmapTextures;// Lightmap color textures
    public string 			name = string.Empty;
}
