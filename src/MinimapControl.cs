/*
 * Paints a tile grid into a minimap texture and keeps a fog-of-war texture at one texel per
 * scaleFoW map units, binding both to this renderer's material. Initialize must run first, because
 * CreateMinimap writes into the material it caches. UpdateMinimap then pans the material around
 * the player and, when asked, stamps FoWShape into the fog texture through a render texture.
 * ResetTexFoW4newDungeon swaps in textures built elsewhere.
 */
using UnityEngine;

public class MinimapControl: MonoBehaviour
{
	public int scaleFoW = 32;
	
	RenderTexture rTexFoW; 
	public Texture2D texFoW;
	public Texture2D FoWShape;
	public Material blitMat;

	public float minimapScale = 300;
	Material minimapMat;
	public Texture2D texMinimap;
	public Texture2D texMinimapHUB;
  public Texture2D texMinimapHUBArcade;

	public Color colorEntry = new Color( 0.27f, 0.75f, 0.30f);
	public Color colorExit = new Color(0.26f, 0.78f, 0.19f);
	public Color colorExitHUB = new Color(0.26f, 0.78f, 0.19f);
	public Color colorWall = new Color(1.0f, 0.5f, 0.0f);
	public Color colorObstacle = new Color(0.5f, 0.25f, 0.0f);
	public Color colorEmpty = new Color(0.2f, 0.1f, 0.0f);
	public Color colorHellgate = new Color(0.97f, 0.17f, 0.13f);
	public Color colorCheckpoint = new Color(0.83f, 0.22f, 0.97f);
	public Color colorQuest = new Color(0.97f, 0.93f, 0.22f);
	public Color colorShrine = new Color(0.97f, 0.93f, 0.22f);

  Game_Control gameControl;

	Vector2 tiling, offset;
	Vector2 blitTiling, blitOffset;

	public void Initialize()
	{
		minimapMat = GetComponent<Renderer>().material;
		
		gameControl = InstanceFinder.Find<Game_Control>();
		FoWShape.wrapMode = TextureWrapMode.Clamp;
	}
	

  public void EnableRenderer(bool enable)
  {
    // Enabling is ignored in hub levels, while disabling always goes through.
    if (enable && gameControl.dungeon.type == eLevelType.hub) return;
        
    GetComponent<Renderer>().enabled = enable;
  }


