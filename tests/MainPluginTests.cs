/*
 * Starts the mod the way the loader does and checks what it puts in the game's static tables: the
 * base survivor's stats, catalog entry and skills, how the forms read their stat multiplier and
 * visibility from config files, and that the special runs a wind-up state and then a fire state
 * holding the green beam. Each test adds a new plug-in component, but nothing clears the static
 * lists, so registrations from earlier tests stay there and lookups have to allow for duplicates.
 */
using System.IO;
using System.Linq;
using BepInEx;
using DBZUtils;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Xunit;
using ZBroly;

// One class, so that the tests, which share the game's static tables, run one at a time.
public class MainPluginTests
{
    /// <summary>Starts the mod as the loader does, with a config folder of its own.</summary>
    private static void StartPlugin(string configPath = null)
    {
        // Each start gets a new temporary folder unless one is given, so config files written by
        // earlier tests are not read back.
        Paths.ConfigPath = configPath ?? Directory.CreateTempSubdirectory().FullName;
        new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
    }

    /// <summary>
    /// Last, because every start adds its defs to the same static list, so earlier tests' survivors
    /// with the same name are still there.
    /// </summary>
    private static SurvivorDef Survivor(string name) => ContentAddition.survivorDefs.Last(s => s.cachedName == name);

    private static SkillDef SkillDef(GenericSkill skill) => skill.skillFamily.variants[0].skillDef;

    [Fact]
    public void StartRegistersTheBaseSurvivor()
    {
        StartPlugin();

        SurvivorDef survivor = Survivor("ZBroly");
        CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
        Assert.Equal("ZBrolyBody", body.name);
        Assert.Equal(110f, body.baseMaxHealth);
        Assert.Equal(12f, body.baseDamage);
        Assert.False(survivor.hidden);
        Assert.Equal(15f, survivor.desiredSortPosition);

        DBZSurvivorDef dbz = DBZSurvivorCatalog.dbzSurvivorDefs["ZBROLY_NAME"];
        Assert.Equal(DBZSurvivorDef.VFXColor.green, dbz.vfxColor);
        Assert.Equal(Sounds.Play_DBZ_Broly_Kill, dbz.killVO);
        Assert.Equal(Sounds.Play_DBZ_Broly_Death, dbz.deathVO);
        Assert.Equal(new[] { "ZBrolyBody", "ZBroly (SSJ)Body", "ZBroly (LSSJ)Body", "ZBroly (LSSJ3)Body" }, dbz.powerupBodyList);

        SkillLocator skills = body.GetComponent<SkillLocator>();
        Assert.Equal(typeof(Special), SkillDef(skills.special).activationState.stateType);
        Assert.Equal("Gigantic Assault", Language.GetString(SkillDef(skills.primary).skillNameToken));
        // The energy field's extra skill, apart from the four slots, has its family registered too.
        Assert.Contains(ContentAddition.skillFamilies, family => family.variants[0].skillDef == body.GetComponent<SkillSwitchBehaviour>().utilitySkillDefList[1]);
        // The four state types must all be among the registered ones; other registered states
        // don't fail the check.
        Assert.Subset(ContentAddition.entityStates.ToHashSet(), new[] { typeof(Secondary), typeof(Special), typeof(SpecialFire), typeof(CharacterMain) }.ToHashSet());
    }

    [Fact]
    public void FormsTakeTheirStatsAndVisibilityFromTheirConfigFiles()
    {
        string configPath = Directory.CreateTempSubdirectory().FullName;
        // The SSJ file raises the multiplier to 4 and makes the form visible; Bind prefers a
        // readable value in the file over the default.
        File.WriteAllText(Path.Combine(configPath, "ZBroly (SSJ)Body.cfg"), "[Powerup: Stat Multiplier]\nMultiplier = 4\n[Hidden Survivor]\nHidden = false\n");
        // "strong" can't convert to a number, so Bind catches the FormatException and keeps the
        // default of 2.
        File.WriteAllText(Path.Combine(configPath, "ZBroly (LSSJ)Body.cfg"), "[Powerup: Stat Multiplier]\nMultiplier = strong\n");
        StartPlugin(configPath);

        SurvivorDef ssj = Survivor("ZBroly (SSJ)");
        CharacterBody ssjBody = ssj.bodyPrefab.GetComponent<CharacterBody>();
        // 440 is the base form's 110 health times the multiplier of 4.
        Assert.Equal(440f, ssjBody.baseMaxHealth);
        Assert.False(ssj.hidden);
        Assert.Equal(DBZSurvivorDef.VFXColor.gold, DBZSurvivorCatalog.dbzSurvivorDefs["ZBROLY2_NAME"].vfxColor);
        SkillDef ssjSpecial = SkillDef(ssjBody.GetComponent<SkillLocator>().special);
        Assert.Equal(typeof(GiganticRageState), ssjSpecial.activationState.stateType);
        Assert.Equal("Idle1", ssjSpecial.activationStateMachineName);

        // An unreadable multiplier leaves the default of 2.
        SurvivorDef lssj = Survivor("ZBroly (LSSJ)");
        CharacterBody lssjBody = lssj.bodyPrefab.GetComponent<CharacterBody>();
        // With the default of 2, the form has 110 × 2 = 220 health and 12 × 2 = 24 damage.
        Assert.Equal(220f, lssjBody.baseMaxHealth);
        Assert.Equal(24f, lssjBody.baseDamage);
        Assert.Equal(2f, lssjBody.GetComponent<KiBehaviour>().maxKiValue);
        // The LSSJ file has no Hidden key, so the default applies, which this assert expects to
        // hide the form.
        Assert.True(lssj.hidden);

        Assert.False(Survivor("ZBroly (LSSJ3)").bodyPrefab.GetComponent<KiBehaviour>().hasPowerup);
        Assert.Null(DBZSurvivorCatalog.dbzSurvivorDefs["ZBROLY4_NAME"].powerupBodyList);
        // Bind writes each entry back to its file, so the value read from the file is still there
        // after the start.
        Assert.Contains("Multiplier = 4", File.ReadAllText(Path.Combine(configPath, "ZBroly (SSJ)Body.cfg")));
    }

    [Fact]
    public void SpecialWindsUpThenFiresTheGreenBeam()
    {
        StartPlugin();
        GameObject body = Survivor("ZBroly").bodyPrefab;
        SkillDef special = SkillDef(body.GetComponent<SkillLocator>().special);
        // As in the example, GetComponent returns the machine added first, the body's own, so its
        // main state type is copied to the new one.
        EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
        machine.mainStateType = body.GetComponent<EntityStateMachine>().mainStateType;
        machine.SetNextState((EntityState)System.Activator.CreateInstance(special.activationState.stateType));

        machine.FixedUpdate();
        Special windUp = Assert.IsType<Special>(machine.state);
        Assert.Equal(InterruptPriority.Skill, windUp.GetMinimumInterruptPriority());
        // At most 100 ticks, two seconds at 0.02 each, so a wind-up that never hands on fails the
        // type check below instead of looping forever.
        for (int tick = 0; tick < 100 && machine.state == windUp; tick++) machine.FixedUpdate();

        SpecialFire fire = Assert.IsType<SpecialFire>(machine.state);
        Assert.Equal(InterruptPriority.Skill, fire.GetMinimumInterruptPriority());
        // The beam is an Instantiate of the green beam prefab, and Instantiate adds "(Clone)" to
        // the copy's name.
        Assert.Equal(DBZUtils.Prefabs.beamFXGreen.name + "(Clone)", fire.beam.name);
    }
}
