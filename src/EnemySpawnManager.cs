/*
 * Builds a level when the gameplay scene starts. It loads the LevelSpawnDef asset for
 * Constants.Selected_Level and spawns one enemy per position entry, applying that entry's damage,
 * health and drop settings. It then moves the player to the level's start pose. It first triggers
 * the MoPub preload and logs a mission-start event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EnemySpawnManager : MonoBehaviour {
    public GameObject[] enemyPrefabs;
    public HudScript HUDscript;



    private LevelSpawnDef def;

    IEnumerator Start()
    {
        AdManager.RequestMopub();
        GAManager.LogDesignEvent("Mission" + Constants.Selected_Level + ":Start");
        // Path is LevelDetails/Lvl plus the level number, for example level 3 loads
        // LevelDetails/Lvl3 from Resources; a missing asset leaves def null and the next line
        // throws.
        def = Resources.Load("LevelDetails/Lvl" + Constants.Selected_Level, typeof(LevelSpawnDef)) as LevelSpawnDef;
        
        HUDscript.setMissionDetailText(def.levelDescription);
        for (int i = 0; i < def.positions.Length; i++)
        {
            // prefabID indexes enemyPrefabs, so it must lie within the array assigned in the
            // inspector.
            GameObject enemy = GameObject.Instantiate(enemyPrefabs[def.positions[i].prefabID]) as GameObject; 
            enemy.transform.position = def.positions[i].transform.position;
            enemy.transform.rotation = def.positions[i].transform.rotation;
            enemy.GetComponent<AttackAnimationEventReciever>().weapon.hitDamage = def.positions[i].damage;
            HealthController healthCon = enemy.GetComponent<HealthController>();
            healthCon.health = def.positions[i].health;
            healthCon.dropType = def.positions[i].dropType;
            healthCon.dropValue = def.positions[i].dropValue;

            // Only STANDINGANGRY positions change the animator; other types keep its default
            // IsAngry value.
            if (def.positions[i].type == LevelPositionData.PositionType.STANDINGANGRY)
            {
                enemy.GetComponent<Animator>().SetBool("IsAngry", true);
            }
        }

        GameObject player = GameObject.FindGameObjectWithTag(Constants.TANK3D_TAG_PLAYER);
        player.transform.position = def.playerPosition.position;
        player.transform.rotation = def.playerPosition.rotation;
        // The NavMeshAgent is switched on only after one fixed update has passed following the
        // move.
        yield return new WaitForFixedUpdate();
        player.GetComponent<NavMeshAgent>().enabled = true; 
    }
}
