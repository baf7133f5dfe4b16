// Plain stand-in for the game, Risk of Rain 2 (RoR2 and EntityStates): the components, defs, string
// table and entity state machine that the mod, the example and the tests call.
using System;
using System.Collections.Generic;
using UnityEngine;
using EntityStates;

/// <summary>
/// This stub finds a name by searching all descendants depth-first; RoR2's ChildLocator instead
/// looks names up in its own list of name and transform pairs, so a child not in that list is not
/// found there.
/// </summary>
public class ChildLocator : MonoBehaviour
{
    /// <summary>The first descendant of this object with that name, or null.</summary>
    public Transform FindChild(string childName) => Find(transform, childName);

    private static Transform Find(Transform parent, string childName)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName) return child;
            Transform found = Find(child, childName);
            if (found != null) return found;
        }
        return null;
    }
}

namespace RoR2
{
    public enum HullClassification { Human }

    public class VehicleSeat : MonoBehaviour { }

    public class CharacterBody : MonoBehaviour
    {
        public enum BodyFlags { ImmuneToExecutes = 1 }

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield,
            baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage,
            baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier;
        public int baseJumpCount;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public VehicleSeat currentVehicle;
        public uint skinIndex;
        public GameObject preferredPodPrefab;
        public Color bodyColor;
        public Transform aimOriginTransform;
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
        public bool hidden;
        public string cachedName;
    }

    public class GenericSkill : MonoBehaviour
    {
        private Skills.SkillFamily _skillFamily = null;

        public Skills.SkillFamily skillFamily => _skillFamily;
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform;
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState;
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool shouldShowUnviewed, Node parent) { }
        }
    }

    /// <summary>The game's string table; a token with no string reads as itself.</summary>
    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state;
        private EntityState nextState;

        /// <summary>Queues the state; the next FixedUpdate swaps it in.</summary>
        public void SetNextState(EntityState newNextState) => nextState = newNextState;

        public void SetNextStateToMain() => SetNextState((EntityState)Activator.CreateInstance(mainStateType.stateType));

        public void FixedUpdate()
        {
            if (nextState != null)
            {
                state?.OnExit();
                state = nextState;
                nextState = null;
                state.outer = this;
                state.OnEnter();
            }
            state?.FixedUpdate();
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string activationStateMachineName, skillDescriptionToken, skillName, skillNameToken;
        public SerializableEntityStateType activationState;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public InterruptPriority interruptPriority;
        public Sprite icon;
    }

    public class SkillFamily : ScriptableObject
    {
        public Variant[] variants;

        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}

namespace RoR2.Projectile
{
    internal class Marker { }
}

namespace EntityStates
{
    /// <summary>
    /// Only two priorities exist in this stub; the game's enum has more, such as PrioritySkill,
    /// Frozen and Death.
    /// </summary>
    public enum InterruptPriority { Any, Skill }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;
        public float fixedAge;

        public RoR2.CharacterBody characterBody => outer.GetComponent<RoR2.CharacterBody>();

        public virtual void OnEnter() { }

        public virtual void OnExit() { }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }
}

namespace EntityStates.Commando
{
    public class DeathState : EntityState { }
}
