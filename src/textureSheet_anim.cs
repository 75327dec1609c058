using UnityEngine;

/// <summary>
/// Plays a texture sheet of columns x rows frames on this object's material, row by row from the
/// top left, at framesPerSecond, looping. Enemy_Control calls Initialize after it swaps the aura
/// material.
/// </summary>
public class textureSheet_anim : MonoBehaviour
{
    public int columns = 1;
    public int rows = 1;
    public float framesPerSecond = 10f;

    Material mat;
    float startTime;

    public void Initialize()
    {
        mat = GetComponent<Renderer>().material;
        mat.mainTextureScale = new Vector2(1f / columns, 1f / rows);
        startTime = Time.time;
    }

    void Update()
    {
        if (mat == null) { return; }
        int frame = (int)((Time.time - startTime) * framesPerSecond) % (columns * rows);
        int column = frame % columns;
        int row = frame / columns;
        // Texture offsets start at the bottom, so the first row is the top one.
        mat.mainTextureOffset = new Vector2((float)column / columns, 1f - (float)(row + 1) / rows);
    }
}
