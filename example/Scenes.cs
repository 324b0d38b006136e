/*
 * Register maps each scene name to a builder, which Engine.Frame calls once a level load has
 * destroyed every object not kept. Each builder creates the objects, adds scripts and sets the
 * fields those scripts read, then calls Wire. Wire fills every public GameObject or component
 * field still null and recurses into the components it creates, so anything set by hand must be
 * set before Wire runs. Enemies come from Engine.Prefab, so they stay out of the scene and run no
 * scripts themselves.
 */
using System;
using System.Reflection;
using UnityEngine;

// Builds the game's two scenes, standing in for the scene files, which are not part of this source:
// every object the scripts look up or are wired to, blank (no art). The tests build theirs here too.
public static class Scenes
{
    public static void Register()
    {
        Engine.Scenes["Menu"] = BuildMenu;
        Engine.Scenes["office environment"] = BuildMission;
    }

    static void BuildMenu()
    {
        new GameObject("UpsightManager") { tag = "UpsightManager" }.AddComponent<UpsightAdmanager>();
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();

        menu.player = new GameObject("Player");
        Controller3DExample1 walker = menu.player.AddComponent<Controller3DExample1>();
        // togglePosition slides the player between these two points over one second.
        walker.outside = new Vector3(0, 0, 0);
        walker.inside = new Vector3(0, 0, 5);
        menu.playerAnim = menu.player.AddComponent<Animator>();
        Child("DoorTrigger", menu.player).AddComponent<EnterExitDoor>();

        menu.StorePrefab = new GameObject("Store");
        NewStoreScript store = menu.StorePrefab.AddComponent<NewStoreScript>();
        // Four items, Item1 to Item4, matching NewStoreScript's item numbers 1 to 4.
        store.items = Texts("Item", 4);
        Wire(store);
        menu.StoreScreen = new GameObject("StoreScreen");
        menu.StoreScreen.transform.rotation = Quaternion.Euler(0, 0, -180);
        Child("StoreScroll", menu.StoreScreen).AddComponent<tk2dUIScrollableArea>();

        menu.levels = new GameObject("Levels").AddComponent<LevelButtonsInitializer>();
        menu.levels.mainMenu = menu;
        // Eighteen buttons, Level1 to Level18; button i shows level i + 1.
        menu.levels.levelButtons = Texts("Level", 18);

        menu.IAPScreen = Panel("IAPScreen");
        InAppScreen packs = menu.IAPScreen.gameObject.AddComponent<InAppScreen>();
        Wire(packs);
        // Wire leaves both pack objects active, so cash packs are hidden here and the panel opens
        // on coin packs until onGetCash swaps them.
        packs.cashPacks.SetActive(false);
        // Wired last, so the fields set above are kept and only the remaining ones get blank
        // objects.
        Wire(menu);
    }

    static void BuildMission()
    {
        GameObject player = new GameObject("Player") { tag = Constants.TANK3D_TAG_PLAYER };
        player.AddComponent<HealthController>().TotalHealth = 100;
        player.AddComponent<NavMeshAgent>().enabled = false;

        HudScript hud = new GameObject("HUD").AddComponent<HudScript>();
        hud.player = player.AddComponent<PlayerScript>();
        hud.spawnManager = new GameObject("EnemySpawnManager").AddComponent<EnemySpawnManager>();
        hud.spawnManager.HUDscript = hud;
        // These templates are outside the scene; only copies made from them would be found or run.
        hud.spawnManager.enemyPrefabs = new[] { Enemy("Guard"), Enemy("Thug") };
        for (int i = 0; i < 2; i++)
            new GameObject("CashBonus") { tag = "CashBonus" }.AddComponent<Bonus>().value = 50;

        Wire(hud);
        // Wire creates these objects active, so they are hidden here and the mission starts with
        // no effect, pause or result panel showing.
        hud.cameraEffect.SetActive(false);
        hud.pausePanel.SetActive(false);
        hud.levelFailComplete.SetActive(false);
    }

    static GameObject Enemy(string name)
    {
        GameObject enemy = Engine.Prefab(name);
        enemy.tag = Constants.TANK3D_TAG_ENEMY;
        // The receiver points at the Weapon on the same enemy, and Instantiate maps references
        // within the copied hierarchy, so each copy's receiver gets the copy's own Weapon.
        enemy.AddComponent<AttackAnimationEventReciever>().weapon = enemy.AddComponent<Weapon>();
        enemy.AddComponent<HealthController>();
        enemy.AddComponent<AIController>();
        enemy.AddComponent<Animator>();
        enemy.AddComponent<NavMeshAgent>();
        return enemy;
    }

    // Gives each public GameObject or component field still unset an object of its own, named after
    // the field; panels start at their hidden position.
    static void Wire(Component script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(script) != null)
                continue;
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, new GameObject(field.Name));
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
            {
                var go = new GameObject(field.Name);
                // A Transform field takes the new object's own transform, since every object
                // already has exactly one.
                Component part = field.FieldType == typeof(Transform) ? go.transform : go.AddComponent(field.FieldType);
                field.SetValue(script, part);
                if (part is AnimateTweenUsingPositionArray panel)
                    Place(panel);
                // Recursing gives the new component's own unset public fields objects as well.
                Wire(part);
            }
        }
    }

    static AnimateTweenUsingPositionArray Panel(string name)
    {
        AnimateTweenUsingPositionArray panel = new GameObject(name).AddComponent<AnimateTweenUsingPositionArray>();
        Place(panel);
        return panel;
    }

    static void Place(AnimateTweenUsingPositionArray panel)
    {
        // Index 0 at the origin is the shown place and index 1, twenty units up, the hidden one;
        // the panel starts hidden.
        panel.positions = new[] { new Vector3(0, 0, 0), new Vector3(0, 20, 0) };
        panel.transform.localPosition = panel.positions[1];
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static TextMesh[] Texts(string name, int count)
    {
        var texts = new TextMesh[count];
        for (int i = 0; i < count; i++)
            texts[i] = new GameObject(name + (i + 1)).AddComponent<TextMesh>();
        return texts;
    }
}