	public void CreateMinimap( Vector2Int mapRange, TileClass[,] tileMap)
	{
		// Integer division truncates: a 640x480 map with scaleFoW 32 gives a 20x15 fog texture.
		texFoW = new Texture2D(mapRange.x/scaleFoW, mapRange.y/scaleFoW, TextureFormat.RGB24, false);
		texFoW.name = "texFoW";

		rTexFoW = new RenderTexture(texFoW.width, texFoW.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
		Graphics.Blit( Texture2D.blackTexture, rTexFoW);
		
		Color32[] colorsFoW = new Color32[texFoW.width*texFoW.height];
		Color32 fowColor = Color.black;
		for(int i=0; i<colorsFoW.Length; i++) colorsFoW[i] = fowColor;
		texFoW.SetPixels32(colorsFoW);
		
		minimapMat.SetTexture( "_FoWTex", texFoW);

		texMinimap = new Texture2D(mapRange.x, mapRange.y, TextureFormat.RGB24, false);
		texMinimap.name = "minimap";

		minimapMat.mainTexture = texMinimap;

		int texWidth = texMinimap.width;
		int texHeight = texMinimap.height;
		
		Color32[] colors = new Color32[texWidth*texHeight];
		Color32 bgColor = Color.black;
		for(int i=0; i<colors.Length; i++) colors[i] = bgColor;

		
		Color32 entryColor = colorEntry;
		Color32 exitColor = colorExit;
		Color32 exitColorHub = colorExitHUB;
		Color32 hellgateColor = colorHellgate;
		Color32 checkpointColor = colorCheckpoint;
		Color32 questColor = colorQuest;
		Color32 shrineColor = colorShrine;
		Color32 wallColor = colorWall;
		Color32 obstacleColor = colorObstacle;
		Color32 emptyColor = colorEmpty;

		// Border pixels are skipped and stay black. tileMap is indexed [x,y] and must cover
		// mapRange. Pixels are stored row by row, so texWidth*i + j addresses column j of row i.
		for( int i=0; i<texHeight; i++)
			for( int j=0; j<texWidth; j++)
			{
				if( j == 0 || j == texWidth-1 || i == 0 || i == texHeight-1)
					continue;
				
				// A minimap marker wins over the tile type, because each marker case uses continue
				// to skip the second switch. Tile types not listed in either switch stay black.
				switch(tileMap[j,i].minimapType)
				{
					case eMinimapType.entry:
						colors[ texWidth*i + j] = entryColor;
						continue;
					case eMinimapType.exit:
						colors[ texWidth*i + j] = exitColor;
						continue;
					
					case eMinimapType.exitHub:
						colors[ texWidth*i + j] = exitColorHub;
						continue;
					case eMinimapType.hellgate:
						colors[ texWidth*i + j] = hellgateColor;
						continue;
					case eMinimapType.checkpoint:
						colors[ texWidth*i + j] = checkpointColor;
						continue;
					case eMinimapType.quest:
						colors[ texWidth*i + j] = questColor;
						continue;
					case eMinimapType.shrine:
						colors[ texWidth*i + j] = shrineColor;
						continue;
				}
				
				switch(tileMap[j,i].type)
				{
					case eTileType.wall:
						colors[ texWidth*i + j] = wallColor;
						break;
					case eTileType.obstacle:
						colors[ texWidth*i + j] = obstacleColor;
						break;
					case eTileType.empty:
						colors[ texWidth*i + j] = emptyColor;
						break;
				}
				
			}
			
		texMinimap.SetPixels32(colors);
		texMinimap.wrapMode = TextureWrapMode.Clamp;
		texMinimap.Apply();

		rTexFoW.wrapMode = TextureWrapMode.Clamp;
		texFoW.wrapMode = TextureWrapMode.Clamp;
		texFoW.Apply();
	}
	

	public void UpdateMinimap( Vector2 playerPos, bool drawFog = false)
	{
		// With minimapScale 300 and a 600-pixel-wide texture, tiling is 0.5, so half the map is
		// visible. A player at x=200 gives an offset of 200/600 - 0.25 ≈ 0.083, which centres the
		// view on the player. The fog texture gets the same tiling and offset so that it lines up
		// with the map.
		tiling = new Vector2(minimapScale/minimapMat.mainTexture.width, minimapScale/minimapMat.mainTexture.height);
		offset = new Vector2( playerPos.x/minimapMat.mainTexture.width - 0.5f*tiling.x, playerPos.y/minimapMat.mainTexture.height - 0.5f*tiling.y);

		minimapMat.mainTextureScale = tiling;
		minimapMat.mainTextureOffset = offset;
		
		minimapMat.SetTextureScale( "_FoWTex", tiling);
		minimapMat.SetTextureOffset( "_FoWTex", offset);

		// Update FoW
		if(drawFog)
		{
			RenderTexture.active = rTexFoW;

			GL.PushMatrix();

			// The matrix runs y downward from the top, so the player's y is flipped against
			// rTexFoW.height. The shape is drawn after the current fog so it lands on top, with
			// blending set by blitMat.
			GL.LoadPixelMatrix( 0, rTexFoW.width, rTexFoW.height, 0);
			Graphics.DrawTexture( new Rect( 0, 0, rTexFoW.width, rTexFoW.height), texFoW, blitMat);
			Graphics.DrawTexture( new Rect( playerPos.x/scaleFoW - FoWShape.width/2, rTexFoW.height - playerPos.y/scaleFoW - FoWShape.height/2, FoWShape.width, FoWShape.height), FoWShape, blitMat);

			GL.PopMatrix();
			
			// ReadPixels copies from the active render texture, so it has to run before active is
			// reset. Apply then uploads the result, and it becomes the base for the next update.
			texFoW.ReadPixels( new Rect( 0, 0, rTexFoW.width, rTexFoW.height), 0, 0);
			texFoW.Apply();

			RenderTexture.active = null;
		}
	}

	public void ResetTexFoW4newDungeon( Vector2Int mapRange, Texture2D newMinimap, Texture2D newFoWTex)
	{
		// The new render texture matches the fog size computed in CreateMinimap for the same
		// mapRange.
		rTexFoW = new RenderTexture(mapRange.x/scaleFoW, mapRange.y/scaleFoW, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);

		texMinimap = newMinimap;
		texFoW = newFoWTex;

		GetComponent<Renderer>().material.mainTexture = texMinimap;
		GetComponent<Renderer>().material.SetTexture( "_FoWTex", texFoW);
	}


	/// <summary>
	/// Calls to this method are compiled out of builds that do not define UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void SaveMinimap()
	{
		var bytes = texMinimap.EncodeToPNG();
		System.IO.File.WriteAllBytes( Application.dataPath + "/Data/Blueprints/examples/Blueprint.png", bytes);
	}
}
