/*
 * Runs an in-game options overlay with Game, Video and Audio tabs on Unity's immediate-mode GUI,
 * and also converts stash contents, the arcade run and single items to and from save data.
 * Initialize must run first. It copies the stored settings from gameControl.gameSettings into
 * local fields, creates one preview AudioSource per mixer channel and calls InitGUI, which lays
 * out every rectangle in units of one eighth of the screen height. While guiActive is set, Update
 * handles slider presses and drags, and OnGUI draws the current tab and handles its buttons; both
 * read and write the same local fields, which reach the stored settings only through
 * SaveGameSettings. Loading items goes through CreateItemFromData, which repairs and validates
 * each one, and saving goes through CreateDataFromItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

/// <summary>
/// Settings live in public fields so other components can read them. They are copied back into
/// gameControl.gameSettings only when SaveGameSettings runs, which happens when the overlay is
/// closed and in EndGame.
/// </summary>
public class GUI_GameSettings : MonoBehaviour
{
    /// <summary>
    /// Filled once by the static constructor. Its length sizes every per-channel array. Initialize
    /// and SetAudioVolume also index channels 0 to 4 directly, so the mixer enum must list its
    /// channels in the same order as mixerName and the mixer group assignments in Initialize.
    /// </summary>
    private static readonly string[] eAudioMixerTypeNames;
    /// <summary>
    /// Cached tab names. Their count sizes the tab rect arrays and bounds the tab loop in OnGUI,
    /// but InitGUI lays out only three tabs.
    /// </summary>
    private static readonly string[] eOptionsMenuNames;
    /// <summary>
    /// Translated labels. They are built fresh in Initialize, so the text reflects the language
    /// active at that call.
    /// </summary>
    private Key keyword;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfo;
    /// <summary>
    /// Set by a click in the top-left box. While true, Update ignores all other input until the
    /// left button is released. OnGUI hides the close button and, on the Game tab, draws the info
    /// texture over the page.
    /// </summary>
    private bool infoActive;
    public GUISkin guiSkinIblis;
    public Texture2D texLoadingText;
    public Texture2D texButtonExit;
    private Rect rectButtonExit;
    public Texture2D texButtonCancel;
    private Rect rectButtonCancel;
    /// <summary>
    /// Tint for the Video tab backdrop. It draws the black texture at 40% opacity, lighter than the
    /// 75% black used behind the other tabs.
    /// </summary>
    private Color colorBGVideo = new Color(1f, 1f, 1f, 0.4f);
    public Texture2D texBlack;
    public Texture2D texMarker;
    private Rect[] rectMenuMarker;
    /// <summary>
    /// Vertical position of the tab markers in boxSide units. posMenuTextHeight does the same for
    /// the tab labels.
    /// </summary>
    public float posMenuMarkerHeight;
    private Rect[] rectMenuText;
    public float posMenuTextHeight;
    /// <summary>
    /// Font sizes here and in fontSizeAudioText are fractions of boxSide, so text scales with
    /// screen height. For example, 0.3 at boxSide 135 gives (int)40.5 = 40 pixels.
    /// </summary>
    public float fontSizeMenuText;
    public Color colorMenuText;
    public Color colorMenuTextSelected;
    [Header("AUDIO")]
    public Texture2D texBarFrame;
    public Texture2D texBarBg;
    /// <summary>
    /// Each rect field is a screen rectangle computed by InitGUI from the matching public pos
    /// field. The pos value is set in the inspector in boxSide units, with x measured from the
    /// screen centre and y from the top.
    /// </summary>
    private Rect[] rectAudioBar;
    public Rect posAudioBar;
    public Color colorBarFrame;
    public Color colorBarBg;
    public Texture2D texBarEnergy;
    /// <summary>
    /// Fill area of each volume bar. All five rows share xMin and width, and SetAudioVolume relies
    /// on this when it converts a mouse x into a volume using entry 0 only.
    /// </summary>
    private Rect[] rectAudioBarEnergy;
    public Rect posAudioBarEnergy;
    public Color colorBarEnergyOn;
    public Color colorBarEnergyOff;
    public Texture2D texButtonSlide;
    public Texture2D texButtonSlideGlow;
    private Rect[] rectAudioButtonSlide;
    public Rect posAudioButtonSlide;
    public Texture2D texButtonMuteOn;
    public Texture2D texButtonMuteOff;
    /// <summary>
    /// Texture currently shown on each channel's mute button. It is kept in step with audioMute on
    /// every path that flips the flag, including a press on a muted bar in Update.
    /// </summary>
    private Texture2D[] texButtonMute;
    private Rect[] rectButtonMute;
    public Rect posButtonMute;
    private Rect[] rectAudioText;
    public Rect posAudioText;
    public float fontSizeAudioText;
    public Color colorAudioText;
    [Header("GAME")]
    public Texture2D texCheckBoxOn;
    public Texture2D texCheckBoxOff;
    /// <summary>
    /// Each checkbox texture mirrors its bool field. Initialize and every toggle set it to
    /// texCheckBoxOn or texCheckBoxOff, so changing a bool elsewhere without updating its texture
    /// leaves the box showing the old state.
    /// </summary>
    private Texture2D texMinimapCheckbox;
    private Texture2D texAutoFightCheckbox;
    private Texture2D texAutoHealCheckbox;
    private Texture2D texAutoOpen1Checkbox;
    private Texture2D texAutoOpen2Checkbox;
    private Texture2D texShowDamageCheckbox;
    private Texture2D texShowTargetOutlineCheckbox;
    private Texture2D texAutoStatCheckbox;
    private Texture2D texTutorialCheckbox;
    private Texture2D texParticlesCheckbox;
    private Texture2D texShowFogMeshCheckbox;
    private Texture2D texLightQualityHighCheckBox;
    private Texture2D texRenderShadowsCheckBox;
    private Texture2D texShowLootCheckBox;
    private Texture2D texShowFPSCheckbox;
    /// <summary>
    /// Uses its own pair of on/off textures instead of the shared checkbox ones.
    /// </summary>
    private Texture2D texAutoSignInCheckbox;
    public Texture2D texAutoSignInOn;
    public Texture2D texAutoSignInOff;
    private Rect rectAutoSignInText;
    private Rect rectAutoSignInCheckbox;
    public Rect posMinimapText;
    private Rect rectMinimapText;
    private Rect rectMinimapCheckbox;
    public Rect posMinimapCheckbox;
    private Rect rectMinimapBar;
    public Rect posMinimapBar;
    private Rect rectMinimapEnergy;
    public Rect posMinimapEnergy;
    private Rect rectMinimapHeader;
    public Rect posMinimapHeader;
    [Header("Autofight")]
    public Rect posAutofightText;
    private Rect rectAutofightText;
    private Rect rectAutofightCheckbox;
    public Rect posAutofightCheckbox;
    private Rect rectAutofightBar;
    public Rect posAutofightBar;
    private Rect rectAutofightEnergy;
    public Rect posAutofightEnergy;
    private Rect rectAutofightHeader;
    public Rect posAutofightHeader;
    [Header("Autoheal")]
    public Rect posAutohealText;
    private Rect rectAutohealText;
    private Rect rectAutohealCheckbox;
    public Rect posAutohealCheckbox;
    private Rect rectAutohealBar;
    public Rect posAutohealBar;
    private Rect rectAutohealEnergy;
    public Rect posAutohealEnergy;
    private Rect rectAutohealHeader;
    public Rect posAutohealHeader;
    [Header("AutoOpen")]
    public Rect posAutoOpenText;
    private Rect rectAutoOpenText;
    private Rect rectAutoOpen1Text;
    public Rect posAutoOpen1Text;
    private Rect rectAutoOpen1Checkbox;
    public Rect posAutoOpen1Checkbox;
    private Rect rectAutoOpen2Text;
    public Rect posAutoOpen2Text;
    private Rect rectAutoOpen2Checkbox;
    public Rect posAutoOpen2Checkbox;
    [Header("Show")]
    public Rect posShowText;
    private Rect rectShowText;
    private Rect rectShowDamageText;
    public Rect posShowDamageText;
    private Rect rectShowDamageCheckbox;
    public Rect posShowDamageCheckbox;
    private Rect rectShowTargetOutlineText;
    public Rect posShowTargetOutlineText;
    private Rect rectShowTargetOutlineCheckbox;
    public Rect posShowTargetOutlineCheckbox;
    [Header("Misc")]
    private Rect rectAutoStatText;
    public Rect posAutoStatText;
    private Rect rectAutoStatCheckbox;
    public Rect posAutoStatCheckbox;
    private Rect rectTutorialText;
    public Rect posTutorialText;
    private Rect rectTutorialCheckbox;
    public Rect posTutorialCheckbox;
    /// <summary>
    /// Layout unit: one eighth of the screen height, computed with integer division in InitGUI.
    /// Almost every rectangle, font size and hit area is a multiple of it; for example, it is 135
    /// pixels on a 1080-pixel-high screen.
    /// </summary>
    private float boxSide;
    [Header("Video")]
    public Rect posGraphicsQualityText;
    private Rect rectGraphicsQualityText;
    public Rect[] posGraphicsQualityName;
    private Rect[] rectGraphicsQualityName;
    public Rect[] posGraphicsQualityNameSelected;
    private Rect[] rectGraphicsQualityNameSelected;
    public Rect posChangeWarning;
    private Rect rectChangeWarning;
    private Rect rectGraphicsQualityBar;
    public Rect posGraphicsQualityBar;
    private Rect rectGraphicsQualityEnergy;
    public Rect posGraphicsQualityEnergy;
    public Rect posShowFPSText;
    private Rect rectShowFPSText;
    public Rect posShowFPSCheckbox;
    private Rect rectShowFPSCheckbox;
    private Rect rectFPS;
    private Rect rectParticlesText;
    public Rect posParticlesText;
    private Rect rectParticlesCheckbox;
    public Rect posParticlesCheckbox;
    private Rect rectFogText;
    public Rect posFogText;
    private Rect rectFogCheckbox;
    public Rect posFogCheckbox;
    private Rect rectShadowsText;
    public Rect posShadowsText;
    private Rect rectShadowsCheckbox;
    public Rect posShadowsCheckbox;
    private Rect rectLightQualityHighText;
    public Rect posLightQualityHighText;
    private Rect rectLightQualityHighCheckbox;
    public Rect posLightQualityHighCheckbox;
    private Rect rectShowLootText;
    public Rect posShowLootText;
    private Rect rectShowLootCheckbox;
    public Rect posShowLootCheckbox;
    [Header("Variables")]
    public int mouseDownGame;
    public bool showMinimap;
    /// <summary>
    /// Slider values in this block lie in 0..1. They are clamped whenever they are set from the
    /// mouse.
    /// </summary>
    public float minimapValue;
    public bool autofight;
    public float autofightValue;
    public bool autoheal;
    public float autohealValue;
    public bool autoSignIn;
    public bool autoOpenChests;
    public bool autoOpenShrines;
    public bool showDamageNumbers;
    public bool showTargetVisualisation;
    public bool adjustStatsForItems;
    public bool showHints;
    /// <summary>
    /// Quality step 0..4 chosen on the Video slider. OnGUI compares it with oldGraphicsQuality,
    /// which this class never writes, and shows a pulsing restart warning while they differ.
    /// </summary>
    public int graphicsQuality;
    public int oldGraphicsQuality;
    public bool showWeatherParticles;
    public bool showFogMesh;
    public bool showFps;
    public bool showFloorLoot;
    public bool renderShadows;
    public bool lightQualityHigh;
    /// <summary>
    /// Gates both Update and OnGUI. While it is false, the component neither reads input nor draws.
    /// </summary>
    public bool guiActive;
    public eOptionsMenu activeMenu;
    /// <summary>
    /// Set to 1 in Initialize, so the divisions by it in the audio bar drawing leave volumes
    /// unchanged.
    /// </summary>
    private float audioVolumeMax;
    /// <summary>
    /// Per-channel volume in 0..1 as currently applied to the mixer. audioVolumeSave holds the
    /// level to restore when a muted channel is unmuted, and audioMute holds the mute flag.
    /// </summary>
    public float[] audioVolume;
    public float[] audioVolumeSave;
    public bool[] audioMute;
    private Game_Control gameControl;
    private GUI_shop shopControl;
    private GUI_Inventory inventoryControl;
    private item_control itemControl;
    private GUI_Skilltree skillControl;
    private GUI_stash stashControl;
    /// <summary>
    /// One AudioSource per channel, added to this GameObject by Initialize. Each is routed to its
    /// mixer group and loaded with a test clip that SetAudioVolume plays as a preview.
    /// </summary>
    private AudioSource[] thisAudio;
    public AudioClip[] testClip;
    /// <summary>
    /// Exposed mixer parameter names, indexed the same way as thisAudio.
    /// </summary>
    private string[] mixerName;
    /// <summary>
    /// Set by EndGame. From then on OnGUI draws only the loading screen.
    /// </summary>
    private bool exitGame;
    /// <summary>
    /// Public flag that makes Update discard all input until the next left-button release. Normal
    /// handling resumes on the frame after the release.
    /// </summary>
    public bool waitMouseUp;
    private bool mouseDown;
    private Vector2 mousePos;
    /// <summary>
    /// Volume row grabbed at mouse-down. It keeps its previous value if a click lands in the outer
    /// bar area but in none of the five rows.
    /// </summary>
    private eAudioMixerType mouseOnAudio;
    private bool demoIsPlaying;
    private float demoDuration;
    private float demoStart;
    /// <summary>
    /// Last mouse position handled during a drag. Update recomputes slider values only when the
    /// mouse has moved since then.
    /// </summary>
    private Vector2 oldMousePos;
    /// <summary>
    /// Last value used for the scroll tick, shared by the Game tab (a 50-pixel column index) and
    /// the Video tab (the quality step). A sound plays each time it changes.
    /// </summary>
    private float oldValue;

    /// <summary>
    /// Must be called before the overlay is shown. It builds the translated labels, finds the other
    /// controllers, creates the preview audio sources and copies every stored setting into local
    /// fields, then lays out the GUI. testClip needs at least as many entries as there are mixer
    /// channels, because each new source takes testClip[i].
    /// </summary>
    public void Initialize()
    {
        keyword = new Key();
        // Tab labels are looked up by enum name; for example, the Game tab uses the key
        // enum.optionsMenuNames.Game. The cast from i assumes the enum values run 0, 1, 2 in
        // declaration order.
        int nameCount = Enum.GetNames(typeof(eOptionsMenu)).Length;
        keyword.optionsMenuNames = new string[nameCount];
        for (int i = 0; i < nameCount; i++)
        {
            keyword.optionsMenuNames[i] = Localization.Translate("enum.optionsMenuNames." + ((eOptionsMenu)i).ToString());
        }
        nameCount = Enum.GetNames(typeof(eAudioMixerType)).Length;
        keyword.audioMixerType = new string[nameCount];
        for (int i = 0; i < nameCount; i++)
        {
            keyword.audioMixerType[i] = Localization.Translate("enum.audioMixerType." + ((eAudioMixerType)i).ToString());
        }
        // Five graphics quality names, one per step 0..4 of the quality slider. InitGUI likewise
        // reads five entries from posGraphicsQualityName and posGraphicsQualityNameSelected, so
        // those inspector arrays need at least five elements.
        nameCount = 5;
        keyword.graphicsQualityName = new string[nameCount];
        for (int i = 0; i < nameCount; i++)
        {
            keyword.graphicsQualityName[i] = Localization.Translate("options.video.graphicsQualityName." + i.ToString());
        }
        rectGraphicsQualityName = new Rect[5];
        rectGraphicsQualityNameSelected = new Rect[5];
        // Every call to Initialize opens the Game tab.
        activeMenu = eOptionsMenu.Game;
        gameControl = InstanceFinder.Find<Game_Control>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        itemControl = InstanceFinder.Find<item_control>();
        skillControl = InstanceFinder.Find<GUI_Skilltree>();
        stashControl = InstanceFinder.Find<GUI_stash>();
        audioVolumeMax = 1f;
        audioVolume = new float[eAudioMixerTypeNames.Length];
        audioVolumeSave = new float[eAudioMixerTypeNames.Length];
        audioMute = new bool[eAudioMixerTypeNames.Length];
        thisAudio = new AudioSource[eAudioMixerTypeNames.Length];
        texButtonMute = new Texture2D[eAudioMixerTypeNames.Length];
        
        for (int i = 0; i < thisAudio.Length; i++)
        {
            thisAudio[i] = gameObject.AddComponent<AudioSource>();
            thisAudio[i].clip = testClip[i];
        }
        
        // Channels are wired by fixed index, so this order must match mixerName and the
        // eAudioMixerType order used for row labels and row indices.
        thisAudio[0].outputAudioMixerGroup = gameControl.mixerMaster;
        thisAudio[1].outputAudioMixerGroup = gameControl.mixerMusic;
        thisAudio[2].outputAudioMixerGroup = gameControl.mixerAmbient;
        thisAudio[3].outputAudioMixerGroup = gameControl.mixerUI;
        thisAudio[4].outputAudioMixerGroup = gameControl.mixerGame;
        
        mixerName = new string[] { "VolumeMaster", "VolumeMusic", "VolumeAmbient", "VolumeUI", "VolumeGame" };
        
        for (int i = 0; i < audioVolume.Length; i++)
        {
            audioVolume[i] = gameControl.gameSettings.audioVolume[i];
            audioVolumeSave[i] = gameControl.gameSettings.audioVolumeSave[i];
            audioMute[i] = gameControl.gameSettings.audioMute[i];
            // Applies each stored volume at once. A volume v becomes v*100-80 on the exposed
            // parameter, so 0 gives -80, 0.8 gives 0 and 1 gives +20.
            thisAudio[i].outputAudioMixerGroup.audioMixer.SetFloat(mixerName[i], audioVolume[i] * 100f - 80f);
            if (audioMute[i])
            {
                texButtonMute[i] = texButtonMuteOn;
            }
            else
            {
                texButtonMute[i] = texButtonMuteOff;
            }
        }
        
        // Each setting below is copied from the stored settings and its checkbox texture is chosen
        // to match. SaveGameSettings writes the same fields back.
        minimapValue = gameControl.gameSettings.minimapValue;
        showMinimap = gameControl.gameSettings.showMinimap;
        if (showMinimap)
        {
            texMinimapCheckbox = texCheckBoxOn;
        }
        else
        {
            texMinimapCheckbox = texCheckBoxOff;
        }
        autofightValue = gameControl.gameSettings.autofightValue;
        autofight = gameControl.gameSettings.autofight;
        if (autofight)
        {
            texAutoFightCheckbox = texCheckBoxOn;
        }
        else
        {
            texAutoFightCheckbox = texCheckBoxOff;
        }
        autohealValue = gameControl.gameSettings.autohealValue;
        autoheal = gameControl.gameSettings.autoheal;
        if (autoheal)
        {
            texAutoHealCheckbox = texCheckBoxOn;
        }
        else
        {
            texAutoHealCheckbox = texCheckBoxOff;
        }
        autoOpenChests = gameControl.gameSettings.autoOpenChests;
        if (autoOpenChests)
        {
            texAutoOpen1Checkbox = texCheckBoxOn;
        }
        else
        {
            texAutoOpen1Checkbox = texCheckBoxOff;
        }
        autoOpenShrines = gameControl.gameSettings.autoOpenShrines;
        if (autoOpenShrines)
        {
            texAutoOpen2Checkbox = texCheckBoxOn;
        }
        else
        {
            texAutoOpen2Checkbox = texCheckBoxOff;
        }
        showDamageNumbers = gameControl.gameSettings.showDamageNumbers;
        if (showDamageNumbers)
        {
            texShowDamageCheckbox = texCheckBoxOn;
        }
        else
        {
            texShowDamageCheckbox = texCheckBoxOff;
        }
        showTargetVisualisation = gameControl.gameSettings.showTargetVisualisation;
        if (showTargetVisualisation)
        {
            texShowTargetOutlineCheckbox = texCheckBoxOn;
        }
        else
        {
            texShowTargetOutlineCheckbox = texCheckBoxOff;
        }
        adjustStatsForItems = gameControl.gameSettings.adjustStatsForItems;
        if (adjustStatsForItems)
        {
            texAutoStatCheckbox = texCheckBoxOn;
        }
        else
        {
            texAutoStatCheckbox = texCheckBoxOff;
        }
        showHints = gameControl.gameSettings.showHints;
        if (showHints)
        {
            texTutorialCheckbox = texCheckBoxOn;
        }
        else
        {
            texTutorialCheckbox = texCheckBoxOff;
        }
        graphicsQuality = gameControl.gameSettings.graphicsQuality;
        lightQualityHigh = gameControl.gameSettings.lightQualityHigh;
        if (lightQualityHigh)
        {
            texLightQualityHighCheckBox = texCheckBoxOn;
        }
        else
        {
            texLightQualityHighCheckBox = texCheckBoxOff;
        }
        renderShadows = gameControl.gameSettings.renderShadows;
        if (renderShadows)
        {
            texRenderShadowsCheckBox = texCheckBoxOn;
        }
        else
        {
            texRenderShadowsCheckBox = texCheckBoxOff;
        }
        showFogMesh = gameControl.gameSettings.showFogMesh;
        if (showFogMesh)
        {
            texShowFogMeshCheckbox = texCheckBoxOn;
        }
        else
        {
            texShowFogMeshCheckbox = texCheckBoxOff;
        }
        autoSignIn = gameControl.gameSettings.autoSignIn;
        if (autoSignIn)
        {
            texAutoSignInCheckbox = texAutoSignInOn;
        }
        else
        {
            texAutoSignInCheckbox = texAutoSignInOff;
        }
        showWeatherParticles = gameControl.gameSettings.showWeatherParticles;
        if (showWeatherParticles)
        {
            texParticlesCheckbox = texCheckBoxOn;
        }
        else
        {
            texParticlesCheckbox = texCheckBoxOff;
        }
        showFloorLoot = gameControl.gameSettings.showFloorLoot;
        if (showFloorLoot)
        {
            texShowLootCheckBox = texCheckBoxOn;
        }
        else
        {
            texShowLootCheckBox = texCheckBoxOff;
        }
        showFps = gameControl.gameSettings.showFps;
        if (showFps)
        {
            texShowFPSCheckbox = texCheckBoxOn;
        }
        else
        {
            texShowFPSCheckbox = texCheckBoxOff;
        }
        // Layout runs last. It depends only on screen size and inspector positions, not on the
        // values loaded above.
        InitGUI();
    }

    /// <summary>
    /// Input.mousePosition counts y upward from the bottom of the screen, while GUI rectangles
    /// count downward from the top, so y is flipped. For example, y 100 on a 1080-pixel-high screen
    /// becomes 980.
    /// </summary>
    private Vector2 mousePosGUI()
    {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Handles the mouse presses that start slider drags and then follows the drag; buttons and
    /// checkboxes are handled in OnGUI instead. Only one of the waitMouseUp, infoActive, dragging
    /// and press branches runs per frame, and each early return skips the rest.
    /// </summary>
    private void Update()
    {
        if (guiActive)
        {
            // A pending release swallows the frame, including the release itself, so the click
            // that set the flag cannot also start a drag.
            if (waitMouseUp)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    waitMouseUp = false;
                }
                return;
            }
            
            // While the info panel is open, the next release closes it and nothing else is
            // processed.
            if (infoActive)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    infoActive = false;
                }
                return;
            }
            
            // Dragging. Values follow the mouse only on frames where it has moved, so a resting
            // pointer causes no recomputation and no repeated tick.
            if (mouseDown)
            {
                mousePos = mousePosGUI();
                if (oldMousePos != mousePos)
                {
                    oldMousePos = mousePos;
                    switch (activeMenu)
                    {
                        case eOptionsMenu.Game:
                            if (mouseDownGame == 1)
                            {
                                // Maps mouse x across the fill rect to 0..1. For example, xMin
                                // 600, width 675 and mouse x 937.5 give 0.5; positions left or
                                // right of the bar clamp to 0 or 1.
                                minimapValue = Mathf.Clamp01((mousePos.x - rectMinimapEnergy.xMin) / rectMinimapEnergy.width);
                            }
                            else if (mouseDownGame == 2)
                            {
                                autofightValue = Mathf.Clamp01((mousePos.x - rectAutofightEnergy.xMin) / rectAutofightEnergy.width);
                            }
                            else if (mouseDownGame == 3)
                            {
                                autohealValue = Mathf.Clamp01((mousePos.x - rectAutohealEnergy.xMin) / rectAutohealEnergy.width);
                            }
                            if (Input.GetMouseButtonUp(0))
                            {
                                mouseDown = false;
                            }
                            // Plays a tick each time the mouse enters a new 50-pixel column. For
                            // example, moving from x 149 to x 151 changes the column from 2 to 3.
                            if (oldValue != (int)(mousePos.x / 50f))
                            {
                                oldValue = (int)(mousePos.x / 50f);
                                gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            }
                            break;
                            
                        case eOptionsMenu.Video:
                            // Snaps to the nearest of five steps. A fraction t becomes
                            // (int)((t+0.125)*4), so t 0 gives 0, t 0.6 gives (int)2.9 = 2, and t
                            // 1 gives (int)4.5 = 4. A tick plays when the step changes.
                            graphicsQuality = (int)((Mathf.Clamp01((mousePos.x - rectGraphicsQualityEnergy.xMin) / rectGraphicsQualityEnergy.width) + 0.125f) * 4f);
                            if (oldValue != graphicsQuality)
                            {
                                oldValue = graphicsQuality;
                                gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            }
                            break;
                            
                        // Audio drags keep changing the row chosen at mouse-down, even if the
                        // pointer moves onto another row.
                        case eOptionsMenu.Audio:
                            SetAudioVolume(mouseOnAudio, mousePos.x);
                            if (Input.GetMouseButtonUp(0))
                            {
                                mouseDown = false;
                            }
                            break;
                    }
                }
                // Ends any drag on release. This also covers the Video drag and frames where the
                // mouse did not move, which the cases above do not handle.
                if (Input.GetMouseButtonUp(0))
                {
                    mouseDown = false;
                    return;
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                mousePos = mousePosGUI();
                // The top-left box is where the info button is drawn on the Game tab. This check
                // runs before the tab switch, so a click there sets the info state on every tab.
                Rect rect = new Rect(0f, 0f, boxSide, boxSide);
                if (rect.Contains(mousePosGUI()))
                {
                    infoActive = true;
                    return;
                }
                switch (activeMenu)
                {
                    case eOptionsMenu.Game:
                        // The hit area is the fill rect widened by half a box on each side and one
                        // box high. The slider knob is drawn centred on the value and overhangs
                        // the bar ends, so this lets it be grabbed at 0 and at 1.
                        rect = new Rect(rectMinimapEnergy.xMin - 0.5f * boxSide, rectMinimapEnergy.yMin, rectMinimapEnergy.width + boxSide, boxSide);
                        if (rect.Contains(mousePos))
                        {
                            // A press jumps the value straight to the click position; on later
                            // frames the drag branch takes over.
                            minimapValue = Mathf.Clamp01((mousePos.x - rectMinimapEnergy.xMin) / rectMinimapEnergy.width);
                            mouseDown = true;
                            mouseDownGame = 1;
                            gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            return;
                        }
                        rect = new Rect(rectAutofightEnergy.xMin - 0.5f * boxSide, rectAutofightEnergy.yMin, rectAutofightEnergy.width + boxSide, boxSide);
                        if (rect.Contains(mousePos))
                        {
                            autofightValue = Mathf.Clamp01((mousePos.x - rectAutofightEnergy.xMin) / rectAutofightEnergy.width);
                            mouseDown = true;
                            mouseDownGame = 2;
                            gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            return;
                        }
                        rect = new Rect(rectAutohealEnergy.xMin - 0.5f * boxSide, rectAutohealEnergy.yMin, rectAutohealEnergy.width + boxSide, boxSide);
                        if (rect.Contains(mousePos))
                        {
                            autohealValue = Mathf.Clamp01((mousePos.x - rectAutohealEnergy.xMin) / rectAutohealEnergy.width);
                            mouseDown = true;
                            mouseDownGame = 3;
                            gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            return;
                        }
                        break;
                        
                    case eOptionsMenu.Video:
                        rect = new Rect(rectGraphicsQualityEnergy.xMin - 0.5f * boxSide, rectGraphicsQualityEnergy.yMin, rectGraphicsQualityEnergy.width + boxSide, boxSide);
                        if (rect.Contains(mousePos))
                        {
                            // Uses the same snapping as during a drag. mouseDownGame is not set
                            // here because the Video tab has a single slider.
                            graphicsQuality = (int)((Mathf.Clamp01((mousePos.x - rectGraphicsQualityEnergy.xMin) / rectGraphicsQualityEnergy.width) + 0.125f) * 4f);
                            mouseDown = true;
                            gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                            return;
                        }
                        break;
                        
                    case eOptionsMenu.Audio:
                        // The outer area covers all five volume rows, which sit one box apart and
                        // are one box high. The per-row rects below therefore tile it, and
                        // Rect.Contains, inclusive at the top edge and exclusive at the bottom,
                        // picks exactly one row.
                        rect = new Rect(rectAudioBarEnergy[0].xMin - 0.5f * boxSide, rectAudioBarEnergy[0].yMin, rectAudioBarEnergy[0].width + boxSide, 5f * boxSide);
                        if (rect.Contains(mousePos))
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                rect = new Rect(rectAudioBarEnergy[j].xMin - 0.5f * boxSide, rectAudioBarEnergy[j].yMin, rectAudioBarEnergy[j].width + boxSide, boxSide);
                                if (rect.Contains(mousePos))
                                {
                                    mouseOnAudio = (eAudioMixerType)j;
                                    break;
                                }
                            }
                            mouseDown = true;
                            // Grabbing a muted channel unmutes it. Its volume then comes from the
                            // click position, not from audioVolumeSave.
                            if (audioMute[(int)mouseOnAudio])
                            {
                                audioMute[(int)mouseOnAudio] = false;
                                texButtonMute[(int)mouseOnAudio] = texButtonMuteOff;
                            }
                            SetAudioVolume(mouseOnAudio, mousePos.x);
                            return;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sets one channel's volume, either from a mouse x (converted with the shared geometry of row
    /// 0) or, when posXisVolume is true, from a ready 0..1 value. It then pushes the value to the
    /// mixer and starts previews. A volume of 0 does not stop a preview that is already playing;
    /// StopAudioDemo does that.
    /// </summary>
    private void SetAudioVolume(eAudioMixerType mixer, float posX, bool posXisVolume = false)
    {
        if (posXisVolume)
        {
            audioVolume[(int)mixer] = posX;
        }
        else
        {
            audioVolume[(int)mixer] = Mathf.Clamp01((posX - rectAudioBarEnergy[0].xMin) / rectAudioBarEnergy[0].width);
        }
        thisAudio[(int)mixer].outputAudioMixerGroup.audioMixer.SetFloat(mixerName[(int)mixer], audioVolume[(int)mixer] * 100f - 80f);
        // Raising the master channel above 0 starts the clips of channels 1 to 4, not the master
        // source's own clip. Any other channel starts only its own clip. Sources that are already
        // playing are not restarted.
        if (audioVolume[(int)mixer] > 0f)
        {
            if ((int)mixer == 0)
            {
                for (int i = 1; i < 5; i++)
                {
                    if (!thisAudio[i].isPlaying)
                    {
                        thisAudio[i].Play();
                    }
                }
                return;
            }
            if (!thisAudio[(int)mixer].isPlaying)
            {
                thisAudio[(int)mixer].Play();
            }
        }
    }

    /// <summary>
    /// Stops all five preview sources. Called when switching away from the Audio tab, when the
    /// overlay is closed and in EndGame.
    /// </summary>
    private void StopAudioDemo()
    {
        for (int i = 0; i < 5; i++) thisAudio[i].Stop();
    }

    /// <summary>
    /// Converts every inspector position into a screen rectangle for the current resolution.
    /// Horizontal positions are offsets from the screen centre and vertical ones are measured from
    /// the top, both in boxSide units. For example, posMinimapText.xMin -3 at boxSide 135 on a
    /// 1920-wide screen gives x = 960 - 405 = 555. Rects are computed only here, so after a
    /// resolution change they stay as they were until InitGUI runs again.
    /// </summary>
    private void InitGUI()
    {
        // Screen.height / 8 is integer division, so boxSide is a whole number of pixels. For
        // example, a height of 1080 gives 135 and a height of 1000 gives 125.
        boxSide = Screen.height / 8;
        // The exit button is two boxes wide, centred, in the bottom row (row 7 of 0..7). The auto
        // sign-in checkbox sits just to its right, with its text one box further right.
        rectButtonExit = new Rect(Screen.width / 2 - boxSide, 7f * boxSide, 2f * boxSide, boxSide);
        rectAutoSignInCheckbox = new Rect(Screen.width / 2 + 2f * boxSide, 7f * boxSide, boxSide, boxSide);
        rectAutoSignInText = new Rect(Screen.width / 2 + 3f * boxSide, 7.3f * boxSide, 0f, 0f);
        // The close button occupies the top-right box.
        rectButtonCancel = new Rect(Screen.width - boxSide, 0f, boxSide, boxSide);
        rectAudioBar = new Rect[eAudioMixerTypeNames.Length];
        rectAudioBarEnergy = new Rect[eAudioMixerTypeNames.Length];
        rectAudioButtonSlide = new Rect[eAudioMixerTypeNames.Length];
        rectButtonMute = new Rect[eAudioMixerTypeNames.Length];
        rectAudioText = new Rect[eAudioMixerTypeNames.Length];
        for (int i = 0; i < 5; i++)
        {
            // Each audio row is shifted down one box per index from the inspector row position.
            // Bars are eight boxes wide and start four boxes left of centre, and the mute button
            // sits at the bar's left end.
            rectAudioBar[i] = new Rect(Screen.width / 2 - 4f * boxSide, (posAudioBar.yMin + i) * boxSide, 8f * boxSide, boxSide);
            rectAudioBarEnergy[i] = new Rect(Screen.width / 2 + posAudioBarEnergy.xMin * boxSide, (posAudioBarEnergy.yMin + i) * boxSide, posAudioBarEnergy.width * boxSide, boxSide);
            rectAudioButtonSlide[i] = new Rect(Screen.width / 2 + posAudioButtonSlide.xMin * boxSide, (posAudioButtonSlide.yMin + i) * boxSide, boxSide, boxSide);
            rectButtonMute[i] = new Rect(Screen.width / 2 - 4f * boxSide, (posButtonMute.yMin + i) * boxSide, boxSide, boxSide);
            // Zero width and height means only the anchor point of the label is used.
            rectAudioText[i] = new Rect(Screen.width / 2 + 3f * boxSide, (posAudioText.yMin + i) * boxSide, 0f, 0f);
        }
        rectMinimapText = new Rect(Screen.width / 2 + posMinimapText.xMin * boxSide, posMinimapText.yMin * boxSide, posMinimapText.width * boxSide, posMinimapText.height * boxSide);
        rectMinimapCheckbox = new Rect(Screen.width / 2 + posMinimapCheckbox.xMin * boxSide, posMinimapCheckbox.yMin * boxSide, posMinimapCheckbox.width * boxSide, posMinimapCheckbox.height * boxSide);
        rectMinimapBar = new Rect(Screen.width / 2 + posMinimapBar.xMin * boxSide, posMinimapBar.yMin * boxSide, posMinimapBar.width * boxSide, posMinimapBar.height * boxSide);
        rectMinimapEnergy = new Rect(Screen.width / 2 + posMinimapEnergy.xMin * boxSide, posMinimapEnergy.yMin * boxSide, posMinimapEnergy.width * boxSide, posMinimapEnergy.height * boxSide);
        rectMinimapHeader = new Rect(Screen.width / 2 + posMinimapHeader.xMin * boxSide, posMinimapHeader.yMin * boxSide, posMinimapHeader.width * boxSide, posMinimapHeader.height * boxSide);
        rectAutofightText = new Rect(Screen.width / 2 + posAutofightText.xMin * boxSide, posAutofightText.yMin * boxSide, posAutofightText.width * boxSide, posAutofightText.height * boxSide);
        rectAutofightCheckbox = new Rect(Screen.width / 2 + posAutofightCheckbox.xMin * boxSide, posAutofightCheckbox.yMin * boxSide, posAutofightCheckbox.width * boxSide, posAutofightCheckbox.height * boxSide);
        rectAutofightBar = new Rect(Screen.width / 2 + posAutofightBar.xMin * boxSide, posAutofightBar.yMin * boxSide, posAutofightBar.width * boxSide, posAutofightBar.height * boxSide);
        rectAutofightEnergy = new Rect(Screen.width / 2 + posAutofightEnergy.xMin * boxSide, posAutofightEnergy.yMin * boxSide, posAutofightEnergy.width * boxSide, posAutofightEnergy.height * boxSide);
        rectAutofightHeader = new Rect(Screen.width / 2 + posAutofightHeader.xMin * boxSide, posAutofightHeader.yMin * boxSide, posAutofightHeader.width * boxSide, posAutofightHeader.height * boxSide);
        rectAutohealText = new Rect(Screen.width / 2 + posAutohealText.xMin * boxSide, posAutohealText.yMin * boxSide, posAutohealText.width * boxSide, posAutohealText.height * boxSide);
        rectAutohealCheckbox = new Rect(Screen.width / 2 + posAutohealCheckbox.xMin * boxSide, posAutohealCheckbox.yMin * boxSide, posAutohealCheckbox.width * boxSide, posAutohealCheckbox.height * boxSide);
        rectAutohealBar = new Rect(Screen.width / 2 + posAutohealBar.xMin * boxSide, posAutohealBar.yMin * boxSide, posAutohealBar.width * boxSide, posAutohealBar.height * boxSide);
        rectAutohealEnergy = new Rect(Screen.width / 2 + posAutohealEnergy.xMin * boxSide, posAutohealEnergy.yMin * boxSide, posAutohealEnergy.width * boxSide, posAutohealEnergy.height * boxSide);
        rectAutohealHeader = new Rect(Screen.width / 2 + posAutohealHeader.xMin * boxSide, posAutohealHeader.yMin * boxSide, posAutohealHeader.width * boxSide, posAutohealHeader.height * boxSide);
        rectAutoOpenText = new Rect(Screen.width / 2 + posAutoOpenText.xMin * boxSide, posAutoOpenText.yMin * boxSide, posAutoOpenText.width * boxSide, posAutoOpenText.height * boxSide);
        rectAutoOpen1Text = new Rect(Screen.width / 2 + posAutoOpen1Text.xMin * boxSide, posAutoOpen1Text.yMin * boxSide, posAutoOpen1Text.width * boxSide, posAutoOpen1Text.height * boxSide);
        rectAutoOpen1Checkbox = new Rect(Screen.width / 2 + posAutoOpen1Checkbox.xMin * boxSide, posAutoOpen1Checkbox.yMin * boxSide, posAutoOpen1Checkbox.width * boxSide, posAutoOpen1Checkbox.height * boxSide);
        rectAutoOpen2Text = new Rect(Screen.width / 2 + posAutoOpen2Text.xMin * boxSide, posAutoOpen2Text.yMin * boxSide, posAutoOpen2Text.width * boxSide, posAutoOpen2Text.height * boxSide);
        rectAutoOpen2Checkbox = new Rect(Screen.width / 2 + posAutoOpen2Checkbox.xMin * boxSide, posAutoOpen2Checkbox.yMin * boxSide, posAutoOpen2Checkbox.width * boxSide, posAutoOpen2Checkbox.height * boxSide);
        rectShowText = new Rect(Screen.width / 2 + posShowText.xMin * boxSide, posShowText.yMin * boxSide, posShowText.width * boxSide, posShowText.height * boxSide);
        rectShowDamageText = new Rect(Screen.width / 2 + posShowDamageText.xMin * boxSide, posShowDamageText.yMin * boxSide, posShowDamageText.width * boxSide, posShowDamageText.height * boxSide);
        rectShowDamageCheckbox = new Rect(Screen.width / 2 + posShowDamageCheckbox.xMin * boxSide, posShowDamageCheckbox.yMin * boxSide, posShowDamageCheckbox.width * boxSide, posShowDamageCheckbox.height * boxSide);
        rectShowTargetOutlineText = new Rect(Screen.width / 2 + posShowTargetOutlineText.xMin * boxSide, posShowTargetOutlineText.yMin * boxSide, posShowTargetOutlineText.width * boxSide, posShowTargetOutlineText.height * boxSide);
        rectShowTargetOutlineCheckbox = new Rect(Screen.width / 2 + posShowTargetOutlineCheckbox.xMin * boxSide, posShowTargetOutlineCheckbox.yMin * boxSide, posShowTargetOutlineCheckbox.width * boxSide, posShowTargetOutlineCheckbox.height * boxSide);
        rectAutoStatText = new Rect(Screen.width / 2 + posAutoStatText.xMin * boxSide, posAutoStatText.yMin * boxSide, posAutoStatText.width * boxSide, posAutoStatText.height * boxSide);
        rectAutoStatCheckbox = new Rect(Screen.width / 2 + posAutoStatCheckbox.xMin * boxSide, posAutoStatCheckbox.yMin * boxSide, posAutoStatCheckbox.width * boxSide, posAutoStatCheckbox.height * boxSide);
        rectTutorialText = new Rect(Screen.width / 2 + posTutorialText.xMin * boxSide, posTutorialText.yMin * boxSide, posTutorialText.width * boxSide, posTutorialText.height * boxSide);
        rectTutorialCheckbox = new Rect(Screen.width / 2 + posTutorialCheckbox.xMin * boxSide, posTutorialCheckbox.yMin * boxSide, posTutorialCheckbox.width * boxSide, posTutorialCheckbox.height * boxSide);
        // The FPS readout sits at the left edge, near the bottom of the screen.
        rectFPS = new Rect(0f, 7.6f * boxSide, 0f, 0f);
        rectShowFPSText = new Rect(Screen.width / 2 + posShowFPSText.xMin * boxSide, posShowFPSText.yMin * boxSide, posShowFPSText.width * boxSide, posShowFPSText.height * boxSide);
        rectShowFPSCheckbox = new Rect(Screen.width / 2 + posShowFPSCheckbox.xMin * boxSide, posShowFPSCheckbox.yMin * boxSide, posShowFPSCheckbox.width * boxSide, posShowFPSCheckbox.height * boxSide);
        rectChangeWarning = new Rect(Screen.width / 2 + posChangeWarning.xMin * boxSide, posChangeWarning.yMin * boxSide, posChangeWarning.width * boxSide, posChangeWarning.height * boxSide);
        rectParticlesText = new Rect(Screen.width / 2 + posParticlesText.xMin * boxSide, posParticlesText.yMin * boxSide, posParticlesText.width * boxSide, posParticlesText.height * boxSide);
        rectParticlesCheckbox = new Rect(Screen.width / 2 + posParticlesCheckbox.xMin * boxSide, posParticlesCheckbox.yMin * boxSide, posParticlesCheckbox.width * boxSide, posParticlesCheckbox.height * boxSide);
        rectFogText = new Rect(Screen.width / 2 + posFogText.xMin * boxSide, posFogText.yMin * boxSide, posFogText.width * boxSide, posFogText.height * boxSide);
        rectFogCheckbox = new Rect(Screen.width / 2 + posFogCheckbox.xMin * boxSide, posFogCheckbox.yMin * boxSide, posFogCheckbox.width * boxSide, posFogCheckbox.height * boxSide);
        rectGraphicsQualityText = new Rect(Screen.width / 2 + posGraphicsQualityText.xMin * boxSide, posGraphicsQualityText.yMin * boxSide, posGraphicsQualityText.width * boxSide, posGraphicsQualityText.height * boxSide);
        rectGraphicsQualityBar = new Rect(Screen.width / 2 + posGraphicsQualityBar.xMin * boxSide, posGraphicsQualityBar.yMin * boxSide, posGraphicsQualityBar.width * boxSide, posGraphicsQualityBar.height * boxSide);
        rectGraphicsQualityEnergy = new Rect(Screen.width / 2 + posGraphicsQualityEnergy.xMin * boxSide, posGraphicsQualityEnergy.yMin * boxSide, posGraphicsQualityEnergy.width * boxSide, posGraphicsQualityEnergy.height * boxSide);
        // One name anchor per quality step. The selected step is drawn at its separate selected
        // position.
        for (int i = 0; i < 5; i++)
        {
            rectGraphicsQualityName[i] = new Rect(Screen.width / 2 + posGraphicsQualityName[i].xMin * boxSide, posGraphicsQualityName[i].yMin * boxSide, 0f, 0f);
            rectGraphicsQualityNameSelected[i] = new Rect(Screen.width / 2 + posGraphicsQualityNameSelected[i].xMin * boxSide, posGraphicsQualityNameSelected[i].yMin * boxSide, 0f, 0f);
        }
        rectShadowsText = new Rect(Screen.width / 2 + posShadowsText.xMin * boxSide, posShadowsText.yMin * boxSide, posShadowsText.width * boxSide, posShadowsText.height * boxSide);
        rectShadowsCheckbox = new Rect(Screen.width / 2 + posShadowsCheckbox.xMin * boxSide, posShadowsCheckbox.yMin * boxSide, posShadowsCheckbox.width * boxSide, posShadowsCheckbox.height * boxSide);
        rectLightQualityHighText = new Rect(Screen.width / 2 + posLightQualityHighText.xMin * boxSide, posLightQualityHighText.yMin * boxSide, 0f, 0f);
        rectLightQualityHighCheckbox = new Rect(Screen.width / 2 + posLightQualityHighCheckbox.xMin * boxSide, posLightQualityHighCheckbox.yMin * boxSide, boxSide, boxSide);
        rectShowLootText = new Rect(Screen.width / 2 + posShowLootText.xMin * boxSide, posShowLootText.yMin * boxSide, posShowLootText.width * boxSide, posShowLootText.height * boxSide);
        rectShowLootCheckbox = new Rect(Screen.width / 2 + posShowLootCheckbox.xMin * boxSide, posShowLootCheckbox.yMin * boxSide, posShowLootCheckbox.width * boxSide, posShowLootCheckbox.height * boxSide);
        rectMenuMarker = new Rect[eOptionsMenuNames.Length];
        rectMenuText = new Rect[eOptionsMenuNames.Length];
        // Three equal tabs fill the width between one-box margins. On a 1920x1080 screen the tabs
        // are (1920-270)/3 = 550 wide and start at x 135, 685 and 1235; each label is anchored at
        // the middle of its tab, at x 410 for the first.
        float tabWidth = (Screen.width - 2f * boxSide) / 3f;
        for (int i = 0; i < 3; i++)
        {
            rectMenuMarker[i] = new Rect(boxSide + i * tabWidth, posMenuMarkerHeight * boxSide, tabWidth, boxSide);
            rectMenuText[i] = new Rect(boxSide + (i + 1) * tabWidth - tabWidth / 2f, posMenuTextHeight * boxSide, 0f, 0f);
        }
    }

    /// <summary>
    /// Coroutine that starts loading the named scene asynchronously and yields every frame until it
    /// finishes. Meanwhile OnGUI keeps drawing the loading screen because exitGame is set.
    /// </summary>
    private IEnumerator asyncLoad(string sceneName)
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncOperation.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Leaves the current game for the startGame scene. It records the game played, marks it as
    /// played and stamps the time in the stored settings, saves them, stops previews, switches
    /// OnGUI to the loading screen, starts the scene load and pauses the music channel. guiActive
    /// is forced on so the loading screen is drawn even if the overlay had been closed.
    /// </summary>
    public void EndGame()
    {
        Debug.Log("EndGame");
        guiActive = true;
        gameControl.gameSettings.lastGamePlayed = gameControl.gameSettings.gameToPlay;
        gameControl.gameSettings.alreadyPlayed = true;
        gameControl.gameSettings.lastTimePlayed = DateTime.Now;
        SaveGameSettings();
        StopAudioDemo();
        exitGame = true;
        StartCoroutine(asyncLoad("startGame"));
        gameControl.SfxPause(eUIspeakerType.music, true);
    }

    /// <summary>
    /// Renders the player's face camera once into a new 512x512 render texture with a 24-bit depth
    /// buffer, then writes it as a PNG named after the player with _pinup appended. The face camera
    /// object is active only for the duration of the render.
    /// </summary>
    public void SavePlayerPinUp()
    {
        Player_Control playerControl = InstanceFinder.Find<Player_Control>();
        playerControl.faceCam.SetActive(true);
        Camera camera = playerControl.faceCam.GetComponentInChildren<Camera>();
        RenderTexture renderTexture = new RenderTexture(512, 512, 24);
        camera.targetTexture = renderTexture;
        camera.Render();
        FileIO.SaveTextureToPNG(renderTexture, gameControl.playerName + "_pinup");
        playerControl.faceCam.SetActive(false);
    }

    /// <summary>
    /// Draws the overlay and handles its buttons. Unity calls OnGUI once per GUI event, which can
    /// be several times a frame, but GUI.Button returns true only on the event that completes a
    /// click, so each toggle below flips once per click.
    /// </summary>
    private void OnGUI()
    {
        if (guiActive)
        {
            // While the Audio tab is shown, music is paused again on any call where it is found
            // playing.
            if (activeMenu == eOptionsMenu.Audio) {
                if (gameControl.SfxIsPlaying(eUIspeakerType.music))
                {
                    gameControl.SfxPause(eUIspeakerType.music, true);
                }
            }
            
            GUI.depth = 0;
            GUI.skin = guiSkinIblis;
            GUI.color = Color.white;
            
            // Once EndGame has run, only a black screen with the loading text is drawn, and no
            // button remains to click.
            if (exitGame)
            {
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill, true);
                GUI.DrawTexture(new Rect(Screen.width / 2 - 2f * boxSide, 3f * boxSide, 4f * boxSide, 1f * boxSide), texLoadingText, ScaleMode.StretchToFill, true);
                return;
            }
            
            if (activeMenu == eOptionsMenu.Video) {
                GUI.color = colorBGVideo;
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill, true);
            }
            else
            {
                GUI.color = new Color(0f, 0f, 0f, 0.75f);
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill, true);
            }
            GUI.color = Color.white;
            GUI.skin.button.fontSize = (int)(boxSide / 3f);
            
            // Outside the hub and the arena, the exit button only reports the analytics event and
            // ends the game. In the hub or arena it also saves the face snapshot and the arcade
            // run under the player name before ending.
            if (gameControl.dungeon.type != eLevelType.hub && gameControl.dungeon.type != eLevelType.arena)
            {
                if (GUI.Button(rectButtonExit, texButtonExit, "button"))
                {
                    string eventName = "exitGame";
                    // The analytics payload holds the dungeon type, difficulty, one-based stage
                    // number, player level and shop level cap.
                    Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                    eventParameters.Add("dungeonType", gameControl.dungeon.type);
                    eventParameters.Add("difficulty", gameControl.arcade.difficulty);
                    eventParameters.Add("stage", gameControl.arcade.stageIndex + 1);
                    eventParameters.Add("level", InstanceFinder.Find<Player_Control>().lvl);
                    eventParameters.Add("levelCap", shopControl.shopInfo.levelCap);
                    Analytics.CustomEvent(eventName, eventParameters);
                    EndGame();
                }
            }
            else if (GUI.Button(rectButtonExit, texButtonExit, "button"))
            {
                string eventName = "exitGame";
                Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                eventParameters.Add("dungeonType", gameControl.dungeon.type);
                eventParameters.Add("difficulty", gameControl.arcade.difficulty);
                eventParameters.Add("stage", gameControl.arcade.stageIndex + 1);
                eventParameters.Add("level", InstanceFinder.Find<Player_Control>().lvl);
                eventParameters.Add("levelCap", shopControl.shopInfo.levelCap);
                Analytics.CustomEvent(eventName, eventParameters);
                SavePlayerPinUp();
                SaveArcadeGame(gameControl.playerName);
                EndGame();
            }
            
            // Close button. It writes every setting back and saves it, stops previews, resumes
            // music if it is not playing, and hides the options GUI through gameControl. It is not
            // drawn while the info panel is open.
            if (!infoActive && GUI.Button(rectButtonCancel, texButtonCancel, "button"))
            {
                SaveGameSettings();
                StopAudioDemo();
                if (!gameControl.SfxIsPlaying(eUIspeakerType.music))
                {
                    gameControl.SfxUnPause();
                }
                gameControl.setGUI(eGuiMode.options, false);
            }
            
            // Font sizes are set on skin styles by index, while the labels below refer to styles
            // by name. Reordering the skin's custom styles therefore changes which text these
            // sizes reach.
            GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeAudioText);
            GUI.color = Color.white;
            GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontSizeMenuText);
            
            // The selected tab shows its label in the selected colour with the marker texture
            // drawn plainly. Every other tab gets a fully transparent button over its marker area
            // that switches to that tab.
            for (int i = 0; i < eOptionsMenuNames.Length; i++)
            {
                if (i == (int)activeMenu)
                    GUI.color = colorMenuTextSelected;
                else
                    GUI.color = colorMenuText;
                GUI.Label(rectMenuText[i], keyword.optionsMenuNames[i], "header_center");
                if (i == (int)activeMenu)
                {
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectMenuMarker[i], texMarker);
                    continue;
                }
                GUI.color = new Color(0f, 0f, 0f, 0f);
                if (GUI.Button(rectMenuMarker[i], texMarker, "button"))
                {
                    gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
                    activeMenu = (eOptionsMenu)i;
                    // Switching to Audio pauses the music. Switching to any other tab stops all
                    // previews and resumes the music if it is not playing.
                    if (activeMenu == eOptionsMenu.Audio)
                    {
                        gameControl.SfxPause(eUIspeakerType.music, true);
                    }
                    else
                    {
                        StopAudioDemo();
                        if (!gameControl.SfxIsPlaying(eUIspeakerType.music))
                        {
                            gameControl.SfxUnPause();
                        }
                    }
                }
            }
            
            GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeAudioText);
            
            // Nested checks pick the tab: Video inside the inner branch, Game in its else branch,
            // and Audio in the outer else.
            if (activeMenu != eOptionsMenu.Audio)
            {
                if (activeMenu != eOptionsMenu.Game)
                {
                    if (activeMenu == eOptionsMenu.Video)
                    {
                        GUI.color = Color.white;
                        GUI.skin.customStyles[5].fontSize = (int)(boxSide * 0.24f);
                        // keyword.fpsDisplay is a format string that receives
                        // gameControl.lastFpsCount.
                        GUI.Label(rectFPS, string.Format(keyword.fpsDisplay, gameControl.lastFpsCount), "normal_left");
                        GUI.skin.customStyles[7].fontSize = (int)(boxSide * 0.3f);
                        if (oldGraphicsQuality != graphicsQuality)
                        {
                            // The warning's alpha swings between 0 and 1 as (sin(3t)+1)/2.
                            GUI.color = new Color(0f, 1f, 1f, (Mathf.Sin(Time.time * 3f) + 1f) / 2f);
                            GUI.Label(rectChangeWarning, keyword.restartToApply, "bold_center");
                        }
                        GUI.color = colorAudioText;
                        GUI.Label(rectGraphicsQualityText, keyword.graphicsQuality, "normal_left");
                        GUI.color = colorBarBg;
                        GUI.DrawTexture(rectGraphicsQualityBar, texBarBg);
                        GUI.color = colorBarEnergyOn;
                        // The bar fill is five boxes long at the top step, so step 2 of 4 fills
                        // 2.5 boxes. The knob is placed using the fill rect's width and is shifted
                        // half a box left so it sits centred on the value.
                        GUI.DrawTexture(new Rect(rectGraphicsQualityEnergy.xMin, rectGraphicsQualityEnergy.yMin, 5f * boxSide * (graphicsQuality / 4f), rectGraphicsQualityEnergy.height), texBarEnergy);
                        GUI.color = colorBarFrame;
                        GUI.DrawTexture(rectGraphicsQualityBar, texBarFrame);
                        GUI.color = Color.white;
                        GUI.DrawTexture(new Rect(graphicsQuality / 4f * rectGraphicsQualityEnergy.width + rectGraphicsQualityEnergy.xMin - 0.5f * boxSide, rectGraphicsQualityEnergy.yMin, boxSide, boxSide), texButtonSlide);
                        GUI.DrawTexture(new Rect(graphicsQuality / 4f * rectGraphicsQualityEnergy.width + rectGraphicsQualityEnergy.xMin - 0.5f * boxSide, rectGraphicsQualityEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);
                        // The selected quality name is drawn larger, in cyan, at its own selected
                        // position. The other names use the normal text colour.
                        for (int i = 0; i < 5; i++)
                        {
                            if (i == graphicsQuality)
                            {
                                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeAudioText * 1.2f);
                                GUI.color = Color.cyan;
                                GUI.Label(rectGraphicsQualityNameSelected[i], keyword.graphicsQualityName[i], "bold_center");
                            }
                            else
                            {
                                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                                GUI.color = colorAudioText;
                                GUI.Label(rectGraphicsQualityName[i], keyword.graphicsQualityName[i], "normal_center");
                            }
                        }
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                        GUI.color = colorAudioText;
                        GUI.Label(rectShadowsText, keyword.shadows, "normal_left");
                        GUI.color = Color.white;
                        // Shadows can be toggled only while high-quality lighting is on. Otherwise
                        // a click plays the malfunction sound and nothing changes.
                        if (lightQualityHigh && GUI.Button(rectShadowsCheckbox, texRenderShadowsCheckBox, "button"))
                        {
                            renderShadows = !renderShadows;
                            gameControl.SetShadowQuality(renderShadows);
                            if (renderShadows)
                            {
                                texRenderShadowsCheckBox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texRenderShadowsCheckBox = texCheckBoxOff;
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                        else if (GUI.Button(rectShadowsCheckbox, texRenderShadowsCheckBox, "button"))
                        {
                            gameControl.SfxPlay(eUIsoundType.malfunction, eUIspeakerType.ambient);
                        }
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                        GUI.color = colorAudioText;
                        GUI.Label(rectLightQualityHighText, keyword.hqLighting, "normal_left");
                        GUI.color = Color.white;
                        // Turning high-quality lighting off also turns shadows off and applies
                        // that at once, which keeps the rule that shadows require high lighting.
                        if (GUI.Button(rectLightQualityHighCheckbox, texLightQualityHighCheckBox, "button"))
                        {
                            lightQualityHigh = !lightQualityHigh;
                            gameControl.SetLightQualityHigh(lightQualityHigh);
                            if (lightQualityHigh)
                            {
                                texLightQualityHighCheckBox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texLightQualityHighCheckBox = texCheckBoxOff;
                                renderShadows = false;
                                texRenderShadowsCheckBox = texCheckBoxOff;
                                gameControl.SetShadowQuality(renderShadows);
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                        GUI.color = colorAudioText;
                        GUI.Label(rectShowLootText, keyword.showLoot, "normal_left");
                        GUI.color = Color.white;
                        // Loot, weather particle and fog changes are passed to gameControl as soon
                        // as they are clicked. The FPS toggle further down changes only the local
                        // flag until the settings are saved.
                        if (GUI.Button(rectShowLootCheckbox, texShowLootCheckBox, "button"))
                        {
                            showFloorLoot = !showFloorLoot;
                            gameControl.ShowFloorLoot(showFloorLoot);
                            if (showFloorLoot)
                            {
                                texShowLootCheckBox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texShowLootCheckBox = texCheckBoxOff;
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                        GUI.color = colorAudioText;
                        GUI.Label(rectParticlesText, keyword.weatherFX, "normal_left");
                        GUI.color = Color.white;
                        if (GUI.Button(rectParticlesCheckbox, texParticlesCheckbox, "button"))
                        {
                            showWeatherParticles = !showWeatherParticles;
                            gameControl.EnableParticles(showWeatherParticles, false);
                            if (showWeatherParticles)
                            {
                                texParticlesCheckbox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texParticlesCheckbox = texCheckBoxOff;
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                        GUI.color = colorAudioText;
                        GUI.Label(rectFogText, keyword.showFog, "normal_left");
                        GUI.color = Color.white;
                        if (GUI.Button(rectFogCheckbox, texShowFogMeshCheckbox, "button"))
                        {
                            showFogMesh = !showFogMesh;
                            gameControl.EnableFogMesh(showFogMesh, false);
                            if (showFogMesh)
                            {
                                texShowFogMeshCheckbox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texShowFogMeshCheckbox = texCheckBoxOff;
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                        GUI.color = colorAudioText;
                        GUI.Label(rectShowFPSText, keyword.showFPS, "normal_left");
                        GUI.color = Color.white;
                        if (GUI.Button(rectShowFPSCheckbox, texShowFPSCheckbox, "button"))
                        {
                            showFps = !showFps;
                            if (showFps)
                            {
                                texShowFPSCheckbox = texCheckBoxOn;
                                gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                            }
                            else
                            {
                                texShowFPSCheckbox = texCheckBoxOff;
                                gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            }
                        }
                    }
                }
                else
                {
                    // Game tab. Each checkbox flips its flag and texture and plays an enable or
                    // disable sound. The flags reach the stored settings only when
                    // SaveGameSettings copies them.
                    GUI.skin.customStyles[5].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    GUI.Label(rectMinimapText, keyword.minimap, "normal_right");
                    GUI.color = Color.white;
                    if (GUI.Button(rectMinimapCheckbox, texMinimapCheckbox, "button"))
                    {
                        showMinimap = !showMinimap;
                        if (showMinimap)
                        {
                            texMinimapCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texMinimapCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorBarBg;
                    GUI.DrawTexture(rectMinimapBar, texBarBg);
                    GUI.color = colorBarEnergyOn;
                    // Each slider is drawn as background, then fill, then the frame on top, then
                    // the knob and its glow. The fill is five boxes long at value 1; for example,
                    // 0.4 at boxSide 135 fills 270 pixels.
                    GUI.DrawTexture(new Rect(rectMinimapEnergy.xMin, rectMinimapEnergy.yMin, 5f * boxSide * minimapValue, rectMinimapEnergy.height), texBarEnergy);
                    GUI.color = colorBarFrame;
                    GUI.DrawTexture(rectMinimapBar, texBarFrame);
                    GUI.color = Color.white;
                    GUI.DrawTexture(new Rect(minimapValue * rectMinimapEnergy.width + rectMinimapEnergy.xMin - 0.5f * boxSide, rectMinimapEnergy.yMin, boxSide, boxSide), texButtonSlide);
                    GUI.DrawTexture(new Rect(minimapValue * rectMinimapEnergy.width + rectMinimapEnergy.xMin - 0.5f * boxSide, rectMinimapEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    GUI.Label(rectMinimapHeader, "- ◄ " + keyword.zoom + " ► +", "normal_center");
                    GUI.skin.customStyles[5].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.Label(rectAutofightText, keyword.autofight, "normal_right");
                    GUI.color = Color.white;
                    if (GUI.Button(rectAutofightCheckbox, texAutoFightCheckbox, "button"))
                    {
                        autofight = !autofight;
                        if (autofight)
                        {
                            texAutoFightCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texAutoFightCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorBarBg;
                    GUI.DrawTexture(rectAutofightBar, texBarBg);
                    GUI.color = colorBarEnergyOn;
                    GUI.DrawTexture(new Rect(rectAutofightEnergy.xMin, rectAutofightEnergy.yMin, 5f * boxSide * autofightValue, rectAutofightEnergy.height), texBarEnergy);
                    GUI.color = colorBarFrame;
                    GUI.DrawTexture(rectAutofightBar, texBarFrame);
                    GUI.color = Color.white;
                    GUI.DrawTexture(new Rect(autofightValue * rectAutofightEnergy.width + rectAutofightEnergy.xMin - 0.5f * boxSide, rectAutofightEnergy.yMin, boxSide, boxSide), texButtonSlide);
                    GUI.DrawTexture(new Rect(autofightValue * rectAutofightEnergy.width + rectAutofightEnergy.xMin - 0.5f * boxSide, rectAutofightEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    GUI.Label(rectAutofightHeader, keyword.autofightStyle, "normal_center");
                    GUI.skin.customStyles[5].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    GUI.Label(rectAutohealText, keyword.autoheal, "normal_right");
                    GUI.color = Color.white;
                    if (GUI.Button(rectAutohealCheckbox, texAutoHealCheckbox, "button"))
                    {
                        autoheal = !autoheal;
                        if (autoheal)
                        {
                            texAutoHealCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texAutoHealCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorBarBg;
                    GUI.DrawTexture(rectAutohealBar, texBarBg);
                    GUI.color = colorBarEnergyOn;
                    GUI.DrawTexture(new Rect(rectAutohealEnergy.xMin, rectAutohealEnergy.yMin, 5f * boxSide * autohealValue, rectAutohealEnergy.height), texBarEnergy);
                    GUI.color = colorBarFrame;
                    GUI.DrawTexture(rectAutohealBar, texBarFrame);
                    GUI.color = Color.white;
                    GUI.DrawTexture(new Rect(autohealValue * rectAutohealEnergy.width + rectAutohealEnergy.xMin - 0.5f * boxSide, rectAutohealEnergy.yMin, boxSide, boxSide), texButtonSlide);
                    GUI.DrawTexture(new Rect(autohealValue * rectAutohealEnergy.width + rectAutohealEnergy.xMin - 0.5f * boxSide, rectAutohealEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    // keyword.belowLife is formatted with the threshold as a percentage; for
                    // example, autohealValue 0.35 gives 35.
                    GUI.Label(rectAutohealHeader, string.Format(keyword.belowLife, autohealValue * 100f), "normal_center");
                    GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeAudioText);
                    GUI.color = colorAudioText;
                    GUI.Label(rectAutoOpenText, keyword.autoOpen, "normal_left");
                    GUI.Label(rectAutoOpen1Text, keyword.chests, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectAutoOpen1Checkbox, texAutoOpen1Checkbox, "button"))
                    {
                        autoOpenChests = !autoOpenChests;
                        if (autoOpenChests)
                        {
                            texAutoOpen1Checkbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texAutoOpen1Checkbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectAutoOpen2Text, keyword.shrines, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectAutoOpen2Checkbox, texAutoOpen2Checkbox, "button"))
                    {
                        autoOpenShrines = !autoOpenShrines;
                        if (autoOpenShrines)
                        {
                            texAutoOpen2Checkbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texAutoOpen2Checkbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectShowText, keyword.show, "normal_left");
                    GUI.Label(rectShowDamageText, keyword.damage, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectShowDamageCheckbox, texShowDamageCheckbox, "button"))
                    {
                        showDamageNumbers = !showDamageNumbers;
                        if (showDamageNumbers)
                        {
                            texShowDamageCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texShowDamageCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectShowTargetOutlineText, keyword.outline, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectShowTargetOutlineCheckbox, texShowTargetOutlineCheckbox, "button"))
                    {
                        showTargetVisualisation = !showTargetVisualisation;
                        if (showTargetVisualisation)
                        {
                            texShowTargetOutlineCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texShowTargetOutlineCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectAutoStatText, keyword.autoStats, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectAutoStatCheckbox, texAutoStatCheckbox, "button"))
                    {
                        adjustStatsForItems = !adjustStatsForItems;
                        if (adjustStatsForItems)
                        {
                            texAutoStatCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texAutoStatCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectTutorialText, keyword.showTutorial, "normal_left");
                    GUI.color = Color.white;
                    if (GUI.Button(rectTutorialCheckbox, texTutorialCheckbox, "button"))
                    {
                        showHints = !showHints;
                        if (showHints)
                        {
                            texTutorialCheckbox = texCheckBoxOn;
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texTutorialCheckbox = texCheckBoxOff;
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                            // Turning hints off also clears gameControl.hintsLockScreenTouch.
                            gameControl.hintsLockScreenTouch = false;
                        }
                    }
                    // The info button reads the stored showHints, not the local flag, so its
                    // pulsing follows the saved setting until the overlay saves again. The pulsing
                    // brightness is (sin(5t)+2)/3, which ranges from one third to full.
                    if (!gameControl.gameSettings.showHints)
                    {
                        GUI.color = Color.white;
                        GUI.DrawTexture(new Rect(0f, 0f, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
                    }
                    else
                    {
                        float alpha = (Mathf.Sin(Time.time * 5f) + 2f) / 3f;
                        GUI.color = new Color(alpha, alpha, alpha, 1f);
                        GUI.DrawTexture(new Rect(0f, 0f, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
                    }
                    GUI.color = Color.white;
                    if (infoActive)
                    {
                        GUI.DrawTexture(new Rect(Screen.width / 2 - 8f * boxSide, 0f, 16f * boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);
                    }
                }
            }
            else
            {
                // Audio tab: one row per channel with a mute button, a volume bar and a label.
                // Muting stores the current level in audioVolumeSave and sets the channel to 0;
                // unmuting restores the stored level. A muted row still shows its saved level, in
                // the off colour and with a grey knob glow.
                for (int i = 0; i < eAudioMixerTypeNames.Length; i++)
                {
                    GUI.color = Color.white;
                    if (GUI.Button(rectButtonMute[i], texButtonMute[i], "button"))
                    {
                        audioMute[i] = !audioMute[i];
                        if (audioMute[i])
                        {
                            texButtonMute[i] = texButtonMuteOn;
                            audioVolumeSave[i] = audioVolume[i];
                            SetAudioVolume((eAudioMixerType)i, 0f, true);
                            gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
                        }
                        else
                        {
                            texButtonMute[i] = texButtonMuteOff;
                            SetAudioVolume((eAudioMixerType)i, audioVolumeSave[i], true);
                            gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
                        }
                    }
                    GUI.color = colorBarBg;
                    GUI.DrawTexture(rectAudioBar[i], texBarBg);
                    if (audioMute[i])
                    {
                        GUI.color = colorBarEnergyOff;
                        GUI.DrawTexture(new Rect(rectAudioBarEnergy[i].xMin, rectAudioBarEnergy[i].yMin, 5f * boxSide * (audioVolumeSave[i] / audioVolumeMax), rectAudioBarEnergy[i].height), texBarEnergy);
                    }
                    else
                    {
                        GUI.color = colorBarEnergyOn;
                        GUI.DrawTexture(new Rect(rectAudioBarEnergy[i].xMin, rectAudioBarEnergy[i].yMin, 5f * boxSide * (audioVolume[i] / audioVolumeMax), rectAudioBarEnergy[i].height), texBarEnergy);
                    }
                    GUI.color = colorBarFrame;
                    GUI.DrawTexture(rectAudioBar[i], texBarFrame);
                    GUI.color = Color.white;
                    if (audioMute[i])
                    {
                        GUI.DrawTexture(new Rect(audioVolumeSave[i] * rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f * boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlide);
                        GUI.color = Color.gray;
                        GUI.DrawTexture(new Rect(audioVolumeSave[i] * rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f * boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlideGlow);
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(audioVolume[i] * rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f * boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlide);
                        GUI.color = Color.white;
                        GUI.DrawTexture(new Rect(audioVolume[i] * rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f * boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlideGlow);
                    }
                    GUI.color = colorAudioText;
                    GUI.Label(rectAudioText[i], keyword.audioMixerType[i], "normal_left");
                }
            }
        }
    }

    /// <summary>
    /// Copies every local setting back into gameControl.gameSettings, lets gameControl apply them,
    /// then writes the settings file. The audio loop is bounded by the stored arrays' length, so
    /// the local arrays must be at least that long.
    /// </summary>
    private void SaveGameSettings()
    {
        for (int i = 0; i < gameControl.gameSettings.audioVolume.Length; i++)
        {
            gameControl.gameSettings.audioVolume[i] = audioVolume[i];
            gameControl.gameSettings.audioVolumeSave[i] = audioVolumeSave[i];
            gameControl.gameSettings.audioMute[i] = audioMute[i];
        }
        gameControl.gameSettings.showMinimap = showMinimap;
        gameControl.gameSettings.minimapValue = minimapValue;
        gameControl.gameSettings.autofight = autofight;
        gameControl.gameSettings.autofightValue = autofightValue;
        gameControl.gameSettings.autoheal = autoheal;
        gameControl.gameSettings.autohealValue = autohealValue;
        gameControl.gameSettings.autoOpenChests = autoOpenChests;
        gameControl.gameSettings.autoOpenShrines = autoOpenShrines;
        gameControl.gameSettings.showDamageNumbers = showDamageNumbers;
        gameControl.gameSettings.showTargetVisualisation = showTargetVisualisation;
        gameControl.gameSettings.adjustStatsForItems = adjustStatsForItems;
        gameControl.gameSettings.showHints = showHints;
        gameControl.gameSettings.showWeatherParticles = showWeatherParticles;
        gameControl.gameSettings.showFogMesh = showFogMesh;
        gameControl.gameSettings.graphicsQuality = graphicsQuality;
        gameControl.gameSettings.showFps = showFps;
        gameControl.gameSettings.renderShadows = renderShadows;
        gameControl.gameSettings.lightQualityHigh = lightQualityHigh;
        gameControl.gameSettings.showFloorLoot = showFloorLoot;
        gameControl.gameSettings.autoSignIn = autoSignIn;
        gameControl.UpdateGameSettings();
        FileIO.SaveGameSettings(gameControl.gameSettings, true);
    }

    /// <summary>
    /// Writes every stash bag to save data as one list per bag, recording each item with its slot
    /// index. A large item fills its slot and the slot directly below it (index + 5 in a five-wide
    /// grid), so it is written only from the upper slot.
    /// </summary>
    public void SaveStash()
    {
        StoryData storyData = new StoryData();
        storyData.inventoryItem = new List<List<StoryData.ItemSave>>();
        for (int i = 0; i < stashControl.bag.Length; i++)
        {
            storyData.inventoryItem.Add(new List<StoryData.ItemSave>());
            for (int j = 0; j < stashControl.bag[i].Length; j++)
            {
                if (stashControl.bag[i][j] != null)
                {
                    if (stashControl.bag[i][j].invBig)
                    {
                        // j < 25 keeps j + 5 inside a 30-slot bag. For example, a large item in
                        // slots 7 and 12 is saved once, with index 7; slot 12 fails the test
                        // because slot 17 holds something else.
                        if (j < 25 && stashControl.bag[i][j + 5] == stashControl.bag[i][j])
                        {
                            storyData.inventoryItem[i].Add(CreateDataFromItem(stashControl.bag[i][j], j));
                        }
                    }
                    else
                    {
                        storyData.inventoryItem[i].Add(CreateDataFromItem(stashControl.bag[i][j], j));
                    }
                }
            }
        }
        FileIO.SaveStash(storyData);
    }

    /// <summary>
    /// Restores the stash only when the data holds exactly three bags. Otherwise it logs an error,
    /// returns false and leaves the stash as it was.
    /// </summary>
    public bool LoadStash()
    {
        StoryData storyData = FileIO.LoadStash();
        if (storyData != null && storyData.inventoryItem != null && storyData.inventoryItem.Count == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                // All three bags are replaced with 30 empty slots before any item is placed, so
                // slots missing from the data end up empty.
                stashControl.bag[i] = new ItemClass[30];
            }
            for (int i = 0; i < storyData.inventoryItem.Count; i++)
            {
                for (int j = 0; j < storyData.inventoryItem[i].Count; j++)
                {
                    // Items are rebuilt with data version 0, so an entry without a serial gets a
                    // new one instead of being dropped. An entry whose serial type does not match
                    // comes back null and is skipped.
                    ItemClass itemClass = CreateItemFromData(storyData.inventoryItem[i][j], 0);
                    if (itemClass != null)
                    {
                        UpdateItemLocalization(itemClass);
                        stashControl.bag[i][storyData.inventoryItem[i][j].itemIndex] = itemClass;
                        if (itemClass.invBig)
                        {
                            stashControl.bag[i][storyData.inventoryItem[i][j].itemIndex + 5] = itemClass;
                        }
                    }
                }
            }
            return true;
        }
        Debug.LogError("LoadStash: Stash Data not found or corrupted");
        return false;
    }

    /// <summary>
    /// Encodes value*multi + add as upper-case hexadecimal. For example, 0 with 1234 and 4321 gives
    /// 4321, written 10E1. Decrypt reverses it when given the same multi and add.
    /// </summary>
    public string Encrypt(int value, int multi, int add)
    {
        return (value * multi + add).ToString("X");
    }

    /// <summary>
    /// Parses hexadecimal, subtracts add and divides by multi with integer division; for example,
    /// 10E1 with 1234 and 4321 gives 0. A string that is not hexadecimal makes int.Parse throw.
    /// </summary>
    public int Decrypt(string value, int multi, int add)
    {
        return (int.Parse(value, System.Globalization.NumberStyles.HexNumber) - add) / multi;
    }

    /// <summary>
    /// Collects the arcade run into ArcadeData and writes it. This covers player level, experience
    /// and stat points, gold, equipped and bagged items, the skill tree, equipped skills, run
    /// progress and the four arena values in encoded form.
    /// </summary>
    public void SaveArcadeGame(string name)
    {
        Player_Control playerControl = InstanceFinder.Find<Player_Control>();
        
        ArcadeData arcadeData = new ArcadeData();
        
        arcadeData.version = Application.version;
        
        arcadeData.player_name = name;
        arcadeData.player_lvl = playerControl.lvl;
        arcadeData.player_exp = playerControl.exp;
        arcadeData.player_statPointsAvaliable = playerControl.statPoints.avaliable;
        arcadeData.player_str = playerControl.statPoints.str;
        arcadeData.player_dex = playerControl.statPoints.dex;
        arcadeData.player_vit = playerControl.statPoints.vit;
        arcadeData.player_spi = playerControl.statPoints.spi;
        arcadeData.player_skillPointsAvaliable = playerControl.skillPointsAvaliable;
        arcadeData.player_skillPointsUsed = playerControl.skillPointsUsed;
        // The skill reset count is stored as the hexadecimal of count*10+666. For example, 2
        // becomes 686, written 2AE; LoadArcadeGame reverses this.
        arcadeData.setresHex = (playerControl.skillReset * 10 + 666).ToString("X");
        
        arcadeData.gold = inventoryControl.gold;
        // This assignment replaces the one before it and stores gold clamped to 0..maxGold.
        arcadeData.gold = Mathf.Clamp(inventoryControl.gold, 0, inventoryControl.maxGold);
        
        arcadeData.bodyItem = new List<StoryData.ItemSave>();
        for (int i = 0; i < inventoryControl.body.Length; i++)
        {
            if (inventoryControl.body[i] != null)
            {
                arcadeData.bodyItem.Add(CreateDataFromItem(inventoryControl.body[i], i));
            }
        }
        
        arcadeData.inventoryItem = new List<List<StoryData.ItemSave>>();
        for (int i = 0; i < inventoryControl.bag.Count; i++)
        {
            arcadeData.inventoryItem.Add(new List<StoryData.ItemSave>());
            for (int j = 0; j < inventoryControl.bag[i].Length; j++)
            {
                if (inventoryControl.bag[i][j] != null)
                {
                    if (inventoryControl.bag[i][j].invBig)
                    {
                        // Same large-item rule as the stash, but these bags have 15 slots, so j <
                        // 10 keeps j + 5 in range.
                        if (j < 10 && inventoryControl.bag[i][j + 5] == inventoryControl.bag[i][j])
                        {
                            arcadeData.inventoryItem[i].Add(CreateDataFromItem(inventoryControl.bag[i][j], j));
                        }
                    }
                    else
                    {
                        arcadeData.inventoryItem[i].Add(CreateDataFromItem(inventoryControl.bag[i][j], j));
                    }
                }
            }
        }
        
        // The arrays are sized by skills.Length but filled by tier index, so tier and skills must
        // have matching lengths.
        arcadeData.skillLevel = new List<int>[skillControl.skills.Length];
        arcadeData.skillPoints = new List<int>[skillControl.skills.Length];
        arcadeData.tierLvl = new int[skillControl.tier.Length];
        for (int i = 0; i < skillControl.tier.Length; i++)
        {
            arcadeData.tierLvl[i] = skillControl.tier[i].lvl;
            arcadeData.skillLevel[i] = new List<int>();
            arcadeData.skillPoints[i] = new List<int>();
            for (int j = 0; j < skillControl.skills[i].Count; j++)
            {
                arcadeData.skillLevel[i].Add(skillControl.skills[i][j].lvl);
                arcadeData.skillPoints[i].Add(skillControl.skills[i][j].skillPoints);
            }
        }
        
        // The five equipped skill slots are stored as separate x and y arrays.
        arcadeData.skillsEquip = new Vector2Int[5];
        arcadeData.skillsEquipX = new int[5];
        arcadeData.skillsEquipY = new int[5];
        for (int i = 0; i < 5; i++)
        {
            arcadeData.skillsEquipX[i] = skillControl.skillsEquip[i].x;
            arcadeData.skillsEquipY[i] = skillControl.skillsEquip[i].y;
        }
        
        arcadeData.difficulty = gameControl.arcade.difficulty;
        arcadeData.stageCleared = gameControl.arcade.stageCleared;
        arcadeData.bossKilled = gameControl.arcade.bossKilled;
        arcadeData.stageIndex = gameControl.arcade.stageIndex;
        arcadeData.score = gameControl.arcade.score;
        arcadeData.playTime = gameControl.arcade.playTime;
        arcadeData.damTotalMelee = gameControl.arcade.damTotalMelee;
        arcadeData.damTotalRanged = gameControl.arcade.damTotalRanged;
        arcadeData.deflowered = gameControl.arcade.deflowered;
        arcadeData.sgOpen = gameControl.arcade.sgOpen;
        arcadeData.a_hSc = Encrypt(gameControl.arenaControl.data_highScore, 1234, 4321);
        arcadeData.a_hSt = Encrypt(gameControl.arenaControl.data_highStage, 1253, 1234);
        arcadeData.a_sSc = Encrypt(gameControl.arenaControl.data_savedScore, 2584, 3698);
        arcadeData.a_sSt = Encrypt(gameControl.arenaControl.data_savedStage, 2814, 6377);
        
        FileIO.SaveArcadeGame(arcadeData);
    }

    /// <summary>
    /// Returns 11000 for any version string, so every version comparison in LoadArcadeGame sees
    /// 11000.
    /// </summary>
    private int GetIntFromVersion(string versionString)
    {
        return 11000;
    }

    /// <summary>
    /// Restores a saved arcade run into the player, inventory, skill tree and run state, and
    /// returns false with no changes when no data is found. Equipped items are removed from the
    /// player before the saved set is added, so equipment effects are rebuilt from scratch. Passive
    /// skill effects are cleared before skill levels are restored and reapplied afterwards.
    /// </summary>
    public bool LoadArcadeGame(string arcadeName)
    {
        Player_Control playerControl = InstanceFinder.Find<Player_Control>();
        ArcadeData arcadeData = FileIO.LoadArcadeGame(arcadeName);
        bool resetSkills = false;
        if (arcadeData != null)
        {
            int intVersion = GetIntFromVersion(arcadeData.version);
            playerControl.lvl = arcadeData.player_lvl;
            playerControl.exp = arcadeData.player_exp;
            // Missing reset data is treated as 696, which decodes to (696-666)/10 = 3.
            if (string.IsNullOrEmpty(arcadeData.setresHex))
            {
                arcadeData.setresHex = (696).ToString("X");
            }
            playerControl.skillReset = (int.Parse(arcadeData.setresHex, System.Globalization.NumberStyles.HexNumber) - 666) / 10;
            // Only 0 to 3 is accepted, and any other result becomes 0. Data at version 10820 or
            // below that holds fewer than 3 is raised to 3.
            if (playerControl.skillReset < 0 || playerControl.skillReset > 3)
            {
                playerControl.skillReset = 0;
            }
            else if (intVersion <= 10820 && playerControl.skillReset < 3)
            {
                playerControl.skillReset = 3;
            }
            // Newer data restores stat and skill point allocations as saved. Older data refunds
            // everything instead and skips loading the skill tree; for example, level 10 with 5
            // stat points per level gives 45 unspent points.
            if (intVersion > 10820)
            {
                playerControl.statPoints.avaliable = arcadeData.player_statPointsAvaliable;
                playerControl.statPoints.str = arcadeData.player_str;
                playerControl.statPoints.dex = arcadeData.player_dex;
                playerControl.statPoints.vit = arcadeData.player_vit;
                playerControl.statPoints.spi = arcadeData.player_spi;
                playerControl.skillPointsAvaliable = arcadeData.player_skillPointsAvaliable;
                playerControl.skillPointsUsed = arcadeData.player_skillPointsUsed;
            }
            else
            {
                if (intVersion < 10796)
                {
                    // Data older than 10796 also queues two rare socketed weapons at the player's
                    // level for the next hub.
                    ItemClass itemClass = InstanceFinder.Find<item_control>().GetItem(eItemType.melee, eItemQuality.rare, arcadeData.player_lvl, eWeaponType.scepter, false, arcadeData.player_lvl + 3, true, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
                    if (itemClass != null)
                    {
                        InstanceFinder.Find<GUI_DungeonReward>().itemsToDropInNextHUB.Add(itemClass);
                    }
                    itemClass = InstanceFinder.Find<item_control>().GetItem(eItemType.melee, eItemQuality.rare, arcadeData.player_lvl, eWeaponType.staff, true, arcadeData.player_lvl + 3, true, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
                    if (itemClass != null)
                    {
                        InstanceFinder.Find<GUI_DungeonReward>().itemsToDropInNextHUB.Add(itemClass);
                    }
                }
                resetSkills = true;
                gameControl.gotPointReset = true;
                playerControl.statPoints.avaliable = (playerControl.lvl - 1) * gameControl.basePlayerStats.statPointPerLevel;
                playerControl.statPoints.str = 0;
                playerControl.statPoints.dex = 0;
                playerControl.statPoints.vit = 0;
                playerControl.statPoints.spi = 0;
                playerControl.skillPointsAvaliable = (playerControl.lvl - 1) * gameControl.basePlayerStats.skillPointPerLevel;
                playerControl.skillPointsUsed = 0;
            }
            
            inventoryControl.gold = Mathf.Clamp(arcadeData.gold, 0, inventoryControl.maxGold);
            
            // Each equipped item is removed from the player first, so its effects are taken off
            // before the body array is replaced.
            for (int i = 0; i < inventoryControl.body.Length; i++)
            {
                if (inventoryControl.body[i] != null)
                {
                    playerControl.RemoveItem(inventoryControl.body[i], false);
                }
            }
            
            // The potion is reset to empty before equipment is re-added. Afterwards it is refilled
            // to whatever lifeMax the new equipment gives, and life is set to full.
            playerControl.potion.equiped = false;
            playerControl.potion.lifeMax = 1f;
            playerControl.potion.lifeReg = 0f;
            playerControl.potion.life = 0f;
            playerControl.goFlaskFx.SetActive(false);
            playerControl.goFlaskBg.SetActive(false);
            playerControl.UpdateStats();
            
            inventoryControl.body = new ItemClass[12];
            foreach (StoryData.ItemSave item in arcadeData.bodyItem)
            {
                // Body items are rebuilt with the data version, so with the version above, any
                // body item lacking a serial is dropped. Bag items below use the default version 0
                // and get a fresh serial instead.
                ItemClass equippedItem = CreateItemFromData(item, intVersion);
                if (equippedItem != null)
                {
                    UpdateItemLocalization(equippedItem);
                    inventoryControl.body[item.itemIndex] = equippedItem;
                    playerControl.AddItem(equippedItem, false);
                }
            }
            
            playerControl.potion.life = playerControl.potion.lifeMax;
            playerControl.updatePotionBar();
            playerControl.UpdateXPBar();
            playerControl.life = playerControl.lifeMax;
            playerControl.UpdateLifeBar();
            
            // Six bags of 15 slots are always created, whatever bagNumberMax is, so the saved data
            // may hold at most six bags.
            inventoryControl.bag = new List<ItemClass[]>();
            for (int i = 0; i < 6; i++)
            {
                inventoryControl.bag.Add(new ItemClass[15]);
            }
            
            for (int i = 0; i < arcadeData.inventoryItem.Count; i++)
            {
                for (int j = 0; j < arcadeData.inventoryItem[i].Count; j++)
                {
                    ItemClass bagItem = CreateItemFromData(arcadeData.inventoryItem[i][j]);
                    if (bagItem != null)
                    {
                        UpdateItemLocalization(bagItem);
                        inventoryControl.bag[i][arcadeData.inventoryItem[i][j].itemIndex] = bagItem;
                        if (bagItem.invBig)
                        {
                            inventoryControl.bag[i][arcadeData.inventoryItem[i][j].itemIndex + 5] = bagItem;
                        }
                    }
                }
            }
            
            // The skill tree's remote player is set before passive effects are reset and
            // reapplied.
            skillControl.remote.playerControl = playerControl;
            skillControl.ResetPassiveSkillEffects(new SkillClass(), true);
            // When resetSkills is set, the saved tree and equipped skills are ignored and passive
            // effects stay cleared.
            if (!resetSkills)
            {
                for (int i = 0; i < arcadeData.tierLvl.Length; i++)
                {
                    skillControl.tier[i].lvl = arcadeData.tierLvl[i];
                    for (int j = 0; j < skillControl.skills[i].Count; j++)
                    {
                        skillControl.skills[i][j].lvl = arcadeData.skillLevel[i][j];
                        skillControl.skills[i][j].skillPoints = arcadeData.skillPoints[i][j];
                    }
                }
                skillControl.SetPassiveSkillEffects(new SkillClass(), true);
                for (int i = 0; i < 5; i++)
                {
                    skillControl.skillsEquip[i] = new Vector2Int(arcadeData.skillsEquipX[i], arcadeData.skillsEquipY[i]);
                }
            }
            // Skill buttons and player stats are refreshed after both the equipment and the skill
            // changes are done.
            skillControl.UpdateSkillButtonControl();
            playerControl.UpdateStats();
            
            gameControl.arcade.difficulty = arcadeData.difficulty;
            
            // Progress arrays are copied only as far as both lengths allow, so saves with a
            // shorter or longer stage list still load.
            if (arcadeData.stageCleared != null && arcadeData.stageCleared.Length != 0)
            {
                for (int i = 0; i < arcadeData.stageCleared.Length; i++)
                {
                    if (i < gameControl.arcade.stageCleared.Length)
                    {
                        gameControl.arcade.stageCleared[i] = arcadeData.stageCleared[i];
                    }
                }
            }
            
            if (arcadeData.bossKilled != null && arcadeData.bossKilled.Length != 0)
            {
                for (int i = 0; i < arcadeData.bossKilled.Length; i++)
                {
                    if (i < gameControl.arcade.bossKilled.Length)
                    {
                        gameControl.arcade.bossKilled[i] = arcadeData.bossKilled[i];
                    }
                }
            }
            
            gameControl.arcade.stageIndex = arcadeData.stageIndex;
            if (gameControl.arcade.stageIndex > gameControl.arcade.maxStage)
            {
                gameControl.arcade.stageIndex = gameControl.arcade.maxStage;
            }
            gameControl.arcade.score = arcadeData.score;
            gameControl.arcade.playTime = arcadeData.playTime;
            gameControl.arcade.damTotalMelee = arcadeData.damTotalMelee;
            gameControl.arcade.damTotalRanged = arcadeData.damTotalRanged;
            gameControl.arcade.deflowered = arcadeData.deflowered;
            gameControl.arcade.sgOpen = arcadeData.sgOpen;
            
            // A missing arena value is replaced by the encoding of 0, so it decodes to 0.
            if (string.IsNullOrEmpty(arcadeData.a_hSc))
            {
                arcadeData.a_hSc = Encrypt(0, 1234, 4321);
            }
            gameControl.arenaControl.data_highScore = Decrypt(arcadeData.a_hSc, 1234, 4321);
            
            if (string.IsNullOrEmpty(arcadeData.a_hSt))
            {
                arcadeData.a_hSt = Encrypt(0, 1253, 1234);
            }
            gameControl.arenaControl.data_highStage = Decrypt(arcadeData.a_hSt, 1253, 1234);
            
            if (string.IsNullOrEmpty(arcadeData.a_sSc))
            {
                arcadeData.a_sSc = Encrypt(0, 2584, 3698);
            }
            gameControl.arenaControl.data_savedScore = Decrypt(arcadeData.a_sSc, 2584, 3698);
            
            if (string.IsNullOrEmpty(arcadeData.a_sSt))
            {
                arcadeData.a_sSt = Encrypt(0, 2814, 6377);
            }
            gameControl.arenaControl.data_savedStage = Decrypt(arcadeData.a_sSt, 2814, 6377);
            
            // Bag capacity depends on difficulty: 3 for Atrium, 4 for Purgatory and 5 for Inferno,
            // plus one once stageIndex has reached maxStage. Other difficulties leave bagNumberMax
            // unchanged.
            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno)
            {
                inventoryControl.bagNumberMax = 5;
                if (gameControl.arcade.stageIndex >= gameControl.arcade.maxStage)
                {
                    inventoryControl.bagNumberMax = 6;
                }
            }
            else if (gameControl.arcade.difficulty == eGameDifficulty.Purgatory)
            {
                inventoryControl.bagNumberMax = 4;
                if (gameControl.arcade.stageIndex >= gameControl.arcade.maxStage)
                {
                    inventoryControl.bagNumberMax = 5;
                }
            }
            else if (gameControl.arcade.difficulty == eGameDifficulty.Atrium)
            {
                inventoryControl.bagNumberMax = 3;
                if (gameControl.arcade.stageIndex >= gameControl.arcade.maxStage)
                {
                    inventoryControl.bagNumberMax = 4;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Re-translates an item's name, prefix, suffix and property descriptions from their keys. When
    /// Localization returns N/A, the stored text is kept with its dots removed and is marked [old]
    /// once; for example, Blade. becomes Blade[old]. Socket items are skipped.
    /// </summary>
    private void UpdateItemLocalization(ItemClass newItem)
    {
        if (newItem.type == eItemType.socket)
        {
            return;
        }
        
        if (!string.IsNullOrEmpty(newItem.key_nameID))
        {
            string oldName = newItem.nameID;
            newItem.nameID = Localization.Translate(newItem.key_nameID);
            if (newItem.nameID == "N/A")
            {
                newItem.nameID = oldName.Replace(".", string.Empty);
                if (!newItem.nameID.Contains("[old]"))
                {
                    newItem.nameID += "[old]";
                }
            }
        }
        
        if (!string.IsNullOrEmpty(newItem.key_prefix))
        {
            string oldName = newItem.strPrefix;
            newItem.strPrefix = Localization.Translate(newItem.key_prefix);
            if (newItem.strPrefix == "N/A")
            {
                newItem.strPrefix = oldName.Replace(".", string.Empty);
                // A prefix that was itself an earlier N/A marker is replaced by its key plus
                // [old], so the key stays visible.
                if (newItem.strPrefix == "N/A[old]")
                {
                    newItem.strPrefix = newItem.key_prefix + "[old]";
                }
                else if (!newItem.strPrefix.Contains("[old]"))
                {
                    newItem.strPrefix += "[old]";
                }
            }
        }
        
        if (!string.IsNullOrEmpty(newItem.key_suffix))
        {
            string oldName = newItem.strSuffix;
            newItem.strSuffix = Localization.Translate(newItem.key_suffix);
            if (newItem.strSuffix == "N/A")
            {
                newItem.strSuffix = oldName.Replace(".", string.Empty);
                if (!newItem.strSuffix.Contains("[old]"))
                {
                    newItem.strSuffix += "[old]";
                }
            }
        }
        
        if (newItem.property != null && newItem.property.Count > 0)
        {
            foreach (PropertyClassNew property in newItem.property)
            {
                if (!string.IsNullOrEmpty(property.key_description))
                {
                    string oldName = property.description;
                    property.description = Localization.Translate(property.key_description);
                    if (property.description == "N/A")
                    {
                        property.description = oldName.Replace(".", string.Empty);
                        if (!property.description.Contains("[old]"))
                        {
                            property.description += "[old]";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a live item from save data and returns null when the item should be dropped. It
    /// copies fields, loads assets from Resources by their stored paths, repairs inconsistent
    /// values and normalizes sockets and properties. It then swaps in itemControl's current unique,
    /// set or socket version, re-inserts socket items and checks the serial. dataVersion matters
    /// only for items without a serial.
    /// </summary>
    private ItemClass CreateItemFromData(StoryData.ItemSave item, int dataVersion = 0)
    {
        ItemClass newItem = new ItemClass();
        
        newItem.version = item.version;
        
        newItem.nameID = item.nameID;
        newItem.key_nameID = item.key_nameID;
        
        newItem.strPrefix = item.strPrefix;
        newItem.key_prefix = item.key_prefix;
        
        newItem.armorSlot = item.armorSlot;
        
        newItem.strSuffix = item.strSuffix;
        newItem.key_suffix = item.key_suffix;
        
        newItem.modelBodyPath = item.modelBodyPath;
        // An empty path leaves the asset null instead of calling Resources.Load.
        if (string.IsNullOrEmpty(newItem.modelBodyPath))
        {
            newItem.modelBody = null;
        }
        else
        {
            newItem.modelBody = Resources.Load<GameObject>(newItem.modelBodyPath);
        }
        
        newItem.modelDropPath = item.modelDropPath;
        if (string.IsNullOrEmpty(newItem.modelDropPath))
        {
            newItem.modelDrop = null;
        }
        else
        {
            newItem.modelDrop = Resources.Load<GameObject>(newItem.modelDropPath);
        }
        
        newItem.iconTexturePath = item.iconTexturePath;
        if (string.IsNullOrEmpty(newItem.iconTexturePath))
        {
            newItem.icon = null;
        }
        else
        {
            newItem.icon = Resources.Load<Texture2D>(newItem.iconTexturePath);
        }
        
        newItem.dropSoundPath = item.dropSoundPath;
        if (string.IsNullOrEmpty(newItem.dropSoundPath))
        {
            newItem.sfxDrop = null;
        }
        else
        {
            newItem.sfxDrop = Resources.Load<AudioClip>(newItem.dropSoundPath);
        }
        
        newItem.setDataPath = item.setDataPath;
        if (string.IsNullOrEmpty(newItem.setDataPath))
        {
            newItem.setData = null;
        }
        else
        {
            newItem.setData = Resources.Load<SetItemClass>(newItem.setDataPath);
        }
        
        newItem.setItemID = item.setItemId;
        newItem.iconSize = item.iconSize;
        newItem.invBig = item.invBig;
        newItem.identified = item.identified;
        newItem.maxDurability = item.maxDurability;
        newItem.baseMaxDurability = item.baseMaxDurability;
        newItem.durability = item.durability;
        newItem.qLvl = item.qLvl;
        newItem.type = item.type;
        newItem.weight = item.weight;
        newItem.quality = item.quality;
        newItem.serial = item.serial;
        newItem.reqStrength = item.reqStrength;
        newItem.reqDexterity = item.reqDexterity;
        newItem.reqVitality = item.reqVitality;
        newItem.reqSpirituality = item.reqSpirituality;
        newItem.reqLevel = item.reqLevel;
        newItem.wType = item.wType;
        newItem.twoHand = item.twoHand;
        newItem.attSpeed = item.attSpeed;
        newItem.baseAttSpeed = item.baseAttSpeed;
        newItem.strDamBonus = item.strDamBonus;
        newItem.dexDamBonus = item.dexDamBonus;
        newItem.defense = item.defense;
        newItem.baseDefense = item.baseDefense;
        newItem.damMin = item.damMin;
        newItem.baseDamMin = item.baseDamMin;
        newItem.damMax = item.damMax;
        newItem.baseDamMax = item.baseDamMax;
        newItem.fireDamage = item.damFire;
        newItem.fireDamageMax = item.damFireMax;
        // A max below the min is repaired: the old min becomes the max, and the min is scaled by
        // itemControl.minFactorFire and kept between 1 and the new max. For example, min 20, max
        // 10 and factor 0.5 give 10 to 20. Ice damage is handled the same way below.
        if (newItem.fireDamageMax < newItem.fireDamage)
        {
            newItem.fireDamageMax = newItem.fireDamage;
            newItem.fireDamage = Mathf.Clamp(newItem.fireDamage * itemControl.minFactorFire, 1f, newItem.fireDamage);
        }
        newItem.iceDamage = item.damIce;
        newItem.iceDamageMax = item.damIceMax;
        if (newItem.iceDamageMax < newItem.iceDamage)
        {
            newItem.iceDamageMax = newItem.iceDamage;
            newItem.iceDamage = Mathf.Clamp(newItem.iceDamage * itemControl.minFactorIce, 1f, newItem.iceDamage);
        }
        newItem.poisonDamage = item.damPoison;
        newItem.lightningDamage = item.damLightning;
        newItem.lightningDamageMax = item.damLightningMax;
        newItem.magicDamage = item.damMagic;
        // A non-positive attack rating is replaced by quality level + 10; for example, qLvl 12
        // gives 22.
        if (item.attackRating <= 0f)
        {
            newItem.attackRating = item.qLvl + 10;
        }
        else
        {
            newItem.attackRating = item.attackRating;
        }
        if (item.baseAttackRating <= 0f)
        {
            newItem.baseAttackRating = item.qLvl + 10;
        }
        else
        {
            newItem.baseAttackRating = item.baseAttackRating;
        }
        newItem.blockChance = item.blockChance;
        newItem.baseBlockChance = item.baseBlockChance;
        newItem.blockRate = item.blockRate;
        newItem.baseBlockRate = item.baseBlockRate;
        newItem.attackRange = item.attackRange;
        newItem.potionLifeMax = item.potionLifeMax;
        newItem.basePotionLifeMax = item.basePotionLifeMax;
        newItem.potionLife = item.potionLife;
        newItem.potionLifeReg = item.potionLifeReg;
        newItem.basePotionLifeReg = item.basePotionLifeReg;
        newItem.potionPullSize = item.potionSips;
        newItem.basePotionPullSize = item.basePotionSips;
        newItem.force = item.force;
        newItem.baseForce = item.baseForce;
        newItem.castSpeed = item.castSpeed;
        newItem.baseCastSpeed = item.baseCastSpeed;
        newItem.psiForceBonus = item.psiForceBonus;
        newItem.socketCount = item.socketCount;
        newItem.socketType = item.socketType;
        newItem.gemType = item.gemType;
        newItem.runeType = item.runeType;
        newItem.socketQuality = item.socketQuality;
        newItem.component = item.component;
        // Weapons and relics always end up with an attack-rating add component and an
        // attack-rating proc component; a missing one is added with zero values.
        if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged || newItem.type == eItemType.relic)
        {
            bool hasAttackRatingAdd = false;
            bool hasAttackRatingProc = false;
            for (int i = 0; i < newItem.component.Count; i++)
            {
                if (newItem.component[i].type == eItemCompType.Item_attackRatingAdd)
                {
                    hasAttackRatingAdd = true;
                }
                if (newItem.component[i].type == eItemCompType.Item_attackRatingProc)
                {
                    hasAttackRatingProc = true;
                }
            }
            if (!hasAttackRatingAdd)
            {
                newItem.component.Add(new ItemComponent(eItemCompType.Item_attackRatingAdd, 0, 0));
            }
            if (!hasAttackRatingProc)
            {
                newItem.component.Add(new ItemComponent(eItemCompType.Item_attackRatingProc, 0, 0));
            }
        }
        
        // If a base stat is zero or out of range (attack speed outside 0.2..1, block rate outside
        // 0.1..10, cast speed outside 0.2..1), itemControl regenerates the base stats for the
        // item.
        switch (newItem.type)
        {
            case eItemType.melee:
            case eItemType.ranged:
                if (newItem.baseAttackRating == 0f || newItem.baseDamMin == 0f || newItem.baseDamMax == 0f ||
                    newItem.baseAttSpeed == 0f || newItem.baseAttSpeed < 0.2f || newItem.baseAttSpeed > 1f || newItem.baseMaxDurability == 0f)
                {
                    itemControl.SetBaseItemStats(newItem);
                }
                break;
                
            case eItemType.armor:
            case eItemType.helm:
            case eItemType.gloves:
            case eItemType.boots:
                if (newItem.baseDefense == 0f || newItem.baseMaxDurability == 0f)
                {
                    itemControl.SetBaseItemStats(newItem);
                }
                break;
                
            case eItemType.shield:
                if (newItem.baseDefense == 0 || newItem.baseBlockChance == 0 ||
                    newItem.baseBlockRate == 0f || newItem.baseBlockRate < 0.1f || newItem.baseBlockRate > 10f || newItem.baseMaxDurability == 0f)
                {
                    itemControl.SetBaseItemStats(newItem);
                }
                break;
                
            case eItemType.relic:
                if (newItem.baseAttackRating == 0f || newItem.baseForce == 0f ||
                    newItem.baseCastSpeed < 0.2f || newItem.baseCastSpeed > 1f || newItem.baseCastSpeed == 0f)
                {
                    itemControl.SetBaseItemStats(newItem);
                }
                break;
        }
        
        newItem.property = item.property;
        // propertyFromSocket starts empty, and insertedSocketItem is never left null, because
        // CheckLegalSockets below calls Clear on both.
        newItem.propertyFromSocket = new List<PropertyClassNew>();
        if (item.insertedSocketItem != null)
        {
            newItem.insertedSocketItem = item.insertedSocketItem;
        }
        else
        {
            newItem.insertedSocketItem = new List<InsertedSocketItem>();
        }
        
        itemControl.AddAudioClips(newItem);
        CheckLegalSockets(newItem);
        DeleteDoubleProperties(newItem);
        itemControl.CalculateItemCost(newItem);
        
        // Set and unique items, and socket items, are replaced by itemControl's updated version
        // whenever it returns one.
        if (newItem.quality == eItemQuality.set || newItem.quality == eItemQuality.unique)
        {
            ItemClass uniqueClass = itemControl.UpdateUniqueItem(newItem);
            if (uniqueClass != null)
            {
                newItem = uniqueClass;
            }
        }
        
        if (newItem.type == eItemType.socket)
        {
            ItemClass socketClass = itemControl.UpdateSocketItem(newItem);
            if (socketClass != null)
            {
                newItem = socketClass;
            }
        }
        
        // Socket contents are re-applied from scratch: the list is copied, cleared, and each entry
        // is added again through AddSocketItem. Durability is then restored as a fraction of the
        // resulting maximum, using the saved durabilityFactor when it is positive and otherwise
        // the ratio taken before the re-insert. For example, factor 0.5 with maxDurability 40
        // gives 20.
        if (newItem.insertedSocketItem != null && newItem.insertedSocketItem.Count > 0)
        {
            float durabilityRatio = newItem.durability / newItem.maxDurability;
            List<InsertedSocketItem> list = new List<InsertedSocketItem>(newItem.insertedSocketItem);
            newItem.insertedSocketItem.Clear();
            foreach (InsertedSocketItem insertedItem in list)
            {
                itemControl.AddSocketItem(newItem, insertedItem);
            }
            if (item.durabilityFactor > 0f)
            {
                newItem.durability = Mathf.Min(newItem.maxDurability * item.durabilityFactor, newItem.maxDurability);
            }
            else
            {
                newItem.durability = Mathf.Min(newItem.maxDurability * durabilityRatio, newItem.maxDurability);
            }
        }
        
        // The serial checks read two-digit fields at positions 2, 8 and 14. int.Parse throws if a
        // field is not numeric, and Substring throws if the serial is shorter than 16 characters.
        // A type mismatch drops the item; a quality level or weight mismatch only regenerates the
        // serial, and the later check reads the regenerated serial.
        if (!string.IsNullOrEmpty(newItem.serial))
        {
            bool deleteItem = false;
            if (int.Parse(newItem.serial.Substring(2, 2)) != (int)newItem.type)
            {
                Debug.Log("wrong serial: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + 
                         ", itemType " + int.Parse(newItem.serial.Substring(2, 2)) + 
                         " item.type: " + newItem.type + "(" + (int)newItem.type + ") from serial: " + newItem.serial);
                deleteItem = true;
            }
            if (int.Parse(newItem.serial.Substring(8, 2)) != newItem.qLvl)
            {
                Debug.Log("wrong serial: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + 
                         ", qLvl " + int.Parse(newItem.serial.Substring(8, 2)) + 
                         " for item.qLvl: " + newItem.qLvl + ") from serial: " + newItem.serial);
                newItem.serial = itemControl.GetSerialFromItem(newItem);
            }
            if (int.Parse(newItem.serial.Substring(14, 2)) != (int)newItem.weight)
            {
                Debug.Log("wrong serial: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + 
                         ", weightClass " + int.Parse(newItem.serial.Substring(14, 2)) + 
                         " for item.weight: " + newItem.weight.ToString() + "(" + (int)newItem.weight + ") from serial: " + newItem.serial);
                newItem.serial = itemControl.GetSerialFromItem(newItem);
            }
            if (deleteItem)
            {
                return null;
            }
        }
        else
        {
            // An item without a serial is dropped when dataVersion is above 10767; otherwise it is
            // given a new serial.
            if (dataVersion > 10767)
            {
                Debug.Log("new version no item.serial (delete): " + newItem.nameID + ", type: " + newItem.type + ", serial: " + newItem.serial);
                return null;
            }
            newItem.serial = itemControl.GetSerialFromItem(newItem);
            Debug.Log("old item, create new serial: " + newItem.serial);
        }
        
        return newItem;
    }

    /// <summary>
    /// Applies only to magic and rare items with more than one property. It resets the item's
    /// properties and components, then removes each later property whose first component equals
    /// that of an earlier one, comparing itemComponent for onItem properties and totalComponent for
    /// constant ones. Identified items are then passed through IdentifyItem again.
    /// </summary>
    private void DeleteDoubleProperties(ItemClass newItem)
    {
        if (newItem.quality != eItemQuality.magic && newItem.quality != eItemQuality.rare)
        {
            return;
        }
        if (newItem.property.Count > 1)
        {
            itemControl.ResetItemProperties(newItem);
            newItem.component = itemControl.GetComponents(newItem.type);
            int i = 0;
            do
            {
                // j runs from the end down to i+1, so RemoveAt(j) never shifts an index that is
                // still to be checked. For example, with A, B, C where C duplicates A, i = 0
                // removes C at j = 2 before j reaches 1.
                for (int j = newItem.property.Count - 1; j >= i + 1; j--)
                {
                    if (newItem.property[i].execMode == eExecMode.onItem && newItem.property[i].itemComponent != null && newItem.property[i].itemComponent.Count > 0 && 
                        newItem.property[j].itemComponent != null && newItem.property[j].itemComponent.Count > 0 && newItem.property[i].itemComponent[0] == newItem.property[j].itemComponent[0])
                    {
                        Debug.Log("DeleteDoubleProperties: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + ", double: " + newItem.property[j].itemComponent[0].ToString());
                        newItem.property.RemoveAt(j);
                    }
                    if (newItem.property[i].execMode == eExecMode.constant && newItem.property[i].totalComponent != null && newItem.property[i].totalComponent.Count > 0 && 
                        newItem.property[j].totalComponent != null && newItem.property[j].totalComponent.Count > 0 && newItem.property[i].totalComponent[0] == newItem.property[j].totalComponent[0])
                    {
                        Debug.Log("DeleteDoubleProperties: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + ", double: " + newItem.property[j].totalComponent[0].ToString());
                        newItem.property.RemoveAt(j);
                    }
                }
                i++;
            }
            while (i < newItem.property.Count - 1);
            if (newItem.identified)
            {
                itemControl.IdentifyItem(newItem, true);
            }
        }
    }

    /// <summary>
    /// Caps sockets first by quality (unique and set 0, rare 1, magic 4, low, normal and high 6)
    /// and then by type. Weapons, armor and shields allow 6 if large and 4 if small, helms and
    /// relics allow at most 4, and gloves, boots, rings, amulets, potions and the other listed
    /// types allow 0. An item over its cap loses all sockets and their contents, not just the
    /// excess; for example, a rare sword with 2 sockets ends with none.
    /// </summary>
    private void CheckLegalSockets(ItemClass newItem)
    {
        int maxSockets = 0;
        switch (newItem.quality)
        {
            case eItemQuality.unique:
                maxSockets = 0;
                break;
            case eItemQuality.set:
                maxSockets = 0;
                break;
            case eItemQuality.rare:
                maxSockets = 1;
                break;
            case eItemQuality.magic:
                maxSockets = 4;
                break;
            case eItemQuality.highQ:
            case eItemQuality.normalQ:
            case eItemQuality.lowQ:
                maxSockets = 6;
                break;
        }
        switch (newItem.type)
        {
            case eItemType.melee:
            case eItemType.ranged:
            case eItemType.armor:
            case eItemType.shield:
                maxSockets = Mathf.Min(maxSockets, 6);
                if (!newItem.invBig && maxSockets > 4)
                {
                    maxSockets = 4;
                }
                break;
            case eItemType.helm:
            case eItemType.relic:
                maxSockets = Mathf.Min(maxSockets, 4);
                break;
            case eItemType.gloves:
            case eItemType.boots:
            case eItemType.potion:
            case eItemType.amulet:
            case eItemType.ring:
            case eItemType.socket:
            case eItemType.gold:
            case eItemType.quest:
                maxSockets = 0;
                break;
        }
        if (newItem.socketCount > maxSockets)
        {
            newItem.socketCount = 0;
            newItem.propertyFromSocket.Clear();
            newItem.insertedSocketItem.Clear();
        }
    }

    /// <summary>
    /// Logs a socketed item's first socket property value next to its damage proc component and
    /// damage range. It assumes propertyFromSocket has at least one entry whenever socketCount is
    /// positive.
    /// </summary>
    private void PrintItemStats(string header, ItemClass item)
    {
        if (item.socketCount > 0)
        {
            string text = header + "\n";
            Debug.Log(text + item.nameID + ": prop/comp: " + item.propertyFromSocket[0].value + "/" + 
                     itemControl.GetComp(item.component, eItemCompType.Item_damProc) + ", Damage: " + item.damMin + " to " + item.damMax);
        }
    }

    /// <summary>
    /// Turns a live item into save data for slot i, working on a copy from ItemClass.CopyForSave.
    /// When socket properties are present, the copy's item and socket properties are reset and its
    /// stats recomputed before the fields are written.
    /// </summary>
    private StoryData.ItemSave CreateDataFromItem(ItemClass itemToSave, int i)
    {
        ItemClass itemClass = ItemClass.CopyForSave(itemToSave);
        if (itemToSave.propertyFromSocket.Count > 0)
        {
            itemControl.ResetItemProperties(itemClass);
            itemControl.ResetSocketProperties(itemClass);
            itemControl.UpdateItemStats(itemClass);
        }
        // durabilityFactor is taken from the original item, not the copy. CreateItemFromData uses
        // it to restore durability after it re-inserts socket items.
        return new StoryData.ItemSave
        {
            itemIndex = i,
            version = itemClass.version,
            serial = itemClass.serial,
            nameID = itemClass.nameID,
            key_nameID = itemClass.key_nameID,
            strPrefix = itemClass.strPrefix,
            key_prefix = itemClass.key_prefix,
            strSuffix = itemClass.strSuffix,
            key_suffix = itemClass.key_suffix,
            armorSlot = itemClass.armorSlot,
            modelBodyPath = itemClass.modelBodyPath,
            modelDropPath = itemClass.modelDropPath,
            iconTexturePath = itemClass.iconTexturePath,
            dropSoundPath = itemClass.dropSoundPath,
            iconSize = itemClass.iconSize,
            invBig = itemClass.invBig,
            identified = itemClass.identified,
            maxDurability = itemClass.maxDurability,
            baseMaxDurability = itemClass.baseMaxDurability,
            durabilityFactor = itemToSave.durability / itemToSave.maxDurability,
            durability = itemClass.durability,
            qLvl = itemClass.qLvl,
            type = itemClass.type,
            weight = itemClass.weight,
            quality = itemClass.quality,
            reqStrength = itemClass.reqStrength,
            reqDexterity = itemClass.reqDexterity,
            reqVitality = itemClass.reqVitality,
            reqSpirituality = itemClass.reqSpirituality,
            reqLevel = itemClass.reqLevel,
            wType = itemClass.wType,
            twoHand = itemClass.twoHand,
            attSpeed = itemClass.attSpeed,
            baseAttSpeed = itemClass.baseAttSpeed,
            strDamBonus = itemClass.strDamBonus,
            dexDamBonus = itemClass.dexDamBonus,
            defense = itemClass.defense,
            baseDefense = itemClass.baseDefense,
            blockChance = itemClass.blockChance,
            baseBlockChance = itemClass.baseBlockChance,
            blockRate = itemClass.blockRate,
            baseBlockRate = itemClass.baseBlockRate,
            damMin = itemClass.damMin,
            baseDamMin = itemClass.baseDamMin,
            damMax = itemClass.damMax,
            baseDamMax = itemClass.baseDamMax,
            damFire = itemClass.fireDamage,
            damFireMax = itemClass.fireDamageMax,
            damIce = itemClass.iceDamage,
            damIceMax = itemClass.iceDamageMax,
            damPoison = itemClass.poisonDamage,
            damLightning = itemClass.lightningDamage,
            damLightningMax = itemClass.lightningDamageMax,
            damMagic = itemClass.magicDamage,
            attackRating = itemClass.attackRating,
            baseAttackRating = itemClass.baseAttackRating,
            attackRange = itemClass.attackRange,
            potionLifeMax = itemClass.potionLifeMax,
            basePotionLifeMax = itemClass.basePotionLifeMax,
            potionLife = itemClass.potionLife,
            potionLifeReg = itemClass.potionLifeReg,
            basePotionLifeReg = itemClass.basePotionLifeReg,
            potionSips = itemClass.potionPullSize,
            basePotionSips = itemClass.basePotionPullSize,
            force = itemClass.force,
            baseForce = itemClass.baseForce,
            castSpeed = itemClass.castSpeed,
            baseCastSpeed = itemClass.baseCastSpeed,
            psiForceBonus = itemClass.psiForceBonus,
            socketCount = itemClass.socketCount,
            socketType = itemClass.socketType,
            gemType = itemClass.gemType,
            runeType = itemClass.runeType,
            socketQuality = itemClass.socketQuality,
            component = itemClass.component,
            property = itemClass.property,
            insertedSocketItem = itemClass.insertedSocketItem,
            setDataPath = itemClass.setDataPath,
            setItemId = itemClass.setItemID
        };
    }

    /// <summary>
    /// Runs once, before the class is first used, and caches the enum names whose counts size the
    /// per-channel and per-tab arrays.
    /// </summary>
    static GUI_GameSettings()
    {
        eAudioMixerTypeNames = Enum.GetNames(typeof(eAudioMixerType));
        eOptionsMenuNames = Enum.GetNames(typeof(eOptionsMenu));
    }

    /// <summary>
    /// Holds translated labels. The field initializers call Localization.Translate when the object
    /// is created, and Initialize fills the three arrays.
    /// </summary>
    private class Key
    {
        public string[] optionsMenuNames;
        public string[] audioMixerType;
        public string[] graphicsQualityName;
        public string minimap = Localization.Translate("options.game.minimap");
        public string zoom = Localization.Translate("options.game.zoom");
        public string autofight = Localization.Translate("options.game.autofight");
        public string autofightStyle = Localization.Translate("options.game.autofightStyle");
        public string autoheal = Localization.Translate("options.game.autoheal");
        public string belowLife = Localization.Translate("options.game.belowLife");
        public string autoOpen = Localization.Translate("options.game.autoOpen");
        public string chests = Localization.Translate("options.game.chests");
        public string shrines = Localization.Translate("options.game.shrines");
        public string show = Localization.Translate("options.game.show");
        public string damage = Localization.Translate("options.game.damage");
        public string outline = Localization.Translate("options.game.outline");
        public string autoStats = Localization.Translate("options.game.autoStats");
        public string showTutorial = Localization.Translate("options.game.showTutorial");
        public string fpsDisplay = Localization.Translate("options.video.fpsDisplay");
        public string restartToApply = Localization.Translate("options.video.restartToApply");
        public string graphicsQuality = Localization.Translate("options.video.graphicsQuality");
        public string shadows = Localization.Translate("options.video.shadows");
        public string hqLighting = Localization.Translate("options.video.hqLighting");
        public string showLoot = Localization.Translate("options.video.showLoot");
        public string weatherFX = Localization.Translate("options.video.weatherFX");
        public string showFog = Localization.Translate("options.video.showFog");
        public string showFPS = Localization.Translate("options.video.showFPS");
        public string autoSignInGoogle = Localization.Translate("options.autoSignInGoogle.text");
    }
}
