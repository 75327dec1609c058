using UnityEngine;

/// <summary>
/// The on-screen message: its look (textures, colours, font sizes in box sides, fade times) is set
/// in the inspector, the rest by Game_Control.InitOnScreenMessage and the fade in OnGUI.
/// </summary>
[System.Serializable]
public class MessageClass
{
    [Header("Look")]
    public Texture2D texMsgStandard;
    public Texture2D texDead;
    public Texture2D texLvlUpBG;
    public Texture2D texLvlUpText;
    public Texture2D texLvlUpRank;
    public Texture2D texBtContinue;
    public Texture2D texBtCancel;
    public Texture2D texBtRevive;
    public Color colorHeader;
    public Color colorText;
    public Color colorInfo;
    public float fontSizeHeader;
    public float fontSizeText;
    public float fontSizeRank;
    public float fadeInDuration;
    public float fadeOutDuration;
    public float stayDuration;

    [Header("State")]
    public eMessageType type;
    public eMessagePos pos;
    public eMessageState state;
    public bool showGUI;
    /// <summary>
    /// When true the message fades out by itself after stayDuration; otherwise it waits for a
    /// button.
    /// </summary>
    public bool stayTimer;
    public bool requestActive;
    public bool arenaRequestActive;
    public float startTime;
    public float deltaTime;
    public Color alphaCol;

    public string header;
    public string text;
    public Rect rectTexture;
    public Rect rectHeader;
    public Rect rectText;
    public Rect rectButtonLeft;
    public Rect rectButtonRight;
    public Rect rectButtonCenter;
}
