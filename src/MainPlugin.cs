/*
 * Builds one playable survivor and three stronger forms of it when the plugin loads, then
 * registers their localized text, entity states and hooks. Awake runs PopulateAssets and
 * CreatePrefabs before the survivor builders, which then load models and icons through
 * MainAssetBundle and read prefab fields such as DBZPodPrefab. Each form gets fixed or multiplied
 * stats, a DBZSurvivorDef with voice events and powerup coefficients read from a config, and four
 * skill slots made by shared helpers. Every helper creates a DBZSkillDef, adds a GenericSkill, and
 * gives it a one-variant SkillFamily. The forms are tied together by body names that must match
 * the shared powerupBodyList.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using R2API.Networking;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using R2API;
using R2API.ContentManagement;
using DBZUtils;
using static DBZUtils.Utils;
using static DBZUtils.Prefabs;
using static DBZUtils.DBZSurvivors;
using static DBZUtils.DBZSurvivorDef;
using static ZBroly.Assets;
using static ZBroly.Sounds;
using static ZBroly.Prefabs;

namespace ZBroly
{
    /// <summary>
    /// Both dependencies are hard, so BepInEx will not load this plugin unless R2API and DBZUtils
    /// are present. The network attribute requires every player to have the mod but accepts
    /// differing mod versions.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency), BepInDependency("com.Garterio.DBZUtils", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.DifferentModVersionsAreOk)]
    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// MODUID, MODNAME and VERSION feed the BepInPlugin attribute above, so they must stay
        /// compile-time constants.
        /// </summary>
        public const string MODUID = "com.GarterioZBroly";
        public const string MODNAME = "ZBroly";
        public const string VERSION = "1.0.2";

        public const string SURVIVORNAME = "ZBroly";
        public const string SURVIVORNAMEKEY = "ZBROLY";

        /// <summary>
        /// The SURVIVORNAME constants for the forms do three jobs: display name, body-name prefix
        /// (with "Body" appended), and case label in the CreatePowerupSurvivor switch. Renaming one
        /// also requires updating powerupBodyList. The KEY constants prefix every localization
        /// token for that form.
        /// </summary>
        public const string SURVIVORNAME2 = "ZBroly (SSJ)";
        public const string SURVIVORNAMEKEY2 = "ZBROLY2";

        public const string SURVIVORNAME3 = "ZBroly (LSSJ)";
        public const string SURVIVORNAMEKEY3 = "ZBROLY3";
        
        public const string SURVIVORNAME4 = "ZBroly (LSSJ3)";
        public const string SURVIVORNAMEKEY4 = "ZBROLY4";

        /// <summary>
        /// The order here matters. The four bodies are built from the base form upward,
        /// RegisterStates writes its placeholder text, and the primary name is then set again.
        /// Hook.Hooks runs last, after every body and def has been registered.
        /// </summary>
        private void Awake()
        {
            PopulateAssets();
            CreatePrefabs();
            CreateSurvivor();
            // The last argument is only the default stat multiplier. Once the config file holds a
            // value, that stored value wins, so editing 1.5f here does not change an existing
            // install.
            CreatePowerupSurvivor("ZBrolySSJ", SURVIVORNAME2, SURVIVORNAMEKEY2, 1.5f);
            CreatePowerupSurvivor("ZBrolyLSJ", SURVIVORNAME3, SURVIVORNAMEKEY3, 2f);
            CreatePowerupSurvivor("ZBrolyLSJ3", SURVIVORNAME4, SURVIVORNAMEKEY4, 3f);
            RegisterStates();
            LanguageAPI.Add("ZBROLY_M1", "Gigantic Assault");
            Hook.Hooks();
        }

        /// <summary>
        /// These names must equal the characterBody.name values set in the builders. The base form
        /// uses a literal name, and each other form uses survivorName + "Body". For example,
        /// "ZBroly (SSJ)" + "Body" gives the second entry. The same list object is given to every
        /// def except the last form's, which is set to null.
        /// </summary>
        private static List<string> powerupBodyList = new List<string>
        {
            "ZBrolyBody",
            "ZBroly (SSJ)Body",
            "ZBroly (LSSJ)Body",
            "ZBroly (LSSJ3)Body"
        };
        /// <summary>
        /// Sort positions are this value for the base form plus 0.1, 0.2 and 0.3 for the three
        /// forms. This keeps them adjacent and in order: 15, 15.1, 15.2, 15.3.
        /// </summary>
        private static float desiredSortPosition = 15f;

        /// <summary>
        /// Builds the base form. SetupNewDBZSurvivor returns the body and hands back the
        /// SurvivorDef through its out parameter. This method then sets stats, reads the config,
        /// fills and registers the DBZSurvivorDef, adds text and skills, and finally records the
        /// prefab in survivorSceneProps. Unlike the other forms, this one has no stat multiplier,
        /// no initial spawn state, and is not hidden.
        /// </summary>
        internal static void CreateSurvivor()
        {
            GameObject newSurvivor = MainAssetBundle.LoadAsset<GameObject>("ZBroly");

            CharacterBody characterBody = SetupNewDBZSurvivor(newSurvivor, SURVIVORNAME, out SurvivorDef survivorDef);
            characterBody.name = "ZBrolyBody";
            characterBody.baseNameToken = "ZBROLY_NAME";
            characterBody.subtitleNameToken = "ZBROLY_SUBTITLE";
            // This is a plain assignment, not an OR, so any flags the prefab already carried are
            // replaced with ImmuneToExecutes alone.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0;
            // The level fields add on top of the base for each level gained. For example, max
            // health at level 10 is 110 + 33 × 9 = 407, and damage is 12 + 2.4 × 9 = 33.6.
            characterBody.baseMaxHealth = 110;
            characterBody.levelMaxHealth = 33;
            characterBody.baseRegen = 1.5f;
            characterBody.levelRegen = 0.2f;
            characterBody.baseMaxShield = 0;
            characterBody.levelMaxShield = 0;
            characterBody.baseMoveSpeed = 7;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 110;
            characterBody.baseJumpPower = 15;
            characterBody.levelJumpPower = 0;
            characterBody.baseDamage = 12;
            characterBody.levelDamage = 2.4f;
            characterBody.baseAttackSpeed = 1;
            characterBody.levelAttackSpeed = 0;
            characterBody.baseCrit = 1;
            characterBody.levelCrit = 0;
            characterBody.baseArmor = 20;
            characterBody.levelArmor = 0;
            characterBody.baseJumpCount = 1;
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.wasLucky = false;
            characterBody.hideCrosshair = false;
            characterBody.hullClassification = HullClassification.Human;
            // portraitIcon takes a Texture, so the loaded sprite's backing texture is used rather
            // than the sprite itself.
            characterBody.portraitIcon = MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            characterBody.isChampion = false;
            characterBody.currentVehicle = null;
            characterBody.skinIndex = 0U;
            characterBody.preferredPodPrefab = DBZPodPrefab;
            // The divisions convert 0–255 channel values into Unity's 0–1 range: 163/255 ≈ 0.639,
            // 184/255 ≈ 0.722, 25/255 ≈ 0.098. The SurvivorDef copies this color as its primary
            // color further down.
            characterBody.bodyColor = new Color(163f / 255f, 184f / 255f, 25f / 255f);

            // The config returned here supplies every powerup coefficient below and is stored on
            // the DBZSurvivorDef. This base form sets its name and tokens before this call.
            ConfigFile config = CreateConfig(characterBody);

            // GetComponent returns null when the prefab lacks KiBehaviour, and the next line would
            // then throw. The base form keeps the prefab's own maxKiValue and regen amount and
            // only turns the flags on.
            KiBehaviour kiBehaviour = characterBody.GetComponent<KiBehaviour>();
            kiBehaviour.hasPowerup = true;
            kiBehaviour.passiveRegen = true;
            // The first child of the model base is raised 2.4 units. The SSJ and LSSJ forms use
            // the same height, and the LSSJ3 form uses 2.7.
            characterBody.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);

            DBZSurvivorDef dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            dbzSurvivorDef.attackVO = Play_DBZ_Broly_ATKGrunt;
            dbzSurvivorDef.bossEncounterVO = Play_DBZ_Broly_FinalBossEncounter;
            dbzSurvivorDef.bossKillVO = Play_DBZ_Broly_BossKill;
            dbzSurvivorDef.heavyHitVO = Play_DBZ_Broly_HeavyDMGGrunt;
            dbzSurvivorDef.killVO = Play_DBZ_Broly_Kill;
            dbzSurvivorDef.lightHitVO = Play_DBZ_Broly_LightDMGGrunt;
            dbzSurvivorDef.skillVO = Play_DBZ_Broly_Skill;
            dbzSurvivorDef.deathVO = Play_DBZ_Broly_Death;
            dbzSurvivorDef.vfxColor = VFXColor.green;
            dbzSurvivorDef.config = config;
            dbzSurvivorDef.powerupBodyList = powerupBodyList;
            // Each coefficient is read once via Bind(...).Value, which copies the float into this
            // object. Later config edits made during play do not reach it. If an entry is missing,
            // Bind writes the default shown, and an existing entry keeps its stored value. The
            // formula strings are only config descriptions shown to users.
            dbzSurvivorDef.memory = new PowerupMemory
            {
                spentKiCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, string.Empty).Value,

                baseKillCoefficient = config.Bind("Powerup: Base Kill", "Coefficient", 1f, "FinalValue = xKillCoeff * baseKillCoefficient * powerupCount").Value,
                regularKillCoefficient = config.Bind("Powerup: Regular Enemy Kill", "Coefficient", 0.01f, string.Empty).Value,
                eliteKillCoefficient = config.Bind("Powerup: Elite Kill", "Coefficient", 0.02f, string.Empty).Value,
                bossKillCoefficient = config.Bind("Powerup: Boss Kill", "Coefficient", 0.035f, string.Empty).Value,

                baseItemCoefficient = config.Bind("Powerup: Base Item", "Coefficient", 1f, "FinalValue = xItemCoeff * baseItemCoefficient * powerupCount").Value,
                whiteItemCoefficient = config.Bind("Powerup: White Item", "Coefficient", 0.001f, string.Empty).Value,
                greenItemCoefficient = config.Bind("Powerup: Green Item", "Coefficient", 0.002f, string.Empty).Value,
                bossItemCoefficient = config.Bind("Powerup: Boss Item", "Coefficient", 0.003f, string.Empty).Value,
                redItemCoefficient = config.Bind("Powerup: Red Item", "Coefficient", 0.0035f, string.Empty).Value,
                lunarItemMaxCoefficient = config.Bind("Powerup: Lunar Item Max Coefficient", "Coefficient", 0.004f, "Random chance between 0 and this value.").Value,
                moddedTierItemCoefficient = config.Bind("Powerup: Modded Tier Item", "Coefficient", 0.0025f, string.Empty).Value,

                baseDamageDealtCoefficient = config.Bind("Powerup: Damage Dealt", "Coefficient", 0.0000005f, "FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.").Value,
                baseDamageTakenCoefficient = config.Bind("Powerup: Damage Taken", "Coefficient", 0.000005f, "FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount").Value,
                requiredKillsForBonus = config.Bind("Powerup: Required Kills For Bonus Gain", "Kills", 100, string.Empty).Value,
                bonusBasedOnRequiredKills = config.Bind("Powerup: Bonus Based On Required Kills", "Bonus", 0.0025f, "FinalValue = bonusBasedOnRequiredKills * powerupCount").Value
            };

            // The def is stored under the name token ("ZBROLY_NAME"), not the body name, so
            // baseNameToken must already be set. Strings are immutable, so changing the token
            // after this call would not move the entry.
            DBZSurvivorCatalog.AddDBZSurvivorDef(characterBody.baseNameToken, dbzSurvivorDef);

            EntityStateMachine entStateMachine = characterBody.GetComponent<EntityStateMachine>();
            // Only the main state is replaced here. The initial state stays whatever the prefab
            // carried, whereas the other forms set BasePowerupSpawnState.
            entStateMachine.mainStateType = new SerializableEntityStateType(typeof(CharacterMain));

            // Four identical rich-text blocks joined by Environment.NewLine. The blocks themselves
            // contain \r\n, so the text mixes fixed and platform line breaks.
            string desc = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
            string outro = "..and so he left.";
            string outroFailure = "..and so he vanished.";

            LanguageAPI.Add("ZBROLY_NAME", SURVIVORNAME);
            LanguageAPI.Add("ZBROLY_DESCRIPTION", desc);
            LanguageAPI.Add("ZBROLY_SUBTITLE", "");
            LanguageAPI.Add("ZBROLY_OUTRO", outro);
            LanguageAPI.Add("ZBROLY_FAIL", outroFailure);

            survivorDef.primaryColor = characterBody.bodyColor;
            // The character-select display prefab is derived from the same loaded model via
            // RemoveDither under the name "ZBrolyDisplay".
            survivorDef.displayPrefab = RemoveDither(newSurvivor, "ZBrolyDisplay");
            survivorDef.desiredSortPosition = desiredSortPosition;

            SkillLocator skillLocator = characterBody.GetComponent<SkillLocator>();

            // Each slot helper adds a new GenericSkill and overwrites the matching SkillLocator
            // field. Calling one twice would leave an extra GenericSkill behind. The secondary
            // here fires QuickEventProjectileState on the default "NoMovement" machine.
            AddPrimary(skillLocator);
            AddSecondary(skillLocator, "DBZ_POWEREDSHELL_SKILL_NAME", "DBZ_POWEREDSHELL_SKILL_DESCRIPTION", poweredShellIcon, typeof(QuickEventProjectileState));
            AddUtility(skillLocator);
            AddSpecial(skillLocator, "DBZ_SUPEREXPLOSIVEWAVE_NAME", "DBZ_SUPEREXPLOSIVEWAVE_DESCRIPTION", superexplosivewaveGREEN, typeof(Special));
            // AddHitBoxes adds the shared "Punch" hitbox. The next line adds an 8-unit
            // "GiganticRage" box on the root, placed 1.5 up and 2 forward. The other forms attach
            // a 5-unit box to the left hand instead.
            AddHitBoxes(newSurvivor.transform);

            Utils.CreateHitbox("GiganticRage", newSurvivor.transform, Vector3.one * 8f).transform.localPosition = new Vector3(0f, 1.5f, 2f);

            // Only the base prefab is recorded here, each with its own new TransformMemory. The
            // forms built by CreatePowerupSurvivor are not added.
            survivorSceneProps.Add(newSurvivor, new TransformMemory());
        }

        /// <summary>
        /// Builds one stronger form by scaling health, regen, damage, crit, armor and ki by a
        /// multiplier, then choosing skills by survivorName. For example, with a multiplier of 2,
        /// health is 220 (+66 per level), damage is 24 (+4.8 per level), armor is 40, crit is 2,
        /// maxKiValue is 2 and passive regen is 0.04. Move speed, jump, attack speed and sprint are
        /// not scaled.
        /// </summary>
        internal static void CreatePowerupSurvivor(string modelName, string survivorName, string survivorNameKey, float statMultValue)
        {
            GameObject newSurvivor = MainAssetBundle.LoadAsset<GameObject>(modelName);

            CharacterBody characterBody = SetupNewDBZSurvivor(newSurvivor, survivorName, out SurvivorDef survivorDef);

            // Here the config is created before the name and tokens are assigned at the lines
            // below, so anything CreateConfig reads from the body is as SetupNewDBZSurvivor left
            // it.
            ConfigFile config = CreateConfig(characterBody);
            // The stat multiplier is bound under one fixed section and key. The default comes from
            // the caller, but a stored value overrides it after the first run.
            var statMultiplier = config.Bind("Powerup: Stat Multiplier", "Multiplier", statMultValue, string.Empty).Value;

            characterBody.name = survivorName + "Body";
            characterBody.baseNameToken = survivorNameKey + "_NAME";
            characterBody.subtitleNameToken = survivorNameKey + "_SUBTITLE";
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0;
            characterBody.baseMaxHealth = 110 * statMultiplier;
            characterBody.levelMaxHealth = 33 * statMultiplier;
            characterBody.baseRegen = 1.5f * statMultiplier;
            characterBody.levelRegen = 0.2f * statMultiplier;
            characterBody.baseMaxShield = 0;
            characterBody.levelMaxShield = 0;
            characterBody.baseMoveSpeed = 7;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 110;
            characterBody.baseJumpPower = 15;
            characterBody.levelJumpPower = 0;
            characterBody.baseDamage = 12 * statMultiplier;
            characterBody.levelDamage = 2.4f * statMultiplier;
            characterBody.baseAttackSpeed = 1;
            characterBody.levelAttackSpeed = 0;
            characterBody.baseCrit = 1 * statMultiplier;
            characterBody.levelCrit = 0;
            characterBody.baseArmor = 20 * statMultiplier;
            characterBody.levelArmor = 0;
            characterBody.baseJumpCount = 1;
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.wasLucky = false;
            characterBody.hideCrosshair = false;
            characterBody.hullClassification = HullClassification.Human;
            characterBody.isChampion = false;
            characterBody.currentVehicle = null;
            characterBody.skinIndex = 0U;
            characterBody.bodyColor = new Color(163f / 255f, 184f / 255f, 25f / 255f);
            // Only the other forms move the aim origin, to 1 unit above their root. The base form
            // keeps the prefab's position.
            characterBody.aimOriginTransform.localPosition = new Vector3(0f, 1f, 0f);

            KiBehaviour kiBehaviour = characterBody.GetComponent<KiBehaviour>();
            kiBehaviour.hasPowerup = true;
            // Max ki and passive regen scale with the multiplier. For example, 0.02 × 3 = 0.06
            // regen for the LSSJ3 form's default.
            kiBehaviour.maxKiValue = 1f * statMultiplier;
            kiBehaviour.passiveRegenValue = 0.02f * statMultiplier;
            kiBehaviour.passiveRegen = true;

            DBZSkillBehaviour dbzSkillBehaviour = characterBody.GetComponent<DBZSkillBehaviour>();
            // Only the other forms set this secondary cost. It is separate from the 0.2 kiCost
            // that AddSecondary puts on the skill def.
            dbzSkillBehaviour.baseSecondaryCost = 0.05f;

            EntityStateMachine entStateMachine = characterBody.GetComponent<EntityStateMachine>();
            // These forms start in BasePowerupSpawnState instead of the prefab's initial state,
            // then fall back to CharacterMain.
            entStateMachine.initialStateType = new SerializableEntityStateType(typeof(BasePowerupSpawnState));
            entStateMachine.mainStateType = new SerializableEntityStateType(typeof(CharacterMain));

            CharacterDeathBehavior characterDeathBehavior = characterBody.GetComponent<CharacterDeathBehavior>();
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));

            // The def defaults to red VFX. The SSJ case switches it to gold, while the LSSJ and
            // LSSJ3 forms keep red.
            DBZSurvivorDef dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            dbzSurvivorDef.config = config;
            dbzSurvivorDef.attackVO = Play_DBZ_Broly_ATKGrunt;
            dbzSurvivorDef.bossEncounterVO = Play_DBZ_Broly_FinalBossEncounter;
            dbzSurvivorDef.bossKillVO = Play_DBZ_Broly_BossKill;
            dbzSurvivorDef.heavyHitVO = Play_DBZ_Broly_HeavyDMGGrunt;
            dbzSurvivorDef.killVO = Play_DBZ_Broly_Kill;
            dbzSurvivorDef.lightHitVO = Play_DBZ_Broly_LightDMGGrunt;
            dbzSurvivorDef.skillVO = Play_DBZ_Broly_Skill;
            dbzSurvivorDef.deathVO = Play_DBZ_Broly_Death;
            dbzSurvivorDef.vfxColor = VFXColor.red;
            dbzSurvivorDef.powerupBodyList = powerupBodyList;
            dbzSurvivorDef.memory = new PowerupMemory
            {
                spentKiCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, string.Empty).Value,

                baseKillCoefficient = config.Bind("Powerup: Base Kill", "Coefficient", 1f, "FinalValue = xKillCoeff * baseKillCoefficient * powerupCount").Value,
                regularKillCoefficient = config.Bind("Powerup: Regular Enemy Kill", "Coefficient", 0.01f, string.Empty).Value,
                eliteKillCoefficient = config.Bind("Powerup: Elite Kill", "Coefficient", 0.02f, string.Empty).Value,
                bossKillCoefficient = config.Bind("Powerup: Boss Kill", "Coefficient", 0.035f, string.Empty).Value,

                baseItemCoefficient = config.Bind("Powerup: Base Item", "Coefficient", 1f, "FinalValue = xItemCoeff * baseItemCoefficient * powerupCount").Value,
                whiteItemCoefficient = config.Bind("Powerup: White Item", "Coefficient", 0.001f, string.Empty).Value,
                greenItemCoefficient = config.Bind("Powerup: Green Item", "Coefficient", 0.002f, string.Empty).Value,
                bossItemCoefficient = config.Bind("Powerup: Boss Item", "Coefficient", 0.003f, string.Empty).Value,
                redItemCoefficient = config.Bind("Powerup: Red Item", "Coefficient", 0.0035f, string.Empty).Value,
                lunarItemMaxCoefficient = config.Bind("Powerup: Lunar Item Max Coefficient", "Coefficient", 0.004f, "Random chance between 0 and this value.").Value,
                moddedTierItemCoefficient = config.Bind("Powerup: Modded Tier Item", "Coefficient", 0.0025f, string.Empty).Value,

                baseDamageDealtCoefficient = config.Bind("Powerup: Damage Dealt", "Coefficient", 0.0000005f, "FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.").Value,
                baseDamageTakenCoefficient = config.Bind("Powerup: Damage Taken", "Coefficient", 0.000005f, "FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount").Value,
                requiredKillsForBonus = config.Bind("Powerup: Required Kills For Bonus Gain", "Kills", 100, string.Empty).Value,
                bonusBasedOnRequiredKills = config.Bind("Powerup: Bonus Based On Required Kills", "Bonus", 0.0025f, "FinalValue = bonusBasedOnRequiredKills * powerupCount").Value
            };

            SkillLocator skillLocator = characterBody.GetComponent<SkillLocator>();
            // Case labels match the compile-time name constants. Any other survivorName matches no
            // case, so no skills, portrait, model offset or sort position would be set, and the
            // body would keep only what earlier lines gave it.
            switch (survivorName)
            {
                case SURVIVORNAME2:
                    dbzSurvivorDef.vfxColor = VFXColor.gold;
                    AddPrimary(skillLocator);
                    AddSecondary(skillLocator, "DBZ_CRUSHCANNON_SKILL_NAME", "DBZ_CRUSHCANNON_SKILL_DESCRIPTION", lightgrenadeGREEN, typeof(ChargeProjectileChargeState));
                    AddUtility(skillLocator);
                    // GiganticRage is the special here and runs on the "Idle1" machine. In the
                    // LSSJ case it moves to the secondary slot, and in the LSSJ3 case the meteor
                    // likewise moves from special to secondary. Each form's special becomes the
                    // next form's secondary.
                    AddSpecial(skillLocator, "DBZ_GIGANTICRAGE_SKILL_NAME", "DBZ_GIGANTICRAGE_SKILL_DESCRIPTION", MainAssetBundle.LoadAsset<Sprite>("giganticRage"), typeof(GiganticRageState), "Idle1");
                    survivorDef.desiredSortPosition = desiredSortPosition + 0.1f;

                    characterBody.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);
                    characterBody.portraitIcon = MainAssetBundle.LoadAsset<Sprite>("portrait2").texture;
                    break;
                case SURVIVORNAME3:
                    AddPrimary(skillLocator);
                    AddSecondary(skillLocator, "DBZ_GIGANTICRAGE_SKILL_NAME", "DBZ_GIGANTICRAGE_SKILL_DESCRIPTION", MainAssetBundle.LoadAsset<Sprite>("giganticRage"), typeof(GiganticRageState), "Idle1");
                    AddUtility(skillLocator);
                    AddSpecial(skillLocator, "DBZ_GIGANTICMETEOR_SKILL_NAME", "DBZ_GIGANTICMETEOR_SKILL_DESCRIPTION", giganticMeteorIcon, typeof(GiganticMeteor), "NoMovement");
                    characterBody.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);
                    survivorDef.desiredSortPosition = desiredSortPosition + 0.2f;
                    characterBody.portraitIcon = MainAssetBundle.LoadAsset<Sprite>("portrait3").texture;
                    break;
                case SURVIVORNAME4:
                    AddPrimary(skillLocator);
                    // No machine is passed, so this secondary uses AddSecondary's default
                    // "NoMovement", the same machine the LSSJ special names explicitly.
                    AddSecondary(skillLocator, "DBZ_GIGANTICMETEOR_SKILL_NAME", "DBZ_GIGANTICMETEOR_SKILL_DESCRIPTION", giganticMeteorIcon, typeof(GiganticMeteor));
                    AddUtility(skillLocator);
                    AddSpecial(skillLocator, "DBZ_DUALGIGANTICMETEOR_SKILL_NAME", "DBZ_DUALGIGANTICMETEOR_SKILL_DESCRIPTION", doubleGiganticMeteorIcon, typeof(DoubleGiganticMeteor));
                    // The LSSJ3 form turns off hasPowerup and clears its body list. Its def
                    // carries no list of forms.
                    kiBehaviour.hasPowerup = false;
                    dbzSurvivorDef.powerupBodyList = null;
                    characterBody.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.7f, 0f);
                    survivorDef.desiredSortPosition = desiredSortPosition + 0.3f;
                    characterBody.portraitIcon = MainAssetBundle.LoadAsset<Sprite>("portrait4").texture;
                    break;
            }

            // Registration happens after the switch, so the def already holds the gold color or
            // the null list by the time it is stored.
            DBZSurvivorCatalog.AddDBZSurvivorDef(characterBody.baseNameToken, dbzSurvivorDef);

            // Five rich-text blocks, one more than the base form's. Only the last block carries
            // explanatory text.
            string desc = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > Fill up your transformation bar by beating enemies, using skills, and playing the game in general.";
            string outro = "..and so he left.";
            string outroFailure = "..and so he vanished.";

            LanguageAPI.Add(survivorNameKey + "_NAME", survivorName);
            LanguageAPI.Add(survivorNameKey + "_DESCRIPTION", desc);
            LanguageAPI.Add(survivorNameKey + "_SUBTITLE", "");
            LanguageAPI.Add(survivorNameKey + "_OUTRO", outro);
            LanguageAPI.Add(survivorNameKey + "_FAIL", outroFailure);

            survivorDef.primaryColor = characterBody.bodyColor;
            survivorDef.displayPrefab = RemoveDither(newSurvivor, survivorName + "Display");
            // The default is true, so these forms are hidden from character select unless the
            // config entry is set to false. The base form never sets hidden.
            survivorDef.hidden = config.Bind("Hidden Survivor", "Hidden", true, "Hide in Character Select").Value;

            AddHitBoxes(newSurvivor.transform);
            // The hitbox is parented to the "hand.l" child found through the model's ChildLocator,
            // so that child name must exist on each form's prefab.
            CreateHitbox("GiganticRage", newSurvivor.GetComponent<ChildLocator>().FindChild("hand.l"), Vector3.one * 5f);
        }

        /// <summary>
        /// Adds one "Punch" hitbox, 4.5 wide, 4.5 tall and 4.8 deep, centered 1.3 up and 1 forward
        /// of the given parent. Every form calls this.
        /// </summary>
        private static void AddHitBoxes(Transform parent)
        {
            GameObject meleeRight = CreateHitbox("Punch", parent, new Vector3(4.5f, 4.5f, 4.8f));
            meleeRight.transform.localPosition = new Vector3(0, 1.3f, 1f);
        }

        /// <summary>
        /// The localized strings here are added after the survivors. A token added again here
        /// replaces the earlier text, so Awake names the primary only after this call.
        /// </summary>
        private void RegisterStates()
        {
            LanguageAPI.Add("ZBROLY_PASSIVE_NAME", "Passive");
            LanguageAPI.Add("ZBROLY_M1", "Primary");
            LanguageAPI.Add("ZBROLY_PASSIVE_DESCRIPTION", "");
            LanguageAPI.Add("ZBROLY_M2", "Secondary");
            LanguageAPI.Add("ZBROLY_M2_DESCRIPTION", "");
            LanguageAPI.Add("ZBROLY_SPEC", "Special");
            LanguageAPI.Add("ZBROLY_SPEC_DESCRIPTION", "");

            // These four state types are registered with the content system. The out flag
            // reporting whether each was added is discarded.
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<Special>(out _);
            ContentAddition.AddEntityState<SpecialFire>(out _);
            ContentAddition.AddEntityState<CharacterMain>(out _);
        }

        /// <summary>
        /// Builds the primary as an unlimited melee skill on the "Weapon" machine. Zero max,
        /// required and consumed stock plus zero recharge mean stock never gates use. Its name
        /// token "ZBROLY_M1" gets its text in Awake.
        /// </summary>
        private static void AddPrimary(SkillLocator skillLocator)
        {
            DBZSkillDef dbzSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            dbzSkillDef.activationStateMachineName = "Weapon";
            dbzSkillDef.activationState = new SerializableEntityStateType(typeof(DBZMeleeSkillState));
            dbzSkillDef.baseMaxStock = 0;
            dbzSkillDef.baseRechargeInterval = 0;
            dbzSkillDef.beginSkillCooldownOnSkillEnd = true;
            dbzSkillDef.canceledFromSprinting = false;
            dbzSkillDef.fullRestockOnAssign = true;
            dbzSkillDef.interruptPriority = InterruptPriority.Any;
            dbzSkillDef.isCombatSkill = true;
            dbzSkillDef.mustKeyPress = false;
            dbzSkillDef.cancelSprintingOnActivation = true;
            dbzSkillDef.rechargeStock = 0;
            dbzSkillDef.requiredStock = 0;
            dbzSkillDef.stockToConsume = 0;
            dbzSkillDef.icon = MainAssetBundle.LoadAsset<Sprite>("primary");
            dbzSkillDef.skillDescriptionToken = "DBZ_MELEE_SKILL_DESCRIPTION";
            dbzSkillDef.skillName = "ZBROLY_M1";
            dbzSkillDef.skillNameToken = "ZBROLY_M1";
            // The def is registered before the family that references it is built.
            ContentAddition.AddSkillDef(dbzSkillDef);

            // The family is written into the GenericSkill's "_skillFamily" field by name through
            // reflection. A change to that field's name would break every slot helper. The array
            // starts with one empty slot that is filled below.
            skillLocator.primary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skillLocator.primary.SetFieldValue("_skillFamily", skillFamily);

            // This read returns the same family object created above, so filling variants[0] fills
            // the registered family. The family must be registered only after the variant is set.
            SkillFamily newFamily = skillLocator.primary.skillFamily;
            newFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = dbzSkillDef,
                viewableNode = new ViewablesCatalog.Node(dbzSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newFamily);
        }

        /// <summary>
        /// Builds a one-charge secondary with a 6-second recharge and a 0.2 ki cost. Because
        /// beginSkillCooldownOnSkillEnd is true, the recharge starts when the skill's state ends.
        /// The state type and machine are chosen by the caller, with "NoMovement" as the default.
        /// </summary>
        private static void AddSecondary(SkillLocator skillLocator, string nameToken, string descToken, Sprite sprite, Type type, string stateMachine = "NoMovement")
        {
            DBZSkillDef dbzSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            dbzSkillDef.activationStateMachineName = stateMachine;
            dbzSkillDef.activationState = new SerializableEntityStateType(type);
            dbzSkillDef.baseMaxStock = 1;
            dbzSkillDef.baseRechargeInterval = 6f;
            dbzSkillDef.beginSkillCooldownOnSkillEnd = true;
            dbzSkillDef.canceledFromSprinting = false;
            dbzSkillDef.fullRestockOnAssign = true;
            dbzSkillDef.interruptPriority = InterruptPriority.Any;
            dbzSkillDef.isCombatSkill = true;
            dbzSkillDef.mustKeyPress = false;
            dbzSkillDef.cancelSprintingOnActivation = true;
            dbzSkillDef.rechargeStock = 1;
            dbzSkillDef.requiredStock = 1;
            dbzSkillDef.stockToConsume = 1;
            dbzSkillDef.icon = sprite;
            dbzSkillDef.skillDescriptionToken = descToken;
            dbzSkillDef.skillName = nameToken;
            dbzSkillDef.skillNameToken = nameToken;
            dbzSkillDef.kiCost = 0.2f;
            ContentAddition.AddSkillDef(dbzSkillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skillLocator.secondary.SetFieldValue("_skillFamily", skillFamily);

            SkillFamily newFamily = skillLocator.secondary.skillFamily;
            newFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = dbzSkillDef,
                viewableNode = new ViewablesCatalog.Node(dbzSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newFamily);
        }

        /// <summary>
        /// Builds two skills and lists both, in order, on a new SkillSwitchBehaviour: ki charge
        /// first (index 0), then the energy field (index 1). Only the ki charge goes into the
        /// SkillLocator's utility slot. The energy field's GenericSkill is added to the object but
        /// stored in no SkillLocator field.
        /// </summary>
        private static void AddUtility(SkillLocator skillLocator)
        {
            SkillSwitchBehaviour switchBeh = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            switchBeh.utilitySkillDefList = new List<SkillDef>();

            DBZSkillDef dbzSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            dbzSkillDef.activationStateMachineName = "NoMovement";
            dbzSkillDef.activationState = new SerializableEntityStateType(typeof(BaseKiState));
            dbzSkillDef.baseMaxStock = 0;
            dbzSkillDef.baseRechargeInterval = 0;
            dbzSkillDef.beginSkillCooldownOnSkillEnd = true;
            dbzSkillDef.canceledFromSprinting = false;
            dbzSkillDef.fullRestockOnAssign = true;
            dbzSkillDef.interruptPriority = InterruptPriority.Any;
            dbzSkillDef.isCombatSkill = true;
            dbzSkillDef.mustKeyPress = false;
            dbzSkillDef.cancelSprintingOnActivation = true;
            dbzSkillDef.rechargeStock = 0;
            dbzSkillDef.requiredStock = 0;
            dbzSkillDef.stockToConsume = 0;
            dbzSkillDef.icon = MainAssetBundle.LoadAsset<Sprite>("utility");
            dbzSkillDef.skillDescriptionToken = "DBZ_KICHARGE_DESCRIPTION";
            dbzSkillDef.skillName = "DBZ_KICHARGE_NAME";
            dbzSkillDef.skillNameToken = "DBZ_KICHARGE_NAME";
            // isKiCharge marks this def as the ki charge, and it runs with zero stock and zero
            // recharge on "NoMovement".
            dbzSkillDef.isKiCharge = true;
            switchBeh.utilitySkillDefList.Add(dbzSkillDef);
            ContentAddition.AddSkillDef(dbzSkillDef);

            skillLocator.utility = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skillLocator.utility.SetFieldValue("_skillFamily", skillFamily);
            SkillFamily newFamily = skillLocator.utility.skillFamily;
            newFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = dbzSkillDef,
                viewableNode = new ViewablesCatalog.Node(dbzSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newFamily);

            // The variable is reused for the second def. The first def is already in the list,
            // registered and placed in its family, so reassigning the variable leaves it
            // unchanged.
            dbzSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            dbzSkillDef.activationStateMachineName = "Slide";
            dbzSkillDef.activationState = new SerializableEntityStateType(typeof(EnergyFieldState));
            dbzSkillDef.baseMaxStock = 0;
            dbzSkillDef.baseRechargeInterval = 0;
            dbzSkillDef.beginSkillCooldownOnSkillEnd = true;
            dbzSkillDef.canceledFromSprinting = false;
            dbzSkillDef.fullRestockOnAssign = true;
            dbzSkillDef.interruptPriority = InterruptPriority.Any;
            dbzSkillDef.isCombatSkill = true;
            dbzSkillDef.mustKeyPress = false;
            // This is the only skill built here that does not cancel sprinting. It runs on the
            // "Slide" machine and is flagged isSwitch.
            dbzSkillDef.cancelSprintingOnActivation = false;
            dbzSkillDef.rechargeStock = 0;
            dbzSkillDef.requiredStock = 0;
            dbzSkillDef.stockToConsume = 0;
            dbzSkillDef.icon = fieldGreenIcon;
            dbzSkillDef.skillDescriptionToken = "DBZ_ENERGYFIELD_SKILL_DESCRIPTION";
            dbzSkillDef.skillName = "DBZ_ENERGYFIELD_SKILL_NAME";
            dbzSkillDef.skillNameToken = "DBZ_ENERGYFIELD_SKILL_NAME";
            dbzSkillDef.isSwitch = true;
            switchBeh.utilitySkillDefList.Add(dbzSkillDef);
            ContentAddition.AddSkillDef(dbzSkillDef);

            // A separate GenericSkill holds the energy field family. Since no SkillLocator slot
            // points to it, the def is reached through utilitySkillDefList.
            GenericSkill switchSkill = skillLocator.gameObject.AddComponent<GenericSkill>();
            skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            switchSkill.SetFieldValue("_skillFamily", skillFamily);
            newFamily = switchSkill.skillFamily;
            newFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = dbzSkillDef,
                viewableNode = new ViewablesCatalog.Node(dbzSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newFamily);
        }

        /// <summary>
        /// Builds the special the same way as the secondary, but with a 12-second recharge and a
        /// 0.55 ki cost. The caller supplies name tokens, icon, state type and optionally the
        /// machine, which defaults to "NoMovement".
        /// </summary>
        private static void AddSpecial(SkillLocator skillLocator, string nameToken, string descToken, Sprite sprite, Type type, string stateMachine = "NoMovement")
        {
            DBZSkillDef dbzSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            dbzSkillDef.activationStateMachineName = stateMachine;
            dbzSkillDef.activationState = new SerializableEntityStateType(type);
            dbzSkillDef.baseMaxStock = 1;
            dbzSkillDef.baseRechargeInterval = 12f;
            dbzSkillDef.beginSkillCooldownOnSkillEnd = true;
            dbzSkillDef.canceledFromSprinting = false;
            dbzSkillDef.fullRestockOnAssign = true;
            dbzSkillDef.interruptPriority = InterruptPriority.Any;
            dbzSkillDef.isCombatSkill = true;
            dbzSkillDef.mustKeyPress = false;
            dbzSkillDef.cancelSprintingOnActivation = true;
            dbzSkillDef.rechargeStock = 1;
            dbzSkillDef.requiredStock = 1;
            dbzSkillDef.stockToConsume = 1;
            dbzSkillDef.icon = sprite;
            dbzSkillDef.skillDescriptionToken = descToken;
            dbzSkillDef.skillName = nameToken;
            dbzSkillDef.skillNameToken = nameToken;
            dbzSkillDef.kiCost = 0.55f;
            ContentAddition.AddSkillDef(dbzSkillDef);

            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            skillLocator.special.SetFieldValue("_skillFamily", skillFamily);

            SkillFamily newFamily = skillLocator.special.skillFamily;
            newFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = dbzSkillDef,
                viewableNode = new ViewablesCatalog.Node(dbzSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(newFamily);
        }
    }
}
