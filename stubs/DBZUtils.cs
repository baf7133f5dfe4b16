// Small working replacement for DBZUtils, the mod author's own library for DBZ survivors, which can't
// be had: survivor set-up, config, catalog and placeholder prefabs do their work; the game-play states
// are plain stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace DBZUtils
{
    public static class DBZSurvivors
    {
        public static readonly Dictionary<GameObject, TransformMemory> survivorSceneProps = new Dictionary<GameObject, TransformMemory>();

        /// <summary>
        /// Builds the body object name + "Body" around the model (child 0 of its "ModelBase") with the
        /// components a DBZ survivor needs, and registers the body and its survivor def.
        /// </summary>
        public static CharacterBody SetupNewDBZSurvivor(GameObject model, string name, out SurvivorDef survivorDef)
        {
            GameObject body = new GameObject(name + "Body");
            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = body.transform;
            model.transform.parent = modelBase.transform;
            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = body.transform;

            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.aimOriginTransform = aimOrigin.transform;
            body.AddComponent<ModelLocator>().modelBaseTransform = modelBase.transform;
            body.AddComponent<SkillLocator>();
            body.AddComponent<EntityStateMachine>().customName = "Body";
            body.AddComponent<CharacterDeathBehavior>();
            body.AddComponent<KiBehaviour>();
            body.AddComponent<DBZSkillBehaviour>();

            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = body;
            survivorDef.cachedName = name;
            ContentAddition.AddBody(body);
            ContentAddition.AddSurvivorDef(survivorDef);
            return characterBody;
        }

        /// <summary>The body's own config file, "body name.cfg" in the config folder.</summary>
        public static ConfigFile CreateConfig(CharacterBody body) => new ConfigFile(Path.Combine(Paths.ConfigPath, body.name + ".cfg"), true);

        public static GameObject RemoveDither(GameObject prefab, string name)
        {
            GameObject copy = UnityEngine.Object.Instantiate(prefab);
            copy.name = name;
            return copy;
        }
    }

    public class TransformMemory { }

    public static class Utils
    {
        public static GameObject CreateHitbox(string name, Transform parent, Vector3 scale)
        {
            GameObject hitbox = new GameObject(name);
            hitbox.transform.parent = parent;
            hitbox.transform.localScale = scale;
            return hitbox;
        }
    }

    /// <summary>Blank placeholders for the library's prefabs and icons.</summary>
    public static class Prefabs
    {
        public static readonly GameObject beamFXGreen = new GameObject("beamFXGreen");
        public static readonly GameObject DBZPodPrefab = new GameObject("DBZPodPrefab");
        public static readonly Sprite poweredShellIcon = new Sprite(), superexplosivewaveGREEN = new Sprite(), fieldGreenIcon = new Sprite(),
            lightgrenadeGREEN = new Sprite(), giganticMeteorIcon = new Sprite(), doubleGiganticMeteorIcon = new Sprite();
    }

    public class DBZSurvivorDef : ScriptableObject
    {
        public enum VFXColor { red, green, gold }

        public class PowerupMemory
        {
            public float spentKiCoefficient, baseKillCoefficient, regularKillCoefficient, eliteKillCoefficient, bossKillCoefficient,
                baseItemCoefficient, whiteItemCoefficient, greenItemCoefficient, bossItemCoefficient, redItemCoefficient,
                lunarItemMaxCoefficient, moddedTierItemCoefficient, baseDamageDealtCoefficient, baseDamageTakenCoefficient,
                bonusBasedOnRequiredKills;
            public int requiredKillsForBonus;
        }

        public uint attackVO, bossEncounterVO, bossKillVO, heavyHitVO, killVO, lightHitVO, skillVO, deathVO;
        public VFXColor vfxColor;
        public ConfigFile config;
        public List<string> powerupBodyList;
        public PowerupMemory memory;
    }

    public static class DBZSurvivorCatalog
    {
        /// <summary>The DBZ survivor defs by their body's name token.</summary>
        public static readonly Dictionary<string, DBZSurvivorDef> dbzSurvivorDefs = new Dictionary<string, DBZSurvivorDef>();

        public static void AddDBZSurvivorDef(string token, DBZSurvivorDef def) => dbzSurvivorDefs[token] = def;
    }

    public static class Hook
    {
        /// <summary>The library's game hooks; the stand-in game has nothing to hook.</summary>
        public static void Hooks() => Console.WriteLine("DBZUtils stand-in: no game to hook, no hooks set.");
    }

    public class KiBehaviour : MonoBehaviour
    {
        public bool hasPowerup, passiveRegen;
        public float maxKiValue = 1f, passiveRegenValue = 0.02f;
    }

    public class DBZSkillBehaviour : MonoBehaviour
    {
        public float baseSecondaryCost;
    }

    public class SkillSwitchBehaviour : MonoBehaviour
    {
        public List<SkillDef> utilitySkillDefList;
    }

    public class DBZSkillDef : SkillDef
    {
        public float kiCost;
        public bool isKiCharge, isSwitch;
    }

    public class DBZCharacterMain : EntityState { }
    public class DBZMeleeSkillState : EntityState { }
    public class QuickEventProjectileState : EntityState { }
    public class BaseKiState : EntityState { }
    public class EnergyFieldState : EntityState { }
    public class ChargeProjectileChargeState : EntityState { }
    public class GiganticRageState : EntityState { }
    public class GiganticMeteor : EntityState { }
    public class DoubleGiganticMeteor : EntityState { }
    public class BasePowerupSpawnState : EntityState { }

    /// <summary>The wind-up of a beam: once it is over, SetNextState hands on.</summary>
    public class AnimEventBeam : EntityState
    {
        public float duration = 0.5f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration) SetNextState();
        }

        protected virtual void SetNextState() => outer.SetNextStateToMain();
    }

    /// <summary>The beam itself: fires the beam that SetBeamVFX picks, then goes back to the main state.</summary>
    public class AnimEventBeamFire : EntityState
    {
        public float duration = 1f;
        public GameObject beam;
        protected GameObject beamVFX;

        public override void OnEnter()
        {
            base.OnEnter();
            SetBeamVFX();
            beam = UnityEngine.Object.Instantiate(beamVFX);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration) outer.SetNextStateToMain();
        }

        protected virtual void SetBeamVFX() { }
    }
}
