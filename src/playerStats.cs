using UnityEngine;

/// <summary>
/// The character window (eGuiMode.stats), on the left beside the inventory: level, experience
/// and the four attributes, with a "+" per attribute to spend the available stat points. Under
/// a shop level cap no more than (levelCap - 1) * statPointPerLevel points may be spent in total
/// (the rule of Player_Control.TryFitItem); a "+" beyond that sets showLevelCapIsLow, which shows
/// the hint until the window is closed.
/// </summary>
public class playerStats : MonoBehaviour
{
    public GUISkin guiSkinIblis;
    public Texture2D texWindow;

    public bool guiActive = false;
    public Rect rectWindow;
    public bool showLevelCapIsLow;
    public Player_Control playerControl;

    Game_Control gameControl;
    GUI_shop shopControl;
    float boxSide;

    public void Initialize()
    {
        gameControl = InstanceFinder.Find<Game_Control>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        boxSide = Screen.height / gameControl.boxSideDiv;
        rectWindow = new Rect(0, 0, 5 * boxSide, Screen.height);
    }

    void OnGUI()
    {
        if (!guiActive || playerControl == null) { return; }
        GUI.skin = guiSkinIblis;
        GUI.depth = 5;
        GUI.DrawTexture(rectWindow, texWindow, ScaleMode.StretchToFill, true);

        GUI.Label(new Rect(0.5f * boxSide, 0.5f * boxSide, 4 * boxSide, boxSide), Localization.Translate("stats.level") + " " + playerControl.lvl, "header_left");
        GUI.Label(new Rect(0.5f * boxSide, 1.5f * boxSide, 4 * boxSide, boxSide), Localization.Translate("stats.experience") + " " + (int)playerControl.exp, "normal_left");

        string[] names = { "stats.strength", "stats.dexterity", "stats.vitality", "stats.spirit" };
        int[] values = { playerControl.str, playerControl.dex, playerControl.vit, playerControl.spi };
        for (int i = 0; i < 4; i++)
        {
            float y = (3 + i) * boxSide;
            GUI.Label(new Rect(0.5f * boxSide, y, 3 * boxSide, boxSide), Localization.Translate(names[i]) + " " + values[i], "normal_left");
            if (playerControl.statPoints.avaliable > 0 && GUI.Button(new Rect(3.75f * boxSide, y, boxSide, boxSide), "+", "button"))
            {
                AddStatPoint(i);
            }
        }
        GUI.Label(new Rect(0.5f * boxSide, 7 * boxSide, 4 * boxSide, boxSide), Localization.Translate("stats.pointsAvailable") + " " + playerControl.statPoints.avaliable, "normal_left");

        if (showLevelCapIsLow)
        {
            GUI.Label(new Rect(0.5f * boxSide, 8 * boxSide, 4 * boxSide, boxSide), string.Format(Localization.Translate("stats.levelCapIsLow"), shopControl.shopInfo.levelCap), "normal_left");
        }
    }

    /// <summary>
    /// stat: 0 strength, 1 dexterity, 2 vitality, 3 spirit.
    /// </summary>
    void AddStatPoint(int stat)
    {
        if (shopControl.shopInfo.levelCap > 0 &&
            playerControl.statPoints.str + playerControl.statPoints.dex + playerControl.statPoints.vit + playerControl.statPoints.spi
                >= (shopControl.shopInfo.levelCap - 1) * playerControl.init.statPointPerLevel)
        {
            showLevelCapIsLow = true;
            return;
        }
        playerControl.statPoints.avaliable--;
        if (stat == 0) { playerControl.statPoints.str++; }
        else if (stat == 1) { playerControl.statPoints.dex++; }
        else if (stat == 2) { playerControl.statPoints.vit++; }
        else { playerControl.statPoints.spi++; }
        playerControl.UpdateStats();
        gameControl.SfxPlay(eUIsoundType.buttonClick);
    }
}
