// Stand-in for the Super Tilemap Editor asset: a tilemap is only its material here; tiles are art.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        [SerializeField] Material material;
        public Material Material
        {
            get { return material ?? (material = new Material(Shader.Find("Sprites/Default"))); }
        }
    }
}
