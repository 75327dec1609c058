/*
 * Shows a target frame for the enemy passed to InitEnemyInfo. The frame has three scene objects
 * for background, life bar and border, whose materials follow the enemy's quality, plus icons for
 * three damage-over-time states and for resistances, and IMGUI labels for name and level.
 * InitEnemyInfo hides everything for a null enemy or while all enemies sleep; otherwise it stores
 * the enemy and refreshes materials and icons. Update then rescales the life bar when the enemy or
 * its life changes, using lastEnemy and oldLife as the change markers both methods compare
 * against. Update and OnGUI do nothing while all enemies sleep or guiInfo[4] or guiInfo[6] is on.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class GUI_target : MonoBehaviour
{
    //objects
    public Material[] matEnemyInfoBg;
    public Material[] matEnemyInfoLife;
    public Material[] matEnemyInfoFrame;
    public GameObject goEnemyInfoBg;
    public GameObject goEnemyInfoLife;
    public GameObject goEnemyInfoFrame;
    public GameObject[] goDoT;
    public GameObject[] goRes;
    public Material[] matResWeak;
    public Material[] matResSmall;
    public Material[] matResBig;
    public GUISkin guiSkinIblis;
    Rect rectEnemyInfoName, rectEnemyInfoLvl;
    /// <summary>
    /// Given in cell units; InitGUI turns them into screen rectangles.
    /// </summary>
    public Rect posEnemyInfoName, posEnemyInfoLvl;
    public float fontSizeName, fontSizeLvl;
    Color colorName, colorLvl;
    float boxSide;

    //script
    Enemy_Control enemy, lastEnemy;
    /// <summary>
    /// Life value last applied to the bar.
    /// </summary>
    float oldLife;
    Game_Control gameControl;
    public Player_Control playerControl;

    void Start()
    {
        // InitGUI does not use gameControl, so it can run before the lookup.
        InitGUI();

        gameControl = InstanceFinder.Find<Game_Control>();
        goEnemyInfoBg.SetActive(false);
        goEnemyInfoLife.SetActive(false);
        goEnemyInfoFrame.SetActive(false);
        foreach (var item in goDoT) {
            item.SetActive(false);
        }
        foreach (var item in goRes) {
            item.SetActive(false);
        }
        enemy = null;
        lastEnemy = null;

        colorName = Color.white;
        colorLvl = Color.white;
    }

    void InitGUI()//update window scale and position based on screen resolution
    {
        // Integer division: a height of 1080 gives 135, and 1001 gives 125.
        boxSide = Screen.height/8;

        // Centred horizontally; e.g. width 4, yMin 0.2, boxSide 135 and screen width 1920 give x =
        // 960 - 270 = 690, y = 27 and width 540.
        rectEnemyInfoName = new Rect(Screen.width/2-posEnemyInfoName.width*boxSide/2, posEnemyInfoName.yMin*boxSide, posEnemyInfoName.width*boxSide, posEnemyInfoName.height*boxSide);
        rectEnemyInfoLvl = new Rect(Screen.width/2-posEnemyInfoLvl.width*boxSide/2, posEnemyInfoLvl.yMin*boxSide, posEnemyInfoLvl.width*boxSide, posEnemyInfoLvl.height*boxSide);
    }

    public void InitEnemyInfo(Enemy_Control newEnemy)
    {
        if(newEnemy == null || gameControl.allEnemiesSleep)//hide
        {
            goEnemyInfoBg.SetActive(false);
            goEnemyInfoLife.SetActive(false);
            goEnemyInfoFrame.SetActive(false);
            foreach (var item in goDoT) {
                item.SetActive(false);
            }
            foreach (var item in goRes) {
                item.SetActive(false);
            }
            enemy = null;
            lastEnemy = null;
        }
        else if(newEnemy != lastEnemy || newEnemy.life != oldLife)//init or update from enemy
        {
            // This branch runs when the enemy differs from lastEnemy or its life from oldLife.
            // Only Update sets those markers, so a repeated call before the next Update refreshes
            // again; all icons are hidden first so none from the previous enemy remain.
            gameControl.InitTutorialHint(3);
            goEnemyInfoBg.SetActive(true);
            goEnemyInfoLife.SetActive(true);
            goEnemyInfoFrame.SetActive(true);
            enemy = newEnemy;
            goEnemyInfoBg.transform.GetComponent<Renderer>().material = matEnemyInfoBg[(int)enemy.quality];
            goEnemyInfoLife.transform.GetComponent<Renderer>().material = matEnemyInfoLife[(int)enemy.quality];
            goEnemyInfoFrame.transform.GetComponent<Renderer>().material = matEnemyInfoFrame[(int)enemy.quality];
            foreach (var item in goDoT) {
                item.SetActive(false);
            }
            foreach (var item in goRes) {
                item.SetActive(false);
            }
            UpdateDoT();
            UpdateRes();
        }
    }

    void Update()
    {
        if(gameControl.allEnemiesSleep || gameControl.guiInfo[4].on || gameControl.guiInfo[6].on)
            return;
        
        if(enemy != null)
        {
            // Refreshing only on a change keeps the scale and the DoT icons untouched while
            // nothing changes.
            if(enemy != lastEnemy || enemy.life != oldLife)//update from enemy
            {
                UpdateDoT();
                lastEnemy = enemy;
                oldLife = enemy.life;
                // The bar scales along x by life over lifeMax, e.g. 30/120 = 0.25.
                goEnemyInfoLife.transform.localScale = new Vector3(enemy.life/enemy.lifeMax, 1, 1);
            }
        }
    }

    void UpdateDoT(){
            // Maps dotActive entries 2, 5 and 3 to icons 0, 1 and 2.
            if(enemy.dotActive[2])
            {
                goDoT[0].SetActive(true);
            }
            else
            {
                goDoT[0].SetActive(false);
            }
            if(enemy.dotActive[5])
            {
                goDoT[1].SetActive(true);
            }
            else
            {
                goDoT[1].SetActive(false);
            }
            if(enemy.dotActive[3])
            {
                goDoT[2].SetActive(true);
            }
            else
            {
                goDoT[2].SetActive(false);
            }
    }

    void UpdateRes(){
        int i = 0;
        // Icons fill goRes in order for each non-zero resistance and stop when every slot is used.
        // Values below 0.99 get the player's pierce added, e.g. 0.3 + 0.1 = 0.4 gives the small
        // material. Values of 0.99 and above skip the pierce and get the big one, and results at
        // or below 0 keep the weak one.
        for (int res = 0; res < enemy.resistance.Length; res++) {
            if(enemy.resistance[res] != 0){
                float resVal = enemy.resistance[res];
                if(resVal < 0.99f)
                {
                    resVal += playerControl.pierceEnemyRes[res];//correct enemy res with player pierce
                }

                Material mat = matResWeak[res];
                goRes[i].SetActive(true);
                if(resVal > 0)
                {
                    if(resVal >= 0.99f)//immunity
                    {
                        mat = matResBig[res];
                    }
                    else//resistance
                    {
                        mat = matResSmall[res];
                    }
                }
                goRes[i].GetComponent<Renderer>().material = mat;
                i++;
                if(i == goRes.Length)
                    break;
            }
        }
    }

    void OnGUI()
    {
        // Only repaint events draw, so layout events do not run the translation step below.
        if(Event.current.type != EventType.Repaint || gameControl.allEnemiesSleep || gameControl.guiInfo[4].on || gameControl.guiInfo[6].on)
            return;        
        
        if(enemy != null)
        {
            //gui style customization

            GUI.skin = guiSkinIblis;

            GUI.depth = 10;
            

            GUI.skin.customStyles[7].fontSize = (int)(boxSide*fontSizeName);
            GUI.color = colorName;

            // The enemy's stored name is replaced by its translation; a name containing a
            // character in the range tested below counts as already translated.
            if(!IsChinese(enemy.nameID))
            {
                enemy.nameID = Localization.Translate("enemy.name."+enemy.nameID);
            }

            
            GUI.Label(rectEnemyInfoName, enemy.nameID, "bold_center");

            GUI.skin.customStyles[7].fontSize = (int)(boxSide*fontSizeLvl);

            GUI.color = colorLvl;

            GUI.Label(rectEnemyInfoLvl, enemy.lvl.ToString(), "bold_center");

        }
    }

    private bool IsChinese(string str) //Check if Chinese.
    {
        // Matches any character from U+4E00 to U+9FBB.
        return Regex.IsMatch(str, @"[\u4e00-\u9fbb]");
    }
}
