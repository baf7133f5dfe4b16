// The start: does the loader's and the game's part only. It loads the mod as BepInEx does, lists
// every survivor that the mod registered, as the game's character select would read them, then plays
// the base survivor's special as the game would.
using System;
using BepInEx;
using DBZUtils;
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;
using ZBroly;

// CreateConfig builds each body's config path from Paths.ConfigPath, and AddComponent runs a
// component's Awake at once, so the path must be set before the plug-in is added.
Paths.ConfigPath = args.Length > 0 ? args[0] : "BepInEx/config";
new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();

foreach (SurvivorDef survivor in ContentAddition.survivorDefs)
{
    CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
    // A token with no string prints as itself, but the catalog indexer throws if a survivor's name
    // token was never added to it.
    Console.WriteLine($"{Language.GetString(body.baseNameToken)}: body {body.name}, {(survivor.hidden ? "hidden" : "visible")}, sort {survivor.desiredSortPosition}, " +
        $"health {body.baseMaxHealth}, damage {body.baseDamage}, max ki {body.GetComponent<KiBehaviour>().maxKiValue}, " +
        $"VFX {DBZSurvivorCatalog.dbzSurvivorDefs[body.baseNameToken].vfxColor}");
    SkillLocator skills = body.GetComponent<SkillLocator>();
    foreach (var (slot, skill) in new[] { ("primary", skills.primary), ("secondary", skills.secondary), ("utility", skills.utility), ("special", skills.special) })
    {
        var skillDef = SkillDef(skill);
        Console.WriteLine($"  {slot}: {Language.GetString(skillDef.skillNameToken)} ({skillDef.activationState.stateType.Name} on {skillDef.activationStateMachineName})");
    }
}

// The first registered survivor is played here; the tests instead pick the base form by its cached
// name.
GameObject zbroly = ContentAddition.survivorDefs[0].bodyPrefab;
var special = SkillDef(zbroly.GetComponent<SkillLocator>().special);
// GetComponent returns the first component of a type, so the next line reads the body's own "Body"
// machine, not this new one.
EntityStateMachine machine = zbroly.AddComponent<EntityStateMachine>();
machine.customName = special.activationStateMachineName;
machine.mainStateType = zbroly.GetComponent<EntityStateMachine>().mainStateType;
// The state is only queued; the first FixedUpdate below enters it.
machine.SetNextState((EntityState)Activator.CreateInstance(special.activationState.stateType));
Console.WriteLine($"Special on {machine.customName}:");
EntityState shown = null;
do
{
    // A `continue` jumps to the loop condition with `shown` unchanged, so ticks that don't change
    // the state just repeat until the machine leaves both beam states.
    machine.FixedUpdate();
    if (machine.state == shown) continue;
    shown = machine.state;
    Console.WriteLine($"  {shown.GetType().Name}" + (shown is AnimEventBeamFire fire ? $", beam {fire.beam.name}" : ""));
} while (shown is AnimEventBeam || shown is AnimEventBeamFire);

// Takes the skill def of a slot's first variant.
static RoR2.Skills.SkillDef SkillDef(GenericSkill skill) => skill.skillFamily.variants[0].skillDef;
