/*
 * Runs timed arcade events that change combat stats for the player and enemies, and animates the
 * event icon. Initialize must run first: it caches the materials, fills damageScale with 1 and
 * sets isActive, without which StartEvent logs an error and returns. StartEvent picks the icon
 * cell, starts the slide-in and calls ApplyEventStats to push modifiers to the player and every
 * enemy in spawnControl.enemies[0]. Update then counts down lifeTime, steps the icon through its
 * stages and calls StopEvent on expiry, which restores damageScale to 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One event instance: startTime is fixed from Time.time when it is built, and lifeTime starts
/// equal to duration and is recomputed each frame by EventControl.Update as the seconds remaining.
/// </summary>
public class ActionEvent
{
    public eActionEventType type;
    public float startTime;
    public float duration;
    public float lifeTime;
    /// <summary>
    /// Multiplier on every stat change made in ApplyEventStats; 1 gives the base amounts.
    /// </summary>
    public float scale;

    public ActionEvent(eActionEventType newType, float newDuration = 10.0f, float newScale = 1.0f)
    {
        type = newType;
        startTime = Time.time;
        duration = newDuration;
        lifeTime = newDuration;
        scale = newScale;
    }
}

public class EventControl : MonoBehaviour
{
    public bool isActive = false;
    public ActionEvent activeEvent;
    /// <summary>
    /// Length in seconds of every event started through StartEvent.
    /// </summary>
    public float defaultDuration;

    public Player_Control playerControl;
    public Spawn_Control spawnControl;

    public GameObject goEvent;
    public GameObject meshIcon;
    public GameObject meshLifeBar;

    /// <summary>
    /// Each Vector4 packs a local position in xyz and a uniform scale in w: hide is where the icon
    /// is put on start and stop, present is its first stop, show is where it sits while the event
    /// runs.
    /// </summary>
    public Vector4 posHideIcon;
    public Vector4 posPresentIcon;
    public Vector4 posShowIcon;
    Material matIcon;
    Material matLifeBar;
    /// <summary>
    /// Copy of activeEvent.type that Initialize, StartEvent and StopEvent each set whenever they
    /// change the type.
    /// </summary>
    public eActionEventType activeEventType;

    /// <summary>
    /// Animation state for Update: target position and scale, the time the current stage began, and
    /// the current stage.
    /// </summary>
    Vector3 movePos;
    Vector3 moveSize;
    float moveTime;
    eEventStage eventStage;
    /// <summary>
    /// Damage multiplier per eDamageType, indexed by the enum's int value; 1 normally, 2 for the
    /// type an event boosts.
    /// </summary>
    public float[] damageScale;

    /// <summary>
    /// Reading Renderer.material gives each renderer its own material instance, so the texture
    /// offsets changed later do not affect other renderers sharing the asset.
    /// </summary>
    public void Initialize()
    {
        isActive = true;
        matIcon = meshIcon.GetComponent<Renderer>().material;
        matLifeBar = meshLifeBar.GetComponent<Renderer>().material;
        // A y offset of 1.0 shows a full life bar; Update raises it toward 1.5 as the event runs
        // out.
        matLifeBar.mainTextureOffset = new Vector2(0.5f, 1.0f);
        activeEvent = new ActionEvent(eActionEventType.none);
        activeEventType = activeEvent.type;
        spawnControl = InstanceFinder.Find<Spawn_Control>();
        damageScale = new float[System.Enum.GetNames(typeof(eDamageType)).Length];
        for (int i = 0; i < damageScale.Length; i++)
        {
            damageScale[i] = 1.0f;
        }
    }

    void Update()
    {
        if (isActive && activeEvent.type != eActionEventType.none)
        {
            // Seconds remaining, e.g. duration 10 with 4 s elapsed gives 6. Expiry is only checked
            // in the show stage, so on a short event this can go negative while the icon is still
            // moving in.
            activeEvent.lifeTime = activeEvent.duration - (Time.time - activeEvent.startTime);
            // The bar's y offset runs from 1.0 at start to 1.5 at expiry; halfway through a 10 s
            // event it is 1.0 + 5 / 10 / 2 = 1.25.
            matLifeBar.mainTextureOffset = new Vector2(0.5f, 1.0f + (Time.time - activeEvent.startTime) / activeEvent.duration / 2.0f);

            switch (eventStage)
            {
                case eEventStage.moveToPresent:
                    // Lerps from the current position with t reaching 1 at 0.5 s, so the icon
                    // eases in and lands exactly on movePos in the frame the stage ends.
                    goEvent.transform.localPosition = Vector3.Lerp(goEvent.transform.localPosition, movePos, (Time.time - moveTime) * 2.0f);
                    if (Time.time - moveTime >= 0.5f)
                    {
                        eventStage = eEventStage.present;
                        moveTime = Time.time;
                    }
                    break;

                case eEventStage.present:
                    // Holds at the present position for one second, then aims position and scale
                    // at the show values.
                    if (Time.time - moveTime >= 1.0f)
                    {
                        eventStage = eEventStage.moveToShow;
                        movePos = new Vector3(posShowIcon.x, posShowIcon.y, posShowIcon.z);
                        moveSize = new Vector3(posShowIcon.w, posShowIcon.w, posShowIcon.w);
                        moveTime = Time.time;
                    }
                    break;

                case eEventStage.moveToShow:
                    // Position and scale lerp with t reaching 1 after one second, so both land
                    // exactly on the show values when the stage ends.
                    goEvent.transform.localPosition = Vector3.Lerp(goEvent.transform.localPosition, movePos, Time.time - moveTime);
                    goEvent.transform.localScale = Vector3.Lerp(goEvent.transform.localScale, moveSize, Time.time - moveTime);
                    if (Time.time - moveTime >= 1.0f)
                    {
                        eventStage = eEventStage.show;
                        // Points movePos back at the present position; the show stage itself does
                        // not move the icon.
                        movePos = new Vector3(posPresentIcon.x, posPresentIcon.y, posPresentIcon.z);
                    }
                    break;

                case eEventStage.show:
                    // The only place expiry ends an event.
                    if (activeEvent.lifeTime <= 0.0f)
                    {
                        StopEvent();
                    }
                    break;
            }
        } // if isActive && type!= none
    }

    /// <summary>
    /// Starts an event of the given type, replacing the running one, with defaultDuration and the
    /// given scale, then applies its stats to everyone.
    /// </summary>
    public void StartEvent(eActionEventType type, float scale = 1.0f)
    {
        if (!isActive)
        {
            Debug.LogError("Event-Control is not active!");
            return;
        }

        if (type == eActionEventType.none)
        {
            // none asks for a random type: the int overload of Random.Range excludes its upper
            // bound, so values run from 0 to count minus 2 and the last declared member is never
            // picked.
            type = (eActionEventType)Random.Range(0, System.Enum.GetNames(typeof(eActionEventType)).Length - 1);
        }

        matLifeBar.mainTextureOffset = new Vector2(0.5f, 1.0f); // reset text offset
        // Icons sit in an 8 by 8 atlas of 0.125 cells, with rows counted from the top; type 10
        // gives x = 2 * 0.125 = 0.25 and y = (7 - 1) * 0.125 = 0.75.
        float x1 = (int)type % 8 * 0.125f;
        float y1 = (7 - (int)type / 8) * 0.125f;
        matIcon.mainTextureOffset = new Vector2(x1, y1);

        // Puts the icon back at the hide position and scale, so each slide-in starts from the same
        // place.
        goEvent.transform.localPosition = new Vector3(posHideIcon.x, posHideIcon.y, posHideIcon.z);
        goEvent.transform.localScale = new Vector3(posHideIcon.w, posHideIcon.w, posHideIcon.w);
        eventStage = eEventStage.moveToPresent;
        movePos = new Vector3(posPresentIcon.x, posPresentIcon.y, posPresentIcon.z);
        moveTime = Time.time;

        // lifeTime equals duration here, so ApplyEventStats gives the modifiers the full event
        // length.
        activeEvent = new ActionEvent(type, defaultDuration, scale);
        activeEventType = activeEvent.type;
        ApplyEventStats();
    }

    /// <summary>
    /// Hides the icon and clears the type, which stops Update's work. Modifiers pushed by
    /// ApplyEventStats are not removed here; they were given the event's remaining time as their
    /// duration.
    /// </summary>
    public void StopEvent()
    {
        goEvent.transform.localPosition = new Vector3(posHideIcon.x, posHideIcon.y, posHideIcon.z);
        activeEvent.type = eActionEventType.none;
        activeEventType = activeEvent.type;

        for (int i = 0; i < damageScale.Length; i++)
        {
            damageScale[i] = 1.0f;
        }
    }

    /// <summary>
    /// With no argument, applies the active event to damageScale, the player and every enemy in
    /// spawnControl.enemies[0]; with an enemy, adds only that enemy's modifier, e.g. for one that
    /// appears mid-event. Durations use lifeTime, so effects end with the event. Types without a
    /// case change nothing.
    /// </summary>
    public void ApplyEventStats(Enemy_Control singleEnemy = null)
    {
        if (!isActive || activeEvent.type == eActionEventType.none)
        {
            return;
        }

        // A dead enemy gets no modifier.
        if (singleEnemy != null && !singleEnemy.AI.isAlive)
        {
            return;
        }

        switch (activeEvent.type)
        {
            // Fire doubles fire damage, lowers the player's fire resistance by 200 * scale and
            // adds 0.5 * scale to each enemy's resistFire mod; with scale 1.5 that is -300 and
            // 0.75. Ice and lightning below follow the same pattern.
            case eActionEventType.damFire:
                if (singleEnemy == null)
                {
                    damageScale[(int)eDamageType.fire] = 2.0f;
                    playerControl.AddComponentOverTime(eCompType.resistFire, -200.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.resistFire, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.resistFire, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            case eActionEventType.damIce:
                if (singleEnemy == null)
                {
                    damageScale[(int)eDamageType.ice] = 2.0f;
                    playerControl.AddComponentOverTime(eCompType.resistIce, -200.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.resistIce, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.resistIce, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            case eActionEventType.damLightning:
                if (singleEnemy == null)
                {
                    damageScale[(int)eDamageType.lightning] = 2.0f;
                    playerControl.AddComponentOverTime(eCompType.resistLightning, -200.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.resistLightning, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.resistLightning, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            // Poison lowers the player's poisonCure component rather than a resistance.
            case eActionEventType.damPoison:
                if (singleEnemy == null)
                {
                    damageScale[(int)eDamageType.poison] = 2.0f;
                    playerControl.AddComponentOverTime(eCompType.poisonCure, -200.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.resistPoison, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.resistPoison, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            // Doubles physical damage and cuts player defense by 100 * scale, while enemies get a
            // defense mod of 0.5 * scale.
            case eActionEventType.damDouble:
                if (singleEnemy == null)
                {
                    damageScale[(int)eDamageType.physic] = 2.0f;
                    playerControl.AddComponentOverTime(eCompType.defense, -100.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.defense, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.defense, 0.50f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            // Leaves damageScale alone; the player gets +100 * scale crit chance and enemies +10 *
            // scale.
            case eActionEventType.allCrit:
                if (singleEnemy == null)
                {
                    playerControl.AddComponentOverTime(eCompType.critChTotal, 100.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.chanceToCrit, 10.0f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.chanceToCrit, 10.0f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            // Player lifeProc changes by -50 * scale and the enemy lifePercent mod is 0.5 * scale;
            // doubleLife below uses +100 and 2.0 instead.
            case eActionEventType.halfLife:
                if (singleEnemy == null)
                {
                    playerControl.AddComponentOverTime(eCompType.lifeProc, -50.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.lifePercent, 0.5f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.lifePercent, 0.5f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;

            case eActionEventType.doubleLife:
                if (singleEnemy == null)
                {
                    playerControl.AddComponentOverTime(eCompType.lifeProc, 100.0f * activeEvent.scale, activeEvent.lifeTime);
                    if (spawnControl.enemies[0].Count > 0)
                    {
                        foreach (Enemy_Control enemy in spawnControl.enemies[0])
                        {
                            enemy.AddModOverTime(eEnemyMod.lifePercent, 2.0f * activeEvent.scale, activeEvent.lifeTime);
                        }
                    }
                }
                else
                {
                    singleEnemy.AddModOverTime(eEnemyMod.lifePercent, 2.0f * activeEvent.scale, activeEvent.lifeTime);
                }
                break;
        }
    }


}
